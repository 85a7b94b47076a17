/*
 * Plain data for mission chapters: MissionChapter holds a name, title and subtitle set in its
 * constructor, and MissionChapterContainer adds a Frisian title and subtitle as settable
 * properties.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class MissionChapter
{
    public string Name { get; set; }
    public string Title { get; set; }
    public string SubTitle { get; set; }

    public MissionChapter(string name, string title, string subTitle)
    {
        Name = name;
        Title = title;
        SubTitle = subTitle;
    }
}

public class MissionChapterContainer
{
    public string name { get; set; }
    public string title { get; set; }
    public string subTitle { get; set; }
    public string frisianTitle { get; set; }
    public string frisianSubTitle { get; set; }
}

/*
 * Exports cutscene subtitles to XML when the component starts. The data from the assigned
 * SOCutsceneSubtitles is wrapped in CutsceneSubtitles_Export, serialized by XmlSerializer into a
 * string, and written to subtitles.xml under Application.dataPath, replacing any existing file.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class CutscenesToXML : MonoBehaviour
{
	public SOCutsceneSubtitles cutsceneSubtitles;

	public void Start()
	{
		SubtitlesToXml();
	}

	public void SubtitlesToXml()
	{
		var subtitlesExport = new CutsceneSubtitles_Export();
		subtitlesExport.Cutscenes = cutsceneSubtitles.GetObjectData();

	    XmlSerializer mySerializer = new XmlSerializer(typeof(CutsceneSubtitles_Export));

	    StringWriter sw = new StringWriter();
	    XmlWriterSettings settings = new XmlWriterSettings();
	    settings.Indent = true;
	    settings.IndentChars = "  ";
	    settings.NewLineChars = "\r\n";
	    // Replace also rewrites line breaks inside text values to the CRLF set above.
	    settings.NewLineHandling = NewLineHandling.Replace;

	    XmlWriter writer = XmlWriter.Create(sw, settings);

	    mySerializer.Serialize(writer, subtitlesExport);
	    string content = sw.ToString();
	    File.WriteAllText(Application.dataPath + "/subtitles.xml", content);
    }

    [System.Serializable]
    public class CutsceneSubtitles_Export
    {
		public SOCutsceneSubtitles.Cutscene_Subtitle[] Cutscenes;
    }
}

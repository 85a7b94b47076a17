/// <summary>
/// Point-of-interest data: name, title, text, and icon and picture names.
/// </summary>
public class POIContainer
{
    public string name;
    public string title;
    public string text;
    public string icon;
    public string picture;
}

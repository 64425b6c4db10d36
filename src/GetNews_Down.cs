/// <summary>
/// One news page from /activity/get_news: its title and text, an image on the resource host, and
/// an optional detail text with its button text.
/// </summary>
public class GetNews_Down
{
    public string title;

    public string content;

    public string image;

    public string detailText;

    public string detailContent;
}

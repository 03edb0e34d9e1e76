// Stands in for the sharing SDK wrapper's ShareContent: what is shared (type, title, text, link,
// image), set piece by piece before ShareManager.Share.
public class ShareContent
{
    internal EShareType shareType;
    internal string title;
    internal string describe;
    internal string url;
    internal string imageUrl;
    internal string imagePath;

    public void SetShareType(EShareType type) { shareType = type; }
    public void SetTitle(string value) { title = value; }
    public void SetDescribe(string value) { describe = value; }
    public void SetUrl(string value) { url = value; }
    public void SetImageUrl(string value) { imageUrl = value; }
    public void SetImagePath(string value) { imagePath = value; }
}

// Stands in for the sharing SDK wrapper's content types: an image file or a web page link.
public enum EShareType
{
    Image,
    WebPage
}

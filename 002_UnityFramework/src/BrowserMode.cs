/// <summary>
/// Display mode handed to the native ShowWebView call; 0, which some callers pass as a literal, is
/// the plain page.
/// </summary>
public enum BrowserMode
{
    Modal = 1,
}

/// <summary>
/// One file a topic needs in the hot-update folder (ResourcesHotUpdateManager.GetTopicHotResource).
/// ResourcesType 0 is a file of the topic itself (its steps' bundles), 1 a bundle it depends on.
/// </summary>
public class ResourcesHotCheckMsg
{
    public string fileName;
    /// <summary>
    /// Path below the hot-update load path and folder, starting with "/".
    /// </summary>
    public string relativePath;
    public string savePath;
    public int ResourcesType;
    public string MD5;
    public bool LocalFileExists;
}

// Stands in for the wrapper of the sharing SDK: there is no sharing service, so Share logs what it
// was given.
using UnityEngine;

public class ShareManager
{
    public static ShareManager Instance { get; } = new ShareManager();

    public void Share(ESharePlatform platform, ShareContent content)
    {
        Debug.Log("Share " + platform + " " + content.shareType + " title=" + content.title + " describe=" + content.describe
                  + " url=" + content.url + " imageUrl=" + content.imageUrl + " imagePath=" + content.imagePath);
    }
}

using System.Collections;
using System.IO;
using UnityEngine;
using UnityFramework;

/// <summary>
/// On the report's share prefab: once the prefab has drawn, captures the screen to a PNG, shares
/// it as an image and then calls back so the caller can drop the prefab.
/// </summary>
public class ScreenShot : MonoBehaviour
{
    public void ShotToShare(ESharePlatform platform, ShareContent content, Callback onFinish)
    {
        StartCoroutine(Shot(platform, content, onFinish));
    }

    private IEnumerator Shot(ESharePlatform platform, ShareContent content, Callback onFinish)
    {
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        string dir = Application.persistentDataPath + "/" + Define_Path.Platform;
        Directory.CreateDirectory(dir);
        string path = dir + "/report_share.png";
        File.WriteAllBytes(path, screenshot.EncodeToPNG());
        content.SetShareType(EShareType.Image);
        content.SetImagePath(path);
        ShareManager.Instance.Share(platform, content);
        if (onFinish != null)
        {
            onFinish();
        }
    }
}

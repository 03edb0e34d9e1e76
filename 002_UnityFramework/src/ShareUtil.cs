/*
 * Opens the share UI through UIManager, passing the optional platform callback to it as the
 * "callback" intent extra.
 */
using UnityEngine;
using UnityFramework;

public class ShareUtil
{
    public static void OpenShareWindow(Callback<ESharePlatform> callback = null)
    {
        UIIntent itent = new UIIntent(EUITYPE.Share);
        itent.PutExtra("callback", callback);
        itent.LoadDoneCallback = (ui) =>
        {
        };
        UIManager.Instance.OpenUI(itent);
    }
}

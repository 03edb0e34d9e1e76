// Stands in for the wrapper of the sharing SDK: there is no sharing service, so Share logs what it
// was given and answers the share as done on the game's share-result broadcast
// (BroadcastEvent.SOCIALIZE_SHARE_RESULT), as the SDK's callback does. The game's broadcast is
// found by name, as this assembly cannot reference the game's.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class ShareManager
{
    public static ShareManager Instance { get; } = new ShareManager();

    public void Share(ESharePlatform platform, ShareContent content)
    {
        Debug.Log("Share " + platform + " " + content.shareType + " title=" + content.title + " describe=" + content.describe
                  + " url=" + content.url + " imageUrl=" + content.imageUrl + " imagePath=" + content.imagePath);
        Assembly game = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetType("UnityFramework.BroadcastManager") != null);
        object code = game.GetType("BroadcastEvent").GetField("SOCIALIZE_SHARE_RESULT").GetValue(null);
        MethodInfo broadcast = game.GetType("UnityFramework.BroadcastManager").GetMethods()
            .First(m => m.Name == "Broadcast" && m.IsGenericMethod && m.GetGenericArguments().Length == 1);
        broadcast.MakeGenericMethod(typeof(bool)).Invoke(null, new object[] { code, true });
    }
}

/*
 * Opens the date-choose UI through UIManager, passing the callback and initial birth string as
 * intent extras.
 */
using UnityEngine;
using UnityFramework;

public class DateChoose {

    public static void Show(Callback<string, string, string> callback, string initBirth) {
        UIIntent intent = new UIIntent(EUITYPE.DateChoose);
        intent.PutExtra("callback", callback);
        intent.PutExtra("initBirth", initBirth);
        UIManager.Instance.OpenUI(intent);
    }
}

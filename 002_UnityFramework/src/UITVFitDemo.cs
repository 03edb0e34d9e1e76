using UnityFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITVFitDemo : UIBase {

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnBackPressed()
    {
        base.OnBackPressed();
    }
}

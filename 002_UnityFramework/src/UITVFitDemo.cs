/*
 * A UIBase screen that passes pause and resume straight to the base class and ignores the back
 * button.
 */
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
        
    }
}

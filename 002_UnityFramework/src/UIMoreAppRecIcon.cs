/*
 * One recommended-app tile: Init fills the name, description, icon, new badge and open/view
 * buttons from a RecommendInfo, and a click hands that RecommendInfo back through the stored
 * callback. Every view reference is checked before it is used, so a template may leave out any of
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 推荐应用图标
/// </summary>
public class UIMoreAppRecIcon : MonoBehaviour
{
    private int _id;

    public RawImage Icon;

    public Text Name;

    public Text Describe;

    public Button ClickRegion;

    public string URL;

    public string PackageName;

    public Image IsNew=null;

    public GameObject OpenAPP;
    public GameObject LookAPP;

    private Callback<RecommendInfo> _clickCallBack = null;
    public Callback<RecommendInfo> ClickCallBack
    {
        get
        {
            return _clickCallBack;
        }
        set
        {
            _clickCallBack = value;
        }
    }

    /// <summary>
    /// The listener is bound only while the object is enabled, so a disabled tile ignores clicks
    /// and re-enabling it does not add the listener twice.
    /// </summary>
    private void OnEnable()
    {
        if (ClickRegion)
        {
            ClickRegion.onClick.AddListener(OnButtonClick);
        }
    }

    private void OnDisable()
    {
        if (ClickRegion)
        {
            ClickRegion.onClick.RemoveListener(OnButtonClick);
        }
    }

    private RecommendInfo _app = null;
    public virtual void Init(RecommendInfo app, Callback<RecommendInfo> clickCb)
    {
        // A null app leaves the tile and its callback unchanged.
        if (app!=null)
        {
            _app = app;
            if (Name!=null)
            {
                Name.text = _app.Title;
            }
            if (Describe != null)
            {
                Describe.text = _app.Info;
            }
            if (Icon!=null)
            {
                // Icon is checked again inside the callback as well as before the request, and a
                // null texture is ignored.
                _app.GetPic(delegate(Texture2D getTex)
                {
                    if (Icon != null && getTex != null)
                    {
                        Icon.texture = getTex;
                    }
                });
            }
            if (IsNew!=null)
            {
                // Only a Type of exactly "new" shows the badge.
                if (_app.Type == "new")
                {
                    IsNew.gameObject.SetActive(true);
                }
                else 
                {
                    IsNew.gameObject.SetActive(false);
                }
            }

            // Both buttons must be assigned; then exactly one is shown: Open when the package is
            // installed, View otherwise.
            if (OpenAPP && LookAPP)
            {
                if (UIMoreApp.IsInstalledADiscountApp(_app.PackageName))
                {
                    OpenAPP.SetActive(true);
                    LookAPP.SetActive(false);
                }
                else
                {
                    OpenAPP.SetActive(false);
                    LookAPP.SetActive(true);
                }
            }

            URL = _app.URL;
            PackageName = _app.PackageName;


            // The callback is stored only when app is non-null; the ClickCallBack property can
            // also replace it.
            _clickCallBack = clickCb;

        }
    }

    public int Id
    {
        get
        {
            return _id;
        }
    }

    protected void OnButtonClick()
    {
        if (_clickCallBack!=null)
        {
            _clickCallBack(_app);
        }
    }
}

/*
 * Shows one discovery entry as a cell in a warp-content list: a title shortened to 32, an image
 * loaded through GetPic, and an activity icon when the type is Hd. A click checks the network and
 * may show a one-time mobile-data warning, then asks the device layer to open a web view with the
 * entry's URL and title.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
/// <summary>
/// 主p2
/// </summary>
public class MainAdvItem : UIWarpContentItem
{
    #region UI Field
    [SerializeField]
    private RawImage _advImage;
    [SerializeField]
    private Text _advDesc;
    [SerializeField]
    private Button _selfBtn;
    [SerializeField]
    private Image _activityIcon;
    #endregion

    #region Data
    private DiscoveryInfo _info;
    /// <summary>
    /// AdvListItem uses the same key string, so the mobile-data warning flag is shared between both
    /// item types.
    /// </summary>
    private const string DiscoveryShowCelluarDataKey = "DiscoveryShowCelluarDataKey";
    #endregion

    #region Unity lifecycle
    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView()
    {
    }
    private void UpdateView()
    {
        _advDesc.text = StringTools.GetEllipsisedString(_info.Title, 32);
        // The image is assigned whenever the callback runs, which may be after UpdateView has
        // returned.
        _info.GetPic(delegate (Texture2D texture)
        {
            _advImage.texture = texture;
        });
        // Only the Hd type shows the activity icon, and every other type hides it.
        if (_info.ErecommendType == RecommendInfo.ERECOMMENDTYPE.Hd)
        {
            _activityIcon.gameObject.SetActive(true);
        }
        else
        {
            _activityIcon.gameObject.SetActive(false);
        }
    }
    #endregion

    #region virtual mothods
    private void AddEvents()
    {
        _selfBtn.onClick.AddListener(OnThisClick);
    }

    private void RemoveEvents()
    {
        _selfBtn.onClick.RemoveListener(OnThisClick);
    }
    #endregion

    #region Private methods
    private void OnThisClick ()
    {
        // When offline the click shows a toast and stops here.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Warns only on mobile data when the stored key exists with value 0. It then sets the key
        // to 1 and saves, so the warning appears once. An absent key gives no warning.
        if (CmdNetStageWarring.CheckMobileNetwork() && PlayerPrefs.HasKey(DiscoveryShowCelluarDataKey))
        {
            if (PlayerPrefs.GetInt(DiscoveryShowCelluarDataKey).Equals(0))
            {
                CmdNetStageWarring.ShowMobileNetWorkToast();
                PlayerPrefs.SetInt(DiscoveryShowCelluarDataKey, 1);
                PlayerPrefs.Save();
            }
        }

        string url = _info.URL;
        // Opens the web view through the device layer by passing the function name and an argument
        // array.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { url, _info.Title });
    }
    #endregion

    #region Public methods
    public void SetInfo (DiscoveryInfo info)
    {
        _info = info;
        UpdateView();
    }
    //设置TVFocus ScrollRect
    public void SetTVFocusScrollRect(ScrollRect outer, ScrollRect inner)
    {
        // Requires a FocusItemForScrollerDouble component on this object, and both rects are
        // forwarded without a null check.
        GetComponent<FocusItemForScrollerDouble>().SetScrollRect(outer, inner);
    }
    #endregion
}

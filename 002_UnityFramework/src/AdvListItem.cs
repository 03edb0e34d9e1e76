/*
 * Shows one embedded ad slot. SetRecommandInfo stores a RecommendInfo and redraws the image, the
 * shortened title and description, and the New and Hot badges. A click checks the network first.
 * When offline it shows a toast and stops. On mobile data it may show a one-time warning. It then
 * asks the device layer to open a web view with the ad's URL and title.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
/// <summary>
/// 内嵌的广告版位，功能单一
/// </summary>
public class AdvListItem : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private RawImage _advImage;
    [SerializeField]
    private GameObject _isNew;                  // 是新的
    [SerializeField]
    private GameObject _isHot;                  // 是热门
    [SerializeField]
    private Text _advName;
    [SerializeField]
    private Text _advDesc;
    [SerializeField]
    private Button _selfBtn;                        // 整个block的按钮
    #endregion

    #region Consts
    /// <summary>
    /// MainAdvItem uses the same PlayerPrefs key string, so both item types share one flag for the
    /// mobile-data warning.
    /// </summary>
    private const string DiscoveryShowCelluarDataKey = "DiscoveryShowCelluarDataKey";
    #endregion

    #region Data
    private RecommendInfo _recInfo;
    #endregion

    #region Unity lifecycle
    /// <summary>
    /// The click listener is added in Start, so clicks are handled only after the object has
    /// started.
    /// </summary>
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
        // The texture is set whenever GetPic invokes the callback, which may be after this method
        // has returned.
        _recInfo.GetPic(delegate (Texture2D tex)
        {
            _advImage.texture = tex;
        });
        // Titles are shortened with a limit of 20 and descriptions with a limit of 72, both passed
        // to StringTools.GetEllipsisedString.
        _advName.text = StringTools.GetEllipsisedString(_recInfo.Title, 20);
        _advDesc.text = StringTools.GetEllipsisedString(_recInfo.Info, 72);
        // The type is a single value, so at most one badge shows, and any other type hides both.
        _isNew.gameObject.SetActive(_recInfo.ErecommendType == RecommendInfo.ERECOMMENDTYPE.New);
        _isHot.gameObject.SetActive(_recInfo.ErecommendType == RecommendInfo.ERECOMMENDTYPE.Hot);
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

    #region delegate
    private void OnThisClick ()
    {
        // Without a network connection the click stops here and no web view opens.
        if (!CmdNetStageWarring.CheckNetStage ())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // The warning shows only on mobile data when the key already exists with value 0. It then
        // writes 1 and saves, so a value of 0 gives one toast and later clicks stay silent. If the
        // key is absent, nothing is shown or written. In every case where the network check
        // passed, the web view opens next.
        if (CmdNetStageWarring.CheckMobileNetwork () && PlayerPrefs.HasKey (DiscoveryShowCelluarDataKey))
        {
            if (PlayerPrefs.GetInt(DiscoveryShowCelluarDataKey).Equals(0))
            {
                CmdNetStageWarring.ShowMobileNetWorkToast();
                PlayerPrefs.SetInt(DiscoveryShowCelluarDataKey, 1);
                PlayerPrefs.Save();
            }
        }

        string url = _recInfo.URL;
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { url, _recInfo.Title });
    }
    #endregion

    #region Public methods
    public void SetRecommandInfo(RecommendInfo info)
    {
        _recInfo = info;
        UpdateView();
    }
    //设置TVFocus ScrollRect
    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        // A null rect is ignored. Otherwise a FocusItemForScroller component must be on this same
        // object.
        if (ReferenceEquals(rect, null))
        {
            return;
        }
        GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
    #endregion
}

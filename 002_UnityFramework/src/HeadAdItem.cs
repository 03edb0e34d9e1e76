/*
 * Shows one header ad cell inside a warp-content list. The owning list calls SetAdData, which
 * stores the ad and starts loading its picture; a callback then puts the picture into the
 * RawImage. Clicking the image first checks the network. If that check passes, the device layer is
 * asked to open a web view with the ad's URL and title; otherwise a no-network toast is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class HeadAdItem : UIWarpContentItem
{

    [SerializeField] private Button _imgBtn;
    [SerializeField] private RawImage _pic;
    private StoreAdData _adData;

    void Start()
    {
        InitView();
        AddEvents();
    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }

    private void UpdateView()
    {
        _adData.recommendInfo.GetPic(delegate (Texture2D texture2D)
        {
            _pic.texture = texture2D;
        });
    }

    private void AddEvents()
    {
        _imgBtn.onClick.AddListener(OnImgBtnClick);
    }

    private void RemoveEvents()
    {
        _imgBtn.onClick.RemoveListener(OnImgBtnClick);
    }

    private void OnImgBtnClick()
    {
        //check network
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        
        string url = _adData.recommendInfo.URL;
        UnityFramework.DeviceEventHandle.Instance.CallFunction("ShowWebView",url,_adData.recommendInfo.Title);
    }

    public void SetAdData(StoreAdData adData)
    {
        _adData = adData;
        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        _imgBtn.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
}

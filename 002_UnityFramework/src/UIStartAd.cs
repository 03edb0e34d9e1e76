/*
 * Start-up ad screen. It downloads an ad picture sized to the screen width and shows it with a
 * five-second skip countdown. It calls OnAdFinish when the ad ends, is skipped or clicked, or
 * cannot be shown. Downloading starts in OnCreate when there is no texture, and again whenever the
 * GetingStartAdFinish broadcast arrives. WaitAdImageGot lets a caller wait for the picture with a
 * five-second timeout, and ShowStartAd then decides between showing the ad and finishing at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStartAd : UIBase
{
    [SerializeField]
    GameObject AdRoot;

    [SerializeField]
    RawImage AdImage;
    [SerializeField]
    Button AdBtn;
    [SerializeField]
    Slider AdWaitSlider;
    [SerializeField]
    Button CloseAdBtn;

    Texture2D _adTexture;

    private const float AdWaitTime = 5;

    float _passTime;

    public Callback OnAdFinish;
    /// <summary>
    /// Stops InitAdPic from starting a second download while one is pending; GetAdPicture clears
    /// it.
    /// </summary>
    bool _gettingAdPic = false;


    public bool IsAdPicLoadSucess { get; private set; }



    /// <summary>
    /// Set by GetImageOverTime to end the wait loop in WaitAdImageGot.
    /// </summary>
    bool isLoadOverTime = false;

    public override void OnCreate()
    {
        base.OnCreate();
        AdBtn.onClick.AddListener(OnAdClick);
        CloseAdBtn.onClick.AddListener(OnCloseBtnClicked);
        AdImage.gameObject.SetActive(false);
        CloseAdBtn.gameObject.SetActive(false);
        _gettingAdPic = false;



        if (AdImage.texture == null)
        {
            InitAdPic();
        }
        BroadcastManager.AddListener<StartAdInfo>((ushort)EHomeUIEvent.GetingStartAdFinish, OnRequestAdData);
        BroadcastManager.AddListener((ushort)EBaseUIEvent.BackToLogin, OnCloseBtnClicked);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<StartAdInfo>((ushort)EHomeUIEvent.GetingStartAdFinish, OnRequestAdData);
        BroadcastManager.RemoveListener((ushort)EBaseUIEvent.BackToLogin, OnCloseBtnClicked);
    }


    void OnCloseBtnClicked()
    {
        if (OnAdFinish != null)
            OnAdFinish();
        // Uses the same string form as StartAd, so the countdown stops whichever path ends the ad.
        StopCoroutine("WaitTimePass");

    }


    public override void OnBackPressed()
    {

    }


    public IEnumerator WaitAdImageGot()
    {
        if (AdImage.texture != null)
        {
            yield break;
        }
        InitAdPic();


        isLoadOverTime = false;

        var cor = CoroutineManager.Instance.StartCoroutine(GetImageOverTime());
        // Polls once per frame until a texture arrives or the timeout flag is set.
        while (AdImage.texture == null && !isLoadOverTime)
        {
            yield return null;
        }
        //停止检测超时
        if (cor != null)
            CoroutineManager.Instance.StopCoroutine(cor);


    }


    IEnumerator GetImageOverTime()
    {
        yield return new WaitForSeconds(5);
        if (AdImage.texture == null)
        {
            Debug.Log("获取图片超时");
            isLoadOverTime = true;
        }

    }





    public void ShowStartAd()
    {

        // Finishes at once when offline, when no ad data exists, or when no picture has loaded.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NONE || ProxyNetData.Instance.StartAd == null || AdImage.texture == null)
        {
            OnCloseBtnClicked();
            return;
        }
        StartAd();


    }

    void StartAd()
    {
        CloseAdBtn.gameObject.SetActive(true);
        _passTime = 0;
        AdRoot.SetActive(true);
        StartCoroutine("WaitTimePass");


    }



    void OnRequestAdData(StartAdInfo ad)
    {
        InitAdPic();
    }


    void OnAdClick()
    {
        //跳转连接
        if (!string.IsNullOrEmpty(ProxyNetData.Instance.StartAd.URL))
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NONE)
            {
                string url = ProxyNetData.Instance.StartAd.URL;
                Debug.Log("startad=" + url);
                DeviceEventHandle.Instance.CallFunction("ShowWebView", url, ProxyNetData.Instance.StartAd.Title);
                UmengHandle.Instance.Event(UmengEvent.start_fullscreen);
            }
            OnCloseBtnClicked();

        }
    }

    IEnumerator WaitTimePass()
    {
        while (_passTime < AdWaitTime)
        {
            // Example: after 2.3 seconds the label shows 3s, from Ceil(2.7), and the slider sits
            // at 0.46.
            CloseAdBtn.transform.GetComponentInChildren<Text>().text = "跳过（" + Mathf.Ceil(AdWaitTime - _passTime) + "s）";
            _passTime += Time.deltaTime;
            AdWaitSlider.value = _passTime / AdWaitTime;
            yield return new WaitForFixedUpdate();
        }
        OnCloseBtnClicked();
    }


    private void InitAdPic()
    {
        if (ProxyNetData.Instance.StartAd != null)
        {
            if (_gettingAdPic)
                return;
            _gettingAdPic = true;
            //开始屏幕图片根据分辨率来判断



            string url;
            // A width of 800 or less picks the small picture, up to 1280 the middle one, and
            // anything wider the big one; a 1080-pixel screen picks middle.
            if (Screen.width <= 800)
            {
                url = ProxyNetData.Instance.StartAd.SmallPicURL;
            }
            else if (Screen.width <= 1280)
            {
                url = ProxyNetData.Instance.StartAd.MiddlePicURL;
            }
            else
            {
                url = ProxyNetData.Instance.StartAd.BigPicURL;
            }
            ProxyNetData.Instance.StartAd.GetPic(url, GetAdPicture);
        }

    }


    private void GetAdPicture(Texture2D pic)
    {
        // Pictures narrower than 300 pixels are rejected, leaving the texture null so ShowStartAd
        // finishes without showing the ad.
        if (AdImage != null && pic != null && pic.width >= 300)
        {
            AdImage.texture = pic;
            AdImage.gameObject.SetActive(true);
            IsAdPicLoadSucess = true;
        }

        // Cleared on every result, so a later request can retry.
        _gettingAdPic = false;
    }


}

/*
 * Pop-up ad screen: when shown it bumps today's display count, loads the current pop ad's picture
 * if not yet loaded, and may start an auto-close timer from the ad's time field. The picture
 * arrives through GetTipAdPic, which picks the custom-window or frame display by image type, or,
 * for a picture 8 pixels wide or less, flags an error and downloads it again. WaitAdImageGot lets
 * a caller wait until the picture is ready, failed or timed out. CheckShowTimes and
 * TodayShowedTimes enforce a per-day display limit stored in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITipAd : UIBase
{
    private enum TipType
    {
        None = 0,
        Buy = 2
    }

    [SerializeField] private GameObject AdRoot;
    [SerializeField] private Image CustomWindow;
    [SerializeField] private RawImage CustomImage;
    [SerializeField] private RawImage FrameImage;
    [SerializeField] private Button TipClickBtn;
    [SerializeField] private Button CloseAdBtn;
    RawImage targetImage;
    public bool IsAdPicLoadSucess { get; private set; }

    /// <summary>
    /// Replaced by InitAdPic with the current ad from ProxyNetData; a null ad there closes the
    /// screen.
    /// </summary>
    private PopAd popAd = new PopAd();
    Callback finishCallback;
    private const string _tipAdShowTimesKey = "tipAdShowTimesKey";
    bool isLoadOverTime = false;
    bool imageError = false;

    public override void OnCreate()
    {
        base.OnCreate();
        FrameImage.gameObject.SetActive(false);
        CustomWindow.gameObject.SetActive(false);
        RegisterButton();
    }
    public override void OnVisible()
    {
        base.OnVisible();
        // Counts each time the screen becomes visible, before the picture is known to load.
        TodayShowedTimes(1);
        if (!IsAdPicLoadSucess)
        {
            InitAdPic();
        }
        if (popAd != null && popAd.time > 0)
        {
            StartCoroutine(CloseAd(popAd.time));
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        // The finish callback fires on every stop, however the ad was closed.
        finishCallback?.Invoke();
    }
    public override void OnBackPressed()
    {
        CloseBtnClick();
    }

    private void RegisterButton()
    {
        TipClickBtn.onClick.AddListener(OnAdTipClick);
        CloseAdBtn.onClick.AddListener(CloseBtnClick);
    }

    public void SetFinishCallback(Callback callback)
    {
        finishCallback = callback;
    }

    public IEnumerator WaitAdImageGot()
    {
        
        // Already showing a loaded texture, so there is nothing to wait for.
        if (targetImage != null && targetImage.texture != null&& IsAdPicLoadSucess)
        {
            yield break;
        }
        InitAdPic();
        isLoadOverTime = false;
        // The timeout runs on CoroutineManager rather than this component and is stopped once
        // waiting ends.
        var cor = CoroutineManager.Instance.StartCoroutine(GetImageOverTime());
        while (!IsAdPicLoadSucess)
        {
            // Stops waiting on the 5-second timeout, an undersized picture or no ad; if
            // GetTipAdPic receives a null texture it sets no flag, so only the timeout ends that
            // case.
            if (isLoadOverTime|| imageError|| popAd==null)
            {
                break;
            }
            yield return null;
        }
        if (cor != null)
        {
            CoroutineManager.Instance.StopCoroutine(cor);
        }
    }

    IEnumerator GetImageOverTime()
    {
        yield return new WaitForSeconds(5);
        if (targetImage == null || targetImage.texture == null)
        {
            Debug.Log("获取图片超时");
            isLoadOverTime = true;
        }
    }

    private void InitAdPic()
    {
        XMDebug.Log("个性化推送开关", ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush);
        popAd = ProxyNetData.Instance.PopAdInfo.GetCurrentTypePopAd();

        if (popAd == null)
        {
            UIManager.Instance.CloseUI(this);
            return;
        }
        popAd.GetPic(GetTipAdPic);
    }

    private void GetTipAdPic(Texture2D texture)
    {
        if (texture != null)
        {
            // Textures 8 pixels wide or less count as a bad download; a 4x4 result goes to the
            // else branch.
            if (texture.width > 8)
            {
                AdRoot.SetActive(true);
                // Image type "1" uses the custom window; any other value uses the frame image.
                if (popAd.imagetype.Equals("1"))
                {
                    targetImage = CustomImage;
                    FrameImage.gameObject.SetActive(false);
                    CustomWindow.gameObject.SetActive(true);
                }
                else
                {
                    targetImage = FrameImage;
                    CustomWindow.gameObject.SetActive(false);
                    FrameImage.gameObject.SetActive(true);
                }
                targetImage.texture = texture;
                IsAdPicLoadSucess = true;
            }
            else
            {
                XMDebug.Log("首页广告下载图片尺寸小于8X8,", texture.width, "X", texture.height);
                imageError = true;
                // The cached file name is the last URL segment, so "a/b/pic.png" gives "pic.png";
                // that file is deleted and fetched again for a later display.
                string[] temps = popAd.ImageURL.Split('/');
                if (temps.Length > 0)
                {
                    string imageUrl = temps[temps.Length - 1];
                    FileTool.DeleteFile(Define_Path.NetPicSavePath, imageUrl);
                    var http = NetworkManager.HttpLoadFileAction(popAd.ImageURL, Define_Path.NetPicSavePath, imageUrl, false);
                    NetworkManager.Instance.HttpAction(http);
                }              

            }
        }
    }

    private void OnAdTipClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        if (ProxyNetData.Instance.PopAdInfo != null)
        {
            string popad = popAd.URL;
            Debug.Log("popad=" + popad);
            
            // Stops the auto-close timer before navigating away.
            StopAllCoroutines();
            int TypeTemp;
            // Unparsable types become 0, which takes the web-view branch.
            if (!int.TryParse(popAd.Type, out TypeTemp))
            {
                TypeTemp = 0;
            }
            //如果是购买,需要打开购买界面
            if (TypeTemp == (int)TipType.Buy)
            {
                PayUIControler.Instance.OpenInterH5Page(true, EPAYMENTENTERWAY.BuyMainMenu);

                UIManager.Instance.CloseUI(this);
            }
            else
            {
                DeviceEventHandle.Instance.CallFunction("ShowWebView", popad, popAd.Title, TypeTemp);
                UIManager.Instance.CloseUI(this);
            }

            UmengHandle.Instance.Event(UmengEvent.start_homewindow);
        }
    }

    IEnumerator CloseAd(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// Returns the count before adding, keyed by today's short date string so each calendar day
    /// starts from 0; stored 2 with addTimes 1 saves 3 and returns 2. With the default 0 it only
    /// reads, though it still writes the same value back.
    /// </summary>
    public static int TodayShowedTimes(int addTimes = 0)
    {
        int orginalTodayShowedTimes = 0;
        string saveKey = _tipAdShowTimesKey + DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(saveKey))
        {
            orginalTodayShowedTimes = PlayerPrefs.GetInt(saveKey);
        }
        int todyAdTimes = orginalTodayShowedTimes + addTimes;
        PlayerPrefs.SetInt(saveKey, todyAdTimes);
        PlayerPrefs.Save();
        return orginalTodayShowedTimes;
    }

    public static bool CheckShowTimes()
    {
        bool result = false;
        int showTimes = -1;
        int todayTimes = TodayShowedTimes();
        if (ProxyNetData.Instance.PopAdInfo != null)
        {
            showTimes = ProxyNetData.Instance.PopAdInfo.GetShowTimes();
        }
        // Limit 0 means unlimited, -1 (no ad info) means never show, otherwise show while today's
        // count is below the limit; limit 3 allows counts 0, 1 and 2.
        if (showTimes == 0)
        {
            result = true;
        }
        else if (showTimes == -1)
        {
            result = false;
        }
        else
        {
            result = todayTimes < showTimes;
        }
        return result;
    }

    private void CloseBtnClick()
    {
        // Clearing the flag makes later close or back presses do nothing, so the screen is closed
        // once.
        if (_handelAble)
        {
            _handelAble = false;
            UIManager.Instance.CloseUI(this);
        }
    }
}

/*
 * Popup that lists recommended apps from ProxyNetData.Instance.AppRecommend in one of two layouts,
 * chosen by how many apps there are. A tap opens an installed app, or shows an uninstalled app's
 * page in a web view. Icons are cloned from a template for each app in OnCreate, each wired to
 * OnCellClick. Closing from the close button, the background or the back key moves the panel
 * toward ClosePos while shrinking it, then broadcasts and closes; OnStop then runs the optional
 * finish callback. The static helpers keep a per-day display count in PlayerPrefs so callers can
 * limit how often the popup appears.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;
using DG.Tweening;

public class UIMoreApp : UIBase
{
    [SerializeField]
    private Button CloseBtn;
    [SerializeField]
    private Button BackGround;

    [SerializeField]
    private Text Title;
    [SerializeField]
    private RectTransform FrameRect;

    [SerializeField]
    private Transform AppTemp1;
    [SerializeField]
    private Transform AppTemp2;

    [SerializeField]
    private Transform Content1;
    [SerializeField]
    private Transform Content2;
    /// <summary>
    /// AppCout is set from the app count in Init; AppMaxCout caps the second layout at 8 icons.
    /// </summary>
    int AppCout = 0;
    int AppMaxCout = 8;

    /// <summary>
    /// Subtitles longer than this many characters are cut to this length.
    /// </summary>
    int TitleLen = 20;
    public Vector2 ClosePos = new Vector2(629f, 1039f);

    private Callback finishCallback;
    public void SetFinishCallback(Callback callback)
    {
        finishCallback = callback;
    }

    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(Close);
        BackGround.onClick.AddListener(Close);
        Init();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(Close);
        BackGround.onClick.RemoveListener(Close);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
        finishCallback?.Invoke();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {
        Close();
    }

    private void Close()
    {
        // When the inherited _handelAble flag is false, the close request is ignored.
        if (_handelAble)
        {
            transform.DOMove(ClosePos, 0.4f);
            // The move takes 0.4 s and the scale 0.5 s, and the screen closes when the scale tween
            // completes.
            transform.DOScale(0, 0.5f).OnComplete( ()=>
            {
                BroadcastManager.Broadcast(1200);
                UIManager.Instance.CloseUI(this, null);
            });
        }
    }

    private const string _moreAppShowTimesKey = "moreAppShowTimesKey";
    /// <summary>
    /// Returns the count stored before adding addTimes, then writes count + addTimes under a key
    /// that includes today's short date string, so each day starts again from 0. A call with 0 only
    /// reads the count, although it still writes and saves.
    /// </summary>
    public static int TodayShowedTimes(int addTimes = 0)
    {
        int times = 0;
        string timesKey = _moreAppShowTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(timesKey))
        {
            times = PlayerPrefs.GetInt(timesKey);
        }
        PlayerPrefs.SetInt(timesKey, times + addTimes);
        PlayerPrefs.Save();
        return times;
    }

    public static bool CheckShowTimes()
    {
        // The default limit when no recommendation data is present; otherwise the server's
        // ShowNumber applies.
        int maxTimes = 3;
        if (ProxyNetData.Instance.AppRecommend!=null)
        {
            maxTimes = ProxyNetData.Instance.AppRecommend.ShowNumber;
        }
        // Every call counts as one showing, even one that returns false. With the default limit of
        // 3, the first three calls on a day see 0, 1 and 2 and return true, and the fourth sees 3
        // and returns false.
        if (TodayShowedTimes(1) >= maxTimes)
        {
            return false;
        }
        return true;
    }

    private void Init()
    {
        // With no recommendation data, the popup keeps its Inspector defaults and creates no
        // icons.
        if (ProxyNetData.Instance.AppRecommend == null)
        {
            return;
        }

        if (ProxyNetData.Instance.AppRecommend.SubTitle.Length > TitleLen)
        {
            Title.text = ProxyNetData.Instance.AppRecommend.SubTitle.Substring(0, TitleLen);
        }
        else
        {
            Title.text = ProxyNetData.Instance.AppRecommend.SubTitle;
        }
        
        AppCout = ProxyNetData.Instance.AppRecommend.Apps.Count;
        // Up to 4 apps use the first layout, and 5 or more use the second.
        if (AppCout <= 4)
        {
            ShowType1();
        }
        else
        {
            ShowType2();
        }
    }

    private void ShowType1()
    {
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x,-120,FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(true);
        Content2.gameObject.SetActive(false);
        // AppCout equals the list length here, so every app gets an icon.
        for (int i = 0; i < ProxyNetData.Instance.AppRecommend.Apps.Count; i++)
        {
            if (i < AppCout)
            {
                GameObject obj =   UnityEngine.Object.Instantiate(AppTemp1.gameObject, Content1);
                UIMoreAppRecIcon appIcon = obj.GetComponent<UIMoreAppRecIcon>();
                appIcon.Init(ProxyNetData.Instance.AppRecommend.Apps[i], OnCellClick);
            }
        }
    }

    private void ShowType2()
    {
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x, -50, FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(false);
        Content2.gameObject.SetActive(true);
        for (int i = 0; i < ProxyNetData.Instance.AppRecommend.Apps.Count; i++)
        {
            // Only the first 8 apps are shown; 10 apps, for example, create 8 icons.
            if (i < AppMaxCout)
            {
                GameObject obj = UnityEngine.Object.Instantiate(AppTemp2.gameObject, Content2);
                UIMoreAppRecIcon appIcon = obj.GetComponent<UIMoreAppRecIcon>();
                appIcon.Init(ProxyNetData.Instance.AppRecommend.Apps[i], OnCellClick);
            }
        }
    }

    private void JumpToOtherPackage(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return;
        }
        DeviceEventHandle.Instance.CallFunction("JumpToOtherPackage", packageName);
    }

    public static bool IsInstalledADiscountApp(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return false;
        }

        return DeviceEventHandle.Instance.IsInstalledPackage(packageName);
    }

    private void OnCellClick(RecommendInfo app)
    {
        // Installed apps are opened directly. Otherwise an address containing "http" opens in a
        // web view after a network check, and any other address does nothing.
        if (IsInstalledADiscountApp(app.PackageName))
        {
            JumpToOtherPackage(app.PackageName);
        }
        else
        {
            if (app.URL!=null&&app.URL.Contains("http"))
            {
                if (!CmdNetStageWarring.CheckNetStage())
                {
                    CmdNetStageWarring.ShowToast("当前无网络");
                    return;
                }
                string url = app.URL;
                DeviceEventHandle.Instance.CallFunction("ShowWebView", url, app.Title);
            }
        }
    }

}

/*
 * Runs app startup as one chain of coroutines, then keeps a one-second clock ticking. Init hooks
 * the per-frame and destroy callbacks and runs the queued module initializers. It then loads
 * hot-update resources and configs and steps through privacy, permission, device, APK-update,
 * game-root and UI-preload stages. GameLaunch then shows the start ad, login, main menu, archive
 * sync and the main-menu popups, and finishes with Launch. Nearly every stage opens a UI or starts
 * a request, then polls a local flag or field until a callback or broadcast sets it, so the stages
 * run one after another. The login, broadcast handlers and sync wait share the archive and cancel
 * fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

[MonoSingletonPath("[Game]/GameManager")]
public class GameManager : ManagerBase, ISingleton
{
    /// <summary>
    /// Resolved through MonoSingletonProperty on each access rather than cached in a field of this
    /// class.
    /// </summary>
    public static GameManager Instance { get { return MonoSingletonProperty<GameManager>.Instance; } }
    public string ProductName = "趣味学堂";

    /// <summary>
    /// Coroutine factory for the login stage; ShowLoginPage yields whatever it returns, and
    /// SetLoginHandle can replace it.
    /// </summary>
    public delegate IEnumerator LoginHandle();

    public delegate void RelyModuleInit();
    /// <summary>
    /// Static so modules can register through SetRelyModule before the singleton exists; Init runs
    /// each entry once and then clears the list, so entries added after that never run.
    /// </summary>
    private static List<RelyModuleInit> _relyModules = new List<RelyModuleInit>();
    /// <summary>
    /// Set true only after UI preload and the short pause at the end of Init, just before
    /// GameLaunch starts.
    /// </summary>
    private bool _inited = false;        //加载完成标识
    /// <summary>
    /// Raised by LoadGameRoot before its load starts and lowered by LoadGameRootDone only on a
    /// successful load; LoadGameRoot waits for it to reach zero.
    /// </summary>
    private int _waitLoadCount = 0;      //资源加载计数

    /// <summary>
    /// Polled by UpdateUserArchiveData; set by a successful archive result or by the cancel-login
    /// broadcast.
    /// </summary>
    private bool _isUpdateArchiveDone = false;
    /// <summary>
    /// True once a sync has been started, either by a successful login on the login page or by
    /// UpdateUserArchiveData itself, so a second server request is not issued.
    /// </summary>
    private bool _isHaveUpdateArchive = false;
    /// <summary>
    /// Set by the cancel-login broadcast; Launch then skips the login-exception check.
    /// </summary>
    private bool _isCancelLogin = false;

    private LoginHandle _loginHandle;  //登陆界面处理流程

    /// <summary>
    /// True while DownloadApkCheck is waiting for the update dialog to finish.
    /// </summary>
    private bool _downLoadApkCheck = false;

    /// <summary>
    /// Cleared before IBindAccount waits and set by LoginCallback from either bind-login broadcast.
    /// </summary>
    bool _isHaveBindAccount = false;

    //时间计数
    private int _passedSecond = 0;
    /// <summary>
    /// Minute and hour are carried from the second counter in CountSecond; each stays below 60
    /// after every carry.
    /// </summary>
    private int _passedMinute = 0;
    private int _passedHour = 0;

    /// <summary>
    /// Waited on by LoadTVFitModule and set by LoadTVFitModuleDone.
    /// </summary>
    bool _isTVFitModuleLoadDone = false;

    #region 生命周期

    /// <summary>
    /// Installs the default login flow only when no handle is set yet, so a handle given earlier
    /// through SetLoginHandle is kept.
    /// </summary>
    public void OnSingletonInit()
    {
        _inited = false;
        if (_loginHandle == null)
        {
            _loginHandle = ShowLoginPage_Common;
        }

    }

    /// <summary>
    /// Steps are ordered: initializers run before UI init, the progress panel must be open before
    /// progress is broadcast, and local hot-update code loads from the app path before later loads
    /// are switched to the hot-update directory.
    /// </summary>
    public IEnumerator Init()
    {
        //帧update
        CoroutineManager.Instance.onUpdate += OnUpdate;
        //Client结束调用
        CoroutineManager.Instance.onDestroy += OnClientDestroy;

        // Runs in registration order.
        for (int i = 0; i < _relyModules.Count; ++i)
        {
            _relyModules[i]();
        }

        // Cleared so the same initializers cannot run twice if Init is entered again.
        _relyModules.Clear();   //清空初始化内容

        ProxyNetData.Instance.InitPrivacy();

        yield return UIManager.Instance.Init();
        yield return OpenProgressPanel();
        DeviceEventHandle.Instance.CallFunction("HideSplash");
        SetLoadProcess(0f);
        // This first load reads from the app path; the two settings below switch later loads (XML,
        // JSON, game root) to the persistent hot-update folder for the current platform.
        ResourcesHotUpdateManager.Instance.SetHotUpdateLoadPath(ResourcesManager.ERESOURCES_LOAD_HOT_PATH.APP_PATH);
        //加载本地热更资源
        yield return ResourcesHotUpdateManager.Instance.InitLocalHotupdateResouseCode((int curIndex, int total) =>
        {
            // Maps hot-update loading onto the first 40% of the bar; for example, file 5 of 10
            // gives (5 / 10) * 0.4 = 0.2.
            SetLoadProcess((curIndex / (float)total) * 0.4f);
        });
        AssetBundleManager.Instance.Log();

        //后续资源查找在热更目录，资源打的是热更资源或者从热更目录读ab
        AssetBundleManager.Instance.HotUpdatePath = Define_Path.PersistentDataPath + "/" + Define_Path.Platform;
        ResourcesManager.Instance.UseHotUpdateResources = true;
        yield return XmlManager.Instance.WaitParseXml(OnXmlParseProgress);
        yield return ConfigurationManager.Instance.WaitParseJson();

        // The privacy prompt is shown before permissions are requested, and the device check runs
        // only after both are settled.
        yield return ShowPrivacy();

        yield return AndroidPermissionCheck();
        //检查设备调试模式和root模式
        yield return ICheckDevice();

        ProxyPlayer.Instance.InitUserInfo();
        ProxyNetData.Instance.InitNetData();
        ADVSystem.LoadAdInfo();
        PaymentManager.Instance.RefreshProductListFromServer();
        ProxyCoupon.Instance.InitData();
        // The APK update check is skipped only in Production mode.
        if (Client.Instance.mode != Client.ClientMode.Production)
        {
            yield return DownloadApkCheck();
        }

        // From here the bar jumps through fixed milestones, 0.5, 0.8, 0.9 and 0.99, rather than
        // tracking real progress.
        SetLoadProcess(0.5f);
        yield return LoadGameRoot();
        SetLoadProcess(0.8f);
        //获取导航开关数据
        yield return NavigationTryLoad();

        SetLoadProcess(0.9f);
        //初始化友盟数据
        UmengHandle.Instance.Init();
        yield return UiPreLoad();
        SetLoadProcess(0.99f);
        // A short pause that keeps the near-full bar on screen before launch continues.
        yield return new WaitForSeconds(0.3f);
        _inited = true;
        yield return GameLaunch();
    }

    /// <summary>
    /// Listeners are added after the start ad but before the login page, so archive results and
    /// cancel or bind broadcasts raised during login reach their handlers; OnClientDestroy removes
    /// the same four.
    /// </summary>
    private IEnumerator GameLaunch()
    {
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
            TeenagerLockTimeUtil.Instance.Init();
        yield return ShowStartAd();

        BroadcastManager.AddListener<bool>(BroadcastCodes.UI_UserArchiveResult, OnUpdateArchiveResult);
        BroadcastManager.AddListener(BroadcastCodes.UI_CancelLogin, StopUpdateUserArchiveData);
        BroadcastManager.AddListener<bool>(XMMiniSdkManager.STR_CallBackBindLogin, LoginCallback);
        BroadcastManager.AddListener<bool>(NewAssistantManager.STR_CallBackBindLogin, LoginCallback);

        yield return ShowLoginPage();

        yield return ShowMainMenu();

        // The sync wait runs only if the player is logged in once the main menu has opened.
        if (ProxyPlayer.Instance.IsLogin)
        {
            yield return UpdateUserArchiveData();
        }
        yield return ShowMainMenuAd();
        yield return ShowMoreApp();
        yield return ShowMainMenuGuideVideo();
        yield return ShowExperienceActivateTip();

        yield return OnMainMenuEnd();

        // Launch runs only after every popup stage has finished.
        Launch();
        yield return null;
    }

    #endregion 生命周期

    /// <summary>
    /// Must be called before Init reaches its initializer loop, or the delegate is never run.
    /// </summary>
    public static void SetRelyModule(RelyModuleInit rely)
    {
        _relyModules.Add(rely);
    }

    #region 启动流程

    /// <summary>
    /// 启动流程
    /// </summary>
    private IEnumerator OpenProgressPanel()
    {
        // Opens the progress panel and polls each fixed update until the open callback fires, so
        // the progress broadcasts that follow have a panel to update.
        XMDebug.Log("加载进度条界面加载开始");
        bool isOpen = false;
        UIManager.Instance.OpenUI(EUITYPE.UpdateRes, (ui) =>
        {
            isOpen = true;
        });
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (isOpen == false)
        {
            yield return wffu;
        }
        XMDebug.Log("加载进度条界面加载结束");
    }

    /// <summary>
    /// On a first run the privacy UI always opens. After that it reopens only when server privacy
    /// info exists, asks for a popup and UIPrivacy reports a newer version; otherwise the stage
    /// ends at once. The stage ends when the UI's CloseFunc runs.
    /// </summary>
    private IEnumerator ShowPrivacy()
    {
        Debug.Log("隐私协议弹窗流程开始");
        bool privacyShowDone = false;
        UIPrivacy.InitLocalVersion();
        if (UIPrivacy.CheckShowed())
        {
            if ((ProxyNetData.Instance.PrivacyInfo != null) && ProxyNetData.Instance.PrivacyInfo.Popup && UIPrivacy.SheckUpdateVersion())
            {
                UIManager.Instance.OpenUI(EUITYPE.Privacy, (ui) =>
                {
                    ((UIPrivacy)ui).CloseFunc = () =>
                    {
                        privacyShowDone = true;
                    };
                });
            }
            else
            {
                privacyShowDone = true;
            }
        }
        else
        {
            UIManager.Instance.OpenUI(EUITYPE.Privacy, (ui) =>
            {
                ((UIPrivacy)ui).CloseFunc = () =>
                {
                    privacyShowDone = true;
                };
            });
        }
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (privacyShowDone == false)
        {
            yield return wffu;
        }
        Debug.Log("隐私协议弹窗流程结束");
    }

    /// <summary>
    /// 安卓权限检查 写文件+通知,录音+相机，定位
    /// </summary>
    private IEnumerator AndroidPermissionCheck()
    {
        // StartUp runs before the check so the permission list is ready for both the check and the
        // tip UI.
        XMDebug.Log("安卓权限检查流程开始");
        PermissionManager.Instance.StartUp();
        bool hasPermision = false;
        if (!PermissionManager.Instance.CheckHaveAllPermission())
        {
            UIManager.Instance.OpenUI(EUITYPE.PermitTip, (ui) =>
            {
                ((UIPermitTip)ui).SetPermitContent(PermissionManager.Instance.PermitArray, (bool result) =>
                {
                    // Set whatever the result is, so startup continues even when permissions are
                    // denied; the result is only logged.
                    hasPermision = true;
                    Debug.Log("权限申请结果：" + result);
                });
            });
        }
        else
        {
            hasPermision = true;
        }
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        while (!hasPermision)
        {
            yield return waitFor;
        }
        XMDebug.Log("安卓权限检查流程结束");
    }

    /// <summary>
    /// Waits up to 5 seconds of scaled frame time for the version-info request to be tried, then
    /// forces the flag so the stage cannot stall. With network and version info present, an update
    /// state other than none opens the ask dialog and waits for its end broadcast; every other case
    /// finishes at once.
    /// </summary>
    private IEnumerator DownloadApkCheck()
    {
        // 更新apk
        XMDebug.Log("apk更新检查流程开始");
        if (ProxyNetData.Instance.VerUpdateTryLoad == false)
        {
            XMDebug.Log("确保apk更新信息流程开始");
            float timer = 0;
            while (ProxyNetData.Instance.VerUpdateTryLoad == false)
            {
                timer += Time.deltaTime;
                if (timer >= 5f)
                {
                    XMDebug.Log("获取apk更新信息超时");
                    ProxyNetData.Instance.VerUpdateTryLoad = true;
                }
                yield return null;
            }
            XMDebug.Log("确保apk更新信息流程结束");
        }
        // Must be set before DownloadApkCheckDone can run below; setting it afterwards would undo
        // that call and leave the wait loop spinning.
        _downLoadApkCheck = true;
        bool needDownLoadCheck = false;
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NONE && ProxyNetData.Instance.verUpInfo != null)
        {
            UIDownloadApk.EAPKUPDATESTATE updateState = UIDownloadApk.EAPKUPDATESTATE.none;
            updateState = UIDownloadApk.CheckNeedUpdate(ProxyNetData.Instance.verUpInfo.Version, ProxyNetData.Instance.verUpInfo.Force);
            if (updateState != UIDownloadApk.EAPKUPDATESTATE.none)
            {
                needDownLoadCheck = true;
                // Subscribed before AskForUpdate so an end broadcast raised during that call is
                // not missed.
                BroadcastManager.AddListener(BroadcastCodes.UI_DownLoadApkEnd, DownloadApkCheckDone);
                UIDownloadApk.AskForUpdate(updateState);
            }
        }
        if (!needDownLoadCheck)
        {
            DownloadApkCheckDone();
        }

        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (_downLoadApkCheck)
        {
            yield return wffu;
        }
        XMDebug.Log("apk更新检查流程结束");
    }

    /// <summary>
    /// Also called directly when no dialog was shown; removing a listener that was never added is
    /// part of that path.
    /// </summary>
    private void DownloadApkCheckDone()
    {
        BroadcastManager.RemoveListener(BroadcastCodes.UI_DownLoadApkEnd, DownloadApkCheckDone);
        this._downLoadApkCheck = false;
    }

    /// <summary>
    /// Same 5-second timeout pattern as the APK check: the flag is forced true on timeout so
    /// startup continues without navigation data.
    /// </summary>
    private IEnumerator NavigationTryLoad()
    {
        if (ProxyNetData.Instance.NavigationTryLoad == false)
        {
            XMDebug.Log("确保导航开关加载信息流程开始");
            float timer = 0;
            while (ProxyNetData.Instance.NavigationTryLoad == false)
            {
                timer += Time.deltaTime;
                if (timer >= 5f)
                {
                    Debug.Log("获取导航开关信息超时");
                    ProxyNetData.Instance.NavigationTryLoad = true;
                }
                yield return null;
            }
            XMDebug.Log("确保导航开关信息加载流程结束");
        }
    }

    /// <summary>
    /// Loads StartAd, Login and MainMenu one at a time. The lambdas share the reassigned loadType
    /// variable, which works only because each WaitUntil finishes before the variable changes.
    /// </summary>
    private IEnumerator UiPreLoad()
    {
        XMDebug.Log("界面预加载流程开始");
        EUITYPE loadType = EUITYPE.None;
        loadType = EUITYPE.StartAd;
        UIManager.Instance.LoadUI(loadType);
        yield return new WaitUntil(() =>
        {
            return UIManager.Instance.GetLoadedUI(loadType) != null;
        });
        loadType = EUITYPE.Login;
        UIManager.Instance.LoadUI(loadType);
        yield return new WaitUntil(() =>
        {
            return UIManager.Instance.GetLoadedUI(loadType) != null;
        });
        loadType = EUITYPE.MainMenu;
        UIManager.Instance.LoadUI(loadType);
        yield return new WaitUntil(() =>
        {
            return UIManager.Instance.GetLoadedUI(loadType) != null;
        });
        XMDebug.Log("界面预加载流程结束");
    }

    /// <summary>
    /// Waits up to 5 seconds for ad info to be tried. With network and ad info, it uses the StartAd
    /// UI preloaded by UiPreLoad and waits for its image; the ad is shown only if the image loaded,
    /// and the stage ends on OnAdFinish.
    /// </summary>
    private IEnumerator ShowStartAd()
    {
        XMDebug.Log("启动广告流程开始");

        // 下载广告图
        if (ProxyNetData.Instance.StartAdTryLoad == false)
        {
            XMDebug.Log("确保启动广告信息流程开始");
            float timer = 0;
            while (ProxyNetData.Instance.StartAdTryLoad == false)
            {
                timer += Time.deltaTime;
                if (timer >= 5f)
                {
                    XMDebug.Log("获取启动广告更新信息超时");
                    ProxyNetData.Instance.StartAdTryLoad = true;
                }
                yield return null;
            }
            XMDebug.Log("确保启动广告信息流程结束");
        }

        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        bool startAdDone = false;
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NONE && ProxyNetData.Instance.StartAd != null)
        {
            var uis = UIManager.Instance.GetLoadedUI(EUITYPE.StartAd) as UIStartAd;
            while (uis == null)
            {
                yield return wffu;
            }
            yield return uis.WaitAdImageGot();
            // On a failed image the preloaded StartAd UI is closed and the stage ends without
            // showing an ad.
            if (uis.IsAdPicLoadSucess)
            {
                UIManager.Instance.OpenUI(EUITYPE.StartAd, (uibase) =>
                {
                    // The progress panel is closed as soon as the ad is shown, so it does not stay
                    // under the ad.
                    TryCloseUI(EUITYPE.UpdateRes);

                    UIStartAd startAd = uibase as UIStartAd;
                    startAd.OnAdFinish = () => { startAdDone = true; };
                    startAd.ShowStartAd();
                });
            }
            else
            {
                UIManager.Instance.CloseUI(EUITYPE.StartAd);
                startAdDone = true;
            }
        }
        else
        {
            startAdDone = true;
        }
        while (!startAdDone)
        {
            yield return wffu;
        }
        XMDebug.Log("启动广告流程结束");
    }

    /// <summary>
    /// Null is ignored, so the current handle cannot be cleared through this method.
    /// </summary>
    public void SetLoginHandle(LoginHandle function)
    {
        if (function != null)
        {
            _loginHandle = function;
        }
    }

    private IEnumerator ShowLoginPage()
    {
        if (_loginHandle != null)
        {
            yield return _loginHandle();
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// The login UI opens only when the player is not logged in and navigation data has visitor
    /// login switched on; every other case ends the stage at once. A true login result marks a sync
    /// as started, so UpdateUserArchiveData waits instead of sending another request.
    /// </summary>
    private IEnumerator ShowLoginPage_Common()
    {
        XMDebug.Log("登录页流程开始");

        bool loginPageDone = false;

        if (!ProxyPlayer.Instance.IsLogin && ProxyNetData.Instance.navigation != null
            && ProxyNetData.Instance.navigation.visitorLogin != null
            && ProxyNetData.Instance.navigation.visitorLogin.bSwitch)
        {
            UIManager.Instance.OpenUI(EUITYPE.Login, (ui) =>
            {
                // Earlier screens are closed only once the login UI has loaded.
                TryCloseUI(EUITYPE.UpdateRes);
                TryCloseUI(EUITYPE.StartAd);
                ((UILogin)ui).OnLoginFinish = (result) =>
                {
                    if (result)
                    {
                        _isHaveUpdateArchive = true;
                    }
                    loginPageDone = true;
                };

            });
        }
        else
        {
            loginPageDone = true;
        }

        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (loginPageDone == false)
        {
            yield return wffu;
        }
        XMDebug.Log("登录页流程结束");
    }

    /// <summary>
    /// When the player is not logged in, CheckSectionPayed passes and UIBindAccount.GotoBindAccount
    /// returns true, this waits frame by frame until a bind-login broadcast reaches LoginCallback.
    /// </summary>
    IEnumerator IBindAccount()
    {

        if (!ProxyPlayer.Instance.IsLogin && ProxyPlayer.Instance.CheckSectionPayed() && UIBindAccount.GotoBindAccount())
        {
            _isHaveBindAccount = false;
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (!_isHaveBindAccount)
            {
                yield return wait;
            }
        }

        yield return null;
    }

    private void LoginCallback(bool isSuccess)
    {
        // The success value is ignored; any callback ends the bind wait.
        _isHaveBindAccount = true;
    }

    /// <summary>
    /// Case 1: login already started a sync, so it only waits. Case 2: the player is logged in with
    /// no sync started, so it requests server info and then waits. The wait ends on a successful
    /// archive result or a cancel broadcast.
    /// </summary>
    private IEnumerator UpdateUserArchiveData()
    {
        XMDebug.Log(XMDebug.COLOR.asset, "数据同步流程开始");
        if (!_isHaveUpdateArchive && ProxyPlayer.Instance.IsLogin)
        {
            _isHaveUpdateArchive = true;
            ProxyPlayer.Instance.InitUserServerInfo();
        }

        if (_isHaveUpdateArchive)
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (!_isUpdateArchiveDone)
            {
                yield return wait;
            }
        }
        XMDebug.Log(XMDebug.COLOR.asset, "数据同步流程结束");
        yield return null;
    }

    /// <summary>
    /// Ends the sync wait without a successful result and marks the launch as cancelled for Launch.
    /// </summary>
    void StopUpdateUserArchiveData()
    {
        _isCancelLogin = true;
        _isUpdateArchiveDone = true;
    }

    /// <summary>
    /// Failure leaves _isUpdateArchiveDone false, so the sync wait continues. With exception code 0
    /// and no network, a logged-in player gets a retry alert and the local failure record is
    /// loaded; in every other failure case the exception code goes to LoginManager.
    /// </summary>
    private void OnUpdateArchiveResult(bool result)
    {
        XMDebug.Log("同步结果", result);
        XMDebug.Log("PermissionSynResult", LoginManager.Instance.PermissionSynResult);

        if (!result)
        {
            BroadcastManager.Broadcast(BroadcastCodes.DESTORY_NETWORK_UI, true);
            if (ProxyPlayer.Instance.LoginExceptionCode == 0)
            {
                if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NONE)
                {
                    // 检测无网络连接
                    if (ProxyPlayer.Instance.IsLogin)
                    {
                        // Retry checks the exception code again. If it is still 0 and the network
                        // is back, it requests server info again and closes the alert, and the new
                        // result comes back through this handler. If there is still no network, it
                        // only shows a toast.
                        Alert.Show("检测到网络异常，无法进行数据同步\n请检查网络是否正常连接", "", new List<AlertBtnInfo>() { new AlertBtnInfo("重试", () =>
                           {
                               // 登录成功了，又无网络连接
                               if (ProxyPlayer.Instance.LoginExceptionCode == 0)
                               {
                                   if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NONE)
                                   {
                                       ProxyPlayer.Instance.InitUserServerInfo();
                                       UIManager.Instance.CloseUI(EUITYPE.Alert);
                                   }
                                   else
                                   {
                                       Toast.Show("网络连接失败，请重试");
                                   }
                               }
                               else
                               {
                                   UIManager.Instance.CloseUI(EUITYPE.Alert);
                                   LoginManager.Instance.DealLoginException(ProxyPlayer.Instance.LoginExceptionCode);
                               }
                           }, false) }, null);
                    }
                    // 读取本地失败记录
                    ArchiveManager.Instance.LoadLocalArchiveFailRecord();
                }
                else
                {
                    LoginManager.Instance.DealLoginException(ProxyPlayer.Instance.LoginExceptionCode);
                }
                return;
            }
            else
            {
                LoginManager.Instance.DealLoginException(ProxyPlayer.Instance.LoginExceptionCode);
                return;
            }
        }
        // Only success ends the sync wait and broadcasts the end of the archive result.
        _isUpdateArchiveDone = true;
        BroadcastManager.Broadcast(BroadcastCodes.UI_UserArchiveResultEnd);
        return;
    }

    /// <summary>
    /// Waits for the preloaded main menu and turns off its experience check until OnMainMenuEnd
    /// turns it back on. It then opens the menu with the first-open extra. The load callback closes
    /// the progress, ad and login screens.
    /// </summary>
    private IEnumerator ShowMainMenu()
    {
        XMDebug.Log(XMDebug.COLOR.asset, "首页流程开始");

        bool opened = false;
        UIMainMenu mainMenu = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu) as UIMainMenu;
        if (mainMenu == null)
        {
            yield return new WaitUntil(() =>
            {
                return UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu) != null;
            });
            mainMenu = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu) as UIMainMenu;
        }
        //准备开始打开，屏蔽一切操作
        mainMenu.IsNeedCheckExperienceActivate = false;
        UIIntent intent = new UIIntent(EUITYPE.MainMenu);
        intent.LoadDoneCallback = (ui) =>
        {
            TryCloseUI(EUITYPE.UpdateRes);
            TryCloseUI(EUITYPE.StartAd);
            TryCloseUI(EUITYPE.Login);
            BroadcastManager.Broadcast(BroadcastCodes.DESTORY_NETWORK_UI, false);
            opened = true;
        };
        intent.PutExtra("firstopen", true);
        UIManager.Instance.OpenUI(intent);
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (!opened)
        {
            yield return wffu;
        }
        XMDebug.Log(XMDebug.COLOR.asset, "首页流程结束");
    }

    /// <summary>
    /// The tip ad is loaded only when the main menu is loaded, the show-count check passes and no
    /// experience activation is pending, so the ad and the activation tip are never queued
    /// together. The ad is shown only if its image loaded.
    /// </summary>
    private IEnumerator ShowMainMenuAd()
    {
        XMDebug.Log(XMDebug.COLOR.asset, "首页弹窗广告流程开始");
        bool adDone = false;
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        if (UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu))
        {
            if (UITipAd.CheckShowTimes() && !ProxyPlayer.Instance.IsNeedShowExperienceActivate())
            {
                UIManager.Instance.LoadUI(EUITYPE.TipAd);
                yield return new WaitUntil(() =>
                {
                    return UIManager.Instance.GetLoadedUI(EUITYPE.TipAd) != null;
                });
                var uis = UIManager.Instance.GetLoadedUI(EUITYPE.TipAd) as UITipAd;
                yield return uis.WaitAdImageGot();
                if (uis.IsAdPicLoadSucess)
                {
                    UIManager.Instance.OpenUI(EUITYPE.TipAd, (ui) =>
                    { (ui as UITipAd).SetFinishCallback(() => { adDone = true; }); });
                }
                else
                {
                    UIManager.Instance.CloseUI(EUITYPE.TipAd);
                    adDone = true;
                }
            }
            else
            {
                adDone = true;
            }
        }
        else
        {
            adDone = true;
        }

        while (!adDone)
        {
            yield return wffu;
        }
        XMDebug.Log(XMDebug.COLOR.asset, "首页弹窗广告流程结束");
    }

    /// <summary>
    /// Shows the app recommendation UI only when server data gives a show number above zero and
    /// UIMoreApp's show-times check passes; the stage waits for its finish callback.
    /// </summary>
    private IEnumerator ShowMoreApp()
    {
        bool showMoreApp = false;
        if (ProxyNetData.Instance.AppRecommend != null && ProxyNetData.Instance.AppRecommend.ShowNumber > 0 && UIMoreApp.CheckShowTimes())
        {
            UIManager.Instance.OpenUI(EUITYPE.MoreApp, (ui) =>
            {
                UIMoreApp moreApp = ui as UIMoreApp;
                moreApp.SetFinishCallback(() => { showMoreApp = true; });
            });
        }
        else
        {
            showMoreApp = true;
        }
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (!showMoreApp)
        {
            yield return wffu;
        }
    }


    /// <summary>
    /// Runs only on the first application open. Any toast is closed first. When the video UI loads
    /// it sets Time.timeScale to 0 and pauses sound. The onClose callback ends the wait and starts
    /// music again.
    /// </summary>
    private IEnumerator ShowMainMenuGuideVideo()
    {
        XMDebug.Log(XMDebug.COLOR.asset, "首页引导视频流程开始");
        bool guideDone = false;
        if (ProxyPlayer.Instance.IsFirstTimeOpenApplication)
        {
            if (UIManager.Instance.GetLoadedUI(EUITYPE.Toast) != null)
            {
                UIManager.Instance.CloseUI(EUITYPE.Toast);
            }

            UIIntent intent = new UIIntent(EUITYPE.VideoGuide);
            intent.PutExtra("path", "Video/GuideVideo");
            intent.PutExtra("uMname", "新手引导视频");
            Callback onClose = () => { guideDone = true; AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM); AudioManager.Instance.PlayMusic(); };
            intent.PutExtra("onClose", onClose);
            intent.LoadDoneCallback = (uibase) =>
            {
                Time.timeScale = 0;
                AudioManager.Instance.PauseSound();
            };
            UIManager.Instance.OpenUI(intent);
        }
        else
        {
            guideDone = true;
        }
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (!guideDone)
        {
            yield return wffu;
        }
        XMDebug.Log(XMDebug.COLOR.asset, "首页引导视频流程结束");
    }

    /// <summary>
    /// Delegates to the main menu's activation tip when an activation is needed and the menu is
    /// loaded; every other case ends the stage at once.
    /// </summary>
    private IEnumerator ShowExperienceActivateTip()
    {
        XMDebug.Log(XMDebug.COLOR.asset, "首页体验卡激活开始");
        bool end = false;
        if (ProxyPlayer.Instance.IsNeedShowExperienceActivate())
        {
            UIMainMenu mainMenu = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu) as UIMainMenu;
            if (mainMenu != null)
            {
                mainMenu.ShowExperienceActivateTip(() => { end = true; });
            }
            else
            {
                end = true;
            }
        }
        else
        {
            end = true;
        }
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        while (!end)
        {
            yield return wffu;
        }

        XMDebug.Log(XMDebug.COLOR.asset, "首页体验卡激活结束");
    }

    /// <summary>
    /// Waits one frame before turning the main menu's experience check back on and broadcasting the
    /// two end-of-startup codes.
    /// </summary>
    private IEnumerator OnMainMenuEnd()
    {
        yield return null;
        UIMainMenu mainMenu = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu) as UIMainMenu;
        if (mainMenu != null)
        {
            mainMenu.IsNeedCheckExperienceActivate = true;
        }
        BroadcastManager.Broadcast(BroadcastCodes.DESTORY_NETWORK_UI, true);
        BroadcastManager.Broadcast(BroadcastCodes.SHOW_UPDATE_ADEVICEID);
    }

    /// <summary>
    /// 启动结束
    /// </summary>
    public void Launch()
    {
        //计时器 1秒1次
        base.InvokeRepeating("CountSecond", 0f, 1f);
        // InvokeRepeating starts CountSecond by name every second; its calls run in later update
        // cycles, so GameRest is initialized before the first tick.
        GameRest.Instance.Init();

        // A cancelled login skips the exception check.
        if (!_isCancelLogin)
        {
            CheckLoginException();

        }

        XMDebug.Log(XMDebug.COLOR.asset, "启动流程完毕");
        // A leftover folder under the persistent data path is removed on every launch.
        FileTools.DeleteFolder(Application.persistentDataPath + "/tencent");//删除广点通生成的读不到文件夹
    }

    /// <summary>
    /// LoginManager is called only when the player has a login exception.
    /// </summary>
    private void CheckLoginException()
    {
        if (ProxyPlayer.Instance.HasLoginException)
        {
            LoginManager.Instance.DealLoginException(ProxyPlayer.Instance.LoginExceptionCode);
        }
    }

    /// <summary>
    /// Broadcasts a 0-to-1 fraction that the progress panel shows.
    /// </summary>
    private void SetLoadProcess(float process)
    {
        BroadcastManager.Broadcast(BroadcastCodes.SET_LOAD_PROCESS, process);
    }
    /// <summary>
    /// 尝试关闭界面
    /// </summary>
    /// <param name="type">Type.</param>
    void TryCloseUI(EUITYPE type)
    {
        // Checks that the UI is loaded first, so stages can close screens that may never have
        // opened.
        if (UIManager.Instance.GetLoadedUI(type) != null)
            UIManager.Instance.CloseUI(type);
    }

    #endregion 启动流程

    /// <summary>
    /// 秒表
    /// </summary>
    private void CountSecond()
    {
        // Each tick adds one second and reports it. At 60 seconds, one minute is carried and
        // seconds drop back to 0; at 60 minutes, one hour is carried the same way. For example,
        // second 59 plus 1 gives minute +1 and second 0, and PassMinute fires, so the network
        // check runs once every 60 ticks.
        this._passedSecond += 1;
        this.PassSeond();
        if (this._passedSecond >= 60)
        {
            this._passedMinute += 1;
            this._passedSecond -= 60;

            this.PassMinute();

            if (this._passedMinute >= 60)
            {
                this._passedHour += 1;
                this._passedMinute -= 60;
            }
        }
    }

    /// <summary>
    /// 每秒调用
    /// </summary>
    private void PassSeond()
    {
        // Reports one elapsed second to GameRest on every tick.
        GameRest.Instance.TimePassed(1);
    }

    /// <summary>
    /// 每分钟调用
    /// </summary>
    private void PassMinute()
    {
        DeviceManager.Instance.CheckNetworkState();
    }

    #region 事件监听

    /// <summary>
    /// The else-if chain handles at most one of up, down or held for mouse button 0 in each frame,
    /// with release checked first.
    /// </summary>
    private void OnUpdate()
    {
        //获取用户输入
        if (Input.GetMouseButtonUp(0))
        {
            OnTouchUp(Input.mousePosition);
        }
        else if (Input.GetMouseButtonDown(0))
        {
            OnTouchDown(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            OnTouchPress(Input.mousePosition);
        }
    }

    /// <summary>
    /// Undoes the four listeners added in GameLaunch and the two hooks added in Init.
    /// </summary>
    private void OnClientDestroy()
    {
        BroadcastManager.RemoveListener<bool>(BroadcastCodes.UI_UserArchiveResult, OnUpdateArchiveResult);
        BroadcastManager.RemoveListener(BroadcastCodes.UI_CancelLogin, StopUpdateUserArchiveData);
        BroadcastManager.RemoveListener<bool>(XMMiniSdkManager.STR_CallBackBindLogin, LoginCallback);
        BroadcastManager.RemoveListener<bool>(NewAssistantManager.STR_CallBackBindLogin, LoginCallback);

        //帧update
        CoroutineManager.Instance.onUpdate -= OnUpdate;
        //Client结束调用
        CoroutineManager.Instance.onDestroy -= OnClientDestroy;
    }

    #endregion 事件监听

    #region 用户输入

    void OnTouchDown(Vector2 clickPos)
    {

    }

    void OnTouchPress(Vector2 clickPos)
    {

    }

    void OnTouchUp(Vector2 clickPos)
    {

    }

    #endregion 用户输入

    /// <summary>
    /// Passed to WaitParseXml, but XML progress is not shown on the load bar.
    /// </summary>
    private void OnXmlParseProgress(float progress)
    {
    }

    /// <summary>
    /// 创建游戏主对象
    /// </summary>
    private IEnumerator LoadGameRoot()
    {
        // Bumps the counter, starts a hot-update load of the root prefab, and polls each fixed
        // update until LoadGameRootDone brings the counter back to zero.
        AssetItem loadItem = new AssetItem("prefabs/gameroot", "GameController").SetHotUpdate(true).SetFinishCallBack(LoadGameRootDone);
        _waitLoadCount++;
        ResourcesManager.Instance.Load(loadItem);
        while (_waitLoadCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    /// <summary>
    /// On success the prefab is instantiated with the clone suffix removed, given a GameController
    /// if it lacks one, and parented under this manager. The counter is then lowered and the asset
    /// item unloaded. On failure it only logs an error.
    /// </summary>
    private void LoadGameRootDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            GameObject GameRoot = GameObject.Instantiate(loadItem.AssetObjectDic["GameController"] as GameObject);
            GameObjectTool.ReplaceNameWithoutClone(GameRoot);//去掉名称后面所带的(Clone)
            if (!GameRoot.TryGetComponent<GameController>(out _)) GameRoot.AddComponent<GameController>();
            GameRoot.transform.SetParent(this.transform);
            _waitLoadCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("Load GameRoot Fail");
        }
    }

    /// <summary>
    /// The debug-mode check runs only in Release mode, and its alert quits the app. The root check
    /// runs in every mode, and its alert clears the wait when dismissed. Startup waits while either
    /// alert is pending.
    /// </summary>
    private IEnumerator ICheckDevice()
    {
        bool handle = false;
        if (Client.Instance.mode == Client.ClientMode.Release)
        {
            if (CheckDebugMode())
            {
                handle = true;
                Alert.Show("您的设备开启了调试模式，暂无法使用app", "请关闭“调试模式”后重启app",
                    new List<AlertBtnInfo>() { new AlertBtnInfo("知道了", () =>
                    {
                        UIManager.Instance.CloseUI(EUITYPE.Alert);
                        Application.Quit();
                    }) });
            }
        }

        if (CheckRootMode())
        {
            handle = true;
            Alert.Show("您的设备已开启root权限", "为了能正常使用，建议您关闭root权限",
            new List<AlertBtnInfo>() { new AlertBtnInfo("知道了", () =>
                    {
                        UIManager.Instance.CloseUI(EUITYPE.Alert);
                        handle = false;
                    }) });
        }

        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (handle)
            yield return wait;
        yield return null;
    }

    /// <summary>
    /// Returns false on any platform but Android, and also when the native call throws.
    /// </summary>
    private bool CheckDebugMode()
    {
        bool result = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                result = DeviceEventHandle.Instance.CallFunction<bool>("IsDebuggerConnected");
            }
            catch (System.Exception)
            {
            }

        }
        return result;
    }

    /// <summary>
    /// Same pattern as CheckDebugMode: false off Android or when the native call throws.
    /// </summary>
    private bool CheckRootMode()
    {
        bool result = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                result = DeviceEventHandle.Instance.CallFunction<bool>("IsDeviceRooted");
            }
            catch (System.Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Starts a hot-update load of the TVFit prefab and waits frame by frame for
    /// LoadTVFitModuleDone to set the flag.
    /// </summary>
    private IEnumerator LoadTVFitModule()
    {
        _isTVFitModuleLoadDone = false;
        AssetItem loadItem = new AssetItem("prefabs/tvfit", "TVFit").SetHotUpdate(true).SetFinishCallBack(LoadTVFitModuleDone);
        ResourcesManager.Instance.Load(loadItem);
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while (!_isTVFitModuleLoadDone)
        {
            yield return wait;
        }
    }

    /// <summary>
    /// On success the prefab is instantiated with the clone suffix removed and the asset item
    /// unloaded. On failure it only logs an error, and the flag stays false.
    /// </summary>
    private void LoadTVFitModuleDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            GameObjectTool.ReplaceNameWithoutClone(GameObject.Instantiate(loadItem.AssetObjectDic["TVFit"] as GameObject));
            _isTVFitModuleLoadDone = true;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("Load TVFit Fail");
        }
    }
}

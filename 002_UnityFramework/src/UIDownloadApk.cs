using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.IO;
using OnceCallback = System.Action<int>;
using System;
#if UNITY_IPHONE
	using UnityEngine.iOS;
#endif

using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using UnityFramework;

/// <summary> Apk更新相关界面 </summary>
public class UIDownloadApk : UIBase
{
    const string _apkSaveKey = "apkLenghtSaveKey";
    const string _showDownLoadTimesKey = "showDownLoadTimesKey";
    [SerializeField] Button _cancelBtn;
    [SerializeField] Text _cancelBtnText;
    [SerializeField] Button _okBtn;
    [SerializeField] Text _okBtnText;
    [SerializeField] GameObject _waitObj;
    [SerializeField] Button _closeBtn;
    [SerializeField] Text _titleText;
    [SerializeField] Text _content;
    bool _downLoadClicked;
    static EAPKUPDATESTATE _askState;

    public EAPKUPDATESTATE UpdateState { get; set; }

    /// <summary> Ui销毁方法 </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<string>((ushort)BroadcastEvent.DownLoadClicked, DownloadClicked);
        BroadcastManager.RemoveListener((ushort)BroadcastEvent.OnWebPageClose, DownloadPageReturn);
    }

    public override void OnCreate()
    {
        base.OnCreate();

        _okBtn.onClick.AddListener(OnOKBtnClick);
        _cancelBtn.onClick.AddListener(OnCancelBtnClick);
        _closeBtn.onClick.AddListener(OnCancelBtnClick);
        BroadcastManager.AddListener<string>((ushort)BroadcastEvent.DownLoadClicked, DownloadClicked);
        BroadcastManager.AddListener((ushort)BroadcastEvent.OnWebPageClose, DownloadPageReturn);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        Refresh();
    }

    public override void OnBackPressed()
    {
    }

    public void SetCancelBtnText(string str)
    {
        _cancelBtnText.text = str;
        _cancelBtn.gameObject.SetActive(true);
    }

    public void SetOkBtnText(string str)
    {
        _okBtnText.text = str;
        _okBtn.gameObject.SetActive(true);
    }
    public void SetTitle(string title)
    {
        title = title.Replace("/r/n", "\n");
        _titleText.text = title;
        _titleText.gameObject.SetActive(true);
    }
    public void SetContent(string str, int size = 30, TextAnchor alignment = TextAnchor.MiddleCenter)
    {
        str = str.Replace("/r/n", "\n");
        _content.text = str;
        _content.fontSize = size;
        _content.alignment = alignment;
        _content.gameObject.SetActive(true);
    }

    public void SetCloseBtnActive(bool bo)
    {
        _closeBtn.gameObject.SetActive(bo);
    }

    void Refresh()
    {
    }

    #region 请求下载部分
    /// <summary> 请求Apk数据 </summary>
    public void PrepareLoad()
    {
        // 检查当前网络是否可用
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
        {
            ShowNoneNetworkTipWindow();
        }
        else if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.MobileNetwork)
        {
            ShowMobileNetWorkTipWindow();
        }
        else
        {
            BeginLoad();
        }
    }

    /// <summary> 请求Apk数据 </summary>
    void BeginLoad()
    {
        VerUpInfo info = ProxyNetData.Instance.verUpInfo;
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { info.URL, "新版本更新", 0 });
    }

    void ShouldBeginReload()
    {
        // 检查当前网络是否可用
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
        {
            ShowNoneNetworkTipWindow();
        }
        else
        {
            BeginLoad();
        }
    }

    /// <summary> 流量提示 </summary>
    void ShowMobileNetWorkTipWindow()
    {
        List<AlertBtnInfo> infos = new List<AlertBtnInfo>()
        {
            new AlertBtnInfo("继续下载", delegate { ShouldBeginReload(); }, true),
            new AlertBtnInfo("取  消", delegate { OnMobileNetWindowCancelClick(); }, true),
        };
        Alert.Show("流量提示!", "当前为非WiFi网络环境，更新下载可能\n产生费用，建议连接WiFi后下载。", infos);
    }

    void OnMobileNetWindowCancelClick()
    {
        if (UpdateState == EAPKUPDATESTATE.normalUpdate)
        {
            BroadcastManager.Broadcast((ushort)BroadcastEvent.AppInitialStart);
            UIManager.Instance.CloseUI(this);
        }
    }

    /// <summary> 网络提示 </summary>
    void ShowNoneNetworkTipWindow()
    {
        List<AlertBtnInfo> infos = new List<AlertBtnInfo>()
        {
            new AlertBtnInfo("好的", delegate{ 
                UIManager.Instance.CloseUI(EUITYPE.Alert);
                if (!ProxyNetData.Instance.verUpInfo.Force)
                {
                    UIManager.Instance.CloseUI(EUITYPE.DownloadApk);
                    BroadcastManager.Broadcast((ushort)BroadcastEvent.AppInitialStart);
                }
            }, true),
        };
        Alert.Show("更新不成功\n请检查网络是否正常哦~", "", infos);
    }

    void DownloadClicked(string result)
    {
        Debug.Log("收到点击下载回调");
        Hashtable jsonResult = MiniJSON.jsonDecode(result) as Hashtable;
        if (jsonResult == null)
        {
            Debug.LogWarning("Json数据解析失败");
            return;
        }
        string eventType = (string)jsonResult["msg_type"];
        if (!eventType.Equals("download_app"))
            return;
        _downLoadClicked = true;
    }

    void DownloadPageReturn()
    {
        if (_askState == EAPKUPDATESTATE.forceUpdate)
        {
            if (_downLoadClicked)
            {
                _okBtn.gameObject.SetActive(false);
                _waitObj.transform.position = _okBtn.transform.position;
                _waitObj.SetActive(true);
            }
        }
        else
        {
            UIManager.Instance.CloseUI(EUITYPE.DownloadApk);
            BroadcastManager.Broadcast((ushort)BroadcastEvent.AppInitialStart);
        }
    }

    #endregion

    #region 更新检测部分
    /// <summary> 检测是否更新 </summary>
    public static EAPKUPDATESTATE CheckNeedUpdate(string version, bool isForce)
    {
        EAPKUPDATESTATE apkUpdateState = EAPKUPDATESTATE.none;

        if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(ConfigManager.Instance.Version))
        {
            bool canUpdate = false;
            string[] recvVersion = version.Split('.');
            string[] localVersion = ConfigManager.Instance.Version.Split('.');
            for (int i = 0; i < recvVersion.Length; i++)
            {
                if (i < localVersion.Length)
                {
                    if (int.Parse(recvVersion[i]) > int.Parse(localVersion[i]))
                    {
                        canUpdate = true;
                        break;
                    }
                    else if (int.Parse(recvVersion[i]) < int.Parse(localVersion[i]))
                    {
                        canUpdate = false;
                        break;
                    }
                }
                else
                {
                    canUpdate = true;
                }
            }

            if (canUpdate)
            {
                if (isForce)
                {
                    apkUpdateState = EAPKUPDATESTATE.forceUpdate;
                }
                else
                {
                    apkUpdateState = EAPKUPDATESTATE.normalUpdate;
                    if (TodayShowedTimes() >= 3)
                    {
                        apkUpdateState = EAPKUPDATESTATE.none;
                    }
                }
            }
        }

        return apkUpdateState;
    }

    void DeleteApkLowerThan(string version)
    {
        FileTool.CreateDirectory(Define_Path.ApkPath);
        DirectoryInfo info = new DirectoryInfo(Define_Path.ApkPath);
        FileInfo[] files = info.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].Name.Contains(".apk"))
            {
                string[] fileVersion = files[i].Name.Replace(".apk", "").Split('.');
                string[] localVersion = version.Split('.');
                bool shouldDelete = true;
                for (int j = 0; j < fileVersion.Length; j++)
                {
                    if (localVersion.Length > j)
                    {
                        if (int.Parse(fileVersion[j]) > int.Parse(localVersion[j]))
                        {
                            shouldDelete = false;
                            break;
                        }
                    }
                    else
                    {
                        shouldDelete = false;
                    }
                }

                if (shouldDelete)
                {
                    files[i].Delete();
                }
            }
        }
    }

    public static void AskForUpdate(EAPKUPDATESTATE state)
    {
        _askState = state;
        TodayShowedTimes(1);
        UIManager.Instance.OpenUI(EUITYPE.DownloadApk, OnDownloadApkAppear);
    }

    public static void OnDownloadApkAppear(UIBase uibase)
    {
        UIDownloadApk view = uibase as UIDownloadApk;
        if (_askState == EAPKUPDATESTATE.normalUpdate)  // 正常更新
        {
            view.SetTitle("发现新版本!");
            view.SetContent(ProxyNetData.Instance.verUpInfo.Intro, 30, TextAnchor.MiddleLeft);
            view.SetOkBtnText("去更新");
            view.SetCancelBtnText("取消");
            view.SetCloseBtnActive(true);
        }
        else
        {
            view.SetTitle("发现新版本!");
            view.SetContent("<color=#FF884A>更新版本后才可以继续使用哦~</color>", 30, TextAnchor.MiddleCenter);
            view.SetOkBtnText("去更新");
            view.SetCancelBtnText("退出应用");
            view.SetCloseBtnActive(false);
        }
    }

    public void OnOKBtnClick()
    {
        PrepareLoad();
    }

    public void OnCancelBtnClick()
    {
        if (_askState == EAPKUPDATESTATE.forceUpdate)
        {
            Application.Quit();
        }
        else
        {
            UIManager.Instance.CloseUI(this);
            BroadcastManager.Broadcast((ushort)BroadcastEvent.AppInitialStart);
        }
    }

    public static void OnDownloadApkWindowAppear(UIBase uibase)
    {
        (uibase as UIDownloadApk).UpdateState = _askState;
        (uibase as UIDownloadApk).PrepareLoad();
    }

    private static int TodayShowedTimes(int addTimes = 0)
    {
        int result = 0;
        string saveKey = _showDownLoadTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(saveKey))
        {
            result = PlayerPrefs.GetInt(saveKey);
        }
        PlayerPrefs.SetInt(saveKey, result + addTimes);
        PlayerPrefs.Save();
        return result;
    }

    #endregion

    public enum EAPKUPDATESTATE
    {
        none,               // 无更新
        normalUpdate,       // 正常更新
        forceUpdate,        // 强制更新
    }
}

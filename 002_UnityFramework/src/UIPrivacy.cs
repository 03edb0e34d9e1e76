/*
 * Privacy-policy and user-agreement popup, plus static helpers that track consent in PlayerPrefs.
 * The "Privacy" int key stores 1 once the user agrees. "PrivacyUpdateVersion" stores the version
 * of the text last accepted, with "-1" meaning unknown. InitLocalVersion seeds the version,
 * CheckShowed reads the flag, and SheckUpdateVersion compares the stored version with the online
 * one. Agreeing records both values, closes the popup and calls CloseFunc. Closing clears the flag
 * and quits the application. The two text buttons open a panel that downloads the text or falls
 * back to bundled copies.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityEngine.Networking;

/// <summary>
/// 隐私政策，用户协议弹窗
/// </summary>
public class UIPrivacy : UIBase
{
    [SerializeField]
    private Button CloseBtn;
    [SerializeField]
    private Button AgreeBtn;
    [SerializeField]
    private Button UseBtn;
    [SerializeField]
    private Button PrivacyBtn;

    [SerializeField]
    private GameObject PrivacyPanel;

    [SerializeField]
    private Button BackBtn;
    [SerializeField]
    private Text Title;
    [SerializeField]
    private Text Content;
    [SerializeField]
    private ScrollRect ScrollRect;

    /// <summary>
    /// Invoked only from OnAgree, after this UI has been closed.
    /// </summary>
    public Callback CloseFunc;

    /// <summary>
    /// Listeners added here are removed in OnDestroy. Hiding the text panel makes the popup open on
    /// its main view.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(OnClose);
        AgreeBtn.onClick.AddListener(OnAgree);
        UseBtn.onClick.AddListener(OnUseAgreement);
        PrivacyBtn.onClick.AddListener(OnPrivacy);
        BackBtn.onClick.AddListener(OnBack);
        PrivacyPanel.SetActive(false);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(OnClose);
        AgreeBtn.onClick.RemoveListener(OnAgree);
        UseBtn.onClick.RemoveListener(OnUseAgreement);
        PrivacyBtn.onClick.RemoveListener(OnPrivacy);
        BackBtn.onClick.RemoveListener(OnBack);
    }

    /// <summary>
    /// Back only hides the text panel; it never agrees or quits.
    /// </summary>
    public override void OnBackPressed()
    {
        OnBack();
    }

    /// <summary>
    ///  初始化本地版本号
    /// </summary>
    public static void InitLocalVersion()
    {
        // Writes only when the key is absent, so later calls do nothing even if the online version
        // changes. It stores "-1" when offline or when no PrivacyInfo exists.
        if (!PlayerPrefs.HasKey("PrivacyUpdateVersion"))
        {
            if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NONE)
            {
                //没有网络
                PlayerPrefs.SetString("PrivacyUpdateVersion", "-1");
            }
            else
            {
                if (ProxyNetData.Instance.PrivacyInfo != null)
                {
                    PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
                }
                else
                {
                    PlayerPrefs.SetString("PrivacyUpdateVersion", "-1");
                }
            }
        }
    }

    /// <summary>
    ///  是否已显示过
    /// </summary>
    /// <returns></returns>
    public static bool CheckShowed()
    {
        // A missing key is created with 0, so the first call returns false. Any nonzero stored
        // value returns true.
        int result = 0;
        if (PlayerPrefs.HasKey("Privacy"))
        {
            //本地已保存该Key
            result = PlayerPrefs.GetInt("Privacy");
        }
        else
        {
            PlayerPrefs.SetInt("Privacy", 0);
        }

        if (result == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 线上是否有更新的版本
    /// </summary>
    /// <returns></returns>
    public static bool SheckUpdateVersion()
    {
        // Requires PrivacyInfo to be non-null and both strings to parse as integers. GetString
        // returns an empty string for a missing key, which int.Parse rejects, so InitLocalVersion
        // must run first.
        bool result;
        //本地版本
        string currentVersion = PlayerPrefs.GetString("PrivacyUpdateVersion");
        //线上版本
        string onlineVersion = ProxyNetData.Instance.PrivacyInfo.Version;
        int productId = int.Parse(currentVersion);
        // Reports true only when the online version is strictly greater. For example, stored "3"
        // and online "4" give true, and "4" and "4" give false.
        result = int.Parse(onlineVersion) > productId ? true : false;

        // A stored "-1" never reports an update. Instead it adopts the online version, so the next
        // check compares against that.
        if (currentVersion == "-1")
        {
            result = false;
            if (ProxyNetData.Instance.PrivacyInfo != null)
            {
                PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
            }
        }
        return result;
    }

    /// <summary>
    ///  同意
    /// </summary>
    private void OnAgree()
    {
        // Sets the agreement flag, records the current online version, then closes before invoking
        // CloseFunc.
        if (PlayerPrefs.GetInt("Privacy") == 0)
        {
            PlayerPrefs.SetInt("Privacy", 1);
        }

        if (ProxyNetData.Instance.PrivacyInfo != null)
        {
            PlayerPrefs.SetString("PrivacyUpdateVersion", ProxyNetData.Instance.PrivacyInfo.Version);
        }

        UIManager.Instance.CloseUI(this);

        CloseFunc?.Invoke();
    }

    /// <summary>
    ///  退出游戏
    /// </summary>
    private void OnClose()
    {
        // Resets the agreement flag so CheckShowed returns false on the next launch.
        if (PlayerPrefs.GetInt("Privacy") == 1)
        {
            PlayerPrefs.SetInt("Privacy", 0);
        }

        Application.Quit();
    }

    /// <summary>
    ///  返回按钮
    /// </summary>
    private void OnBack()
    {
        PrivacyPanel.SetActive(false);
    }

    /// <summary>
    /// 隐私政策
    /// </summary>
    private void OnPrivacy()
    {
        PrivacyPanel.SetActive(true);
        SetInfo(PrivacyType.Privacy);
        // With the default bottom-to-top scrollbar direction, value 1 is the top of the text.
        ScrollRect.verticalScrollbar.value = 1;
    }

    /// <summary>
    /// 用户协议
    /// </summary>
    private void OnUseAgreement()
    {
        PrivacyPanel.SetActive(true);
        SetInfo(PrivacyType.UseAgreement);
        ScrollRect.verticalScrollbar.value = 1;
    }

    public void SetInfo(PrivacyType privacyType)
    {
        // Any value other than Privacy shows the user-agreement title.
        Title.text = privacyType == PrivacyType.Privacy ? "用户隐私政策" : "用户协议";
        // Cancels a pending download so a slow earlier request cannot overwrite the text of the
        // newly chosen type.
        StopAllCoroutines();
        StartCoroutine(GetData(privacyType));
    }

    private IEnumerator GetData(PrivacyType privacyType)
    {
        string url = string.Empty;

        // The online URL is used only when a network exists and PrivacyInfo is loaded. Otherwise
        // the text comes from the bundled resource "Privacy/" plus the enum name.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NONE && ProxyNetData.Instance.PrivacyInfo != null)
        {
            url = privacyType == PrivacyType.Privacy ? ProxyNetData.Instance.PrivacyInfo.Privacy_url : ProxyNetData.Instance.PrivacyInfo.Protocol_url;
            UnityWebRequest request = UnityWebRequest.Get(url); //GET请求
            yield return request.SendWebRequest();              //发送请求
            // A null error counts as success. Any error falls back to the bundled text for the
            // same type.
            if (request.error == null)                          //有网络
            {
                if (request.isDone)       //数据传输完成
                {
                    Content.text = request.downloadHandler.text;
                }
            }
            else                    //请求失败调用本地缓存数据
            {
                TextAsset tx = Resources.Load<TextAsset>("Privacy/" + privacyType.ToString());
                Content.text = tx.text;
            }
        }
        else         //无网络调用本地缓存数据
        {
            TextAsset tx = Resources.Load<TextAsset>("Privacy/" + privacyType.ToString());
            Content.text = tx.text;
            yield return null;
        }
    }
}

/// <summary>
/// 隐私政策类型
/// </summary>
public enum PrivacyType
{
    /// <summary>
    /// Member names form the Resources paths in GetData, so renaming a member also requires
    /// renaming the matching text asset.
    /// </summary>
    Privacy,
    UseAgreement,
}

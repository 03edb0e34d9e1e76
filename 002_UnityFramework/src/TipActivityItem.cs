/*
 * Shows one recommended activity as a clickable tile. SetActivityInfo stores the info, requests
 * its picture asynchronously and enables the button, which Awake disabled so clicks before data
 * arrives do nothing. A click needs a network connection and a logged-in player, otherwise it
 * shows a toast or a login prompt; then it records an analytics event and opens the activity URL
 * in a web view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class TipActivityItem : MonoBehaviour {
    [SerializeField]
    private RawImage icon;

    private RecommendInfo activityInfo;
    [SerializeField]
    private Button activityBtn;
    [SerializeField]
    private Image defaultImg;

    private void Awake() {
        activityBtn.onClick.AddListener(OnActivityClick);
        activityBtn.interactable = false;
    }

    public void SetActivityInfo(RecommendInfo _activityInfo) {
        activityInfo = _activityInfo;
        InitIcon();
        activityBtn.interactable = true;
    }

    private void InitIcon() {
        activityInfo.GetPic((Texture2D texture2D) => {
            // A null texture leaves the default image showing.
            if (texture2D != null) {
                icon.texture = texture2D;
                defaultImg.gameObject.SetActive(false);
            }
        });
    }

    private void OnActivityClick() {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        if (!ProxyPlayer.Instance.IsLogin) {
            // The prompt offers cancel, which does nothing, and login, which opens the login page.
            Alert.Show("建议您使用登录", "       1.保存学习进度\n       2.微信实时推送学习报告\n       3.手机/平板多设备共享，方便使用", new System.Collections.Generic.List<AlertBtnInfo>()
                                                {
                                                    new AlertBtnInfo ("取消",OnTipCancelClick, true)
                                                   ,new AlertBtnInfo ("登录",OnTipLoginClick, true)
                                                }, delegate () {
                                });
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.home_activity_ad, null);
        string url = activityInfo.URL;
        DeviceEventHandle.Instance.CallFunction("ShowWebView", url, activityInfo.Title);
    }

    private void OnTipCancelClick() {
    }

    private void OnTipLoginClick() {
        LoginManager.Instance.OpenLoginPage();
        UmengHandle.Instance.Event(UmengEvent.Login_open, "首页活动广告登录提示弹窗");
    }
}

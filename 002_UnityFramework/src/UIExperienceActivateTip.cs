/*
 * Shows the experience course expiry date and closes on the quit button or back press, running a
 * close callback first if one was set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIExperienceActivateTip : UIBase
{
    [SerializeField] Button _quitBtn;
    [SerializeField] Text _dueDataTxt;

    private Callback _onCloseCallback;

    public override void OnCreate()
    {
        base.OnCreate();

        // The stored due date is turned into a DateTime from its string form and shown as
        // year.month.day.
        System.DateTime dueData = TimeUtility.GetDateTime(ProxyPlayer.Instance.UserAccountInfo.GameInfo.ExperienceDueDate.ToString());
        _dueDataTxt.text = "课程有效期至：" + dueData.ToString("yyyy.MM.dd");

        _quitBtn.onClick.AddListener(OnQuitClick);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _quitBtn.onClick.RemoveListener(OnQuitClick);
    }

    public override void OnBackPressed()
    {
        OnQuitClick();
    }

    public void SetCloseCallback(Callback callback)
    {
        _onCloseCallback = callback;
    }

    void OnQuitClick()
    {
        if (!_handelAble) { return; }
        // Clearing the flag before anything else makes a repeated click or back press return at
        // the guard while it stays false; the callback is also dropped after its one call.
        _handelAble = false;

        if (_onCloseCallback != null)
        {
            _onCloseCallback();
            _onCloseCallback = null;
        }
        UIManager.Instance.CloseUI(this);
    }

}

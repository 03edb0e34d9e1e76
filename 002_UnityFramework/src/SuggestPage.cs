/*
 * Runs a feedback page: help buttons open a question web page on a chosen tab, contact buttons
 * copy a value to the clipboard, and submit sends the typed feedback as an email. Submitting shows
 * a tip through a broadcast, waits one second, then sends asynchronously; the mail client's
 * completion event only records the outcome, and FixedUpdate turns it into a success or failure
 * toast. A 30-second coroutine is the outer timeout, and the tip's cancel callback stops the
 * pending send, that coroutine and any send in flight. _mailSent links these steps: the success
 * and failure handlers act only while it is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityFramework;

public class SuggestPage : SettingSubPage
{
    /// <summary>
    /// Same id value SettingPage listens on; the first broadcast argument names the message.
    /// </summary>
    private const ushort SettingCustomEventId = 1308;

    [SerializeField] private Text _btnTitle;

    [SerializeField] private Button _afterSellBtn;

    [SerializeField] private Button _bindBtn;

    [SerializeField] private Button _functionBtn;

    [SerializeField] private InputField _suggestInput;

    [SerializeField] private InputField _concactInput;

    [SerializeField] private Text _GameObject;

    [SerializeField] private Button _weChatBtn;

    [SerializeField] private Button _phoneBtn;

    [SerializeField] private Button _qqBtn;

    [SerializeField] private Text _phoneNumberLabel;

    [SerializeField] private Text _textNumLabel;

    [SerializeField] private Button _submitBtn;

    private static string urlHost = "http://t.server.example/";

    /// <summary>
    /// True while SendAsync is outstanding; tells OnJumpClick whether the mail client needs
    /// cancelling.
    /// </summary>
    private bool isSending = false;

    private SmtpClient mailClient = new SmtpClient("smtp.exmail.qq.com");

    /// <summary>
    /// Marks an active submission: set in SendMail, cleared by success, failure or cancel.
    /// </summary>
    private bool _mailSent = false;

    /// <summary>
    /// Hand-off from SendCompletedCallback to FixedUpdate; None means nothing to report.
    /// </summary>
    private SendState _sendState;

    private string _warnLimit = "请输入3-100字哦！";

    private string _successSubmit = "提交成功,感谢你的反馈！";

    private string _failedSubmit = "提交失败.......";

    private string _qqNumber = "10000000000";

    private string _wechatNumber = "demo_official";

    private string _phoneNumber = "4000000000";

    private void Init()
    {
        // Called after a successful send so the form starts empty again.
        _suggestInput.text = "";
        _concactInput.text = "";
        BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "HideSubmittingTip", null, null);
    }

    private void Awake()
    {
        InitView();
        AddEvents();
    }

    public override void OnShow()
    {
        // Each showing starts with empty inputs.
        _concactInput.text = "";
        _suggestInput.text = "";
    }

    private void FixedUpdate()
    {
        // _sendState is reset before its handler runs, so each outcome is acted on once.
        if (_mailSent)
        {
            if (_sendState == SendState.Success)
            {
                _sendState = SendState.None;
                OnSendSuccess();
            }
            else if (_sendState == SendState.Failed)
            {
                _sendState = SendState.None;
                OnSendFailed();
            }
        }
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    /// <summary>
    /// 设置视图组件
    /// </summary>
    private void InitView()
    {
        // The field refuses text past 100 characters, which gives the upper end of the 3 to 100
        // range named in _warnLimit.
        _suggestInput.characterLimit = 100;
    }

    public override void UpdateView()
    {
    }

    /// <summary>
    /// 添加事件监听
    /// </summary>
    private void AddEvents()
    {
        _suggestInput.onValueChanged.AddListener(OnValueChanged);
        _afterSellBtn.onClick.AddListener(OnAfterSellBtnClick);
        _bindBtn.onClick.AddListener(OnBindBtnClick);
        _phoneBtn.onClick.AddListener(OnPhoneBtnClick);
        _functionBtn.onClick.AddListener(OnFunctionBtnClick);
        _weChatBtn.onClick.AddListener(OnWeChatBtnClick);
        _qqBtn.onClick.AddListener(OnQqBtnClick);
        _submitBtn.onClick.AddListener(OnSubmitBtnClick);
        mailClient.SendCompleted += SendCompletedCallback;
    }

    /// <summary>
    /// 移除事件监听
    /// </summary>
    private void RemoveEvents()
    {
        _suggestInput.onValueChanged.RemoveListener(OnValueChanged);
        _afterSellBtn.onClick.RemoveListener(OnAfterSellBtnClick);
        _bindBtn.onClick.RemoveListener(OnBindBtnClick);
        _phoneBtn.onClick.RemoveListener(OnPhoneBtnClick);
        _functionBtn.onClick.RemoveListener(OnFunctionBtnClick);
        _weChatBtn.onClick.RemoveListener(OnWeChatBtnClick);
        _qqBtn.onClick.RemoveListener(OnQqBtnClick);
        _submitBtn.onClick.RemoveListener(OnSubmitBtnClick);
        mailClient.SendCompleted -= SendCompletedCallback;
    }

    #region 监听回调

    /// <summary>
    /// 输入框内容改变回调
    /// </summary>
    /// <param name="value"></param>
    private void OnValueChanged(string value)
    {
        var content = _suggestInput.text;
        // Reads the field rather than the argument, e.g. 37 characters shows 37/100.
        _textNumLabel.text = content.Length + "/100";
        if (content.Length > 100)
        {
            _textNumLabel.text = _textNumLabel.text.Substring(0, 100);
            _textNumLabel.text = 100 + "/" + 100;
        }
    }

    /// <summary>
    /// 点击购买售后
    /// </summary>
    private void OnAfterSellBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        //统计
        UmengHandle.Instance.Event(UmengEvent.parent_feedback_question, "购买/售后");
        var questionUrl = ProxyNetData.Instance.GetQuestionUrl();
        // Tab 0 goes with the 购买/售后 label; the next two buttons pass 1 and 2 with their own
        // labels.
        questionUrl = questionUrl.AppendUrlParameter("tab", "0");
        DeviceEventHandle.Instance.CallFunction("ShowWebView", questionUrl, "");
    }

    private void OnBindBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_feedback_question, "账号登录/绑定");
        var questionUrl = ProxyNetData.Instance.GetQuestionUrl();
        questionUrl = questionUrl.AppendUrlParameter("tab", "1");
        DeviceEventHandle.Instance.CallFunction("ShowWebView", questionUrl, "");
    }

    /// <summary>
    /// 点击功能使用
    /// </summary>
    private void OnFunctionBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.parent_feedback_question, "功能/使用");
        var questionUrl = ProxyNetData.Instance.GetQuestionUrl();
        questionUrl = questionUrl.AppendUrlParameter("tab", "2");
        DeviceEventHandle.Instance.CallFunction("ShowWebView", questionUrl, "");
    }

    /// <summary>
    /// 点击电话号码
    /// </summary>
    private void OnPhoneBtnClick()
    {
        // Copies first, then confirms with a toast and logs the contact choice.
        CopyString(_phoneNumber);
        Toast.Show("已复制客服电话到剪切板");
        UmengHandle.Instance.Event(UmengEvent.parent_feedback_contact, "客服电话");
    }

    /// <summary>
    /// 点击微信公众号
    /// </summary>
    private void OnWeChatBtnClick()
    {
        CopyString(_wechatNumber);
        Toast.Show("已复制微信公众号到剪贴板");
        UmengHandle.Instance.Event(UmengEvent.parent_feedback_contact, "微信");
    }

    /// <summary>
    /// 点击微信客服
    /// </summary>
    private void OnQqBtnClick()
    {
        CopyString(_qqNumber);
        Toast.Show("已复制客服微信号至剪切板");
        UmengHandle.Instance.Event(UmengEvent.parent_feedback_contact, "微信客服");
    }

    /// <summary>
    /// 点击提交反馈
    /// </summary>
    private void OnSubmitBtnClick()
    {
        // Checked before the network, so a short entry warns even when offline.
        if (_suggestInput.text.Length < 3)
        {
            CmdNetStageWarring.ShowToast(_warnLimit);
            return;
        }

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "ShowSubmittingTip",
            new Callback(OnSubmitCanceled), null);
        // Invoked by name, so renaming SendMail breaks this call and the IsInvoking and
        // CancelInvoke checks in OnJumpClick. The one-second gap leaves time to cancel before
        // anything is sent.
        Invoke("SendMail", 1f);
    }

    private void OnSubmitCanceled()
    {
        // Runs when the submitting tip's cancel is used.
        OnJumpClick();
    }

    private void OnJumpClick()
    {
        if (IsInvoking("SendMail"))
        {
            CancelInvoke("SendMail");
        }

        if (isSending)
        {
            // Needed only once SendAsync has started; before that the CancelInvoke above is
            // enough.
            mailClient.SendAsyncCancel();
        }

        // The string form of StopCoroutine stops only coroutines started by name, which is why
        // SendMail starts WaitToTimeout with a string.
        StopCoroutine("WaitToTimeout");
        // With _mailSent false, a completion event arriving later leaves _sendState untouched and
        // no toast appears.
        _mailSent = false;
        isSending = false;
    }

    private void SendMail()
    {
        // The timeout starts before the guard below is checked.
        StartCoroutine("WaitToTimeout", 30f);
        // Blocks a second message while an attempt is still marked active.
        if (!_mailSent)
        {
            _mailSent = true;
            var userName = "";
            userName = DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid");
            // The body lists contact, feedback, device, OS, app version, user id and device code;
            // an empty user id falls back to the guest label 游客.
            var body = "\r学英语\n\n\r联系方式：" + _concactInput.text
                                       + "\n\r反馈：" + _suggestInput.text
                                       + "\n\r手机标识：" + DeviceManager.Instance.CurrentDevice.Brand + " " +
                                       DeviceManager.Instance.CurrentDevice.Model
                                       + "\n\r操作系统：" + DeviceManager.Instance.CurrentDevice.OSVersion
                                       + "\n\rapp版本号：" + GetAppVersion()
                                       + "\n\r用户ID：" +
                                       (string.IsNullOrEmpty(ProxyPlayer.Instance.UserAccountInfo.Id)
                                           ? "游客"
                                           : ProxyPlayer.Instance.UserAccountInfo.Id)
                                       + "\n\r设备码：" + userName;
            mailClient.Port = 25;
            mailClient.EnableSsl = true;
            mailClient.UseDefaultCredentials = false;
            mailClient.Timeout = 10;
            // 设置发件人身份的票据
            mailClient.Credentials = new System.Net.NetworkCredential("feedback@mail.example", "<SMTP_PASSWORD>");
            MailMessage message = new MailMessage(new MailAddress("feedback@mail.example"), new MailAddress("support@mail.example"));
            message.Body = body;
            message.BodyEncoding = System.Text.Encoding.UTF8;
            message.Subject = "学英语-意见反馈";
            message.SubjectEncoding = System.Text.Encoding.UTF8;
            Debug.Log("start...");

            // The second argument returns as e.UserState in SendCompletedCallback.
            mailClient.SendAsync(message, "feedback@mail.example");
            isSending = true;
        }
    }

    private void OnSendSuccess()
    {
        // Skips the reset and toast when the attempt was cancelled in the meantime.
        if (_mailSent)
        {
            Init();
            BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "HideSubmittingTip", null, null);
            CmdNetStageWarring.ShowToast(_successSubmit);
            StopCoroutine("WaitToTimeout");
            _mailSent = false;
        }
    }

    private void OnSendFailed()
    {
        if (_mailSent)
        {
            BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "HideSubmittingTip", null, null);
            CmdNetStageWarring.ShowToast(_failedSubmit);
            StopCoroutine("WaitToTimeout");
            _mailSent = false;
        }
    }

    private void SendCompletedCallback(System.Object sender, AsyncCompletedEventArgs e)
    {
        string token = (string) e.UserState;

        if (_mailSent)
        {
            // A cancel without an error sets neither state, so a cancelled send ends silently.
            if (!e.Cancelled && e.Error == null)
            {
                Debug.Log("Message sent.");
                _sendState = SendState.Success;
            }
            else if (e.Error != null)
            {
                _sendState = SendState.Failed;
                Debug.Log("sent fail.");
            }
        }

        // Cleared on every completion, whatever the outcome.
        isSending = false;
    }

    private IEnumerator WaitToTimeout(float time)
    {
        // Stopped by name from OnSendSuccess, OnSendFailed and OnJumpClick; if none of them runs
        // within 30 seconds the tip is hidden and a timeout toast shown.
        yield return new WaitForSeconds(time);
        isSending = false;
        BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "HideSubmittingTip", null, null);
        CmdNetStageWarring.ShowToast("超时");
    }
    #endregion

    private string GetAppVersion()
    {
        var res = Application.version;
        if (res.Length >= 5)
        {
            res = "V" + res.Substring(0, 5);
        }
        else if (res.Length >= 3)
        {
            res = "V" + res.Substring(0, 3) + ".0";
        }
        else
        {
            res = "V" + res.Substring(0, 1) + ".0.0";
        }

        return res;
    }

    private void CopyString(string content)
    {
        // Thin wrapper so each contact handler makes the same device call.
        DeviceEventHandle.Instance.CopyTextToClipboard(content);
    }
}

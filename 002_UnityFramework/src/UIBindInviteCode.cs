/*
 * Collects an invite code from an input field and submits it for binding. The OK button checks the
 * handle flag, the network state and that the code is not empty. It then opens the loading UI, and
 * only once that UI is open does it send the code through ProxyPlayer. The reply closes the
 * loading UI and is decoded and parsed as JSON, and its data.code flag and data.msg text drive a
 * tip window. A success tip closes both the tip and this panel, while a failure tip closes only
 * the tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

public class UIBindInviteCode : UIBase
{
	[SerializeField]
	private InputField _codeIpf;
	[SerializeField]
	private Button _cancelBtn;
	[SerializeField]
	private Button _okBtn;
	/// <summary>
	/// Mirrors the input field text on every change. It starts empty in OnCreate, so OK is rejected
	/// until something is typed.
	/// </summary>
	private string _codeValue;
	private Callback _bindInviteCodeFinish;

	public Callback BindInviteCodeFinish{ set { _bindInviteCodeFinish = value; } }

	public override void OnCreate(){
		base.OnCreate ();
		_codeValue = "";
		_cancelBtn.onClick.AddListener (OnCancelBtnClicked);
		_okBtn.onClick.AddListener (OnOkBtnClicked);
		_codeIpf.onValueChanged.AddListener (OnCodeIpfValueChanged);
	}

	/// <summary>
	/// Left empty, so the back key does nothing while this panel is open.
	/// </summary>
	public override void OnBackPressed(){
		
	}

	private void OnOkBtnClicked(){
		if (!_handelAble)
			return;
		if (!CmdNetStageWarring.CheckNetStage()) {
			ShowTipWindow(false, "网络连接不通畅\r\n请检查网络");
			return;
		}
		if (string.IsNullOrEmpty (_codeValue)) {
			ShowTipWindow(false, "输入邀请码不能为空");
			return;
		}
		UIManager.Instance.OpenUI (EUITYPE.Loading, LoadingOpened);

	}

	private void LoadingOpened(UIBase ui){
		ProxyPlayer.Instance.BindInviteCode (_codeValue, BindInviteCodeCallback);
	}

	private void OnCancelBtnClicked(){
		if (!_handelAble)
			return;
		UIManager.Instance.CloseUI (this);
	}

	private void OnCodeIpfValueChanged(string code){
		_codeValue = code;
	}

	private void BindInviteCodeCallback(string result){
		UIManager.Instance.CloseUI (EUITYPE.Loading);
		// An empty reply counts as failure and is never decoded.
		if (string.IsNullOrEmpty (result)) {
			ShowTipWindow (false, "绑定邀请码失败");
			return;
		}
		result = CmdRequestData.Decode(result);
		Hashtable json = MiniJSON.jsonDecode(result) as Hashtable;
        Hashtable data = json["data"] as Hashtable;
        bool code = Convert.ToBoolean(data["code"]);
        string msg = data["msg"] as string;
		// The finish callback runs whether data.code is true or false, and it runs before the tip
		// window opens.
		if (_bindInviteCodeFinish != null)
			_bindInviteCodeFinish ();
		ShowTipWindow(code, msg);
	}

	private void ShowTipWindow(bool success, string msg) {
		// The tip content is set inside the open callback because the window instance only exists
		// once it has opened.
		UIManager.Instance.OpenUI(EUITYPE.TipWindow, delegate (UIBase ui) {
			UITipWindow tipWindow = ui as UITipWindow;
			if (tipWindow == null) return;
			tipWindow.SetTipType(TipBgType.tip_bg_3_3);
			tipWindow.SetContent(msg, size: 40);
			if (success) {
				tipWindow.SetOkBtnClick(BindSuccessClick, "确定", 34);
				tipWindow.SetCloseBtnClick(BindSuccessClick);
			}
			else {
				tipWindow.SetOkBtnClick(BindErrorClick, "确定", 34);
				tipWindow.SetCloseBtnClick(BindErrorClick);
			}
		});
	}

	private void BindSuccessClick() {
		UIManager.Instance.CloseUI(EUITYPE.TipWindow);
		UIManager.Instance.CloseUI(EUITYPE.BindInviteCode);
	}

	private void BindErrorClick() {
		UIManager.Instance.CloseUI(EUITYPE.TipWindow);
	}
}

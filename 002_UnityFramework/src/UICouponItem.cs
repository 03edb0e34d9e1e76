/*
 * Displays one coupon in a list and forwards clicks on its use button. SetData stores the coupon
 * and the click callback, and switches between the edit style and the use button. A usable coupon
 * gets sprite index 0 and a white button label, and any other status gets index 1 and a grey
 * label. Clicking use checks the network, logs an analytics event and then invokes the callback.
 * Items compare by their Value strings parsed as decimals, so a list can pick the highest-valued
 * item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICouponItem : MonoBehaviour, IComparable<UICouponItem> {

	[SerializeField] private Image _leftBG;
	[SerializeField] private Image _rightBG;
	[SerializeField] private Text _valueText;
	[SerializeField] private Text _titleText;
	[SerializeField] private Text _dateText;
	[SerializeField] private Text _descText;
	[SerializeField] private Button _useBtn;
	[SerializeField] private GameObject _editStyle;
	/// <summary>
	/// Index 0 holds the usable look and index 1 the unusable look, so each array needs at least
	/// two sprites.
	/// </summary>
	[SerializeField] private Sprite[] _leftBGSprites; 
	[SerializeField] private Sprite[] _rightBGSprites; 
	public CouponInfo coupon;

	private Action _useBtnClickCallback;

	private void Start() {
		_useBtn.onClick.AddListener(OnUseBtnClicked);
	}

	private void OnDestroy() {
		_useBtn.onClick.RemoveListener(OnUseBtnClicked);
	}

	/// <summary>
	/// In edit mode the item itself takes TV focus and its button does not; otherwise the reverse
	/// applies. Both are tied to the same scroll rect.
	/// </summary>
	public void SetTVFocusScrollRect(ScrollRect rect, bool isEdit = false) {
		FocusItemForScroller focusItem = GetComponent<FocusItemForScroller>();
		focusItem.enabled = isEdit;
		focusItem.SetBelongScrollRect(rect);

		focusItem = _useBtn.GetComponent<FocusItemForScroller>();
		focusItem.enabled = !isEdit;
		focusItem.SetBelongScrollRect(rect);
	}

	public void SetData(CouponInfo info, Action clickUseHandle, bool isEdit = false) {
		coupon = info;
		_useBtnClickCallback = clickUseHandle;
		_editStyle.SetActive(isEdit);
		_useBtn.gameObject.SetActive(!isEdit);

		Text btnText = _useBtn.GetComponentInChildren<Text>();

		switch (info.status) {
			case CouponStatusType.Usable:
				// Only usable coupons keep the button clickable.
				_useBtn.interactable = true;
				_leftBG.sprite = _leftBGSprites[0];
				_rightBG.sprite = _rightBGSprites[0];
				btnText.color = ColorUtility.TryParseHtmlString("#FFFFFF", out Color color1F_68B3FF) ? color1F_68B3FF : btnText.color;
				break;
			default:
				_useBtn.interactable = false;
				_leftBG.sprite = _leftBGSprites[1];
				_rightBG.sprite = _rightBGSprites[1];
				btnText.color = ColorUtility.TryParseHtmlString("#9FA9BB", out Color color9FA9BB) ? color9FA9BB : btnText.color;
				break;
		}

		_titleText.text = info.Name;
		_valueText.text = info.Value;
		_dateText.text = info.TimeString;
		_descText.text = info.Desc;
		btnText.text = info.status.ToBindString();
	}

	private void OnUseBtnClicked() {
		if (!CmdNetStageWarring.CheckNetStage()) {
			CmdNetStageWarring.ShowNoneNetWorkToast();
			return;
		}

		UmengHandle.Instance.Event(UmengEvent.parent_my_coupon_use);

		// The null-conditional skips the call when no callback was set.
		_useBtnClickCallback?.Invoke();
	}

	int IComparable<UICouponItem>.CompareTo(UICouponItem other) {
		// A Value that fails to parse counts as 0, so for example "abc" compares equal to "0".
		decimal.TryParse(coupon.Value, out decimal value1);
		decimal.TryParse(other.coupon.Value, out decimal value2);
		if (value1 < value2) {
			return -1;
		}
		else if (value1 == value2) {
			return 0;
		}
		return 1;
	}
}

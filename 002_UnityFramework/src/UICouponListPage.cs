/*
 * Shows the coupon list, opened either from payment or from the personal center (Edit). The intent
 * supplies the entrance style, the product, a reset flag and a result handler. The page then opens
 * a simple loading UI and requests coupons for the product id. Refresh events from ProxyCoupon
 * rebuild the items in one toggle group and switch on the highest-valued coupon. Going back passes
 * the switched-on coupon, or an empty CouponInfo when none is on, to the handler, optionally
 * resets the root scale, and closes the page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public enum CouponListStyleType {
	/// <summary>
	/// 支付入口
	/// </summary>
	Payment,
	/// <summary>
	/// 个人中心入口
	/// </summary>
	Edit
}

public class UICouponListPage : UIBase {

	private CouponListStyleType _curEntrance;
	[SerializeField] private Image _bgImg;
	[SerializeField] private Image _titleImg;
	[SerializeField] private Button _backBtn;
	[SerializeField] private Button _refreshBtn;
	[SerializeField] private ScrollRect _scrollContainer;
	[SerializeField] private RectTransform _girdContent;
	[SerializeField] private GameObject _noneImg;
	[SerializeField] private GameObject _couponTopItem;
	[SerializeField] private GameObject _couponItem;
	[SerializeField] private List<Sprite> _BgSprites;
	[SerializeField] private List<Sprite> _titleSprites;

	private List<UICouponItem> _couponItemList;
	private PaymentProductInfo productInfo;
	private Action<CouponInfo> callbackHandler;


	public override void OnCreate() {
		base.OnCreate();
		// The expand scale mode set here is undone by ResetIScale on back when isReset is true.
		UIRoot.Current.SetScaleModeExpand();
		this._backBtn.gameObject.GetComponentInChildren<Image>().alphaHitTestMinimumThreshold = 0.1f;
		this._refreshBtn.gameObject.GetComponentInChildren<Image>().alphaHitTestMinimumThreshold = 0.1f;
		this._backBtn.onClick.AddListener(this.OnBackBtnClicked);
		this._refreshBtn.onClick.AddListener(this.OnRefreshClicked);
		// Both events route to OnRefreshList and are reached on the type rather than through
		// Instance, so OnDestroy must remove them or they would keep calling this destroyed panel.
		ProxyCoupon.RefreshCouponListEvent += this.OnRefreshList;
		ProxyCoupon.RefreshHasCouponEvent += this.OnRefreshList;
	}


	public override void OnDestroy() {
		_backBtn.onClick.RemoveListener(OnBackBtnClicked);
		this._refreshBtn.onClick.RemoveListener(this.OnRefreshClicked);
		ProxyCoupon.RefreshCouponListEvent -= this.OnRefreshList;
		ProxyCoupon.RefreshHasCouponEvent -= this.OnRefreshList;
		callbackHandler = null;
		base.OnDestroy();
	}

	private void Start() {
		Canvas.ForceUpdateCanvases();

		GridLayoutGroup _girdLayout = _girdContent.GetComponent<GridLayoutGroup>();
		// Splits the grid into two columns by taking the width minus horizontal padding and one
		// spacing, then halving it. For example, 1000 wide with padding 20+20 and spacing 40 gives
		// 460-wide cells. ForceUpdateCanvases runs first so that rect.width is current.
		float width = (_girdContent.rect.width - (_girdLayout.padding.left + _girdLayout.padding.right + _girdLayout.spacing.x)) / 2;
		_girdLayout.cellSize = new Vector2(width, _girdLayout.cellSize.y);
	}

	public override void OnVisible() {
		base.OnVisible();
	}

	protected override void GetIntentHandle(UIIntent intent) {
		base.GetIntentHandle(intent);
		// Each extra is applied only when present with the right type; otherwise the field keeps
		// its default, so isReset stays true.
		if (intent.GetExtra("reset") is bool reset) {
			this.isReset = reset;
		}
		if (intent.GetExtra("style") is CouponListStyleType style) {
			this._curEntrance = style;
		}
		if (intent.GetExtra("product") is PaymentProductInfo product) {
			this.productInfo = product;
		}
		if (intent.GetExtra("backHandler") is Action<CouponInfo> callback) {
			this.callbackHandler = callback;
		}

		UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui) {
			Debug.Log("打开优惠券界面完毕");
			// The request waits for the loading UI to open, and the product id is null when no
			// product was passed.
			ProxyCoupon.Instance.RefreshCouponFromServer(this.productInfo?.Productid.ToString());
		});
	}

	//刷新优惠券列表
	private void OnRefreshList(List<CouponInfo> datas) {
		// The loading UI is closed here because this handler is where every server refresh
		// finishes.
		UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
		switch (_curEntrance) {
			case CouponListStyleType.Payment:
				_couponTopItem.SetActive(false);
				_titleImg.sprite = _titleSprites[0];
				_bgImg.sprite = _BgSprites[0];
				break;
			case CouponListStyleType.Edit:
				// From the personal center, title sprite 1 is used when coupons exist and title
				// sprite 2 when the list is empty, and both cases share background 1.
				if (datas.Any()) {
					_couponTopItem.SetActive(true);
					_titleImg.sprite = _titleSprites[1];
					_bgImg.sprite = _BgSprites[1];
				} 
				else if (!datas.Any()) {
					_couponTopItem.SetActive(false);
					_titleImg.sprite = _titleSprites[2];
					_bgImg.sprite = _BgSprites[1];
				}
				break;
			default:
				break;
		}

		_noneImg.SetActive(!datas.Any());

		// Old items are destroyed before rebuilding so that repeated refreshes don't stack
		// duplicates.
		_couponItemList = _couponItemList ?? new List<UICouponItem>();
		if (_couponItemList.Any()) {
			Debug.Log("移除已有项");
			_couponItemList.ForEach((item) => Destroy(item.gameObject));
			_couponItemList.Clear();
		}
		ToggleGroup group = GetComponent<ToggleGroup>();
		foreach (var coupon in datas) {
			UICouponItem couponItem = Instantiate(_couponItem, _girdContent).GetComponent<UICouponItem>();
			// Edit style is passed only for the personal-center entrance.
			couponItem.SetData(coupon, GoUse, Equals(CouponListStyleType.Edit, _curEntrance));
			couponItem.GetComponent<Toggle>().group = group;
			_couponItemList.Add(couponItem);
		}

		if (_couponItemList.Any()) {
			// Max uses UICouponItem's CompareTo, so the coupon with the highest parsed Value is
			// switched on first.
			_couponItemList.Max().GetComponent<Toggle>().isOn = true;
		}

		Debug.Log($"优惠券列表已刷新->{datas.Count}");
	}

	private void GoUse() {
		PayUIControler.Instance.OpenInterH5Page(false, EPAYMENTENTERWAY.BuyCouponListPage);
	}

	private void OnBackBtnClicked() {
		// All items share one toggle group, so at most one is on and First picks it.
		var select = _couponItemList.Where(item => item.GetComponent<Toggle>().isOn);
		if (select.Any()) {
			var coupon = select.First();
			this.callbackHandler?.Invoke(coupon.coupon);
		}
		else {
			this.callbackHandler?.Invoke(new CouponInfo());
		}
		if (this.isReset) UIRoot.Current.ResetIScale();
		UIManager.Instance.CloseUI(this);
		
	}
	/// <summary>
	/// Defaults to true, so the root scale is reset on back unless the intent passes reset as
	/// false.
	/// </summary>
	private bool isReset = true;


	private void OnRefreshClicked() {
		if (!CmdNetStageWarring.CheckNetStage()) {
			CmdNetStageWarring.ShowNoneNetWorkToast();
			return;
		}

		UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase uibase) {
			// The same request as on opening, and its result again arrives through OnRefreshList.
			ProxyCoupon.Instance.RefreshCouponFromServer(this.productInfo?.Productid.ToString());
		});
	}

	private void GetCouponCallback() {

	}

	public override void OnBackPressed() {
		OnBackBtnClicked();
	}
}

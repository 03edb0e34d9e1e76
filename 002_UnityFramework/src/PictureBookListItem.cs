/*
 * Drives one picture-book cell in a scrolling list. Setting Index renames the GameObject and asks
 * the owning UIPictureBookContent to initialize the cell. SetInfo shows the cover from the info's
 * cached texture, or shows a placeholder and requests the picture. A downloaded texture is stored
 * on the info, and the content is asked to refresh by book id, which can lead to
 * SetCoverImgTexture. A click checks the network, records the selection on ProxyPictureBook, and
 * then opens a web view for unlocked books or an unlock or upgrade UI for locked ones.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

public class PictureBookListItem : MonoBehaviour
{
	public int Index
	{
		get
		{
			return this._index;
		}
		set
		{
			this._index = value;
			// Single digits get a leading zero, so index 7 names the object "07" while 12 stays
			// "12".
			base.gameObject.name = ((this._index >= 10) ? ((this._index).ToString() ?? "") : ("0" + this._index));
			// Content must be assigned before Index, since _content is dereferenced here. Only
			// non-negative indices initialize the cell, and -1 calls Remove instead.
			if (this._content.onInitializeItem != null && this._index >= 0)
			{
				this._content.onInitializeItem(this);
			}
			if (this._index == -1)
			{
				this.Remove();
			}
		}
	}

	public UIPictureBookContent Content
	{
		get
		{
			return this._content;
		}
		set
		{
			this._content = value;
		}
	}

	public void SetInfo(PictureBookItemInfo info)
	{
		this._pbItemInfo = info;
		if (this._requestOverTimeCor != null)
		{
			base.StopCoroutine(this._requestOverTimeCor);
		}
		// Without a cached texture, the placeholder is shown and the old cover is cleared, so a
		// reused cell never shows another book's picture.
		if (this._pbItemInfo.TextureCache == null)
		{
			this.catHead.gameObject.SetActive(true);
			this.imgCover.texture = null;
			if (!ProxyPictureBook.Instance.IsTest)
			{
				// The texture goes onto the shared info object so later SetInfo calls find it
				// cached, and the refresh goes through the content by id rather than through this
				// cell.
				this._getPicCallback = delegate(Texture2D texture)
				{
					if (texture != null)
					{
						this._pbItemInfo.TextureCache = texture;
						this._content.RefreshTextureShow(this._pbItemInfo.Id);
					}
				};
				this._pbItemInfo.GetPic(this._getPicCallback);
			}
		}
		else
		{
			this.catHead.gameObject.SetActive(false);
			this.imgCover.texture = this._pbItemInfo.TextureCache;
		}
		if (this._pbItemInfo.ErecommendType == RecommendInfo.ERECOMMENDTYPE.None)
		{
			this.imgTag.gameObject.SetActive(false);
		}
		else
		{
			// The tag is hidden both when there is no recommend type and when the content has no
			// sprite for it.
			if (!this.imgTag.gameObject.activeSelf)
			{
				this.imgTag.gameObject.SetActive(true);
			}
			Sprite tagSprite = this._content.GetTagSprite(this._pbItemInfo.ErecommendType);
			if (tagSprite != null)
			{
				this.imgTag.sprite = tagSprite;
			}
			else
			{
				this.imgTag.gameObject.SetActive(false);
			}
		}
		if (this._pbItemInfo.Unlock)
		{
			this.imgLock.gameObject.SetActive(false);
			return;
		}
		this.imgLock.gameObject.SetActive(true);
	}

	public PictureBookItemInfo GetInfo()
	{
		return this._pbItemInfo;
	}

	public void Refresh()
	{
		// Requires the content's onInitializeItem to be set, since it is invoked without a check.
		this._content.onInitializeItem(this);
	}

	public void SetCoverImgTexture()
	{
		if (this._pbItemInfo != null)
		{
			this.catHead.gameObject.SetActive(false);
			this.imgCover.texture = this._pbItemInfo.TextureCache;
		}
	}

	public void SetTVFocusScrollRect(ScrollRect rect)
	{
		base.GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
	}

	private void OnClick()
	{
		if (!CmdNetStageWarring.CheckNetStage())
		{
			CmdNetStageWarring.ShowNoneNetWorkToast();
			return;
		}
		// The mobile-network toast shows once, guarded by HasMobileNetworkTip, and does not stop
		// the book from opening.
		if (CmdNetStageWarring.CheckMobileNetwork() && !ProxyPictureBook.Instance.HasMobileNetworkTip)
		{
			CmdNetStageWarring.ShowMobileNetWorkToast();
			ProxyPictureBook.Instance.HasMobileNetworkTip = true;
		}
		// Set before branching, so it is recorded on every path past the network check.
		ProxyPictureBook.Instance.CurSelectBookInfo = this._pbItemInfo;
		if (this._pbItemInfo.Unlock)
		{
			if (ProxyPictureBook.Instance.IsTest)
			{
				ProxyPictureBook.Instance.RequestPictuerBookDetails(2, null);
				UIManager.Instance.OpenUI(EUITYPE.PicBookDescPage, null);
				return;
			}
			string webURL = this._pbItemInfo.WebURL;
			DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[]
			{
				webURL,
				string.Empty,
				3
			});
			BroadcastManager.Broadcast(1312, Array.Empty<object>());
			return;
		}
		else
		{
			// A locked book opens the unlock tip while free unlock chances remain, and otherwise
			// opens the upgrade dialog tagged with the picture-book purchase entry way.
			if (ProxyPictureBook.Instance.UnlockFreeChanceLimit() > 0)
			{
				UIManager.Instance.OpenUI(EUITYPE.TipPicBookUnlock, null);
				return;
			}
			UIManager.Instance.OpenUI(EUITYPE.UpgradeDialog, delegate(UIBase ui)
			{
				(ui as UIUpgradeDialog).ENTERWAY = EPAYMENTENTERWAY.BuyPictureBook_Upgrade;
			});
			return;
		}
	}

	private void Awake()
	{
		// Paired with the RemoveListener in OnDestroy.
		base.GetComponent<Button>().onClick.AddListener(new UnityAction(this.OnClick));
	}

	private void OnDestroy()
	{
		this._pbItemInfo = null;
		this._content = null;
		if (this._openPicBookDescCoro != null)
		{
			this._openPicBookDescCoro = null;
		}
		base.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.OnClick));
	}

	/// <summary>
	/// An empty hook for subclasses, reached when Index is set to -1.
	/// </summary>
	protected virtual void Remove()
	{
	}

	private int _index = -1;

	private PictureBookItemInfo _pbItemInfo;

	[SerializeField]
	private Texture2D defaultCoverTexture;

	[SerializeField]
	private Image imgTag;

	private Callback<Texture2D> _getPicCallback;

	[SerializeField]
	private RawImage imgCover;

	[SerializeField]
	private Image imgLock;

	[SerializeField]
	private Image catHead;

	private RectTransform _rect;

	private UIPictureBookContent _content;

	private Coroutine _openPicBookDescCoro;

	private Callback<int> _onSelected;

	private Coroutine _requestOverTimeCor;
}

/*
 * Tapping share sends one request for the share info, and only once the network check passes. Its
 * reply handler then downloads the share picture and stores it on that info. Only after that does
 * it open the share panel and accept taps again. The reply callback is registered with
 * ProxyPictureBook, so it is removed both when it fires and when the tip is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Offers a locked picture book's free unlock: the share panel for ProxyPictureBook's current
/// book, with the server's share picture; a share closes both and unlocks the book.
/// </summary>
public class UITipPicBookUnlock : UIBase
{
    [SerializeField] private Button _shareBtn;
    [SerializeField] private Button _closeBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        _shareBtn.onClick.AddListener(OnShareClick);
        _closeBtn.onClick.AddListener(OnBackPressed);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _shareBtn.onClick.RemoveListener(OnShareClick);
        _closeBtn.onClick.RemoveListener(OnBackPressed);
        // Drops a callback that may still be pending if the tip closes before the reply comes.
        ProxyPictureBook.Instance.RemoveShareInfoCallback(OnShareInfo);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }

    private void OnShareClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Taps stay blocked from here until the picture has arrived, so repeated taps send one
        // request.
        _handelAble = false;
        ProxyPictureBook.Instance.GetSharePicInfo(OnShareInfo);
    }

    private void OnShareInfo(bool isSuccess)
    {
        // The handler unregisters itself first, so it runs once per request.
        ProxyPictureBook.Instance.RemoveShareInfoCallback(OnShareInfo);
        PicBookShareInfo shareInfo = ProxyPictureBook.Instance.SharePicInfo;
        shareInfo.GetPic(shareInfo.SharePicUrl, (texture) =>
        {
            // The picture is cached on the share info before the share panel opens.
            shareInfo.SharePicCache = texture;
            _handelAble = true;
            UIManager.Instance.OpenUI(EUITYPE.PicBookShare);
        });
    }
}

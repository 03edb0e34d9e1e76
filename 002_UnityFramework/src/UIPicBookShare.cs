/*
 * Lets the user share a picture-book image to one of four social platforms. A button click first
 * passes a network check; Share then checks teenager mode and a busy flag. It starts a coroutine
 * that screenshots the area under shareImg to a PNG and hands the file path to ShareManager. The
 * outcome arrives through the SOCIALIZE_SHARE_RESULT broadcast, whose success case unlocks the
 * book outside test mode and closes this panel together with the unlock tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System.IO;

public class UIPicBookShare : UIBase
{
    [SerializeField]
    private Button wechatBtn;
    [SerializeField]
    private Button wechatMomentsBtn;
    [SerializeField]
    private Button qqBtn;
    [SerializeField]
    private Button qqZoneBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private RawImage shareImg;
    [SerializeField]
    private RawImage coverImg;

    private bool _shareSuccess = false;
    
    
    public override void OnCreate()
    {
        base.OnCreate();
        wechatBtn.onClick.AddListener(ShareWechat);
        wechatMomentsBtn.onClick.AddListener(ShareWechatMoments);
        qqBtn.onClick.AddListener(ShareQQ);
        qqZoneBtn.onClick.AddListener(ShareQQZone);
        closeBtn.onClick.AddListener(OnClose);
        BroadcastManager.AddListener<bool>(BroadcastEvent.SOCIALIZE_SHARE_RESULT, ShareRetult);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        coverImg.texture = ProxyPictureBook.Instance.CurSelectBookInfo.TextureCache;
        shareImg.texture = ProxyPictureBook.Instance.SharePicInfo.SharePicCache;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Stops a pending capture so its callback cannot run against a destroyed panel.
        StopAllCoroutines();
        wechatBtn.onClick.RemoveListener(ShareWechat);
        wechatMomentsBtn.onClick.RemoveListener(ShareWechatMoments);
        qqBtn.onClick.RemoveListener(ShareQQ);
        qqZoneBtn.onClick.RemoveListener(ShareQQZone);
        closeBtn.onClick.RemoveListener(OnClose);
        coverImg.texture = null;
        shareImg.texture = null;
        BroadcastManager.RemoveListener<bool>(BroadcastEvent.SOCIALIZE_SHARE_RESULT, ShareRetult);
    }

    private void ShareWechat()
    {
        if (!IsNetworkNormal()) return;
        Share(ESharePlatform.WeChat);
    }
    private void ShareWechatMoments()
    {
        if (!IsNetworkNormal()) return;
        Share(ESharePlatform.WeChatMoments);
    }
    private void ShareQQ()
    {
        if (!IsNetworkNormal()) return;
        Share(ESharePlatform.QQ);
    }
    private void ShareQQZone()
    {
        if (!IsNetworkNormal()) return;
        Share(ESharePlatform.QQZone);
    }

    /// <summary>
    /// Shared guard for the four platform buttons; shows the no-network toast and returns false
    /// when there is no connection.
    /// </summary>
    private bool IsNetworkNormal()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return false;
        }
        return true;
    }
    private void Share(ESharePlatform platform)
    {
        if (ProxyPlayer.Instance.IsEnterTeenagerMode)
        {
            Toast.Show("已开启青少年模式，无法使用该功能");
            return;
        }
        // _handelAble acts as a busy flag here: it is cleared below and set again only in the
        // capture callback, so repeated taps while a capture is pending are ignored.
        if (!_handelAble)
        {
            return;
        }

        _handelAble = false;
        _shareSuccess = false;
        // The image path reaches ShareManager only after the coroutine has written the file.
        StartCoroutine(CaptureRect(shareImg.GetComponent<RectTransform>(), (path) =>
        {
            ShareContent shareContent = new ShareContent();
            shareContent.SetShareType(EShareType.Image);
            shareContent.SetImagePath(path);
            ShareManager.Instance.Share(platform, shareContent);
            _handelAble = true;
            return;
        }));
    }

    /// <summary>
    /// Waits for the end of the frame so ReadPixels copies the fully rendered screen, then reads
    /// the region under rectTransform, encodes it as PNG, writes it to a fixed file name under
    /// persistentDataPath (replacing any earlier share image) and passes the path to callback.
    /// </summary>
    IEnumerator CaptureRect(RectTransform rectTransform, Callback<string> callback)
    {
        //资源文件保存
        yield return new WaitForEndOfFrame();
        string path = null;
        //这个rect是要截图部分的矩形框
        Vector2 rect = new Vector2((rectTransform.rect.width / this.GetComponent<RectTransform>().rect.width) * Screen.width, (rectTransform.rect.height / this.GetComponent<RectTransform>().rect.height) * Screen.height);
        Vector2 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(rectTransform.transform.position);
        // Bottom-left corner of the capture is the target's screen-space centre minus half the
        // size; with centre (540,1170) and size 540x1170 the start is (270,585).
        Vector2 start = new Vector2(Mathf.FloorToInt(screenPos.x - rect.x / 2), Mathf.FloorToInt(screenPos.y - rect.y / 2));
        Texture2D screenshot = new Texture2D((int)rect.x, (int)rect.y, TextureFormat.RGB24, false);
        //定义矩形截图大小
        screenshot.ReadPixels(new Rect(start.x, start.y, Mathf.FloorToInt(rect.x), Mathf.FloorToInt(rect.y)), 0, 0);
        screenshot.Apply();
        // File.WriteAllBytes does not create folders, so this platform folder must already exist.
        string dir = Application.persistentDataPath + "/" + Define_Path.Platform;
        string name = "/picturebook_share.png";
        byte[] shareByte = screenshot.EncodeToPNG();
        path = dir + name;
        File.WriteAllBytes(path, shareByte);
        callback.Invoke(path);
    }

    /// <summary>
    /// Only success is handled; after a failed share the panel stays open for another attempt.
    /// </summary>
    private void ShareRetult(bool success)
    {
        if (success)
        {
            _shareSuccess = true;
            if (!ProxyPictureBook.Instance.IsTest)
            {
                Toast.Show("分享成功! 绘本已解锁!");
                // Unlocks the current book and broadcasts AFTER_SHARE_REFRESH, which the book list
                // screen listens to in order to redraw its entries.
                ProxyPictureBook.Instance.AddFreeBook(ProxyPictureBook.Instance.CurSelectBookInfo);
                BroadcastManager.Broadcast(BroadcastEvent.AFTER_SHARE_REFRESH);
                UIManager.Instance.CloseUI(this);
                UIManager.Instance.CloseUI(EUITYPE.TipPicBookUnlock);
            }
            else
            {
                UIManager.Instance.CloseUI(this);
                UIManager.Instance.CloseUI(EUITYPE.TipPicBookUnlock);
            }
        }
    }

    private void OnClose()
    {
        UIManager.Instance.CloseUI(EUITYPE.PicBookShare);
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(EUITYPE.PicBookShare);
    }
}

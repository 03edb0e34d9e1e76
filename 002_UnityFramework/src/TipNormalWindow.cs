/*
 * Concrete tip window with title, subtitle, content, OK, Cancel and Close elements. Init must run
 * before the Set* calls: it hides every element, empties the stored texts and callbacks and
 * rebinds the button listeners. Each Set* method then fills one element and shows it, so anything
 * not set stays hidden. Callbacks are stored by TipWindowBase and invoked from the click handlers
 * here; the window never hides or closes itself on a click, leaving that to the callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 两个按钮窗口提示
/// </summary>
public class TipNormalWindow : TipWindowBase
{
    public Button BtnOK;
    public Button BtnCancel;
    public Button BtnClose;
    public Text BtnOKText;
    public Text BtnCancelText;
    public Text TxtTitle;
    public Text TxtLittleTitle;
    public Text TxtContent;
    string title;
    string littleTitle;
    string content;
    string OkText;
    string CancelText;

    public override void Init()
    {
        BtnOK.gameObject.SetActive(false);
        BtnCancel.gameObject.SetActive(false);
        BtnClose.gameObject.SetActive(false);
        TxtTitle.gameObject.SetActive(false);
        TxtLittleTitle.gameObject.SetActive(false);
        TxtContent.gameObject.SetActive(false);
        okBtnCallBack = null;
        cancelBtnCallBack = null;
        closeBtnCallBack = null;
        title = "";
        littleTitle = "";
        content = "";
        OkText = "";
        CancelText = "";
        // Removing before adding keeps a single listener per button even when Init runs repeatedly
        // on a reused window.
        RemoveEventListener();
        EventListener();
    }

    /// <summary>
    /// 监听事件
    /// </summary>
    private void EventListener()
    {
        BtnOK.onClick.AddListener(OnOkBtnClick);
        BtnCancel.onClick.AddListener(OnCancelBtnClick);
        BtnClose.onClick.AddListener(OnCloseBtnClick);
    }

    /// <summary>
    /// 清理监听事件
    /// </summary>
    private void RemoveEventListener()
    {
        BtnOK.onClick.RemoveListener(OnOkBtnClick);
        BtnCancel.onClick.RemoveListener(OnCancelBtnClick);
        BtnClose.onClick.RemoveListener(OnCloseBtnClick);
    }
    /// <summary>
    /// Detaches the click handlers when Unity destroys the object.
    /// </summary>
    public void OnDestroy()
    {
        RemoveEventListener();
    }

    /// <summary>
    /// 点击OK按钮
    /// </summary>
    void OnOkBtnClick()
    {
        // A button shown with a null callback does nothing when clicked.
        if (okBtnCallBack != null)
        {
            okBtnCallBack();
        }
    }

    /// <summary>
    /// 点击取消按钮
    /// </summary>
    void OnCancelBtnClick()
    {
        if (cancelBtnCallBack != null)
        {
            cancelBtnCallBack();
        }
    }

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    void OnCloseBtnClick()
    {
        if (closeBtnCallBack != null)
        {
            closeBtnCallBack();
        }
    }
    /// <summary>
    /// 设置标题
    /// </summary>
    public override void SetTitle(string str, int size = 46)
    {
        // The base implementation is empty; the label text, font size and visibility are all set
        // below.
        base.SetTitle(str);

        title = str;
        title = title.Replace("/r/n", "\n");
        TxtTitle.text = title;
        TxtTitle.fontSize = size;
        TxtTitle.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置小标题
    /// </summary>
    public override void SetLittleTitle(string str, int size = 28)
    {
        base.SetLittleTitle(str);

        littleTitle = str;
        littleTitle = littleTitle.Replace("/r/n", "\n");
        TxtLittleTitle.text = littleTitle;
        TxtLittleTitle.fontSize = size;
        TxtLittleTitle.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置正文
    /// </summary>
    public override void SetContent(string str, int size = 40, TextAnchor alignment = TextAnchor.MiddleCenter)
    {
        base.SetLittleTitle(str);

        content = str;
        content = content.Replace("/r/n", "\n");
        TxtContent.text = content;
        TxtContent.fontSize = size;
        TxtContent.alignment = alignment;
        TxtContent.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置OK按钮
    /// </summary>
    public override void SetOkBtnClick(Callback callback, string btnName, int txtSize = 34)
    {
        // The base call stores the callback that OnOkBtnClick invokes; the label and its font size
        // are applied here and the button is then revealed.
        base.SetOkBtnClick(callback, btnName);
        OkText = btnName;
        BtnOKText.text = OkText;
        BtnOKText.fontSize = txtSize;
        BtnOK.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置取消按钮
    /// </summary>
    public override void SetCancelBtnClick(Callback callback, string btnName, int txtSize = 34)
    {
        // Same pattern as the OK button: base stores the callback for OnCancelBtnClick, then label
        // and size are set and the button shown.
        base.SetCancelBtnClick(callback, btnName);
        CancelText = btnName;
        BtnCancelText.text = CancelText;
        BtnCancelText.fontSize = txtSize;
        BtnCancel.gameObject.SetActive(true);
    }
    /// <summary>
    /// 设置关闭点击按钮
    /// </summary>
    /// <param name="callback"></param>
    public override void SetCloseBtnClick(Callback callback)
    {
        // The close button has no label, so showing it is the only visual change.
        base.SetCloseBtnClick(callback);
        BtnClose.gameObject.SetActive(true);
    }
}

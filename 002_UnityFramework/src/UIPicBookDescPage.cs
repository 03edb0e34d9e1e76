/*
 * Shows the detail panel for the currently selected picture book: each time it becomes visible it
 * looks up the details for the selected theme id in ProxyPictureBook and fills the title,
 * description, cover and view count. Button listeners are added in OnCreate and removed in
 * OnDestroy, where the cover texture and the detail reference are also dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIPicBookDescPage : UIBase
{
    [SerializeField]
    private Button beginReadBtn;
    [SerializeField]
    private Button backBtn;
    [SerializeField]
    private RawImage coverImg;
    [SerializeField]
    private Text recommendAgeTxt;
    [SerializeField]
    private Text viewCountTxt;
    [SerializeField]
    private Text titleTxt;
    [SerializeField]
    private Text descTxt;
    [SerializeField]
    private Text pageCountTxt;

    private PictureBookDetails _pbDetailsInfo;

    /// <summary>
    /// Write-only, and OnVisible replaces whatever was set here with a fresh lookup from
    /// ProxyPictureBook.
    /// </summary>
    public PictureBookDetails PicBookDetails
    {
        set { _pbDetailsInfo = value; }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        beginReadBtn.onClick.AddListener(BeginRead);
        backBtn.onClick.AddListener(OnBack);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        _pbDetailsInfo = ProxyPictureBook.Instance.GetPictureBookDetails(ProxyPictureBook.Instance.CurSelectBookInfo.ThemeId);
        // In test mode the details are still fetched, but no text or texture is assigned, so the
        // panel keeps its prefab content.
        if (ProxyPictureBook.Instance.IsTest)
        {
            return;
        }
        titleTxt.text = _pbDetailsInfo.Title;
        descTxt.text = _pbDetailsInfo.DescTxt;
        
        coverImg.texture = _pbDetailsInfo.CoverTexCache;
        recommendAgeTxt.text = ProxyPictureBook.Instance.CurSelectBookInfo.Title;
        viewCountTxt.text = _pbDetailsInfo.ViewCount.ToString();

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        beginReadBtn.onClick.RemoveListener(BeginRead);
        backBtn.onClick.RemoveListener(OnBack);
        coverImg.texture = null;
        _pbDetailsInfo = null;
    }

    private void BeginRead()
    {
        // Without a network connection the no-network toast is shown and the method returns before
        // the log line.
        if(!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        Debug.Log("开始阅读");
    }

    private void OnBack()
    {
        UIManager.Instance.CloseUI(EUITYPE.PicBookDescPage);
    }

    public override void OnBackPressed()
    {
        //禁用返回
    }
}

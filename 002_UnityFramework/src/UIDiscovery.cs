/*
 * Shows a portrait discovery page filled from ProxyNetData: one randomly chosen ad cell, fixed
 * news and hot cells, and a paged list of cells below them. OnVisible fades the page in and fills
 * it. When UIDiscoveryScrollEvent reports a pull past the top or bottom, the page asks
 * ProxyNetData.InitDiscover for data. It then waits for broadcast 1002 through a handler that
 * removes itself on its first call. curIndex picks which DiscoveryValue page to append, and list
 * cells are recycled through a queue of hidden cells rather than destroyed. A cell click opens its
 * link in a web view through DeviceEventHandle.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;

public class UIDiscovery : UIBase
{
    // Y 轴滚动的距离
    float ScrollRectY = 565f;
    // 滚动项的Y
    float ScrollItemY = 100f;
    [SerializeField] private UnityEngine.UI.Button backBtn;
    [SerializeField] private UIDiscoveryScrollEvent scrollEvent;

    [SerializeField] private UIDiscoveryTableCell adItem;
    [SerializeField] private UIDiscoveryTableCell[] newsItems;
    [SerializeField] private UIDiscoveryTableCell[] hotItems;

    [SerializeField] private VerticalLayoutGroup gridRoot;
    [SerializeField] private UIDiscoveryTableCell tableCellTemplate;

    UnityEngine.UI.ScrollRect ScrollRect;
    
    // 是否能够添加新任务
    bool _addNewAble = true;

    // 显示的格子引用
    List<UIDiscoveryTableCell> _tableCells = null;
    // 可用的格子引用
    Queue<UIDiscoveryTableCell> _loadedCells = null;

    /// <summary>
    /// Index of the last DiscoveryValue page added to the list.
    /// </summary>
    int curIndex;

    ScreenOrientation _curScreenOrientation;
    Vector2 _curReferenceResolution;
    private CanvasGroup _canvasSelf;

    public override void OnCreate()
    {
        base.OnCreate();

        _canvasSelf = ((MonoBehaviour)this).GetComponent<CanvasGroup>() ;
        // A pull at the top reloads everything; a pull at the bottom appends the next page.
        scrollEvent.Init(ScrollViewRefresh, ScrollViewAddNew);
        ScrollRect = scrollEvent.GetComponent<ScrollRect>();
        _tableCells = new List<UIDiscoveryTableCell>();
        _loadedCells = new Queue<UIDiscoveryTableCell>();

        backBtn.onClick.AddListener(OnBackBtnClicked);

    }

    public override void OnVisible()
    {
        base.OnVisible();

        // The page starts fully transparent so AppearAnimation can fade it in.
        _canvasSelf.alpha = 0;

        Screen.orientation = ScreenOrientation.Portrait;

        BroadcastManager.Broadcast<bool>((ushort)1304, true);

        Refresh();

        // GameRest's timer is paused while this page is visible and resumed in OnStop.
        GameRest.Instance.RunTimer = false;
    }

    public override void OnStop()
    {
        base.OnStop();
        GameRest.Instance.RunTimer = true;
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }

    void OnBackBtnClicked()
    {
        // Once _handelAble is cleared, both later back clicks and cell clicks are ignored.
        if (_handelAble == false)
            return;
        _handelAble = false;
        // 关闭UI
        UIManager.Instance.CloseUI(EUITYPE.Discovery);
        BroadcastManager.Broadcast((ushort)1200);
    }

    protected override IEnumerator AppearAnimation()
    {
        _canvasSelf.alpha = 0;
        yield return new WaitForSeconds(0.2f);
        // After a 0.2 s delay this adds 0.05 per fixed step, so about 20 steps bring alpha from 0
        // to 1; the loop ends only when alpha reads exactly 1.
        while (_canvasSelf.alpha != 1)
        {
            _canvasSelf.alpha += 0.05f;
            yield return new WaitForFixedUpdate();
        }
        _apperaAnima = null;
    }

    public override void DisappearAnimation(Callback finishAction)
    {
        // A running fade-in is stopped first so the two fades do not both change alpha.
        if (_apperaAnima != null)
        {
            StopCoroutine(_apperaAnima);
            _apperaAnima = null;
        }

        StartCoroutine(IEDisappearAnimation(finishAction));
       
    }

    IEnumerator IEDisappearAnimation(Callback finishAction)
    {
        // The orientation goes back to landscape before the fade-out starts.
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        yield return new WaitForSeconds(0.2f);

        while (_canvasSelf.alpha > 0.0001f)
        {
            _canvasSelf.alpha -= 0.05f;
            yield return new WaitForFixedUpdate();
        }

        // The base disappearance runs only after the fade, and broadcast 1304 false undoes the
        // true sent in OnVisible.
        base.DisappearAnimation(finishAction);

        BroadcastManager.Broadcast<bool>((ushort)1304, false);
    }

    /// <summary>
    /// 刷新积分墙数据
    /// </summary>
    void Refresh()
    {
        // Without ad data the page closes at once and no list is built.
        if (ProxyNetData.Instance.DiscoveryAd == null)
        {
            // 关闭UI
            UIManager.Instance.CloseUI(this);
            return;
        }

        _addNewAble = true;

        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Count-1
        // can be chosen.
        int showAd = UnityEngine.Random.Range(0, ProxyNetData.Instance.DiscoveryAd.Count);
        // 广告滚动条
        adItem.Init(ProxyNetData.Instance.DiscoveryAd[showAd], OnCellClick);

        // Entry i of DiscoveryNew fills newsItems[i], and the hot loop below works the same way; a
        // null entry leaves that cell showing what it had before.
        for (int newsCnt = 0; newsCnt < newsItems.Length; newsCnt++)
        {
            DiscoveryInfo newsInfo = ProxyNetData.Instance.DiscoveryNew[newsCnt];
            if( newsInfo != null )
            {
                newsItems[newsCnt].Init(newsInfo, OnCellClick);
            }
        }

        for (int hotCnt = 0; hotCnt < hotItems.Length; hotCnt++)
        {
            DiscoveryInfo hotInfo = ProxyNetData.Instance.DiscoveryHot[hotCnt];
            if (hotInfo != null)
            {
                hotItems[hotCnt].Init(hotInfo, OnCellClick);
            }
        }
        RefreshTable();
    }

    void RefreshTable()
    {
        // 设置Y轴滚动的距离
        ScrollRect.content.sizeDelta = new Vector3(0f, ScrollRectY);

        // 重置该界面
        for (int i = 0; i < _tableCells.Count;)
        {
            _tableCells[i].gameObject.SetActive(false);
            _tableCells[i].transform.SetParent(transform);
            _loadedCells.Enqueue(_tableCells[i]);
            _tableCells.RemoveAt(i);
        }

        // 将界面置顶
        curIndex = 0;
        _addNewAble = true;
        // Load-more is re-enabled and the bottom marker cleared, since the list is back to page 0.
        scrollEvent.AddToTheEnd(false);

        // DiscoveryValue is keyed by page number, so page 0 is read by key here.
        if (ProxyNetData.Instance.DiscoveryValue.Count > 0)
        {
            List<DiscoveryInfo> tempInfo = ProxyNetData.Instance.DiscoveryValue[curIndex];
            AddTableCells(tempInfo);
        }
    }

    /// <summary>
    /// 根据积分墙列表添加多个条目
    /// </summary>
    void AddTableCells(List<DiscoveryInfo> info)
    {
        // 生成cell结点
        CloneTableCell(info.Count);

        for (int i = 0; i < info.Count; i++)
        {
            // CloneTableCell ran first, so the queue holds at least info.Count cells here.
            UIDiscoveryTableCell cell = _loadedCells.Dequeue();
            cell.Init(info[i], OnCellClick);
            // Each cell is named by its position in the grid; for example, the fourth child
            // becomes "3".
            cell.name = gridRoot.transform.childCount + "";

            cell.gameObject.SetActive(true);
            cell.transform.SetParent(gridRoot.transform);
            cell.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            _tableCells.Add(cell);
        }

        // Each new cell adds ScrollItemY (100) to the content height; for example, 10 cells add
        // 1000.
        float Height = ScrollRect.content.rect.height + (info.Count * ScrollItemY);
        // 重置Y轴滚动的距离
        ScrollRect.content.sizeDelta = new Vector3(0f, Height);
    }
    /// <summary>
    /// 克隆表格框
    /// </summary>
    void CloneTableCell(int infoCount)
    {
        // 如果表格较少，则克隆多个用以补充
        if (infoCount > _loadedCells.Count)
        {
            // Only the shortfall is cloned; for example, 8 needed with 3 spare clones 5, and the
            // clones start hidden under this window.
            int cloneNum = infoCount - _loadedCells.Count;
            for (int i = 0; i < cloneNum; i++)
            {
                UIDiscoveryTableCell cell = Instantiate(tableCellTemplate, transform);
                cell.gameObject.SetActive(false);
                _loadedCells.Enqueue(cell);
            }
        }
    }

    #region 列表事件
    void ScrollViewRefresh()
    {
        // The handler is added before the request and removes itself when 1002 arrives, so each
        // pull reacts to one reply.
        BroadcastManager.AddListener((ushort)1002, OnRequestRefreshData);
        ProxyNetData.Instance.InitDiscover();
    }

    void ScrollViewAddNew()
    {
        if (_addNewAble == false) return;

        BroadcastManager.AddListener((ushort)1002, OnRequestPageData);
        // The page number is advanced before the request; OnRequestPageData rolls it back if that
        // page does not arrive.
        curIndex++;
        ProxyNetData.Instance.InitDiscover();
    }

    void OnRequestPageData()
    {
        BroadcastManager.RemoveListener((ushort)1002, OnRequestPageData);

        if (ProxyNetData.Instance.DiscoveryValue.ContainsKey(curIndex) == true)
        {
            List<DiscoveryInfo> tempInfo = ProxyNetData.Instance.DiscoveryValue[curIndex];
            AddTableCells(tempInfo);
        }
        else
        {
            // With no such page, curIndex returns to the last loaded page, load-more stops and the
            // scroll handler is told the end is reached.
            curIndex--;
            _addNewAble = false;
            scrollEvent.AddToTheEnd(true);
        }
    }

    void OnRequestRefreshData()
    {
        BroadcastManager.RemoveListener((ushort)1002, OnRequestRefreshData);
        Refresh();
    }

    #endregion

    /// <summary>
    /// 当表格条目被点击
    /// </summary>
    void OnCellClick(DiscoveryInfo discoveryInfo)
    {
        if (_handelAble == false)
            return;
        Debug.Log("发现点击链接：" + discoveryInfo.URL);
        // No link opens without a network connection; a toast is shown instead.
        if (CmdNetStageWarring.CheckNetStage() == false)
        {
            Toast.Show( "当前没有网络哦~");
            return;
        }

        GC.Collect();

        if (discoveryInfo.URL != null)
        {
            if (discoveryInfo.URL.StartsWith("app://"))
            {
                if (discoveryInfo.URL.Contains("http"))
                {
                    DeviceEventHandle.Instance.CallFunction("ShowWebView", discoveryInfo.URL, discoveryInfo.Title);
                }
            }
            else
            {
                // Links containing "discount" need Android API level 21 or later, otherwise a tip
                // window is shown. Accepted links get query parameters for install state, app
                // version, device id, timestamp and a token.
                if (discoveryInfo.URL.Contains("discount"))
                {
                    int androidVersion = DeviceEventHandle.Instance.CallFunction<int>("GetAndroidVersion");
                    Debug.Log("安卓版本号："+ androidVersion);
                    if (androidVersion < 21)
                    {
                        UIManager.Instance.OpenUI(EUITYPE.TipWindow, ShowAndroidVersionTip);
                        return;
                    }

                    string yiZheInstall = DeviceEventHandle.Instance.IsInstalledPackage("com.yizhe_temai") ? "1" : "0";
                    Debug.Log("是否安装一折" + DeviceEventHandle.Instance.IsInstalledPackage("com.yizhe_temai").ToString() + yiZheInstall);
                    string gaokaoVersion = ConfigManager.Instance.Version;
                    Debug.Log("版本号"+gaokaoVersion);
                    string deviceId = "";

                    deviceId = DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid");
                    Debug.Log("设备码"+ deviceId);
                    string timeStamp = OtherTool.GetTimeStamp();
                    Debug.Log("时间戳" + timeStamp);
                    // The token is EncodeYizhe of the device id and timestamp joined by '|'; it is
                    // computed before those two values are themselves passed through
                    // AESEncrypt_yizhe.
                    string token = CustomEncryption.MD5Translation.EncodeYizhe(deviceId + "|" + timeStamp);
                    deviceId = CustomEncryption.AESEncryptor.AESEncrypt_yizhe(deviceId);
                    timeStamp = CustomEncryption.AESEncryptor.AESEncrypt_yizhe(timeStamp);
                    token = CustomEncryption.AESEncryptor.AESEncrypt_yizhe(token);
                    string yizheUrl = new StringBuilder(discoveryInfo.URL).Append("?app=xuepinyin")
                            .Append("&yizhe_install=").Append(yiZheInstall)
                            .Append("&version=").Append(gaokaoVersion)
                            .Append("&device_id=").Append(deviceId)
                            .Append("&time_stamp=").Append(timeStamp)
                            .Append("&token=").Append(token).ToString();
                    Debug.Log("一折链接" + discoveryInfo.URL);
                    DeviceEventHandle.Instance.CallFunction("ShowWebView", yizheUrl, discoveryInfo.Title, 4);
                }
                else
                {
                    DeviceEventHandle.Instance.CallFunction("ShowWebView", discoveryInfo.URL, discoveryInfo.Title);
                }
            }
        }
        else if (discoveryInfo.Urlbak != null)
        {
            DeviceEventHandle.Instance.CallFunction("ShowWebView", discoveryInfo.Urlbak, discoveryInfo.Title);
        }
    }

    private void ShowAndroidVersionTip(UIBase ui)
    {
        // OpenUI hands the opened window here; anything other than a UITipWindow is ignored.
        UITipWindow tip = ui as UITipWindow;
        if (tip == null)
        {
            return;
        }

        tip.SetTipType(TipBgType.tip_bg_3_3);
        tip.SetContent("请升级您的安卓系统至5.0以上，\r\n才可参与活动哦", 40, TextAnchor.MiddleCenter);
        tip.SetOkBtnClick(() =>
        {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        }, "确定", 34);
    }
}

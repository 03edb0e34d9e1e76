/*
 * Drives the picture-book browsing screen: a row of theme toggles over a scrolling list of book
 * entries. Init sets up one toggle per theme, caches each theme's item array by title and loads
 * the recommend theme first. Afterwards a toggle change goes through SwitchListContent, which uses
 * the local cache, the proxy's cache, or a network request with a 5-second timeout and a
 * 0.3-second minimum loading display. _switching, _resultCallback and the coroutine fields tie a
 * pending switch to StopSwitch, which the back key uses to cancel it. Music is muted on create and
 * restored on destroy when the player's music switch is on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIPictureBookChoose : UIBase
{
    #region serializeField

    [SerializeField]
    private ToggleGroup togglesGroup;
    [SerializeField]
    private UIPictureBookContent scroller;
    [SerializeField]
    private GameObject toggleTemplate;
    [SerializeField]
    private Button backBtn;
    #endregion


    private Toggle _curToggle;
    private string _curThemeTitle;
    private List<Toggle> _toggleList;
    private PictureBookThemeInfo[] _pbThemeInfoArray;
    private Vector3 _toggleTraOffset;
    /// <summary>
    /// Item arrays cached per theme title; each toggle carries its theme title as its name, so
    /// toggle.name is the lookup key.
    /// </summary>
    private Dictionary<string, PictureBookItemInfo[]> _themeName2PBItemInfoArray;
    private List<PictureBookItemInfo> _curThemeItemInfoList;
    
    private bool _switching = false;
    private Callback<PictureBookItemInfo[]> _getItemArrayInfoCallback;
    private Callback<bool> _resultCallback;
    private Coroutine _overTimeCor;
    private Coroutine _showLoadingCor;
    private string _switchTitle;

    private ProgressableCommandBase _loadingProgress;

    /// <summary>
    /// Linear search that returns the ThemeId of the first theme with a matching title, or -1 when
    /// none matches.
    /// </summary>
    private int TitleConvertToId(string title)
    {
        for (int i = 0; i < _pbThemeInfoArray.Length; i++)
        {
            if(_pbThemeInfoArray[i].Title == title)
            {
                return _pbThemeInfoArray[i].ThemeId;
            }
        }

        return -1;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (_toggleList != null)
        {
            for (int i = 0; i < _toggleList.Count; i++)
            {
                _toggleList[i].onValueChanged.RemoveAllListeners();
            }
        }
        _pbThemeInfoArray = null;
        _themeName2PBItemInfoArray = null;
        _curThemeItemInfoList = null;
        _toggleList = null;
        _curThemeTitle = null;
        backBtn.onClick.RemoveListener(OnBackBtn);
        BroadcastManager.RemoveListener(BroadcastEvent.AFTER_SHARE_REFRESH, RefreshList);
        BroadcastManager.RemoveListener(BroadcastEvent.H5GAMEEXIT, AddWebCloseListener);
        BroadcastManager.RemoveListener<bool>(BroadcastEvent.PICBOOK_PAY_RESULT, PayResult);
        ProxyPictureBook.Instance.Dispose();
        if (ProxyPlayer.Instance.MusicSwitch)
        {
            AudioManager.Instance.SetMusicVolume(1);
        }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // In test mode only the back button is wired; no data is loaded and no broadcast listeners
        // are registered.
        if (ProxyPictureBook.Instance.IsTest == false)
            Init();
        else
            backBtn.onClick.AddListener(OnBackBtn);
        AudioManager.Instance.SetMusicVolume(0);
    }

    private void ClearData()
    {
        ProxyPictureBook.Instance.ClearFreeBookData();
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnBackPressed()
    {
        // While a tab switch is pending, back cancels the switch instead of leaving the screen.
        if (_switching)
        {
            StopSwitch();
            return;
        }
        // Input is blocked, and this screen closes only after LearningParadise has finished
        // opening.
        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.LearningParadise, (UIBase uibase) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.PictureBookChoose);
        });
    }

    #region 管理类

    private void Init()
    {
        BroadcastManager.AddListener(BroadcastEvent.AFTER_SHARE_REFRESH, RefreshList);
        BroadcastManager.AddListener(BroadcastEvent.H5GAMEEXIT, AddWebCloseListener);
        BroadcastManager.AddListener<bool>(BroadcastEvent.PICBOOK_PAY_RESULT, PayResult);
        backBtn.onClick.AddListener(OnBackBtn);
        _themeName2PBItemInfoArray = new Dictionary<string, PictureBookItemInfo[]>();
        _curThemeItemInfoList = new List<PictureBookItemInfo>();
        // Starts from the toggles already placed under the group; InitThemeTab reuses them and
        // instantiates more from toggleTemplate when there are more themes than toggles.
        _toggleList = new List<Toggle>(togglesGroup.GetComponentsInChildren<Toggle>());
        _pbThemeInfoArray = ProxyPictureBook.Instance.ThemeDataArray;
        if (_pbThemeInfoArray == null)
        {
            Debug.Log("获取专题信息为空");
        }
        InitThemeTab();
        InitRecommendList();
    }

    /// <summary>
    /// 初始化标签
    /// </summary>
    private void InitThemeTab()
    {
        Toggle toggle;
        for (int i = 0; i < _pbThemeInfoArray.Length; i++)
        {
            // When theme i has no toggle yet, a new one is instantiated and registered with the
            // group so it stays mutually exclusive with the others.
            if (i + 1 > _toggleList.Count)
            {
                toggle = (Instantiate(toggleTemplate, togglesGroup.transform, false)).GetComponent<Toggle>();
                _toggleList.Add(toggle);
                togglesGroup.RegisterToggle(toggle);
            }
            else
            {
                toggle = _toggleList[i];
            }
            // The first toggle gets its listener only after it is switched on below, so that
            // initial selection does not trigger ToggleValueChange and a content switch.
            if(i > 0)
                toggle.onValueChanged.AddListener(ToggleValueChange);
            _toggleList[i].name = _pbThemeInfoArray[i].Title;
            _toggleList[i].GetComponentInChildren<Text>().text = _pbThemeInfoArray[i].Title;
        }
        _toggleList[0].isOn = true;
        _curThemeTitle = _toggleList[0].name;
        _curToggle = _toggleList[0];
        // Captures the offset between the tab group and the scroll content so OnContentMove can
        // keep the tabs moving with the list.
        _toggleTraOffset = togglesGroup.transform.localPosition - scroller.content.localPosition;
        _toggleList[0].onValueChanged.AddListener(ToggleValueChange);
    }
    /// <summary>
    /// 初始化推荐列表绘本
    /// </summary>
    private void InitRecommendList()
    {
        // Stays at the first theme when no theme carries the recommend title.
        int recommendToggleIndex = 0;
        for (int i = 0; i < _pbThemeInfoArray.Length; i++)
        {
            if (_pbThemeInfoArray[i].Title.Equals("推荐"))
            {
                recommendToggleIndex = i;
                break;
            }
        }
        PictureBookItemInfo[] itemArray = ProxyPictureBook.Instance.GetItemDataArray(_pbThemeInfoArray[recommendToggleIndex].ThemeId);
        // If the proxy already holds this theme's items they are used directly; otherwise they are
        // requested, and a null reply only writes a log, leaving the scroller uninitialised.
        if(itemArray != null)
        {
            _themeName2PBItemInfoArray.Add(_pbThemeInfoArray[recommendToggleIndex].Title, itemArray);
            _curThemeItemInfoList = new List<PictureBookItemInfo>(itemArray);
            InitScroller(itemArray.Length);
            return;
        }
        ProxyPictureBook.Instance.RequestItemDataArray(_pbThemeInfoArray[recommendToggleIndex].ThemeId, (array) =>
            {
                if (array == null)
                {
                    Debug.Log("获取到的Item数组为空，请检查逻辑");
                    return;
                }
                _themeName2PBItemInfoArray.Add(_pbThemeInfoArray[recommendToggleIndex].Title, array);
                _curThemeItemInfoList = new List<PictureBookItemInfo>(array);
                InitScroller(array.Length);
            }
        );
    }

    private void InitScroller(int arrayLength)
    {
        scroller.onInitializeItem = InitItemInfo;
        scroller.onContentMove = OnContentMove;
        scroller.Init(arrayLength);
    }

    public void OnContentMove(Vector3 pos)
    {
        // Applies the offset captured at init so the tab row follows the list; e.g. offset
        // (0,120,0) and content at (0,-300,0) put the tabs at (0,-180,0).
        togglesGroup.transform.localPosition = _toggleTraOffset + pos;
    }

    /// <summary>
    /// 给每一格子赋绘本信息
    /// </summary>
    /// <param name="item"></param>
    public void InitItemInfo(PictureBookListItem item)
    {
        // item.Index is the slot's position in the current theme's list, which
        // SaveAndSetNewContentInfo and RefreshList rebuild.
        PictureBookItemInfo info = _curThemeItemInfoList[item.Index];
        if (info == null)
        {
            Debug.Log("错误，列表中没有此Item信息！");
            return;
        }
        item.SetInfo(_curThemeItemInfoList[item.Index]);
    }

    #endregion

    #region Toggle 标签
    private void ToggleValueChange(bool io)
    {
        // Fires for toggles turning off as well; only the toggle turning on is handled.
        if (!io)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            // Without network the previous toggle is turned back on and nothing loads.
            _curToggle.isOn = true;
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Finds the toggle that is now on, logs the tab event to Umeng, and switches unless it is
        // already the current tab.
        foreach (var item in _toggleList)
        {
            if (item.isOn)
            {
                UmengHandle.Instance.Event(UmengEvent.park_book_tab,  item.GetComponentInChildren<Text>().text);
                if (_curToggle == item)
                {
                    return;
                }
                _handelAble = false;
                // On success the new toggle becomes current; on failure or cancel the previous
                // toggle is selected again. Input stays blocked until the result arrives.
                SwitchListContent(item.name, (isSuccess) =>
                {
                    if (isSuccess)
                    {
                        _curToggle = item;
                    }
                    else
                    {
                        _curToggle.isOn = true;
                    }
                    _handelAble = true;
                });
                return;
            }
        }
    }

    /// <summary>
    /// titleName是toggle的name，传过去的其实是title
    /// </summary>
    /// <param name="titleName"></param>
    /// <param name="requestCallback"></param>
    private void SwitchListContent(string titleName, Callback<bool> requestCallback)
    {
        _switching = true;
        _switchTitle = titleName;
        _resultCallback = requestCallback;
        // First path: the title's items are already cached here, so the switch completes
        // synchronously.
        if (_themeName2PBItemInfoArray.ContainsKey(titleName))
        {
            SaveAndSetNewContentInfo(titleName);
            _resultCallback?.Invoke(true);
            _switching = false;
            return;
        }
        // Second path: the proxy already has the array, so it is cached under the title and the
        // switch completes synchronously.
        PictureBookItemInfo[] itemArray = ProxyPictureBook.Instance.GetItemDataArray(TitleConvertToId(titleName));
        if (itemArray!= null)
        {
            _themeName2PBItemInfoArray.Add(titleName, itemArray);
            SaveAndSetNewContentInfo(titleName);
            _resultCallback?.Invoke(true);
            _switching = false;
            return;
        }
        // Third path: a network request; loadTime holds the start time here and later becomes the
        // elapsed seconds.
        float loadTime = Time.realtimeSinceStartup;
        _loadingProgress = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        bool isCallback = false;
        _getItemArrayInfoCallback = (array) =>
        {
            isCallback = true;
            if (_overTimeCor != null)
            {
                StopCoroutine(_overTimeCor);
            }
            _themeName2PBItemInfoArray.Add(titleName, array);
            loadTime = Time.realtimeSinceStartup - loadTime;
            // Keeps the loading indicator up for at least 0.3 seconds; e.g. a reply after 0.1 s
            // waits another 0.2 s before the new content is shown.
            if(loadTime < 0.3f)
            {
                _showLoadingCor = Util.Delay(this, 0.3f - loadTime, () =>
                 {
                     SaveAndSetNewContentInfo(titleName);
                     _loadingProgress.Complete();
                     _resultCallback?.Invoke(true);
                     _switching = false;
                 }, true);
                return;
            }
            SaveAndSetNewContentInfo(titleName);
            _loadingProgress.Complete();
            _resultCallback?.Invoke(true);
            _switching = false;
        };
        if(!isCallback)
        {
            // Started before the request so a reply arriving during RequestItemDataArray can
            // already stop it. After 5 seconds it unregisters the callback, reports failure,
            // closes the loading view and shows a timeout toast.
            _overTimeCor = Util.Delay(this, 5, () =>
            {
                ProxyPictureBook.Instance.RemoveItemDataArrayCallback(TitleConvertToId(titleName), _getItemArrayInfoCallback);
                _resultCallback?.Invoke(false);
                _loadingProgress.Complete();
                _switching = false;
                Toast.Show("请求超时");
            }, true);
        }
        ProxyPictureBook.Instance.RequestItemDataArray(TitleConvertToId(titleName), _getItemArrayInfoCallback);
    }

    /// <summary>
    /// Cancels a pending switch: stops the delay and timeout coroutines, unregisters the pending
    /// request callback, closes the loading view and reports failure so ToggleValueChange selects
    /// the previous toggle again.
    /// </summary>
    private void StopSwitch()
    {
        if(_showLoadingCor != null)
        {
            StopCoroutine(_showLoadingCor);
        }
        if(_overTimeCor != null)
        {
            StopCoroutine(_overTimeCor);
        }
        if (_getItemArrayInfoCallback != null)
        {
            ProxyPictureBook.Instance.RemoveItemDataArrayCallback(TitleConvertToId(_switchTitle), _getItemArrayInfoCallback);
        }
        if(_loadingProgress != null)
        {
            _loadingProgress.Complete();
            _loadingProgress = null;
        }
        _resultCallback?.Invoke(false);
        _switching = false;
        _switchTitle = null;
    }

    private void SaveAndSetNewContentInfo(string newTitleName)
    {
        // The scroller state must be saved under the old title before _curThemeTitle is replaced.
        scroller.SaveContentInfo(_curThemeTitle);
        _curThemeItemInfoList = new List<PictureBookItemInfo>(_themeName2PBItemInfoArray[newTitleName]);
        // A scroller content block is created the first time a title is shown and reused
        // afterwards.
        if (!scroller.IsContentInfoExit(newTitleName))
        {
            scroller.AddListContent(_curThemeItemInfoList.Count, newTitleName);
        }
        _curThemeTitle = newTitleName;
        scroller.SetToggleContent(_curThemeTitle, _curThemeItemInfoList.Count);
    }

    /// <summary>
    /// 会员绘本解锁后调用
    /// </summary>
    public void RefreshList()
    {
        // Triggered by the AFTER_SHARE_REFRESH broadcast: the current list is rebuilt from the
        // current tab's cached array before the scroller redraws its items.
        _curThemeItemInfoList = new List<PictureBookItemInfo>(_themeName2PBItemInfoArray[_curToggle.name]);
        if (scroller != null)
        {
            scroller.RefreshData();
        }
    }
    #endregion
    #region H5关闭监听
    /// <summary>
    /// When an H5 game exits, a one-shot GameExit listener is added; OnH5CloseBtnClicked removes
    /// itself before calling PictureTask with the player's PAuth.
    /// </summary>
    private void AddWebCloseListener()
    {
        BroadcastManager.AddListener(BroadcastEvent.GameExit, OnH5CloseBtnClicked);
    }
    private void OnH5CloseBtnClicked()
    {
        BroadcastManager.RemoveListener(BroadcastEvent.GameExit, OnH5CloseBtnClicked);
        ProxyNetData.Instance.PictureTask(ProxyPlayer.Instance.UserAccountInfo.PAuth);
    }
    #endregion
    /// <summary>
    /// Same navigation as the back key, but without cancelling a pending switch.
    /// </summary>
    private void OnBackBtn()
    {
        _handelAble = false;

        UIManager.Instance.OpenUI(EUITYPE.LearningParadise, (UIBase uibase)=> 
        {
            UIManager.Instance.CloseUI(EUITYPE.PictureBookChoose);
        });
    }

    /// <summary>
    /// 全部解锁
    /// </summary>
    /// <param name="isSuccess"></param>
    private void PayResult(bool isSuccess)
    {
        // Only success matters: all books are unlocked and the screen closes.
        if(isSuccess)
        {
            ProxyPictureBook.Instance.UnlockAllPicBooks();
            UIManager.Instance.CloseUI(this);
        }
    }
}

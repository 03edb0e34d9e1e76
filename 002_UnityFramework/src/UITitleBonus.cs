/*
 * The title bonus screen. It builds one TitleItem per level bonus entry from ProxyTask, picks each
 * node's icon by claim status, and feeds every node its progress from the player's star total. It
 * listens for bonus info updates, for login and archive results that request bonus info again, and
 * for a "GetLevelBonusSuccess" event that opens a coin or head-dress reward popup. The help button
 * loads the intro item prefab once and shows the intro view. Closing may switch the UI root back
 * to expand scale mode if the intent asked for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITitleBonus : UIBase
{
    [SerializeField] private TitleIntroView _titleIntroView;
    [SerializeField] private Image _bg;
    [SerializeField] private Button _helpBtn;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private ScrollRect _titleScrollView;
    [SerializeField] private TitleItem ItemDataObj;
    [SerializeField] private List<Sprite> ActivateIcons;
    [SerializeField] private List<Sprite> UnActivatedIcons;

    private List<string> _levelIconList;
    private List<TitleItem> _titleItems;
    private List<TaskLevelBonusItemData> _levelBonusItemDatas;

    private string _curSoundName;

    private List<Sprite> LevelSprites;
    /// <summary>
    /// Set from the intent's "reset" extra. When true, closing switches the UI root to expand scale
    /// mode.
    /// </summary>
    private bool resetRoot;
    
    public override void OnCreate()
    {
        base.OnCreate();
		// In expand scale mode the root scale is reset for this screen. OnCloseBtnClick sets
		// expand mode again only when the "reset" flag was true.
		if (UIRoot.Current.IsScaleModeExpand())
		{
			UIRoot.Current.ResetIScale();
		}
		AddEvents();
        // GetIntentHandle adds nodes to _titleItems, so it relies on this list existing.
        _levelIconList = new List<string>();
        _titleItems = new List<TitleItem>();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnDestroy()
    {
        StopCurSound();
        RemoveEvents();
        
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        
        // Entries, sprites and nodes are all matched by index into this list.
        _levelBonusItemDatas = ProxyTask.Instance.TaskLevelBonusItemDatas;

	    // The "is bool" check skips a missing or non-bool extra, which leaves resetRoot at false.
	    if (intent.GetExtra("reset") is bool)
        {
	        bool f = (bool)intent.GetExtra("reset");
	        resetRoot = f;
        }

        LevelSprites = new List<Sprite>();
        for (int i = 0; i < _levelBonusItemDatas.Count; i++)
        {
            Sprite icon;
            // Not-reached and unreceived entries take the unactivated icon at the same index, and
            // received entries take the activated one. When a sprite list is shorter than the
            // data, later indices reuse its last icon. For example, with 5 icons for 7 levels,
            // indices 5 and 6 both get icon 4.
            switch (_levelBonusItemDatas[i].Status)
            {
                case TaskLevelBonusItemData.RewardStatus.NotReach:
                case TaskLevelBonusItemData.RewardStatus.UnReceived:
                    if (UnActivatedIcons.ElementAtOrDefault(i) != null)
                    {
                        LevelSprites.Add(UnActivatedIcons.ElementAtOrDefault(i));
                    }
                    else
                    {
                        LevelSprites.Add(UnActivatedIcons.Last());
                    }
                    break;
                
                case TaskLevelBonusItemData.RewardStatus.Received:
                    if (ActivateIcons.ElementAtOrDefault(i) != null)
                    {
                        LevelSprites.Add(ActivateIcons.ElementAtOrDefault(i));
                    }
                    else
                    {
                        LevelSprites.Add(ActivateIcons.Last());
                    }
                    break;
            }
            
            // One node is instantiated per entry here, and UpdateView later reuses these nodes by
            // index.
            TitleItem titleItem = Instantiate(ItemDataObj, _titleScrollView.content).GetComponent<TitleItem>();
            _titleItems.Add(titleItem);
        }
        
        UpdateView();
    }

    private void UpdateView()
    {
	    // Progress for node i is the star total divided by the next level's required stars, capped
	    // at 1. For example, 150 stars with the next level at 200 gives 0.75. The last node has no
	    // next level, so it gets 0 and isLast, which hides its path.
	    float currentScore = ProxyPlayer.Instance.UserAccountInfo.GameInfo.StarTotal;
        int len = _levelBonusItemDatas.Count;
        for (int i = 0; i < len; i++)
        {
            if (i == len - 1)
            {
                _titleItems[i].SetData(i, LevelSprites[i], _levelBonusItemDatas[i], len, PlaySound, 0, true);
            }
            else
            {
                TaskLevelBonusItemData nextBonus = _levelBonusItemDatas[i + 1];
                float progress = Mathf.Min(1f, currentScore / nextBonus.LevelData.Star);
                _titleItems[i].SetData(i,LevelSprites[i], _levelBonusItemDatas[i], len, PlaySound, progress);
            }
        }
    }

    private void AddEvents()
    {
        _helpBtn.onClick.AddListener(OnHelpBtnClick);
        _closeBtn.onClick.AddListener(OnCloseBtnClick);

        // Every listener added here has a matching removal in RemoveEvents, which OnDestroy calls.
        BroadcastManager.AddListener(CustomEvent.TaskLevelInfoUpdate, OnTaskLevelInfoUpdate);
        BroadcastManager.AddListener(CustomEvent.TaskLevelBonusInfoUpdate, OnTaskLevelBonusInfoUpdate);
        BroadcastManager.AddListener<string, object, object>(1308, OnCustomEvent);
        BroadcastManager.AddListener<bool>(CustomEvent.LoginDone, OnLoginDone);
        BroadcastManager.AddListener<bool>(CustomEvent.UpdateArchiveResult, OnUpdateArchiveResult);
    }

    private void RemoveEvents()
    {
        _helpBtn.onClick.RemoveListener(OnHelpBtnClick);
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        
        BroadcastManager.RemoveListener(CustomEvent.TaskLevelInfoUpdate, OnTaskLevelInfoUpdate);
        BroadcastManager.RemoveListener(CustomEvent.TaskLevelBonusInfoUpdate, OnTaskLevelBonusInfoUpdate);
        BroadcastManager.RemoveListener<string, object, object>(1308, OnCustomEvent);
        BroadcastManager.RemoveListener<bool>(CustomEvent.LoginDone, OnLoginDone);
        BroadcastManager.RemoveListener<bool>(CustomEvent.UpdateArchiveResult, OnUpdateArchiveResult);
    }

    private void OnLoginDone(bool result)
    {
        Debug.Log("骑士成长体系:登录回调"+result);

        // Only a successful login fetches the bonus info again; a failed one leaves the screen as
        // it is.
        if (result)
        {
            ProxyTask.Instance.GetLevelBonusInfo(null);
        }
    }

    private void OnUpdateArchiveResult(bool result)
    {
        if (result)
        {
            ProxyTask.Instance.GetLevelBonusInfo(null);
        }
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        // Other event names on this channel are ignored. The casts expect both params to be boxed
        // ints, with param1 used as the level id.
        if (eventName == "GetLevelBonusSuccess")
        {
            int levelId = (int) param1;
            int bonus = (int) param2;

            LevelData levelData = ConfigurationManager.Instance.levelDatas[levelId];
            if (levelData != null)
            {
                OpenBonus(levelData);
            }
        }
    }

    private GameObject _rankGameObj;
    /// <summary>
    /// The intro prefab is loaded once and cached in _rankGameObj, so later clicks complete the
    /// promise immediately. On a first click, the load callback completes the promise and releases
    /// the asset, and the await then resumes to show the intro with the current bonus list.
    /// </summary>
    private async void OnHelpBtnClick()
    {
        TaskCompletionSource<GameObject> promise = new TaskCompletionSource<GameObject>();
        if (_rankGameObj != null)
        {
            promise.TrySetResult(_rankGameObj);
        }
        else
        {
            AssetItem assetItem = new AssetItem("ui/titlebonus", "TitleIntroItem").SetHotUpdate().SetFinishCallBack((asset) =>
            {
                _rankGameObj = asset.AssetObjectDic["TitleIntroItem"] as GameObject;
                promise.TrySetResult(_rankGameObj);
                ResourcesManager.Instance.UnLoad(asset);
            });
            ResourcesManager.Instance.Load(assetItem);
        }
        
        await promise.Task;
        _titleIntroView.Show(ProxyTask.Instance.TaskLevelBonusItemDatas.ToArray(), _rankGameObj);
    }
    
    private void OnCloseBtnClick()
    {
	    if (resetRoot)
	    {
		    UIRoot.Current.SetScaleModeExpand();
	    }
        UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed()
    {
        OnCloseBtnClick();
    }

    private void OnTaskLevelInfoUpdate()
    {
        
    }

    private void OnTaskLevelBonusInfoUpdate()
    {
        _levelBonusItemDatas = ProxyTask.Instance.TaskLevelBonusItemDatas;
        UpdateView();
    }

    private void OpenBonus(LevelData levelData)
    {
        // A level yields at most one popup. A coin reward wins when both rewards are set, and the
        // head-dress popup opens only when there is no coin reward.
        if (levelData.CoinReward > 0)
        {
            OpenCoinGetUI(levelData.CoinReward);
        }
        else if (levelData.HeadWearRewardId > 0)
        {
            OpenHeadDressGetUI(levelData.HeadWearRewardId,"qishi");
        }
    }

    private void OpenHeadDressGetUI(int dressId,string source)
    {
        UIIntent intent = new UIIntent(EUITYPE.StoreAlert);
        intent.LoadDoneCallback = (uibase) =>
        {
        };
        intent.PutExtra("type", "getSuccess");
        intent.PutExtra("storeId", dressId);
        intent.PutExtra("source", source);
        intent.PutExtra("successCallback", new Callback<int>(SuccessCallback));
        UIManager.Instance.OpenUI(intent);
    }

    private void SuccessCallback(int dressId)
    {
        // A loading indicator covers the store refresh. Only when the head-dress page, opened on
        // page index 2, has finished loading does the loading complete and this screen close.
        ProgressableCommandBase loadingCommand =LoadingManager.Instance.Show(LoadingType.SIMPLE);
        ProxyStore.Instance.GetStoreInfo(() =>
        {
            UIIntent intent2 = new UIIntent(EUITYPE.MyHeadDress);
            intent2.PutExtra("pageIndex", 2);
            intent2.LoadDoneCallback = (uibase) =>
            {
                loadingCommand.Complete();
                UIManager.Instance.CloseUI(this); 
            };
            UIManager.Instance.OpenUI(intent2);
        });
    }

    private void OpenCoinGetUI(int coin)
    {
        // The coin total already includes the reward, so the popup gets from as the total minus
        // the reward. For example, 500 coins with a 100 reward gives from 400 and to 500.
        int to = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal;
        int from = to - coin;
        
        UIIntent intent = new UIIntent(EUITYPE.CoinGet);
        intent.PutExtra("from", from);
        intent.PutExtra("to", to);
        UIManager.Instance.OpenUI(intent);
    }

    private void PlaySound(string pkgName, string soundName)
    {
        // Only the last played sound name is kept, and OnDestroy stops that one.
        _curSoundName = soundName;
        // The package name becomes an "audio/" path, so "task" gives "audio/task".
        AudioManager.Instance.PlaySound("audio/" + pkgName, soundName);
    }

    private void StopCurSound()
    {
        if (!string.IsNullOrEmpty(_curSoundName))
        {
            AudioManager.Instance.StopSound(_curSoundName);
        }
    }
}

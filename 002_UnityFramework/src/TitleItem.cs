/*
 * One node on the title reward track. SetData stores a bonus entry, the level icon, the progress
 * toward the next node and a sound callback, then UpdateView sets up the reward preview and the
 * claim state. The claim status picks which of the get, not-get or received markers shows, which
 * animation plays, the gray mask, and whether the progress slider keeps its value or is zeroed.
 * Clicking get checks the network and login before asking ProxyTask to claim the level bonus.
 * Clicking not-get shows a hint and plays a sound through the callback passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleItem : MonoBehaviour
{
    [SerializeField] private Image _BG;                          //背景图
    [SerializeField] private GameObject GrayBgMask;
    [SerializeField] private Image _circle;                          //圆环
    [SerializeField] private Image _path;                            //连接路径
    [SerializeField] private Button GetBtn;                          //领取
    [SerializeField] private Button NotGetBtn;                          
    [SerializeField] private Image ReceivedImg;              //已领取状态标识
    [SerializeField] private RewardShowing Showing;
    [SerializeField] private Image _bottom;
    [SerializeField] private Image _titleNameIcon;           //头衔
    [SerializeField] private Slider _progressSlider;         //进度条
    [SerializeField] private AnimClip _animClip;
    
    private TaskLevelBonusItemData _data;
    private int _index;
    private int _len;               //所有领取奖励的长度
    private float _progress;        //获取当前进度
    /// <summary>
    /// Supplied by the owning list through SetData. OnCannotGetBtnClick calls it, so SetData must
    /// have run before the not-get button is clicked.
    /// </summary>
    private Callback<string, string> _playSoundCallback;

    private void Awake()
    {
        // Listeners are attached in Awake and removed in OnDestroy, so each pair is registered
        // once per instance lifetime.
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        
    }

    private void UpdateView()
    {
        // The type is set on Showing before the setters are called, because each RewardShowing
        // setter ignores values that don't match its current ItemType. House gets no setter here,
        // so its image is left as it is.
        Showing.ItemType = _data.RewardType;
        switch (Showing.ItemType)
        {
            case RewardItemType.House:
                break;
                
            case RewardItemType.MoreCoin:
            case RewardItemType.SomeCoin:
                Showing.SetCoinLabelText(_data.CoinNum);
                break;
            
            case RewardItemType.Avatar:
                Showing.SetAvatarDress(_data.RewardId);
                break;
        }
        // Showing.UpdateView then picks the visible child for the new type.
        Showing.UpdateView();
        
        GetBtn.gameObject.SetActive(false);
        NotGetBtn.gameObject.SetActive(false);
        ReceivedImg.gameObject.SetActive(false);
        // The slider takes the passed progress for every status, and NotReach then overrides it to
        // 0. An unreached node therefore shows an empty bar, while reached ones show progress
        // toward the next level.
        _progressSlider.value = _progress;
        
        // A status not listed here leaves all three markers hidden and the mask and bottom as they
        // were.
        switch (_data.Status)
        {
            case TaskLevelBonusItemData.RewardStatus.NotReach:
                _animClip.Play("Idle");
                GrayBgMask.SetActive(true);
                NotGetBtn.gameObject.SetActive(true);
                _bottom.gameObject.SetActive(false);
                _progressSlider.value = 0;
                break;

            case TaskLevelBonusItemData.RewardStatus.UnReceived:
                _animClip.Play("Activate");
                GrayBgMask.SetActive(false);
                GetBtn.gameObject.SetActive(true);
                _bottom.gameObject.SetActive(true);
                break;
            
            case TaskLevelBonusItemData.RewardStatus.Received:
                _animClip.Play("Idle");
                GrayBgMask.SetActive(false);
                ReceivedImg.gameObject.SetActive(true);
                _bottom.gameObject.SetActive(true);
                break;
        }
    }

    private void AddEvents()
    {
        GetBtn.onClick.AddListener(OnCanGetBtnClick);
        NotGetBtn.onClick.AddListener(OnCannotGetBtnClick);
    }
    
    private void RemoveEvents()
    {
        GetBtn.onClick.RemoveListener(OnCanGetBtnClick);
        NotGetBtn.onClick.RemoveListener(OnCannotGetBtnClick);
    }

    private void OnHaveGetBtnClick()
    {
	    
    }
    
    private void OnCanGetBtnClick()
    {
	    // Claiming needs the network; without it a toast is shown and nothing is sent.
	    if (CmdNetStageWarring.CheckNetStage() == false)
	    {
		    CmdNetStageWarring.ShowNoneNetWorkToast();
		    return;
	    }

	    ProxyPlayer.Instance.CheckUserLoginState((code, isInExperienceDate) =>
	    {
		    XMDebug.Log("In TitleItem, code = ", code);
		    
		    // Only NotPayed and AlreadyPayed count as a usable login. Any other code is handed to
		    // LoginManager and the claim is dropped.
		    if (code != GetUserInfoResultCode.NotPayed && code != GetUserInfoResultCode.AlreadyPayed)
		    {
			    LoginManager.Instance.DealLoginException(code);
			    return;
		    }
		    
		    // The claim is keyed by the level number as a string. This method does not redraw the
		    // node; it changes only when SetData is called again.
		    ProxyTask.Instance.GetLevelBonus(_data.Level.ToString());
	    });
    }

    private void OnCannotGetBtnClick()
    {
        Toast.Show("等级达成后才能领取奖励哦");
        _playSoundCallback("task", "Task_ReceiveTip");
    }

    public void SetData(int index, Sprite levelSprite, TaskLevelBonusItemData data, int len, Callback<string, string> playSoundCallback, float currentProgress,bool isLast = false)
    {
        _playSoundCallback = playSoundCallback;
        _index = index;
        _data = data;
        _len = len;
        _progress = currentProgress;
        
        // The last node has no following node, so its connecting path is hidden.
        _path.gameObject.SetActive(!isLast);
        _titleNameIcon.sprite = levelSprite;            //头衔的表面

        UpdateView();
    }

    public void SetLevelIcon(Sprite s)
    {
        _titleNameIcon.sprite = s;
    }

    //设置TV焦点
    public void SetTVFocusScrollRect(ScrollRect rect, bool isFirst = false)
    {
        // Each of the three objects must carry a FocusItemForScroller. All three are bound to the
        // same scroll rect and marked preferred only on the first node, so TV focus can start
        // there.
        FocusItemForScroller getFocus = GetBtn.GetComponent<FocusItemForScroller>();
        FocusItemForScroller notGetFocus = NotGetBtn.GetComponent<FocusItemForScroller>();
        FocusItemForScroller alreadyGetFocus = ReceivedImg.GetComponent<FocusItemForScroller>();

        getFocus.IsPreferent = isFirst;
        notGetFocus.IsPreferent = isFirst;
        alreadyGetFocus.IsPreferent = isFirst;
        
        getFocus.SetBelongScrollRect(rect);
        notGetFocus.SetBelongScrollRect(rect);
        alreadyGetFocus.SetBelongScrollRect(rect);
    }
}

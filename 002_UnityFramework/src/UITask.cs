/*
 * Drives the task board screen: player name, gender avatar, title level and progress slider,
 * reward gift state and a virtualized task list. GetIntentHandle first shows placeholder values
 * and, when logged in, requests the board and shows a loading indicator; the board-updated
 * broadcast then completes the loading and calls UpdateView, which fills everything from ProxyTask
 * and ProxyPlayer. Button and broadcast listeners are added in OnVisible and removed in OnStop and
 * OnDestroy. The store, gift and avatar buttons check the network and login, fetch data behind a
 * loading indicator and open another UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITask : UIBase {
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private Image _boy;
    [SerializeField]
    private Image _girl;
    [SerializeField]
    private Text _nameLabel;
    [SerializeField]
    private Button _editBtn;
    [SerializeField]
    private TitleIcon _titleIcon;
    [SerializeField]
    private Text _titleLabel;
    [SerializeField]
    private Button _giftBtn;
    [SerializeField]
    private Image _giftCanGet;
    [SerializeField]
    private Image _giftCannotGet;
    [SerializeField]
    private UIWarpContent _taskListView;
    [SerializeField]
    private Button _storeBtn;
    [SerializeField]
    private Slider _titleSlider;
    [SerializeField]
    private EditInfoView _editInfoView;
    [SerializeField]
    private Button _userHeadBtn;
    [SerializeField]
    private Button _loginBtn;

    private Controller _isLoginController;
    /// <summary>
    /// Whether the task list was already built; UpdateView calls Init once and RefreshData after
    /// that.
    /// </summary>
    private bool _inited = false;
    private ProgressableCommandBase _taskListLoadingCommand = null; //组件列表加载过程loading
    public override void OnCreate() {
        base.OnCreate();

        _isLoginController = ControllerUtil.GetController(transform,"isLogin");
        _editInfoView.SetCallback(OnEditInfoCallback);
        // TaskListItemRenderer fills each cell as the list view initializes it.
        _taskListView.viewPerLineCount = 10;
        _taskListView.onInitializeItem += TaskListItemRenderer;
    }

    public override void OnStop() {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible() {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy() {
        RemoveEvents();
        AudioManager.Instance.StopSound("Home_TaskTip");
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent) {
        base.GetIntentHandle(intent);
        //初始显示
        _isLoginController.SetSelectedState("false");
        // Placeholders shown until board data arrives; UpdateView overwrites them.
        _giftCanGet.gameObject.SetActive(false);
        _giftCannotGet.gameObject.SetActive(true);
        _nameLabel.text = "小宝贝";
        _titleLabel.text = "见习骑士";
        _titleIcon.SetLevel(1);
        //加载每日任务
        if (ProxyPlayer.Instance.IsLogin) {
            // Null is passed here; the view is filled when OnTaskBoardUpdate runs from its
            // broadcast, which also completes the loading shown below.
            ProxyTask.Instance.GetTaskBoardInfo(null);
            // The null check keeps a second loading indicator from being opened if the intent is
            // handled again before the board update arrives.
            if (_taskListLoadingCommand == null) {
                _taskListLoadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);
            }
        }
    }

    private void UpdateView() {
        if (ProxyPlayer.Instance.IsLogin) {
            _isLoginController.SetSelectedState("true");
        } else {
            _isLoginController.SetSelectedState("false");
        }
        //设置任务版信息
        var taskData = ProxyTask.Instance.TaskData;
        //设置头像
        var playerInfo = ProxyPlayer.Instance.UserAccountInfo;
        _nameLabel.text = playerInfo.UserName;
        // Sex 1 shows the boy image; any other value shows the girl.
        if (playerInfo.UserSex == 1) {
            _boy.gameObject.SetActive(true);
            _girl.gameObject.SetActive(false);
        } else {
            _boy.gameObject.SetActive(false);
            _girl.gameObject.SetActive(true);
        }
        //等级
        LevelData levelData;
        float slider = 0;
        // Keeps the fraction for the last key visited whose Star threshold the player has reached:
        // progress from that level's Star to the next key's Star, or 1 when no key it + 1 exists.
        // With Star 0, 10, 30 for keys 1, 2, 3 and 15 stars, key 2 gives (15 - 10) / (30 - 10) =
        // 0.25. Keys are expected to be consecutive integers.
        foreach (var it in ConfigurationManager.Instance.levelDatas.Keys) {
            levelData = ConfigurationManager.Instance.levelDatas[it];
            if (playerInfo.GameInfo.StarTotal >= levelData.Star) {
                if (ConfigurationManager.Instance.levelDatas.ContainsKey(it + 1)) {
                    // The float cast on the numerator makes this a float division.
                    slider = (float)(playerInfo.GameInfo.StarTotal - levelData.Star) / (ConfigurationManager.Instance.levelDatas[it + 1].Star - levelData.Star);
                } else {
                    slider = 1.0f; //满级了~
                }
            }
        }
        _titleSlider.maxValue = 1.0f;
        _titleSlider.value = slider;
        // Title text and icon come from the board data, not from the star computation above.
        _titleLabel.text = taskData.LevelTitle;
        _titleIcon.SetLevelId(taskData.LevelId);
        //礼盒奖励
        if (taskData.RewardNum > 0) {
            _giftCanGet.gameObject.SetActive(true);
            _giftCannotGet.gameObject.SetActive(false);
        } else {
            _giftCanGet.gameObject.SetActive(false);
            _giftCannotGet.gameObject.SetActive(true);
        }
        //任务列表
        if (!_inited) {
            _taskListView.Init(taskData.TaskItems.Count);
            _inited = true;
        } else {
            _taskListView.RefreshData(taskData.TaskItems.Count);
        }
    }
    
    //增加事件
    private void AddEvents() {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _loginBtn.onClick.AddListener(OnLoginBtnClick);
        _editBtn.onClick.AddListener(OnEditBtnClick);
        _storeBtn.onClick.AddListener(OnStoreBtnClick);
        _giftBtn.onClick.AddListener(OnGiftBtnClick);
        _userHeadBtn.onClick.AddListener(OnUserHeadClick);

        // 3018 goes to the board refresh, 1308 carries named custom events and 3012 delivers login
        // results.
        BroadcastManager.AddListener(3018, (OnTaskBoardUpdate));
        BroadcastManager.AddListener<string, object, object>(1308, OnCustomEvent);

        BroadcastManager.AddListener<bool>(3012, OnLoginDone);
        BroadcastManager.AddListener<bool>(3036, OnUpdateArchiveResult);
    }

    //取消事件
    private void RemoveEvents() {
        // Must mirror AddEvents, since each visible/stop cycle adds the same handlers again.
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _loginBtn.onClick.RemoveListener(OnLoginBtnClick);
        _editBtn.onClick.RemoveListener(OnEditBtnClick);
        _storeBtn.onClick.RemoveListener(OnStoreBtnClick);
        _giftBtn.onClick.RemoveListener(OnGiftBtnClick);
        _userHeadBtn.onClick.RemoveListener(OnUserHeadClick);

        BroadcastManager.RemoveListener(3018, (OnTaskBoardUpdate));
        BroadcastManager.RemoveListener<string, object, object>(1308, OnCustomEvent);

        _taskListView.onInitializeItem -= TaskListItemRenderer;
        BroadcastManager.RemoveListener<bool>(3012, OnLoginDone);
        BroadcastManager.RemoveListener<bool>(3036, OnUpdateArchiveResult);
    }

    private void OnUpdateArchiveResult(bool result) {
        
    }

    private void OnLoginDone(bool isSuccess) {
        // A successful login refetches the board, whose update broadcast then refreshes the view.
        if (isSuccess) {
            ProxyTask.Instance.GetTaskBoardInfo(null);
        }
    }

    #region 监听事件
    private void OnTaskBoardUpdate() {
        // Completes the loading started in GetIntentHandle, if any, and clears it so later
        // broadcasts skip this.
        if (_taskListLoadingCommand != null) {
            _taskListLoadingCommand.Complete();
            _taskListLoadingCommand = null;
        }

        UpdateView();
    }
    
    private void OnCloseBtnClick() {
        // This screen is closed only inside the open callback, after the main menu UI is handed
        // back.
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, delegate (UIBase ui) {
            Close();
        });
    }

    //点击点击登录按钮
    private void OnLoginBtnClick() {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        GotoLogin();
        UmengHandle.Instance.Event(UmengEvent.Login_open, "任务版今日任务空列表");
    }

    //点击编辑按钮
    private void OnEditBtnClick() {
        if (!ProxyPlayer.Instance.IsLogin) {
            AlertLogin();
            return;
        }
        _editInfoView.Show();
        UmengHandle.Instance.Event(UmengEvent.task_edit, null);
    }

    //点击商城按钮
    private void OnStoreBtnClick() {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // The analytics event is recorded before the login check, so it also counts taps from
        // logged-out players.
        UmengHandle.Instance.Event(UmengEvent.task_shop, null);

        if (!ProxyPlayer.Instance.IsLogin) {
            AlertLogin();
            return;
        }

        // The loading is completed on failure or once the Mall UI finishes loading, not when the
        // request returns.
        var loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);
        ProxyStore.Instance.GetStoreInfo(delegate (bool result) {
            if (!result) {
                loadingCommand.Complete();
                Toast.Show("请求超时");
            } else {
                var intent = new UIIntent(EUITYPE.Mall);
                intent.LoadDoneCallback = delegate (UIBase uibase) {
                    loadingCommand.Complete();
                    AudioManager.Instance.PlaySound("audio/task", "Task_Store", false, null);
                }; //加载完成后关闭loading（）
                UIManager.Instance.OpenUI(intent);
            }
        });
    }

    //点击礼物按钮
    private void OnGiftBtnClick() {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.task_rank, null);

        if (!ProxyPlayer.Instance.IsLogin) {
            AlertLogin();
            return;
        }

        var loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);
        ProxyTask.Instance.GetLevelBonusInfo(delegate (bool result) {
            if (!result) {
                loadingCommand.Complete();
                Toast.Show("请求超时");
            } else {
                // Same pattern as the store: TitleBonus opens only after the level bonus info
                // loads.
                var intent = new UIIntent(EUITYPE.TitleBonus);
                intent.LoadDoneCallback = delegate (UIBase uibase) {
                    AudioManager.Instance.PlaySound("audio/task", "Task_Level", false, null);
                    loadingCommand.Complete();
                }; //加载完成后关闭loading（）
                UIManager.Instance.OpenUI(intent);
            }
        });
    }

    //点击我的头像按钮
    private void OnUserHeadClick() {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        UmengHandle.Instance.Event(UmengEvent.task_head, null);

        if (!ProxyPlayer.Instance.IsLogin) {
            AlertLogin();
            return;
        }
        var loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null, null);
        // Unlike the store button, this callback takes no result and has no failure branch; it
        // opens the head-dress UI unconditionally.
        ProxyStore.Instance.GetStoreInfo(delegate () {
            var intent = new UIIntent(EUITYPE.MyHeadDress); //我的头饰界面
            intent.LoadDoneCallback = delegate (UIBase uibase) {
                loadingCommand.Complete();
                AudioManager.Instance.PlaySound("audio/task", "Task_HeadDress", false, null);
            };                     //加载完成后关闭loading（）
            UIManager.Instance.OpenUI(intent);
        });
    }

    /// <summary>
    /// 实现Back键处理
    /// </summary>
    public override void OnBackPressed() {
        OnCloseBtnClick();
    }

    // 处理关闭界面与任务奖励更新通知
    private void OnCustomEvent(string key, object param1, object param2) {
        if (key == "Close_UITask") {
            Close();
            return;
        }

        if (key == "GetTaskRewardUpdate") {
            // param1 must be a boxed int; the cast throws otherwise.
            var reward = (int)param1;
            OpenCoinGetUI(reward);
        }
    }
    #endregion

    /// <summary>
    /// Binds each recycled cell to the task at its index; cells must be TaskItem components.
    /// </summary>
    private void TaskListItemRenderer(UIWarpContentItem cell) {
        (cell as TaskItem).SetTaskItemData(ProxyTask.Instance.TaskData.TaskItems[cell.Index]);
    }

    //编辑信息更新回调
    private void OnEditInfoCallback(string userName, int sex) {
        // Redraws from ProxyPlayer's account info rather than using the passed name and sex.
        UpdateView();
    }

    //打开获得积分界面
    private void OpenCoinGetUI(int coin) {
        // Treats CoinTotal as already including the reward, so the start value is recovered by
        // subtraction: total 120 with reward 20 animates 100 to 120.
        var to = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal;
        var from = to - coin;

        var intent = new UIIntent(EUITYPE.CoinGet);
        intent.PutExtra("from", from);
        intent.PutExtra("to", to);
        UIManager.Instance.OpenUI(intent);
    }
    
    //去往登录界面
    private void GotoLogin() {
        LoginManager.Instance.OpenLoginPage();
    }

    //弹出需要登录窗口
    private void AlertLogin() {
       // The login button checks the network again at tap time before opening the login page.
       var toPlayBtn = new AlertBtnInfo("登录", delegate () {
            if (!CmdNetStageWarring.CheckNetStage()) {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            GotoLogin();
            UmengHandle.Instance.Event(UmengEvent.Login_open, "登录提示弹窗_任务版");
        }, true);
        Alert.Show(
            "登录提示",
            "为了学习进度保存和多设备共享\n请先登录哦",
            new List<AlertBtnInfo>() { Alert.CANCEL, toPlayBtn }, null, TextAnchor.UpperCenter, null, true);
    }

    //关闭
    private void Close() {
        UIManager.Instance.CloseUI(this, null);
    }
}

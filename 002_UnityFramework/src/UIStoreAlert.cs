/*
 * Shows a store dialog for one head-dress item, set up entirely from the UIIntent given to
 * GetIntentHandle. The type extra selects a state of the alertType controller and plays a matching
 * sound, and storeId sets the item and looks up its coin cost. The confirm button checks the
 * network and the login, then either exchanges the item or switches the dialog to the
 * coin-not-enough state. The success and study buttons open follow-up screens and run the stored
 * callbacks once those load. Listeners are attached in OnVisible and detached in OnStop and
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityFramework;

public class UIStoreAlert : UIBase
{
    [SerializeField]
    private Image _bgMask;    
    [SerializeField]
    private Image _frontBg;
    [SerializeField]
    private Text _itemNameLabel;
    [SerializeField]
    private UserHead _itemImg;
    [SerializeField]
    private Button _confirmBtn;

    //成功提示
    [SerializeField]
    private Text _successLabel;
    [SerializeField]
    private Button _successBtn;

    //失败提示
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private Button _studyBtn;


    /// <summary>
    /// Its state names are taken from the type extra, or set to coinNotEnough by OnConfirmBtnClick.
    /// </summary>
    private Controller _typeController;  //提示类型

    private string _type;
    private int _dressId;
    /// <summary>
    /// Stays 0 when there is no storeId extra or no head-wear entry matches, so the coin check in
    /// OnConfirmBtnClick then passes for any non-negative balance.
    /// </summary>
    private int _cost;
    private string _source;
    private Callback<int> _successCallback;
    private Callback _studyCallback;

    /// <summary>
    /// Name of the last sound played, kept so Close can stop it; only one sound is tracked at a
    /// time.
    /// </summary>
    private string _curSoundName;

    #region Inherit
    public override void OnCreate()
    {
        base.OnCreate();
        _typeController = ControllerUtil.GetController(this.transform, "alertType");
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }
    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        _successCallback = null;
        _studyCallback = null;
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        if (intent.ExistExtra("type"))
        {
            _type = intent.GetExtra("type") as string;
            _source = intent.GetExtra("source") as string;
            // The type string itself is used as the controller state, so it must match a state
            // name; only three of the values also play a sound.
            _typeController.SetSelectedState(_type);
            switch (_type)
            {
                case "coinNotEnough":
                    PlaySound("task", "Task_CoinNotEnough");
                    break;
                case "success":
                    PlaySound("task", "Task_ExchangeSuccess");
                    break;
                case "getSuccess":
                    PlaySound("task", "Task_ReceiveSuccess");
                    break;
            }
        }

        if (intent.ExistExtra("storeId"))
        {
            // The extra goes through ToString and int.Parse, so any object whose text is a whole
            // number works; any other text throws FormatException.
            _dressId = int.Parse(intent.GetExtra("storeId").ToString());
            //查找对应的熊装价格
            foreach (KeyValuePair<int, HeadWearData> pair in ConfigurationManager.Instance.headWearDatas)
            {
                // Linear search that stops at the first entry whose Id equals the dress id; for
                // example, storeId 12 takes the Coin of the entry with Id 12.
                if (pair.Value.Id == _dressId)
                {
                    _cost = pair.Value.Coin;
                    break;
                }
            }
        }

        if (intent.ExistExtra("successCallback"))
        {
            _successCallback = intent.GetExtra("successCallback") as Callback<int>;
        }

        if (intent.ExistExtra("studyCallback"))
        {
            _studyCallback = intent.GetExtra("studyCallback") as Callback;
        }

        UpdateView();
    }
    #endregion

    private void UpdateView()
    {
        _itemImg.SetHeadAndDressId(0, _dressId);
        // Replaces the placeholder in the label's current text, so the cost is written only once;
        // later calls find no placeholder to change.
        _successLabel.text = _successLabel.text.Replace("<%cost%>", _cost.ToString());
    }


    #region EventHandle
    private void AddEvents()
    {
        _confirmBtn.onClick.AddListener(OnConfirmBtnClick);
        _successBtn.onClick.AddListener(OnSuccessBtnClick);
        _studyBtn.onClick.AddListener(OnStudyBtnClick);
        _closeBtn.onClick.AddListener(OnCloseClick);
    }

    private void RemoveEvents()
    {
        _confirmBtn.onClick.RemoveListener(OnConfirmBtnClick);
        _successBtn.onClick.RemoveListener(OnSuccessBtnClick);
        _studyBtn.onClick.RemoveListener(OnStudyBtnClick);
        _closeBtn.onClick.RemoveListener(OnCloseClick);
    }

    private void OnConfirmBtnClick()
    {
        if(!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // The login check is asynchronous, so the coin test and the exchange run inside its
        // callback; both AlreadyPayed and NotPayed count as a valid session.
        ProxyPlayer.Instance.CheckUserLoginState((code, isInExperienceDate) => {
            if (code == GetUserInfoResultCode.AlreadyPayed || code == GetUserInfoResultCode.NotPayed) {
                // An equal balance is enough: at a cost of 50, a balance of 50 exchanges the item,
                // while 49 switches the dialog to coinNotEnough instead of closing it.
                if (ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal >= _cost) {
                    XMDebug.Log(_type);

                    if (_source == "head") {
                        UmengHandle.Instance.Event(UmengEvent.task_head_buywindowconfirm, _dressId.ToString());
                    } else if (_source == "shop") {
                        UmengHandle.Instance.Event(UmengEvent.task_shop_buywindowconfirm, _dressId.ToString());
                    }
                    
                    ProxyStore.Instance.ExchangeHeadWear(_dressId);

                    Close();
                } else {
                    _typeController.SetSelectedState("coinNotEnough");
                    PlaySound("task", "Task_CoinNotEnough");
                }
            } else {
                LoginManager.Instance.DealLoginException(code);
                // Closes through UIManager directly instead of Close, so the tracked sound is not
                // stopped on this path.
                UIManager.Instance.CloseUI(this);
            }
        });
    }

    private void OnSuccessBtnClick()
    {   
        // The indicator covers both the store refresh and the MyHeadDress load, and is completed
        // only in the load callback.
        ProgressableCommandBase loadingCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        ProxyStore.Instance.GetStoreInfo(() => {
            UIIntent intent = new UIIntent(EUITYPE.MyHeadDress);
            intent.PutExtra("pageIndex", 2);
            intent.LoadDoneCallback = (UIBase uibase) =>
            {
                loadingCommand.Complete();
                _successCallback?.Invoke(_dressId);
                Close();
            };
            UIManager.Instance.OpenUI(intent);

            if (_source == "shop") {
                UmengHandle.Instance.Event(UmengEvent.task_shop_try);
            }
        });
    }

    private void OnStudyBtnClick()
    {
        UIIntent intent = new UIIntent(EUITYPE.TopicLessonChoose);
        intent.LoadDoneCallback = (UIBase uibase) =>
        {
            _studyCallback?.Invoke();
            Close();
        };
        UIManager.Instance.OpenUI(intent);

        // These analytics events are logged right after OpenUI is called, without waiting for the
        // chooser to load.
        if (_source == "head") {
            UmengHandle.Instance.Event(UmengEvent.task_head_tolearn);
        } else if (_source == "shop") {
            UmengHandle.Instance.Event(UmengEvent.task_shop_tolearn);
        }
    }

    private void OnCloseClick()
    {
        Close();
    }
    #endregion

    public override void OnBackPressed()
    {
        Close();
    }

    private void PlaySound(string pkgName, string soundName)
    {
        _curSoundName = soundName;
        AudioManager.Instance.PlaySound("audio/" + pkgName, soundName, false);
    }

    private void Close()
    {
        if (_curSoundName != null)
        {
            AudioManager.Instance.StopSound(_curSoundName);
        }

        UIManager.Instance.CloseUI(this);
    }
}

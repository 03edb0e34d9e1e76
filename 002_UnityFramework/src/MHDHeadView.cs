/*
 * Lets the user pick a head icon from a list with one row per head sprite, and saves the pick on
 * confirm. UpdateView reads the saved icon id, previews it with the worn dress and builds or
 * refreshes the list. The "SelectMHDHead" broadcast changes the selection and redraws both the
 * highlight and the preview. Confirm checks the network and login state before it writes the new
 * id to the account info and calls UploadUserInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 头像视图
/// </summary>
public class MHDHeadView : MonoBehaviour
{
    [SerializeField]
    private UserHead _userHead;
    [SerializeField]
    private Button _confirmBtn;
    [SerializeField]
    private UIWarpContent _headListScroll;

    /// <summary>
    /// Kept as a string, the same form as UserIconId, so it is compared and stored without
    /// conversion.
    /// </summary>
    private string _selectedHeadId;

    private bool _inited = false;

    void Awake()
    {
        InitView();
        AddEvents();
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        RemoveEvents();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void InitView()
    {
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    public void UpdateView()
    {
        if (_headListScroll == null) {
            return;
        }

        // Every call resets the selection to the saved icon, which drops any pick that was not
        // confirmed.
        _selectedHeadId = ProxyPlayer.Instance.UserAccountInfo.UserIconId;
        UpdateUserHeadView();

        if (!_inited) {
            // One row per head sprite.
            _headListScroll.Init(_userHead._headSprites.Length);
            _inited = true;
        }
        else {
            _headListScroll.RefreshData(_userHead._headSprites.Length);
        }
    }

    #region 私有函数
    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddEvents()
    {
        _confirmBtn.onClick.AddListener(OnConfirmBtnClick);
        _headListScroll.onInitializeItem += HeadItemRenderer;
        BroadcastManager.AddListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    private void RemoveEvents()
    {
        _confirmBtn.onClick.RemoveListener(OnConfirmBtnClick);
        _headListScroll.onInitializeItem -= HeadItemRenderer;
        BroadcastManager.RemoveListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        if (eventName == "SelectMHDHead") {
            // Redraws the current cells so the highlight follows, then updates the preview.
            _selectedHeadId = param1.ToString();
            _headListScroll.RefreshData();
            UpdateUserHeadView();
        }
    }

    private void OnConfirmBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.task_head_confirm, "默认头像");
        // Only the NotPayed and AlreadyPayed codes go on; any other code goes to LoginManager and
        // nothing is saved.
        ProxyPlayer.Instance.CheckUserLoginState(delegate (GetUserInfoResultCode code, bool isInExperienceDate) {
            if (code != GetUserInfoResultCode.NotPayed && code != GetUserInfoResultCode.AlreadyPayed) {
                LoginManager.Instance.DealLoginException(code);
                return;
            }

            UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;

            // An unchanged selection skips the upload but still shows the success toast.
            if (_selectedHeadId != userInfo.UserIconId) {
                userInfo.UserIconId = _selectedHeadId;
                ProxyPlayer.Instance.UploadUserInfo();
                UpdateUserHeadView();
            }

            Toast.Show("更换成功");
        });
    }

    private void UpdateUserHeadView()
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // int.Parse throws if the selected id is not numeric.
        _userHead.SetHeadAndDressId(int.Parse(_selectedHeadId), userInfo.GameInfo.HeadDress);
    }

    private void HeadItemRenderer(UIWarpContentItem cell)
    {
        MHDHeadItem headItem = cell as MHDHeadItem;
        // Head ids are 1-based: the cell at index 0 shows head 1, and index 4 shows head 5. The
        // highlight is a string comparison with the selection.
        int id = cell.Index + 1;
        headItem.SetHeadData(cell.Index, id, id.ToString() == _selectedHeadId);
    }
    #endregion
}

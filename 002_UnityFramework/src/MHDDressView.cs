/*
 * Shows the dresses the user already owns, previews the selected one on the user's head and wears
 * it on confirm. The parent passes owned dress ids as strings through SetMyDressList and then
 * calls UpdateView, which builds the warp list once and refreshes it afterwards. The
 * "SelectMHDDress" broadcast sets _selectedDressId, which the renderer uses for the highlight and
 * which the confirm handler applies after a network and login-state check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 头像装扮
/// </summary>
public class MHDDressView : MonoBehaviour
{
    [SerializeField]
    private Button _confirmBtn;
    [SerializeField]
    private UserHead _userHead;
    [SerializeField]
    private UIWarpContent _dressListScroll;

    /// <summary>
    /// Owned dress ids as strings. Null until SetMyDressList is called, which makes UpdateView
    /// return early.
    /// </summary>
    private List<string> _myDressDatas;
    /// <summary>
    /// 0 until UpdateView copies a positive worn dress or a cell broadcast sets it.
    /// </summary>
    private int _selectedDressId;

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
    public void InitView()
    {
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    public void UpdateView()
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        if (userInfo.GameInfo.HeadDress > 0) {
            _selectedDressId = userInfo.GameInfo.HeadDress;
        }

        if (_dressListScroll == null || _myDressDatas == null) {
            return;
        }

        if (!_inited) {
            // One row per owned id. Unlike the store view, the count is not capped by the sprite
            // count.
            _dressListScroll.Init(_myDressDatas.Count);
            _inited = true;
        }
        else {
            _dressListScroll.RefreshData(_myDressDatas.Count);
        }
        UpdateUserDressView();
    }

    #region 私有函数
    /// <summary>
    /// 添加事件
    /// </summary>
    private void AddEvents()
    {
        _confirmBtn.onClick.AddListener(OnConfirmBtnClick);
        _dressListScroll.onInitializeItem += DressItemRenderer;
        BroadcastManager.AddListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        // Listeners live from Awake to OnDestroy, not only while this tab is shown.
        BroadcastManager.AddListener((ushort)VEventType.EVENT_USER_INFO_UPDATE, OnUserInfoUpdate);
    }

    /// <summary>
    /// 移除事件
    /// </summary>
    private void RemoveEvents()
    {
        _confirmBtn.onClick.RemoveListener(OnConfirmBtnClick);
        _dressListScroll.onInitializeItem -= DressItemRenderer;
        BroadcastManager.RemoveListener<string, object, object>((ushort)VEventType.EVENT_CUSTOM, OnCustomEvent);
        BroadcastManager.RemoveListener((ushort)VEventType.EVENT_USER_INFO_UPDATE, OnUserInfoUpdate);
    }

    private void OnUserInfoUpdate()
    {
        // A user-info update only redraws the head through UserHead and leaves the list and the
        // selection alone.
        _userHead.UpdateWithUserInfo(true);
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        if (eventName == "SelectMHDDress") {
            _selectedDressId = int.Parse(param1.ToString());
            // A count-less refresh redraws the current cells so the highlight moves to the new
            // pick.
            _dressListScroll.RefreshData();
            UpdateUserDressView();
        }
    }

    private void OnConfirmBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.task_head_confirm, "已有装扮");
        // The rest runs in CheckUserLoginState's callback. Only NotPayed and AlreadyPayed let it
        // go on; any other code is handed to LoginManager and nothing is worn.
        ProxyPlayer.Instance.CheckUserLoginState(delegate (GetUserInfoResultCode code, bool isInExperienceDate) {
            if (code != GetUserInfoResultCode.NotPayed && code != GetUserInfoResultCode.AlreadyPayed) {
                LoginManager.Instance.DealLoginException(code);
                return;
            }

            UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
            // The wear request is sent only when the selection differs from the worn dress, but
            // the success toast shows in both cases.
            if (userInfo.GameInfo.HeadDress != _selectedDressId) {
                ProxyStore.Instance.UseHeadWear(_selectedDressId);
                userInfo.GameInfo.HeadDress = _selectedDressId;
                UpdateUserDressView();
            }
            Toast.Show("装扮成功");
        });
    }

    public void SetMyDressList(List<string> haveHeadDressList)
    {
        _myDressDatas = haveHeadDressList;
    }

    /// <summary>
    /// Each stored id is parsed with int.Parse, so a non-numeric entry throws. The highlight
    /// compares the selection's string form with the stored string, so a stored "07" would not
    /// match a selection of 7.
    /// </summary>
    private void DressItemRenderer(UIWarpContentItem cell)
    {
        (cell as MHDDressItem).SetDressData(cell.Index, int.Parse(_myDressDatas[cell.Index]), _selectedDressId.ToString() == _myDressDatas[cell.Index]);
    }

    private void UpdateUserDressView()
    {
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        // The saved head is shown with the selected dress, even one that is not yet confirmed.
        _userHead.SetHeadAndDressId(int.Parse(userInfo.UserIconId), _selectedDressId);
    }
    #endregion
}

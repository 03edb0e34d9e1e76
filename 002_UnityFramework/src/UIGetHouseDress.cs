/*
 * Window for a received house dress: it reads the dressId intent extra, wires the OK button while
 * visible, and closes on back press.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGetHouseDress : UnityFramework.UIBase {
    [SerializeField]
    Image _itemImg;
    [SerializeField]
    Button _okBtn;

    int _dressId;
    #region lifecycle

    public UIGetHouseDress() {
    }

    public override void OnCreate() {
        base.OnCreate();
    }

    public override void OnStop() {
        // Listeners are paired: added on each OnVisible, removed on OnStop and again on OnDestroy,
        // so repeated shows don't stack them.
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible() {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy() {
        RemoveEvents();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UnityFramework.UIIntent intent) {
        base.GetIntentHandle(intent);
        // An intent without dressId leaves the previous id in place.
        if (intent.ExistExtra("dressId")) {
          _dressId = (int)intent.GetExtra("dressId");
        }
        UpdateView();
    }

    #endregion

    void UpdateView() {
    }

    #region events

    void AddEvents() {
        _okBtn.onClick.AddListener(OnOkBtnClick);
    }

    void RemoveEvents() {
        _okBtn.onClick.RemoveListener(OnOkBtnClick);
    }

    void OnOkBtnClick() {
    }

    public override void OnBackPressed() {
        UnityFramework.UIManager.Instance.CloseUI(this);
    }

    #endregion
}

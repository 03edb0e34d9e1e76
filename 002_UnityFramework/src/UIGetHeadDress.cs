/*
 * Shows a received head dress, taken from the dressId intent extra, and closes on the OK button or
 * back press.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGetHeadDress : UnityFramework.UIBase {
    [SerializeField]
    UserHead _headDressIcon;

    [SerializeField]
    Button _okBtn;

    int _dressId;
    #region lifecycle

    public UIGetHeadDress() {
    }

    public override void OnCreate() {
        base.OnCreate();
    }

    public override void OnStop() {
        // The OK listener is added in OnVisible and removed in both OnStop and OnDestroy, so
        // showing the window again does not stack listeners.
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
        // Without dressId the previous id, or 0, is kept and shown again.
        if (intent.ExistExtra("dressId")) {
          _dressId = (int)intent.GetExtra("dressId");
        }
        UpdateView();
    }

    #endregion

    void UpdateView() {
        _headDressIcon.SetDressId(_dressId);
    }

    #region events

    void AddEvents() {
        _okBtn.onClick.AddListener(OnOkBtnClick);
    }

    void RemoveEvents() {
        _okBtn.onClick.RemoveListener(OnOkBtnClick);
    }

    void OnOkBtnClick() {
        UnityFramework.UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed() {
        OnOkBtnClick();
    }

    #endregion
}

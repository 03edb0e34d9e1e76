/*
 * Shows the available activities as a paged grid of TipActivityItem tiles with a page counter. On
 * each OnVisible it scales the view to fit, instantiates one tile per activity from ProxyNetData,
 * and hands the count to ScrollActivityModul so each drag end updates the counter; with no
 * activities it shows a toast and closes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITipActivity : UIBase {

    [SerializeField]
    private Button returnBtn;

    [SerializeField]
    private RectTransform visibleArea;
    [SerializeField]
    private GridLayoutGroup itemParentGroup;
    [SerializeField]
    private TipActivityItem itemPrefab;
    [SerializeField]
    private GameObject pageTextObj;
    [SerializeField]
    private Text currentAgeTxt;
    [SerializeField]
    private ScrollActivityModul scrollModule;

    List<TipActivityItem> activityList = new List<TipActivityItem>(); 

    public override void OnCreate() {
        base.OnCreate();
    }

    public override void OnVisible() {
        base.OnVisible();
        
        ScreeAdaptive();
        if (InitActivityInfo()) {
            scrollModule.SetPageARR(activityList.Count, SetPageTxt);
            SetPageTxt(0);
            AddListener();
        }
        else {
            Toast.Show("当前没有活动哦!");
            UIManager.Instance.CloseUI(this, null);
        }
    }

    public override void OnBackPressed() {
        // _handelAble is cleared before closing so the return button's guard won't close the
        // screen a second time.
        _handelAble = false;
        UIManager.Instance.CloseUI(this, null);
    }

    private void AddListener() {
        returnBtn.onClick.AddListener(OnReturnClick);
    }

    private void OnReturnClick() {
        if (_handelAble) {
            _handelAble = false;
            UIManager.Instance.CloseUI(this, null);
        }
    }
    
    private void ScreeAdaptive() {
        // Ratio of visible width to one cell; a value below 1 shrinks the area, e.g. width 900
        // over cell 1000 scales by 0.9, while wider areas keep their scale.
        float deltaHei = visibleArea.rect.width / itemParentGroup.cellSize.x;
        if (deltaHei < 1) {
            visibleArea.transform.localScale *= deltaHei;
        }
    }

    bool InitActivityInfo() {
        PopAdInfo popAdInfo = ProxyNetData.Instance.PopAdInfo;
        if(popAdInfo == null || popAdInfo.activity == null || popAdInfo.activity.Count == 0) {
            return false;
        }
        // This local list shadows the field; tiles go into this.activityList.
        List<RecommendInfo> activityList = popAdInfo.activity;
        for(int i = 0; i < activityList.Count; i++) {
            var item = UnityEngine.Object.Instantiate(itemPrefab.gameObject, itemParentGroup.transform).GetComponent<TipActivityItem>();
            item.gameObject.SetActive(true);
            item.SetActivityInfo(activityList[i]);
            this.activityList.Add(item);
        }
        return true;
    }

    void SetPageTxt(int i) {
        // Index 0 of 3 activities reads 1/3.
        currentAgeTxt.text = (i + 1) + "/" + activityList.Count;
    }
}

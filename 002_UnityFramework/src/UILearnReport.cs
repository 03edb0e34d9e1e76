/*
 * Shows the saved learning report for one topic. GetIntentHandle takes the TopicData from the
 * intent, and InitReportData asks it for its report data; if there is none, it logs an error and
 * closes the screen, otherwise it calls UpdateReportView. That method picks a head/step prefab
 * pair and a background colour from the step type and the presence of review steps. It then fills
 * the head cell, clones one step cell per report entry, appends the share panel and scales the
 * content for narrow screens. Music is muted on creation and set back to full volume on destroy
 * only when the player's music switch is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;
using System.Linq;

public class UILearnReport: UIBase
{
    [SerializeField]
    private GameObject _comReportHead;
    [SerializeField]
    private GameObject _comReportCell;

    [SerializeField]
    private GameObject _reViewReportHead;
    [SerializeField]
    private GameObject _reViewReportCell;

    [SerializeField] private GameObject _shareReport;
    [SerializeField]
    private ScrollRect _reportScrollRect;
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Button _backBtn;

    /// <summary>
    /// Fetched from the topic in InitReportData and read by the head, step-cell and share setup;
    /// cleared in OnDestroy.
    /// </summary>
    private LearnReportTopicData _topicReportData;
    /// <summary>
    /// Once set, later intents return early, so the report content is only built on the first
    /// intent.
    /// </summary>
    private string _topicId;
    private TopicData _topicData;
    public override void OnBackPressed() {
        OnClickBackBtn();
    }

    public override void OnCreate()
    {
        base.OnCreate();
        _backBtn.onClick.AddListener(OnClickBackBtn);
        AudioManager.Instance.SetMusicVolume(0);
        UIExtensionScript.HideScrollBar(_reportScrollRect);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
        _backBtn.onClick.RemoveListener(OnClickBackBtn);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _topicReportData = null;
        if (ProxyPlayer.Instance.MusicSwitch) {
            AudioManager.Instance.SetMusicVolume(1.0f);
        }
    }
    protected override void GetIntentHandle(UnityFramework.UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (!string.IsNullOrEmpty(_topicId))
        {
            return;
        }
        // Without a "topicData" extra, _topicData and _topicId stay null, so InitReportData logs
        // the error and closes the screen.
        if (intent.ExistExtra("topicData"))
        {
            _topicData = intent.GetExtra<TopicData>("topicData");
            _topicId = _topicData.Id;
        }

        InitReportData(_topicId);
    }

    /// <summary>
    /// topicId only feeds the error log; the report itself comes from _topicData.
    /// </summary>
    private void InitReportData(string topicId) {
        TopicData curTopicData = _topicData;
        if (curTopicData != null) {
            _topicReportData = curTopicData.GetReportData();
        }
        if (_topicReportData != null) {
            UpdateReportView(curTopicData);
        } else {
            Debug.LogError("TopicId:" + topicId + "无存档");
            OnClickBackBtn();
        }
    }

    /// <summary>
    /// Common and Experience behave alike: they use the review prefabs and colour only when some
    /// StepDatas entry is a ReviewStep. Review always uses them, and every other type uses the
    /// common ones. includeReview stays false for Review and default, so in those cases the head
    /// and step cells receive isNew = false.
    /// </summary>
    private void UpdateReportView(TopicData topicData) {
        GameObject headCell = _comReportHead;
        GameObject stepCell = _comReportCell;
        string bgColor;
        bool includeReview = false;
        switch (topicData.StepType)
        {
            case STEP_TYPE.Common:
                includeReview = topicData.StepDatas.Any(x => x.Type == ETOPICSTEP_TYPE.ReviewStep);
                if (includeReview) {
                    bgColor = "#FFF0BB";
                    headCell = _reViewReportHead;
                    stepCell = _reViewReportCell;
                } else {
                    bgColor = "#F5FEDE";
                    headCell = _comReportHead;
                    stepCell = _comReportCell;
                }
                break;
            case STEP_TYPE.Review:
                bgColor = "#FFF0BB";
                headCell = _reViewReportHead;
                stepCell = _reViewReportCell;
                break;
            case STEP_TYPE.Experience:
                includeReview = topicData.StepDatas.Any(x => x.Type == ETOPICSTEP_TYPE.ReviewStep);
                if (includeReview) {
                    bgColor = "#FFF0BB";
                    headCell = _reViewReportHead;
                    stepCell = _reViewReportCell;
                } else {
                    bgColor = "#F5FEDE";
                    headCell = _comReportHead;
                    stepCell = _comReportCell;
                }
                break;
            default:
                bgColor = "#F5FEDE";
                headCell = _comReportHead;
                stepCell = _comReportCell;
                break;
        }

        // The hex strings are parsed as HTML colours; the bool result of TryParseHtmlString is not
        // checked.
        ColorUtility.TryParseHtmlString(bgColor, out Color color);
        _bg.color = color;

        // The head is added before the step cells and the share panel, which sets the order of
        // children in the scroll content.
        UpdateReportHead(topicData, headCell, includeReview);
        LoadReportStepCell(topicData, stepCell, includeReview);
    }

    /// <summary>
    /// Copies each knowledge type's StarCount into a new dictionary in ReportStepDataDic's
    /// enumeration order. The head is the serialized instance itself, reparented into the content
    /// rather than cloned.
    /// </summary>
    private void UpdateReportHead(TopicData topicData, GameObject headCell, bool isNew) {
        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, float> allStarCount = new Dictionary<EARCHIVE_KNOWLEDGE_TYPE, float>();
        foreach (EARCHIVE_KNOWLEDGE_TYPE type in _topicReportData.ReportStepDataDic.Keys)
        {
            LearnReportStepData stepData = _topicReportData.ReportStepDataDic[type];
            allStarCount.Add(type, stepData.StarCount);
        }
        headCell.transform.SetParent(_reportScrollRect.content.transform);
        headCell.SetActive(true);
        headCell.GetComponent<UILearnReportHeadCell>().InitData(allStarCount, _topicReportData.AllTypeAverage, _topicReportData.Rate, topicData.MainTitle + topicData.SubTitle, topicData.StepType, isNew);
    }

    /// <summary>
    /// One clone of the chosen prefab is made per report entry. The share panel is reparented
    /// afterwards, so it becomes the last child of the content.
    /// </summary>
    private void LoadReportStepCell(TopicData topicData, GameObject stepCell, bool isNew) {
        foreach (LearnReportStepData stepData in _topicReportData.ReportStepDataDic.Values)
        {
            GameObject cell = Instantiate(stepCell, _reportScrollRect.content.transform);
            cell.GetComponent<UILearnReportStepCell>().InitData(stepData, topicData.StepType, isNew);
        }

        _shareReport.transform.SetParent(_reportScrollRect.content.transform);
        _shareReport.SetActive(true);
        _shareReport.GetComponent<UILearnReportShare>().InitData(topicData.StepType, _topicId, topicData.MainTitle + topicData.SubTitle, _topicReportData.SaveTime);
        
        // Runs after all cells exist, since it scales the whole content transform.
        InitUIScale();
    }
    
    void OnClickBackBtn()
    {
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// Reference aspect is 1280/720 ≈ 1.778. A 1024×768 root (ratio 1.333) is narrower, so x =
    /// 1024/1280 = 0.8 and the content is scaled to 0.8. Wider roots, or narrower ones at least
    /// 1280 wide, keep scale 1.
    /// </summary>
    private void InitUIScale()
    {
        var aspect_ratio = 1280f / 720;
        //此时匹配width
        if (UIRoot.UIRootSize.x / UIRoot.UIRootSize.y < aspect_ratio)
        {
            var x = UIRoot.UIRootSize.x / 1280f;
            if (x < 1)
            {
                _reportScrollRect.content.transform.localScale = Vector3.one * x;
            }
        }
    }
}

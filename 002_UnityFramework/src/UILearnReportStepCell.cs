/*
 * Builds one skill section of a learning report. InitData stores the knowledge and step types and
 * then builds the whole view in one pass. Answers are deduplicated by knowledge, and the knowledge
 * box is filled with either a list layout or a grid layout. The header image and title come from
 * the knowledge type. Remark and score-rule children are created and the star level is set.
 * Finally the cell grows its own height to fit the content. The score-rule popup opens from a
 * button and closes on any left click elsewhere, polled every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILearnReportStepCell : MonoBehaviour
{
    [SerializeField]
    private Image _headImg;

    [SerializeField]
    private Sprite[] _headImgs;

    [SerializeField]
    private Text _headTitle;

    [SerializeField]
    private GameObject _starLevel;

    [SerializeField]
    private Button _scoreRuleBtn;

    [SerializeField]
    private GameObject _knowledgeBox;

    [SerializeField]
    private GameObject _remarkBox;

    [SerializeField]
    private GameObject _scoreRuleBox;

    [SerializeField]
    private GameObject _middleView;

    [SerializeField]
    private GameObject _knowledgeItem;

    [SerializeField]
    private GameObject _knowledgeAudio;

    [SerializeField]
    private GameObject _remarkObj;

    [SerializeField]
    private GameObject _scoreRuleObj;

    private string[] _titleList;

    private EARCHIVE_KNOWLEDGE_TYPE _knowledgeType;

    private STEP_TYPE _stepType;

    private void Start()
    {
        _scoreRuleBtn.onClick.AddListener(OnClickSorceRuleBtn);
    }

    private void Update()
    {
        GetUserOnClick();
    }

    private void OnDestroy()
    {
        _titleList = null;
        _scoreRuleBtn.onClick.RemoveListener(OnClickSorceRuleBtn);
    }

    public void InitData(LearnReportStepData stepReportData, STEP_TYPE stepType, bool isNew = false)
    {
        // Four titles, indexed the same way as _headImgs by the index computed in UpdateCellView.
        _titleList = new string[4] { "听（Listening）", "说（Speaking）", "读（Reading）", "写（Writing）" };
        _knowledgeType = stepReportData.Type;
        _stepType = stepType;
        UpdateCellView(stepReportData, isNew);
    }

    private void UpdateCellView(LearnReportStepData stepReportData, bool isNew = false)
    {
        List<LearnReportAnswerData> unDuplicateAnswerDatas = GetUnDuplicateAnswerDatas(stepReportData.AnswerDataList);
        // Step value 0 and Experience behave alike: the grid layout when isNew, else the list
        // layout. Review always uses the grid layout. Any other step type builds no knowledge
        // items.
        if ((int)_stepType == 0)
        {
            if (isNew)
            {
                UpdateReviewKnowledageView(unDuplicateAnswerDatas);
            }
            else
            {
                UpdateComKnowledageView(unDuplicateAnswerDatas);
            }
        }
        else if (_stepType == STEP_TYPE.Review)
        {
            UpdateReviewKnowledageView(unDuplicateAnswerDatas);
        }
        else if (_stepType == STEP_TYPE.Experience)
        {
            if (isNew)
            {
                UpdateReviewKnowledageView(unDuplicateAnswerDatas);
            }
            else
            {
                UpdateComKnowledageView(unDuplicateAnswerDatas);
            }
        }
        int num = 0;
        // Type 0 and type 1 both map to index 0; otherwise the index is type minus 1, so type 3
        // gives 2. Only type values up to 4 fit the four titles.
        if ((int)stepReportData.Type != 0)
        {
            num = (int)(_knowledgeType - 1);
        }
        _headImg.sprite = _headImgs[num];
        _headImg.SetNativeSize();
        _headTitle.text = _titleList[num];
        // A new remark and score-rule child is added on every call, so calling InitData again
        // stacks duplicates.
        GameObject gameObj = UnityEngine.Object.Instantiate(_remarkObj, _remarkBox.transform, false);
        UILearnReportRemark component = gameObj.GetComponent<UILearnReportRemark>();
        component.InitData(_stepType, num, stepReportData.Scroe, stepReportData.NeedStrengthList);
        // Measured after the remark's InitData so its text is already filled.
        float remarkPreferredHeight = component.GetRemarkPreferredHeight();
        _starLevel.GetComponent<UILearnReportStarLevel>().InitData(stepReportData.StarCount);
        UnityEngine.Object.Instantiate(_scoreRuleObj, _scoreRuleBox.transform, false).GetComponent<UILearnScoreRule>().InitData(_stepType, _knowledgeType);
        // Heights are adjusted last, once all children exist.
        ResetSelfHeight(unDuplicateAnswerDatas.Count, remarkPreferredHeight, isNew);
    }

    private void UpdateComKnowledageView(List<LearnReportAnswerData> learnReportAnswerDatas)
    {
        for (int i = 0; i < learnReportAnswerDatas.Count; i++)
        {
            LearnReportAnswerData result = learnReportAnswerDatas[i];
            // List layout: one item per answer, and for Speak an extra voice item follows each
            // one, giving two children per answer.
            UnityEngine.Object.Instantiate(_knowledgeItem, _knowledgeBox.transform).GetComponent<UILearnComKnowledageItem>().InitKnowledageItemData(result.knowledge, i);
            if (_knowledgeType== EARCHIVE_KNOWLEDGE_TYPE.Speak)
            {
                UnityEngine.Object.Instantiate(_knowledgeAudio, _knowledgeBox.transform).GetComponent<UILearnReportVoice>().InitKnowledageAudioItemData(result.GetAudio, result.knowledge);
            }
        }
    }

    private void UpdateReviewKnowledageView(List<LearnReportAnswerData> learnReportAnswerDatas)
    {
        GameObject item = _knowledgeItem;
        // For Speak, the grid cell height becomes 160 and the audio prefab replaces the item
        // prefab. The audio prefab must therefore also carry UILearnReviewKnowledageItem.
        if (_knowledgeType == EARCHIVE_KNOWLEDGE_TYPE.Speak)
        {
            GridLayoutGroup component = _knowledgeBox.GetComponent<GridLayoutGroup>();
            component.cellSize = new Vector2(component.cellSize.x, 160f);
            item = _knowledgeAudio;
        }
        for (int i = 0; i < learnReportAnswerDatas.Count; i++)
        {
            LearnReportAnswerData result = learnReportAnswerDatas[i];
            UnityEngine.Object.Instantiate(item, _knowledgeBox.transform).GetComponent<UILearnReviewKnowledageItem>().InitData(result, _knowledgeType, GetReviewItemEndLine(learnReportAnswerDatas.Count, i));
        }
    }

    /// <summary>
    /// Returns true for the last index and, when there is more than one item, also for the
    /// second-to-last. For num=5, indexes 3 and 4 give true; for num=1, only index 0 does.
    /// </summary>
    private bool GetReviewItemEndLine(int num, int index)
    {
        bool flag = false;
        if (num == 1)
        {
            flag = true;
        }
        bool result = false;
        if (index == num - 1)
        {
            result = true;
        }
        if (!flag && index == num - 2)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Keeps the first answer for each knowledge string and preserves input order. For A, B, A, C
    /// it returns A, B, C.
    /// </summary>
    private List<LearnReportAnswerData> GetUnDuplicateAnswerDatas(List<LearnReportAnswerData> datas)
    {
        List<string> list = new List<string>();
        List<LearnReportAnswerData> list2 = new List<LearnReportAnswerData>();
        foreach (LearnReportAnswerData data in datas)
        {
            if (!list.Contains(data.knowledge))
            {
                list.Add(data.knowledge);
                list2.Add(data);
            }
        }
        return list2;
    }

    private void GetUserOnClick()
    {
        // Checked only while the popup is open.
        if (_scoreRuleBox.activeSelf && Input.GetMouseButtonDown(0))
        {
            GameObject gameObject = EventSystem.current.currentSelectedGameObject;
            // A placeholder name is used when nothing is selected, so the click still closes the
            // popup.
            string text = "emty";
            if (gameObject != null)
            {
                text = gameObject.name;
            }
            // Instantiated copies are named after the prefab plus "(Clone)". Clicks whose selected
            // object is the score-rule instance therefore keep the popup open.
            if (!text.Contains(_scoreRuleObj.name))
            {
                CloseScoleRuleDone();
            }
        }
    }

    private void CloseScoleRuleDone()
    {
        _scoreRuleBox.gameObject.SetActive(false);
        // The button stays disabled while the popup is open, so repeated clicks do nothing until
        // it closes.
        _scoreRuleBtn.enabled = true;
    }

    private void OnClickSorceRuleBtn()
    {
        _scoreRuleBox.gameObject.SetActive(true);
        _scoreRuleBtn.enabled = false;
    }

    private void ResetSelfHeight(int answerNum, float preferredHeight, bool isNew)
    {
        // The cell grows by the middle overflow plus the remark overflow.
        float num = ReSetMiddleViewHeight(answerNum, isNew);
        float num2 = ReSetMXSRemarkHeight(preferredHeight);
        SetGameObjHeight(base.gameObject, num + num2);
    }

    /// <summary>
    /// The middle view fits 160 units by default. Grid layouts use ceil(answerNum/2) rows of 80, or
    /// 160 for Speak. List layouts use 80 per answer plus 70 more per answer for Speak. Only the
    /// excess over 160 is added and returned. For example, Review with Speak and 3 answers gives 2
    /// rows × 160 = 320, which adds 160. A list with Speak and 3 answers gives 240 + 210 = 450,
    /// which adds 290.
    /// </summary>
    private float ReSetMiddleViewHeight(int answerNum, bool isNew)
    {
        int num = 160;
        int num2 = 80;
        float result = 0f;
        float num3 = 0f;
        if ((int)_stepType == 0)
        {
            if (isNew)
            {
                int num4 = answerNum % 2;
                int num5 = answerNum / 2;
                if (num4 > 0)
                {
                    num5++;
                }
                num3 = (float)(((_knowledgeType != EARCHIVE_KNOWLEDGE_TYPE.Speak) ? num2 : (num2 * 2)) * num5);
            }
            else
            {
                num3 = num2 * answerNum;
                if (_knowledgeType == EARCHIVE_KNOWLEDGE_TYPE.Speak)
                {
                    num3 += (num2 - 10) * answerNum;
                }
            }
        }
        else if (_stepType == STEP_TYPE.Review)
        {
            int num6 = answerNum % 2;
            int num7 = answerNum / 2;
            if (num6 > 0)
            {
                num7++;
            }
            num3 = (float)(((_knowledgeType != EARCHIVE_KNOWLEDGE_TYPE.Speak) ? num2 : (num2 * 2)) * num7);
        }
        else if (isNew)
        {
            int num8 = answerNum % 2;
            int num9 = answerNum / 2;
            if (num8 > 0)
            {
                num9++;
            }
            num3 = (float)(((_knowledgeType != EARCHIVE_KNOWLEDGE_TYPE.Speak) ? num2 : (num2 * 2)) * num9);
        }
        else
        {
            num3 = num2 * answerNum;
            if (_knowledgeType == EARCHIVE_KNOWLEDGE_TYPE.Speak)
            {
                num3 += (num2 - 10) * answerNum;
            }
        }
        if (num3 > (float)num)
        {
            result = num3 - (float)num;
            SetGameObjHeight(_middleView, result);
        }
        return result;
    }

    private float ReSetMXSRemarkHeight(float preferredHeight)
    {
        // The remark box fits 110 by default; a preferred height of 150 adds 40.
        int num = 110;
        float result = 0f;
        if (preferredHeight > (float)num)
        {
            result = preferredHeight - (float)num;
            SetGameObjHeight(_remarkBox, result);
        }
        return result;
    }

    /// <summary>
    /// Adds to the current height rather than setting it, so repeated calls accumulate.
    /// </summary>
    private void SetGameObjHeight(GameObject obj, float height)
    {
        Vector2 sizeDelta = obj.GetComponent<RectTransform>().sizeDelta;
        Vector2 sizeDelta2 = new Vector2(sizeDelta.x, sizeDelta.y + height);
        obj.GetComponent<RectTransform>().sizeDelta = sizeDelta2;
    }
}

/*
 * Sets up a score-rule panel for one skill type. The type picks one index used for the step
 * sprites, the form sprites and the English title list. Review steps switch the head background,
 * and a fixed explanation text is chosen for each type. InitData is the only place the title list
 * is built, so it must run before the panel is read.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILearnScoreRule : MonoBehaviour
{
    [SerializeField] private Image _headImg;
    [SerializeField] private Text _headTitle;
    [SerializeField] private Sprite _reviewHeadBg;
    [SerializeField] private Image _stepImg;
    [SerializeField] private Sprite[] _stepImgs; //4个类型的图片顺序(Listen,Speak,Read,Write)
    [SerializeField] private Text _content;
    [SerializeField] private Image _mxsForm;
    [SerializeField] private Sprite[] _mxsForms; //4个类型的图片顺序(Listen,Speak,Read,Write)

    private string[] _titleList;
    
    private void OnDestroy()
    {
        _titleList = null;
    }
    
    public void InitData(STEP_TYPE stepType, EARCHIVE_KNOWLEDGE_TYPE knowledageType)
    {
        _titleList = new string[] {"Listening", "Speaking", "Reading", "Writing"};
        int index = 0;
        // None falls back to index 0 (Listening), and every other type uses its enum value minus
        // one. Both sprite arrays and the title list must therefore follow that order.
        if (knowledageType != EARCHIVE_KNOWLEDGE_TYPE.None) index = (int) knowledageType - 1;
        _stepImg.sprite = _stepImgs[index];
        _headTitle.text = _titleList[index];
        _stepImg.SetNativeSize();
        _mxsForm.sprite = _mxsForms[index];
        // Only review steps change the head sprite; other steps keep the sprite already set on the
        // image.
        if (stepType == STEP_TYPE.Review)
        {
            _headImg.sprite = _reviewHeadBg;
        }

        _content.text = GetScoreRuleStr(knowledageType);
    }

    private string GetScoreRuleStr(EARCHIVE_KNOWLEDGE_TYPE knowledageType)
    {
        // Types that match no case below, such as None, leave the content empty.
        string content = "";
        switch (knowledageType)
        {
            case EARCHIVE_KNOWLEDGE_TYPE.Listen:
                content = "通过课程中的【Practice】环节，训练和考评小朋友对本节课知识点的听音辩词能力，根据每道题的准确率综合评估。" +
                          " （注：仅显示最近一次答题结果）";
                break;
            case EARCHIVE_KNOWLEDGE_TYPE.Speak:
                content = "通过课程中的【Speaking】环节，训练和考评小朋友对本节课知识点的口语能力，根据音素准确度、句子完整度、流利度等综合评估。" +
                          " （注：仅显示最近一次答题结果）";
                break;
            case EARCHIVE_KNOWLEDGE_TYPE.Read:
                content = "通过课程中的【Practice】环节，训练和考评小朋友对本节课知识点的字母辨别以及拼读能力等，根据每道题的准确率综合评估。" +
                          " （注：仅显示最近一次答题结果）";
                break;
            case EARCHIVE_KNOWLEDGE_TYPE.Write:
                content = "通过课程中的【Writing】环节，训练和考评小朋友对本节课知识点字母形的掌握程度，根据书写过程中的流畅度、完整度等综合评估。" +
                          " （注：仅显示最近一次答题结果）";
                break;
        }

        return content;
    }
}

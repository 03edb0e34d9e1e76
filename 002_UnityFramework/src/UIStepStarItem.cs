/*
 * Shows a skill header whose title and icon are chosen by knowledge type, with None falling back
 * to the first entry. It then passes the star count to the UILearnReportStarLevel component on the
 * same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStepStarItem : MonoBehaviour
{
    [SerializeField] private Image _headImg;
    [SerializeField] private Sprite[] _headImgs;
    [SerializeField] private Text _title;
    private string[] _titleList;

    public void initData(EARCHIVE_KNOWLEDGE_TYPE knowledgeType, float starCount)
    {
        int index = 0;
        if (knowledgeType != EARCHIVE_KNOWLEDGE_TYPE.None)
            index = (int) knowledgeType - 1;
        _titleList = new string[] {"Listening", "Speaking", "Reading", "Writing"};
        _title.text = _titleList[index];
        _headImg.sprite = _headImgs[index];
        _headImg.SetNativeSize();
        gameObject.GetComponent<UILearnReportStarLevel>().InitData(starCount);
    }

    private void OnDestroy()
    {
        _titleList = null;
    }
}

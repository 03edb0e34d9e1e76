using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Remark under one skill of the learning report: praise when nothing needs work, otherwise the
/// knowledge points to practise. Its text height decides how far the report card grows.
/// </summary>
public class UILearnReportRemark : MonoBehaviour
{
    [SerializeField]
    private Text _remark;

    /// <summary>
    /// 听、说、读、写，与学习报告卡片的标题顺序一致
    /// </summary>
    private static readonly string[] _skillNames = { "听力", "口语", "阅读", "书写" };

    public void InitData(STEP_TYPE stepType, int skillIndex, int score, List<string> needStrengthList)
    {
        if (needStrengthList.Count == 0)
        {
            _remark.text = _skillNames[skillIndex] + "方面表现很棒，继续保持哦！";
        }
        else
        {
            _remark.text = _skillNames[skillIndex] + "方面还需要多练习：" + string.Join("、", needStrengthList).Replace("_", " ");
        }
    }

    public float GetRemarkPreferredHeight()
    {
        return _remark.preferredHeight;
    }
}

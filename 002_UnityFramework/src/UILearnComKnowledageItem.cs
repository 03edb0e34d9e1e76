using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One knowledge row of the learning report's one-per-row layout, numbered from 1.
/// </summary>
public class UILearnComKnowledageItem : MonoBehaviour
{
    [SerializeField]
    private Text _knowledage;

    /// <summary>
    /// Underscores become spaces, as in the paired layout's rows.
    /// </summary>
    public void InitKnowledageItemData(string knowledge, int index)
    {
        _knowledage.text = (index + 1) + ". " + knowledge.Replace("_", " ");
    }
}

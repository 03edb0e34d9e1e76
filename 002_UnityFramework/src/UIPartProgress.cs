using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 部分进度条：一个节点对应关卡的一个知识点
/// </summary>
public class UIPartProgress : MonoBehaviour
{
    [SerializeField]
    private Transform _nodeBox;

    [SerializeField]
    private Text _nodeTemplate;

    /// <summary>
    /// Builds one node per knowledge point, with underscores shown as spaces; the template itself
    /// stays hidden.
    /// </summary>
    public void Init(ETOPICSTEP_TYPE stepType, string[] stepGroup)
    {
        _nodeTemplate.gameObject.SetActive(false);
        for (int i = 0; i < stepGroup.Length; i++)
        {
            Text node = Instantiate(_nodeTemplate, _nodeBox, false);
            node.text = stepGroup[i].Replace("_", " ");
            node.gameObject.SetActive(true);
        }
    }
}

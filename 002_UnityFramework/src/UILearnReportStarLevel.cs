using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 星级：每颗星按剩余星数填充，半星填一半
/// </summary>
public class UILearnReportStarLevel : MonoBehaviour
{
    [SerializeField]
    private Image[] _stars;

    /// <summary>
    /// For example 2.5 fills the first two stars, half of the third and none after.
    /// </summary>
    public void InitData(float starCount)
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].fillAmount = Mathf.Clamp01(starCount - i);
        }
    }
}

using UnityEngine;

/// <summary>
/// 皮肤数据资产
/// </summary>
public class WriteSkinAsset : MonoBehaviour
{
    /// <summary>
    /// 背景
    /// </summary>
    public Sprite bGIcon;
    /// <summary>
    /// 填充色
    /// </summary>
    public Color fillColor;
    /// <summary>
    /// 指导语
    /// </summary>
    public AudioClip guideClip;
    /// <summary>
    /// 目标小太阳
    /// </summary>
    public GameObject moveTargetIcon;
    /// <summary>
    /// 笔画路径的移动小图标
    /// </summary>
    public GameObject moveLineIcon;
    /// <summary>
    /// 终点小旗子
    /// </summary>
    public GameObject moveEndIcon;
    /// <summary>
    /// 图标是否跟随当前运动角度
    /// </summary>
    public bool isLineIconFollowAngle;
    //画刷遮罩
    public Material maskAlphaMat;
    //绘图材质
    public Material paintBrushMat;
}

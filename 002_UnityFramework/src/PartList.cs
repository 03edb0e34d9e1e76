using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 题目部分列表
/// </summary>
public class PartList : MonoBehaviour
{
    /// <summary>
    /// 题目部分列表
    /// </summary>
    [SerializeField]
    public List<PartBase> Parts;

    //部分对应subject数目
    public List<int> PartSubjectNums;
}

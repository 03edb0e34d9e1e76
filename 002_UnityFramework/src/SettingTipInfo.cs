/*
 * Data holder that pairs a tip's text with the RectTransform it points to.
 */
using UnityEngine;

public class SettingTipInfo
{
    public string content;
    public RectTransform target;
}

/*
 * Builds an alert request for the UI manager: every Show overload funnels into the version that
 * also takes a tip, which packs title, content, tip, button list, close flag, close handler and
 * content alignment into a UIIntent under string keys and opens EUITYPE.Alert. UIAlert reads the
 * same keys back, so a key renamed on one side silently drops that setting. AlertBtnInfo carries
 * one button's label, click callback and whether clicking closes the alert.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;
using Object = UnityEngine.Object;

/// <summary>
/// 警告弹窗
/// </summary>
public class Alert
{
    /// <summary>
    /// Single button with no callback; since CloseAlert defaults to true, clicking it only closes
    /// the alert. The same list instance is shared by every caller of the short overload.
    /// </summary>
    public static readonly List<AlertBtnInfo> OK_LIST = new AlertBtnInfo[] { new AlertBtnInfo("确定", null) }.ToList();
    public static readonly AlertBtnInfo CANCEL = new AlertBtnInfo("取消", null);

    public static void Show(string title, string content=null, Callback closeHandler=null, TextAnchor contentAlignment = TextAnchor.UpperCenter,Callback LoadDoneCallback=null, bool closeable=true)
    {
        Show(title, content, null, OK_LIST, closeHandler, contentAlignment, LoadDoneCallback, closeable);
    }

    public static void Show(string title, string content, List<AlertBtnInfo> btnInfos, Callback closeHandler = null, TextAnchor contentAlignment = TextAnchor.UpperCenter, Callback LoadDoneCallback = null, bool closeable=true)
    {
        Show(title, content, null, btnInfos, closeHandler, contentAlignment, LoadDoneCallback, closeable);
    }

    public static void Show(string title, string content, string tip, List<AlertBtnInfo> btnInfos, Callback closeHandler = null, TextAnchor contentAlignment = TextAnchor.UpperCenter, Callback LoadDoneCallback = null, bool closeable=true)
    {
        UIIntent intent = new UIIntent(EUITYPE.Alert);
        if (!string.IsNullOrEmpty("title"))
        {
            intent.PutExtra("title", title);
        }

        if (!string.IsNullOrEmpty("content"))
        {
            intent.PutExtra("content", content);
        }

        if (!string.IsNullOrEmpty("tip"))
        {
            intent.PutExtra("tip", tip);
        }
        // With no list the "btns" key is absent and UIAlert keeps its own list, which starts
        // empty.
        if (btnInfos != null)
        {
            intent.PutExtra("btns", btnInfos);
        }
        intent.PutExtra("closeable", closeable);
        if (closeHandler != null)
        {
            intent.PutExtra("onClose", closeHandler);
        }
        intent.PutExtra("content_alignment", contentAlignment);

        // Adapts the manager's one-argument load callback to the parameterless one, dropping the
        // opened UI instance.
        intent.LoadDoneCallback = (uibase) =>
        {
            LoadDoneCallback?.Invoke();
        };        
        UIManager.Instance.OpenUI(intent);
    }
}

/// <summary>
/// 按钮数据
/// </summary>
public class AlertBtnInfo
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 回调
    /// </summary>
    public Callback Callback;
    /// <summary>
    /// 是否关闭弹框
    /// </summary>
    public bool CloseAlert;
    public AlertBtnInfo(string name, Callback callback, bool closeAlert = true)
    {
        Name = name;
        Callback = callback;
        CloseAlert = closeAlert;
    }
}

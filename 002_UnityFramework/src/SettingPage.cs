/*
 * Drives a settings panel whose Start copies the player's stored preferences (rest time, lessons
 * per day, sound, mobile-data downloads, push) into toggles and then attaches handlers that write
 * changes back through ProxyPlayer. Time, rate, sound and data choices are also reported to
 * UmengHandle. Turning sound off or data downloads on first asks for confirmation, and declining
 * flips the toggle back, which re-enters the same handler without changing the stored value. A
 * broadcast id carries tip requests in and a hide callback out. Course icon assets can be loaded
 * lazily and are released in OnDestroy, which also detaches what AddEvents attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Text = UnityEngine.UI.Text;

/// <summary>
/// 设置页面
/// </summary>
public class SettingPage : SettingSubPage
{
    /// <summary>
    /// SuggestPage broadcasts on the same id value; OnCustomEvent tells messages apart by their
    /// string name and acts on only one of them.
    /// </summary>
    private const ushort SettingCustomEventId = 1308;

    [SerializeField] private ScrollRect _ScrollView;
    [SerializeField] private Scrollbar _ScrollBar;
    /// <summary>
    /// Matched by position to _useTimeList: toggle i stands for _useTimeList[i].
    /// </summary>
    [SerializeField] private Toggle[] _useTimeToggles;
    /// <summary>
    /// Matched by position to _lessonNumList: toggle i stands for _lessonNumList[i].
    /// </summary>
    [SerializeField] private Toggle[] _useRateToggles;
    [SerializeField] private Toggle _soundSwitch;
    [SerializeField] private Toggle _netdataSwitch;
    [SerializeField] private Toggle _pushSwitch;
    [SerializeField] private Button _lessonManageBtn;
    [SerializeField] private Button _checkResBtn;
    [SerializeField] private Button _antiaddictionBtn;
    [SerializeField] private Text _antiaddictionTxt;
    [SerializeField] private SettingTip _settingTip;

    /// <summary>
    /// Rest-time values in toggle order; SetUseTimeIndex logs -1 as the unlimited choice.
    /// </summary>
    private List<int> _useTimeList = new List<int>() { 10, 20, 30, -1 };
    private List<int> _lessonNumList = new List<int>() { 1, 2, 3, -1 };

    private ProgressableCommandBase _loadingIconCommand;

    /// <summary>
    /// Counts finished course icon loads in the current LoadIcons pass; compared with
    /// _courseDatas.Length to detect the end.
    /// </summary>
    private int _completeNum;
    /// <summary>
    /// Course id to loaded icon asset. Null until LoadIcons runs, and LoadIcons treats any non-null
    /// value as already loaded.
    /// </summary>
    private Dictionary<string, AssetItem> _assetsOfCourseId;
    /// <summary>
    /// Filled once by the field initializer when the component is constructed, before Start runs.
    /// </summary>
    private CoursesData[] _courseDatas = ProxyLesson.Instance.GetAllCoursesData();

    private void Start()
    {
        // InitView runs before AddEvents, so giving the toggles their first values fires none of
        // the change handlers.
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        // Null when LoadIcons never ran, so there is nothing to release.
        if (_assetsOfCourseId != null)
        {
            foreach (var assetItem in _assetsOfCourseId.Values)
            {
                ResourcesManager.Instance.UnLoad(assetItem);
            }
        }

        _assetsOfCourseId = null;
        RemoveEvents();
    }

    /// <summary>
    /// When reached through UpdateView the handlers are already attached, so each toggle whose isOn
    /// actually changes here runs its handler; a rest-time toggle switching on, for example, calls
    /// SetUseTimeIndex and logs its event again.
    /// </summary>
    private void InitView()
    {
        // A stored value not in the list gives -1 and no toggle is set.
        var useTimeIndex = _useTimeList.IndexOf(ProxyPlayer.Instance.RestTime);
        if (useTimeIndex >= 0)
            _useTimeToggles[useTimeIndex].isOn = true;
        // Same rule as above: a count missing from the list leaves the toggles untouched.
        var rateIndex = _lessonNumList.IndexOf(ProxyPlayer.Instance.RestPlayTimes);
        if (rateIndex >= 0)
            _useRateToggles[rateIndex].isOn = true;
        _soundSwitch.isOn = ProxyPlayer.Instance.MusicSwitch;
        _netdataSwitch.isOn = ProxyPlayer.Instance.NetDataSwitch;
        _pushSwitch.isOn = ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush;
        UIExtensionScript.HideScrollBar(_ScrollView);
        SetAntiaddictionTxt(ProxyPlayer.Instance.IsEnterTeenagerMode);
    }

    public override void UpdateView()
    {
        InitView();
    }

    private void AddEvents()
    {
        _lessonManageBtn.onClick.AddListener(OnLessonManageClick);
        _checkResBtn.onClick.AddListener(OnCheckResBtnClick);
        _antiaddictionBtn.onClick.AddListener(OnAntiaddictionClick);
        for (var i = 0; i < _useTimeToggles.Length; i++)
        {
            var toggle = _useTimeToggles[i];
            // Copy of i per pass: a C# for loop shares one i across iterations, so lambdas
            // capturing i itself would all read its final value.
            var index = i;
            toggle.onValueChanged.AddListener((value) =>
            {
                // Only a toggle turning on acts; a toggle turning off is ignored.
                if (value)
                {
                    SetUseTimeIndex(_useTimeList[index]);
                }
            });
        }

        for (var i = 0; i < _useRateToggles.Length; i++)
        {
            var toggle = _useRateToggles[i];
            var index = i;
            toggle.onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    SetUseRateIndex(_lessonNumList[index]);
                }
            });
        }

        _soundSwitch.onValueChanged.AddListener(OnSoundChange);
        _netdataSwitch.onValueChanged.AddListener(OnNetDataChange);
        _pushSwitch.onValueChanged.AddListener(OnPushChange);
        // Receives every message on the shared id; OnCustomEvent does the filtering.
        BroadcastManager.AddListener<string, object, object>(SettingCustomEventId,
            OnCustomEvent);
    }

    private void RemoveEvents()
    {
        _lessonManageBtn.onClick.RemoveListener(OnLessonManageClick);
        _checkResBtn.onClick.RemoveListener(OnCheckResBtnClick);
        _antiaddictionBtn.onClick.RemoveListener(OnAntiaddictionClick);
        for (var i = 0; i < _useTimeToggles.Length; i++)
        {
            // The lambdas from AddEvents were not kept, so they can only be removed with
            // RemoveAllListeners, which also drops any other runtime listener on these toggles.
            _useTimeToggles[i].onValueChanged.RemoveAllListeners();
        }

        for (var i = 0; i < _useRateToggles.Length; i++)
        {
            _useRateToggles[i].onValueChanged.RemoveAllListeners();
        }

        _soundSwitch.onValueChanged.RemoveListener(OnSoundChange);
        _netdataSwitch.onValueChanged.RemoveListener(OnNetDataChange);
        _pushSwitch.onValueChanged.RemoveListener(OnPushChange);
        BroadcastManager.RemoveListener<string, object, object>(SettingCustomEventId,
            OnCustomEvent);
    }

    /// <summary>
    /// Hides the setting tip whenever it is showing; the scroll position argument is not read.
    /// </summary>
    private void IsScrolling(Vector2 v2)
    {
        if (_settingTip.isActiveAndEnabled)
        {
            HideTip();
        }
    }

    private void OnSoundChange(bool isOn)
    {
        var sound = ProxyPlayer.Instance.MusicSwitch;
        // Only switching a currently enabled sound off needs confirmation.
        if (sound && isOn == false)
        {
            // Declining or dismissing sets the toggle back on, which re-enters OnSoundChange with
            // isOn true; MusicSwitch is still true, so the else branch logs nothing and
            // SetMusicSwitch(true) keeps the value.
            Alert.Show("关闭音效将影响您的学习体验\n是否依然选择关闭？", "",
                new List<AlertBtnInfo>()
                {
                    new AlertBtnInfo("确定", () =>
                    {
                        // The stored switch changes only on confirm; until then ProxyPlayer still
                        // reports sound on.
                        ProxyPlayer.Instance.SetMusicSwitch(isOn);
                        UmengHandle.Instance.Event(UmengEvent.parent_setup_sound, "关");
                    }),
                    new AlertBtnInfo("取消", () => { _soundSwitch.isOn = true; })
                }, () => { _soundSwitch.isOn = true; });
        }
        else
        {
            // Reached when sound is already off or isOn is true, so a differing value here can
            // only mean switching on, hence the fixed 开 label.
            if (ProxyPlayer.Instance.MusicSwitch != isOn)
            {
                UmengHandle.Instance.Event(UmengEvent.parent_setup_sound, "开");
            }

            ProxyPlayer.Instance.SetMusicSwitch(isOn);
        }
    }

    private void OnPushChange(bool isOn)
    {
        XMDebug.Log("OnPushChange", isOn);
        // Equal values mean the toggle was just set to match the stored value, by InitView or by
        // the revert below, and nothing is uploaded.
        if (ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush != isOn)
        {
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                // Reverting fires OnPushChange again with the stored value, which the check above
                // turns into a no-op.
                _pushSwitch.isOn = !isOn;
                return;
            }

            ProxyPlayer.Instance.UploadPrivacyPushValue(isOn);
        }
    }

    private void OnNetDataChange(bool isOn)
    {
        // Mirror of OnSoundChange: here switching on needs confirmation, and declining resets the
        // toggle to off, re-entering with isOn false, which matches the stored value.
        if (!ProxyPlayer.Instance.NetDataSwitch && isOn)
        {
            Alert.Show(null, "开启流量下载，后续使用流量进行资源下载时将不再进行提醒，是否依然选择开启？", new List<AlertBtnInfo>()
            {
                new AlertBtnInfo("确定", () =>
                {
                    ProxyPlayer.Instance.SetNetDataSwitch(true);
                    UmengHandle.Instance.Event(UmengEvent.parent_setup_4g, "开");
                }),
                new AlertBtnInfo("取消", () => { _netdataSwitch.isOn = false; }),
            }, (() => { _netdataSwitch.isOn = false; }));
        }
        else
        {
            // Only switching off can differ on this branch, so the label is fixed.
            if (ProxyPlayer.Instance.NetDataSwitch != isOn)
            {
                UmengHandle.Instance.Event(UmengEvent.parent_setup_4g, "关");
            }

            ProxyPlayer.Instance.SetNetDataSwitch(isOn);
        }
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        // Any other name, including the ShowForbid message this method itself broadcasts on the
        // same id, falls through untouched.
        if (eventName == "ShowSettingTip")
        {
            // param1 must be a SettingTipInfo; an object of another type makes the cast throw.
            var info = (SettingTipInfo) param1;
            // Treats the target's localPosition as a point in this page's space, converts it to
            // world space and then into the target's own local space, which is the position ShowAt
            // receives.
            var pos = this.transform.TransformPoint(info.target.localPosition);
            var local = info.target.InverseTransformPoint(pos);
            _settingTip.ShowAt(info.target, info.content, local);
            // Hands out HideTip as a callback so whoever handles ShowForbid can close the tip.
            BroadcastManager.Broadcast<string, object, object>(SettingCustomEventId, "ShowForbid",
                new Callback(HideTip), null);
        }
    }

    private void LoadIcons(Callback callback)
    {
        // The dictionary is created before any load completes, so a second call made while loads
        // are still running also calls back at once.
        if (_assetsOfCourseId != null)
        {
            callback();
            return;
        }

        _loadingIconCommand = LoadingManager.Instance.Show(LoadingType.SIMPLE, null);
        _completeNum = 0;
        _assetsOfCourseId = new Dictionary<string, AssetItem>();
        // With no courses the loop never runs and callback is never invoked.
        for (var i = 0; i < _courseDatas.Length; i++)
        {
            LoadNext(_courseDatas[i], () =>
            {
                _completeNum++;
                // Each course's finish callback adds one; the last of them to arrive triggers
                // callback.
                if (_completeNum >= _courseDatas.Length)
                {
                    callback();
                }
            });
        }
    }

    private void LoadNext(CoursesData courseData, Callback onLoadComplete)
    {
        var names = new List<string>();
        var topicData = courseData.Topics;
        for (var i = 0; i < topicData.Length; i++)
        {
            if (topicData[i].StepType == STEP_TYPE.Normal)
            {
                // Only Normal topics add a name, the lowercased id of their first step, so each
                // Normal topic needs at least one StepDatas entry.
                names.Add(topicData[i].StepDatas[0].Id.ToLower());
            }

            if (courseData.Id == "A1")
            {
                names.Add("review");
            }
        }

        // Bundle path is the lowercased course id under stepicon/, e.g. course B2 gives
        // stepicon/b2, while the dictionary key below keeps the original case.
        var iconAsset = new AssetItem("stepicon/" + courseData.Id.ToLower(), names.ToArray()).SetHotUpdate(true)
            .SetFinishCallBack((assetItem) =>
            {
                _assetsOfCourseId[courseData.Id] = assetItem;
                onLoadComplete();
            });
        ResourcesManager.Instance.Load(iconAsset);
    }

    #region 点击事件

    /// <summary>
    /// 清理课程点击
    /// </summary>
    private void OnLessonManageClick()
    {
        // Deletion runs only from the confirm button; the cancel button does nothing.
        Alert.Show("提示", "将清空已下载的关卡资源\n确定要立即开始清理吗？", new List<AlertBtnInfo>()
        {
            new AlertBtnInfo("取消", () => { }),
            new AlertBtnInfo("确定", () =>
            {
                var allCoursesData = ProxyLesson.Instance.GetAllTopicData();
                foreach (var data in allCoursesData)
                {
                    var names = ResourcesHotUpdateManager.GetTopicHotResource(data);
                    for (var i = 0; i < names.Count; i++)
                    {
                        // Files that are not on disk are skipped; only existing ones are deleted.
                        if (System.IO.File.Exists(names[i].savePath))
                        {
                            System.IO.File.Delete(names[i].savePath);
                        }
                    }
                }

                Toast.Show("清理成功");
            }),
        }, null, TextAnchor.UpperCenter, null, false);
        // Logged on every click, before the user answers the dialog.
        UmengHandle.Instance.Event(UmengEvent.parent_setup_course, null);
    }

    /// <summary>
    /// 检查资源点击
    /// </summary>
    private void OnCheckResBtnClick()
    {
        // Apart from this network check the button only shows a toast.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        Toast.Show("调用资源检查");
    }

    // 点击青少年模式设置
    private void OnAntiaddictionClick()
    {
        // Requests the opposite of the current mode; the outcome arrives through
        // SwitchTeenagerLockCallBack.
        StartCoroutine(UITeenagerLock.SwitchTeenagerLock(!ProxyPlayer.Instance.IsEnterTeenagerMode,
            SwitchTeenagerLockCallBack));
    }

    private void SwitchTeenagerLockCallBack(bool success, bool state)
    {
        XMDebug.Log(XMDebug.COLOR.CYAN, "设置青少年模式回调", "是否成功:" + success, "状态:" + state);
        // On failure the button keeps its previous text.
        if (success)
        {
            // 更新「青少年模式设置」的按钮文字
            SetAntiaddictionTxt(state);
        }
    }

    /// <summary>
    /// 设置「青少年模式设置」的按钮文字
    /// </summary>
    /// <param name="value"></param>
    private void SetAntiaddictionTxt(bool value)
    {
        XMDebug.Log(XMDebug.COLOR.CYAN, "设置青少年模式按钮文字", value, value ? "点击关闭" : "点击开启");
        // true (mode on) shows the turn-off prompt, false the turn-on prompt.
        _antiaddictionTxt.text = value ? "点击关闭" : "点击开启";
    }

    #region 时间饱和设置

    /// <summary>
    /// 设置时间选择
    /// </summary>
    /// <param name="i"></param>
    private void SetUseTimeIndex(int i)
    {
        // i is the chosen value, not an index: the second toggle passes 20, which is stored and
        // logged as 20分钟. A value outside the four cases is stored without an event.
        ProxyPlayer.Instance.RestTime = i;
        switch (i)
        {
            case 10:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_time, "10分钟");
                break;
            case 20:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_time, "20分钟");
                break;
            case 30:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_time, "30分钟");
                break;
            case -1:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_time, "不限制");
                break;
        }
    }

    /// <summary>
    /// 设置时间次数
    /// </summary>
    /// <param name="i"></param>
    private void SetUseRateIndex(int i)
    {
        // Same pattern as SetUseTimeIndex: the third toggle passes 3, stored and logged as 每日3课;
        // -1 is logged as 不限制.
        ProxyPlayer.Instance.RestPlayTimes = i;
        switch (i)
        {
            case 1:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_rate, "每日1课");
                break;
            case 2:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_rate, "每日2课");
                break;
            case 3:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_rate, "每日3课");
                break;
            case -1:
                UmengHandle.Instance.Event(UmengEvent.parent_setup_rate, "不限制");
                break;
        }
    }

    #endregion

    #endregion

    private void HideTip()
    {
        // Also given out as the callback in the ShowForbid broadcast.
        _settingTip.Hide();
    }
}

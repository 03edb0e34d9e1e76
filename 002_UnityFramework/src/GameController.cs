/*
 * Runs one lesson step from start to finish and chains steps within a topic. BeginStep builds a
 * GameIntent and starts IBegin, which shows the loading screen and then runs Prepare: load archive
 * records and questions, download missing hot-update bundles, instantiate the step prefab, then
 * wait for the MODE_LOAD_DONE broadcast before handing control to the step's StepBase. The step
 * reports back through handles registered in BeginStep to save answers and progress, finish
 * (moving to the next step after network and payment checks) or quit. CurrentGameIntent is the
 * state every stage reads, and QuitStep stops the tracked coroutines and opens the matching
 * chooser screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Debug = UnityEngine.Debug;

/// <summary>
/// 游戏控制器
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever GameController ran Awake most recently.
    /// </summary>
    private static GameController _instance;
    /// <summary>
    /// Both branches of the getter return the same field, so Instance is simply null until Awake
    /// has run.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (_instance != null)
                return _instance;
            return null;
        }
    }

    public Camera GameSceneCamera;

    /// <summary>
    /// 当前游戏意图
    /// </summary>
    GameIntent CurrentGameIntent;

    /// <summary>
    /// 经过固定时间后才会执行的下一个阶段
    /// </summary>
    WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    // 计时器
    Stopwatch stopwatch;
    /// <summary>
    /// Set by the MODE_LOAD_DONE broadcast and polled by Prepare before the step starts; BeginStep
    /// and FinishedStep reset it to false so a true value left over from the previous step cannot
    /// start the next one early.
    /// </summary>
    bool isModeLoadDone;

    /// <summary>
    /// Prefab names matched against TopicStepData.PrefabName in SetCanvasScaler; steps listed here
    /// always match height (1) whatever the screen aspect.
    /// </summary>
    string[] ignoreSetCanvasScalerStep = new string[]
    {
        "pokebubblea16",
        "pokebubblea17",
        "reviewstepf1",
        "reviewstepf2",
        "forestb10",
        "forestb11",
        "trainb12",
        "knockicec6",
        "throweggc7",
        "applepartyc1",
        "pumpkinpartyc2",
        "mxslikebathingc3",
        "mxslikedrinkingc4",
        "openboxa25",
        "openboxa26",
        "ferriswheela27",
        "catchwormd11",
        "monkeyrund10",
        "robotb13",
        "foodstorec9",
        "foodstorec9b1",
        "hamsterc11",
        "hamsterc12",
        "drivingtrainc10",
        "foodstorec15",
        "donutspartyc14",
        "starpartyc13",
    };

    /// <summary>
    /// Number of word card downloads not yet reported as successful; DownloadWordCardResource sets
    /// it and waits for it to reach zero, and FinishWordCardDownLoad decrements it.
    /// </summary>
    int wordcardDownloadCount = 0;
    /// <summary>
    /// Enumerators of the startup coroutines that are currently running, kept so QuitStep can stop
    /// them with StopCoroutine using the same references; BeginStep, IBegin and Prepare add to it.
    /// </summary>
    List<IEnumerator> iBeginIEList = new List<IEnumerator>();

    private void Awake()
    {
        _instance = this;
        // Subscribes to the mode-load-done broadcast; OnDestroy removes the same delegate, so the
        // subscription lasts as long as the component.
        BroadcastManager.AddListener<bool>(EBROADCASTEVENT.MODE_LOAD_DONE, this.ModeLoadDone);
    }


    private void Update()
    {
    }


    private void OnDestroy()
    {
        BroadcastManager.RemoveListener<bool>(EBROADCASTEVENT.MODE_LOAD_DONE, this.ModeLoadDone);
    }

    /// <summary>
    /// Chooses how the CanvasScaler on this GameObject weighs width against height, based on the
    /// screen aspect ratio and the step's prefab name; requires a CanvasScaler component on the
    /// same object.
    /// </summary>
    void SetCanvasScaler(TopicStepData topicStepData)
    {
        CanvasScaler s = base.GetComponent<CanvasScaler>();

        // The float cast makes the division fractional: with integers, 1920 / 1080 would give 1
        // instead of about 1.78.
        float c = (float)Screen.width / Screen.height;
        // For a prefab not in the list, 1920x1080 gives about 1.78, which is at least 1.6, so it
        // matches height (1); 1024x768 gives about 1.33, so it matches width (0). Listed prefabs
        // always get 1.
        if (Array.IndexOf(ignoreSetCanvasScalerStep, topicStepData.PrefabName) == -1) s.matchWidthOrHeight = c < 1.6f ? 0:1;
        else s.matchWidthOrHeight = 1;
    }

    private void ModeLoadDone(bool value)
    {
        isModeLoadDone = value;
    }

    /// <summary>
    /// Public entry point, also used by CheckTokenAndBeginStep to move to the next step. Unused
    /// assets are freed and a collection is forced before the new step loads, and the stopwatch
    /// timed here is stopped and logged in LoadStepResource.
    /// </summary>
    public void BeginStep(TopicData topicData, TopicStepData stepData)
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        isModeLoadDone = false;
        stopwatch = new Stopwatch();
        stopwatch.Start();
        // The constructor only stores the step; TopicData must be set before IBegin runs, because
        // IBegin, InitArchive and InitQuestion all read it.
        GameIntent intent = new GameIntent(stepData);
        intent.TopicData = topicData;
        CurrentGameIntent = intent;
        // The enumerator is stored before it is started so QuitStep can later stop this exact
        // instance.
        IEnumerator iBeginIE = IBegin();
        iBeginIEList.Add(iBeginIE);
        StartCoroutine(iBeginIE);

    }


    /// <summary>
    /// Registered as the step's save-answer handle. Builds an ArchiveAnswer tied to the current
    /// archive step's local save path and hands it to SetAnswer; when there is no intent or no
    /// archive step, the answer is dropped without any message.
    /// </summary>
    private void OnAnswerQuestion(bool isCorrect, string knowledgePoint, EARCHIVE_KNOWLEDGE_TYPE[] earchiveTypes, int answerScore = 0, int chanceTimes = 0, int mistakeTimes = 0, AudioClip spellAudio = null)
    {
        if (CurrentGameIntent != null)
            if (CurrentGameIntent.ArchiveStep != null)
            {
                XMDebug.Log(XMDebug.COLOR.Blue, "缓存数据", isCorrect, knowledgePoint, answerScore, spellAudio, spellAudio?.length);
                ArchiveAnswer aa = new ArchiveAnswer(CurrentGameIntent.ArchiveStep._localSavePath);
                aa.AnswerCorrect = isCorrect;
                aa.KnowledgePoint = knowledgePoint;
                aa.AnswerScore = answerScore;
                aa.ChanceTimes = chanceTimes;
                aa.MistakeTimes = mistakeTimes;
                aa.AnswerSpellAudio = spellAudio;
                aa.KnowledgeType = earchiveTypes;
                CurrentGameIntent.ArchiveStep.SetAnswer(aa);
            }
    }

    /// <summary>
    /// 保存关卡进度
    /// </summary>
    private void SaveArchive(int stepScore = 0)
    {
        // Registered as the step's save-archive handle. Nothing happens unless the intent, the
        // topic archive and the step archive all exist; otherwise it records the score, updates
        // the best star score, marks the step passed and then persists it in one of three ways
        // depending on the step type.
        if (CurrentGameIntent != null)
            if (CurrentGameIntent.ArchiveTopic != null)
                if (CurrentGameIntent.ArchiveStep != null)
                {
                    // 设置关卡分数
                    CurrentGameIntent.ArchiveStep.StepScore = stepScore;

                    // 未通关
                    if (!CurrentGameIntent.ArchiveStep.Passed)
                    {
                        // 设置历史最高星星数
                        CurrentGameIntent.ArchiveStep.HistoryStarScore = stepScore;
                    }

                    // 覆盖历史最高星星数
                    if (CurrentGameIntent.lastArchiveStep != null)
                    {
                        // When a previous record of this step exists, its best star score replaces
                        // the value set just above, so the comparison on the next line is made
                        // against the stored history.
                        CurrentGameIntent.ArchiveStep.HistoryStarScore = CurrentGameIntent.lastArchiveStep.HistoryStarScore;
                    }
                    // Keeps the larger of the stored best and this run's score: a best of 2 with
                    // stepScore 3 becomes 3, and a best of 3 with stepScore 1 stays 3.
                    CurrentGameIntent.ArchiveStep.HistoryStarScore = (CurrentGameIntent.ArchiveStep.HistoryStarScore >= stepScore) ? CurrentGameIntent.ArchiveStep.HistoryStarScore : stepScore;

                    // 未通关则通知首次通关成功
                    if (!CurrentGameIntent.ArchiveStep.Passed)
                        CurrentGameIntent.TopicData.SetHadPassedFirstTime(CurrentGameIntent.StepData);

                    // 设置通关标记
                    CurrentGameIntent.ArchiveStep.Passed = true;

                    // 保存数据
                    CurrentGameIntent.ArchiveTopic.SetArchiveStepById(CurrentGameIntent.ArchiveStep);
                    // Main and experience lessons are written to the archive at once, and the step
                    // is counted in today's learned steps.
                    if (CurrentGameIntent.StepComponent.stepType == STEP_TYPE.MainLesson || CurrentGameIntent.StepComponent.stepType == STEP_TYPE.Experience) //主课
                    {
                        CurrentGameIntent.ArchiveTopic.Title = CurrentGameIntent.TopicData.Title;
                        ArchiveManager.Instance.SaveArchive(CurrentGameIntent.ArchiveTopic, null);
                        ProxyPlayer.Instance.AddTodayLearnStep(CurrentGameIntent.ArchiveStep.Id);
                    }
                    else if (CurrentGameIntent.StepComponent.stepType == STEP_TYPE.Review)//复习课
                    {
                        // 最后一个关卡通关保存进度
                        if (CurrentGameIntent.StepData.IsLastStepOfTopic())
                        {
                            // A review score is the average over all review steps waiting to be
                            // saved in this topic; the int cast drops any fraction, so an average
                            // of 2.67 becomes 2.
                            CurrentGameIntent.StepComponent.stepScore = (int)CurrentGameIntent.ArchiveTopic.GetWaitSaveStepAverage();
                            XMDebug.Log("设置复习课分数", CurrentGameIntent.StepComponent.stepScore);
                            CurrentGameIntent.ArchiveTopic.Title = CurrentGameIntent.TopicData.Title;
                            // 统计当天完成的单元选择子项 只有复习课
                            for (int i = 0; i < CurrentGameIntent.ArchiveTopic.WaitSaveStepList.Count; i++)
                            {
                                // Every waiting review step, not only the one just finished, is
                                // counted in today's learned steps.
                                ProxyPlayer.Instance.AddTodayLearnStep(CurrentGameIntent.ArchiveTopic.WaitSaveStepList[i].Id);
                            }

                            ArchiveManager.Instance.SaveArchive(CurrentGameIntent.ArchiveTopic, null);
                        }
                        else
                        {
                            // 如果是复习课需要保存的课程可能会有多个,先 把课程保存到等待列表中
                            ArchiveManager.Instance.AddWaitSaveTopic(CurrentGameIntent.ArchiveTopic);
                        }
                    }
                }
    }

    /// <summary>
    /// Registered as the step's finish handle; the last step of the topic goes to QuitStep, any
    /// other step goes on to the next one.
    /// </summary>
    private void FinishedStep()
    {
        isModeLoadDone = false;

        if (CurrentGameIntent.StepData.IsLastStepOfTopic())
        {
            QuitStep();
        }
        else
            BeginNextStep();
    }

    /// <summary>
    /// Before the next step can start, the network must be up and, for a paid topic, the course
    /// must be paid for or still inside its trial period.
    /// </summary>
    private void BeginNextStep()
    {
        if (DeviceManager.Instance.CheckNetworkState() == ENETWORKTYPE.NONE)
        {
            // Cancel reports the level as failed and quits; FailLevel reads StepComponent before
            // QuitStep sets CurrentGameIntent to null, so the order inside the lambda matters.
            AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("取消", () =>
             {
                 UmengHandle.Instance.FailLevel(CurrentGameIntent.StepComponent.StepId);
                 QuitStep();
             }, true);
            // Retry closes the alert and tries again only when the network is back; otherwise the
            // alert stays open.
            AlertBtnInfo alertBtnInfo2 = new AlertBtnInfo("重试", () =>
            {
                if (DeviceManager.Instance.CheckNetworkState() != ENETWORKTYPE.NONE)
                {
                    UIManager.Instance.CloseUI(EUITYPE.Alert);
                    BeginNextStep();
                }
            }, false);
            List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
            btnInfoList.Add(alertBtnInfo1);
            btnInfoList.Add(alertBtnInfo2);

            Alert.Show("网络中断，是否尝试重新连接？", "", btnInfoList);
            return;
        }

        if (CurrentGameIntent.TopicData.IsFree())
        {
            CheckTokenAndBeginStep();
        }
        else
        {
            // The payment check is asynchronous, so the next step starts inside its callback; an
            // unpaid course is allowed only while isInExperienceDate is true.
            ProxyPlayer.Instance.CheckSectionPayed(CurrentGameIntent.TopicData.GetBelongCoursesData().Id, (GetUserInfoResultCode code, bool isInExperienceDate) =>
                {
                    if (code == GetUserInfoResultCode.AlreadyPayed || (code == GetUserInfoResultCode.NotPayed && isInExperienceDate == true))
                    {
                        CheckTokenAndBeginStep();
                    }
                    else
                    {
                        // The failure is reported before QuitStep clears the intent, and the pay
                        // dialog opens after the chooser screen.
                        UmengHandle.Instance.FailLevel(CurrentGameIntent.StepComponent.StepId);
                        QuitStep();
                        PayUIControler.Instance.DealPermissionCheckFail(code, EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, "");
                    }
                });
        }

    }

    /// <summary>
    /// Releases and destroys the current step object before the next one loads, then applies the
    /// daily play limit to main and experience lessons.
    /// </summary>
    private void CheckTokenAndBeginStep()
    {
        if (CurrentGameIntent != null)
        {
            CurrentGameIntent.StepComponent.Release();
            GameObject.Destroy(CurrentGameIntent.StepRoot);
            Resources.UnloadUnusedAssets();
        }

        if (CurrentGameIntent.TopicData.StepType == STEP_TYPE.MainLesson || CurrentGameIntent.TopicData.StepType == STEP_TYPE.Experience)
        {
            // When PlayTimesPermissions returns false, a notice is shown, a voice clip plays and
            // the step quits; QuitStep is passed both as the button action and as a further
            // Alert.Show argument.
            if (!GameRest.Instance.PlayTimesPermissions())
            {
                AlertBtnInfo alertBtnInfo = new AlertBtnInfo("知道了", () =>
                {
                    QuitStep();
                }, true);
                List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                btnInfoList.Add(alertBtnInfo);
                Alert.Show("你已经完成今天的学习了\n明天再来吧", "", btnInfoList, QuitStep, TextAnchor.UpperCenter, null, true);
                AudioManager.Instance.PlaySound("audio/parent", "Parent_StudyOver", false, null);
                return;
            }
        }

        // GetNextStep works from the current step, and BeginStep then replaces CurrentGameIntent
        // with a new intent for that step.
        BeginStep(CurrentGameIntent.TopicData, CurrentGameIntent.TopicData.GetNextStep(CurrentGameIntent.StepData));
    }

    /// <summary>
    /// 退出关卡
    /// </summary>
    private void QuitStep()
    {
        // Stops any startup coroutine still running first, so a pending Prepare cannot go on using
        // an intent that is set to null further down.
        if (iBeginIEList != null)
        {
            foreach (IEnumerator item in iBeginIEList)
            {
                if (item != null)
                    StopCoroutine(item);
            }
            iBeginIEList.Clear();
        }

        UIManager.Instance.DestroyUI(EUITYPE.ModeLoading);

        // saveCurID decides whether the chooser receives the step id, and showPayDialog asks the
        // chooser to offer purchase after the last step ends by auto-quit.
        bool saveCurID = false;
        bool showPayDialog = false;
        if (CurrentGameIntent != null)
        {
            // 打开课程选择界面
            CoursesData coursesData = CurrentGameIntent.TopicData.GetBelongCoursesData();
            // Default screen; it stays in place for a course type that is neither Main nor Spell.
            EUITYPE euiType = EUITYPE.TopicStepChoose;
            if (CurrentGameIntent.TopicData.StepType == STEP_TYPE.Review)  //复习课
            {
                if (coursesData.CoursesType == ECOURSES_TYPE.Main)  //主课
                    euiType = EUITYPE.TopicLessonChoose;
                else if (coursesData.CoursesType == ECOURSES_TYPE.Spell)    //自然拼读
                    euiType = EUITYPE.SpellLessonChoose;
                // Review lessons return to the lesson chooser without a step id, so no step
                // position is restored.
                saveCurID = false;
            }
            else    //正常课
            {
                if (coursesData.CoursesType == ECOURSES_TYPE.Main)
                    euiType = EUITYPE.TopicStepChoose;
                else if (coursesData.CoursesType == ECOURSES_TYPE.Spell)    //自然拼读
                    euiType = EUITYPE.SpellStepChoose;
                // The pay dialog is requested only when the step ended by itself (_isAutoQuit) and
                // it was the last step of the topic.
                if (CurrentGameIntent.StepComponent != null && CurrentGameIntent.StepComponent._isAutoQuit && CurrentGameIntent.StepData.IsLastStepOfTopic())
                {
                    showPayDialog = true;
                }
                // Normal lessons pass the step id so the chooser can return to the step just
                // played.
                saveCurID = true;
            }

            UIIntent intent = new UIIntent(euiType);
            intent.PutExtra("type", coursesData.CoursesType);
            intent.PutExtra("courseId", coursesData.Id);
            intent.PutExtra("topicData", CurrentGameIntent.TopicData);
            intent.PutExtra("topicId", CurrentGameIntent.TopicData.Id);
            if (saveCurID)
            {
                intent.PutExtra("stepId", CurrentGameIntent.StepData.Id);
            }

            // isHadPassedFirstTime is set through SetHadPassedFirstTime in SaveArchive; it is
            // passed on as showReport and then cleared, so the report request is sent once per
            // first pass.
            intent.PutExtra("showReport", CurrentGameIntent.TopicData.isHadPassedFirstTime);
            intent.PutExtra("showPayDialog", showPayDialog);
            CurrentGameIntent.TopicData.isHadPassedFirstTime = false;
            UIManager.Instance.OpenUI(intent);
            // 干掉问题缓存数据
            CurrentGameIntent.StepData.ClearContainWordData();
            // 释放场景
            if (CurrentGameIntent.StepComponent != null)
            {
                CurrentGameIntent.StepComponent.Release();
                GameObject.Destroy(CurrentGameIntent.StepRoot);
                // Leaving a review lesson throws away its unsaved waiting steps and takes the
                // topic off the manager's wait list.
                if (CurrentGameIntent.StepComponent.stepType == STEP_TYPE.Review)
                {
                    //清楚复习课环节存储的关卡
                    CurrentGameIntent.ArchiveTopic.ClearWaitSaveSteps();
                    ArchiveManager.Instance.RemoveWaitSaveTopic(CurrentGameIntent.ArchiveTopic);
                }
            }
            // A null intent means no step is active; the private BeginStep checks for it and
            // quits.
            CurrentGameIntent = null;
            //释放内存
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        else
        {
            //打开主界面
            UIManager.Instance.OpenUI(EUITYPE.MainMenu);
        }
        // Restores the music volume that ShowLoadUI set to zero.
        AudioManager.Instance.SetMusicVolume(1f);
    }

    /// <summary>
    /// Opens the loading screen and waits for its load-done callback so the screen is visible
    /// before Prepare starts loading. Clearing the list at the end also drops this IBegin's own
    /// entry.
    /// </summary>
    public IEnumerator IBegin()
    {
        //初始化全局流程 根据不同环节服务入口进行不同服务的初始化
        bool uiModeLoadingisReady = false;
        ShowLoadUI(CurrentGameIntent.StepData.Type, CurrentGameIntent.TopicData.StepType, () =>
        {
            uiModeLoadingisReady = true;
        });

        yield return new WaitUntil(() => uiModeLoadingisReady);

        IEnumerator iPrePare = Prepare();
        iBeginIEList.Add(iPrePare);
        yield return iPrePare;
        iBeginIEList.Remove(iPrePare);
        iBeginIEList.Clear();
    }

    /// <summary>
    /// Order matters: the archive is read before questions are built, question resources are
    /// prepared before bundles are checked, and the step prefab loads only after missing bundles
    /// are downloaded. The step then waits for MODE_LOAD_DONE and, for SayWithMe, for the guide
    /// video before BeginStep runs.
    /// </summary>
    IEnumerator Prepare()
    {
        CurrentGameIntent.InitArchive();
        CurrentGameIntent.InitQuestion();
        yield return CurrentGameIntent.PrepareQuestionResource();

        IEnumerator iCheckTopRes = CheckTopicResource(CurrentGameIntent.TopicData);
        iBeginIEList.Add(iCheckTopRes);
        yield return iCheckTopRes;
        iBeginIEList.Remove(iCheckTopRes);

        IEnumerator iLoadStepRes = LoadStepResource(CurrentGameIntent);
        iBeginIEList.Add(iLoadStepRes);
        yield return iLoadStepRes;
        iBeginIEList.Remove(iLoadStepRes);

        // Polls once per physics step until the MODE_LOAD_DONE broadcast sets the flag.
        while (!isModeLoadDone) {
            yield return waitForFixedUpdate;
        }

        // Level analytics start only for steps that are not the video types (Classroom,
        // FunAnimation).
        if(CurrentGameIntent.StepData.Type != ETOPICSTEP_TYPE.Classroom && CurrentGameIntent.StepData.Type != ETOPICSTEP_TYPE.FunAnimation)
        {
            // 启动关卡统计
            UmengHandle.Instance.StartLevel(CurrentGameIntent.StepComponent.StepId);
        }

        #region 读过es好语句之后要播放指导视频 
        // The guide video plays when the PlayerPrefs key is missing, and in that case the key is
        // set to 1; it also plays when the stored value is 0, which leaves the key unchanged. Any
        // other stored value skips it.
        if (CurrentGameIntent.StepData.Type == ETOPICSTEP_TYPE.SayWithMe)
        {
            string str = "FirstTimeOpenSayWithMeStep";
            if (PlayerPrefs.HasKey(str))
            {
                if (PlayerPrefs.GetInt(str) == 0)
                {
                                UIVideoGuide.VideoGuidePlaying = true;
                                OpenVideoGuide();
                }
                else
                {
                    UIVideoGuide.VideoGuidePlaying = false;
                }
            }
            else
            {
                UIVideoGuide.VideoGuidePlaying = true;
                PlayerPrefs.SetInt(str, 1);
                OpenVideoGuide();
            }
            // VideoGuidePlaying is a static flag on UIVideoGuide; this loop holds the step back
            // until that flag is cleared.
            while (UIVideoGuide.VideoGuidePlaying)
            {
                yield return waitForFixedUpdate;
            }
        }
        #endregion

        // Calls the parameterless overload, which wires the handles and starts the step component.
        BeginStep();
        yield return null;
    }

    /// <summary>
    /// Opens the video guide UI with the clip path and an analytics name; it is static, so it uses
    /// no controller state.
    /// </summary>
    internal static void OpenVideoGuide()
    {
        UIIntent intent = new UIIntent(EUITYPE.VideoGuide);
        intent.PutExtra("path", "Video/SayWithMeVideo");
        intent.PutExtra("uMname", "D类引导视频");
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Every handle is set before the step component's own BeginStep, so the step can report
    /// answers, progress, finish or quit from its first frame. Questions is null for the video step
    /// types.
    /// </summary>
    private void BeginStep()
    {
        if (CurrentGameIntent == null)
        {
            QuitStep();
            return;
        }

        CurrentGameIntent.StepComponent.SetQuitStepHandle(QuitStep);
        CurrentGameIntent.StepComponent.SetFinishStepHandle(FinishedStep);
        CurrentGameIntent.StepComponent.SetSaveAnswerHandle(OnAnswerQuestion);
        CurrentGameIntent.StepComponent.SetSaveArchiveHandle(SaveArchive);
        CurrentGameIntent.StepComponent.SetQuestions(CurrentGameIntent.Questions);	
        CurrentGameIntent.StepComponent.BeginStep();
    }


    /// <summary>
    /// Mutes music while loading, passes TopicStepType only for main and experience lessons, and
    /// runs action once the loading UI has finished loading.
    /// </summary>
    void ShowLoadUI(ETOPICSTEP_TYPE topicStepType, STEP_TYPE stepType, Action action = null)
    {
        AudioManager.Instance.SetMusicVolume(0);
        UIIntent intent = new UIIntent(EUITYPE.ModeLoading);
        if (stepType == STEP_TYPE.MainLesson || stepType == STEP_TYPE.Experience) //主课、体验课
            intent.PutExtra("TopicStepType", topicStepType);
        intent.PutExtra("StepType", stepType);
        intent.LoadDoneCallback = uiBase =>
        {
            action?.Invoke();
        };
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Asks the hot-update manager which word card archives are missing, downloads them all and
    /// then unzips them; with nothing missing it just yields one frame.
    /// </summary>
    IEnumerator CheckWordCardResource()
    {
        Debug.Log("开始检查词卡资源");
        List<string> wordcardList = ResourcesHotUpdateManager.Instance.CheckNeedDownloadWordCard();
        if (wordcardList.Any())
        {
            yield return DownloadWordCardResource(wordcardList);
            yield return UnZipWordCardResource(wordcardList);
        }
        else
        {
            Debug.Log("没有需要下载的词卡资源");
            yield return null;
        }

    }

    /// <summary>
    /// Word card zips are saved and extracted under the persistent data path, in a folder named
    /// after Define_Path.Platform.
    /// </summary>
    string wordcardBasePath { get {
            return Path.Combine(Application.persistentDataPath, Define_Path.Platform);
        } }
    List<HttpHandle> wordcardHttpHandles = new List<HttpHandle>();
    /// <summary>
    /// 下载单词卡资源
    /// </summary>
    /// <returns></returns>
    private IEnumerator DownloadWordCardResource(List<string> urlList)
    {
        // The counter is set to the full count before any request goes out; FinishWordCardDownLoad
        // lowers it on each success.
        wordcardDownloadCount = urlList.Count;
        wordcardHttpHandles.Clear();
        foreach (string url in urlList)
        {
            Debug.Log($"开始下载wordcard资源=>{url}");
            HttpHandle httpHandle = new HttpHandle(url, FinishWordCardDownLoad, EHTTPACTIONHANDLETYPE.DOWNLOAD);
            // 保存文件名
            httpHandle.FileName = Path.GetFileName(url);
            // 保存位置
            httpHandle.Path = wordcardBasePath;
            // 开始下载
            NetworkManager.Instance.HttpAction(httpHandle);
            wordcardHttpHandles.Add(httpHandle);
        }

        // WaitWhile checks once per frame, so this resumes the frame after the last success is
        // reported.
        yield return new WaitWhile(() => wordcardDownloadCount > 0);

        Debug.Log("单词卡资源下载完毕");
    }

    /// <summary>
    /// Callback for each word card request. A success lowers the counter and drops the handle; a
    /// failure quits the step, aborts the other requests and shows an alert naming the file.
    /// </summary>
    void FinishWordCardDownLoad(HttpHandle handle)
    {
        if (handle.State == EHTTPHANDLESTATE.success)
        {
            Debug.Log($"下载单词卡文件资源完成->{handle.FileName}->{handle.State}");
            wordcardDownloadCount--;
            wordcardHttpHandles.Remove(handle);
        }
        else
        {
            // 弹出提示
            QuitStep();
            foreach (var item in wordcardHttpHandles)
            {
                item.Abort();
            }

            // 文件下载失败框
            AlertBtnInfo alertBtnInfo = new AlertBtnInfo("确定", () =>
            {
                UIManager.Instance.CloseUI(EUITYPE.Alert);
            }, true);
            List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
            btnInfoList.Add(alertBtnInfo);
            Alert.Show("无法进入关卡", $"<color=#F20000>单词卡资源下载失败：({handle.FileName})</color>", btnInfoList, null, TextAnchor.MiddleCenter);

        }
    }

    /// <summary>
    /// 解压资源
    /// </summary>
    /// <returns></returns>
    private IEnumerator UnZipWordCardResource(List<string> urlList)
    {
        //热更新资源的基础路径
        string baseFilePath = wordcardBasePath;
        // Creates the extraction folder when it does not yet exist.
        if (!Directory.Exists(baseFilePath))
        {
            Directory.CreateDirectory(baseFilePath);
        }
        foreach (var url in urlList)
        {
            string filename = Path.GetFileName(url);
            string sourceFile = Path.Combine(wordcardBasePath, filename);
            Debug.Log($"开始解压wordcard资源=>{filename}");


            // A missing zip stops the loop, so the files after it in the list are not extracted
            // either.
            if (!File.Exists(sourceFile))
            {
                Debug.LogWarning("不存在单词卡解压文件");
                break;
            }

            WaitUnzipFile unzipInfo = new WaitUnzipFile(sourceFile, wordcardBasePath);
            // WaitUnzipFile is yielded as a custom yield instruction and reports its result
            // through IsError and Message.
            yield return unzipInfo;
            if (unzipInfo.IsError)
            {
                Debug.LogError("解压文件失败->" + unzipInfo.Message);
                // 文件解压失败框
                AlertBtnInfo alertBtnInfo = new AlertBtnInfo("确定", () =>
                {
                    QuitStep();
                    UIManager.Instance.CloseUI(EUITYPE.Alert);
                }, true);
                List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                btnInfoList.Add(alertBtnInfo);
                Alert.Show("单词卡资源解包失败", $"<color=#F20000>source_name：{filename}</color> \n{unzipInfo.Message}", btnInfoList, null, TextAnchor.MiddleCenter);
                // A condition that is never true suspends this coroutine for good after a failure;
                // only the alert's button, which quits the step, moves things on.
                yield return new WaitUntil(() => false);
            }
            else
            {
                Debug.Log("解压完成！");
                // A PlayerPrefs flag keyed by the zip file name records a successful extraction.
                PlayerPrefs.SetInt(filename, 1);
            }
            // Reached only after a successful extraction, because the error branch never resumes;
            // the zip is deleted once its contents are unpacked.
            File.Delete(sourceFile);
            Debug.Log("删除zip压缩文件->" + sourceFile);
        }
    }

    /// <summary>
    /// Pending hot-update downloads in order. Items are removed when they succeed, and since
    /// curDownLoadResIndex is only ever set to 0, the item at the head is always the one
    /// downloading.
    /// </summary>
    List<ResourcesHotUpdateDownloadItem> _downloadItems = new List<ResourcesHotUpdateDownloadItem>();
    /// <summary>
    /// 更新总数
    /// </summary>
    int _downTotal = 0;
    /// <summary>
    /// Seconds of download time with a usable network before the slow-network alert appears;
    /// DownLoadHotResource counts it in 0.5-second steps.
    /// </summary>
    float loadWaitTimeout = 180;

    /// <summary>
    /// Builds the list of files the topic needs, adds missing asset bundle dependencies, finds
    /// which files are absent locally and downloads those one at a time. Because resChecks.Count is
    /// read again on every pass, dependencies appended during the loop have their own dependencies
    /// expanded as well.
    /// </summary>
    private IEnumerator CheckTopicResource(TopicData topicData)
    {
        List<ResourcesHotCheckMsg> resChecks = ResourcesHotUpdateManager.GetTopicHotResource(topicData);
        for (int i = 0; i < resChecks.Count; i++)
        {
            ResourcesHotCheckMsg msg = resChecks[i];
            if (msg.ResourcesType == 1)
            {
                // Only entries with ResourcesType 1 are treated as asset bundles with
                // dependencies.
                string[] dependencies = AssetBundleManager.Instance.CheckAssetBundleDependencies(msg.fileName, ResourcesManager.Instance.UseHotUpdateResources);
                if (dependencies != null)
                {
                    int dependencyCnt = dependencies.Length;
                    if (dependencyCnt > 0)
                    {
                        for (int k = 0; k < dependencyCnt; k++)
                        {
                            string savePath = $"{ResourcesHotUpdateManager.Instance.HotUpdatePath}/{dependencies[k]}";
                            bool isPathIn = false;
                            for (int l = 0; l < resChecks.Count; l++)
                            {
                                // A dependency is skipped when an entry with the same save path is
                                // already listed: if bundle A depends on B and C and B is already
                                // listed, only C is added.
                                if (resChecks[l].savePath.Equals(savePath))
                                {
                                    isPathIn = true;
                                    break;
                                }
                            }

                            if (!isPathIn)
                            {
                                ResourcesHotCheckMsg dependencyMsg = new ResourcesHotCheckMsg();
                                dependencyMsg.fileName = dependencies[k];
                                dependencyMsg.relativePath = $"/{dependencies[k]}";
                                dependencyMsg.savePath = savePath;
                                dependencyMsg.ResourcesType = 1;
                                resChecks.Add(dependencyMsg);
                            }

                        }
                    }
                }
            }
        }

        // Count taken after expansion, so dependency entries are checked and downloaded too.
        int resCnt = resChecks.Count;

        for (int i = 0; i < resCnt; i++)
        {
            // MD5 codes are looked up only for files missing locally, and the download item uses
            // them to verify the package.
            resChecks[i].LocalFileExists = ResourcesHotUpdateManager.Instance.CheckLocalResourcesExists(resChecks[i].savePath);
            if (!resChecks[i].LocalFileExists)
            {
                string scriptableObjectMD5Info = ResourcesHotUpdateManager.Instance.GetResourcesMD5Code(resChecks[i].relativePath);
                resChecks[i].MD5 = scriptableObjectMD5Info;
            }
        }

        _downloadItems = new List<ResourcesHotUpdateDownloadItem>();
        _downTotal = 0;
        bool waitCopy = false;
        for (int i = 0; i < resCnt; i++)
        {
            if (!resChecks[i].LocalFileExists)
            {
                // The finish callback is attached here, and DownLoadHotResource calls
                // BeginDownload on the item at the head of the list.
                ResourcesHotUpdateDownloadItem downloadItem = ResourcesHotUpdateManager.Instance.DownloadLocalHotResources(resChecks[i].fileName.ToLower(), resChecks[i].relativePath, resChecks[i].savePath);
                downloadItem.PackageMD5 = resChecks[i].MD5;
                downloadItem.CheckMD5Code = true;
                downloadItem.FinishCallback += HotResourcesDownLoadFinishCallBack;
                _downloadItems.Add(downloadItem);
                waitCopy = true;
            }
        }

        // _downTotal stays fixed during the download and is used for the progress numbers
        // broadcast later.
        _downTotal = _downloadItems.Count;
        resChecks.Clear();

        yield return DownLoadHotResource();

        // Broadcast even when nothing needed downloading.
        BroadcastManager.Broadcast(EBROADCASTEVENT.HOT_RESOURCES_DOWNLOAD_FINISH);

        // 留时间给geteditormanifest
        if (waitCopy)
            yield return new WaitForSeconds(1);

        yield return null;
    }

    /// <summary>
    /// Shared by the download coroutine and the alert callbacks: the index of the downloading item,
    /// whether the network allows downloading, whether the user agreed to mobile data, seconds
    /// waited, and whether the slow-network alert is open.
    /// </summary>
    int curDownLoadResIndex = 0;
    bool netWorkAbleToLoad = false;
    bool mobileTipShow = false;
    float loadWaitTime = 0;
    bool quitAlertShow = false;

    /// <summary>
    /// First waits until the network allows downloading (checked every 3 seconds), then starts the
    /// head item and ticks every half second until the queue is empty. The finish callback starts
    /// each next item.
    /// </summary>
    IEnumerator DownLoadHotResource()
    {
        if (_downloadItems == null)
            yield break;
        if (_downloadItems.Count == 0)
            yield break;

        BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING);

        curDownLoadResIndex = 0;
        netWorkAbleToLoad = false;
        mobileTipShow = false;
        ENETWORKTYPE lastNetWorkType = DeviceManager.Instance.CheckNetworkState();
        // The current type is passed as both arguments to evaluate the network once at the start;
        // this either allows downloading or shows the matching alert.
        DownLoadingNetWorkChanged(lastNetWorkType, lastNetWorkType);
        while (!netWorkAbleToLoad)
        {
            yield return new WaitForSeconds(3);
            ENETWORKTYPE currentType = DeviceManager.Instance.CheckNetworkState();
            XMDebug.Log("检查网络状态 >>>>>>>>>>>>>", netWorkAbleToLoad, currentType);

            DownLoadingNetWorkChanged(lastNetWorkType, currentType);
            lastNetWorkType = currentType;
        }

        if (_downloadItems[curDownLoadResIndex] != null)
        {
            _downloadItems[curDownLoadResIndex].BeginDownload();
            // Progress is total and current position counted from 1: with 5 items in total and 3
            // still queued, 5 - 3 + 1 = 3.
            BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING_PROGRESS, _downTotal, _downTotal - _downloadItems.Count + 1);
        }

        loadWaitTime = 0;
        quitAlertShow = false;
        var waitFor = new WaitForSeconds(0.5f);
        // The loop also runs while the slow-network alert is open. Time is counted only while
        // downloading is allowed, so 180 seconds takes 360 ticks with a usable network.
        while (_downloadItems.Count > 0 || quitAlertShow)
        {
            XMDebug.Log("检查下载超时 >>>>>>>>>>>>>", loadWaitTime, netWorkAbleToLoad);
            if (netWorkAbleToLoad)
                loadWaitTime += 0.5f;
            if (loadWaitTime >= loadWaitTimeout && !quitAlertShow)
            {
                quitAlertShow = true;
                AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("退 出", () =>
                {
                    StopDownLoadHotResource();
                    QuitStep();
                }, true);
                // Continue restarts the head item from a stopped state and resets the timer so the
                // alert can appear again after another 180 seconds.
                AlertBtnInfo alertBtnInfo2 = new AlertBtnInfo("继续下载", () =>
                {
                    ResetLoadWaitTime();
                    netWorkAbleToLoad = true;
                    quitAlertShow = false;
                    if (_downloadItems.Count > 0 && _downloadItems[curDownLoadResIndex] != null)
                    {
                        _downloadItems[curDownLoadResIndex].StopDownload();
                        _downloadItems[curDownLoadResIndex].BeginDownload();
                        BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING_PROGRESS, _downTotal, _downTotal - _downloadItems.Count + 1);
                    }
                }, true);
                List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                btnInfoList.Add(alertBtnInfo1);
                btnInfoList.Add(alertBtnInfo2);
                Alert.Show("当前网络不佳，请检查你的网络设置\r\n是否继续下载", "", btnInfoList);
            }
            yield return waitFor;
        }


    }

    /// <summary>
    /// Clears the alert flag and resets the timer only when it has reached the timeout; a timer
    /// below 180 keeps counting.
    /// </summary>
    void ResetLoadWaitTime()
    {
        if (quitAlertShow)
            quitAlertShow = false;
        if (loadWaitTime >= loadWaitTimeout)
            loadWaitTime = 0;
    }

    /// <summary>
    /// Each item's finish callback is removed before it is stopped, so these items no longer call
    /// back into this controller; clearing the list empties the queue that DownLoadHotResource
    /// waits on.
    /// </summary>
    void StopDownLoadHotResource()
    {
        foreach (ResourcesHotUpdateDownloadItem item in _downloadItems)
        {
            item.FinishCallback = null;
            item.StopDownload();
        }
        _downloadItems.Clear();
    }


    /// <summary>
    /// Public progress for the item downloading now, as read/total: 512 of 2048 bytes gives 0.25.
    /// It returns 0 with both outputs 0 when the queue is empty or the total length is still 0.
    /// </summary>
    public float GetDownloadProgress(out long readLength, out long totalLength)
    {
        readLength = 0;
        totalLength = 0;

        if (_downloadItems.Count > 0 && _downloadItems[curDownLoadResIndex] != null && _downloadItems[curDownLoadResIndex].TotalLength != 0)
        {
            readLength = _downloadItems[curDownLoadResIndex].ReadLength;
            totalLength = _downloadItems[curDownLoadResIndex].TotalLength;
            return (float)_downloadItems[curDownLoadResIndex].ReadLength / (float)_downloadItems[curDownLoadResIndex].TotalLength;
        }
        return 0;
    }

    /// <summary>
    /// On losing the network it aborts word card requests and stops all hot downloads; on mobile
    /// data it stops them unless the data switch is on and the user has already agreed.
    /// </summary>
    private void OnDownLoadingNetWorkChanged(ENETWORKTYPE currentType)
    {
        if (currentType == ENETWORKTYPE.NONE)
        {
            // 取消下载
            foreach (var item in wordcardHttpHandles)
            {
                item.Abort();
            }
            foreach (ResourcesHotUpdateDownloadItem item in _downloadItems)
            {
                item.StopDownload();
            }
        }
        else if (currentType == ENETWORKTYPE.G3_4)
        {
            if (!ProxyPlayer.Instance.NetDataSwitch || !mobileTipShow)
            {
                foreach (ResourcesHotUpdateDownloadItem item in _downloadItems)
                {
                    item.StopDownload();
                }
            }
        }
    }

    /// <summary>
    /// Sets netWorkAbleToLoad from the current network type. No network shows a retry alert, and
    /// Retry checks Application.internetReachability rather than DeviceManager. Mobile data
    /// proceeds if the data switch is on or the user already agreed, and otherwise asks. Wifi
    /// proceeds and closes any alert. Other types leave the flag as it was.
    /// </summary>
    private void DownLoadingNetWorkChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        if (currentType == ENETWORKTYPE.NONE)
        {
            netWorkAbleToLoad = false;
            AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("重试", () =>
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    ResetLoadWaitTime();
                    netWorkAbleToLoad = true;
                    UIManager.Instance.CloseUI(EUITYPE.Alert);
                }
                else
                {
                    Toast.Show("网络连接失败，请重试");
                }
            }, true);
            List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
            btnInfoList.Add(alertBtnInfo1);
            Alert.Show("当前网络不可用，请检查网络设置\r\n请确保网络通畅后重试", "", btnInfoList);
        }
        else if (currentType == ENETWORKTYPE.G3_4)
        {
            if (ProxyPlayer.Instance.NetDataSwitch || mobileTipShow)
            {
                netWorkAbleToLoad = true;
            }
            else
            {
                AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("取 消", () =>
                {
                    StopDownLoadHotResource();
                    QuitStep();
                }, true);
                AlertBtnInfo alertBtnInfo2 = new AlertBtnInfo("继 续", () =>
                {
                    ResetLoadWaitTime();
                    netWorkAbleToLoad = true;
                    // Agreeing once is remembered in mobileTipShow, so later mobile checks during
                    // this download go ahead without asking.
                    mobileTipShow = true;
                }, true);


                List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                btnInfoList.Add(alertBtnInfo1);
                btnInfoList.Add(alertBtnInfo2);
                Alert.Show("您正在使用运营商网络\n是否继续使用？", "", btnInfoList);
            }

        }
        else if (currentType == ENETWORKTYPE.Wifi)
        {
            netWorkAbleToLoad = true;
            UIManager.Instance.CloseUI(EUITYPE.Alert);
        }
    }

    /// <summary>
    /// Runs after each download item finishes. On success the item leaves the queue and the next
    /// head starts, unless the user must first agree to mobile data. On failure a retry alert is
    /// shown when there is no network or the item has failed more than 5 times; otherwise the same
    /// item restarts on wifi, or the mobile-data check runs.
    /// </summary>
    private void HotResourcesDownLoadFinishCallBack(ResourcesHotUpdateDownloadItem item)
    {
        ENETWORKTYPE currentType = DeviceManager.Instance.CheckNetworkState();
        if (item.DownLoadSuccess)
        {
            _downloadItems.Remove(item);
            // The mobile prompt is routed through OnTipMobileDownResource; since neither the
            // switch nor the agreement is set here, it takes the branch that stops the queue and
            // asks.
            if (currentType == ENETWORKTYPE.G3_4 && !ProxyPlayer.Instance.NetDataSwitch && !mobileTipShow)
            {
                OnTipMobileDownResource(item);
            }
            else
            {
                if (_downloadItems.Count > 0 && _downloadItems[curDownLoadResIndex] != null)
                {
                    _downloadItems[curDownLoadResIndex].BeginDownload();
                    BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING_PROGRESS, _downTotal, _downTotal - _downloadItems.Count + 1);
                }
            }
        }
        else
        {
            if (currentType == ENETWORKTYPE.NONE || item.FailTimes > 5)
            {
                netWorkAbleToLoad = false;
                AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("重试", () =>
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        ResetLoadWaitTime();
                        netWorkAbleToLoad = true;
                        UIManager.Instance.CloseUI(EUITYPE.Alert);
                        // The head is stopped before it is restarted, so a retry always begins
                        // from a stopped download.
                        if (_downloadItems.Count > 0 && _downloadItems[curDownLoadResIndex] != null)
                        {
                            _downloadItems[curDownLoadResIndex].StopDownload();
                            _downloadItems[curDownLoadResIndex].BeginDownload();
                            BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING_PROGRESS, _downTotal, _downTotal - _downloadItems.Count + 1);
                        }
                    }
                    else
                    {
                        Toast.Show("网络连接失败，请重试");
                    }
                }, false);
                List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                btnInfoList.Add(alertBtnInfo1);
                Alert.Show("当前网络不可用，请检查网络设置\r\n请确保网络通畅后重试", "", btnInfoList);
            }
            else if (currentType == ENETWORKTYPE.Wifi)
            {
                netWorkAbleToLoad = true;
                item.BeginDownload();
            }
            else if (currentType == ENETWORKTYPE.G3_4)
            {
                OnTipMobileDownResource(item);
            }
        }
    }

    /// <summary>
    /// With mobile data allowed it restarts the given item at once; otherwise it stops every queued
    /// item and asks. Continue resumes at the head of the queue, and Cancel clears the queue and
    /// quits.
    /// </summary>
    void OnTipMobileDownResource(ResourcesHotUpdateDownloadItem item)
    {
        if (ProxyPlayer.Instance.NetDataSwitch || mobileTipShow)
        {
            netWorkAbleToLoad = true;
            item.BeginDownload();
        }
        else
        {
            foreach (ResourcesHotUpdateDownloadItem downloadItem in _downloadItems)
            {
                downloadItem.StopDownload();
            }
            AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("取 消", () =>
            {
                StopDownLoadHotResource();
                QuitStep();
            }, true);
            AlertBtnInfo alertBtnInfo2 = new AlertBtnInfo("继 续", () =>
            {
                ResetLoadWaitTime();
                netWorkAbleToLoad = true;
                mobileTipShow = true;
                if (_downloadItems.Count > 0 && _downloadItems[curDownLoadResIndex] != null)
                {
                    _downloadItems[curDownLoadResIndex].BeginDownload();
                    BroadcastManager.Broadcast(EBROADCASTEVENT.TOPIC_DOWNLOADING_PROGRESS, _downTotal, _downTotal - _downloadItems.Count + 1);
                }
            }, true);

            List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
            btnInfoList.Add(alertBtnInfo1);
            btnInfoList.Add(alertBtnInfo2);
            Alert.Show("您正在使用运营商网络\n是否继续使用？", "", btnInfoList);
        }
    }

    /// <summary>
    /// Loads the step prefab's bundle with the intent as the callback parameter, and loads the step
    /// BGM in parallel for non-video steps. It then waits until ResourceLoadDone is set by
    /// TopicStepLoadDone, by one of its audio callbacks or by the video retry alert.
    /// </summary>
    IEnumerator LoadStepResource(GameIntent intent)
    {
        BroadcastManager.Broadcast(EBROADCASTEVENT.STEP_LOAD_START);

        AssetItem assetItem = null;
        AssetItem assetItemBGM = null;
        string[] gameobjectNames = new string[] { intent.StepData.PrefabName };
        assetItem = new AssetItem(intent.StepData.AssetBundleName, gameobjectNames);
        assetItem.SetHotUpdate().SetFinishCallBack(TopicStepLoadDone, intent);
        // Cleared before the load starts, so the wait below ends only when this load sets it.
        intent.ResourceLoadDone = false;
        ResourcesManager.Instance.Load(assetItem);

        if (intent.StepData.Type != ETOPICSTEP_TYPE.Classroom && intent.StepData.Type != ETOPICSTEP_TYPE.FunAnimation)
        {
            string[] gameobjectNames1 = new string[] { "BGM_Step" };
            assetItemBGM = new AssetItem("audio/bgm", gameobjectNames1);
            assetItemBGM.SetHotUpdate().SetFinishCallBack(BGMLoadDone);

            ResourcesManager.Instance.Load(assetItemBGM);
        }
        while (!intent.ResourceLoadDone)
        {
            yield return waitForFixedUpdate;
        }

        SetCanvasScaler(intent.StepData);
        stopwatch.Stop();
        // The time logged covers the period from BeginStep to this point, including any downloads.
        XMDebug.Log(XMDebug.COLOR.CYAN, CurrentGameIntent.StepData.Id, "加载时间", stopwatch.ElapsedMilliseconds + "ms");

        BroadcastManager.Broadcast(EBROADCASTEVENT.STEP_LOAD_END);
        yield return null;
    }

    /// <summary>
    /// Creates the step object from the loaded bundle and sets up its StepBase from the step data.
    /// Each branch for a step type decides when ResourceLoadDone becomes true: at once, or after a
    /// guide clip finishes loading.
    /// </summary>
    void TopicStepLoadDone(AssetItem item)
    {
        if (item == null) return;
        if (item.AssetStage == EASSETSTAGE.DONE)
        {
            //不使用 ResourcesManager.Instance.Instantiate()方法做实例化处理
            GameIntent intent = null;
            // This is the intent that LoadStepResource passed to SetFinishCallBack.
            var customParam = item.CurrentCustomParameter1();
            if (customParam != null)
                intent = (GameIntent)customParam;

            if (intent != null)
            {
                GameObject topicStepGO = GameObject.Instantiate(((GameObject)item.AssetObjectDic[intent.StepData.PrefabName]), transform);
                GameObjectTool.ReplaceNameWithoutClone(topicStepGO);
                topicStepGO.transform.SetParent(this.transform);
                StepBase stepCom = topicStepGO.GetComponent<StepBase>();
                // When the prefab has no StepBase, a component is added whose type name is the
                // prefab name, through Type.GetType.
                if (stepCom == null) stepCom = (StepBase)topicStepGO.AddComponent(Type.GetType(intent.StepData.PrefabName));

                intent.StepRoot = topicStepGO;
                intent.StepComponent = stepCom;
                intent.StepComponent.StepId = intent.StepData.Id;
                intent.StepComponent.HadPassed = intent.StepData.HadPassed();
                intent.StepComponent.SetCourseType(CurrentGameIntent.TopicData.StepType);
                intent.StepComponent.LastQuestion = intent.StepData.IsLastStepOfTopic();
                if (intent.StepData.Type == ETOPICSTEP_TYPE.PlayWithMe)
                {
                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    stepCom.wordCardType = CurrentGameIntent.StepData.GetWordCardType();
                    // Word, sentence or letter cards decide which group of the topic the step
                    // practises; the same mapping appears in the SpellWithMe, ReStudy and
                    // PracticeStep branches.
                    switch (stepCom.wordCardType)
                    {
                        case WordCardType.WordCard:
                            stepCom.StepGroup = intent.TopicData.WordGroup;
                            break;
                        case WordCardType.Sentence:
                            stepCom.StepGroup = intent.TopicData.SentenceGroup;
                            break;
                        case WordCardType.Letter:
                        stepCom.StepGroup = intent.TopicData.LetterGroup;
                            break;
                    }
                    if (stepCom.guideStartAudioClip == null)
                    {
                        PlayWithMeStep pwm = (PlayWithMeStep)stepCom;
                        // Random.Range with int arguments excludes the upper bound, so random is 0
                        // or 1 and picks one of two guide clips; Sound options use the Look clips
                        // and all others use the Listen clips.
                        int random = UnityEngine.Random.Range(0, 2);
                        string guideAudioName;
                        if (pwm.optionType == OptionType.Sound)
                        {
                            guideAudioName = (random == 0) ? "ALookGuide1" : "ALookGuide2"; 
                        }
                        else
                        {
                            guideAudioName = (random == 0) ? "AListenGuide1" : "AListenGuide2";
                        }

                        AssetItem assetItemAudioClip = new AssetItem("audio/stepguide", new string[] { guideAudioName.ToLower()});
                        // For this step type the flag is set only in this callback, after the clip
                        // is stored and its bundle unloaded.
                        assetItemAudioClip.SetHotUpdate().SetFinishCallBack(asset =>
                        {
                            if (asset.AssetStage == EASSETSTAGE.DONE)
                            {
                                AudioClip ac = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[0]];
                                stepCom.guideStartAudioClip = ac;
                                ResourcesManager.Instance.UnLoad(asset);

                                intent.ResourceLoadDone = true;
                            }
                        });
                        ResourcesManager.Instance.Load(assetItemAudioClip);
                    }
                    else
                    {
                        intent.ResourceLoadDone = true;
                    }

                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.SayWithMe)
                {
                    if (stepCom.guideStartAudioClip == null)
                    {
                        // SayWithMe falls back to a guide clip built into Resources instead of a
                        // bundle.
                        stepCom.guideStartAudioClip = Resources.Load<AudioClip>("Audio/GuideAudioDefault");
                    }

                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    intent.ResourceLoadDone = true;

                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.Classroom|| intent.StepData.Type== ETOPICSTEP_TYPE.FunAnimation)
                {
                    VideoStep videoStep = (VideoStep)stepCom;
                    // Backslashes become forward slashes before the step folder is appended: a
                    // base of a\b gives a/b/step/, and the first resource name is combined onto
                    // it.
                    string savePath = ResourcesHotUpdateManager.Instance.GetVideoUrl().Replace("\\", "/") + "/step/";
                    string videoUrl = Path.Combine(savePath, intent.StepData.ResourceNames[0]);
                    XMDebug.Log(videoUrl);
                    // With no network the video is prepared, and the load marked done, only when
                    // Retry finds the network back.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        AlertBtnInfo alertBtnInfo1 = new AlertBtnInfo("重试", () =>
                        {
                            if (Application.internetReachability != NetworkReachability.NotReachable)
                            {
                                UIManager.Instance.CloseUI(EUITYPE.Alert);
                                videoStep.PrepareForUrl(videoUrl);
                                intent.ResourceLoadDone = true;
                            }
                            else
                            {
                                Toast.Show("网络连接失败，请重试");
                            }
                        }, false);
                        List<AlertBtnInfo> btnInfoList = new List<AlertBtnInfo>();
                        btnInfoList.Add(alertBtnInfo1);
                        Alert.Show("当前网络不可用，请检查网络设置\r\n请确保网络通畅后重试", "", btnInfoList);
                    }
                    else
                    {
                        videoStep.PrepareForUrl(videoUrl);
                        intent.ResourceLoadDone = true;
                    }

                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.WriteWithMe)
                {
                    ((WriteWithMeStep)stepCom).SetSkinAssetName(intent.StepData.ResourceNames[0]);
                    // Previous answer scores are passed on only when an earlier record exists and
                    // has at least one score.
                    if (CurrentGameIntent.lastArchiveStep != null)
                    {
                        int[] answersScore = CurrentGameIntent.lastArchiveStep.GetArchiveAnswersScore();
                        if (answersScore != null && answersScore.Length > 0)
                        {
                            ((WriteWithMeStep)stepCom).SetLastQuestionScroe(answersScore);
                        }
                    }
                    intent.ResourceLoadDone = true;
                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.SpellWithMe)
                {
                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    stepCom.wordCardType = CurrentGameIntent.StepData.GetWordCardType();
                    switch (stepCom.wordCardType)
                    {
                        case WordCardType.WordCard:
                            stepCom.StepGroup = intent.TopicData.WordGroup;
                            break;
                        case WordCardType.Sentence:
                            stepCom.StepGroup = intent.TopicData.SentenceGroup;
                            break;
                        case WordCardType.Letter:
                            stepCom.StepGroup = intent.TopicData.LetterGroup;
                            break;
                    }

                    if (stepCom.guideStartAudioClip == null)
                    {
                        AssetItem assetItemAudioClip = new AssetItem("audio/stepguide", new string[] { "ALookGuide1" });
                        assetItemAudioClip.SetHotUpdate().SetFinishCallBack(asset =>
                        {
                            if (asset.AssetStage == EASSETSTAGE.DONE)
                            {
                                AudioClip ac = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[0]];
                                stepCom.guideStartAudioClip = ac;
                                ResourcesManager.Instance.UnLoad(asset);

                                intent.ResourceLoadDone = true;
                            }
                        });
                        ResourcesManager.Instance.Load(assetItemAudioClip);
                    }
                    else
                    {
                        intent.ResourceLoadDone = true;
                    }

                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.ReStudy)
                {
                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    stepCom.wordCardType = CurrentGameIntent.StepData.GetWordCardType();
                    switch (stepCom.wordCardType)
                    {
                        case WordCardType.WordCard:
                            stepCom.StepGroup = intent.TopicData.WordGroup;
                            break;
                        case WordCardType.Sentence:
                            stepCom.StepGroup = intent.TopicData.SentenceGroup;
                            break;
                        case WordCardType.Letter:
                            stepCom.StepGroup = intent.TopicData.LetterGroup;
                            break;
                    }
                    intent.ResourceLoadDone = true;
                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.PracticeStep)
                {
                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    stepCom.PartSubjectNum = intent.StepData.PartSubjectNum;
                    stepCom.wordCardType = CurrentGameIntent.StepData.GetWordCardType();
                    switch (stepCom.wordCardType)
                    {
                        case WordCardType.WordCard:
                            stepCom.StepGroup = intent.TopicData.WordGroup;
                            break;
                        case WordCardType.Sentence:
                            stepCom.StepGroup = intent.TopicData.SentenceGroup;
                            break;
                        case WordCardType.Letter:
                            stepCom.StepGroup = intent.TopicData.LetterGroup;
                            break;
                    }
                    intent.ResourceLoadDone = true;

                }
                else if (intent.StepData.Type == ETOPICSTEP_TYPE.ReviewStep)
                {
                    stepCom.LastArchiveScore = intent.StepData.GetStepScore();
                    stepCom.PartSubjectNum = intent.StepData.PartSubjectNum;
                    intent.ResourceLoadDone = true;
                }
            }
            else
            {
                Debug.LogError(("关卡启动流程执行失败 LoadStepDone can't find  intent"));
            }
            // The bundle is unloaded once the object has been created from it.
            ResourcesManager.Instance.UnLoad(item);
        }
        else
        {
            Debug.LogError("关卡资源加载失败 path = " + item.AssetBundleName);
        }
    }

    /// <summary>
    /// Stores the clip as the player's current BGM and plays it; a bundle without a BGM_Step entry
    /// is unloaded without playing anything.
    /// </summary>
    void BGMLoadDone(AssetItem item)
    {
        if (item == null) return;
        if (item.AssetStage == EASSETSTAGE.DONE)
        {
            if (item.AssetObjectDic.TryGetValue("BGM_Step", out UnityEngine.Object go))
            {
                ProxyPlayer.Instance.curBGM = go as AudioClip;
                AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
            }

            ResourcesManager.Instance.UnLoad(item);
        }
        else
        {
            Debug.LogError("背景音乐加载失败 " + item.AssetBundleName);
        }
    }


    /// <summary>
    /// Per-step state shared by every stage: topic and step data, generated questions, archive
    /// records, and the instantiated step object and its component.
    /// </summary>
    class GameIntent
    {
        public TopicData TopicData;
        public TopicStepData StepData;
        public QuestionForStep Questions;
        public ArchiveTopic ArchiveTopic;
        public ArchiveTopicStep ArchiveStep;
        public ArchiveTopicStep lastArchiveStep;
        public GameObject StepRoot;
        public StepBase StepComponent;
        /// <summary>
        /// Set by the load callbacks and polled by LoadStepResource.
        /// </summary>
        public bool ResourceLoadDone = false;

        public GameIntent(TopicStepData topicStepData)
        {
            this.StepData = topicStepData;
        }

        /// <summary>
        /// Video step types get no questions, which leaves Questions null. PlayWithMe, PracticeStep
        /// and ReviewStep also get a pool of wrong options made of this topic's words plus those of
        /// the one and two topics before it in the course.
        /// </summary>
        public void InitQuestion()
        {
            if (StepData.Type == ETOPICSTEP_TYPE.Classroom|| StepData.Type == ETOPICSTEP_TYPE.FunAnimation)
            {
                return;
            }
            Questions = new QuestionForStep();
            StepData.InitContainWordData();
            if (StepData.Type == ETOPICSTEP_TYPE.PlayWithMe || StepData.Type == ETOPICSTEP_TYPE.PracticeStep || StepData.Type == ETOPICSTEP_TYPE.ReviewStep)
            {
                if (TopicData != null)
                {
                    CoursesData curCourses = ProxyLesson.Instance.GetBelongCourses(TopicData.Id);
                    WordCardData[] wrongOptionThis;

                    // Finds this topic in the course's topic order and returns the one lastIndex
                    // places earlier, or null when the topic is not found or the offset goes
                    // before the first: with topics T0, T1, T2 and current T1, an offset of 1
                    // gives T0 and 2 gives null.
                    TopicData GetLastTopic(int lastIndex)
                    {
                        TopicData _ld = null;
                        for (int i = 0; i < curCourses.Topics.Length; i++)
                        {
                            if (curCourses.Topics[i].Id == this.TopicData.Id)
                            {
                                int lstIndex = i - lastIndex;
                                if (lstIndex < 0)
                                {
                                    break;
                                }
                                else
                                {
                                    _ld = curCourses.Topics[lstIndex];
                                    break;
                                }

                            }
                        }
                        return _ld;
                    }
                    TopicData _lastTopic = GetLastTopic(1);
                    TopicData _lastLastTopic = GetLastTopic(2);
                    if (_lastTopic == null && _lastLastTopic == null)
                    {
                        // With no earlier topics the pool is only this topic's words.
                        wrongOptionThis = this.TopicData.StepWordDatas;
                    }
                    else
                    {
                        int la = _lastTopic == null ? 0 : _lastTopic.StepWordDatas.Length;
                        int lla = _lastLastTopic == null ? 0 : _lastLastTopic.StepWordDatas.Length;

                        // Sizes are added and the words copied in order: 4 current, 3 previous and
                        // 5 before that give an array of 12, with copies starting at 0, 4 and 7.
                        wrongOptionThis = new WordCardData[this.TopicData.StepWordDatas.Length + la + lla];
                        this.TopicData.StepWordDatas.CopyTo(wrongOptionThis, 0);
                        if (la > 0)
                        {
                            _lastTopic.StepWordDatas.CopyTo(wrongOptionThis, this.TopicData.StepWordDatas.Length);
                            // An offset of 2 can only resolve when an offset of 1 also does, so
                            // checking lla inside la keeps every copy.
                            if (lla > 0)
                            {
                                _lastLastTopic.StepWordDatas.CopyTo(wrongOptionThis, this.TopicData.StepWordDatas.Length + la);
                            }
                        }
                    }
                    Questions.SetWrongOption(wrongOptionThis);
                }
            }
            Questions.CreateQuestion(StepData);
        }

        /// <summary>
        /// Yields the question resource preparation when questions exist; for video steps it ends
        /// at once.
        /// </summary>
        public IEnumerator PrepareQuestionResource()
        {
            if (Questions != null)
                yield return Questions.PrepareQuestionResource();
            else
            {
                yield break;
            }
                
        }

        /// <summary>
        /// Review lessons take the topic from the manager's wait list, so records of several review
        /// steps build up on one ArchiveTopic until SaveArchive saves them together. A new topic
        /// record is created when none exists. lastArchiveStep is read after the step record is
        /// created, and SaveArchive and the WriteWithMe setup read previous scores from it.
        /// </summary>
        public void InitArchive()
        {
            if (TopicData != null)
            {
                //复习课的复习数据可能不止一个。所以从等列表里面获取
                if (TopicData.StepType == STEP_TYPE.Review)
                {
                    ArchiveTopic = ArchiveManager.Instance.GetWaitSaveTopic(TopicData.Id);
                }
                else
                {
                    ArchiveTopic = ArchiveManager.Instance.GetArchiveTopic(TopicData.Id);
                }

                if (ArchiveTopic == null)
                {
                    ArchiveTopic = ArchiveManager.Instance.CreateArchiveTopic(TopicData.Id);
                }

                ArchiveStep = ArchiveTopic.CreateArchiveStepById(StepData.Id);
                lastArchiveStep = ArchiveTopic.GetArchiveStepById(StepData.Id);
            }
        }
    }
}

/*
 * A review step that runs a quiz through the PartBase found among its children and scores it by
 * how many answers were right. BeginStep opens the ReviewStep UI, passes the part its questions
 * and callbacks, and starts it. The part reports each correct answer through a callback that
 * increments CorrectSubjectCout. CalculateScore then maps that count to a configured score range.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityFramework;
using XLua;

public class ReviewStep : StepBase
{
    public QuestionData[] questionDatas;
    /// <summary>
    /// 当前题目编号
    /// </summary>
    public int CurSubject { get; private set; }
    /// <summary>
    /// 答对题目数
    /// </summary>
    public int CorrectSubjectCout { get; private set; }

    public override void Start()
    {
        // Set before base.Start so it is already in place while base.Start runs.
        gameType = ETOPICSTEP_TYPE.ReviewStep;
        base.Start();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    public override void BeginStep()
    {
        base.BeginStep();
        UIIntent intent = new UIIntent(EUITYPE.ReviewStep);
        intent.PutExtra("isSpecialProgress", isSpecialProgress);
        intent.PutExtra("CurSubject", CurSubject);
        // SubjectLen reads questionDatas.Length, so questionDatas must not be null by this point.
        intent.PutExtra("SubjectLen", questionDatas.Length);
        intent.PutExtra("HadPassed", HadPassed);
        intent.PutExtra("stepType", stepType);
        intent.PutExtra("stepId", StepId);
        UIManager.Instance.OpenUI(intent);
        TransState(StateType.Init);
        this.TransState(StateType.IntoScene);

        // The step's part asks its questions and answers into the step; its end saves the step.
        PartBase part = GetComponentInChildren<PartBase>();
        part.gameType = gameType;
        part.StepId = StepId;
        part.questionDatas = questionDatas;
        part.SetSaveAnswerHandle(SaveAnswer);
        part.SetOperationHandel(SetHandelAble);
        part.SetNoOperationCutDownHandel(NoOperationCutDown);
        part.SetQuitHandel(SaveArchive);
        part.SetCorrectSubjectHandle(() => CorrectSubjectCout++);
        part.BeginPart(PartSubjectNum[0]);
    }

    protected override void InitData()
    {
        questionDatas = GetQuestionData();
        // Resets the right-answer count each time the data is reloaded.
        CorrectSubjectCout = 0;
    }

    /// <summary>
    /// As Play with me: the score range of the count of right answers; a previous score inside it is kept.
    /// </summary>
    protected override void CalculateScore()
    {
        base.CalculateScore();
        if (!ConfigurationManager.Instance.scoreRangeDatas.ContainsKey(questionDatas.Length))
        {
            XMDebug.LogError("配置表错误，找不到总题目数据 >>>", questionDatas.Length);
            return;
        }
        // Range is indexed by the number of right answers; e.g. with 10 questions and 7 right,
        // Range[7] of the 10-question entry is used, and a last archived score inside it is kept
        // instead of a random one.
        ScoreRange range = ConfigurationManager.Instance.scoreRangeDatas[questionDatas.Length].Range[CorrectSubjectCout];
        stepScore = LastArchiveScore >= range.start && LastArchiveScore <= range.end ? LastArchiveScore : UnityEngine.Random.Range(range.start, range.end);
        XMDebug.Log("总得分", stepScore);
    }

    public override void Release()
    {
        base.Release();
        UIManager.Instance.CloseUI(EUITYPE.ReviewStep, null);
    }

    //播放通过动画
    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        // The step finishes as soon as the base animation ends, with no extra wait.
        FinishStep();
        yield return null;
    }
}

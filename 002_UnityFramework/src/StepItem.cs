/*
 * Base MonoBehaviour for one button in the step chooser; one item can hold one or more
 * TopicStepData. Init wires the enter button and the UI_HANDLEABLE broadcast, and SetStep stores
 * the data and the chooser. Subclasses then call SetState and the helpers here to work out passed
 * status, star count and whether entry is allowed. OnDestroy removes the listeners Init added, so
 * the two must be paired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class StepItem : UnityEngine.MonoBehaviour
{
    public Button enterBtn;
    protected LessonStepChoose LessonStepChoose;
    /// <summary>
    /// Filled by subclasses and read by index, so the array must be set before any SetState that
    /// uses it.
    /// </summary>
    protected UnityEngine.Sprite[] SpriteRess;

    /// <summary>
    /// Starts true and follows every UI_HANDLEABLE broadcast; subclasses check it before acting on
    /// a click.
    /// </summary>
    protected bool _handleAble = true;

    protected ItemState CurStepState;

    /// <summary>
    /// Every helper reads StepDatas[0], so SetStep must be given at least one entry before any of
    /// them run.
    /// </summary>
    protected TopicStepData[] StepDatas;

    /// <summary>
    /// Must be called once before the item is used; unlike TopicItem, it is not called from Awake.
    /// </summary>
    public virtual void Init()
    {

        enterBtn.onClick.AddListener(OnClick);
        BroadcastManager.AddListener<bool>(Constants.UI_HANDLEABLE, SetHandleAble);

    }

    public virtual void SetStep(LessonStepChoose lessonStepChoose, params TopicStepData[] datas)
    {
        this.LessonStepChoose = lessonStepChoose;
        StepDatas = null;
        StepDatas = datas;
    }
    public TopicStepData[] GetStepDatas()
    {
        return StepDatas;
    }
    protected virtual void OnDestroy()
    {
        SpriteRess = null;
        StepDatas = null;
        enterBtn.onClick.RemoveListener(OnClick);
        BroadcastManager.RemoveListener<bool>(Constants.UI_HANDLEABLE, SetHandleAble);
    }

    protected virtual void SetState(ItemState state) {
        CurStepState = state;
    }

    /// <summary>
    /// 该Item是否通过
    /// </summary>
    /// <returns></returns>
    public bool IsPassed()
    {
        // With several steps every one must be passed; a single step just reports its own status.
        if(StepDatas.Length>1)
        {
            for (int i = 0; i < StepDatas.Length; i++)
            {
                if(!StepDatas[i].HadPassed())
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            return StepDatas[0].HadPassed();
        }
    }

    /// <summary>
    /// 获得Item的星星数量 最多5颗 分数按比例 转换
    /// </summary>
    /// <returns></returns>
    protected float GetStarNum(params TopicStepData[] datas)
    {
        float starScore = 0f;
        //一个Item对应多种模式
        if (datas.Length>1)
        {
            // With several steps, each archive's history star score is summed and then averaged;
            // for example, scores 80 and 60 give 70.
            TopicData topicData = datas[0].BelongTopic;

            for (int i = 0; i < datas.Length; i++)
            {
                starScore += topicData.GetTopicStepArchive(datas[i].Id).HistoryStarScore;
            }
            starScore /= datas.Length;
        }
        else
        {
            // A missing archive leaves the score at 0.
            if (datas[0].BelongTopic.GetTopicStepArchive(datas[0].Id) != null)
                starScore = datas[0].BelongTopic.GetTopicStepArchive(datas[0].Id).HistoryStarScore;
        }

        //根据starScore 的区间 得到星星数量
        float originStarNum = 0f;
        // The first StarRange entry whose inclusive start–end range holds the score gives the star
        // count as its key; with no match the count stays 0.
        foreach (var scoreRangeInfo in ConfigurationManager.Instance.StarRange)
        {
            ScoreRange eachRange = scoreRangeInfo.Value;
            if (starScore >= eachRange.start && starScore <= eachRange.end)
            {
                originStarNum = scoreRangeInfo.Key;
                break;
            }
        }

        return originStarNum;
    }

    /// <summary>
    /// 是否当前StepItem
    /// </summary>
    /// <returns></returns>
    protected bool IsCurrent()
    {
        string curTopicId;

        // Experience topics take the current step from the topic, other topics from the course.
        if(StepDatas[0].BelongTopic.StepType == STEP_TYPE.Experience)
        {
            curTopicId = StepDatas[0].BelongTopic.GetCurrentStep().Id;
        }
        else
        {
            curTopicId = StepDatas[0].BelongCourse.GetCurrentStep().Id;
        }

        // A grouped item counts as current when any one of its steps is the current one.
        if (StepDatas.Length > 1)
        {
            for (int i = 0; i < StepDatas.Length; i++)
            {
                if (StepDatas[i].Id.Equals(curTopicId))
                {
                    return true;
                }
            }

            return false;
        }

        return StepDatas[0].Id.Equals(curTopicId);
    }

    /// <summary>
    /// //是否有已通过的
    /// </summary>
    /// <returns></returns>
    protected bool HasPentendingStep()
    {
        // Returns true as soon as any step is passed; otherwise it falls back to whether all
        // earlier steps are unlocked.
        for (int i = 0; i < StepDatas.Length; i++)
        {
            if(StepDatas[i].HadPassed())
            {
                return true;
            }
        }

        if(LessonStepChoose.IsAllStepBeforeUnlock(this))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否显示空的星级条
    /// </summary>
    /// <returns></returns>
    protected bool IsShowEmptyStarBar()
    {
        // Types without a star score get no empty bar on unlock.
        TopicStepData eachData = StepDatas[0];
        if (eachData.Type == ETOPICSTEP_TYPE.FunAnimation
            || eachData.Type == ETOPICSTEP_TYPE.Classroom
            || eachData.Type == ETOPICSTEP_TYPE.ReviewStep
            ||eachData.Type == ETOPICSTEP_TYPE.Expand)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检测是否可以进入step
    /// </summary>
    /// <returns></returns>
    protected bool CheckStepProgress()
    {
        // Expand steps skip every check, including the lock, the daily play limit and the storage
        // space check.
        if (StepDatas[0].Type == ETOPICSTEP_TYPE.Expand)
        {
            return true;
        }
        // The checks run in order and stop at the first failure, each showing its own toast or
        // alert.
        if (CurStepState == ItemState.Lock)
        {
            Toast.Show("学完前面的课程才可以进入哦");
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/stepselect", "Step_LearnIntoTip");
            return false;
        }

        if (!GameRest.Instance.PlayTimesPermissions())
        {
            Alert.Show("你已经完成今天的学习了\n明天再来吧", "", new List<AlertBtnInfo>() { new AlertBtnInfo("知道了", () =>
            {

            }, true) }, null, TextAnchor.UpperCenter, null, true);
            BroadcastManager.Broadcast(EGameEvent.eGameEvent_Game_View, "PlaySound", "audio/parent", "Parent_StudyOver");
            return false;
        }

        // The second alert button opens the lesson manager; the first only closes the alert.
        if (!Util.CheckStorageSpaceEnough())
        {
            Alert.Show("存储空间已满，无法下载更多内容", "快去课程管理删除不使用的课程吧~", new List<AlertBtnInfo>() { new AlertBtnInfo("取消", () =>
            {

            }, true),new AlertBtnInfo("课程管理", () =>
            {
                UIManager.Instance.OpenUI(EUITYPE.LessonManager);
            }, true) }, null, TextAnchor.UpperCenter, null, true);
            return false;
        }
        return true;
    }

    protected virtual void OnClick()
    {
        
    }

    /// <summary>
    /// Listener for the UI_HANDLEABLE broadcast registered in Init.
    /// </summary>
    protected void SetHandleAble(bool handleAble)
    {
        _handleAble = handleAble;
    }

}

/*
 * Shows course progress. When the lesson dropdown changes value, the course ID is chosen from the
 * serialized course type and its finished and total step counts are read. The finished count is
 * written to the label, and a haveData controller is toggled. When progress exists, the Schedule
 * animation plays for the matching fraction of its clip and the animator is then disabled, which
 * freezes the animation at that point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 课程的进度条
/// </summary>
public class LessonProgressItem : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Text _progressLabel;
    [SerializeField]
    private Dropdown _lessonDropdown;
    [SerializeField]
    private Animator _progressAnimator;
    #endregion

    [SerializeField]
    private ECOURSES_TYPE _courseType;

    private Controller _haveDataController;

    #region Unity lifecycle
    void Awake ()
    {
        InitView();
        AddEvents();
    }

    void Start ()
    {

    }

    private void OnDestroy ()
    {
        RemoveEvents();
    }

    #endregion

    #region Private methods
    private void InitView ()
    {
        _haveDataController = ControllerUtil.GetController(transform, "haveData");
        // The animator starts disabled, so nothing animates until progress is known.
        _progressAnimator.enabled = false;
    }
    private void AddEvents ()
    {
        _lessonDropdown.onValueChanged.AddListener(SelectLevel);
    }
    private void RemoveEvents ()
    {
        _lessonDropdown.onValueChanged.RemoveListener(SelectLevel);
    }
    #endregion

    #region Public methods
    // 选择了某级别
    public void SelectLevel (int index)
    {
        string courseId;
        // The Main type maps to course A and every other type maps to course B.
        if (_courseType == ECOURSES_TYPE.Main)
        {
            courseId = "A";
        }
        else
        {
            courseId = "B";
        }
        CoursesData course = ProxyLesson.Instance.GetCoursesById(courseId);
        int finishedTopicNum = course.GetFinishStepCount();
        int totalTopicNum = course.GetTotalStepCount();
        XMDebug.Log(XMDebug.COLOR.CYAN, string.Format("完成数->{0}:总数->{1}", finishedTopicNum, totalTopicNum));

        _progressLabel.text = "本级别已完成  <color=#ff7b52><size=32>" + finishedTopicNum + "</size></color>  课";

        // With zero finished steps the no-data state is shown and no animation starts.
        if (finishedTopicNum == 0)
        {
            _haveDataController.SetSelectedState("false");
        }
        else
        {
            _haveDataController.SetSelectedState("true");
            StartCoroutine(TweenToCurrentProgress(finishedTopicNum, totalTopicNum));
        }
    }

    IEnumerator TweenToCurrentProgress (int finishTopicNum, int totalTopicNum)
    {
        _progressAnimator.enabled = true;
        _progressAnimator.Play("Schedule", 0, 0);
        // The length of the clip now playing on layer 0 sets how long a full bar takes.
        float length = _progressAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        // Using max keeps the rate at or below 1 when finished exceeds total. The finished count
        // is at least 1 here, so the divisor is never 0. Example: 3 of 10 finished with a 2 s clip
        // waits 0.6 s.
        int max = Mathf.Max(finishTopicNum, totalTopicNum);
        float rate = finishTopicNum / (float)max;

        yield return new WaitForSeconds(length * rate);
        // Disabling the animator halts it on its current pose, leaving the bar at that fraction.
        _progressAnimator.enabled = false;
        yield return null;
    }
    #endregion
}

/*
 * Debug panel for jumping straight into a lesson step and for clearing cached word-card entries.
 * Start wires the buttons and debug toggle, fills the course and step dropdowns from ProxyLesson,
 * and lists word cards from the hot-update download list. A step is entered by a typed ID, which
 * is remembered in PlayerPrefs, or by the dropdown choice. Both paths get the topic ID by cutting
 * the step ID at its last hyphen, close every UI and call GameController.BeginStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StepPanel : MonoBehaviour
{
    [SerializeField]
    private Button IntoStepIDBtn;
    [SerializeField]
    private Button IntoStepSelectBtn;

    [SerializeField]
    private InputField StepIDInputField;

    [SerializeField]
    private Dropdown CoursesDropdown;
    [SerializeField]
    private Dropdown StepsDropdown;

    [SerializeField]
    private Toggle DebugToggle;

    [SerializeField]
    private ScrollRect scrollView;

    [SerializeField]
    private GameObject wordcardItem;

    private string CourseID;

    private string StepID;

    /// <summary>
    /// PlayerPrefs key for the last step ID that IntoStepForID accepted; Init restores it into the
    /// input field.
    /// </summary>
    private const string TopicStepIDKey = "TestTopicStepID";

    private void Start()
    {
        IntoStepIDBtn.onClick.AddListener(IntoStepForID);
        IntoStepSelectBtn.onClick.AddListener(IntoStepForSelect);
        DebugToggle.onValueChanged.AddListener(OnDebugToggle);
        // The listener is already attached, so setting isOn to a different value fires
        // OnDebugToggle, which writes the same flag back.
        DebugToggle.isOn = GM.Instance.isDebug;
        Init();

        RefreshWordcardList();
    }

    private void OnDebugToggle(bool value)
    {
        GM.Instance.isDebug = value;
    }

    // Update is called once per frame
    void Update()
    {

    }

    List<GameObject> WordcardItems = new List<GameObject>();
    /// <summary>
    /// Rebuilds the whole list: old rows are destroyed, then one row is made per download-list
    /// entry. An int of 1 stored under the entry's name marks it cached, enabling its button and
    /// switching its label. Any other value leaves the button disabled.
    /// </summary>
    private void RefreshWordcardList()
    {
        if (WordcardItems.Any())
        {
            foreach (var item in WordcardItems)
            {
                Destroy(item);
            }
            WordcardItems.Clear();
        }

        

        foreach (var item in ResourcesHotUpdateManager.Instance.GetWordCardDownloadList())
        {
            var wordcard = Instantiate(wordcardItem, scrollView.content);
            wordcard.GetComponentInChildren<UnityEngine.UI.Text>().text = item;

            bool getCache = PlayerPrefs.GetInt(item, 0) == 1;

            wordcard.GetComponentInChildren<Button>().interactable = getCache;
            wordcard.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = getCache ? "删除" : "未下载";

            wordcard.SetActive(true);


            WordcardItems.Add(wordcard);
        }
    }
    /// <summary>
    /// Maps each course ID to its steps, drops steps whose Remarks equal "", and files the rest
    /// under their course when it exists. Course dropdown index i maps to courses[i], and step
    /// index j to the j-th step of the current course. Needs at least one course and one step in
    /// the first course, since both are read directly.
    /// </summary>
    private void Init()
    {
        //初始化上一次选择关卡
        if (PlayerPrefs.HasKey(TopicStepIDKey))
        {
            StepIDInputField.text = PlayerPrefs.GetString(TopicStepIDKey);
        }

        List<TopicStepData> AllTopicStepData = ProxyLesson.Instance.stepsDic.Values.ToList();
        CoursesData[] courses = ProxyLesson.Instance.GetAllCoursesData();

        Dictionary<string, List<TopicStepData>> courseStepDic = new Dictionary<string, List<TopicStepData>>();
        List<string> StepsLabels = new List<string>();
        List<string> StepRemarks = new List<string>();

        for (int i = 0; i < courses.Length; i++)
        {
            if (!courseStepDic.ContainsKey(courses[i].Id))
            {
                courseStepDic.Add(courses[i].Id, new List<TopicStepData>());
            }

            StepsLabels.Add(courses[i].Id);
        }

        CoursesDropdown.AddOptions(StepsLabels);

        // Runs backwards so Remove does not shift entries that have not been visited yet.
        for (int i = AllTopicStepData.Count - 1; i >= 0; i--)
        {
            var item = AllTopicStepData[i];
            if (item.Remarks == "")
            {
                AllTopicStepData.Remove(item);
                continue;
            }

            string belongCourse = item.BelongCourseId;
            if (courseStepDic.Keys.Contains(belongCourse))
            {
                courseStepDic[belongCourse].Add(item);
            }
        }

        CoursesDropdown.value = 0;
        CourseID = courses[0].Id;
        StepRemarks.Clear();
        StepsDropdown.ClearOptions();
        for (int i = 0; i < courseStepDic[CourseID].Count; i++)
        {
            if (!string.IsNullOrEmpty(courseStepDic[CourseID][i].Remarks))
            {
                StepRemarks.Add(courseStepDic[CourseID][i].Remarks);                
            }
        }
        StepsDropdown.AddOptions(StepRemarks);
        StepsDropdown.value = 0;
        StepID = courseStepDic[CourseID][0].Id;

        // On each course change the step dropdown is refilled and the choice resets to that
        // course's first step.
        CoursesDropdown.onValueChanged.AddListener((index) =>
        {
            CourseID = courses[index].Id;
            StepRemarks.Clear();
            StepsDropdown.ClearOptions();
            for (int i = 0; i < courseStepDic[CourseID].Count; i++)
            {
                if (!string.IsNullOrEmpty(courseStepDic[CourseID][i].Remarks))
                {
                    StepRemarks.Add(courseStepDic[CourseID][i].Remarks);
                }
            }
            StepsDropdown.AddOptions(StepRemarks);
            StepsDropdown.value = 0;
            StepID = courseStepDic[CourseID][0].Id;
        });

        StepsDropdown.onValueChanged.AddListener((index) =>
        {
            StepID = courseStepDic[CourseID][index].Id;
        });
    }

    /// <summary>
    /// Proceeds only for a known step with a non-empty AssetBundleName, and saves the ID only after
    /// those checks. Example: "A-B-3" loads topic "A-B" and step "A-B-3".
    /// </summary>
    private void IntoStepForID()
    {
        if (String.IsNullOrEmpty(StepIDInputField.text))
            return;

        if (ProxyLesson.Instance.stepsDic.ContainsKey(StepIDInputField.text))
        {
            if (String.IsNullOrEmpty(ProxyLesson.Instance.stepsDic[StepIDInputField.text].AssetBundleName))
                return;

            PlayerPrefs.SetString(TopicStepIDKey, StepIDInputField.text);

            TopicData topicData = ProxyLesson.Instance.GetTopicById(StepIDInputField.text.Remove(StepIDInputField.text.LastIndexOf("-")));
            TopicStepData topicStepData = ProxyLesson.Instance.GetStepById(StepIDInputField.text);

            UnityFramework.UIManager.Instance.CloseAllUI();

            GameController.Instance.BeginStep(topicData, topicStepData);
        }
    }

    private void IntoStepForSelect()
    {
        // Uses the StepID kept by the dropdown handlers; this path neither checks AssetBundleName
        // nor stores the ID.
        TopicData topicData = ProxyLesson.Instance.GetTopicById(StepID.Remove(StepID.LastIndexOf("-")));
        TopicStepData topicStepData = ProxyLesson.Instance.GetStepById(StepID);

        UnityFramework.UIManager.Instance.CloseAllUI();

        GameController.Instance.BeginStep(topicData, topicStepData);
    }

    public void WordcardClickAction(UnityEngine.UI.Text label)
    {
        // Writing 0 marks the card as not cached, so the rebuilt list shows its button disabled.
        PlayerPrefs.SetInt(label.text, 0);
        Toast.Show("已删除" + label.text);
        RefreshWordcardList();
    }

}

/*
 * Shows one lesson topic card with an image, a title, a subtitle and a selection toggle used in an
 * edit mode. SetTopicData stores the topic and fills the labels, and ActivateEdit shows or hides
 * the select corner and sets the toggle. Toggle changes are hooked in Start and removed in
 * OnDestroy. Each change swaps the selected and normal visuals and reports the value through
 * ClickAction. OnCustomEvent matches editing-mode, select-all and unselect-all event names,
 * updates the stored flags and pushes them to the toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class LessonTopicItem : MonoBehaviour
{
    #region member variables
    [SerializeField] private Image _lessonImage;
    [SerializeField] private Text _lessonTitle;
    [SerializeField] private Text _lessonName;
    [SerializeField] private Toggle _selectedToggle;
    [SerializeField] private GameObject _selectCorner;
    [SerializeField] private GameObject _selectedObj;
    [SerializeField] private GameObject _normalObj;

    public Action<bool> ClickAction = null;

    private Controller _editingController;

    public TopicData _topicData;
    private Texture2D _texture2D = null;
    private int _courseIndex;

    private bool _isEditing = false;
    private bool _isSelected = false;
    #endregion

    #region unity callback
    void Awake()
    {
    }
    void Start()
    {
        AddEvents();
    }
    void OnDestroy()
    {
        RemoveEvents();
    }
    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    #endregion

    #region private mehtod

    void UpdateView()
    {
        _lessonTitle.text = _topicData.MainTitle;
        _lessonName.text = _topicData.SubTitle;
    }


    void UpdateSelected()
    {
        // Setting isOn fires onValueChanged when the value actually changes, so OnToggleChanged
        // also refreshes the visuals and calls ClickAction.
        _selectedToggle.isOn = _isSelected;
    }

    private void AddEvents()
    {
        _selectedToggle.onValueChanged.AddListener(OnToggleChanged);
    }

    private void RemoveEvents()
    {
        _selectedToggle.onValueChanged.RemoveListener(OnToggleChanged);
    }

    private void OnCustomEvent(string eventName, object param1, object param2)
    {
        switch (eventName)
        {
            case "LessonManagerSwitchEditingMode":
                var tagBool = (bool)param1;
                _isEditing = tagBool;
                _editingController.SetSelectedState(tagBool ? "true" : "false");
                break;
            case "LessonManagerSelectAll":
                _isSelected = true;
                UpdateSelected();
                break;
            case "LessonManagerUnSelectAll":
                _isSelected = false;
                UpdateSelected();
                break;
        }
    }
    #endregion

    #region Event handle

    private void OnToggleChanged(bool value)
    {
        _selectedObj.SetActive(value);
        _normalObj.SetActive(!value);
        ClickAction?.Invoke(value);
    }
    #endregion

    #region public mehtod
    public void ActivateEdit(bool isActivate, bool isOn = false)
    {
        _selectCorner.SetActive(isActivate);
        _selectedToggle.interactable = isActivate;
        // Assigning isOn can fire OnToggleChanged and ClickAction. The next two lines set the
        // visuals directly, which covers the case where isOn did not change.
        _selectedToggle.isOn = isOn;
        _selectedObj.SetActive(isOn);
        _normalObj.SetActive(!isOn);
    }

    public void SetNameLabel(string title, string name)
    {
        _lessonTitle.text = title;
        _lessonName.text = name;
    }

    public void SetTopicData(TopicData topicData, Sprite icon)
    {
        _topicData = topicData;
        // A null icon keeps the previous sprite.
        if (icon != null)
        {
            _lessonImage.sprite = icon;
        }

        UpdateView();
    }

    public void SetTVFocusScrollRect(ScrollRect rect)
    {
        GetComponent<FocusItemForScroller>().SetBelongScrollRect(rect);
    }
    #endregion

    public bool GetSelectValue()
    {
        // Counts as selected only while the select corner is shown and the toggle is on.
        return _selectCorner.activeSelf && _selectedToggle.isOn;
    }

    private string GetDisplayTitle()
    {
        if (_topicData.Title.Contains("体验课"))
            return "体验课";
        // Takes eight characters starting at the first "Topic", as in "TopicE01". If the last
        // character parses as a digit, all eight are returned; otherwise only seven are returned.
        var tagStr = _topicData.Title.Substring(_topicData.Title.IndexOf("Topic"), "TopicE01".Length);
        var tagIndex = -1;
        if (int.TryParse(tagStr.Substring(tagStr.Length - 1, 1), out tagIndex) && tagIndex != -1)
            return tagStr;
        else
            return _topicData.Title.Substring(_topicData.Title.IndexOf("Topic"), "TopicE01".Length - 1);
    }

    private string GetTopicName()
    {
        if (_topicData.StepType == STEP_TYPE.Review) //回顾课没有名字，不用截取名字
            return "";
        // Takes the text after the first "</color>", trims it, then passes it through
        // GetEllipsisedString with 14.
        return _topicData.Title.Substring(_topicData.Title.IndexOf("</color>") + "</color>".Length).Trim().GetEllipsisedString(14);
    }
}

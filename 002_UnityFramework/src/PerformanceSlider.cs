/*
 * Shows one ability score on a slider from 0 to 100. InitView finds the result and noData
 * controllers and starts in the no-data state. SetScore moves the slider and picks grade S, A or B
 * through the result controller, and setting a grade also turns no-data off. SetType chooses the
 * ability look through a type controller.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 学习效果界面的进度条
/// </summary>
public class PerformanceSlider : MonoBehaviour
{
    #region UI Field
    [SerializeField]
    private Image _Background;
    [SerializeField]
    private Image _Fill;
    [SerializeField]
    private Image _lessonTypeIcon;
    [SerializeField]
    private Text _lessonTypeLabel;
    [SerializeField]
    private Text _noDataLabel;
    [SerializeField]
    private Slider _slider;
    #endregion

    #region Data
    private Controller _resultController;
    private Controller _noDataController;
    private int _score;
    #endregion

    #region Unity lifecycle
    private void Awake()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView ()
    {
        _resultController = ControllerUtil.GetController(transform, "result");
        _noDataController = ControllerUtil.GetController(transform, "noData");
        // Every slider starts as no data until a score is set.
        _noDataController.SetSelectedState("true");             //  默认没有数据
        // The maximum is set before the value so that the value falls inside the range.
        _slider.maxValue = 100;
        _slider.value = 0;
    }
    private void UpdateView ()
    {
        _slider.maxValue = 100;
        _slider.value = _score;
        // Example: 81 gives S, 80 and 61 give A, and 60 or below gives B. Unity's Slider clamps
        // its value, so a score of 120 fills to 100 and still grades S.
        if (_score >= 81)
        {
            SetStatus("S");
        }
        else if (_score >= 61)
        {
            SetStatus("A");
        }
        else
        {
            SetStatus("B");
        }
    }
    #endregion

    #region virtual mothods
    private void AddEvents()
    {
    }

    private void RemoveEvents()
    {
    }
    #endregion

    #region Public methods
    public void SetType (string type)
    {
        // The type controller is looked up on every call. ReportShare passes listening, reading,
        // speaking and writing.
        ControllerUtil.GetController(transform, "type").SetSelectedState(type);
    }
    /// <summary>
    /// 设置状态
    /// </summary>
    /// <param name="status"></param>
    private void SetStatus (string status)
    {
        _resultController.SetSelectedState(status);
        // Any grade clears no-data, so a score is always shown with its grade.
        SetNoData(false);
    }
    /// <summary>
    /// 设置无数据时候的显示
    /// </summary>
    /// <param name="isNoData"></param>
    public void SetNoData (bool isNoData)
    {
        _noDataController.SetSelectedState(isNoData ? "true" : "false");
    }

    /// <summary>
    /// 设置分数
    /// </summary>
    /// <param name="score"></param>
    public void SetScore (int score)
    {
        _score = score;
        UpdateView();
    }
    #endregion
}

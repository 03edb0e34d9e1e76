/*
 * One row of the title introduction list. SetLevelData fills it entirely: it stores the index and
 * bonus data and redraws the row at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class TitleIntroItem : MonoBehaviour
{
    [SerializeField] private TitleIcon _titleIcon;                          //头衔图标
    [SerializeField] private Text _titleNameLabel;                          //头衔名字
    [SerializeField] private Text _scoreLabel;                              //达成分数

    private TaskLevelBonusItemData _data;
    private int _index;

    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
        
    }

    private void UpdateView()
    {
        // _data must be set before this runs. The score label shows the star count the level
        // requires, so Star 120 shows "120".
        _titleNameLabel.text = _data.LevelData.LevelName;
        _titleIcon.SetLevel(_data.LevelData.Level);
        _scoreLabel.text = _data.LevelData.Star.ToString();
    }
    
    private void AddEvents()
    {
    }

    private void RemoveEvents()
    {
    }

    public void SetLevelData(int index, TaskLevelBonusItemData data)
    {
        _index = index;
        _data = data;
        UpdateView();
    }
}

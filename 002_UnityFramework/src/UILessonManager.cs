/*
 * Shows lesson topics that have resources stored on the device, in two tabs (tab 0 from main
 * courses, tab 1 from spell courses), and lets the user select topics and delete their local
 * resource files. OnCreate fills both topic lists on a background task and waits for it, then
 * starts one icon-loading task per list. SwitchTabUpdate rebuilds the item list from the matching
 * topic list once that list's icon task has finished. Clicks on items keep a shared selection
 * count that drives the select-all and delete labels. OnDeleteBtnClick removes files, items and
 * topics together, and a device-storage readout is refreshed on show and after each delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Debug = UnityEngine.Debug;

public class UILessonManager : UIBase
{
    /// <summary>
    /// Prefab cloned under _LessonContent once per topic when a tab is built.
    /// </summary>
    [SerializeField] private LessonTopicItem TopicItem;
    [SerializeField] private Image _BG;
    [SerializeField] private ScrollRect _lessonScrollRect;
    [SerializeField] private RectTransform _LessonContent;
    [SerializeField] private GameObject _emptyShowView;
    [SerializeField] private Button _closeBtn;
    [SerializeField] private Button _deleteBtn;
    [SerializeField] private Text _deleteLabel;
    [SerializeField] private GameObject _editBtnContainer;
    [SerializeField] private Button _selectAllBtn;
    [SerializeField] private Button _cancelBtn;
    [SerializeField] private Button _manageBtn;
    [SerializeField] private Text _capacityLabel;
    [SerializeField] private Slider _capacityProgress;
    [SerializeField] private LMTabToggleGroup _lmTab;
    [SerializeField] private Sprite _defaultIcon;
    [SerializeField] private Toggle[] _levelToggles;
    [SerializeField] private Transform _mainLessonContainer;
    [SerializeField] private Transform _spellLessonContainer;
    [SerializeField] private Transform _contentVerticalLayout;
    [SerializeField] private Button _expandBtn;
    [SerializeField] private Button _hideBtn;

    /// <summary>
    /// Items shown for the active tab only; cleared and rebuilt on every tab switch and shrunk by
    /// deletes.
    /// </summary>
    private List<LessonTopicItem> _contentDatas = new List<LessonTopicItem>();
    private int CurrentTabIndex;
    /// <summary>
    /// Running count, changed by +1 or -1 for each item toggle and lowered by the number deleted;
    /// compared with the tab's topic count to pick the select-all label.
    /// </summary>
    private int CurrentSelectedCount;

    private LessonChoosePoolMgr _poolMgr;
    private LessonChoosePool _topicPool;

    private Task checkResourceTask;
    private Task<Dictionary<string,Sprite>> loadMainSpritesTask;
    private Task<Dictionary<string,Sprite>> loadSpellSpritesTask;

    /// <summary>
    /// Both lists are assigned on a pool thread inside CheckResouce and read on the main thread
    /// after OnCreate's Wait.
    /// </summary>
    private List<TopicData> _mainLessonTopics;
    private List<TopicData> _spellLessonTopics;

    /// <summary>
    /// When true, closing restores the UI root scale that OnCreate changed; an intent extra "reset"
    /// can set it.
    /// </summary>
    private bool resetRoot=true;
    public override void OnCreate()
    {
        base.OnCreate();
        UIRoot.Current.SetScaleModeExpand();
        
        checkResourceTask = CheckResouce();
        // Waiting here ensures both topic lists are assigned before LoadResourceImages enumerates
        // them; otherwise they would still be null.
        checkResourceTask.Wait();
        
        // The tag picks the icon folder: 0 loads from stepicon/newa, 1 from stepicon/newb.
        loadMainSpritesTask = LoadResourceImages(_mainLessonTopics, 0);
        loadSpellSpritesTask = LoadResourceImages(_spellLessonTopics, 1);
    }

    private Task CheckResouce()
    {
        return Task.Run(() =>
        {
            var allCoursesData = ProxyLesson.Instance.GetAllCoursesData();
            // A topic is kept only if at least one of its resources with ResourcesType 0 exists at
            // its savePath; a topic with no type-0 resources is dropped because Any on an empty
            // sequence is false.
            var main = allCoursesData.Where(item => item.CoursesType == ECOURSES_TYPE.Main)
                .SelectMany(course => course.Topics)
                .Where((topic) =>
                    ResourcesHotUpdateManager.GetTopicHotResource(topic).Where(x => x.ResourcesType == 0).Any(
                        item => ResourcesHotUpdateManager.Instance.CheckLocalResourcesExists(item.savePath))).ToList();
            var spell = allCoursesData.Where(item => item.CoursesType == ECOURSES_TYPE.Spell)
                .SelectMany(course => course.Topics)
                .Where((topic) =>
                    ResourcesHotUpdateManager.GetTopicHotResource(topic).Where(x => x.ResourcesType == 0).Any(
                        item => ResourcesHotUpdateManager.Instance.CheckLocalResourcesExists(item.savePath))).ToList();
            _mainLessonTopics = main;
            _spellLessonTopics = spell;
        });
    }

    /// <summary>
    /// Issues one asset load per distinct course among the topics and merges the per-course sprite
    /// maps into one dictionary keyed "&lt;topicId&gt;-1".
    /// </summary>
    private Task<Dictionary<string, Sprite>> LoadResourceImages(List<TopicData> list,int tag)
    {
        var taskList = new List<Task<Dictionary<string, Sprite>>>();
        var list1 = list.Select(item => item.Id + "-1").ToArray();
        foreach (var id in list.Select(item => item.GetBelongCoursesData().Id).Distinct())
        {
            var task = new TaskCompletionSource<Dictionary<string, Sprite>>();
            var path = "";
            switch (tag)
            {
                case 0:
                    path = "stepicon/newa";
                    break;
                case 1:
                    path = "stepicon/newb";
                    break;
            }
            // Keys are picked by substring, so a key joins this course's request whenever the
            // course Id appears anywhere in it.
            var list2 = list1.Where((x) => x.Contains(id)).ToArray();
            // Each load completes its TaskCompletionSource from the finish callback, so the
            // returned task finishes only after every course's callback has run.
            var assetItem = new AssetItem(path, list2).SetHotUpdate(true).SetFinishCallBack((mainAssets) =>
            {
                var dic = mainAssets.AssetObjectDic.Select(item =>
                {
                    // A missing asset maps to _defaultIcon, so every requested key still gets an
                    // entry.
                    if (item.Value != null)
                    {
                        Texture2D texture = item.Value as Texture2D;
                        // Uses the whole texture as the sprite, with the pivot at the bottom-left
                        // corner.
                        var sprite =Sprite.Create(texture,new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.zero);
                        return new { item.Key, sprite };
                    }
                    else
                    {
                        var sprite = _defaultIcon;
                        return new { item.Key, sprite };
                    }
                }).ToDictionary(a => a.Key, b => b.sprite);
                task.TrySetResult(dic);
                // The sprites are already built, so the loaded assets are released straight after
                // the result is set.
                ResourcesManager.Instance.UnLoad(mainAssets);
                
            });
            ResourcesManager.Instance.Load(assetItem);
            taskList.Add(task.Task);
        }

        // With no courses, DefaultIfEmpty supplies a task for an empty dictionary. Otherwise
        // Aggregate chains the tasks in pairs: for courses A, B and C the result is merge(merge(A,
        // B), C), awaiting each in turn.
        return taskList.DefaultIfEmpty(Task.Run(() => { return new Dictionary<string, Sprite>(); })).Aggregate(
            async (a, b) =>
            {
                var dic1 = await a;
                var dic = await b;
                return dic1.Concat(dic).ToDictionary((x) => x.Key, (y) => y.Value);
            });
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    /// <summary>
    /// AddEvents runs first so SwitchTabUpdate is already subscribed when the stored tab is
    /// requested again.
    /// </summary>
    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
        UpdateCapacityLabel();
        _lmTab.SwitchTab(CurrentTabIndex);
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    /// <summary>
    /// Lets the first SwitchTabUpdate build tab 0 even though its index already equals the default
    /// CurrentTabIndex of 0.
    /// </summary>
    private bool isFirstInto=true;
    
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // Only a bool extra changes resetRoot; a missing or non-bool value keeps the current
        // setting.
        if (intent.GetExtra("reset") is bool isReset)
        {
            resetRoot = isReset;
        }
    }
    
    /// <summary>
    /// Both device calls return bytes, divided by 1e9 to give decimal GB. For example, 64e9 total
    /// and 16e9 available give used 48.0, the label 容量:48.0GB/64.0GB, and a slider value of 0.75.
    /// If total is 0, then 0/0 is NaN and the slider shows 0.
    /// </summary>
    private void UpdateCapacityLabel()
    {
        //内存使用量
        float memeroyUsed = 0;
        //总内存
        float totalMemeroy = 0;
        //可用内存
        float availMemeroy = 0;
        long l_availableMemoroySize;
        var l_TotalMemoroySizeByte =DeviceEventHandle.Instance.CallFunction<long>("getTotalInternalMemorySize");
        l_availableMemoroySize = DeviceEventHandle.Instance.CallFunction<long>("getAvailableInternalMemorySize");
        totalMemeroy = (float)(l_TotalMemoroySizeByte /1e+9 );
        availMemeroy = (float)(l_availableMemoroySize /1e+9 );
        memeroyUsed = totalMemeroy - availMemeroy;
        //内存使用量+总内存+使用量占比
        _capacityLabel.text = string.Format("容量:{0:F1}GB/{1:F1}GB", memeroyUsed, totalMemeroy);
        var v = memeroyUsed / totalMemeroy;
        _capacityProgress.value = float.IsNaN(v) ? 0 : v;
    }

    /// <summary>
    /// Called on every OnVisible and undone in OnStop and OnDestroy; removing a listener that is
    /// not attached does nothing, so the double removal is harmless.
    /// </summary>
    private void AddEvents()
    {
        _lmTab.SwitchTabEvents += SwitchTabUpdate;
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
        _deleteBtn.onClick.AddListener(OnDeleteBtnClick);
        _selectAllBtn.onClick.AddListener(OnSelectAllBtnClick);
        _cancelBtn.onClick.AddListener(OnCancelBtnClick);
        _manageBtn.onClick.AddListener(OnManageBtnClick);

    }

    private void RemoveEvents()
    {
        _lmTab.SwitchTabEvents -= SwitchTabUpdate;
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
        _deleteBtn.onClick.RemoveListener(OnDeleteBtnClick);
        _selectAllBtn.onClick.RemoveListener(OnSelectAllBtnClick);
        _cancelBtn.onClick.RemoveListener(OnCancelBtnClick);
        _manageBtn.onClick.RemoveListener(OnManageBtnClick);

    }
    
    /// <summary>
    /// Returns early for the tab already shown, except on the first call. Because it awaits, the
    /// list is only filled once the icon task is done; Unity resumes the rest on the main thread.
    /// </summary>
    private async void SwitchTabUpdate(int index)
    {
        if (index == CurrentTabIndex&&!isFirstInto)
            return;
        isFirstInto = false;
        if (CurrentTabIndex != index)
        {
            // Edit mode is left before the old items are destroyed, so the new tab opens in normal
            // view.
            SetEditing(false);
            CurrentTabIndex = index;
        }
        
        if (_contentDatas.Any())
        {
            // Each item is unsubscribed before destruction so it can no longer change
            // CurrentSelectedCount.
            _contentDatas.ForEach(item =>
            {
                item.ClickAction -= SelectItemAction;
                Destroy(item.gameObject);
            });
            _contentDatas.Clear();
        }
        
        switch (index)
        {
            case 0:
                Debug.Log("主题课程->"+_mainLessonTopics.Count());
                var mainDic =await loadMainSpritesTask;
                foreach (var course in _mainLessonTopics)
                {
                    LessonTopicItem o = Instantiate(TopicItem, _LessonContent);
                    // Topics whose key has no sprite get null passed in place of an icon.
                    if (mainDic.ContainsKey(course.Id + "-1"))
                    {
                        o.SetTopicData(course, mainDic[course.Id + "-1"]);
                    }
                    else
                    {
                        o.SetTopicData(course, null);
                    }
                    o.ClickAction += SelectItemAction;
                    _contentDatas.Add(o);
                }
                break;
            
            case 1:
                Debug.Log("自然拼读->"+_spellLessonTopics.Count());
                var spellDic = await loadSpellSpritesTask;
                foreach (var course in _spellLessonTopics)
                {
                    LessonTopicItem o = Instantiate(TopicItem, _LessonContent);
                    if (spellDic.ContainsKey(course.Id + "-1"))
                    {
                        o.SetTopicData(course, spellDic[course.Id + "-1"]);
                    }
                    else
                    {
                        o.SetTopicData(course, null);
                    }

                    o.ClickAction += SelectItemAction;
                    _contentDatas.Add(o);
                }
                break;
        }

        _manageBtn.gameObject.SetActive(_contentDatas.Any());
        _emptyShowView.SetActive(!_contentDatas.Any());
        
        // Tweens the content back to the top, y = 0, over 0.3 seconds after the rebuild.
        _LessonContent.DOLocalMoveY(0, 0.3f);
    }

    /// <summary>
    /// Fired by an item on each toggle. The label set here (取消全选 means deselect all, 全选 means
    /// select all) is the state OnSelectAllBtnClick reads back.
    /// </summary>
    private void SelectItemAction(bool isOn)
    {
        CurrentSelectedCount += (isOn ? 1 : -1);
        switch (CurrentTabIndex)
        {
            case 0:
                if (CurrentSelectedCount == _mainLessonTopics.Count)
                {
                    _selectAllBtn.GetComponentInChildren<Text>().text = "取消全选";
                }
                else
                {
                    _selectAllBtn.GetComponentInChildren<Text>().text = "全选";
                }

                break;

            case 1:
                if (CurrentSelectedCount == _spellLessonTopics.Count)
                {
                    _selectAllBtn.GetComponentInChildren<Text>().text = "取消全选";
                }
                else
                {
                    _selectAllBtn.GetComponentInChildren<Text>().text = "全选";
                }
                break;
        }

        // Shows 删除 (delete) with the count in brackets when anything is selected, for example
        // 删除(3).
        _deleteLabel.text = CurrentSelectedCount > 0 ? $"删除({CurrentSelectedCount})" : "删除";
    }

    private void OnCloseBtnClick()
    {
        if (resetRoot)
        {
            UIRoot.Current.ResetIScale();
        }
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// Deletes the type-0 resource files of every selected item, then removes those items from the
    /// view and their topics from the current tab's list. It also refreshes the storage readout,
    /// which reflects the freed space.
    /// </summary>
    private void OnDeleteBtnClick()
    {
        var items = _contentDatas.Where((item => item.GetSelectValue())).ToList();

        foreach (var bringResDatas in items.SelectMany(item => ResourcesHotUpdateManager.GetTopicHotResource(item._topicData)).Where(item => item.ResourcesType==0))
        {
            FileTool.DeleteFile(bringResDatas.savePath);
        }
        CurrentSelectedCount -= items.Count();
        switch (CurrentTabIndex)
        {
            case 0:
                foreach (var item in items)
                {
                    _contentDatas.Remove(item);
                    Destroy(item.gameObject);
                    _mainLessonTopics.Remove(item._topicData);
                }
                break;
            case 1:
                foreach (var item in items)
                {
                    _contentDatas.Remove(item);
                    Destroy(item.gameObject);
                    _spellLessonTopics.Remove(item._topicData);
                }
                break;
        }

        UpdateCapacityLabel();
        
        // With nothing left, edit mode is closed and the manage button hidden, so no empty edit
        // view remains.
        if (!_contentDatas.Any())
        {
            SetEditing(false);
            _manageBtn.gameObject.SetActive(false);
        }

        _selectAllBtn.GetComponentInChildren<Text>().text = "全选";
        _deleteLabel.text = CurrentSelectedCount > 0 ? $"删除({CurrentSelectedCount})" : "删除";
        _emptyShowView.SetActive(!_contentDatas.Any());
    }

    /// <summary>
    /// The button's own label holds the state, so its text decides which second argument every item
    /// receives; any other text falls back to the one-argument ActivateEdit.
    /// </summary>
    private void OnSelectAllBtnClick()
    {
        var text = _selectAllBtn.GetComponentInChildren<Text>().text;

        switch (text)
        {
            case "全选":
                _contentDatas.ForEach(item =>
                {
                    item.ActivateEdit(true,true);
                });
                break;
            case "取消全选":
                _contentDatas.ForEach(item =>
                {
                    item.ActivateEdit(true,false);
                });
                break;
            default:
                _contentDatas.ForEach(item =>
                {
                    item.ActivateEdit(true);
                });
                break;
        }
    }

    private void OnCancelBtnClick()
    {
        SetEditing(false);
    }

    private void OnManageBtnClick()
    {
        if (_contentDatas.Any())
        {
            SetEditing(true);
        }
        else
        {
            // The toast says the current list has no data.
            Toast.Show("当前列表没有数据哦");
        }
    }

    /// <summary>
    /// The manage button and the edit-button container are always shown opposite each other, and
    /// every item follows the same edit state.
    /// </summary>
    private void SetEditing(bool value)
    {
        _manageBtn.gameObject.SetActive(!value);
        _editBtnContainer.SetActive(value);
        _contentDatas.ForEach(item => { item.ActivateEdit(value); });
    }

    /// <summary>
    /// The back key takes the same path as the close button, including the scale reset.
    /// </summary>
    public override void OnBackPressed()
    {
        OnCloseBtnClick();
    }
}

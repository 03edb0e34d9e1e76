/*
 * Implements a scrolling year, month and day picker: three grids of text cells are built from
 * padded string lists, and the scroll offset of each grid is read every frame to pick the selected
 * entry. Open stores a callback and runs Init, which builds the lists and cells and scrolls each
 * grid to a preset date. Update then reads the three grids and calls Listening, which trims the
 * day list to the chosen month's length and rebuilds the cells. OK passes the three strings to the
 * callback and hides the panel; Cancel only hides it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataChoosePanel : MonoBehaviour
{

    public Button CancelBtn;
    public Button OkBtn;

    public GridLayoutGroup YearGrid;
    public GridLayoutGroup MonthGrid;
    public GridLayoutGroup DayGrid;

    /// <summary>
    /// Template object that Initance copies once per list entry to make each text cell.
    /// </summary>
    public GameObject _textPatten;

    /// <summary>
    /// Each list holds the values as strings with an empty entry at both ends, so the first and
    /// last real values can sit in the middle row.
    /// </summary>
    private List<string> _yearList;
    private List<string> _monthList;
    private List<string> _dayList;

    private string _year = "";
    private string _month = "";
    private string _day = "";

    /// <summary>
    /// Local y of each created cell, used by Changed as the boundaries between selectable rows.
    /// </summary>
    private List<int> _initYearLocal;
    private List<int> _initMonthLocal;
    private List<int> _initDayLocal;

    /// <summary>
    /// Last scroll reading per grid, so Changed only searches again when a grid has moved.
    /// </summary>
    private int _currentYearY;
    private int _currentMonthY;
    private int _currentDayY;

    public int StartYear = 2010;
    public int EndYear = 2018;

    /// <summary>
    /// Set by Changed and SetList but not read anywhere in this class.
    /// </summary>
    private bool _isChanged;

    private DateResult _dateResult;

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
    }

    private void AddEvents()
    {
        CancelBtn.onClick.AddListener(Close);
        OkBtn.onClick.AddListener(Save);
    }

    private void RemoveEvents()
    {
        CancelBtn.onClick.RemoveListener(Close);
        OkBtn.onClick.RemoveListener(Save);
    }

    private void Save()
    {
        _dateResult(_year, _month, _day);
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);

    }

    public void Open(DateResult result)
    {
        _dateResult = result;
        Init();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 监听滚动位置
    /// </summary>
    private void Update()
    {

        // Stays idle until Open has run Init and filled the cell positions, so a panel that was
        // never opened does nothing here.
        if (_initDayLocal == null || _initDayLocal.Count == 0)
        {
            return;
        }

        // The type argument 0, 1 or 2 tells Changed which cached scroll field to update, because
        // the current value is passed by value.
        _year = Changed(YearGrid, _initYearLocal, _yearList, _currentYearY, 0, _year);

        _month = Changed(MonthGrid, _initMonthLocal, _monthList, _currentMonthY, 1, _month);

        if (DayGrid != null)
        {
            _day = Changed(DayGrid, _initDayLocal, _dayList, _currentDayY, 2, _day);
        }

        Listening();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // EndYear is always reset to the current year, so the inspector value is ignored. If
        // StartYear is not earlier, the range becomes the last eight years plus the current one.
        EndYear = DateTime.Now.Year;

        _initYearLocal = new List<int>();
        _initMonthLocal = new List<int>();
        _initDayLocal = new List<int>();

        EndYear = DateTime.Now.Year;

        if (StartYear >= EndYear)
        {
            StartYear = EndYear - 8;
        }

        // The end bound is exclusive, so EndYear + 1 includes the current year; months become 1 to
        // 12 and days 1 to 31.
        _yearList = SetList(StartYear, EndYear + 1, _yearList);
        _monthList = SetList(1, 13, _monthList);
        _dayList = SetList(1, 32, _dayList);

        Initance(YearGrid, _yearList, _initYearLocal);
        Initance(MonthGrid, _monthList, _initMonthLocal);
        Initance(DayGrid, _dayList, _initDayLocal);

        // The preset date is split on '-'. With fewer than three parts it falls back to today's
        // date.
        string[] birthday = "2020-02-29".Split(new char[] { '-' });

        if (birthday.Length < 3)
        {
            birthday = new string[3];
            birthday[0] = EndYear + "";
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            birthday[1] = month + "";
            birthday[2] = day + "";
        }

        if (birthday.Length == 3)
        {
            int yearIndex = _yearList.IndexOf(birthday[0]);
            if (yearIndex >= 0)
            {
                float x = YearGrid.GetComponent<RectTransform>().anchoredPosition.x;

                // Each row is 80 units tall; for example, month "2" sits at index 2 of the padded
                // list, which gives y = 80.
                float y = (yearIndex - 1) * (80);

                YearGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }

            int monthIndex = _monthList.IndexOf(birthday[1]);
            if (monthIndex >= 0)
            {
                float x = MonthGrid.GetComponent<RectTransform>().anchoredPosition.x;
                float y = (monthIndex - 1) * (80);
                MonthGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }

            int dayIndex = _dayList.IndexOf(birthday[2]);
            if (dayIndex >= 0)
            {
                float x = DayGrid.GetComponent<RectTransform>().anchoredPosition.x;

                float y = (dayIndex - 1) * (80);

                DayGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }
        }

    }

    private void Listening()
    {
        if (_year == "" || _month == "" || DayGrid == null)
        {
            return;
        }
        int month = int.Parse(_month);
        int year = int.Parse(_year);
        // Months 1, 3, 5, 7, 8, 10 and 12 get 1..31, and 4, 6, 9 and 11 get 1..30. Only February
        // reaches the leap-year test, so 2024 gives 1..29 and 2023 gives 1..28.
        if ((month < 8 && month % 2 != 0) || month > 7 && month % 2 == 0)
        {
            _dayList = SetList(1, 32, _dayList);
        }
        else if ((month > 2 && month < 8 && month % 2 == 0) || (month > 8 && month % 2 != 0))
        {
            _dayList = SetList(1, 31, _dayList);
        }
        else if (year % 400 == 0 || year % 4 == 0 && year % 100 != 0)
        {
            _dayList = SetList(1, 30, _dayList);
        }
        else
        {
            _dayList = SetList(1, 29, _dayList);
        }

        int nowYear = DateTime.Now.Year;

        int nowMonth = DateTime.Now.Month;

        // In the current year, from the current month on, months stop at today's month and days
        // stop at today's day.
        if (nowYear == year && nowMonth <= month)
        {
            _monthList = SetList(1, nowMonth + 1, _monthList);
            int nowDay = DateTime.Now.Day;
           
            _dayList = SetList(1, nowDay + 1, _dayList);
        }
        else
        {
            _monthList = SetList(1, 13, _monthList);
        }

        if (DayGrid.transform.childCount != 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while the
            // loop runs.
            for (int i = 0; i < DayGrid.transform.childCount; i++)
            {
                Destroy(DayGrid.transform.GetChild(i).gameObject);
            }
        }

        Initance(DayGrid, _dayList, _initDayLocal);

        if (MonthGrid.transform.childCount != 0)
        {
            for (int i = 0; i < MonthGrid.transform.childCount; i++)
            {
                Destroy(MonthGrid.transform.GetChild(i).gameObject);
            }
        }

        Initance(MonthGrid, _monthList, _initMonthLocal);
    }

    /// <summary>
    /// 根据滚动位置取得选中项
    /// </summary>
    private string Changed(GridLayoutGroup Grid, List<int> initLocal, List<string> textList, int current, int type, string text)
    {
        // Subtracting 100 lines the scroll offset up with the recorded cell positions; only whole
        // units are compared.
        int local = (int)(Grid.GetComponent<RectTransform>().localPosition.y - 100);

        if (!local.Equals(current))
        {
            _isChanged = true;
            // Recorded positions are i * 80, so the window for entry i is from 80(i-1) - 40 to 80i
            // - 40. For example, local = 100 selects entry 2. Padding entries are never chosen,
            // and if no window matches, the previous text is kept.
            for (int i = 1; i < textList.Count - 1; i++)
            {
                if (local > initLocal[i - 1] - 40 && local < initLocal[i] - 40)
                {
                    text = textList[i];
                }
            }
            if (type == 0)
            {
                _currentYearY = local;
            }
            else if (type == 1)
            {
                _currentMonthY = local;
            }
            else
            {
                _currentDayY = local;
            }
        }
        else
        {
            _isChanged = false;
        }

        return text;

    }

    /// <summary>
    /// 创建List
    /// </summary>
    private List<string> SetList(int beginNum, int endNum, List<string> list)
    {
        if (list != null)
        {

            if (list.Count != 0)
            {
                // An existing list is reused when its last real value, just before the trailing
                // padding, already equals endNum - 1. Only the end value is compared.
                if (int.Parse(list[list.Count - 2]) == endNum - 1)
                {
                    return list;
                }
            }
        }

        // For example, SetList(1, 13, ...) gives 14 entries: "", "1" through "12", and "".
        list = new List<string>();
        list.Add("");
        for (int i = beginNum; i < endNum; i++)
        {
            list.Add(i.ToString());
        }
        list.Add("");
        _isChanged = false;
        return list;

    }

    /// <summary>
    /// 初始化控件
    /// </summary>
    private void Initance(GridLayoutGroup Grid, List<string> datas, List<int> local)
    {
        if (_textPatten == null)
        {
            _textPatten.GetComponent<RectTransform>().SetParent(gameObject.GetComponent<RectTransform>());
            _textPatten.name = _textPatten.name.Replace("(Clone)", "");
            _textPatten.transform.localScale = Vector3.one;
            _textPatten.transform.localPosition = Vector3.zero;

            _textPatten.SetActive(false);
        }

        Rect rect = Grid.GetComponent<RectTransform>().rect;
        int num = datas.Count;
        if (datas.Count % 1 != 0)
        {
            num += 1;
        }

        // The grid height is set to one cell plus spacing per entry, padding included, so the
        // scroll range covers every row.
        Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, (Grid.cellSize.y + Grid.spacing.y) * (num));

        for (int i = 0; i < datas.Count; i++)
        {
            GameObject obj = Instantiate(_textPatten);
            obj.SetActive(true);
            // Each cell is named by its index, and its text shows the list entry; padding entries
            // show empty text.
            obj.name = i + "";
            obj.AddComponent<LayoutElement>();
            obj.transform.SetParent(Grid.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.GetComponent<Text>().text = datas[i] + "";
            obj.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
            obj.GetComponent<Text>().fontSize = 40;
            obj.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
            obj.GetComponent<Text>().fontStyle = FontStyle.Normal;

            // The cell's local position was just set to zero, so the stored value is i * 80, the
            // same 80-unit row height that Init and Changed use.
            int y = (int)obj.transform.localPosition.y + i * 80;
            local.Add(y);
        }

    }

    /// <summary>
    /// Receives the selection as the three strings from the lists; a value stays empty if no row
    /// has been matched yet.
    /// </summary>
    public delegate void DateResult(string year, string month, string day);
}

/*
 * Lets the user pick a year, month and day from three vertical grids of text labels, then hands
 * the chosen strings to a callback. GetIntentHandle reads the callback and an optional "y-m-d"
 * start date, wires the buttons and calls Init. Init builds padded string lists, fills each grid
 * with one label per entry and scrolls the grids to the start date. From then on, Update polls
 * each grid's position every frame and maps it to a label through the stored per-label Y offsets.
 * Listening then trims the day and month lists to the chosen month and to today, and rebuilds
 * those grids. The OK button passes the current year, month and day strings, which stay empty
 * until a grid position has matched a label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UIDateChoose : UnityFramework.UIBase
{
    public Button CancelBtn;
    public Button OkBtn;
    public GridLayoutGroup YearGrid;
    public GridLayoutGroup MonthGrid;
    public GridLayoutGroup DayGrid;

    /// <summary>
    /// First year offered; Init lowers it to EndYear - 8 when it is not below EndYear.
    /// </summary>
    public int StartYear = 2001;
    /// <summary>
    /// Init overwrites this with the current year, so the year list always ends at this year.
    /// </summary>
    public int EndYear = 2019;

    /// <summary>
    /// Currently selected texts; they stay "" until Changed matches a grid position to a label, and
    /// Listening does nothing until year and month are both set.
    /// </summary>
    string _year = "";
    string _month = "";
    string _day = "";
    /// <summary>
    /// Label texts for each grid, built by SetList with one "" at each end, so real values sit at
    /// indices 1 to Count-2.
    /// </summary>
    List<string> _yearList;
    List<string> _monthList;
    List<string> _dayList;
    /// <summary>
    /// Y offset of each label in the matching grid, filled by Initance as index * 80 and read by
    /// Changed to find the label under the grid's position.
    /// </summary>
    private List<int> _initYearLocal;
    private List<int> _initMonthLocal;
    private List<int> _initDayLocal;

    public GameObject _textPatten;
    /// <summary>
    /// Last grid Y that Changed saw for each grid; Changed only re-matches a grid after it has
    /// moved away from this value.
    /// </summary>
    private int _currentYearY = 0;
    private int _currentMonthY = 0;
    private int _currentDayY = 0;
    /// <summary>
    /// Label colors for the selected entry (_intoColor) and every other entry (_outofColor), parsed
    /// in OnCreate.
    /// </summary>
    private Color _intoColor;
    private Color _outofColor;
    private string _currentYearText;
    /// <summary>
    /// Year label currently drawn in the selected color, kept so Changed can reset it when the
    /// selection moves.
    /// </summary>
    private Text _currentYearLabel;
    private string _currentMonthText;
    private string _currentDayText;
    /// <summary>
    /// Receives the year, month and day strings when OK is pressed; set from the "callback" intent
    /// extra.
    /// </summary>
    private Callback<string, string, string> _dateResult;

    public override void OnCreate()
    {
        base.OnCreate();

        ColorUtility.TryParseHtmlString("#949eac", out _outofColor);
        ColorUtility.TryParseHtmlString("#ffa144", out _intoColor);
    }

    void Update()
    {
        // Init creates these lists, so no grid is polled before the intent has been handled.
        if (_initDayLocal == null || _initDayLocal.Count == 0)
        {
            return;
        }

        // 监听年月日的变化
        _year = Changed(YearGrid, _initYearLocal, _yearList, _currentYearY, 0, _year);
        _month = Changed(MonthGrid, _initMonthLocal, _monthList, _currentMonthY, 1, _month);
        // The day grid may be absent; in that case Listening also returns early, so only year and
        // month are tracked.
        if (DayGrid != null)
        {
            _day = Changed(DayGrid, _initDayLocal, _dayList, _currentDayY, 2, _day);
        }

        // 月日规范
        Listening();
    }

    protected override void GetIntentHandle(UnityFramework.UIIntent intent)
    {
        base.GetIntentHandle(intent);

        // Both extras are optional: without a callback OK only closes the window, and a missing or
        // non-string initBirth falls back to a default date in Init.
        if (intent.ExistExtra("callback"))
        {
            _dateResult = intent.GetExtra("callback") as Callback<string, string, string>;
        }

        string initBirth = null;
        if (intent.ExistExtra("initBirth"))
        {
            initBirth = intent.GetExtra("initBirth") as string;
        }

        EventListener();
        Init( initBirth );
    }
    public override void OnBackPressed()
    {
        Close();
    }
    
    private void EventListener()
    {
        CancelBtn.onClick.AddListener(OnCancelClick);

        OkBtn.onClick.AddListener(OnOkClick);
    }

    void Init( string initBirth)
    {
        EndYear = System.DateTime.Now.Year;// 默认截止年为当年
        _initYearLocal = new List<int>();
        _initMonthLocal = new List<int>();
        _initDayLocal = new List<int>();

        // 取当前年
        EndYear = System.DateTime.Now.Year;
        // 验证起始年
        if (StartYear >= EndYear)
        {
            // StartYear becomes EndYear - 8, so the year list then holds nine years including
            // EndYear.
            StartYear = EndYear - 8;
        }

        // 年月日滚动的数量
        _yearList = SetList(StartYear, EndYear + 1, _yearList);
        _monthList = SetList(1, 13, _monthList);
        _dayList = SetList(1, 32, _dayList);

        //	初始化年月日
        Initance(YearGrid, _yearList, _initYearLocal);
        Initance(MonthGrid, _monthList, _initMonthLocal);
        Initance(DayGrid, _dayList, _initDayLocal);

        // 调直到初始年月日的位置
        if (string.IsNullOrEmpty(initBirth))
        {
            // The default date is three years before today, written without zero padding so it
            // matches the label strings that IndexOf searches.
            initBirth = (System.DateTime.Now.Year - 3) + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day;
        }

        string[] birthday = initBirth.Split('-');
        // Fewer than three parts (for example a string with no '-') falls back to the same default
        // built from EndYear; more than three parts matches neither branch and leaves the grids
        // unscrolled.
        if (birthday.Length < 3)
        {
            birthday = new string[3];
            int month = System.DateTime.Now.Month;
            int day = System.DateTime.Now.Day;
            birthday[0] = (EndYear - 3).ToString();
            birthday[1] = month.ToString();
            birthday[2] = day.ToString();
        }

        if (birthday.Length == 3)
        {
            // A value missing from its list (for example a year before StartYear, or a padded
            // "05") leaves that grid where it is.
            int yind = _yearList.IndexOf(birthday[0]);
            if (yind >= 0)
            {
                float x = YearGrid.GetComponent<RectTransform>().anchoredPosition.x;
                // Index 1 is the first real entry after the padding, so it maps to Y 0, and each
                // later entry moves the grid up one 80-unit row; for example, index 4 gives Y 240.
                float y = (yind - 1) * 80; // 每个"元素"高度 80
                YearGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }

            int mind = _monthList.IndexOf(birthday[1]);
            if (mind >= 0)
            {
                float x = MonthGrid.GetComponent<RectTransform>().anchoredPosition.x;
                float y = (mind - 1) * 80;
                MonthGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }

            int dind = _dayList.IndexOf(birthday[2]);
            if (dind >= 0)
            {
                float x = DayGrid.GetComponent<RectTransform>().anchoredPosition.x;
                float y = (dind - 1) * 80;
                DayGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }
        }
    }


    void Close()
    {
        UnityFramework.UIManager.Instance.CloseUI(this);
    }

    void OnCancelClick()
    {

        Close();
    }

    private void OnOkClick()
    {
        if (_dateResult != null)
        {
            // The strings are passed as they stand, so a grid that never matched a label yields
            // "".
            _dateResult(_year, _month, _day);
        }

        Close();
    }

    private void Listening()
    {
        //排除首尾两个空格
        if (_year == "" || _month == "" || DayGrid == null)
        {
            return;
        }

        // Both values come from non-empty list entries, which are always numbers, so the parses
        // succeed.
        int month = int.Parse(_month);
        int year = int.Parse(_year);
        //大月31
        if (month < 8 && month % 2 != 0 || month > 7 && month % 2 == 0)
        {
            // Months 1, 3, 5 and 7 (odd, below 8) and 8, 10 and 12 (even, above 7) get 31 days;
            // the upper bound is exclusive.
            _dayList = SetList(1, 32, _dayList);
        }
        //小月30
        else if (month > 2 && month < 8 && month % 2 == 0 || month > 8 && month % 2 != 0)
        {
            // Months 4, 6, 9 and 11 get 30 days, so only February reaches the leap-year test.
            _dayList = SetList(1, 31, _dayList);
        }
        //闰年二月29
        else if (year % 400 == 0 || year % 4 == 0 && year % 100 != 0)
        {
            // Gregorian leap rule: for example, 2000 and 2024 give 29 days, while 1900 and 2023
            // give 28.
            _dayList = SetList(1, 30, _dayList);
        }
        else {
            _dayList = SetList(1, 29, _dayList);
        }

        // 今年的月限RangeMonth
        int y = DateTime.Now.Year;  // 当年
        // In the current year, months stop at this month, and a chosen month at or past it also
        // stops days at today, so no later date can be picked.
        int m = DateTime.Now.Month; // 当月
        if (y == year)
        {
            _monthList = SetList(1, m + 1, _monthList);
            if (m <= month)
            {
                int d = DateTime.Now.Day;   // 当天
                _dayList = SetList(1, d + 1, _dayList);
            }
        }
        else
        {
            _monthList = SetList(1, 13, _monthList);
        }
        // A day past the end of the month now chosen becomes its last day.
        if (!_dayList.Contains(_day))
        {
            _day = _dayList[_dayList.Count - 2];
        }

        // 清呗，重新生成一遍了
        if (DayGrid.transform.childCount != 0)
        {
            // Object.Destroy takes effect at the end of the frame, so childCount stays fixed while
            // this loop runs and every old label is removed.
            for (int i = 0; i < DayGrid.transform.childCount; i++)
            {
                Destroy(DayGrid.transform.GetChild(i).gameObject);
            }
        }
        // Initance also refills _initDayLocal, so Changed matches against the shortened list.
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

    private string Changed(GridLayoutGroup Grid, List<int> initLocal, List<string> textList, int current, int type, string text)
    {
        // The grid position is shifted by 100 to line up with the offsets in initLocal, and
        // truncated to int so the change test compares whole units.
        int y = (int)(Grid.GetComponent<RectTransform>().localPosition.y - 100f);
        if (!y.Equals(current))
        {
            // Only real entries 1..Count-2 are tested, so padding is never chosen. With offsets
            // i*80, entry i wins when (i-1)*80-120 < y < i*80-120; for example, y 20 picks entry
            // 2, since -40 < 20 < 40.
            for (int i = 1; i < textList.Count - 1; i++)
            {
                //内容匹配
                if (y > initLocal[i - 1] - 120 && y < initLocal[i] - 120)
                {
                    // The bounds are strict, so a y exactly on a boundary matches nothing and the
                    // previous text is kept.
                    text = textList[i];
                }
            }

            // type 0, 1 and 2 stand for year, month and day; only the year grid is recolored here,
            // since month and day labels get their colors when Listening rebuilds them.
            if (type == 0)
            {
                _currentYearText = text;
                _currentYearY = y;

                if (_currentYearLabel != null)
                {
                    _currentYearLabel.color = _outofColor;
                }
                // Initance adds one child per list entry in order, so the list index of text is
                // also the child index of its label.
                Text L = YearGrid.transform.GetChild(_yearList.IndexOf(text)).GetComponent<Text>();
                _currentYearLabel = L;
                
                if (_currentYearLabel != null)
                {
                    _currentYearLabel.color = _intoColor;
                }
            }
            else if (type == 1)
            {
                _currentMonthY = y;
                _currentMonthText = text;
            }
            else
            {
                _currentDayY = y;
                _currentDayText = text;
            }
        }
        return text;
    }

    // 初始化
    List<string> SetList(int beginNum, int endNum, List<string> list)
    {
        // The list is reused when its last real entry already equals endNum - 1, so an unchanged
        // month length keeps the same list; beginNum is not compared.
        if (list != null && list.Count != 0 && int.Parse(list[list.Count - 2]) == endNum - 1)
        {
            return list;
        }
        else
        {
            // For example, SetList(1, 13, null) yields 14 entries: "", "1" to "12", "".
            list = new List<string>();

            list.Add(""); // 用于匹配布局【）
            for (int i = beginNum; i < endNum; i++)
            {
                list.Add(i.ToString());
            }
            list.Add(""); // 后面的用于匹配布局【）
        }

        return list;
    }

    /// <summary>
    /// 初始化年、月、日
    /// </summary>
    /// <param name="Grid"></param> 要初始化的年、月、日网格
    /// <param name="datas"></param> 年、月、日数据用于文本显示
    /// <param name="local"></param> 用于记录每个"元素"的Y坐标
    void Initance(GridLayoutGroup Grid, List<string> datas, List<int> local)
    {
        if (_textPatten != null)
        {
            // The pattern is kept as a hidden, reset template under this window; every label below
            // is a clone of it.
            _textPatten.GetComponent<RectTransform>().SetParent(gameObject.GetComponent<RectTransform>());
            _textPatten.name = _textPatten.name.Replace("(Clone)", "");
            _textPatten.transform.localScale = Vector3.one;
            _textPatten.transform.localPosition = Vector3.zero;
            _textPatten.SetActive(false);
        }

        //设置网格对象的尺寸为其总高度
        Rect rect = Grid.GetComponent<RectTransform>().rect;
        int count = datas.Count;
        if (datas.Count % 1 != 0)
        {
            count = count + 1;
        }
        // Grid height is one cell plus spacing per entry, padding included, so the scroll range
        // covers the whole list.
        Grid.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, (Grid.cellSize.y + Grid.spacing.y) * count);
        // Offsets are rebuilt from scratch so they match the labels created below.
        local.Clear();

        for (int i = 0; i < datas.Count; i++)
        {
            GameObject t = Instantiate(_textPatten) as GameObject;
            t.SetActive(true);
            t.name = i.ToString();
            t.AddComponent<LayoutElement>();
            t.transform.SetParent(Grid.transform);
            t.transform.localScale = Vector3.one;
            t.transform.localPosition = Vector3.zero;
            t.GetComponent<Text>().text = datas[i].ToString();
            t.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
            t.GetComponent<Text>().fontSize = 40;
            t.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
            t.GetComponent<Text>().fontStyle = FontStyle.Normal;
            string currentText;
            if (Grid == YearGrid)
            {
                currentText = _currentYearText;
            }
            else if (Grid == MonthGrid)
            {
                currentText = _currentMonthText;
            }
            else
            {
                currentText = _currentDayText;
            }
            // Only the label equal to the grid's last matched text gets the selected color; for
            // the year grid, Changed keeps this in step afterwards.
            if (datas[i] == currentText)
            {
                t.GetComponent<Text>().color = _intoColor;
            }
            else
            {
                t.GetComponent<Text>().color = _outofColor;
            }
            // Positions are stored as i * 80, matching the 80-unit step used when scrolling to the
            // initial date; a rebuild stores them anew.
            int y = (int)t.transform.localPosition.y + (i * 80);    //为年月日的每个"元素"设置Y坐标

            // 记录每一个元素的Y坐标
            local.Add(y);
        }
    }
}

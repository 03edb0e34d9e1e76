/*
 * Asks a shape question over several pictures and reports through _ChooseResultCallBack whether
 * the right picture was tapped. Refresh draws one distinct shape id per Image from a pool that
 * Init fills, leaving out the previous round's ids held in the shared ShapeData. It then picks one
 * drawn id as the answer and shows its shape text in QuestionT. A correct tap reports (true,
 * false). A wrong tap blocks input, starts shaking bg in Update and reports (false, true) after
 * half a second. GameRest's timer is stopped while the window is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;

public class UIParentLock : UIBase
{
    public Text QuestionT;
    public List<Image> ImageList;
    public List<GameObject> SpriteList;

    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private AudioClip _tipClip;

    public Callback CloseCallback;
    /// <summary>
    /// The values passed are (true, false) for a correct tap, (false, true) for a wrong one and
    /// (false, false) for closing.
    /// </summary>
    public Callback<bool, bool> _ChooseResultCallBack;

    public Transform bg;
    /// <summary>
    /// 题目信息列表
    /// </summary>
    private List<Shapedata> _shapedata;
    /// <summary>
    /// 正确的选项
    /// </summary>
    private int _right;
    /// <summary>
    /// 是否正在震动
    /// </summary>
    private bool _playing;
    /// <summary>
    /// 震动时间计时器
    /// </summary>
    private float _timer;
    /// <summary>
    /// 两次抖动之间的间隔时间
    /// </summary>
    public float Duration = 0.3f;
    /// <summary>
    /// 震动最小值
    /// </summary>
    public Vector2 Min;
    /// <summary>
    /// 震动最大值
    /// </summary>
    public Vector2 Max;

    /// <summary>
    /// bg's local position at creation. Each shake offsets from it rather than from the last shaken
    /// spot, so the panel never drifts.
    /// </summary>
    private Vector3 _origin;

    public override void OnBackPressed()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        Init();
        _closeBtn.onClick.AddListener(OnCloseClick);
        _origin = bg.transform.localPosition;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (ImageList != null)
        {
            ImageList.Clear();
        }
        AudioManager.Instance.StopSound(_tipClip);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // GameRest's timer is paused while the question is shown and is turned back on in OnStop.
        GameRest.Instance.RunTimer = false;
        _handelAble = true;
        // The "init" argument makes Refresh reset the shape data count before the first question.
        Refresh("init");
        AudioManager.Instance.PlaySound(_tipClip);
    }

    public override void OnStop()
    {
        base.OnStop();
        // The close callback is cleared on stop, so a later showing must set it again.
        CloseCallback = null;
        GameRest.Instance.RunTimer = true;
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public void InitData(Callback<bool,bool> ChooseResultCallBack)
    {
        _ChooseResultCallBack = ChooseResultCallBack;
    }

    /// <summary>
    /// 随机选项
    /// </summary>
    private List<int> _shapeList = new List<int>();
    /// <summary>
    /// Ids in LastID are taken out of the pool before drawing and added back afterwards, so the new
    /// round avoids the last round's shapes. For example, with 10 ids, 4 images and 4 last ids, the
    /// draw uses 6 ids and leaves 2, and then 4 plus 4 ids are added back, giving 10. The pool
    /// minus LastID must hold at least ImageList.Count ids, or indexing the empty pool throws.
    /// </summary>
    public void Refresh(string init)
    {
        if (!_handelAble)
            return;

        ShapeXToData _shapeXToData = XmlManager.Instance.ShapeData;
        if (init == "init")
            _shapeXToData.ResetCount();
        //试卷内容
        List<int> qus = new List<int>();

        List<int> LastID = _shapeXToData.LastID;
        if (LastID != null)
            for (int i = 0; i < LastID.Count; i++)
            {
                _shapeList.Remove(LastID[i]);
            }

        for (int i = 0; i < ImageList.Count; i++)
        {
            // Random.Range with int bounds excludes the upper bound, so index is a valid position
            // in the shrinking pool.
            int index = UnityEngine.Random.Range(0, _shapeList.Count);
            qus.Add(_shapeList[index]);
            _shapeList.Remove(_shapeList[index]);
        }

        _shapeXToData.SetList(qus);

        LoadImage(qus);
        int idx = UnityEngine.Random.Range(0, qus.Count);
        // Stored as the id minus 1, the same form OnClick gets from a tapped object's name.
        _right = qus[idx] - 1;
        SetQusText(qus, idx);

        _shapeList.AddRange(qus);
        if (LastID != null)
            for (int i = 0; i < LastID.Count; i++)
            {
                _shapeList.Add(LastID[i]);
            }
    }

    public void OnClick(GameObject ob)
    {
        if (!_handelAble)
            return;

        int num;
        // The tapped object's name holds its shape id, as set in LoadImage. A non-numeric name
        // parses as 0, which gives -1, and that never equals _right.
        int.TryParse(ob.name, out num);
        if (_handelAble)
        {
            if ((num - 1) == _right)
            {
                _ChooseResultCallBack(true, false);
            }
            else
            {
                _handelAble = false;
                // Invoke counts scaled time, so below a time scale of 1 the failure is reported at
                // once instead of through the delayed call.
                if (Time.timeScale < 1)
                {
                    _ChooseResultCallBack(false, true);
                    return;
                }
                // Starts the shaking in Update. FailCloseUI then reports the failure after half a
                // second.
                _playing = true;
                Invoke("FailCloseUI",0.5f);
            }
        }

    }
    /// <summary>
    /// 震动帧处理
    /// </summary>
    void Update()
    {
        if (_playing)
        {
            _timer += Time.deltaTime;
            // Moves bg to one new random offset every Duration seconds; at 0.3 and 60 fps that is
            // about every 19 frames.
            if (_timer > Duration)
            {
                DoShake();
                _timer = 0;
            }
        }
    }
    /// <summary>
    /// 执行震动
    /// </summary>
    private void DoShake()
    {
        var x = _origin.x + UnityEngine.Random.Range(Min.x, Max.x);
        var y = _origin.y + UnityEngine.Random.Range(Min.y, Max.y);
        // x and y are the stored origin plus the offset, while z comes from this component's own
        // transform.
        bg.transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }


    private void FailCloseUI()
    {
        _ChooseResultCallBack(false, true);
    }

    public void OnCloseClick()
    {
        // After a wrong answer, input is blocked, so closing is ignored too.
        if (!_handelAble)
            return;
        if (CloseCallback != null)
            CloseCallback();
        _ChooseResultCallBack(false, false);
    }

    public void OnRefreshClick()
    {
        
    }

    private void Init()
    {
        ShapeXToData _shapeXToData = XmlManager.Instance.ShapeData;
        // The pool is filled once at creation with every shape id. A missing or empty ShapeData
        // leaves the pool empty and _shapedata null.
        if (_shapeXToData != null && _shapeXToData.List.Count > 0)
        {
            _shapedata = _shapeXToData.List;
            for (int i = 0; i < _shapedata.Count; i++)
            {
                var item = _shapedata[i];
                _shapeList.Add(item.Id);
            }

        }
    }

    private void SetQusText(List<int> qus, int right)
    {
        // Entries are looked up at the id minus 1, so ids must run from 1 to n in list order.
        Shapedata _mChoiceInfo = _shapedata[qus[right] - 1];
        QuestionT.text = _mChoiceInfo.Shape;

    }

    private void LoadImage(List<int> qus)
    {
        for (int i = 0; i < ImageList.Count; i++)
        {
            Shapedata _mChoiceInfo = _shapedata[qus[i] - 1];
            // Naming the image with its shape id is what lets OnClick tell which shape was tapped.
            ImageList[i].name = _mChoiceInfo.Id.ToString();
            ChangePic(ImageList[i], _mChoiceInfo.Path);
        }
    }

    private void ChangePic(Image image, string namePic)
    {
        // Keeps the last sprite object whose name matches the path. With no match, it falls back
        // to index 0.
        int index = 0;
        if (SpriteList != null)
        {
            for (int i = 0; i < SpriteList.Count; i++)
            {
                if (namePic == SpriteList[i].name)
                {
                    index = i;
                }
            }

        }
        // The sprite is taken from that object's SpriteRenderer, so each SpriteList entry needs
        // one.
        image.sprite = SpriteList[index].GetComponent<SpriteRenderer>().sprite;

    }

}

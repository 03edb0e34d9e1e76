/*
 * Alert screen driven entirely by intent extras. GetIntentHandle copies title, tip, content,
 * button list, close handler, alignment and closeable flag into fields, then destroys any previous
 * buttons, instantiates one prefab per AlertBtnInfo and refreshes the labels. The close-button
 * listener is attached in OnVisible and detached in OnStop, so it exists only while the alert is
 * visible. A button click runs its callback and closes the alert when CloseAlert is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 警告界面
/// </summary>
public class UIAlert : UIBase
{
    [SerializeField] private GameObject PrefabBtnItem;
    [SerializeField] private Text _titleLabel;
    [SerializeField] private Text _tipLabel;
    [SerializeField] private Text _contentLabel;
    [SerializeField] private Transform _btnContainer;
    [SerializeField] private Button _closeBtn;

    private string _title;
    private string _tip;
    private string _content;
    private List<UnityEngine.UI.Button> _btns = new List<Button>();
    private List<AlertBtnInfo> _btnInfos;
    private Callback _closeHandler;
    private TextAnchor _contentAlignment;

    public UIAlert()
    {
        // Starts empty so an intent without "btns" yields an alert with no action buttons rather
        // than a null list.
        _btnInfos = new List<AlertBtnInfo>();
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy()
    {
        // Clears the per-button listeners; the close button's listener is removed by OnStop.
        for (int i = 0; i < _btns.Count; i++)
        {
            _btns[i].onClick.RemoveAllListeners();
        }
        _closeHandler = null;
        _btns = null;
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("title"))
        {
            _title = intent.GetExtra("title") as string;
        }

        if (intent.ExistExtra("tip"))
        {
            _tip = intent.GetExtra("tip") as string;
        }

        if (intent.ExistExtra("content"))
        {
            _content = intent.GetExtra("content") as string;
        }

        if (intent.ExistExtra("btns"))
        {
            _btnInfos = intent.GetExtra("btns") as List<AlertBtnInfo>;
        }

        if (intent.ExistExtra("onClose"))
        {
            _closeHandler = intent.GetExtra("onClose") as Callback;
        }

        if(intent.ExistExtra("content_alignment"))
        {
            _contentAlignment = (TextAnchor)intent.GetExtra("content_alignment");
        }

        if (intent.ExistExtra("closeable"))
        {
            bool closeable = (bool) intent.GetExtra("closeable");
            // Hides the close button when closeable is false; without the key its active state
            // stays as authored or as last set.
            _closeBtn.gameObject.SetActive(closeable);
        }

        // Old buttons must go first, otherwise handling another intent on the same instance would
        // append a second set to the container.
        RemoveBtns();
        CreateBtns();
        UpdateView();
    }

    /// <summary>
    /// 清理按钮
    /// </summary>
    private void RemoveBtns()
    {
        while (_btns.Count > 0)
        {
            _btns[0].onClick.RemoveAllListeners();
            Object.Destroy(_btns[0].gameObject);
            _btns.RemoveAt(0);
        }
    }

    /// <summary>
    /// 创建按钮
    /// </summary>
    private void CreateBtns()
    {
        if (_btnInfos != null && _btnInfos.Count > 0)
        {
            
            for (int i = 0; i < _btnInfos.Count; i++)
            {
                GameObject btnObj = GameObject.Instantiate(PrefabBtnItem, _btnContainer);
                // Copies the loop variable so each click lambda captures its own index; with two
                // buttons the first reports 0 and the second 1.
                int index = i;
                Button btn = btnObj.GetComponent<Button>();
                Text name = btn.GetComponentInChildren<Text>();
                if (name != null)
                {
                    name.text = _btnInfos[i].Name;
                }
                // Each button's "btnIndex" controller is set to its position in the list.
                var controller = ControllerUtil.GetController(btnObj.transform, "btnIndex");
                controller.SetSelectedIndex(i);
                btn.onClick.AddListener(() =>
                {
                    OnBtnClick(index);
                });
                _btns.Add(btn);
            }
        }

        // A lone button gets controller index 1 instead of 0, so a single button uses the same
        // state as the second button of a pair.
        if (_btns.Count == 1)
        {
            var controller = ControllerUtil.GetController(_btns[0].transform, "btnIndex");
            controller.SetSelectedIndex(1);
        }
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    private void UpdateView()
    {
        if (!string.IsNullOrEmpty(_title))
        {
            _titleLabel.gameObject.SetActive(true);
            _titleLabel.text = _title;
        }
        else
        {
            _titleLabel.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(_tip))
        {
            _tipLabel.gameObject.SetActive(true);
            _tipLabel.text = _tip;
        }
        else
        {
            _tipLabel.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(_content))
        {
            _contentLabel.gameObject.SetActive(true);
            _contentLabel.text = _content;
            _contentLabel.alignment = _contentAlignment;
        }
        else
        {
            _contentLabel.gameObject.SetActive(false);
        }

        // Forces the button container's layout to recompute now so sizes are correct on the first
        // visible frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_btnContainer as RectTransform);
    }

    private void AddEvents()
    {
        _closeBtn.onClick.AddListener(OnCloseBtnClick);
    }

    private void RemoveEvents()
    {
        _closeBtn.onClick.RemoveListener(OnCloseBtnClick);
    }

    private void OnCloseBtnClick()
    {
        // The close handler, if any, runs before the alert is closed.
        if (_closeHandler != null)
        {
            _closeHandler();
        }
        Close();
    }

    /// <summary>
    /// 按钮点击
    /// </summary>
    /// <param name="index"></param>
    void OnBtnClick(int index)
    {
        // Callback first, then close; a button with CloseAlert false keeps the alert open after
        // running its callback.
        if (_btnInfos[index].Callback != null)
        {
            _btnInfos[index].Callback();
        }
        
        if (_btnInfos[index].CloseAlert)
        {
            Close();
        }
    }

    /// <summary>
    /// 返回键不关闭弹窗
    /// </summary>
    public override void OnBackPressed()
    {
    }

    /// <summary>
    /// All closing goes through the UI manager rather than deactivating the object directly.
    /// </summary>
    private void Close()
    {
        UIManager.Instance.CloseUI(this);
    }
}

/*
 * Popup that shows the progress of a ProgressableCommandBase supplied through intent extras.
 * "command" is required; "title", "tip", "closeable" and "onComplete" are optional.
 * GetIntentHandle subscribes to the command's callbacks and then starts it. Progress updates the
 * label and slider, and completion passes the command to onComplete and closes the popup. The
 * close button stops the command and closes. OnDestroy detaches the handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIProgressTip : UIBase
{
    [SerializeField]
    private Image _bg = null;
    [SerializeField]
    private Button _closeBtn = null;
    [SerializeField]
    private Text _titleLabel = null;
    [SerializeField]
    private Text _tipLabel = null;
    [SerializeField]
    private Text _progressLabel = null;
    [SerializeField]
    private Slider _progressBar = null;

    /// <summary>
    /// Kept so the progress and completion handlers can be detached in OnDestroy.
    /// </summary>
    private ProgressableCommandBase _command = null;

    private Callback<object> _onComplete = null;

    private string _titleString = null;
    private string _tipString = null;

    public override void OnCreate()
    {
        base.OnCreate();

        _progressBar.value = 0;
        _progressLabel.text = "0%";
    }

    public override void OnStop()
    {
        // The close listener is added on OnVisible and removed both here and in OnDestroy.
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
        RemoveEvents();

        if (_command != null)
        {
            _command.OnCommandProgress -= OnCommandProgress;
            _command.OnCommandComplete -= OnCommandComplete;
            _command = null;
        }

        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        // A maximum of 100 lets percents map directly onto the slider.
        _progressBar.maxValue = 100;

        // The command must be present: Start is called below outside this null check.
        _command = intent.GetExtra("command") as ProgressableCommandBase;

        if (_command != null)
        {
            _command.OnCommandProgress += OnCommandProgress;
            _command.OnCommandComplete += OnCommandComplete;
        }

        if (intent.ExistExtra("title"))
        {
            _titleString = intent.GetExtra("title") as string;
            _titleLabel.text = _titleString;
        }

        if (intent.ExistExtra("tip"))
        {
            _tipString = intent.GetExtra("tip") as string;
            _tipLabel.text = _tipString;
        }

        if (intent.ExistExtra("closeable"))
        {
            // The extra must be a boxed bool. When "closeable" is absent, the button keeps its
            // prefab state.
            bool closeable = (bool)intent.GetExtra("closeable");
            _closeBtn.gameObject.SetActive(closeable);
        }

        _onComplete = intent.GetExtra("onComplete") as Callback<object>;

        // Starting after subscribing means no progress report can arrive before the handlers are
        // attached.
        _command.Start();
    }

    private void OnCommandProgress(int percent)
    {
        _progressLabel.text = percent + "%";
        _progressBar.value = percent;
    }

    /// <summary>
    /// Commands pass themselves as obj, so onComplete receives the finished command.
    /// </summary>
    private void OnCommandComplete(object obj)
    {
        if (_onComplete != null)
        {
            _onComplete(obj);
        }

        UIManager.Instance.CloseUI(this);
    }

    private void UpdateView()
    {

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
        if (_command != null)
        {
            _command.Stop();
        }

        UIManager.Instance.CloseUI(this);
    }

    public override void OnBackPressed()
    {
        // Back acts as close only while the close button is shown.
        if (_closeBtn.gameObject.activeSelf)
        {
            OnCloseBtnClick();
        }
    }
}

/*
 * Loading screen driven by a ProgressableCommandBase passed as the "command" intent extra. It
 * mirrors the command's percent on a 0–100 slider and label, and closes itself when the command
 * completes. It unsubscribes from the command when destroyed.
 */
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;
public class UILoading : UIBase {
    ProgressableCommandBase _progressCommand;

    [SerializeField]
    Slider _slider;

    [SerializeField]
    Text _progressLabel;

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("command"))
        {
            _progressCommand = intent.GetExtra("command") as ProgressableCommandBase;
            _progressCommand.OnCommandComplete += OnLoadingComplete;
            _progressCommand.OnCommandProgress += OnLoadingProgress;
            // If the command is already at 100 when handed over, the screen closes at once instead
            // of waiting for a completion event.
            if (_progressCommand.Percent >= 100)
            {
                UIManager.Instance.CloseUI(this);
            }
        }
    }

    public override void OnCreate() {
        base.OnCreate();
        // The slider range is set to 0–100 to match the integer percent passed to
        // OnLoadingProgress.
        _slider.maxValue = 100;
    }

    public override void OnDestroy() {
        if (_progressCommand != null) {
            _progressCommand.OnCommandComplete -= OnLoadingComplete;
            _progressCommand.OnCommandProgress -= OnLoadingProgress;
            _progressCommand = null;
        }
        base.OnDestroy();
    }

    public override void OnVisible() {
        base.OnVisible();
    }

    public override void OnStop() {
        base.OnStop();
    }

    public override void OnResume() {
        base.OnResume();
    }

    public override void OnPause() {
        base.OnPause();
    }

    /// <summary>
    /// Left empty so the back key cannot close the loading screen.
    /// </summary>
    public override void OnBackPressed() {
    }


    void OnLoadingProgress(int percent){
        _slider.value = percent;
        // A value of 42 shows as 42%.
        _progressLabel.text = percent + "%";
    }

    void OnLoadingComplete(object data){
        UIManager.Instance.CloseUI(this);
    }
}

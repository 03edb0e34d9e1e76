/*
 * Loading screen without a progress display: it subscribes to the "command" intent extra's events
 * only to close itself on completion, or at once if the command is already at 100. It drops the
 * subscriptions when destroyed.
 */
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;
public class UILoadingSimple : UIBase {
    ProgressableCommandBase _progressCommand;

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("command"))
        {
            _progressCommand = intent.GetExtra("command") as ProgressableCommandBase;
            _progressCommand.OnCommandComplete += OnLoadingComplete;
            _progressCommand.OnCommandProgress += OnLoadingProgress;
            // Covers a command that finished before this screen received it, when no completion
            // event would still arrive.
            if (_progressCommand.Percent >= 100)
            {
                UIManager.Instance.CloseUI(this);
            }
        }
    }

    public override void OnCreate() {
        base.OnCreate();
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
    /// Left empty so the back key cannot close the screen.
    /// </summary>
    public override void OnBackPressed() {
    }


    /// <summary>
    /// Subscribed for symmetry with OnDestroy, but the progress value is not shown anywhere.
    /// </summary>
    void OnLoadingProgress(int percent){
    }

    void OnLoadingComplete(object data){
        UIManager.Instance.CloseUI(this);
    }
}

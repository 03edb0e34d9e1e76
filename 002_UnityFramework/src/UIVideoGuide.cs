using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityFramework;

/// <summary>
/// Full-screen guide video read from Resources at the intent's "path". Callers set
/// VideoGuidePlaying before opening it and wait for it to clear; it clears when the video ends or
/// is closed, after which the intent's "onClose" runs.
/// </summary>
public class UIVideoGuide : UIBase
{
    public static bool VideoGuidePlaying;

    [SerializeField]
    private VideoPlayer _videoPlayer;

    [SerializeField]
    private Button _closeBtn;

    private Callback _onClose;

    public override void OnCreate()
    {
        base.OnCreate();
        _closeBtn.onClick.AddListener(Close);
        _videoPlayer.loopPointReached += OnVideoEnd;
    }

    public override void OnDestroy()
    {
        _closeBtn.onClick.RemoveListener(Close);
        _videoPlayer.loopPointReached -= OnVideoEnd;
        base.OnDestroy();
    }

    public override void OnBackPressed()
    {
        Close();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        VideoGuidePlaying = true;
        _onClose = intent.GetExtra("onClose") as Callback;
        _videoPlayer.clip = Resources.Load<VideoClip>((string)intent.GetExtra("path"));
        _videoPlayer.Play();
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        Close();
    }

    /// <summary>
    /// Openers may have frozen game time and paused sound for the video; both come back here.
    /// </summary>
    private void Close()
    {
        _videoPlayer.Stop();
        Time.timeScale = 1;
        AudioManager.Instance.ContinueSound();
        VideoGuidePlaying = false;
        UIManager.Instance.CloseUI(this);
        _onClose?.Invoke();
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Classroom and fun-animation steps: one video played from a URL. Watching it to the end passes
/// the step and moves on; leaving early goes through QuitStep like every step.
/// </summary>
public class VideoStep : StepBase
{
    [SerializeField]
    private VideoPlayer videoPlayer;

    public override void Awake()
    {
        base.Awake();
        // Both video types carry no questions and no Lua, and every step rule treats them alike.
        gameType = ETOPICSTEP_TYPE.Classroom;
    }

    /// <summary>
    /// Called while the step loads, before BeginStep, so the video is ready when it starts.
    /// </summary>
    public void PrepareForUrl(string url)
    {
        videoPlayer.source = VideoSource.Url;
        videoPlayer.url = url;
        videoPlayer.Prepare();
    }

    public override void BeginStep()
    {
        base.BeginStep();
        videoPlayer.loopPointReached += OnVideoEnd;
        videoPlayer.Play();
    }

    protected override void InitData()
    {
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        videoPlayer.loopPointReached -= OnVideoEnd;
        SaveArchive();
    }

    protected override IEnumerator IeShowGameOver()
    {
        yield return base.IeShowGameOver();
        FinishStep();
    }
}

/*
 * Plays the intro story video. OnCreate hooks up the skip button, starts loading the startvideo
 * clip through ResourcesManager, and resizes the video area for screens narrower than 16:9. When
 * loading finishes, LoadStoryLineDone assigns the clip to the VideoPlayer without starting it.
 * Play then starts playback, calls back once the video is running, and calls Finish when the clip
 * length has passed. Skipping and finishing share one path that runs _finishCallBack, pauses the
 * player and raises a play count in PlayerPrefs, which CheckStoryVideoShow reads to allow the
 * video at most twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityFramework;

public class UIStoryLineVideo : UIBase
{
    public VideoPlayer _videoPlayer;
    public Button _skipBtn;

    [SerializeField]
    private RectTransform _videoRange;

    private Coroutine co_LoadVideo;

    public Callback _finishCallBack;

    public override void OnCreate()
    {
        base.OnCreate();
        InitData();
        Begin("startvideo");
        Vector2 uiRootSize = UIManager.Instance.UIRootSize;
        float scale = uiRootSize.x / uiRootSize.y;

        // Below 16:9 the area keeps full width with a 16:9 height: a 1024 by 768 root gives 1024 /
        // 1280 = 0.8, so the second component becomes 720 * 0.8 = 576.
        if (uiRootSize.x!= uiRootSize.y && scale < 1.7777778f)
        {
            float scalePercentage = uiRootSize.x / 1280f;
            float videoWidth = 720f * scalePercentage;
            _videoRange.sizeDelta = new Vector2(uiRootSize.x, videoWidth);
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        _videoPlayer.Stop();
        _skipBtn.onClick.RemoveListener(OnClickSkipBtn);

        GameRest.Instance.RunRestTipInEnd = false;
    }

    public override void OnVisible()
    {
        base.OnVisible();

        GameRest.Instance.RunRestTipInEnd = true;
    }

    public override void OnDestroy()
    {
        if(co_LoadVideo != null)
        {
            CoroutineManager.Instance.StopCoroutine(co_LoadVideo);
            co_LoadVideo = null;
        }
        base.OnDestroy();
    }

    void InitData()
    {
        _skipBtn.onClick.AddListener(OnClickSkipBtn);
    }

    /// <summary>
    /// 播放视频族的入口
    /// </summary>
    void Begin(string videoName)
    {
        CoroutineManager.Instance.StartCoroutine(LoadStoryLineVideo(videoName));
    }

    /// <summary>
    /// 载入剧情动画
    /// </summary>
    IEnumerator LoadStoryLineVideo(string videoName)
    {
        AssetItem item = new AssetItem("asidevideo", videoName).SetHotUpdate(false).SetFinishCallBack(LoadStoryLineDone);
        ResourcesManager.Instance.Load(item);
        // The coroutine only issues the load and yields one frame; the clip arrives through
        // LoadStoryLineDone.
        yield return null;
    }

    private void LoadStoryLineDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            // Takes the object stored under the first asset name, then unloads the item and keeps
            // only the clip reference.
            VideoClip clip = (VideoClip)loadItem.AssetObjectDic[loadItem.AssetNameList[0]];
            ResourcesManager.Instance.UnLoad(loadItem);

            _videoPlayer.clip = clip;
            _videoPlayer.targetCamera = UIManager.Instance.UICamera();
            _videoPlayer.waitForFirstFrame = true;
            _videoPlayer.EnableAudioTrack(0, true);
        }
        else
        {
            Debug.LogError("剧情动画加载失败");
            // A failed load is handled like a skip, so the finish callback still runs and the show
            // count still rises.
            Finish();
        }
    }

    public void Play(Callback afterPlay)
    {
        StartCoroutine(PlayComplete(afterPlay));
    }

    public void Finish()
    {
        OnClickSkipBtn();
    }

    IEnumerator PlayComplete(Callback afterPlay)
    {
        _videoPlayer.Play();
        // afterPlay runs only once the player reports isPlaying, and Finish is timed by the clip's
        // length from that point instead of by an end event.
        yield return new WaitUntil(() =>
        {
            return (_videoPlayer.isPlaying);
        });
        
        afterPlay?.Invoke();
        
        yield return new WaitForSeconds((float)_videoPlayer.clip.length);
        Finish();
    }

    void OnClickSkipBtn()
    {
        _finishCallBack?.Invoke();
        _videoPlayer.Pause();

        //主动跳过视频也记录
        UIStoryLineVideo.AddStoryVideoShowCount();
    }

    /// <summary>
    /// Empty override, so the back key does nothing while the video is showing.
    /// </summary>
    public override void OnBackPressed()
    {

    }

    public static bool CheckStoryVideoShow()
    {
        bool needShow = false;
        //指定课程 播放演示视频
        if (!PlayerPrefs.HasKey("StroyVideoShow"))
        {
            needShow = true;
        }
        else
        {
            //两次机会
            if (PlayerPrefs.GetInt("StroyVideoShow") < 2)
            {
                needShow = true;
            }
        }
        return needShow;
    }

    public static int GetStoryVideoShowCount()
    {
        int showCount = 0;
        if (PlayerPrefs.HasKey("StroyVideoShow"))
        {
            showCount = PlayerPrefs.GetInt("StroyVideoShow");
        }
        return showCount;
    }

    public static void AddStoryVideoShowCount()
    {
        if (!PlayerPrefs.HasKey("StroyVideoShow"))
        {
            PlayerPrefs.SetInt("StroyVideoShow", 1);
        }
        else
        {
            int showCount = PlayerPrefs.GetInt("StroyVideoShow");
            showCount++;
            PlayerPrefs.SetInt("StroyVideoShow", showCount);
        }
    }
}

/*
 * Rest screen that counts down 300 seconds by wall clock and then closes itself. On creation it
 * marks GameRest as resting, sends CloseTouchBroadcast and starts loading the rest music. When
 * shown, it plays a tip sound, records the start time and nearly freezes Time.timeScale after 0.1
 * s. The unlock button opens the parent lock, and a successful result closes the screen early.
 * OnDestroy resets the resting flag, resumes the previous music unless a video step is playing,
 * restores timeScale to 1 and sends OpenTouchBroadcast.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

public class UIRest : UIBase, IPointerClickHandler
{
    private const ushort CloseTouchBroadcast = 1008;
    private const ushort OpenTouchBroadcast = 1005;

    [SerializeField]
    private Text _txtTime = null;
    [SerializeField]
    private Button _unlockBtn = null;

    //开始休息的时间
    private DateTime _enableTime;
    //已经过去的时间
    private TimeSpan _timeSpan;
    /// <summary>
    /// Seconds left in the rest, starting at 300 in OnVisible.
    /// </summary>
    private float _restTime = 0;

    private ushort btnShowTime = 5;

    private bool isCurrentPlayMusicBg;

    public override void OnCreate()
    {
        base.OnCreate();
        GameRest.Instance.IsResting = true;
        BroadcastManager.Broadcast(CloseTouchBroadcast);
        _unlockBtn.onClick.AddListener(OnUnlockBtnClick);

        string[] assetName = new string[] { "BGM_Rest" };
        // Loads "BGM_Rest" from the "audio/bgm" bundle with hot update enabled. BGMLoadDone plays
        // the clip when loading finishes.
        AssetItem assetItem = new AssetItem("audio/bgm", assetName).SetHotUpdate(true).SetFinishCallBack(BGMLoadDone, null, null);
        ResourcesManager.Instance.Load(assetItem);
    }

    public override void OnDestroy()
    {
        GameRest.Instance.IsResting = false;
        base.OnDestroy();

        if (!GameRest.Instance.IsVideoStepPlaying)
        {
            AudioManager.Instance.PlayMusic(ProxyPlayer.Instance.curBGM);
        }

        Time.timeScale = 1;

        BroadcastManager.Broadcast(OpenTouchBroadcast);
    }

    public override void OnVisible()
    {
        base.OnVisible();

        AudioManager.Instance.StopSound();
        AudioManager.Instance.PlaySound("audio/parent", "Parent_RestTip", true, clip => { });
        _restTime = 300;
        // The countdown is based on DateTime.Now, so the near-zero timeScale does not slow it.
        _enableTime = DateTime.Now;
  
        StartCoroutine(DelayToZoomTimeScale(0.00000001f));
    }

    private IEnumerator DelayToZoomTimeScale(float value)
    {
        // This wait uses scaled time, so it runs at the current scale before the slowdown takes
        // effect.
        yield return new WaitForSeconds(0.1f);
        Time.timeScale = value;
        yield return null;
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {

    }

    private void OnUnlockBtnClick()
    {
        // Time runs normally while the lock panel opens. OnParentLockPanelShow slows it again once
        // the panel is shown.
        Time.timeScale = 1;
        UIManager.Instance.OpenUI(EUITYPE.ParentLock, OnParentLockPanelShow);

        isFirstClick = true;
        screenClickTime = _restTime;
    }

    private void OnParentLockPanelShow(UIBase uiBase)
    {
        isFirstClick = false;
        Time.timeScale = 0.00000001f;
        (uiBase as UIParentLock).InitData(ParentLockResult);
    }

    /// <summary>
    /// Every result closes the lock panel, but only a true result also closes the rest screen.
    /// </summary>
    private void ParentLockResult(bool boo, bool isError)
    {   
        UIManager.Instance.CloseUI(EUITYPE.ParentLock);

        if (!boo)
        {   
            UIManager.Instance.CloseUI(EUITYPE.ParentLock);
            return;
        }

        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
        UIManager.Instance.CloseUI(this);
    }

    private void ScreenAnswer()
    {
        float dc = Math.Abs(screenClickTime - _restTime);
    }

    private void Update()
    {
        if (_unlockBtn.gameObject.activeSelf)
        {
            ScreenAnswer();
        }

        // The label shows the value from the previous frame before it is recomputed. For example,
        // 125.4 s elapsed gives 174.6, which the next frame shows as "02:54".
        _timeSpan = DateTime.Now - _enableTime;
        if (_restTime > 0)
        {
            // The cast to int binds before the division, so 174.6 becomes 174, which is 2 minutes
            // and 54 seconds.
            _txtTime.text = string.Format("{0:D2}:{1:D2}", (int)_restTime / 60, (int)_restTime % 60);
            _restTime = 300 - (float)_timeSpan.TotalSeconds;
        }
        else
        {
            // Closing triggers OnDestroy, which restores time, music and touch.
            UIManager.Instance.CloseUI(this);
        }
    }

    private float unLockBtnClickTime = 0;
    private float screenClickTime = 0;
    private bool isFirstClick = false;

    public void OnPointerClick(PointerEventData eventData)
    {

        // Records the remaining seconds at the moment of each screen tap.
        screenClickTime = _restTime; 
        isFirstClick = false;
    }

    private void BGMLoadDone(AssetItem item)
    {
        if (item == null)
        {
            return;
        }
        // Only a finished load plays the clip. The item is unloaded right after the clip is handed
        // to AudioManager.
        if (item.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            UnityEngine.Object bgmObject;
            if (item.AssetObjectDic.TryGetValue("BGM_Rest", out bgmObject))
            {
                AudioManager.Instance.PlayMusic(bgmObject as AudioClip);
            }

            ResourcesManager.Instance.UnLoad(item);
        }
        else
        {
            Debug.LogError("背景音乐加载失败 " + item.AssetBundleName);
        }
    }
}

/*
 * Loading screen shown before a lesson step: it picks one themed page, title and sound from the
 * step and topic types in the intent, then follows resource loading and downloading through
 * broadcast events and closes itself once loading is done. The handlers bound in AddEvents cover
 * load start, per-item load counts, download start, download counts, download end and load done.
 * Download start runs a polling coroutine that drives the slider and the network-speed text. Load
 * done tweens the progress to 100 over a time meant to keep the screen up for about ForceStayTime
 * seconds after it became visible, then broadcasts completion and closes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 模块加载界面
/// </summary>
public class UIModeLoading : UIBase
{
	[SerializeField]
	private GameObject FunAnimationPage;

	[SerializeField]
	private GameObject ClassroomPage;

	[SerializeField]
	private GameObject PlayWithMePage;

	[SerializeField]
	private GameObject SayWithMePage;

	[SerializeField]
	private GameObject WriteWithMePage;

	[SerializeField]
	private GameObject SpellWithMePage;

	[SerializeField]
	private GameObject ReStudyPage;

	[SerializeField]
	private GameObject ReviewPage;

	[SerializeField]
	private Text TitleText;

	[SerializeField]
	private Text ProgressText;

	/// <summary>
	/// 最小停留时间 单位秒
	/// </summary>
	[SerializeField]
	private float ForceStayTime;

	/// <summary>
	/// UpdateView indexes this array directly at positions 0 to 7, so it needs at least eight
	/// clips; index 5 is the review sound.
	/// </summary>
	[SerializeField]
	private AudioClip[] audioClip;

	private STEP_TYPE stepType;

	private ETOPICSTEP_TYPE topicStepType;

	private float _progress;

	/// <summary>
	/// Set when the screen becomes visible; ModeLoadDone measures the minimum stay from it.
	/// </summary>
	private System.DateTime dateTime;

	[SerializeField]
	private Image SliderHandle;

	[SerializeField]
	private Slider ProgressSlider;

	[SerializeField]
	private Text SpeedText;

	//资源加载部分
	[SerializeField]
	private Text ResProgressText;

	private Tweener processTweener;

	private Coroutine Co_UpdateProgress;

	public override void OnCreate()
	{
		base.OnCreate();
		AddEvents();
		SpeedText.gameObject.SetActive(false);
	}

	public override void OnStop()
	{
		base.OnStop();
		// Cleared here so a later showing does not start from the old percentage, which SetProcess
		// would treat as a floor.
		_progress = 0;
		if (processTweener != null)
		{
			processTweener.Kill();
			processTweener = null;
		}
	}

	public override void OnVisible()
	{
		base.OnVisible();
		dateTime = System.DateTime.Now;
		ProgressText.text = "Loading...（" + 0 + "%）";
	}

	protected override void GetIntentHandle(UIIntent intent)
	{
		base.GetIntentHandle(intent);
		// Without a StepType there is nothing to show, so the screen closes itself at once.
		if (intent == null || !intent.ExistExtra("StepType"))
		{
			UIManager.Instance.CloseUI(this, null);
			return;
		}
		// TopicStepType is optional; when it is missing, the value already in the field is kept.
		if (intent.ExistExtra("TopicStepType"))
		{
			topicStepType = (ETOPICSTEP_TYPE)intent.GetExtra("TopicStepType");
		}
		if (intent.ExistExtra("StepType"))
		{
			stepType = (STEP_TYPE)intent.GetExtra("StepType");
		}
		UpdateView();
	}

	public override void OnDestroy()
	{
		RemoveEvents();
		base.OnDestroy();
		StopAllCoroutines();
	}

	public override void OnBackPressed()
	{
	}

	private void AddEvents()
	{
		BroadcastManager.AddListener(2033, StartModeLoad);
		BroadcastManager.AddListener<int, int>(2034, StepResLoadProcess);
		BroadcastManager.AddListener(2035, ModeLoadDone);
		BroadcastManager.AddListener(2036, StartStepResDown);
		BroadcastManager.AddListener<int, int>(2037, StepResDownProcess);
		BroadcastManager.AddListener(2038, StepResDownProcessDone);
	}

	private void RemoveEvents()
	{
		BroadcastManager.RemoveListener(2033, StartModeLoad);
		BroadcastManager.RemoveListener<int, int>(2034, StepResLoadProcess);
		BroadcastManager.RemoveListener(2035, ModeLoadDone);
		BroadcastManager.RemoveListener(2036, StartStepResDown);
		BroadcastManager.RemoveListener<int, int>(2037, StepResDownProcess);
		BroadcastManager.RemoveListener(2038, StepResDownProcessDone);
	}

	private void UpdateView()
	{
		OnSliderValueChange(0);
		FunAnimationPage.SetActive(false);
		ClassroomPage.SetActive(false);
		PlayWithMePage.SetActive(false);
		SayWithMePage.SetActive(false);
		WriteWithMePage.SetActive(false);
		SpellWithMePage.SetActive(false);
		ReStudyPage.SetActive(false);
		ReviewPage.SetActive(false);
		TitleText.text = "";
		// Review takes priority over any topic: either a Review step or a ReviewStep topic shows
		// the review page and returns before the switch.
		if (stepType == STEP_TYPE.Review || topicStepType == ETOPICSTEP_TYPE.ReviewStep)
		{
			ReviewPage.SetActive(true);
			TitleText.text = "Review 复习巩固";
			AudioManager.Instance.PlaySound(audioClip[5], playTimes: 1);
			return;
		}
		// Step types other than Normal and Experience, and unmatched topics, leave all pages hidden
		// and the title empty.
		switch (stepType)
		{
		case STEP_TYPE.Normal:
		case STEP_TYPE.Experience:
			switch (topicStepType)
			{
			case ETOPICSTEP_TYPE.FunAnimation:
				FunAnimationPage.SetActive(true);
				TitleText.text = "Story 情景动画";
				AudioManager.Instance.PlaySound(audioClip[0], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.Classroom:
				ClassroomPage.SetActive(true);
				TitleText.text = "Video 互动课堂";
				AudioManager.Instance.PlaySound(audioClip[1], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.PlayWithMe:
			case ETOPICSTEP_TYPE.PracticeStep:
				PlayWithMePage.SetActive(true);
				TitleText.text = "Practice 趣味练习";
				AudioManager.Instance.PlaySound(audioClip[2], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.SayWithMe:
				SayWithMePage.SetActive(true);
				TitleText.text = "Speaking 口语趣读";
				AudioManager.Instance.PlaySound(audioClip[3], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.WriteWithMe:
				WriteWithMePage.SetActive(true);
				TitleText.text = "Writing 书写练习";
				AudioManager.Instance.PlaySound(audioClip[4], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.SpellWithMe:
				SpellWithMePage.SetActive(true);
				TitleText.text = "Spelling 拼读练习";
				AudioManager.Instance.PlaySound(audioClip[6], playTimes: 1);
				break;
			case ETOPICSTEP_TYPE.ReStudy:
				ReStudyPage.SetActive(true);
				TitleText.text = "Warm up 磨耳朵";
				AudioManager.Instance.PlaySound(audioClip[7], playTimes: 1);
				break;
			}
			break;
		}
	}

	//根据目标进度进行进度设置
	private void SetProcess(int targetProcess, float time, Callback finfishCallback)
	{
		// Targets below the current value are ignored, so progress never moves backwards; at 60,
		// for example, a call for 40 does nothing.
		if (targetProcess < _progress)
		{
			return;
		}
		if (processTweener != null)
		{
			processTweener.Kill();
			processTweener = null;
		}
		float startValue = _progress;
		// Each tween step feeds the slider from _progress, then stores the new value x and shows
		// it as a whole percentage in the label.
		processTweener = DOTween.To(delegate (float x)
		{
			OnSliderValueChange(_progress * 0.01f);
			_progress = x;
			ResProgressText.text = "正在加载课程资源，请耐心等待......（" + (int)_progress + "%）";
		}, startValue, targetProcess, time).SetEase(Ease.InOutCubic).OnComplete(delegate
		{
            if (finfishCallback != null)
            {
                finfishCallback();
            }
		});
	}

	//资源加载开始
	private void StartModeLoad()
	{
		OnSliderValueChange(0);
		ResProgressText.text = "正在加载课程资源，请耐心等待...";
		SpeedText.gameObject.SetActive(false);
	}

	/// <summary>
	/// 关卡资源进度变化
	/// </summary>
	private void StepResLoadProcess(int cur, int total)
	{
		ResProgressText.text = "正在加载课程资源，请耐心等待... (" + cur + "/" + total + ")";
	}

	//资源加载完毕
	private void ModeLoadDone()
	{
		//等待资源加载完毕再进入关卡
		float time = Mathf.Clamp((float)ForceStayTime - (System.DateTime.Now - dateTime).Seconds, 0.2f, 4f);
		// The tween time is ForceStayTime minus the seconds part of the time since OnVisible,
		// clamped to 0.2–4 s. For example, ForceStayTime 3 with 1 s elapsed gives 2 s, and 3 s or
		// more elapsed gives 0.2 s.
		SetProcess(100, time, delegate
		{
			// Invoke finds ProcessEnd by its name, so renaming that method stops the screen from
			// closing.
			Invoke("ProcessEnd", 0.1f);
		});
	}

	private void ProcessEnd()
	{
		BroadcastManager.Broadcast(2039, true);
		UIManager.Instance.CloseUI(this, null);
	}

	/// <summary>
	/// The event sends the total first and the finished count second; the two are swapped here into
	/// the (cur, total) order.
	/// </summary>
	private void StepResDownProcess(int total, int haveFinish)
	{
		OnDownloadProgressChange(haveFinish, total);
	}

	private void OnSliderValueChange(float value)
	{
		SliderHandle.fillAmount = value;
		ProgressSlider.value = value;
	}

	private void OnNetworkSpeedChange(string speed)
	{
		SpeedText.text = speed;
	}

	private System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
	private void OnDownloadProgressChange(int cur, int total)
	{
		XMDebug.Log("下载进度变化",cur,total);
		// Start has no effect on a stopwatch that is already running, so repeated progress events
		// keep one continuous timing.
		sw.Start();
		ResProgressText.text = string.Format("正在加载课程资源，请耐心等待... （{0}/{1}）", cur, total); ;
	}

	IEnumerator UpdateProgress()
	{
		long readLengthtemp = 0;
		string speed = string.Empty;
		WaitForEndOfFrame waitForNextFrame = new WaitForEndOfFrame();
		WaitForSeconds waitForSeconds = new WaitForSeconds(0.01f);
		int refreshfrequency = 0;
		double lasttime = 0;
		long readLengthReal = 0, readLength = 0;
		while (true)
		{
			yield return waitForSeconds;
			float pro = GameController.Instance.GetDownloadProgress(out readLengthReal, out readLength);
			OnSliderValueChange(pro);
			//网速检测
			#region 网速检测

			//1秒一次刷新
			refreshfrequency++;
			// With no connection the speed reads 0. A zero byte count leaves the previous text
			// unchanged.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				speed = string.Format("{0} KB/s", 0);
			}
			else if (readLengthReal != 0)
			{
				if (readLengthtemp == readLengthReal)//无文件下载
				{
					// When no new bytes arrived, the text drops to 0 only on every 40th poll, so
					// short stalls do not show a zero.
					if (refreshfrequency % 40 == 0)
						speed = string.Format("{0} KB/s", 0);
				}
				else
				{
					// Bytes since the last poll divided by seconds since the last poll gives KB/s.
					// For example, 512000 bytes in 0.5 s is 1000 KB/s, shown as "1000.0 KB/s";
					// 1024 KB/s or more switches to MB/s.
					if ((readLengthReal - readLengthtemp) / 1024d / (sw.Elapsed.TotalSeconds - lasttime) < 1024)
					{
						speed = string.Format("{0} KB/s", ((readLengthReal - readLengthtemp) / 1024d / ((sw.Elapsed.TotalSeconds - lasttime))).ToString("0.0"));
					}
					else
					{
						speed = string.Format("{0} MB/s", ((readLengthReal - readLengthtemp) / 1024d / 1024d / ((sw.Elapsed.TotalSeconds - lasttime))).ToString("0.0"));
					}
				}
			}
			readLengthtemp = readLengthReal;
			lasttime = sw.Elapsed.TotalSeconds;
			// A speed sample is taken on every poll, but the label is refreshed only on every
			// 30th.
			if (refreshfrequency % 30 == 0)
			{
				OnNetworkSpeedChange(speed);
			}

			#endregion
		}
	}

	private void StartStepResDown()
	{
		XMDebug.Log("关卡资源开始下载 >>>>>>>>>>>>>>>>>>>");
		sw.Start();
		SpeedText.gameObject.SetActive(true);
		SpeedText.text = "";
		// The handle is kept so StepResDownProcessDone can stop this endless loop;
		// StopAllCoroutines in OnDestroy covers the case where that event never arrives.
		Co_UpdateProgress = StartCoroutine(UpdateProgress());
	}

	private void StepResDownProcessDone()
	{
		XMDebug.Log("关卡资源下载结束 >>>>>>>>>>>>>>>>>>>");
		ResProgressText.text = "正在加载课程资源，请耐心等待...";
		if (Co_UpdateProgress!=null)
		{
			StopCoroutine(Co_UpdateProgress);
		}
	}
}

/*
 * Runs a listening quiz part: the player picks, among option buttons, the current question's
 * correct word, which is shown as a word card picture with an optional text label. Selection and
 * submission arrive as broadcast events; SelectAnswer stores the choice and SubmitAnswer hands it
 * to ReceiveAnswer, which scores it, records it through SaveAnswer and plays feedback audio. A
 * correct answer then plays the word and calls SwitchReady. A wrong one goes through IDoError,
 * which reopens input in practice steps and records a miss and moves on in review steps. Guidance
 * highlights and reads each option in turn, and Switch reloads answer, card and options for the
 * next subject.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using XLua;
using UnityEngine.UI;
using UnityFramework;
using System.Collections.Generic;

/// <summary>
/// 图片到声音的部分
/// </summary>
public class Picture2SoundPart : PartBase
{
	public OptionType optionType;

	public OptionButton[] optionButtons;

	public RawImage wordCardImage;
	public Text wordCardTxt;
	public float wordCardOffsetPosY;

	//回答正确音频
	private AudioClip correctAudioClip;

	//回答错误音频
	private AudioClip errorAudioClip;

	private AudioClip errorAnswersAudioClip;

	private AudioClip tipAudioClip;

	//正确答案单词音频
	private AudioClip answerAudioClip;

	//选中的答案
	private string selectAnswer;

	//是否可播放单词音频
	private bool playSoundable;

	//错误后等待时间
	private float errorWaitTime;

	//单词卡初始位置
	private Vector2 wordCardImagePos;

	//答案
	public string Answer { get; private set; }

	//错误次数
	public int ErrorCout { get; private set; }

	//最大错误次数
	public int MaxErrorCout { get; private set; }

	public override void Awake()
	{
		base.Awake();

		//part类型
		partTpye = PART_TYPE.Picture2Sound;

		// Captured once so SetAnswer can compute the raised card position from the original each
		// time instead of shifting it again on every subject.
		wordCardImagePos = wordCardImage.rectTransform.anchoredPosition;
	}

	public override void Start()
	{
		base.Start();

		LuaStart();
	}

	private void OnEnable()
	{
		// Listeners exist only while the part is enabled and are removed in OnDisable, so a
		// disabled part ignores play, select and submit events.
		BroadcastManager.AddListener(EEVENT_TYPE.EEVENT_PLAY_QUESTION_WORD_SOUND, PlaySound);
		BroadcastManager.AddListener<string>(EEVENT_TYPE.EEVENT_RECEIVE_ANSWER_FROM_POOL, SelectAnswer);
		BroadcastManager.AddListener(EEVENT_TYPE.EEVENT_SUBMIT_ANSWER, SubmitAnswer);
	}

	private void OnDisable()
	{
		BroadcastManager.RemoveListener(EEVENT_TYPE.EEVENT_PLAY_QUESTION_WORD_SOUND, PlaySound);
		BroadcastManager.RemoveListener<string>(EEVENT_TYPE.EEVENT_RECEIVE_ANSWER_FROM_POOL, SelectAnswer);
		BroadcastManager.RemoveListener(EEVENT_TYPE.EEVENT_SUBMIT_ANSWER, SubmitAnswer);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	//开始此部分
	public override void BeginPart(int subjectNum)
	{
		base.BeginPart(subjectNum);
		// Init and IntoScene run in this order through TransState, which also forwards each step
		// to its Lua hook.
		TransState(StateType.Init);
		TransState(StateType.IntoScene);
	}

	public override void Init()
	{
		errorWaitTime = 0.0f;

		CurSubject = 0;

		ErrorCout = 0;
		// With this limit of 3, a correct answer given after 3 or more mistakes is saved with its
		// first flag false and without CorrectSubjectHandle.
		MaxErrorCout = 3;

		SetAnswer();
		LoadWordCard();

		// Init does not wait on this coroutine, so the feedback and tip clips stay unset until the
		// load callback has run.
		StartCoroutine(LoadStepTipAudioPrepare());
		ActivePlaySound(false);

		base.Init();
	}

	public override void TransState(StateType stateType, params object[] param)
	{
		base.TransState(stateType, param);
		XMDebug.Log("切换状态", stateType);

		switch (stateType)
		{
			case StateType.Init:

				Init();
				break;
			case StateType.IntoScene:

				IntoScene();
				break;
			case StateType.OutofScene:

				OutofScene();
				break;
			case StateType.Switch:

				Switch();
				break;
			case StateType.Answer:

				// The Answer and Result states expect their value as the first parameter, as
				// SetAnswer and ReceiveAnswer pass it.
				string answer = (string)param[0];
				AnswerTolua(answer);
				break;
			case StateType.Finish:

				Finish();
				break;
			case StateType.Result:

				bool result = (bool)param[0];
				Result(result);
				break;
			default:
				break;
		}
	}

	//接受答案
	public void ReceiveAnswer(string value)
	{
		//禁止回答
		SetHandelAble(false);
		// Word replay stays off until IDoError reopens it in practice steps.
		playSoundable = false;

		bool result = CheckAnswer(value);

		if (!result)
		{
			ErrorCout++;
		}

		if (result)
		{
			//记录答题
			EARCHIVE_KNOWLEDGE_TYPE[] earchiveTypes = new EARCHIVE_KNOWLEDGE_TYPE[2];

			earchiveTypes[0] = EARCHIVE_KNOWLEDGE_TYPE.Listen;
			earchiveTypes[1] = questionDatas[CurSubject].BelongSubType;

			bool isChance = true;
			// After 3 wrong tries and then a correct one, ErrorCout 3 reaches MaxErrorCout 3, so
			// SaveAnswer gets false and CorrectSubjectHandle is skipped. After 2 wrong tries it
			// gets true and the handle fires. The score passed is 100 either way.
			if (ErrorCout >= MaxErrorCout)
			{
				isChance = false;
			}
			else
			{
				CorrectSubjectHandle?.Invoke();
			}

			SaveAnswer(isChance, Answer, earchiveTypes, 100, MaxErrorCout, ErrorCout);
		}

		XMDebug.Log("选择", (result ? "正确" : "错误"));
		TransState(StateType.Result, result);

		// Feedback is chained through audio callbacks: the correct or error clip plays first, then
		// either the answer word followed by SwitchReady, or the error handling. Each step
		// re-checks PlaySoundAble, so nothing continues after quit, release or deactivation.
		AudioManager.Instance.PlaySound(result? correctAudioClip : errorAudioClip, false, 1, delegate(AudioClip clip1)
		{
			if (PlaySoundAble())
			{
				if (result)
				{
					if (PlaySoundAble())
					{
						AudioManager.Instance.PlaySound(answerAudioClip, false, 1, delegate(AudioClip clip2)
						{
							//正确直接切换
							if (PlaySoundAble())
							{
								SwitchReady();
							}
						});
					}
				}
				else
				{
					if(PlaySoundAble())
					{
						// A pending error wait is stopped first so that only one IDoError runs
						// after quick repeated wrong answers.
						if (CO_IDoError != null)
						{
							StopCoroutine(CO_IDoError);
						}
						CO_IDoError = StartCoroutine(IDoError());
					}
				}
			}
		});
	}

	//错误处理
	private Coroutine CO_IDoError;

	private IEnumerator IDoError()
	{
		// errorWaitTime comes from SetErrorWaitTime and is reset to 0 in Init and Switch.
		yield return new WaitForSeconds(errorWaitTime);

		// Practice steps let the player retry the same subject. Review steps record the miss with
		// score 0 and move straight on to the next subject.
		if (gameType == ETOPICSTEP_TYPE.PracticeStep)
		{
			playSoundable = true;
			SetHandelAble(true);
		}
		else if (gameType == ETOPICSTEP_TYPE.ReviewStep)
		{
			//记录答题
			EARCHIVE_KNOWLEDGE_TYPE[] earchiveTypes = new EARCHIVE_KNOWLEDGE_TYPE[2];

			earchiveTypes[0] = EARCHIVE_KNOWLEDGE_TYPE.Listen;
			earchiveTypes[1] = questionDatas[CurSubject].BelongSubType;

			SaveAnswer(false, Answer, earchiveTypes, 0, MaxErrorCout, ErrorCout);
			SwitchReady();
		}

		yield break;
	}

	//设置Answer
	private void SelectAnswer(string str)
	{
		selectAnswer = str;
		// Choosing an answer ends the option read-out: SoundGudie checks this flag on its next
		// step and clears the highlight.
		SoundOnGudie = false;
	}

	private void SubmitAnswer()
	{
		// Submitting without a selection only logs an error. selectAnswer is cleared on each
		// Switch, so every new subject needs a new choice.
		if (string.IsNullOrEmpty(selectAnswer))
		{
			Debug.LogError("请选择一个答案！");
			return;
		}
		ReceiveAnswer(selectAnswer);
	}

	private void SetAnswer()
	{
		// The correct word of the current subject becomes both the checked answer and the label
		// text.
		Answer = questionDatas[CurSubject].CorrectAnswer.Word;

		//显示文字
		bool isW = IsShowWordLab();
		if (isW)
		{
			if (wordCardTxt)
			{
				wordCardTxt.gameObject.SetActive(true);
				wordCardTxt.text = Answer;
			}
		}
		else
		{
			if (wordCardTxt)
				wordCardTxt.gameObject.SetActive(false);

			// When the label is hidden, the card is raised by wordCardOffsetPosY above its Awake
			// position; an original y of -50 with offset 40 gives -10.
			if(wordCardImage)
				wordCardImage.rectTransform.anchoredPosition = new Vector2(wordCardImagePos.x, wordCardImagePos.y + wordCardOffsetPosY);
		}

		TransState(StateType.Answer, Answer);
		XMDebug.Log("设置答案", Answer);
	}

	private bool CheckAnswer(string answer)
	{
		if (string.IsNullOrEmpty(answer))
		{
			Debug.LogError("Answer is null or empty!");
			return false;
		}

		// This is plain ordinal string equality, so any difference in case or spacing counts as
		// wrong.
		return Answer == answer;
	}

	public override void OpenGuideStart()
	{
		base.OpenGuideStart();

		//开启引导音频
		if (guideStartAudioClip)
		{
			// The tip starts only after the intro clip ends; with no intro clip, nothing is
			// started here.
			AudioManager.Instance.PlaySound(guideStartAudioClip, false, 1, delegate(AudioClip clip1)
			{
				//停止开启引导讲解
				if (PlaySoundAble())
				{
					GuideStartEnd();
					OpenGuideTip(true);
				}
			});
		}
	}

	private int SoundGuideCount;

	private bool SoundOnGudie;

	private bool SoundCommonGuide;

	public override void OpenGuideTip(bool operationAble)
	{
		base.OpenGuideTip(operationAble);

		// The tip clip plays on subject 0 the first time only. SoundCommonGuide is never cleared
		// in this class, so later calls go straight to the option read-out.
		if (CurSubject == 0 && !SoundCommonGuide)
		{
			SoundCommonGuide = true;

			//说话
			AudioManager.Instance.PlaySound(tipAudioClip , false, 1, delegate(AudioClip clip2)
			{
				if (PlaySoundAble())
				{
					GuideTipEnd();
					//引导选项：高亮一个->读出其音频
					if (optionButtons.Length > 0)
					{
						SoundGuideCount = 0;
						SoundOnGudie = true;
						SoundGudie(true, optionButtons[0]);
					}

					SetHandelAble(true);
				}
			});
		}
		else
		{
			//引导选项：高亮一个->读出其音频
			if (optionButtons.Length > 0)
			{
				SoundGuideCount = 0;
				SoundOnGudie = true;
				SoundGudie(true, optionButtons[0]);
			}

			//允许点击选项
			SetHandelAble(true);
		}
	}

	/// <summary>
	/// Reads the options in order. With 3 buttons it highlights button 0 (count 1); when that clip
	/// ends it unhighlights 0 and highlights 1 (count 2), then does the same for 2 (count 3). When
	/// 3 &lt; 3 fails it ends the round: it enables input if asked, starts the countdown if the
	/// player still has not acted, and clears the highlight.
	/// </summary>
	private void SoundGudie(bool operationAble, OptionButton optionButton)
	{
		// A cleared flag, for example after SelectAnswer, stops the chain at its next step and
		// removes any highlight.
		if (!SoundOnGudie)
		{
			SoundGuideCount = 0;
			BroadcastManager.Broadcast<OptionButton, bool>(EEVENT_TYPE.EEVENT_LIGHT_CLICK_OPTION_AUDIO, null, false);
		}
		else
		{
			if (SoundGuideCount > 0)
			{
				BroadcastManager.Broadcast(EEVENT_TYPE.EEVENT_LIGHT_CLICK_OPTION_AUDIO, optionButtons[SoundGuideCount - 1], false);
			}

			SoundGuideCount++;
			BroadcastManager.Broadcast(EEVENT_TYPE.EEVENT_LIGHT_CLICK_OPTION_AUDIO, optionButton, true);
			AudioManager.Instance.PlaySound(optionButton.wordAudio, false, 1, delegate(AudioClip clip)
			{
				if (SoundGuideCount < optionButtons.Length)
				{
					SoundGudie(operationAble, optionButtons[SoundGuideCount]);
				}
				else
				{
					if (PlaySoundAble())
					{
						if (operationAble)
						{
							SetHandelAble(true);
						}

						if (!isOperation)
						{
							// Clearing the flag after starting the countdown keeps a later
							// SoundGudie call from resuming the read-out.
							NoOperationCutDownHandle.Invoke();
							SoundOnGudie = false;
						}

						BroadcastManager.Broadcast<OptionButton, bool>(EEVENT_TYPE.EEVENT_LIGHT_CLICK_OPTION_AUDIO, null, false);
					}
				}
			});
		}
	}

	public override void NoOperation()
	{
		base.NoOperation();

		// Replays the guidance without forcing input on, and turns off word replay meanwhile.
		if (!isOperation)
		{
			playSoundable = false;
			OpenGuideTip(false);
		}
    }

	public override void Operation()
	{
		base.Operation();
        //是否停止讲话
        if (tipAudioClip)
        {
            AudioManager.Instance.StopSound(tipAudioClip);
        }
    }

	public override void Switch()
	{
		base.Switch();

		// Runs after base.Switch has advanced CurSubject, so SetAnswer and LoadWordCard read the
		// next subject's data.
		selectAnswer = string.Empty;

		//缺失处理
		ErrorCout = 0;
		errorWaitTime = 0.0f;
		SetAnswer();
        LoadWordCard();
    }

	public override void Release()
	{
		base.Release();
		//当前部分释放

		//可能被公用
		if (correctAudioClip)
		{
			correctAudioClip.UnloadAudioData();
		}

		//可能被公用
		if (errorAudioClip)
		{
			errorAudioClip.UnloadAudioData();
		}

		if (errorAnswersAudioClip)
		{
			errorAnswersAudioClip.UnloadAudioData();
		}

		if (tipAudioClip)
		{
			tipAudioClip.UnloadAudioData();
		}

		// Stopping the error coroutine keeps a released part from reopening input or saving a
		// review miss.
		if (CO_IDoError != null)
		{
			StopCoroutine(CO_IDoError);
		}
	}

	//设置错误后等待时间
	public void SetErrorWaitTime(float time)
	{
		// Sets the extra wait after the error clip. Time 3 with a 1.2 s clip gives 1.8, and any
		// time not above the clip length gives 0. It reads errorAudioClip.length, so the step tip
		// audio must already be loaded.
		if (time > errorAudioClip.length)
			errorWaitTime = time - errorAudioClip.length;
		else
			errorWaitTime = 0.0f;
	}

	public bool IsShowWordLab()
	{
		bool flag = true;
		// These are substring tests, so any StepId containing one of these fragments hides the
		// label and raises the card.
		if (StepId.Contains("A1") || StepId.Contains("A2") || StepId.Contains("C1-1") || StepId.Contains("C1-2"))
		{
			flag = false;
		}
		return flag;
	}

	//播放音频
	private void PlaySound()
	{
		// Plays only while playSoundable is set, which in this class happens only in the practice
		// branch of IDoError.
		if(playSoundable)
		AudioManager.Instance.PlaySound(answerAudioClip);
	}

	#region 协程相关
	//部分结束后退出协程
	protected override IEnumerator IEPartOver()
	{
		yield return new WaitForSeconds(PartOverTime);
		QuitPart();
	}
	#endregion

	private float _needLoadResCount;

	private IEnumerator LoadStepTipAudioPrepare()
	{
		//需要加载的资产名定义
		List<string> assetNameList = new List<string>();
		// Name order matters: the load callback reads index 0 as the correct clip, 1 as the error
		// clip, 2 as the correct-answer clip and 3 as the tap or drag tip.
		assetNameList.Add("correct");
		assetNameList.Add("error");
		assetNameList.Add("correct_answer");

		if(optionType == OptionType.ClickAndSound || optionType == OptionType.SoundPick)
		{
			assetNameList.Add("Tap_the");
		}
		else if(optionType == OptionType.Drag || optionType == OptionType.DragAndSound)
		{
			assetNameList.Add("Drag_the");
		}

		AssetItem Asset = new AssetItem("audio/steptip", assetNameList.ToArray())
			.SetHotUpdate(true)
			.SetFinishCallBack(delegate (AssetItem asset)
			{
				if (asset.AssetStage == EASSETSTAGE.LOAD_DONE)
				{
					correctAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[0]];

					errorAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[1]];

					errorAnswersAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[2]];

                    if(!string.IsNullOrEmpty(asset.AssetNameList[3]))
					tipAudioClip = (AudioClip)asset.AssetObjectDic[asset.AssetNameList[3]];

					_needLoadResCount--;
					// The clips are stored in fields before the asset item is passed to
					// ResourcesManager.UnLoad.
					ResourcesManager.Instance.UnLoad(asset);
				}
			});

		// The counter is raised before Load, so a load that completes at once still brings it back
		// to zero. The loop then polls every fixed update until the callback has run.
		_needLoadResCount++;
		ResourcesManager.Instance.Load(Asset);


		while (_needLoadResCount != 0)
		{
			yield return new WaitForFixedUpdate();
		}
		yield return null;
	}

	//加载默认的单词卡
	private void LoadWordCard()
	{
		// CorrectIndex selects the correct option, whose word audio and card texture load
		// asynchronously. Each callback checks this != null, so a destroyed part is not written
		// to.
		int idx = questionDatas[CurSubject].CorrectIndex;
		WordData correct = questionDatas[CurSubject].Options[idx];
		correct.GetAudio(delegate (WordData data, AudioClip audio) {
			if (this != null)
			{
				answerAudioClip = audio;
			}
		});

		// Options are assigned by position, so the current question's Options needs at least as
		// many entries as there are buttons.
		for (int i = 0; i < optionButtons.Length; i++)
		{
			WordData d = questionDatas[CurSubject].Options[i];
			optionButtons[i].SetWordData(d);
		}

		if (wordCardImage)
		{
			correct.GetCard(delegate (WordData data, Texture2D texture)
			{
				if (this != null)
				{
					wordCardImage.texture = texture;
				}
			});
		}
	}
}

/*
 * Drives one answer option on a quiz screen, acting as a click, sound, drag, drag-and-sound,
 * click-and-sound or spell piece according to optionType. Input enters through OnPointerDown and
 * OnPointerUp, or through TVSelect and MouseMock, which call them with a null event. Drags follow
 * the mouse in Update while isClick is set. On release the drop is tested against targetRect or
 * the targetsRect blocks and ends in a callback or in Restore. Options coordinate through
 * BroadcastManager: ANSWER_ACTIVE gates input, DRAG_BUTTON_STATE locks the other options during a
 * press, and OPTION_CANCEL tells sound options that playback was cut off. Card texture, audio and
 * answer arrive through WordData callbacks.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;
using XLua;
[RequireComponent(typeof(FocusItemForGame))]
public class OptionButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Cleared by DRAG_BUTTON_STATE while another option is pressed, and checked by the drag and
    /// drag-and-sound types on pointer down.
    /// </summary>
    public bool canDrag = true;
    public OptionType optionType;
    SpellType spellType;
    public RectTransform rect;
    [Tooltip("目标对象")]
    public RectTransform targetRect;
    [Tooltip("目标对象")]
    public LetterBlock[] targetsRect;
    [Tooltip("移动时候的层级对象")]
    public Transform MoveParent;
    [Tooltip("词卡图片")]
    public RawImage wordCard;
    [Tooltip("单词文本")]
    public Text wordCardTxt;
    [Tooltip("字母文本")]
    public Text letterTxt;
    [Tooltip("答案")]
    public string Answer;
    [Tooltip("词卡图片高度偏移位置量")]
    public float wordCardOffsetPosY;
    WordData wordData;
    [HideInInspector]
    public AudioClip wordAudio;
    /// <summary>
    /// Parent, initPos and initScale are the home state Restore returns to; they are captured in
    /// Awake and again by Init.
    /// </summary>
    Transform Parent;
    Vector2 initPos;
    Vector3 initScale;
    /// <summary>
    /// True from an accepted pointer down until the matching pointer up. Update drags only while it
    /// is set, and OnPointerUp ignores releases without it.
    /// </summary>
    bool isClick;
    //选择答案字母
    public Action<OptionButton, string> ChooseAnswerCallBack;
    //拼写选择
    public Action<OptionButton, string, LetterBlock> SpellChooseCallBack;
    //拖拽抬起时
    public Action<OptionButton> DragUpCallBack;
    //拖拽下落时
    public Action<OptionButton> DragDownCallBack;
    //播放音频完成
    public Action<OptionButton, bool> PlaySounDoneCallBack;
    //是否能触发点击
    bool handelAble = false;
    /// <summary>
    /// Either this flag or a false handelAble blocks pointer handling, Update dragging and
    /// TVSelect.
    /// </summary>
    public bool operationLock = false;
    //词卡图片的初始位置，辨别是否能使用，
    Vector2 wordCardInitPos;
    //自己的摄像机
    Camera Camera;

    #region Properties ...
    public Vector2 InitPos
    {
        get
        {
            return initPos;
        }
    }

    public SpellType SpellType
    {
        get
        {
            return spellType;
        }

        set
        {
            spellType = value;
        }
    }
    #endregion
    /// <summary>
    /// Listeners are chosen by optionType here and removed by the same tests in OnDestroy, so
    /// optionType must not change in between or a listener is left registered. Camera stays null
    /// unless GameController.Instance exists, and Update uses it while dragging.
    /// </summary>
    private void Awake()
    {
        if (GameController.Instance)
        {
            Camera = GameController.Instance.GameSceneCamera;
        }

        BroadcastManager.AddListener<bool>((ushort)UICommonEvent.ANSWER_ACTIVE, SetHandelAble);

        if (optionType == OptionType.Drag || optionType == OptionType.DragAndSound || optionType == OptionType.Spell)
        {
            BroadcastManager.AddListener<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, DrugSwitchHandle);
        }

        if (optionType == OptionType.Sound || optionType == OptionType.DragAndSound)
        {
            BroadcastManager.AddListener<OptionButton, bool>((ushort)UICommonEvent.OPTION_CANCEL, SoundGuideHandle);
        }

        rect = GetComponent<RectTransform>();
        Parent = transform.parent;
        initPos = rect.localPosition;
        initScale = rect.localScale;
        if (wordCard)
        {
            // Kept as the base for SetWordTextActive, so hiding the text repeatedly does not add
            // the offset again.
            wordCardInitPos = wordCard.rectTransform.anchoredPosition;
        }
    }

    public void SetHandelAble(bool value)
    {
        handelAble = value;
    }

    /// <summary>
    /// Recaptures the home parent, position and scale, for use after the option has been laid out
    /// or moved since Awake.
    /// </summary>
    public void Init()
    {
        Parent = transform.parent;
        initPos = rect.localPosition;
        initScale = rect.localScale;
    }

    /// <summary>
    /// Returns to the home parent, position and scale; used when a drop misses its target.
    /// </summary>
    public void Restore()
    {
        transform.SetParent(Parent);
        rect.localPosition = initPos;
        rect.localScale = initScale;
    }

    /// <summary>
    /// Changes only the position Restore returns to. The z value is dropped because initPos is a
    /// Vector2.
    /// </summary>
    public void SetPos(Vector3 pos)
    {
        initPos = pos;
    }

    public void SetParent(Transform parent)
    {
        Parent = parent;
    }


    void Update()
    {
        if (!handelAble || operationLock)
        {
            return;
        }
        //如果是拖拽类型的
        if (optionType == OptionType.Drag || optionType == OptionType.Spell || optionType == OptionType.DragAndSound)
        {
            if (Input.GetMouseButton(0) && isClick)
            {
                // The mouse point is converted to world space with Camera.main, then into the
                // local space of the game-scene camera. That local point is written as
                // localPosition under the current parent, which is MoveParent for drag types when
                // one is set.
                Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                rect.localPosition = Camera.transform.InverseTransformPoint(newPos);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!handelAble || operationLock)
        {
            XMDebug.Log("handelAble", handelAble);
            return;
        }

        if (optionType == OptionType.Drag || optionType == OptionType.Spell)
        {
            if (!canDrag)
            {
                return;
            }
            // The DRAG_BUTTON_STATE false broadcast below makes every other active listening
            // option set canDrag to false. OnPointerUp broadcasts true to release them.
            isClick = true;
            // Reparenting under MoveParent and moving to the last sibling draws the dragged option
            // above its siblings; Restore puts it back under Parent.
            if (MoveParent)
            {
                transform.SetParent(MoveParent);
            }
            transform.SetAsLastSibling();
            //选项的点击事件
            DragDownCallBack?.Invoke(this);
            //同组选项禁用点击
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, this, false);
            if (optionType == OptionType.Spell)
            {
                BroadcastManager.Broadcast<string>((ushort)UICommonEvent.SPELL_START, Answer);
            }
        }

        else if (optionType == OptionType.Click)
        {
            //选项的点击事件
            ChooseAnswerCallBack?.Invoke(this, Answer);
        }
        else if (optionType == OptionType.Sound)
        {
            //其他选项音频取消
            BroadcastManager.Broadcast<bool>((ushort)UICommonEvent.SOUND_GUIDE_ABLE, true);
            BroadcastManager.Broadcast<string>((ushort)UICommonEvent.T_SOUND_GUIDE, Answer);
            // A null option with false makes every listening sound option, this one included,
            // report PlaySounDoneCallBack with true. This marks any playing prompt as cut off
            // before this option's own audio starts.
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.OPTION_CANCEL, null, false);
            ChooseAnswerCallBack?.Invoke(this, Answer);
            AudioManager.Instance.StopSound();
            AudioManager.Instance.PlaySound(wordAudio, false, 1, (clip) =>
            {
                // The completion can arrive after this object is destroyed; Unity's overloaded
                // bool check on this skips the call in that case.
                if (this)
                {
                    PlaySounDoneCallBack?.Invoke(this, false);
                }
            });
        }
        else if (optionType == OptionType.DragAndSound || optionType == OptionType.ClickAndSound)
        {
            // ClickAndSound shares this branch but neither moves the button nor plays wordAudio;
            // it only broadcasts and reports the choice. Its isClick lets OnPointerUp re-enable
            // the other options.
            if (!canDrag)
            {
                return;
            }
            isClick = true;
            if (optionType == OptionType.DragAndSound)
            {
                if (MoveParent)
                {
                    transform.SetParent(MoveParent);
                }
                transform.SetAsLastSibling();
                //选项的点击事件
                DragDownCallBack?.Invoke(this);
            }
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, this, false);
            BroadcastManager.Broadcast<string>((ushort)UICommonEvent.T_SOUND_GUIDE, Answer);
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.OPTION_CANCEL, null, false);
            ChooseAnswerCallBack?.Invoke(this, Answer);
            AudioManager.Instance.StopSound();
            if (optionType == OptionType.DragAndSound)
            {
                AudioManager.Instance.PlaySound(wordAudio, false, 1, (clip) =>
                {
                    if (this)
                    {
                        PlaySounDoneCallBack?.Invoke(this, false);
                    }
                });
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!handelAble || operationLock)
        {
            return;
        }
        // Click and Sound types never set isClick, so their releases stop here.
        if (isClick)
        {
            isClick = false;
        }
        else
        {
            return;
        }
        //抬起时，计算
        if (optionType == OptionType.Drag || optionType == OptionType.Spell)
        {
            //拖拽回调结束
            DragUpCallBack?.Invoke(this);
            //同组选项打开点击
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, this, true);
            if (optionType == OptionType.Drag)
            {
                // A drop inside targetRect reports the answer and leaves the option where it was
                // dropped; otherwise it snaps home.
                if (CheckMoveToTarget())
                {
                    ChooseAnswerCallBack?.Invoke(this, Answer);
                }
                else
                {
                    Restore();
                }
            }
            else if (optionType == OptionType.Spell)
            {
                // A Spell drop reports the block it hit, so the receiver can place the letter
                // there.
                LetterBlock block = CheckMoveToLetterBlock();
                if (block != null)
                {
                    SpellChooseCallBack?.Invoke(this, Answer, block);
                }
                else
                {
                    Restore();
                }
            }
        }
        else if (optionType == OptionType.DragAndSound)
        {
            DragUpCallBack?.Invoke(this);
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, this, true);
            if (CheckMoveToTarget())
            {
                // A successful drop in this mode only broadcasts; the answer was already reported
                // on pointer down.
                BroadcastManager.Broadcast((ushort)UICommonEvent.SOUND_GUIDE_CLICK);
            }
            else
            {
                Restore();
            }
        }
        else if (optionType == OptionType.ClickAndSound)
        {
            //抬起时允许
            BroadcastManager.Broadcast<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, this, true);
        }
    }

    /// <summary>
    /// 检查是否拖放到目标点
    /// </summary>
    /// <returns></returns>
    bool CheckMoveToTarget()
    {
        if ((optionType == OptionType.Drag || optionType == OptionType.DragAndSound) && targetRect)
        {
            // The button's world position is passed as the screen point with no camera argument
            // and tested against targetRect.
            if (RectTransformUtility.RectangleContainsScreenPoint(targetRect, rect.position))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 检查是否拖放到字母块上
    /// </summary>
    /// <returns></returns>
    LetterBlock CheckMoveToLetterBlock()
    {
        LetterBlock letter = null;
        if (optionType == OptionType.Spell && targetsRect != null)
        {
            // When blocks overlap, the first one in array order that contains the point wins.
            for (int i = 0; i < targetsRect.Length; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(targetsRect[i].rect, rect.position))
                {
                    letter = targetsRect[i];
                    break;
                }
            }
        }
        return letter;
    }

    /// <summary>
    /// 设置字体的大小
    /// </summary>
    /// <param name="size"></param>
    public void SetFontSize(int size)
    {
        if (letterTxt)
        {
            letterTxt.fontSize = size;
        }
    }

    /// <summary>
    /// 载入词卡图片和音频
    /// </summary>
    public void SetWordData(WordData data)
    {
        // Answer and the card text are set only when the card callback runs LoadWordCard, not
        // here.
        wordData = data;
        data.GetCard(LoadWordCard);
        data.GetAudio(LoadAudio);
    }
    /// <summary>
    /// 设置答案
    /// </summary>
    public void SetAnswer(WordData data)
    {
        wordData = data;
        Answer = data.Word;
    }

    /// <summary>
    /// 载入词卡图片
    /// </summary>
    public void SetWordCard(WordData data)
    {
        wordData = data;
        data.GetCard(LoadWordCard);
    }

    /// <summary>
    /// 设置字母
    /// </summary>
    public void SetLetter(string letter)
    {
        if (letterTxt)
        {
            letterTxt.text = letter;
        }
        Answer = letter;
    }

    /// <summary>
    /// 载入音频
    /// </summary>
    public void SetAudio(WordData data)
    {
        wordData = data;
        data.GetAudio(LoadAudio);
    }

    /// <summary>
    /// 设置文本信息是否可见
    /// </summary>
    /// <param name="bo"></param>
    public void SetWordTextActive(bool bo)
    {
        if (letterTxt)
        {
            letterTxt.gameObject.SetActive(bo);
        }

        if (wordCardTxt)
        {
            wordCardTxt.gameObject.SetActive(bo);
        }

        // Hiding the text moves the card by wordCardOffsetPosY from its Awake position. With a
        // start y of 10 and an offset of 20, it goes to 30 each time. Showing the text again
        // leaves the card where it is.
        if (!bo && wordCard)
        {
            wordCard.rectTransform.anchoredPosition = new Vector2(wordCardInitPos.x, wordCardInitPos.y + wordCardOffsetPosY);
        }
    }

    void LoadWordCard(WordData wordData, Texture2D texture)
    {
        // Overwrites any Answer set earlier by SetAnswer or SetLetter with the word of the card's
        // WordData.
        Answer = wordData.Word;
        if (wordCard)
        {
            wordCard.texture = texture;
        }

        if (wordCardTxt)
        {
            wordCardTxt.text = Answer;
        }
    }

    void LoadAudio(WordData wordData, AudioClip audio)
    {
        wordAudio = audio;
    }


    //拖拽点击事件组切换
    void DrugSwitchHandle(OptionButton option, bool isHandleAble)
    {
        // The option that sent the broadcast is skipped, and options whose handelAble is false
        // keep their canDrag.
        if (option != this && handelAble)
        {
            canDrag = isHandleAble;
        }
    }
    //音效广播
    void SoundGuideHandle(OptionButton option, bool isPlay)
    {
        if (optionType != OptionType.Sound && optionType != OptionType.DragAndSound)
        {
            return;
        }
        // A null option with false is the global cancel sent on pointer down. This option with
        // true reports a choice with a null answer. This option with false reports playback done
        // as cut off. Other combinations are ignored.
        if (option == null && !isPlay)
        {
            PlaySounDoneCallBack?.Invoke(this, true);
        }
        else if (option == this && isPlay)
        {
            ChooseAnswerCallBack?.Invoke(this, null);
        }
        else if (option == this && !isPlay)
        {
            PlaySounDoneCallBack?.Invoke(this, true);
        }
    }

    #region TV 点击控制...
    public void TVSelect()
    {
        if (!handelAble || operationLock)
        {
            return;
        }

        // A Spell option that is not SingleSpell is not moved on selection. It becomes the
        // FocusManager selection and opens the lower options for clicking.
        if (optionType == OptionType.Spell && SpellType != SpellType.SingleSpell)
        {
            //允许下侧选项点击
            BroadcastManager.Broadcast<bool>((ushort)UICommonEvent.POINTER_CLICK_ABLE, true);
            FocusManager.Instance.SelectOption = this;
            return;
        }

        // isMouseMockDone keeps a second select from starting a mock while one is still running.
        if (isMouseMockDone)
        {
            StartCoroutine(MouseMock());
        }

    }

    bool isMouseMockDone = true;
    /// <summary>
    /// The rect parameter hides the rect field inside this coroutine. Click, ClickAndSound and
    /// Sound press and release 0.1 s apart. Drag and DragAndSound press, tween with DOTween to
    /// targetRect over 0.5 s and release there, so the drop test finds the target. Spell tweens to
    /// the given rect only when no targetRect is set.
    /// </summary>
    public IEnumerator MouseMock(RectTransform rect = null)
    {
        if (!handelAble)
        {
            yield break;
        }

        isMouseMockDone = false;
        if (optionType == OptionType.Click || optionType == OptionType.ClickAndSound || optionType == OptionType.Sound)
        {
            OnPointerDown(null);
            yield return new WaitForSeconds(0.1f);
            OnPointerUp(null);
            isMouseMockDone = true;
        }
        else if (optionType == OptionType.Drag || optionType == OptionType.DragAndSound)
        {
            OnPointerDown(null);
            transform.DOMove(targetRect.position, 0.5f).OnComplete(() =>
            {
                OnPointerUp(null);
                isMouseMockDone = true;
            });
        }
        else if (optionType == OptionType.Spell && !operationLock)
        {
            OnPointerDown(null);
            if (rect != null && targetRect == null)
            {
                transform.DOMove(rect.position, 0.5f).OnComplete(() =>
                {
                    OnPointerUp(null);
                    //断开下侧选项点击
                    BroadcastManager.Broadcast<bool>((ushort)UICommonEvent.POINTER_CLICK_ABLE, false);
                    isMouseMockDone = true;
                });
            }
            else
            {
                isMouseMockDone = true;
            }
        }
        yield return null;
    }
    #endregion

    void OnDestroy()
    {
        // Unloads the clip's sample data before the reference is dropped.
        if (wordAudio)
        {
            wordAudio.UnloadAudioData();
            wordAudio = null;
        }
        wordCard = null;
        wordData = null;
        ChooseAnswerCallBack = null;
        SpellChooseCallBack = null;
        DragUpCallBack = null;
        PlaySounDoneCallBack = null;

        // Removal mirrors the conditional registration in Awake.
        BroadcastManager.RemoveListener<bool>((ushort)UICommonEvent.ANSWER_ACTIVE, SetHandelAble);
        if (optionType == OptionType.Drag || optionType == OptionType.DragAndSound || optionType == OptionType.Spell)
        {
            BroadcastManager.RemoveListener<OptionButton, bool>((ushort)UICommonEvent.DRAG_BUTTON_STATE, DrugSwitchHandle);
        }

        if (optionType == OptionType.Sound || optionType == OptionType.DragAndSound)
        {
            BroadcastManager.RemoveListener<OptionButton, bool>((ushort)UICommonEvent.OPTION_CANCEL, SoundGuideHandle);

        }
    }
}

/*
 * Drives a clickable home-page character with the two-state machine inherited from HomePage_FSM.
 * Start registers Idle and Greetings with their handlers and then assigns Idle, which runs
 * Idle_Enter through the base class setter. Each button click flips between the states and stops
 * any pending timed greeting. Leaving Greetings this way also stops the voice clip. Entering
 * Greetings plays a random clip from _audioList together with "Idle02", and the clip's finish
 * callback returns the machine to Idle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;

public class HP_WelteToController : HomePage_FSM, IPointerClickHandler
{
    [UnityEngine.SerializeField]
    private AudioMember[] _audioList;

    private AnimClip _animClip;
       
    private enum MState
    {
        Idle,//待机
        Greetings,//打招呼
    }

    [Serializable]
    public struct TimeRange
    {
        public float min;
        public float max;
    }

    private string _curAudioClipName;
    [SerializeField]
    private TimeRange _range;
    
    private Coroutine _timingCoroutine;

    void Start()
    {
        // The AnimClip is read from the first child, not from this object.
        _animClip = transform.GetChild(0).GetComponent<AnimClip>();
        GetComponent<Button>().onClick.AddListener(OnCharacterClick);
        
        #region 状态机
        RegisterState(MState.Idle);
        GetState(MState.Idle).enterState = Idle_Enter;
        GetState(MState.Idle).exitState = Idle_Exit;

        RegisterState(MState.Greetings);
        GetState(MState.Greetings).enterState = Greetings_Enter;
        GetState(MState.Greetings).exitState = Greetings_Exit;
        // Assigned after the handlers are attached, because the base setter runs the exit handler
        // and then the enter handler of the state being switched to.
        currentState = MState.Idle;
        #endregion
    }
    
    void OnDestroy()
    {
        Break();
        StopAllCoroutines();
    }

    void OnCharacterClick()
    {
        // If neither state matches, as before Start sets one, only the event below is reported.
        if(currentState.Equals(MState.Idle))
        {
            Break();
            currentState = MState.Greetings;
        }
        else if(currentState.Equals(MState.Greetings))
        {
            Break();
            AudioManager.Instance.StopSound(_curAudioClipName);
            currentState = MState.Idle;
        }

        UmengHandle.Instance.Event(UmengEvent.home_npc);
    }

    private void TimingPlay()
    {
        float f = UnityEngine.Random.Range(_range.min, _range.max);
        // The coroutine is kept so Break can cancel it.
        _timingCoroutine = Util.Delay(this, f, () =>
        {
            currentState = MState.Greetings;
        },true);
    }

    private void Break()
    {
        // Stops the pending timed switch if one was started; the field is not cleared afterwards.
        if (_timingCoroutine != null)
        {
            StopCoroutine(_timingCoroutine);
        }
    }

    #region 状态机方法

    private void Idle_Enter()
    {

        _animClip.Play("Idle01",true);

    }

    private void Idle_Exit()
    {
    }

    private void Greetings_Enter()
    {
        // While resting, the state still becomes Greetings but nothing plays, so the next click
        // returns to Idle.
        if(GameRest.Instance.IsResting)
        {
            //当前静默时，不与主角互动
            return;
        }

        if (_audioList.Length == 0)//如果美术没有配任何音乐，则直接播放动画
        {
            _animClip.Play("Idle02", true);
            return;
        }
        // The int upper bound is exclusive: with three clips, r is 0, 1 or 2.
        int r = UnityEngine.Random.Range(0, _audioList.Length);
        // The name is kept so OnCharacterClick and OnDisable can stop this clip by name.
        _curAudioClipName = _audioList[r].clip.name;
        AudioManager.Instance.PlaySound(_audioList[r].clip, false, 1, delegate(AudioClip clip)
        {
            // When the clip ends, the machine returns to Idle, replaying Idle_Enter, unless a
            // click has already moved it there.
            if (!currentState.Equals(MState.Idle))
            {
                currentState = MState.Idle;
            }

            if (_timingCoroutine != null)
            {
                StopCoroutine(_timingCoroutine);
            }
        });

        _animClip.Play("Idle02", true);
    }

    private void Greetings_Exit()
    {
    }
    //当 this 对象激活时被执行
    void OnEnable()
    {
    }

    //当 this 对象被禁用时被执行
    void OnDisable()
    {
        // The null check covers disabling before Start has set any state.
        if (currentState != null && !currentState.Equals(MState.Idle))
        {
            currentState = MState.Idle;
        }
        if(_curAudioClipName != null)
        {
            AudioManager.Instance.StopSound(_curAudioClipName);
        }
        this.StopAllCoroutines();
    }

    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}

/*
 * Moves the train two ways. DoMoveX tweens its x position directly. Accelerate and Decelerate
 * instead tween _curSpeed, which Update applies to anchoredPosition while _moving is set. Audio,
 * the AnimClip state and the Animator speed are kept in step with whichever mode is active.
 */
using UnityEngine;
using DG.Tweening;
using UnityFramework;

public class DrivingTrain_Train : MonoBehaviour {
    [Header("火车汽笛Clip")]
    public AudioClip whistleAudio;
    [Header("火车运行AudioClip")]
    public AudioClip runAudio;
    [Header("刹车声音Clip")]
    public AudioClip brakeAudio;
    public float movingSpeed = 600f;
    public float accelerateSpeed = 600f;
    public float decelerateSpeed = 600f;

    private AnimClip _animClip;
    private Animator _animator;
    private RectTransform _rectTransform;

    private Tween _curMovingTween;
    private float _curSpeed;
    private bool _moving;
    private Vector2 _moveDistance;
    private bool _isBrake;
    public bool IsMoving => _moving;
    public bool IsBrake => _isBrake;

    // Use this for initialization
    void Start () {
        _animClip = GetComponent<AnimClip>();
        _animator = GetComponent<Animator>();
        _rectTransform = GetComponent<RectTransform>();
        _moveDistance = Vector2.zero;
    }

    public void DoMoveX (float endX, float duration, Ease ease = Ease.Linear, System.Action completeCallback = null, bool isPlayBrakeAudio = true) {
        if (_curMovingTween != null && _curMovingTween.active) {
            _curMovingTween.Kill ();
        }

        AudioManager.Instance.PlayAudio(runAudio, "run", false, -1);

        transform.DOLookAt (transform.position, 0.5f, AxisConstraint.Z);
        // Clearing _moving stops Update's speed-driven motion so it doesn't fight the position
        // tween.
        _moving = false;
        _animClip.Play("Activate");
        _isBrake = false;
        _curMovingTween = _rectTransform.DOMoveX (endX, duration).SetEase (ease).OnComplete (delegate {
            AudioManager.Instance.StopAudio ("run");
            _curSpeed = 0;
            SetIdleState ("Idle");
            completeCallback?.Invoke ();
        });
        // The brake cue plays in the final second, and only if average speed exceeds 3 units per
        // second. From 0 to 14 over 3.5 (4/s) it triggers at 2.5; from 0 to 10 over 3.5 (about
        // 2.86/s) it doesn't.
        if (duration > 1.0f) {
            if (Mathf.Abs(endX - _rectTransform.position.x) / duration > 3f) {
                Util.Delay(this, duration - 1f, delegate {
                    if (isPlayBrakeAudio) {
                        AudioManager.Instance.PlayAudio(brakeAudio, "brake");
                    }
                    _animClip.Play("Brake");
                });
            }
        }
    }

    public void Accelerate (System.Action callback = null) {
        if (_curMovingTween != null && _curMovingTween.active) {
            _curMovingTween.Kill ();
        }
        _moving = true;
        _animClip.StopAllCoroutines();
        // The duration scales with the speed still to gain: from 0 it is 600/600 = 1, and from 300
        // it is 0.5. Animator speed follows _curSpeed / movingSpeed.
        _curMovingTween = DOTween.To (() => _curSpeed, x => _curSpeed = x, movingSpeed, (movingSpeed - _curSpeed) / accelerateSpeed)
            .SetEase (Ease.InSine).OnUpdate (delegate {
                _animator.speed = _curSpeed / movingSpeed;
            }).OnComplete(delegate { 
                callback?.Invoke();
            });
        _animClip.Play ("Activate");
        _isBrake = false;
        AudioManager.Instance.PlayAudio(runAudio, "run", false, -1);

    }

    public void Decelerate (System.Action callback = null) {
        if (_curMovingTween != null && _curMovingTween.active) {
            _curMovingTween.Kill ();
        }
        _animator.speed = 1f;
        if (_curSpeed > 20f) {
            AudioManager.Instance.StopAudio ("run");
            AudioManager.Instance.PlayAudio(brakeAudio, "brake");
            _isBrake = true;
            // The Brake clip's completion checks state when it runs. If still slowing, the train
            // goes Idle only below 20. If stopped, it goes Idle only when no tween is active.
            _animClip.Play ("Brake", delegate {
                if (_moving) {
                    if (_curSpeed < 20f) {
                        SetIdleState ("Idle");
                    }
                } else {
                    if (_curMovingTween == null || !_curMovingTween.active) {
                        SetIdleState ("Idle");
                    }
                }
            });
        } else {
            SetIdleState ("Idle");
        }

        // Stopping takes _curSpeed / decelerateSpeed, e.g. 600/600 = 1. _moving clears only on
        // completion, so IsMoving stays true while braking.
        _curMovingTween = DOTween.To (() => _curSpeed, x => _curSpeed = x, 0, _curSpeed / decelerateSpeed)
            .SetEase (Ease.OutSine).OnComplete (delegate {
                _moving = false;
                callback?.Invoke();
            });
    }

    public void SetIdleState (string idleState) {
        AudioManager.Instance.StopAudio ("run");
        if (idleState.Equals ("Idle") || idleState.Equals ("Idle02")) {
            _isBrake = false;
            _animClip.Play (idleState);
        } else {
            Debug.LogFormat ("没有{0}这个状态!", idleState);
        }
    }

    // Update is called once per frame
    void Update () {
        if (_moving) {
            _moveDistance.x = _curSpeed * Time.deltaTime;
            // At speed 600 and a 1/60 frame, the train moves 10 units.
            _rectTransform.anchoredPosition += _moveDistance;
        }
    }

    void OnDestroy()
    {
        if (_curMovingTween != null && _curMovingTween.active) {
            _curMovingTween.Kill ();
        }
        AudioManager.Instance.StopAudio ("run");
        this.StopAllCoroutines();
    }
}

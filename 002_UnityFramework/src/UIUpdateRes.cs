/*
 * Loading screen that receives progress values from 0 to 1 through the CSLIENT_LOADING_PROGRESS
 * broadcast. It shows them on a slider and a percentage label, easing the displayed value toward
 * the latest target instead of jumping to it. Paw images pulse without end through looping DOTween
 * fades started with staggered delays. The target and the tip text are static, so OnCreate and
 * OnDestroy reset them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Events;
using UnityFramework;

public class UIUpdateRes : UIBase
{
    public GameObject AndroidRoot;
    public GameObject IOSRoot;
    public Slider Progress;
    public Text Percent;

    private float InTime;
    private float OutTime;

    private float _displayProgress;

    private bool _Catching;
    private float _Speed;

    [SerializeField]
    private RectTransform _imgRectTrans;

    /// <summary>
    /// Static target written by SetProgress and read by Update.
    /// </summary>
    private static float _toProgress = 0;

    /// <summary>
    /// Seconds each catch-up burst lasts before Update computes a new speed.
    /// </summary>
    private float IntervalTime = 0.10f;

    public GameObject[] Paws;

    public override void OnCreate()
    {
        base.OnCreate();

        AndroidRoot.SetActive(false);
        IOSRoot.SetActive(true);

        for (int i = 0; i < Paws.Length; i++)
        {
            // Paw i starts after i*0.5 s; the third paw, for example, waits 1 s.
            CoroutineManager.Instance.StartCoroutine(SetPawAnima(Paws[i].GetComponent<Image>(), 1, 1, i * 0.5f));
        }

        _displayProgress = 0f;
        _toProgress = 0f;

        _Catching = false;
        Progress.interactable = false;
        Progress.value = 0f;

        Percent.text = "0%";
    }

    public override void OnVisible()
    {
        base.OnVisible();
        BroadcastManager.AddListener<float>(MsgConst.CSLIENT_LOADING_PROGRESS, SetProgress);
    }

    public override void OnStop()
    {
        Progress.value = 0f;
        Percent.text = "0%";
        Progress.gameObject.SetActive(false);
        base.OnStop();
    }
    private static bool _isStart = true;
    private static string _tip = "";

    public override void OnDestroy()
    {
        BroadcastManager.RemoveListener<float>(MsgConst.CSLIENT_LOADING_PROGRESS, SetProgress);
        CancelInvoke();
        _tip = "";
        _isStart = true;
        base.OnDestroy();
    }

    public override void OnBackPressed() { }


    void Update()
    {
        // Updating stops once the display reaches 1, so the slider and label stay at 100%.
        if (_displayProgress < 1f)
        {
            if (_Catching)
            {
                _displayProgress += _Speed;
                // An overshoot is clamped to the target and the burst ends.
                if (_displayProgress > _toProgress)
                {
                    _displayProgress = _toProgress;
                    _Catching = false;
                }
            }
            else if (_displayProgress < _toProgress)
            {
                _Catching = true;
                // Spreads the gap over IntervalTime*60 = 6 frames: a display of 0.2 and a target
                // of 0.5 give 0.05 per frame, with a floor of 0.0001.
                _Speed = (_toProgress - _displayProgress) / (IntervalTime * 60.0f);
                if (_Speed < 0.0001f)
                {
                    _Speed = 0.0001f;
                }
                var Change = Changebool(IntervalTime);
                StartCoroutine(Change);
            }
            else
            {
                // Also covers a target below the display, which drops to it at once.
                _displayProgress = _toProgress;
            }

            Progress.value = _displayProgress;
            // The percentage is truncated, so 0.999 shows as 99%.
            Percent.text = _tip + " " + (int)(_displayProgress * 100f) + "%";
        }

    }

    IEnumerator Changebool(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        _Catching = false;
    }

    /// <summary>
    /// 设置进度
    /// </summary>
    /// <param name="val">0 到 1f 之间的值</param>
    private void SetProgress(float val)
    {
        // OnStop hides the slider; the first progress value shows it again.
        if (!Progress.gameObject.activeSelf)
        {
            Progress.gameObject.SetActive(true);
        }

        _toProgress = val;
    }

    private IEnumerator SetPawAnima(Image target, float toValue, float duration, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        Tweener tweener = target.DOFade(toValue, duration);

        Sequence seq = DOTween.Sequence();

        // Each fade waits half its duration, and the sequence loops forever (-1) in yo-yo, fading
        // back and forth.
        tweener.SetDelay(duration / 2f);
        seq.Append(tweener);
        seq.SetLoops(-1, LoopType.Yoyo);
        seq.Play();
    }
}

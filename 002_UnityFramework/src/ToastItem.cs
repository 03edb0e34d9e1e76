/*
 * Toast element that fades its background and label in, holds them, then fades them out with
 * DOTween and calls back once the fade-out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using DG.Tweening;

public class ToastItem : MonoBehaviour
{
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Text _tipLabel;

    private bool _inited = false;

    private void Awake ()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView ()
    {
    }

    /// <summary>
    /// The timeline is a 0.5 s fade-in, a 2 s fade to the alpha already reached that acts as a
    /// hold, and a 0.5 s fade-out, so onComplete runs about 3 s after the call.
    /// </summary>
    public void Show (string content, Callback onComplete)
    {
        if (!_inited)
        {
            _inited = true;
            // Zero-duration fades snap both graphics to alpha 0 on the first call, so the first
            // fade-in starts from invisible.
            _bg.DOFade(0, 0);
            _tipLabel.DOFade(0, 0);
        }
        _tipLabel.text = content;
        var fullRect = _bg.transform;
        
        _tipLabel.DOFade(1.0f, 0.5f);
        _bg.DOFade(1f, 0.5f).SetEase(Ease.Linear).onComplete = () =>
        {
            _bg.DOFade(1f, 2f).SetEase(Ease.Linear).onComplete = () =>
            {
                _tipLabel.DOFade(0f, 0.5f);
                _bg.DOFade(0f, 0.5f).SetEase(Ease.Linear).onComplete = () =>
                {
                    if (onComplete != null)
                        onComplete();
                };
            };
        };
    }

    /// <summary>
    /// Kills the tweens on each target without completing them, so any pending onComplete chain
    /// never runs and the alpha stays wherever it stopped.
    /// </summary>
    public void Stop()
    {
        DOTween.Kill(_tipLabel, false);
        DOTween.Kill(_bg, false);
        DOTween.Kill(_bg.transform, false);
    }

    private void UpdateView ()
    {
    }

    private void AddEvents ()
    {
    }

    private void RemoveEvents ()
    {
    }

}

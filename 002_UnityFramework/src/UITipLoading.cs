/*
 * Payment loading overlay: the intent supplies a description and an optional close callback, a
 * looping dot animation starts, and a close button appears after 30 seconds. Pressing it closes
 * the overlay only when the pending order can be cancelled.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityFramework;

public class UITipLoading : UIBase
{
    [SerializeField] private Button CloseBtn;
    [SerializeField] private Text DescText;
    [SerializeField] private Text LoadingText;
    
    private Action CloseCallBack;

    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(Close);
        // Hidden at creation; ShowCloseBtn reveals it after the delay.
        if(CloseBtn.gameObject.activeSelf)
            CloseBtn.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(Close);
        // Kills the looping text tween so it does not keep running on a destroyed label.
        LoadingText.DOKill(false);
    }

    public override void OnBackPressed()
    {
        
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("desc"))
        {
            DescText.text = intent.GetExtra("desc") as string;
        }

        if (intent.ExistExtra("closeCallBack"))
        {
            CloseCallBack = intent.GetExtra("closeCallBack") as Action;
        }
        PlayLoadingAnima();
        // Each intent schedules another reveal 30 seconds later.
        Invoke("ShowCloseBtn",30.0f);
    }

    /// 关闭
    private void Close()
    {
        // If the order cannot be cancelled the overlay stays open.
        if (PayUIControler.Instance.TryCancelOrder())
        {
            UIManager.Instance.CloseUI(this);
            PayUIControler.Instance.ClosePayLoadingDone();
        }
    }

    /// 播放loading动画
    private void PlayLoadingAnima()
    {
        LoadingText.DOText(". . .", 1.3f).SetLoops(-1).SetEase(Ease.Linear);
    }

    private void ShowCloseBtn()
    {
        if(!CloseBtn.gameObject.activeSelf)
            CloseBtn.gameObject.SetActive(true);
    }
    
}

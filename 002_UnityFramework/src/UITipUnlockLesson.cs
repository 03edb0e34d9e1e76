/*
 * Unlock notice shown after a purchase: the intent's "levelspayed" product codes pick which icons
 * show, an intro animation plays on creation, and the check and back buttons play it backwards.
 * Reaching the start of the reversed animation opens the main menu and broadcasts which products
 * were bought, so leaving always goes through OnBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITipUnlockLesson : UIBase
{
    private const ushort ShowBuyTipGuideOnceMsgId = 1202;

    public GameObject AlertWindow;
    public Image MaskView;
    public GameObject mainIcon;
    public GameObject natrueIcon;
    public Button backBtn;
    public Button checkBtn;
    public AudioClip tipClip;
    
    // 已经买过哪些课
    private List<string> products;
    
    private Sequence anim;
    
    public override void OnCreate()
    {
        base.OnCreate();
        checkBtn.onClick.AddListener(Close);
        backBtn.onClick.AddListener(Close);
        BenginAnimation();
    }

    private void Close()
    {
        EndAnimation();
    }
    
    private void OnBack()
    {
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, UIMainMenu =>
        {
            // Both codes map to All, only "A" to ClassA, only "B" to ClassB; with neither, or null
            // products, nothing is broadcast.
            var a = products?.Contains("A") ?? false;
            var b = products?.Contains("B") ?? false;

            if (a && b)
            {
                BroadcastManager.Broadcast(ShowBuyTipGuideOnceMsgId, UserProductPermissionType.All);
            }
            else if (a)
            {
                BroadcastManager.Broadcast(ShowBuyTipGuideOnceMsgId, UserProductPermissionType.ClassA);
            }
            else if (b)
            {
                BroadcastManager.Broadcast(ShowBuyTipGuideOnceMsgId, UserProductPermissionType.ClassB);
            }
        });
    }

    public override void OnBackPressed()
    {
        // The back key skips the closing animation and goes straight to the main menu.
        OnBack();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("levelspayed"))
        {
            
            AudioManager.Instance.PlaySound(tipClip);
            var res = intent.GetExtra("levelspayed") as string[];

            // A missing or mistyped extra leaves products null, and both icons are hidden.
            products = res?.ToList();
            var isMain = products?.Contains("A") ?? false;
            var isNatrue = products?.Contains("B") ?? false;
            mainIcon.SetActive(isMain);
            natrueIcon.SetActive(isNatrue);
        }
        
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    
    
    /// <summary>
    /// 开始动画
    /// </summary>
    private  void BenginAnimation()
    {
        anim = DG.Tweening.DOTween.Sequence();
        // Zero-duration steps set the hidden start state: window at scale 0, mask transparent.
        anim.Append(AlertWindow.transform.DOScale(0, 0));
        anim.Join(MaskView.DOFade(0, 0));           
        // The window overshoots to 1.06 in 0.2 s while the mask fades to 0.6 over 0.3 s, then
        // settles to 1 in another 0.2 s.
        anim.Append(AlertWindow.transform.DOScale(1.06f, 0.2f).SetEase(Ease.InOutQuart));
        anim.Join(MaskView.DOFade(0.6f, 0.3f));
        anim.Append(AlertWindow.transform.DOScale(1, 0.2f).SetEase(Ease.InOutQuart));
        // Kept alive after completion so EndAnimation can play it backwards.
        anim.SetAutoKill(false);
        // Fires when the reversed sequence reaches its start; the sequence is then killed.
        anim?.OnRewind(() =>
        {
            OnBack();
            anim?.Kill(false);
        });
        anim.PlayForward();
       
    }

   
    /// <summary>
    ///  结束动画
    /// </summary>
    private  void EndAnimation()
    {
        anim?.PlayBackwards();
    }
}

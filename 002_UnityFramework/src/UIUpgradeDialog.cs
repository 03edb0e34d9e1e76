/*
 * Upgrade prompt dialog. It chooses a payment entry way and a background image from the intent's
 * optional exercise flag and the player's product permission. It plays a pop-in animation and a
 * sound, and tapping the image opens the payment page. Closing clears _handelAble first, so clicks
 * after the first close request are ignored; OnStop removes the listeners and unloads the clip.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityFramework;

public class UIUpgradeDialog : UIBase
{
    public Image bgMask;
    public Button CloseBtn;

    public AudioClip _verifyAudio;

    /// <summary>
    /// 广告按钮
    /// </summary>
    public Button bgBtn;

    public Button bottonCloseBtn;
    //广告背景
    public Image bgImage;

    public Sprite defaultSprite;
    public Sprite defaultSprite2;

    /// <summary>
    /// Used to choose the fallback background and passed to PayUIControler; a permission outside
    /// the three cases leaves it unchanged.
    /// </summary>
    public EPAYMENTENTERWAY ENTERWAY { get; set; }


    //实现返回时关闭该页面
    public override void OnBackPressed()
    {
        OnClickCloseUpgradePage();
    }
    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(OnClickCloseUpgradePage);
        bgBtn.onClick.AddListener(OnClickUpgradeBtn);
        bottonCloseBtn.onClick.AddListener(OnClickCloseUpgradePage);
        // The bottom close button is shown only in the exercise case, which hides CloseBtn
        // instead.
        bottonCloseBtn.gameObject.SetActive(false);
        ShowAnimation();//播放动画

        AudioManager.Instance.PlaySound(_verifyAudio);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        Texture2D sprite = null;
        object isExercise;
        // The extra counts only when it is a boxed bool; any other value, or no value, goes to the
        // else branch and its game-step image.
        if ((isExercise = intent.GetExtra("exercise")) is bool)
        {
            bool b = (bool)isExercise;
            if (b)
            {
                ENTERWAY = EPAYMENTENTERWAY.UpgradeALert_Exp;
                bottonCloseBtn.gameObject.SetActive(true);
                CloseBtn.gameObject.SetActive(false);
            }
            else
            {
                switch (ProxyPlayer.Instance.ProductPermission)
                {
                    case UserProductPermissionType.None:
                        ENTERWAY = EPAYMENTENTERWAY.UpgradeAlert_None;
                        break;
                    case UserProductPermissionType.ClassA:
                        ENTERWAY = EPAYMENTENTERWAY.UpgradeALert_ClassA;
                        break;
                    case UserProductPermissionType.ClassB:
                        ENTERWAY = EPAYMENTENTERWAY.UpgradeALert_ClassB;
                        break;
                }
            }
            // true uses the experience image, false uses the game-step image.
            sprite = b ? ADVSystem.GetExperienceToUpImg() : ADVSystem.GetGameStepToUpImg();
        }
        else
        {
            switch (ProxyPlayer.Instance.ProductPermission)
            {
                case UserProductPermissionType.None:
                    ENTERWAY = EPAYMENTENTERWAY.UpgradeAlert_None;
                    break;
                case UserProductPermissionType.ClassA:
                    ENTERWAY = EPAYMENTENTERWAY.UpgradeALert_ClassA;
                    break;
                case UserProductPermissionType.ClassB:
                    ENTERWAY = EPAYMENTENTERWAY.UpgradeALert_ClassB;
                    break;
            }
            sprite = ADVSystem.GetGameStepToUpImg();
        }
        if (sprite != null)
        {
            // The texture becomes a sprite covering the whole texture, with its pivot at
            // Vector2.zero (bottom-left).
            Sprite img = Sprite.Create(sprite, new Rect(Vector2.zero, new Vector2(sprite.width, sprite.height)), Vector2.zero);
            img.name = "NetImg";
            bgImage.sprite = img;
        }
        else
        {
            // defaultSprite2 is used only for the exercise entry way.
            bgImage.sprite = ENTERWAY == EPAYMENTENTERWAY.UpgradeALert_Exp ? defaultSprite2 : defaultSprite;
        }
    }

    public override void OnStop()
    {
        base.OnStop();
        CloseBtn.onClick.RemoveListener(OnClickCloseUpgradePage);
        bgBtn.onClick.RemoveListener(OnClickUpgradeBtn);
        bottonCloseBtn.onClick.RemoveListener(OnClickCloseUpgradePage);
        AudioManager.Instance.StopSound(_verifyAudio);
        // The clip's audio data is released after the sound stops, and this instance drops its
        // reference.
        _verifyAudio.UnloadAudioData();
        _verifyAudio = null;
    }

    void OnClickUpgradeBtn()
    {
        if (_handelAble) {

            // Without a network, a toast is shown and the dialog stays open.
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            //跳转至付款页面
            PayUIControler.Instance.OpenInterH5Page(true, ENTERWAY);
            CoroutineManager.Instance.StartCoroutine(CollectClickMessage());
            // Closes after opening the payment page; _handelAble then blocks further taps.
            OnClickCloseUpgradePage();
        }
    }
    void CheckBuyDone(GetUserInfoResultCode code)
    {

    }
    void OnClickCloseUpgradePage()
    {
        if (_handelAble) {
            // Cleared before CloseUI, so repeated taps or back presses during closing do nothing.
            _handelAble = false;
            UIManager.Instance.CloseUI(EUITYPE.UpgradeDialog);
        }

    }
    IEnumerator CollectClickMessage()
    {
        yield return null;
    }

    void ShowAnimation()
    {
        Sequence mySequence = DOTween.Sequence();
        // Zero-duration tweens set the start state: scale 0 and a transparent mask. The image then
        // grows to 1.1 in 0.2 s while the mask fades to 0.7 and the image to full opacity over 0.3
        // s. Finally it settles at scale 1 in 0.1 s.
        mySequence.Append(bgImage.transform.DOScale(0f, 0f));
        mySequence.Join(bgMask.DOFade(0f, 0f));

        mySequence.Append(bgImage.transform.DOScale(1.1f, 0.2f));
        mySequence.Join(bgMask.DOFade(0.7f, 0.3f));
        mySequence.Join(bgImage.DOFade(1f, 0.3f));

        mySequence.Append(bgImage.transform.DOScale(1f, 0.1f));
        mySequence.SetAutoKill();
        mySequence.PlayForward();
    }
}

/*
 * Plays the end-of-round result: the score becomes a star count, stars light up one by one, copies
 * fly to the level bar, and the bar then animates from the pre-round star total to the new one.
 * GetIntentHandle starts the ShowStar coroutine and then runs InitData, whose level fields
 * FlyComplete reads about three seconds later. Without login the bar starts empty and its target
 * is measured against level 2's threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityFramework;

public class UIGameover : UIBase
{
    [SerializeField] Image HeadImg;
    [SerializeField] Image GradeImg;
    [SerializeField] Text GradeTxt;
    [SerializeField] Slider Slider;
    [SerializeField] Image Fill;
    [SerializeField] Text Text;
    [SerializeField] Sprite[] headSprites;
    [SerializeField] Sprite[] gradeSprites;
    [SerializeField] List<AnimClip> animClips;
    [SerializeField] List<AnimClip> animClipsFly;

    /// <summary>
    /// Star count from the server totals; when starBeforeSub is given and the difference is not
    /// negative it replaces the score-based count, while the animation and the bar use addShowStar.
    /// </summary>
    private float addStar;
    /// <summary>
    /// Star total before this round, the bar's starting point, clamped to zero.
    /// </summary>
    private float lsatStarTotal;
    private float addShowStar;
    private Coroutine CoDutoClose;

    /// <summary>
    /// Set when the new total passes the threshold of the level after the starting one, so the bar
    /// first runs to full and then restarts from empty.
    /// </summary>
    private bool isLevelUp;
    private float fillAmount;
    private float levelMaxStart;
    private float levelCurStart;

    private STEP_TYPE StepType;

    public override void OnCreate()
    {
        base.OnCreate();

        // The Star child of each flying clip stays hidden until ShowStar sends that copy toward
        // the slider.
        for (int i = 0; i < animClipsFly.Count; i++)
        {
            animClipsFly[i].transform.Find("Star").gameObject.SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (CoDutoClose != null)
        {
            StopCoroutine(CoDutoClose);
            CoDutoClose = null;
        }
    }

    public override void OnBackPressed()
    {
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        object Score = intent.GetExtra("score");
        object starBeforeSub = intent.GetExtra("starBeforeSub");

        object stepType = intent.GetExtra("stepType");
        if (stepType != null)
        {
            StepType = (STEP_TYPE)stepType;
        }

        if (Score != null)
        {
            addStar = GetStarCount((int)Score);
            addShowStar = addStar;

            if (starBeforeSub != null)
            {
                XMDebug.Log("结算前的星星数量", starBeforeSub);
                XMDebug.Log("结算后的星星数量", ProxyPlayer.Instance.UserAccountInfo.GameInfo.StarTotal);

                // Example: 12 stars now and 9 before gives 3; a negative difference keeps the
                // score-based count.
                float realAddStar = ProxyPlayer.Instance.UserAccountInfo.GameInfo.StarTotal - (float)starBeforeSub;
                if (realAddStar >= 0)
                {
                    addStar = realAddStar;
                }
            }

            XMDebug.Log("得分：" + (int)Score + "  获得星星数：" + addShowStar + "  实际获得星星数：" + addStar);
            // The coroutine runs only to its first wait before returning, so InitData below still
            // runs at once and sets the bar targets well before FlyComplete.
            StartCoroutine(ShowStar());
        }

        InitData();
    }

    private void InitData()
    {
        if (ProxyPlayer.Instance.IsLogin)
        {
            int icon = int.Parse(ProxyPlayer.Instance.UserAccountInfo.UserIconId);
            // Icon ids are 1-based: id 3 uses headSprites[2]; an id above the array length falls
            // back to the first sprite. The grade sprite follows the same rule.
            if (icon <= headSprites.Length)
                HeadImg.sprite = headSprites[icon - 1];
            else
                HeadImg.sprite = headSprites[0];

            int level = ConfigurationManager.Instance.levelDatas[ProxyPlayer.Instance.UserAccountInfo.GameInfo.LevelId].Level;
            if (level <= gradeSprites.Length)
                GradeImg.sprite = gradeSprites[level - 1];
            else
                GradeImg.sprite = gradeSprites[0];

            GradeTxt.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LevelName;
        }

        RefreshUserInfo();
    }

    private void RefreshUserInfo()
    {
        if (!ProxyPlayer.Instance.IsLogin)
        {
            isLevelUp = false;
            Fill.fillAmount = 0;
            Slider.value = Fill.fillAmount;
            fillAmount = addShowStar / ConfigurationManager.Instance.levelDatas[2].Star;
            return;
        }

        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;

        // Experience rounds add addShowStar back, so the start equals the current total and the
        // target lies that many stars above it; other rounds start at the current total minus the
        // shown stars.
        lsatStarTotal = userInfo.GameInfo.StarTotal + (StepType == STEP_TYPE.Experience ? addShowStar : 0) - addShowStar;
        lsatStarTotal = lsatStarTotal < 0 ? 0 : lsatStarTotal;

        isLevelUp = false;
        // With keys visited in ascending order, each level the starting total reaches sets the bar
        // inside that level, and the first one not reached decides on a level-up. Example with
        // thresholds 0, 10, 20, a total of 12 and 3 shown stars: start is 9, so the bar shows
        // 9/10; 9 misses 10 but 12 passes it, so isLevelUp is set and the target is
        // (12-10)/(20-10) = 0.2.
        foreach (int index in ConfigurationManager.Instance.levelDatas.Keys)
        {
            LevelData levelData = ConfigurationManager.Instance.levelDatas[index];

            if (lsatStarTotal >= levelData.Star)
            {
                if (ConfigurationManager.Instance.levelDatas.ContainsKey(index + 1))
                {
                    float max = ConfigurationManager.Instance.levelDatas[index + 1].Star;
                    Fill.fillAmount = (lsatStarTotal - levelData.Star) / (max - levelData.Star);
                    Text.text = (lsatStarTotal - levelData.Star) + "/" + (max - levelData.Star);

                    fillAmount = (userInfo.GameInfo.StarTotal + (StepType == STEP_TYPE.Experience ? addShowStar : 0) - levelData.Star) / (max - levelData.Star);
                    levelCurStart = userInfo.GameInfo.StarTotal - levelData.Star;
                    levelMaxStart = ConfigurationManager.Instance.levelDatas[index + 1].Star - levelData.Star;
                }
                else
                {
                    Fill.fillAmount = 1;
                    fillAmount = 1;
                    levelCurStart = levelData.Star;
                    levelMaxStart = levelData.Star;
                }
            }
            else
            {
                // Only the current total passes this threshold, not the starting one, so a level
                // was gained this round.
                if (userInfo.GameInfo.StarTotal > levelData.Star)
                {
                    isLevelUp = true;
                    // 将要到下一级，可能会升级
                    if (ConfigurationManager.Instance.levelDatas.ContainsKey(index + 1))
                    {
                        levelCurStart = userInfo.GameInfo.StarTotal - levelData.Star;
                        levelMaxStart = ConfigurationManager.Instance.levelDatas[index + 1].Star - levelData.Star;
                        fillAmount = (userInfo.GameInfo.StarTotal + (StepType == STEP_TYPE.Experience ? addShowStar : 0) - levelData.Star) / (ConfigurationManager.Instance.levelDatas[index + 1].Star - levelData.Star);
                    }
                    else
                    {
                        fillAmount = 1;
                    }
                }
                else
                {
                    isLevelUp = false;
                }
                break;
            }
        }

        Slider.value = Fill.fillAmount;
    }

    IEnumerator DutoClose()
    {
        yield return new WaitForSeconds(5);
        UIManager.Instance.CloseUI(this);
    }

    IEnumerator ShowStar()
    {
        // Example: 2.5 stars gives fullNum 2 and halfIndex 2, so clips 0 and 1 play Full and clip
        // 2 plays Half, half a second apart; a whole count like 3 skips the half step. Both clip
        // lists need at least the rounded-up star count of entries.
        int fullNum = (int)System.Math.Floor(addShowStar);
        int halfIndex = (int)System.Math.Ceiling(addShowStar) - 1;
        for (int i = 0; i < fullNum; i++)
        {
            yield return new WaitForSeconds(0.5f);
            animClips[i].Play("Full");
            animClipsFly[i].Play("Full");
        }
        if (addShowStar % 1 != 0)
        {
            yield return new WaitForSeconds(0.5f);
            animClips[halfIndex].Play("Half");
            animClipsFly[halfIndex].Play("Half");
        }
        yield return new WaitForSeconds(2);
        // After a two-second pause, each lit star's copy shows its Star child, shrinks to 0.4 and
        // moves to the slider in one second, then hides itself.
        for (int i = 0; i < fullNum; i++)
        {
            Transform traFly = animClipsFly[i].transform;
            traFly.Find("Star").gameObject.SetActive(true);
            traFly.DOScale(0.4f, 0.9f);
            traFly.DOMove(Slider.transform.position, 1).OnComplete(() =>
            {
                traFly.gameObject.SetActive(false);
            });
        }
        if (addShowStar % 1 != 0)
        {
            Transform traFly = animClipsFly[halfIndex].transform;
            traFly.Find("Star").gameObject.SetActive(true);
            traFly.DOScale(0.4f, 0.9f);
            traFly.DOMove(Slider.transform.position, 1).OnComplete(() =>
            {
                traFly.gameObject.SetActive(false);
            });
        }

        yield return new WaitForSeconds(1);
        FlyComplete();
    }

    private void FlyComplete()
    {
      

        System.Action action = new System.Action(() =>
        {
            // The lambda reads Fill.fillAmount when it runs, so after a level-up it starts from
            // the reset value 0.
            TweenNum(Fill.fillAmount, fillAmount, 1, (value) =>
            {
                Fill.fillAmount = value;
                Slider.value = Fill.fillAmount;
            });
        });
        if (isLevelUp)
        {
            TweenNum(Fill.fillAmount, 1, 1, (value) =>
            {
                Fill.fillAmount = value;
                Slider.value = Fill.fillAmount;
            }, () =>
            {
                Fill.fillAmount = 0;
                Slider.value = Fill.fillAmount;
                action();
            });
        }
        else
        {
            action();
        }
        Text.text = levelCurStart + "/" + levelMaxStart;
    }

    private float GetStarCount(int score)
    {
        // Returns the key of the first StarRange entry whose inclusive start-end range holds the
        // score, or 1 if none does; keys are star counts and may be halves.
        float result = 1f;
        foreach (float key in ConfigurationManager.Instance.StarRange.Keys)
        {
            ScoreRange range = ConfigurationManager.Instance.StarRange[key];
            if (score >= range.start && score <= range.end)
            {
                result = key;
                break;
            }
        }
        return result;
    }

    public void TweenNum(float from, float to, float time, Callback<float> func = null, Callback end = null)
    {
        Tween tween = DOTween.To(() => { return from; }, x => from = x, to, time);
        tween.SetEase(Ease.Linear);
        // Speed-based, so time acts as units per second: with 1, a run from 0.9 to 1 takes 0.1
        // seconds.
        tween.SetSpeedBased();
        if (func != null)
        {
            tween.OnUpdate(() =>
            {
                func(from);
            });
        }
        if (end != null)
        {
            tween.OnComplete(() =>
            {
                end();
            });
        }
    }
}

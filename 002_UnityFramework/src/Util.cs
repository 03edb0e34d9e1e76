/*
 * Static helpers for Unity UI code: float tweens via DOTween or a sine-shaped coroutine, delayed
 * callbacks run as coroutines, Unix-style millisecond stamps measured from a local-time epoch,
 * non-repeating random picks, a UGUI point test, a storage check through a native call, and
 * classification of word-card strings. The Transform overloads start or stop coroutines on the
 * MonoBehaviour found on that Transform.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.Events;

public class Util
{
    public static int ScaleFactor = 1;

    public static void Tween(float from, float to, float time, Ease ease, Action<float> func, Action end)
    {
        // The tween writes into the captured local from, so OnUpdate reports the current animated
        // value rather than the start value.
        var tween = DOTween.To(() => { return from; }, x => from = x, to, time);
        tween.SetEase(ease);
        if (func != null)
        {
            tween.OnUpdate(() => func.Invoke(from));
        }

        if (end != null)
        {
            tween.OnComplete(() => end.Invoke());
        }

    }


    /// <summary>  
    /// 自定义减速运动
    /// </summary>
    public static void TweenInOutSine(Transform s, float from, float to, float duration, Callback<float> update)
    {
        s.GetComponent<MonoBehaviour>().StartCoroutine(InOutSineTween(from, to, duration, update));
    }

    /// <summary>
    /// 先加速再减速
    /// </summary>  
    static IEnumerator InOutSineTween(float from, float to, float duration, Callback<float> aa)
    {
        float curTime = 0;
        float cur = from;

        // The loop ends only once the eased value comes within 0.01 of to.
        while (Mathf.Abs(to - cur) > 0.01f)
        {
            curTime += Time.deltaTime;
            // This curve ignores from and to: it goes from 0 at curTime 0 to 1 at curTime equal to
            // duration, e.g. duration 2 and curTime 1 give -0.5*(cos(pi/2)-1) = 0.5.
            cur = -0.5f * (Mathf.Cos(Mathf.PI * curTime / duration) - 1);
            aa(cur);
            yield return null;
        }
    }

    public static DateTime StampToDateTime(string timeStamp)
    {
        var dateTimeStart = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), TimeZoneInfo.Local);

        // Appending four zeros multiplies by 10,000, turning milliseconds into 100-nanosecond
        // ticks; e.g. "1500" becomes 15,000,000 ticks, 1.5 seconds. A non-numeric string makes
        // long.Parse throw.
        var lTime = long.Parse(timeStamp + "0000");
        var toNow = new TimeSpan(lTime);
        return dateTimeStart.Add(toNow);
    }

    /// <summary>
    /// DateTime类型时间转化成时间戳类型
    /// </summary>
    /// <param name="now">需要格式化的时间</param>
    public static string DateTimeToStamp(DateTime now)
    {
        // 时间戳转化开始时间（格林威治标准时间与本地时间的时差）
        System.DateTime time = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), TimeZoneInfo.Local);
        // Milliseconds since the same local-time epoch that StampToDateTime adds back.
        long t = (long) (now - time).TotalMilliseconds; //相差毫秒数
        return t.ToString();
    }

    public static void StopCoroutine(Transform tra, Coroutine cor)
    {
        tra.GetComponent<MonoBehaviour>().StopCoroutine(cor);
    }

    public static Coroutine Delay(Transform tra, float delayTime, Callback callBack)
    {
        return tra.GetComponent<MonoBehaviour>().StartCoroutine(IDelay(delayTime, callBack));
    }

    public static Coroutine Delay(MonoBehaviour mono, float delayTime, Callback callBack, bool isReturn = true)
    {
        // With isReturn false nothing is scheduled and the callback never runs.
        if (isReturn)
        {
            return mono.StartCoroutine(IDelay(delayTime, callBack));
        }

        return null;
    }

    public static Coroutine ScalableDelay(MonoBehaviour mono, float delayTime, Callback callBack)
    {
        return mono.StartCoroutine(IScalableDelay(delayTime, callBack));
    }

    private static IEnumerator IDelay(float time, Callback action)
    {
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    private static IEnumerator IScalableDelay(float time, Callback action)
    {
        while (time > 0)
        {
            // Time counts down by deltaTime times ScaleFactor, so with ScaleFactor 2 a 1-second
            // delay ends after about 0.5 real seconds.
            time -= Time.deltaTime * ScaleFactor;
            yield return null;
        }

        action?.Invoke();
    }


    /// <summary>
    /// 生成不重复的随机数
    /// </summary>
    /// <param name="maxValue">最大值</param>
    /// <param name="number">生成随机数的个数</param>
    /// <param name="ignore">需要忽略的值</param>
    /// <returns>随机数</returns>
    public static int[] GetRandomNum(int maxValue, int number, int ignore = -1)
    {
        int[] intArr = new int[number];
        // The pool holds 0..maxValue-1. Each pick removes its entry by shifting the tail left and
        // shrinking maxValue, so no value repeats. E.g. maxValue 4, number 2: drawing index 1
        // yields 1 and leaves 0,2,3 for the next draw.
        int[] tpmArr = new int[maxValue];
        for (int i = 0; i < maxValue; i++) tpmArr[i] = i;
        for (int i = 0; i < number; i++)
        {
            int iRan = UnityEngine.Random.Range(0, maxValue);
            // A slot holding the ignored value is redrawn. The default -1 never matches, since the
            // pool holds only non-negative values.
            while (tpmArr[iRan] == ignore)
            {
                iRan = UnityEngine.Random.Range(0, maxValue);
            }

            intArr[i] = tpmArr[iRan];
            for (int j = iRan; j < maxValue - 1; j++)
            {
                tpmArr[j] = tpmArr[j + 1];
            }

            maxValue--;
        }

        return intArr;
    }

    /// <summary>
    /// Ugui 碰撞检测(RectTransformUtility.RectangleContainsScreenPoint)
    /// </summary>
    public static bool ContainsScreenPoint(RectTransform rect, RectTransform targetRect)
    {
        // Treats rect's position as a screen point, with no camera, and tests it against
        // targetRect. A null or destroyed targetRect gives false.
        return targetRect && RectTransformUtility.RectangleContainsScreenPoint(targetRect, rect.position);
    }


    /// <summary>
    /// 检查内存空间是否足够(soundpacks)
    /// </summary>
    public static bool CheckStorageSpaceEnough()
    {
        bool isEnough = true;
        // Integer division by 1,000,000 rounds down, so a result of 100,999,999 gives 100 and
        // counts as not enough.
        if (UnityFramework.DeviceEventHandle.Instance.CallFunction<long>("getAvailableInternalMemorySize") / 1000000 <= 100)
        {
            isEnough = false;
        }
        return isEnough;
    }

   public static WordCardType GetWordCardType(string wordCard)
    {
        WordCardType wordcardType = WordCardType.WordCard;
        // One character, or two that match ignoring case or end in a digit, is a Letter, so "Aa",
        // "b2" and even "?" are Letters while "ab" is not. Only longer strings reach the
        // punctuation test.
        if (wordCard.Length == 1 || (wordCard.Length == 2 && (wordCard[0].ToString().ToLower() == wordCard[1].ToString().ToLower() || int.TryParse(wordCard[1].ToString(), out int ret))))
        {
            wordcardType = WordCardType.Letter;
        }
        else if(wordCard.EndsWith(".") ||wordCard.EndsWith("!") ||wordCard.EndsWith("?"))
        {
            wordcardType = WordCardType.Sentence;
        }
        else
        {
            wordcardType = WordCardType.WordCard;
        }
        return wordcardType;
    }

    public static int GetFontSizeUsedForBestFit(Text text)
    {
        // Gives the size chosen in the Text's last cached generation.
        return text.cachedTextGenerator.fontSizeUsedForBestFit;
    }

    public static float GetPixelsPerUnit(Text text)
    {
        return text.pixelsPerUnit;
    }

    public static bool IsTV()
    {
        // Always false, so callers always take the non-TV path.
        return false;
    }
}

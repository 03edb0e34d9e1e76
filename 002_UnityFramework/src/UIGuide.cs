/*
 * Guide opens a timed gesture hint through UIManager, passing a position and start and end
 * callbacks as intent extras, and later closes it; UIGuide shows the gesture for five seconds and
 * then closes through Guide.Close, which first puts the window back under the parent it had when
 * loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using System;

public class Guide
{
    public static UIGuide UI;
    static Transform _guideParent;

    public static void Show(Vector3 pos, Action playFunc, Action closeFunc, Callback<UIBase> onShow = null)
    {
        UIIntent intent = new UIIntent(EUITYPE.Guide);
        intent.PutExtra("Pos", pos);
        intent.PutExtra("PlayFunc", playFunc);
        intent.PutExtra("CloseFunc", closeFunc);

        intent.LoadDoneCallback = (uibase) =>
        {
            // The parent at load time is kept so Close can put the window back under it.
            _guideParent = uibase.transform.parent;
            if (onShow != null)
            {
                onShow(uibase);
                // UI is set only when onShow is given.
                UI = uibase as UIGuide;
                uibase.transform.localPosition = Vector3.zero;
            }
        };

        UIManager.Instance.OpenUI(intent);
    }

    public static void Close()
    {
        UIBase guide = UIManager.Instance.GetLoadedUI(EUITYPE.Guide);
        if (guide != null)
        {
            guide.transform.SetParent(_guideParent, false);
            UIManager.Instance.CloseUI(EUITYPE.Guide);
            UI = null;
        }
    }
}
public class UIGuide : UIBase
{
    [SerializeField] RectTransform GestureRect;
    Action PlayFunc;
    Action CloseFunc;
    Coroutine CPlay;
    public override void OnCreate()
    {
        base.OnCreate();
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        PlayFunc = null;
        // CloseFunc runs when the window is destroyed and is cleared afterwards.
        CloseFunc?.Invoke();
        CloseFunc = null;
        if (CPlay != null)
        {
            StopCoroutine(CPlay);
            CPlay = null;
        }
    }
    public override void OnBackPressed() { }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        object pos = intent.GetExtra("Pos");
        if (pos != null)
        {
            // The Vector3 extra goes into a Vector2 anchored position, dropping z.
            GestureRect.anchoredPosition = (Vector3)pos;
        }

        object playFunc = intent.GetExtra("PlayFunc");
        if (playFunc != null)
        {
            PlayFunc = (Action)playFunc;
        }

        object closeFunc = intent.GetExtra("CloseFunc");
        if (closeFunc != null)
        {
            CloseFunc = (Action)closeFunc;
        }

        CPlay = StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        PlayFunc?.Invoke();
        GestureRect.gameObject.SetActive(true);
        // The gesture stays for five seconds, then the window closes itself.
        yield return new WaitForSeconds(5);
        GestureRect.gameObject.SetActive(false);
        Guide.Close();
    }

    private void OnDisable()
    {
        // Coroutines on a disabled object stop, so the delayed close runs on CoroutineManager
        // instead.
        CoroutineManager.Instance.StartCoroutine(CloseNextFrame());
    }

    IEnumerator CloseNextFrame()
    {
        yield return new WaitForSeconds(0.1f);
        Guide.Close();
        yield return null;
    }
    private float loopTime = 2;
}

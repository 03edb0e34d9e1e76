using UnityEngine;
using System.Collections;

public class UIAnimaBase : MonoBehaviour
{
    public float Duration = 0.3f;
    /// <summary>
    /// Any value above -1 makes PlayImd schedule Hide after that many seconds; -1 or lower keeps
    /// the object shown.
    /// </summary>
    public float Keep = -1;
    public bool IsPlayAuto = false;
    public bool IsLoop = false;
    public float Delay;
    /// <summary>
    /// When true, both delays wait in real time, so they ignore Time.timeScale.
    /// </summary>
    public bool UnScale = false;

    protected virtual void OnEnable()
    {       
        if (IsPlayAuto)
        {
            // Resetting first makes every enable replay from the start rather than from wherever
            // it last stopped.
            SetToBegin();
            Play();
        }
    }

    protected virtual void Start()
    {
       
    }
    public virtual void Play()
    {
        // A near-zero delay plays in the same call instead of waiting at least a frame.
        if (System.Math.Abs(Delay) > 0.000001)
        {
            StartCoroutine(_delay(PlayImd, Delay));
        }
        else
        {
            PlayImd();
        }
    }
    public virtual void PlayImd()
    {
        if (Keep > -1f)
        {
            StartCoroutine(_delay(Hide, Keep));
        }
    }

    public IEnumerator _delay(System.Action action, float time)
    {
        if (UnScale)
        {
            yield return new WaitForSecondsRealtime(time);
        }
        else
        {
            yield return new WaitForSeconds(time);
        }
        action();
    }

    public IEnumerator _delayEndOfFrame(System.Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }

    public virtual void Stop()
    {

    }
    public virtual void SetToBegin()
    {
        
    }
    public virtual void SetToEnd()
    {
        
    }
    public virtual void Hide()
    {
        // Deactivating also stops this component's coroutines, cancelling any pending delays.
        this.gameObject.SetActive(false);
    }
}

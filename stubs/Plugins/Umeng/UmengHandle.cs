// Stands in for the wrapper of the Umeng analytics SDK: there is no analytics service, so each
// call logs what it was given.
using UnityEngine;

public class UmengHandle
{
    public static UmengHandle Instance { get; } = new UmengHandle();

    public void Init()
    {
        Debug.Log("Umeng Init");
    }

    /// <summary>Reports an event, with an optional label.</summary>
    public void Event(UmengEvent eventId, string label = null)
    {
        Debug.Log("Umeng Event " + eventId + (label == null ? "" : " " + label));
    }

    public void StartLevel(string level)
    {
        Debug.Log("Umeng StartLevel " + level);
    }

    public void FinishLevel(string level)
    {
        Debug.Log("Umeng FinishLevel " + level);
    }

    public void FailLevel(string level)
    {
        Debug.Log("Umeng FailLevel " + level);
    }
}

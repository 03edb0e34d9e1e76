/*
 * Waits, once, for two transforms to come within triggerDistanceX on x. Then it plays an animation
 * and schedules object activations and sounds by delay. Disabling before the trigger stops the
 * wait; enabling again restarts it until _isTriggered is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PropTrigger : MonoBehaviour
{
    public float triggerDistanceX;
    [Header ("动画播放物体的动画名称")]
    public string triggerAnimName;
    [Header ("检测物体的位置")]
    public Transform detectTransform;
    [Header ("与监测点对比的物体的位置")]
    public Transform triggerTransform;
    [Header ("执行动画的物体")]
    public GameObject animationPlayObj;
    public AudioPlayTimer[] audioPlayTimers;
    public ObjActiveTimer[] activateObjs;

    private WaitForEndOfFrame _waitForFrameEnd;
    private bool _isTriggered;

    void Start()
    {
    }
    private void OnEnable()
    {
        if (!_isTriggered) {
            _waitForFrameEnd = new WaitForEndOfFrame();
            Debug.Log("surprise start");
            StartCoroutine(DetectDistance());
        }
    }

    IEnumerator DetectDistance ()
    {
        while (Mathf.Abs(triggerTransform.position.x - detectTransform.position.x) > triggerDistanceX)
        {
            yield return _waitForFrameEnd;
        }
        // An AnimClip, when present, plays triggerAnimName. Otherwise the same name is set as an
        // Animator bool.
        if (animationPlayObj.GetComponent<AnimClip>()) {
            animationPlayObj.GetComponent<AnimClip>().Play(triggerAnimName);
        } else {
            animationPlayObj.GetComponent<Animator>().SetBool(triggerAnimName, true);
        }

        // Each delegate captures its own foreach variable, so every timer activates its own object
        // after its own delay.
        foreach (ObjActiveTimer activeTimer in activateObjs) {
            Util.Delay(this, activeTimer.delayTime, delegate {
                activeTimer.obj.SetActive(true);
            });
        }

        foreach (AudioPlayTimer audioPlayTimer in audioPlayTimers) {
            Util.Delay(this, audioPlayTimer.delayTime, delegate {
                UnityFramework.AudioManager.Instance.PlayAudio (audioPlayTimer.clip, audioPlayTimer.clip.name);
            });
        }
        _isTriggered = true;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}

/// <summary>
/// Serialized pairs of a clip or object with the delay before it plays or activates.
/// </summary>
[System.Serializable]
public class AudioPlayTimer {
    public AudioClip clip;
    public float delayTime;
}

[System.Serializable]
public class ObjActiveTimer {
    public GameObject obj;
    public float delayTime;
}

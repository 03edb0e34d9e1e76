/*
 * Plays the route map overlay. The map is centered on screen and opened; index 0 then plays the
 * intro, with station tags appearing one by one. Later indexes mark the finished station and hint
 * at the next, or play the destination and gift once the index runs past the last tag.
 * completeCallback returns control to the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class DrivingTrain_ScenarioMap : MonoBehaviour {
    public Camera sceneCamera;
    public GameObject scenarioMap;
    public GameObject scenarioCharacter;
    public GameObject scenarioGift;
    [Header("type: AudioClip")]
    public AudioClip giftAccessAudio;
    private AnimClip _scenarioMapAnim;
    private AnimClip _maskAnim;
    private List<Transform> _allStationTags;
    private Vector2 _screenCenter;
    private int _curStationIndex;

    void Start () {
        _allStationTags = new List<Transform>();
        for (int i = 0; i < scenarioMap.transform.childCount; ++i) {
            Transform childTransform = scenarioMap.transform.GetChild(i);
            if (childTransform.name.Contains("Station")) {
                // Inserting at the front makes the tag list the reverse of child order.
                _allStationTags.Insert(0, childTransform);
            }
        }
        _scenarioMapAnim = scenarioMap.GetComponent<AnimClip>();
        _maskAnim = transform.Find ("Mask").GetComponent<AnimClip>();
        _screenCenter = new Vector2 (Screen.width / 2.0f, Screen.height / 2.0f);
        gameObject.SetActive(false);
    }

    public void ShowMap (int pointIndex, System.Action completeCallback = null) {
        _curStationIndex = pointIndex;
        Vector2 localPos;
        // The screen center, cached in Start, is converted into the parent rect's local space, so
        // the overlay opens centered through sceneCamera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.parent.GetComponentInParent<RectTransform>(), _screenCenter, sceneCamera, out localPos);
        GetComponent<RectTransform>().anchoredPosition = localPos;
        gameObject.SetActive(true);
        _maskAnim.Play("Access");
        _scenarioMapAnim.Play ("Access", delegate {
            if (_curStationIndex == 0) {
                FirstShow (completeCallback);
                return;
            }

            TaskComplete (completeCallback);
        });
    }

    public void ShowMapQuit(System.Action completeCallback = null)
    {
        _maskAnim.Play("Quit");
        _scenarioMapAnim.Play("Quit", delegate
        {
            gameObject.SetActive(false);
            completeCallback?.Invoke();
        });
    }

    /// <summary>
    /// Tags appear one second apart, e.g. four tags at 0, 1, 2 and 3. The map closes at 11.5
    /// whatever the tag count, and the callback runs after its Quit clip.
    /// </summary>
    private void FirstShow (System.Action completeCallback = null) {
        scenarioCharacter.SetActive (true);

        float tagShowIndex = 0f;
        for (int i = 0; i < _allStationTags.Count; ++i) {
            Transform child = _allStationTags[i];
            Util.Delay (this, tagShowIndex, delegate {
                child.GetComponent<AnimClip>().Play ("Access");
            });
            tagShowIndex += 1f;
        }

        Util.Delay (this, 11.5f, delegate {
            _maskAnim.Play("Quit");
            _scenarioMapAnim.Play ("Quit", delegate {
                scenarioCharacter.SetActive (false);
                gameObject.SetActive (false);
                completeCallback?.Invoke();
            });
        });
    }

    private void TaskComplete (System.Action completeCallback = null) {

        // Same mapping as the controller, clamped at 0: index 3 gives 0, index 5 gives 1, and
        // index 6 with two tags gives 2, which selects the destination.
        int stationIndex = (_curStationIndex / 2) - 1;
        
        stationIndex = stationIndex < 0 ? 0 : stationIndex;
        
        if (stationIndex >= _allStationTags.Count) {
            scenarioMap.transform.Find ("Destination").gameObject.SetActive (true);
            AudioManager.Instance.PlayAudio(giftAccessAudio, "giftAccess", false);
            scenarioMap.transform.Find ("Destination").GetComponent<AnimClip>().Play ("Activate", delegate {
                _scenarioMapAnim.Play ("Quit");
                scenarioMap.transform.Find ("Destination").gameObject.SetActive (false);
                scenarioGift.SetActive (true);
                scenarioGift.GetComponent<AnimClip>().Play ("Access", delegate {
                    Button giftBtn = scenarioGift.GetComponent<Button> ();
                    giftBtn.interactable = true;
                    // The callback runs once, after 3 or on a click, whichever comes first. Each
                    // path removes the click listeners, and a click also stops the delay
                    // coroutine.
                    Coroutine delayCor = Util.Delay (this, 3, delegate {
                      giftBtn.onClick.RemoveAllListeners ();
                      completeCallback?.Invoke ();
                    });
                    giftBtn.onClick.AddListener (delegate {
                        giftBtn.onClick.RemoveAllListeners ();
                        StopCoroutine (delayCor);
                        completeCallback?.Invoke ();
                    });
                });
            });
            return;
        }

        if (stationIndex < _allStationTags.Count) {
            Debug.LogFormat ("show station {0}", stationIndex);
            for (int i = 0; i < _allStationTags.Count; ++i) {
                if (i > stationIndex) {
                    _allStationTags[i].GetComponent<AnimClip>().Play ("Idle");
                }
            }
            
            // Later tags are reset to Idle, the current tag plays Finish, and then the next tag
            // plays Hint. Unlike FirstShow, this path leaves the map open.
            _allStationTags[stationIndex].GetComponent<AnimClip>().Play ("Finish", delegate {
                if (stationIndex < _allStationTags.Count - 1) {
                    _allStationTags[stationIndex + 1].GetComponent<AnimClip>().Play("Hint",delegate {
                        completeCallback?.Invoke();
                    });
                } else {
                    completeCallback?.Invoke();
                }
            });
        }
    }
}

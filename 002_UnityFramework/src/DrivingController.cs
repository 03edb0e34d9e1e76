/*
 * Runs a train-driving sequence. The train rolls in to the first target point and the map intro
 * plays; then the player drags a pull rod to unlock a hold-to-move button and drives toward each
 * target point in turn. Approach points, where driving stops, alternate with station stops, which
 * the train is tweened into. The N key reopens the map and hands control back after a stop. Start
 * takes over the parent canvas, and Quit restores it after the last point. _curTargetPointIndex
 * and _handleAble are advanced by Update, the callbacks and LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DrivingController: MonoBehaviour {
    public RectTransform trainRect;
    public Transform targetPointRoot;
    public Transform camera;
    public GameObject pullRod;
    public GameObject scenarioRoot;
    public Transform foreGroundRoot;
    public Transform backGroundRoot;
    /// <summary>
    /// Index of the point the train heads for next: odd values are approach points, and even values
    /// from 2 upward are station stops.
    /// </summary>
    private int _curTargetPointIndex;
    private Transform [] _targetPointsArray;
    /// <summary>
    /// Stations and indicators are paired by list position, so the n-th "Station" under
    /// backGroundRoot goes with the n-th "Indicator" under foreGroundRoot.
    /// </summary>
    private List<Transform> _allStationIndicators;
    private List<Transform> _allStations;
    private Camera _curCamera;
    private const float MovingSpeed = 600;
    private float _curSpeed;
    private Tween _curMovingTween;
    private bool _handleAble;
    private bool _moving;
    private Canvas _gameControllerCanvas;
    private RenderMode _originalRenderMode;
    private Camera _originalCam;
    private DrivingTrain_MoveBtn _moveBtn;
    private DrivingTrain_ScenarioMap _scenarioMap;
    private DrivingTrain_Camera _followCamera;
    private DrivingTrain_Train _train;
    void Start () {
        transform.DOLocalMoveY (-170, 0.5f);
        _curCamera = camera.GetComponent<Camera>();
        _gameControllerCanvas = transform.GetComponentInParent<Canvas>();
        // The original camera and render mode are saved before being replaced, because Quit puts
        // both back.
        _originalCam = _gameControllerCanvas.worldCamera;
        _originalCam.gameObject.SetActive(false);
        _gameControllerCanvas.worldCamera = _curCamera;
        _originalRenderMode = _gameControllerCanvas.renderMode;
        _gameControllerCanvas.renderMode = RenderMode.WorldSpace;
        _moveBtn = GetComponentInChildren<DrivingTrain_MoveBtn>();
        _moveBtn.gameObject.SetActive(false);
        _scenarioMap = scenarioRoot.GetComponent<DrivingTrain_ScenarioMap>();
        _followCamera = camera.GetComponent<DrivingTrain_Camera>();
        _train = trainRect.GetComponent<DrivingTrain_Train>();
        _targetPointsArray = new Transform[targetPointRoot.childCount];
        for (int i = 0; i < targetPointRoot.childCount; i++) {
            _targetPointsArray[i] = targetPointRoot.GetChild (i);
        }
        _allStations = new List<Transform>();
        FindObjInChildrenByName (backGroundRoot, "Station", ref _allStations);
        _allStationIndicators = new List<Transform>();
        FindObjInChildrenByName (foreGroundRoot, "Indicator", ref _allStationIndicators);
        TrainIntoScene();
    }
    // Update is called once per frame
    void Update () {
        // Arrival is tested only while moving with input enabled, and ArriveStation clears
        // _handleAble, so it fires once per approach point. A train past the point also counts;
        // e.g. point x 12.0 and train 11.6 gives 0.4, arrived.
        if (_train.IsMoving) {
            if (!_handleAble) {
                return;
            }
            if (_targetPointsArray[_curTargetPointIndex].position.x - trainRect.position.x <= 0.5f) {
                ArriveStation();
            }
        }
    }
    /// <summary>
    /// Once the train reaches point 0, the index becomes 1 and the map intro runs via ShowMap(0);
    /// only then do the zoom-in and the pull rod follow.
    /// </summary>
    private void TrainIntoScene () {
        //grayScale火车进入场景
        _train.DoMoveX (_targetPointsArray[0].position.x, 3.5f, Ease.OutSine,delegate {
          _curTargetPointIndex = 1;
          _followCamera.SetFollow (true);
          //显示轨道 
          _scenarioMap.ShowMap (0, delegate {
              _followCamera.CameraViewZoomIn ();
              //显示拉杆
              pullRod.SetActive (true);
              pullRod.GetComponent<DragTrigger>().dragCallback = OnPullRodDrag;

          });
        });
    }

    private void OnPullRodDrag () {
        //grayScale拉杆进入场景
        pullRod.GetComponent<AnimClip>().Play ("Activate", delegate {
            //拉杆动画完成
            _moveBtn.gameObject.SetActive (true);
            pullRod.GetComponent<DragTrigger>().dragCallback = null;
            pullRod.gameObject.SetActive (false);
            _moveBtn.onClickCallback = OnMoveBtnDown;
            _moveBtn.onRealeaseCallback = OnMoveBtnRelease;
            _handleAble = true;
        });
    }

    private void OnMoveBtnDown () {
        Debug.Log("Moving Start!");
        if (!_handleAble) {
            return;
        }
        _followCamera.FollowObjMoving (true);
        _followCamera.CameraViewZommOut ();
        //grayScale火车加速
        _train.Accelerate();
    }

    private void OnMoveBtnRelease () {
        Debug.Log ("Moving Stop!");
        if (!_handleAble || !_train.IsMoving) {
            return;
        }
        _followCamera.CameraViewZoomIn ();
        //grayScale火车减速
        _train.Decelerate();
    }

    /// <summary>
    /// Input is cut before the index advances, so nothing acts during the stop. With 6 points,
    /// arriving at point 5 makes the index 6, which shows the final map and then calls Quit.
    /// </summary>
    private void ArriveStation () {
        _handleAble = false;
        _moveBtn.gameObject.SetActive (false);

        _curTargetPointIndex++;
        if (_curTargetPointIndex >= _targetPointsArray.Length) {
            _followCamera.CameraViewZommOut ();
            _scenarioMap.ShowMap (_curTargetPointIndex, Quit);
            return;
        }
        IntoStationControl ();
    }

    /// <summary>
    /// stationIndex = index / 2 - 1, so index 2 gives station 0 and index 4 gives station 1. The
    /// camera stops following and pans over 1.5 while the train tweens over 2; the delayed zoom-in
    /// matches the pan. On arrival the index moves on to the next odd approach point.
    /// </summary>
    private void IntoStationControl () {

        Util.Delay (this, 1.5f, delegate {
            _followCamera.CameraViewZoomIn ();
        });

        int stationIndex = (_curTargetPointIndex / 2) - 1;
        _followCamera.SetFollow (false);
        _followCamera.SetCameraMoveX (_allStations[stationIndex].position.x,1.5f);
        _train.DoMoveX (_targetPointsArray[_curTargetPointIndex].position.x, 2, Ease.OutSine, delegate {
            _allStationIndicators[stationIndex].GetComponent<AnimClip>().Play ("Activate");
            _curTargetPointIndex++;
            _followCamera.FollowObjMoving (false);
        });
    }

    /// <summary>
    /// Expects an index of at least 3, as left by IntoStationControl: 3 hides indicator 0 and shows
    /// the map for 3, and 5 hides indicator 1.
    /// </summary>
    private void LateUpdate () {
        if (Input.GetKeyDown (KeyCode.N)) {
            _followCamera.SetFollow (true);
            _allStationIndicators[((_curTargetPointIndex - 1) / 2) - 1].gameObject.SetActive (false);
            _followCamera.CameraViewZommOut ();
            _scenarioMap.ShowMap (_curTargetPointIndex, delegate {
                _followCamera.CameraViewZoomIn ();
                _handleAble = true;
                _moveBtn.gameObject.SetActive (true);
            });
        }
    }

    private void Quit () {
        Debug.LogFormat ("退出");
        _originalCam.gameObject.SetActive (true);
        _gameControllerCanvas.worldCamera = _originalCam;
        _gameControllerCanvas.renderMode = _originalRenderMode;
        camera.gameObject.SetActive (false);
    }

    /// <summary>
    /// Searches depth-first, checking each child's subtree before its own name, so matches follow
    /// hierarchy order with descendants ahead of a matching ancestor.
    /// </summary>
    private void FindObjInChildrenByName (Transform parent, string name, ref List<Transform> allTrans) {
        foreach (Transform tras in parent) {
            if (tras.childCount > 0) {
                FindObjInChildrenByName (tras, name, ref allTrans);
            }
            if (tras.name.Equals (name)) {
                allTrans.Add (tras);
            }
        }
    }
}

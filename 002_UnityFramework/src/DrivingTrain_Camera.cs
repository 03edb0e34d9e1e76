/*
 * Moves a camera along x to track a target at a fixed horizontal offset, and tweens its
 * orthographic size between 5 (out) and 4 (in). Per-frame tracking needs both SetFollow(true) and
 * FollowObjMoving(true).
 */
using UnityEngine;
using DG.Tweening;

public class DrivingTrain_Camera : MonoBehaviour {

    public Transform followTransform;
    /// <summary>
    /// -9999 marks the offset as not yet captured. The first SetFollow(true) stores target x minus
    /// camera x and reuses it from then on; e.g. target 2, camera 0 gives offset 2, so a later
    /// target at 10 puts the camera at 8.
    /// </summary>
    private float _cameraOffsetX = -9999f;
    private bool _isFollowObjMoving;
    private bool _isFollow;
    private Tween _cameraZoomTween;
    private Camera _cameraComponent;
    private Vector3 _vector3Cache;

    private void Start () {
        _cameraComponent = GetComponent<Camera> ();
        _vector3Cache = transform.position;
    }
    public void SetFollow (bool isFollow) {
        _isFollow = isFollow;
        if (_isFollow) {
            if (_cameraOffsetX < -9998f) {
                _cameraOffsetX = followTransform.position.x - transform.position.x;
            }
            _vector3Cache.x = followTransform.position.x - _cameraOffsetX;
            transform.position = _vector3Cache;
        }
    }

    public void FollowObjMoving (bool isMoving) {
        _isFollowObjMoving = isMoving;
    }

    public void SetCameraMoveX (float endX, float passTime) {
        transform.DOMoveX (endX, passTime).SetEase (Ease.OutSine);
    }

    /// <summary>
    /// Each zoom kills the running zoom tween first, so the last call wins.
    /// </summary>
    public void CameraViewZommOut () {
        if (_cameraZoomTween != null && _cameraZoomTween.active) {
            _cameraZoomTween.Kill ();
        }
        _cameraZoomTween = _cameraComponent.DOOrthoSize (5, 1f).SetEase (Ease.InSine);
    }

    public void CameraViewZoomIn () {
        if (_cameraZoomTween != null && _cameraZoomTween.active) {
            _cameraZoomTween.Kill ();
        }
        _cameraZoomTween = _cameraComponent.DOOrthoSize (4f, 1f).SetEase (Ease.OutSine);
    }

    public void ResetCameraOrthoSize () {
        _cameraComponent.orthographicSize = 5f;
    }

    void LateUpdate () {
        if (_isFollowObjMoving && _isFollow) {
            _vector3Cache.x = followTransform.position.x - _cameraOffsetX;
            transform.position = _vector3Cache;
        }
    }
}

/*
 * Shows a drag handle that rides beside the train and follows the pointer while held. Press and
 * release play the handle's clips and forward to the two callbacks, which the controller wires.
 * Enabling or disabling this component shows or hides the button object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DrivingTrain_MoveBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Camera sceneCamera;
    public GameObject button;
    public RectTransform trainRect;
    private Vector2 _originOffset = Vector2.zero;
    private bool _handleAble;
    private bool _isPointerOn;
    private RectTransform _rectTransform;
    private RectTransform _parentRect;
    private AnimClip _btnAnimClip;

    public System.Action onClickCallback;
    public System.Action onRealeaseCallback;

    void Start () {
        // World-space gap between button and train, captured once. LateUpdate uses it to keep the
        // idle handle beside the moving train.
        _originOffset = button.transform.position - trainRect.position;
        _rectTransform = button.GetComponent<RectTransform> ();
        _parentRect = button.transform.parent.GetComponent<RectTransform> ();
        _btnAnimClip = button.GetComponent<AnimClip>();
        _handleAble = true;
    }

    public void SetActivate (bool handleAble) {
        _handleAble = handleAble;
    }

    public void OnPointerDown (PointerEventData eventData) {
        Debug.Log("pointerdown");
        if (!_handleAble) return;
        _btnAnimClip.Play("Activate");
        onClickCallback?.Invoke ();
        _isPointerOn = true;
    }

    public void OnPointerUp (PointerEventData eventData) {
        if (!_handleAble) return;
        _btnAnimClip.Play("Idle");
        _rectTransform.anchoredPosition = _originOffset;
        _isPointerOn = false;
        onRealeaseCallback?.Invoke ();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        
    }


    void LateUpdate () {
        if (!_handleAble) {
            return;
        }
        if (_isPointerOn) {
            Vector2 local;
            // While held, the handle tracks the pointer in its parent's local space. On release,
            // LateUpdate snaps it back beside the train on the next frame.
            RectTransformUtility.ScreenPointToLocalPointInRectangle (_parentRect, Input.mousePosition, sceneCamera, out local);
            _rectTransform.anchoredPosition = local;
        } else {
            _rectTransform.position = trainRect.position + new Vector3 (_originOffset.x, _originOffset.y,0);
        }
    }


    private void OnEnable()
    {
        button.SetActive(true);
        // Clearing the flag here stops a press left over from before hiding from dragging the
        // handle.
        _isPointerOn = false;
    }

    private void OnDisable()
    {
        button.SetActive(false);
    }
}

/*
 * Keeps this RectTransform's size a fixed offset away from a target's size. Awake subscribes to
 * the target's DimensionsNotifier, and Start records the current size difference. From then on,
 * each target size change reapplies that difference. The subscription is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityFramework;

public class DimensionsRelator : MonoBehaviour
{
    [SerializeField]
    private DimensionsNotifier _targetNotifier;
    RectTransform _target;
    Vector2 _deltaSize;

    void Awake()
    {
        if (_targetNotifier!=null)
        {
            _targetNotifier.OnDimensionsChange += OnTargetDimonsionsChange;
            _target = _targetNotifier.transform as RectTransform;
        }
        else
        {
            Debug.LogError("没有设置关联对象，不能进行关联操作！！！");
        }        
    }

    void Start()
    {
        // The offset is measured once, from the layout as it stands at Start. For example, with
        // its own size at 220x60 and the target at 200x40, the offset is 20x20.
        _deltaSize = (transform as RectTransform).sizeDelta - _target.sizeDelta;
    }

    void OnTargetDimonsionsChange(Transform t)
    {
        (transform as RectTransform).sizeDelta = _target.sizeDelta + _deltaSize;
    }

    void OnDestroy()
    {
        if (_targetNotifier!=null)
        {
            _targetNotifier.OnDimensionsChange -= OnTargetDimonsionsChange;
            _targetNotifier = null;
        }
    }
}

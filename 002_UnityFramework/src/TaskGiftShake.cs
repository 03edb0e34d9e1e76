/*
 * Keeps the attached transform wobbling with an endless DOTween rotation shake started in Start,
 * and kills that tween when the object is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class TaskGiftShake : MonoBehaviour
{
    private Tweener _tweener;

    void Start () {
        Shake();
    }

    private void OnDestroy()
    {
        StopShake();
    }

    private void Shake()
    {
        _tweener = transform.DOShakeRotation(1f, new Vector3(10, 10, 10), 10, 180, false).SetLoops(-1, LoopType.Incremental);
    }

    private void StopShake()
    {
        if(_tweener!= null)
        {
            _tweener.Kill();
            _tweener = null;
        }
    }
}

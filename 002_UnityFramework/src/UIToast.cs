/*
 * Toast screen that shows one message at a time with a single reused ToastItem and closes itself
 * when that item's fade sequence ends. A message and an optional close callback arrive as intent
 * extras. A new message restarts the item's animation with the new text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityEngine.Events;

public class UIToast : UIBase
{
    [SerializeField]
    private GameObject PrefabTostItem;
    [SerializeField]
    private Transform _toastBegin;

    private GameObject _toastItem;
    float _beginY = 0;
    /// <summary>
    /// Comes from the closeHandler extra and is invoked after every close; it is not cleared
    /// afterwards.
    /// </summary>
    Callback _closeCallback;
    
    public override void OnCreate()
    {
        base.OnCreate();
        _beginY = 0;
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);


        // The content extra is read with 'as string', so a non-string value reaches AddToast as
        // null.
        if (intent.ExistExtra("content"))
        {
            AddToast(intent.GetExtra("content") as string);
        }
        if(intent.ExistExtra("closeHandler"))
            _closeCallback = (Callback)intent.GetExtra("closeHandler");
            
        UpdateView();
    }

    /// <summary>
    /// The prefab is instantiated on the first call and reused afterwards, so at most one toast
    /// item exists per screen.
    /// </summary>
    public void AddToast(string content)
    {
        GameObject newToast;
        if (_toastItem != null)
        {
            newToast = _toastItem;
        }
        else
        {
            newToast = Instantiate(PrefabTostItem);
            _toastItem = newToast;
        }
        
        // worldPositionStays is false, so the prefab keeps its local layout under _toastBegin.
        newToast.transform.SetParent(_toastBegin.transform, false);
        Vector3 pos = newToast.transform.localPosition;
        pos.y = _beginY;
        newToast.transform.localPosition = pos;
        
        var toastItem = newToast.GetComponent<ToastItem>();
        // Killing the running tweens stops the previous message's completion chain, so the screen
        // closes about 3 s after the latest message rather than the first.
        toastItem.Stop();
        toastItem.Show(content, () =>
        {
            Close();
        });
    }
  
  
  
    private void UpdateView ()
    {
    }

    private void AddEvents ()
    {
    }

    private void RemoveEvents ()
    {
    }

    /// <summary>
    /// Left empty so the back key does not dismiss a toast.
    /// </summary>
    public override void OnBackPressed()
    {
        
    }


    /// <summary>
    /// Closes the screen first, then runs the callback, then resets the start height for the next
    /// toast.
    /// </summary>
    private void Close()
    {
        UIManager.Instance.CloseUI(this);
        if(_closeCallback!=null)
            _closeCallback.Invoke();

        _beginY = 0;
    }
}

/*
 * Abstract base for tip windows: it holds the OK, Cancel and Close callbacks that the Set*BtnClick
 * methods store, while the text setters are empty hooks that subclasses override to drive their
 * own widgets.
 */
using UnityEngine;
using UnityEngine.UI;

public enum TipBgType
{
    tip_bg_3_3,
}
public abstract class TipWindowBase : MonoBehaviour
{
    public TipBgType tipBgType = TipBgType.tip_bg_3_3; //警告背景图类型 目前没用到

    /// <summary>
    /// Assigned through the setters here; subclass click handlers null-check before invoking.
    /// </summary>
    public Callback okBtnCallBack;
    public Callback cancelBtnCallBack;
    public Callback closeBtnCallBack;

    public abstract void Init();

    public virtual void SetTitle(string str, int size = 46)
    {
        
    }

    public virtual void SetLittleTitle(string str, int size = 28)
    {

    }

    public virtual void SetContent(string str, int size = 40, TextAnchor alignment = TextAnchor.MiddleCenter)
    {

    }

    public virtual void SetOkBtnClick(Callback callback, string btnName, int txtSize = 34)
    {
        okBtnCallBack = callback;
    }

    public virtual void SetCancelBtnClick(Callback callback, string btnName, int txtSize = 34)
    {
        cancelBtnCallBack = callback;
    }
    public virtual void SetCloseBtnClick(Callback callback)
    {
        closeBtnCallBack = callback;
    }
}

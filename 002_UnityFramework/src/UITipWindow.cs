/*
 * A tip dialog that owns several prefab variants in tipArray and shows one at a time. SetTipType
 * must be called first: it activates the variant whose tipBgType matches, hides the rest and
 * records it as currentTip. The Set* methods then forward title, content and button setup to that
 * variant, and they do nothing while none is chosen. While the dialog is visible it stops the
 * GameRest timer, and it restarts the timer on stop. The back key runs the current tip's cancel
 * callback only when backPressable is true.
 */
using UnityEngine;
using UnityFramework;

public class UITipWindow : UIBase
{

	/// <summary>
	/// back键可改变
	/// </summary>
	public bool backPressable;
	public TipWindowBase[] tipArray;
	private TipWindowBase currentTip;

    //默认尺寸
    public RectTransform PortraitArea;
    public RectTransform LandscapeArea;

    public override void OnCreate()
    {
        base.OnCreate();
        Init();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnVisible()
	{
		base.OnVisible();
	    GameRest.Instance.RunTimer = false;
    }

	public override void OnStop ()
	{
		base.OnStop();
		GameRest.Instance.RunTimer = true;
	}
	public override void OnResume ()
	{
		base.OnResume ();
	}

	public override void OnPause ()
	{
		base.OnPause ();
	}


    public override void OnBackPressed()
    {
		if (backPressable == false)
			return;
		if (currentTip != null)
		{
			if (currentTip.cancelBtnCallBack != null)
			{
				currentTip.cancelBtnCallBack();
			}
		}
	}

	 void Init()
	{
		// All variants start hidden, so nothing shows until SetTipType picks one.
		for (int i = 0; i < tipArray.Length; i++)
		{
			tipArray[i].gameObject.SetActive(false);
		}
    }

    public void SetTipType(TipBgType tipBgType)
    {
	    for (int i = 0; i < tipArray.Length; i++)
	    {
		    // If several variants share a type, each match is activated and the last one becomes
		    // currentTip. If none matches, currentTip keeps its previous value.
		    if (tipArray[i].tipBgType == tipBgType)
		    {
			    currentTip = tipArray[i];
			    currentTip.gameObject.SetActive(true);
				currentTip.Init();
			}else
			{
				tipArray[i].gameObject.SetActive(false);
            }
	    }

        RectTransform tempRectTrans = currentTip.transform.GetChild(0).GetComponent<RectTransform>();
        // In portrait, a tip whose first child is wider than PortraitArea is scaled down uniformly
        // to fit. For example, a width of 1200 in an 800-wide area gives a scale of about 0.667 on
        // all axes. Narrower tips, and every tip in landscape, keep their current scale.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            if (tempRectTrans.rect.width > PortraitArea.rect.width)
            {
                float xScale = PortraitArea.rect.width / tempRectTrans.rect.width;
                tempRectTrans.transform.localScale = new Vector3(1, 1, 1) * xScale;
            }
        }
    }

    public void SetTitle(string str, int size = 46)
    {
        if (currentTip != null) 
            currentTip.SetTitle(str, size);
    }

    public void SetLittleTitle(string str, int size = 28)
    {
        if (currentTip != null)
            currentTip.SetLittleTitle(str, size);
    }

    public void SetContent(string str, int size = 40, TextAnchor textAnchor = TextAnchor.MiddleCenter)
    {
        if(currentTip!= null) 
            currentTip.SetContent(str , size , textAnchor);
    }

    public void SetOkBtnClick(Callback callback , string btnName , int txtSize = 34)
    {
        if (currentTip != null)
            currentTip.SetOkBtnClick(callback, btnName,txtSize);
    }

    public void SetCancelBtnClick(Callback callback, string btnName, int txtSize = 34)
    {
        if(currentTip != null)
            currentTip.SetCancelBtnClick(callback, btnName, txtSize);
    }

    public void SetCloseBtnClick(Callback callback)
    {
        if(currentTip != null)
            currentTip.SetCloseBtnClick(callback);
    }
}

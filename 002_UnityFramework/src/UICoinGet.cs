/*
 * Plays a coin-reward animation that counts from a starting amount to an ending amount supplied by
 * the intent. On Start it waits half the length of the gift box animator's current state. It then
 * launches six coins 0.2 s apart, each flying along a curved path from the begin point through the
 * middle point to the counter icon. When the first coin lands, the counter label counts up to the
 * ending value over 1.5 s, holds for another 1.5 s, and closes the panel. OnDestroy invokes the
 * intent's callback once and then clears it.
 */
using UnityEngine;
using System.Collections;
using UnityFramework;
using UnityEngine.UI;
using DG.Tweening;

public class UICoinGet : UIBase 
{
    [SerializeField] private GameObject PrefabCoinImg;
    [SerializeField]	private Image _bg;
	[SerializeField] private GameObject _CoinImg;
	[SerializeField] private Text _CoinLabel;
	[SerializeField] private GameObject _coinBegin;
	[SerializeField] private GameObject _coinMiddle;
	[SerializeField] private Animator _giftBox;
	[SerializeField] private Text _getCoinLabel;
	private Callback _callback;

	/// <summary>
	/// Missing extras leave _from and _to at 0, which shows "X 0".
	/// </summary>
	private int _from;
	private int _to;
    

	private int _flyNum;
	private int _tweenNum;
	private bool _isEnd;

	public override void OnCreate()
	{
		base.OnCreate();
	}

	private void Start()
	{
		StartCoroutine(PlayAnimation());
    }

	public override void OnStop(){
		RemoveEvents();
		base.OnStop();
	}

	

	public override void OnVisible()
	{
		base.OnVisible();
		AddEvents();

	}

	public override void OnDestroy(){
		RemoveEvents();
		if(_callback!=null){
			_callback();
			_callback=null;
		}
		base.OnDestroy();
	}

	protected override void GetIntentHandle (UIIntent intent){
		base.GetIntentHandle (intent);
		if (intent.ExistExtra("from")) {
			_from = (int)intent.GetExtra ("from");
		}
		if (intent.ExistExtra("to")) {
			_to = (int)intent.GetExtra ("to");
		}
        
		if (intent.ExistExtra("callback")) {
            _callback = (Callback)intent.GetExtra ("callback");
		}
        _CoinLabel.text = _from.ToString();
        // Shows the amount gained, for example from 100 to 150 gives "X 50".
        _getCoinLabel.text = "X " + (_to - _from);
    }


	private IEnumerator PlayAnimation(){
		AnimatorStateInfo animationState = _giftBox.GetCurrentAnimatorStateInfo(0); 
		yield return new WaitForSeconds(animationState.length*0.5f);
		yield return PlayTween();
	}

	private IEnumerator PlayTween(){
		_CoinLabel.text = _from.ToString();

		for (int count = 0; count < 6; count++) {
			FlyIcon ();
			yield return new WaitForSeconds (0.2f);
		}

	
		yield return null;
	}
	#region event handel
	private void AddEvents(){
	
	}

	private void RemoveEvents(){
	
	}
	#endregion

	#region back button loop
	public override void OnBackPressed(){
		UIManager.Instance.CloseUI(this);
	}
	#endregion

	#region tween fly and tween
	private void FlyIcon(){
		GameObject objCoin = GameObject.Instantiate(PrefabCoinImg, _coinBegin.transform);
		Transform tempTarget = _CoinImg.transform;
		// With worldPositionStays true, the coin keeps its spawn position while it moves under
		// this panel, so the path starts where it appeared.
		objCoin.transform.SetParent(this.transform, true);
		objCoin.transform.localScale = Vector3.one;
		Sequence seq = DOTween.Sequence();
		// A CatmullRom path through these three points gives a curve rather than two straight
		// segments.
		Vector3[] array = new Vector3[] { objCoin.transform.localPosition, _coinMiddle.transform.localPosition, tempTarget.localPosition };
		seq.Append(objCoin.transform.DOLocalPath(array, 0.7f, PathType.CatmullRom).SetEase(Ease.Linear));
		seq.onComplete = delegate
		{
			objCoin.SetActive(false);
			GameObject.Destroy(objCoin);
			_flyNum++;
			// _flyNum counts landed coins, and only the first landing starts the count-up, so the
			// later five coins don't restart it.
			if (_flyNum == 1) {
				TweenCoin();
			}
		};
	}

	private void TweenCoin(){
		_tweenNum = _from;

		Sequence seq = DOTween. Sequence ();
		seq.Append (DOTween.To (delegate {
			return _tweenNum;
		},
			delegate(int value) { 
				// The tween drives _tweenNum from _from to _to, and the label shows each integer
				// step, for example 100, 101 … 150.
				_tweenNum = Mathf.FloorToInt((float)(value));
				_CoinLabel.text = _tweenNum.ToString();
			}, _to, 1.5f));
		seq.AppendInterval(1.5f);
		// The panel closes automatically 3 s after the count-up starts, which in turn triggers the
		// callback in OnDestroy.
		seq.onComplete = delegate {
			UIManager.Instance.CloseUI (this);
		};
	}
	#endregion
}

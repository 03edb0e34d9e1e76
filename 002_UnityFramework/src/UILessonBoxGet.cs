/*
 * Runs a reward screen. For five seconds it drops a ball every 0.3 s from a random x at _ballFrom
 * straight toward _ballTo's height. Balls come from a pool and go back to it when their fall ends
 * or when tapped, which arrives as event 20002. It then opens the coin screen with the from/to
 * values and closes itself when that screen calls back. Music is muted while open and restored on
 * destroy if the player's music switch is on.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UILessonBoxGet : UIBase
{
	[SerializeField]
	private GameObject PrefabBall;

	[SerializeField]
	private Image _bg;

	[SerializeField]
	private Transform _ballFrom;

	[SerializeField]
	private Transform _ballTo;

	private float _passedTime;

	private LessonChoosePoolMgr _poolMgr;

	private LessonChoosePool _ballPool;

	private int _from;

	private int _to;

	public override void OnCreate()
	{
		base.OnCreate();
		_poolMgr = new LessonChoosePoolMgr();
		_poolMgr.SetOwner(base.transform);
		// Created after SetOwner so the pool receives the hidden recycle container.
		_ballPool = _poolMgr.CreateObjectPool("BallPool", PrefabBall);
		StartCoroutine(StartAnimation());
		AudioManager.Instance.SetMusicVolume(0f);
	}

	public override void OnStop()
	{
		// The tap listener exists only between OnVisible and OnStop or destroy.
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
		if (_poolMgr != null)
		{
			_poolMgr.Dispose();
			_poolMgr = null;
		}
		base.OnDestroy();
		if (ProxyPlayer.Instance.MusicSwitch)
		{
			AudioManager.Instance.SetMusicVolume(1f);
		}
	}

	protected override void GetIntentHandle(UIIntent intent)
	{
		base.GetIntentHandle(intent);
		if (intent.ExistExtra("from"))
		{
			// Extras are cast straight to int, so they must be stored as boxed ints.
			_from = (int)intent.GetExtra("from");
		}
		if (intent.ExistExtra("to"))
		{
			_to = (int)intent.GetExtra("to");
		}
		UpdateView();
	}

	private void UpdateView()
	{
	}

	private void AddEvents()
	{
		BroadcastManager.AddListener<GameObject>(20002, OnBallDisappear);
	}

	private void RemoveEvents()
	{
		BroadcastManager.RemoveListener<GameObject>(20002, OnBallDisappear);
	}

	public override void OnBackPressed()
	{
		UIManager.Instance.CloseUI(this);
	}

	private IEnumerator StartAnimation()
	{
		// Balls spawn at 0, 0.3 … 4.8 s, which is 17 balls before the coin screen opens.
		while (_passedTime < 5f)
		{
			AppearBall();
			float perSeconds = 0.3f;
			yield return new WaitForSeconds(perSeconds);
			_passedTime += perSeconds;
		}
		OpenCoinGetUI();
		yield return null;
	}

	private void AppearBall()
	{
		float num = 30f;
		// The margin is half the ball's width plus 30. The random x therefore spans ±(screen
		// width/2 − margin), keeping balls inside horizontally.
		float num2 = (PrefabBall.transform as RectTransform).rect.width / 2f + num;
		float width = (base.transform as RectTransform).rect.width;
		float x = Random.Range(0f - (width / 2f - num2), width / 2f - num2);
		GameObject ballObj = _ballPool.GetFromPool();
		ballObj.GetComponent<BoxBollItem>().RandomBall();
		// worldPositionStays false, and the scale is reset to one after the move out of the
		// recycle container.
		ballObj.transform.SetParent(base.transform, worldPositionStays: false);
		(ballObj.transform as RectTransform).localScale = Vector3.one;
		ballObj.transform.localPosition = _ballFrom.transform.localPosition + new Vector3(x, 0f, 0f);
		// Only the vertical distance between the markers is applied, so the ball falls straight
		// down and keeps its random x.
		Vector3 endValue = ballObj.transform.localPosition + new Vector3(0f, _ballTo.localPosition.y - _ballFrom.localPosition.y, 0f);
		ballObj.transform.DOLocalMove(endValue, 5f).SetEase(Ease.Linear).onComplete = delegate
		{
			// Returning the ball reparents it under the inactive container, which hides it.
			_ballPool.ReturnToPool(ballObj);
		};
	}

	private void OnBallDisappear(GameObject obj)
	{
		_ballPool.ReturnToPool(obj);
	}

	private void OpenCoinGetUI()
	{
		UIIntent uIIntent = new UIIntent(EUITYPE.CoinGet);
		uIIntent.PutExtra("from", _from);
		uIIntent.PutExtra("to", _to);
		// When the coin screen calls back, this screen closes.
		uIIntent.PutExtra("callback", new Callback(OnCoinGetClosed));
		UIManager.Instance.OpenUI(uIIntent);
	}

	private void OnCoinGetClosed()
	{
		UIManager.Instance.CloseUI(this);
	}
}

/*
 * Runs one tappable ball item. Start hides the boom effect, hooks up the click, and starts an
 * endless sideways sway of the ball container. RandomBall, called by the spawner on each reuse,
 * shows one ball image at a random scale. A click plays the boom sound and animation, hides the
 * ball, and after 0.2 s broadcasts event 20002 with this GameObject so the listener can recycle
 * it. Sound delegates can be injected and are dropped on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class BoxBollItem : MonoBehaviour
{
	[SerializeField]
	private Button _selfBtn;

	[SerializeField]
	private List<Image> _ballList;

	[SerializeField]
	private Transform _ballContainer;

	[SerializeField]
	private Animator _boomAnimator;

	[SerializeField]
	private AnimClip _animClip;

	private GameObject _currentBall;

	public LessonChooseSoundDelegate.PlaySoundDelegate PlaySound;

	public LessonChooseSoundDelegate.StopCurSoundDelegate StopCurSound;

	private void Start()
	{
		InitView();
		AddEvents();
		// Container sways 30 units right over 0.5 s, 60 left over 1 s, then back to start over 0.5
		// s, giving a 2 s linear cycle; SetLoops(-1) repeats it forever.
		float num = 30f;
		float x = _ballContainer.localPosition.x;
		float endValue = x + num;
		float endValue2 = x - num;
		Sequence s = DOTween.Sequence();
		s.Append(_ballContainer.DOLocalMoveX(endValue, 0.5f).SetEase(Ease.Linear));
		s.Append(_ballContainer.DOLocalMoveX(endValue2, 1f).SetEase(Ease.Linear));
		s.Append(_ballContainer.DOLocalMoveX(x, 0.5f).SetEase(Ease.Linear));
		s.SetLoops(-1);
	}

	private void OnDestroy()
	{
		base.transform.DOKill();
		RemoveEvents();
		ClearSoundImplementations();
	}

	private void InitView()
	{
		_boomAnimator.gameObject.SetActive(value: false);
	}

	private void UpdateView()
	{
	}

	private void AddEvents()
	{
		_selfBtn.onClick.AddListener(OnThisClick);
	}

	private void RemoveEvents()
	{
		_selfBtn.onClick.RemoveListener(OnThisClick);
	}

	private void OnThisClick()
	{
		StartCoroutine(Disappear());
	}

	public void RandomBall()
	{
		// Hides the previous image so only one ball shows when a pooled item is reused.
		if ((bool)_currentBall)
		{
			_currentBall.SetActive(value: false);
		}
		// The integer Random.Range excludes its upper bound, so the index is 0..5 and _ballList
		// needs at least six images.
		int index = Random.Range(0, 6);
		_currentBall = _ballList[index].gameObject;
		_currentBall.SetActive(value: true);
		// Even odds between scale 0.3 and scale 0.5.
		if (Random.Range(0, 2) == 0)
		{
			_currentBall.transform.localScale = Vector3.one * 0.3f;
		}
		else
		{
			_currentBall.transform.localScale = Vector3.one * 0.5f;
		}
	}

	private IEnumerator Disappear()
	{
		AudioManager.Instance.PlaySound("audio/courses", "Boom", true);
		_boomAnimator.gameObject.SetActive(value: true);
		_animClip.Play("Boom");
		// The ball disappears at once while the boom plays over it.
		_ballContainer.gameObject.SetActive(value: false);
		yield return new WaitForSeconds(0.2f);
		OnTweenComplete();
		yield return null;
	}

	private void OnTweenComplete()
	{
		base.transform.DOKill();
		_boomAnimator.gameObject.SetActive(value: false);
		// Kills this transform's tweens first, so a spawner's move-tween completion won't also
		// fire for this item. Then it sends event 20002 carrying this object.
		BroadcastManager.Broadcast(20002, base.gameObject);
		// Restores the container so the item is ready the next time it is reused.
		_ballContainer.gameObject.SetActive(value: true);
	}

	public void SetSoundImplementation(LessonChooseSoundDelegate.PlaySoundDelegate PlaySound, LessonChooseSoundDelegate.StopCurSoundDelegate StopCurSound)
	{
		this.PlaySound = PlaySound;
		this.StopCurSound = StopCurSound;
	}

	public void ClearSoundImplementations()
	{
		PlaySound = null;
		StopCurSound = null;
	}
}

/*
 * Plays a configurable set of animation clips whose start depends on a delay or on another
 * element's clip finishing. Init indexes the elements by the motionName they follow. Play
 * schedules every Delay element through Util.ScalableDelay. When each one starts,
 * SetAssociateMotion starts its followers, recursing down the chain. Pause and Resume forward to
 * every element's AnimClip.
 */
using UnityEngine;
using System.Timers;
using System.Collections.Generic;
using UnityFramework;

public enum MotionType
{
	/// <summary>
	/// Starts delayTime after Play, or after the associated element starts.
	/// </summary>
	Delay,
	/// <summary>
	/// Starts when the associated element's clip completes.
	/// </summary>
	WaitMotionComplete,
}

[System.Serializable]
class MotionElement
{	
	public MotionType motionType;
	public string motionName;
	public AnimClip motionAnim;
	public string clipName;
	/// <summary>
	/// The motionName of the element this one follows; if no element has that name, Init drops the
	/// link.
	/// </summary>
	public string associateMotionName;
	public float delayTime;
}

public class SequentialAnimComponent : MonoBehaviour
{
	[SerializeField]
	private List<MotionElement> MotionSequence;
	private Dictionary<string, List<MotionElement>> str2MotionElement;
	
	private bool inited = false;
	
    
	void Start ()
	{
        // ScaleFactor is a static on Util, so this value is shared beyond this component.
        Util.ScaleFactor = 0;
	}
	
	/// <summary>
	/// Ini this instance.
	/// </summary>
	public void Init()
	{
		if(MotionSequence == null)
			return;
		
		str2MotionElement = new Dictionary<string, List<MotionElement>>();
		for(int i = 0, imax = MotionSequence.Count; i < imax; i++)
		{
			// Each element can follow only one name, while one name can lead several followers.
			if(MotionSequence[i].motionType == MotionType.WaitMotionComplete || MotionSequence[i].motionType == MotionType.Delay)
			{
				string motionname = MotionSequence[i].associateMotionName;
				if(motionname != null && HasMotion(motionname))
				{
					if(str2MotionElement.ContainsKey(motionname))
					{
						str2MotionElement[motionname].Add(MotionSequence[i]);
					}
					else
					{
						str2MotionElement.Add(motionname, new List<MotionElement>());
						str2MotionElement[motionname].Add(MotionSequence[i]);
					}
				}
			}
		}
		inited = true;
	}
	
	/// <summary>
	/// Play this instance.
	/// </summary>
	public void Play()
	{
		// Init runs lazily on the first Play; inited stays false if MotionSequence is null.
		if(!inited)
			Init();
		
		for(int i = 0, imax = MotionSequence.Count; i < imax; i++)
		{	
			MotionElement mte = MotionSequence[i];
			// Every Delay element is scheduled here, including ones that also follow another
			// element.
			if(mte.motionType == MotionType.Delay)
			{
				Util.ScalableDelay(this, mte.delayTime, () =>
				{
					mte.motionAnim.Play(mte.clipName);
					SetAssociateMotion(mte);
				});
			}
		}
	}
	
	void SetAssociateMotion(MotionElement me)
	{
		List<MotionElement> cbml = null;
		
		// An element that nobody follows ends the recursion here.
		if(str2MotionElement.TryGetValue(me.motionName, out cbml) == false)
		{
			return;
		}
		
		List<MotionElement> delayTimeSubmitList = new List<MotionElement>();
		
		foreach(MotionElement associateItem in cbml)
		{
			//依赖播放动作需要参考类型
			if(associateItem.motionType == MotionType.Delay)
			{
				Util.ScalableDelay(this, associateItem.delayTime, () =>
				{
					associateItem.motionAnim.Play(associateItem.clipName);
					SetAssociateMotion(associateItem);
				});
			}
			else if(associateItem.motionType == MotionType.WaitMotionComplete)
			{
				delayTimeSubmitList.Add(associateItem);
			}
		}
		
		// To learn when me finishes, its clip is played again with a completion callback, and the
		// WaitMotionComplete followers start from that callback. Example: A has followers B (Delay
		// 1 s) and C (WaitMotionComplete). B starts 1 s later, and C starts when A's replayed clip
		// ends.
		if(delayTimeSubmitList.Count > 0)
		{
			me.motionAnim.Play(me.clipName, () =>
			{
				foreach(MotionElement mete in delayTimeSubmitList)
				{
					mete.motionAnim.Play(mete.clipName);
					SetAssociateMotion(mete);
				}
			});
		}
	}
	
	/// <summary>
	/// Pause this instance.
	/// </summary>
	public void Pause()
	{
		for(int i = 0, imax = MotionSequence.Count; i < imax; i++)
			MotionSequence[i].motionAnim.Pause();
	}
	
	/// <summary>
	/// Resume this instance.
	/// </summary>
	public void Resume()
	{
		for(int i = 0, imax = MotionSequence.Count; i < imax; i++)
			MotionSequence[i].motionAnim.Resume();
	}
	
	public void AddCallback(float callbackTime, Callback callBack)
	{
	}
	
	bool HasMotion(string name)
	{
		// Linear, case-sensitive match against each element's motionName.
		for(int i = 0, imax = MotionSequence.Count; i < imax; i++)
		{
			if(name.Equals(MotionSequence[i].motionName))
				return true;
		}
		return false;
	}
}

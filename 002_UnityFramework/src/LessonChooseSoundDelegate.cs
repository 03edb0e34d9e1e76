/*
 * Declares the delegate types used to inject sound play and stop functions into items.
 */
using UnityEngine;

public class LessonChooseSoundDelegate
{
	public delegate void PlaySoundDelegate(string assetName, string soundName, bool overlay = false, Callback<AudioClip> callBack = null);

	public delegate void StopCurSoundDelegate();
}

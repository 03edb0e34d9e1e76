/*
 * A static helper that shows a toast message by asking the device event handler to run
 * "MakeToast".
 */
using UnityEngine;
using UnityFramework;

public class Toast
{
	private static UIToast _uiToast;
	public static Callback CallbackToastClosed;

	public static void Show(string content)
	{
		DeviceEventHandle.Instance.CallFunction("MakeToast", content);
	}

    private static void OnToastClosed()
	{
		_uiToast = null;
	}
}

/*
 * Captures a screen rectangle into a texture. TakeScreenshot arms the capture and raises
 * anti-aliasing to 8. OnPostRender waits one render, then reads the pixels, restores the saved
 * anti-aliasing level and hands the texture to the callback.
 */
using UnityEngine;

public class CameraRender : MonoBehaviour
{
    private int _antiAliasingSettings = 2;
    private bool capturing;
    private Rect captureRect;

    private int noAACountdown;

    private Callback<Texture2D> _callback;

    public void TakeScreenshot(float startX, float startY, float endX, float endY, Callback<Texture2D> callback)
    {
        _callback = callback;
        _antiAliasingSettings = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = 8;
        captureRect = new Rect(startX, startY, endX - startX, endY - startY);
        // Starting at 2, the first OnPostRender only decrements to 1 and returns, so pixels are
        // read on the second render after arming.
        noAACountdown = 2;
        capturing = true;
    }

    void OnPostRender()
    {
        if (capturing)
        {
            noAACountdown--;

            if (noAACountdown > 0)
            {
                return;
            }

            var tex = new Texture2D(Mathf.CeilToInt(captureRect.width), Mathf.CeilToInt(captureRect.height),
                TextureFormat.RGBA32, false);
            // Read screen contents into the texture
            tex.ReadPixels(captureRect, 0, 0, false);
            tex.Apply();

            capturing = false;
            QualitySettings.antiAliasing = _antiAliasingSettings;

            _callback?.Invoke(tex);
        }
    }
}

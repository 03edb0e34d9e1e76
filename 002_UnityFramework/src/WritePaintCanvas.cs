/*
 * Provides a drawable mask over a stroke: a temporary RenderTexture shown through a child RawImage
 * whose material combines the painted texture, a mask texture and a fill color. Init builds the
 * child, records RectTrans, allocates and clears the texture, adds a lower-left marker and
 * computes canvas sizes, in that order. GetUVPos turns a screen point into 0 to 1 texture
 * coordinates from the screen positions of the canvas pivot and the marker; WritePaintTool uses
 * those coordinates to paint into targetRenderTex. SetCamera must be called for those positions to
 * be computed, and OnDestroy returns the texture to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 笔迹遮罩
/// </summary>
public class WritePaintCanvas : MonoBehaviour
{

    private RawImage  targetRawImage;
    private Camera _curCamera;
    /// <summary>
    /// 目标贴图
    /// </summary>
    public RenderTexture targetRenderTex { get; set; }

    /// <summary>
    /// 画刷大小
    /// </summary>
    public float brushSize { get; set; }
    /// <summary>
    /// 目标显示区域宽度
    /// </summary>
    public float targetCanvasWidth { get; private set; }
    /// <summary>
    /// 目标显示区域高度
    /// </summary>
    public float targetCanvasHeight { get; private set; }

    public float initTargetCanvasWidth { get; private set; }  
    public float initTargetCanvasHeight { get; private set; }
    private RectTransform _leftLowerRectTrans;  //类似于左下角这个点的RectTransform
    private Vector2 _leftLowerScreenPos;        //屏幕坐标下，类似于左下角这个点的RectTransform 世界坐标
    private Vector2 _centerScreenPos;               //屏幕坐标下，整块模糊图片中心点的世界坐标

   public Texture MaskTexture { get; set; }


    public RectTransform RectTrans { get;private set; }

    public void Init(Material mat, Color color)
    {
        targetRawImage = new GameObject("BG").AddComponent<RawImage>();
        // The material is instantiated so each canvas gets its own fill color and textures without
        // changing the shared asset.
        targetRawImage.material = Object.Instantiate<Material>(mat);
        targetRawImage.material.SetColor("_FillColor", color);
        targetRawImage.material.SetTexture("_MainTex", targetRenderTex);
        targetRawImage.material.SetTexture("_Mask", MaskTexture);
        // The child takes raycasts, so UI pointer events land on it.
        targetRawImage.raycastTarget = true;
        targetRawImage.rectTransform.SetParent(transform);
        targetRawImage.rectTransform.anchoredPosition3D = Vector3.zero;
        // Stretched anchors and zero offsets make the child fill this canvas's rect exactly.
        targetRawImage.rectTransform.anchorMax = Vector2.one;
        targetRawImage.rectTransform.anchorMin = Vector2.zero;
        targetRawImage.rectTransform.anchoredPosition = Vector2.zero;
        targetRawImage.rectTransform.offsetMax = Vector2.zero;
        targetRawImage.rectTransform.offsetMin = Vector2.zero;
        targetRawImage.rectTransform.localScale = Vector3.one;
        targetRawImage.rectTransform.localEulerAngles = Vector3.zero;
        targetRawImage.rectTransform.SetSiblingIndex(1);
        // RectTrans must be set before InitRenderTexture, which sizes the texture from its
        // sizeDelta. The RawImage must already exist because InitRenderTexture assigns its
        // texture.
        RectTrans = GetComponent<RectTransform>();
        InitRenderTexture();
        CreateLeftLowerPoint();
        InitParam();
    }

    public void SetCamera(Camera curCam)
    {
        _curCamera = curCam;
        ReCalcRenderTextureParam();
    }

    /// <summary>
    /// 生成 类似于左下角这个点
    /// </summary>
    public void CreateLeftLowerPoint()
    {
        _leftLowerRectTrans = new GameObject("LeftLowerPoint").AddComponent<RectTransform>();
        _leftLowerRectTrans.SetParent(transform);
        // Zero anchors and position put the marker's pivot on this canvas's lower-left corner,
        // which GetUVPos uses as the UV origin.
        _leftLowerRectTrans.anchorMax = Vector2.zero;
        _leftLowerRectTrans.anchorMin = Vector2.zero;
        _leftLowerRectTrans.anchoredPosition = Vector2.zero;
    }

    public void InitParam(float renderTexTimes = 1)
    {
        if (renderTexTimes <= 0) renderTexTimes = 1;

        // Height is scaled from a 720-pixel reference screen height, and the width follows the
        // rect's aspect ratio. A 200 by 100 rect on a 1080-high screen gives 150 high and 300
        // wide.
        targetCanvasHeight = targetRawImage.rectTransform.rect.height * (Screen.height * 1f / 720) * renderTexTimes;
        targetCanvasWidth = targetCanvasHeight * (targetRawImage.rectTransform.rect.width / targetRawImage.rectTransform.rect.height);

        // The initial copies are the values WritePaintTool.CalcBrushSize reads to size the brush.
        initTargetCanvasWidth = targetCanvasWidth;
        initTargetCanvasHeight = targetCanvasHeight;
    }

    public void InitRenderTexture()
    {
        // The size comes from sizeDelta truncated to whole pixels, with a 32-bit depth buffer. The
        // texture comes from Unity's temporary pool and is released in OnDestroy.
        targetRenderTex = RenderTexture.GetTemporary((int)RectTrans.sizeDelta.x, (int)RectTrans.sizeDelta.y, 32);
        targetRawImage.texture = targetRenderTex;

        RenderTexture temp = RenderTexture.active;
        RenderTexture.active = targetRenderTex;
        // Clearing to white with zero alpha starts the canvas fully transparent. The previously
        // active texture is restored afterwards so other rendering keeps its target.
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = temp;
    }

    public void Clear()
    {
        RenderTexture temp = RenderTexture.active;
        RenderTexture.active = targetRenderTex;
        // Uses the same transparent clear as InitRenderTexture to erase everything painted so far.
        GL.Clear(true, true, new Color(1, 1, 1, 0));
        RenderTexture.active = temp;
    }
    public void ReCalcRenderTextureParam()
    {
        // Does nothing until CreateLeftLowerPoint has run.
        if (_leftLowerRectTrans == null) return;
        _centerScreenPos = _curCamera.WorldToScreenPoint(RectTrans.position);
        _leftLowerScreenPos = _curCamera.WorldToScreenPoint(_leftLowerRectTrans.position);
    }

    /// <summary>
    ///  返回像素坐标对应的uv坐标
    /// </summary>
    /// <param name="screenPos"></param>
    /// <returns></returns>
    public Vector2 GetUVPos(Vector2 screenPos)
    {
        // Positions are recalculated on every call, so a moved canvas or camera is picked up.
        ReCalcRenderTextureParam();

        // Doubling the pivot-to-corner distance gives the full screen span, treating the pivot as
        // the center; y holds the horizontal span and x the vertical one. With the corner at
        // (100,50) and the pivot at (300,150), the spans are 400 and 200, so screen point
        // (200,100) maps to (0.25,0.25).
        float y = (_centerScreenPos.x - _leftLowerScreenPos.x) * 2;
        float x = (_centerScreenPos.y - _leftLowerScreenPos.y) * 2;

        return new Vector2((screenPos.x - _leftLowerScreenPos.x) / y, (screenPos.y - _leftLowerScreenPos.y) / x);
    }

    private void OnDestroy()
    {
        targetRawImage.texture = null;
        RenderTexture.ReleaseTemporary(targetRenderTex);
    }
}

/*
 * Paints brush stamps into a WritePaintCanvas's RenderTexture from screen-space points. The
 * constructor copies the brush material, loads the default brush texture and sets the brush
 * parameters. SetPaintCanvas then binds a canvas, sizes the brush from that canvas's initial
 * dimensions and resets the last point. DrawPoint and LerpPaint stamp the given point and fill the
 * gap from the previous point with evenly spaced stamps. Each stamp is converted to canvas UV and
 * applied by blitting the texture onto itself through the brush material.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityFramework;

/// <summary>
/// 遮罩绘制
/// </summary>
public class WritePaintTool
{
    /// <summary>
    /// 画刷默认材质
    /// </summary>
    private Material _paintBrushMatPrefab;
    /// <summary>
    /// 画刷材质
    /// </summary>
    private Material _paintBrushMat;
    /// <summary>
    /// 默认画刷贴图
    /// </summary>
    private Texture _defaultBrushTex;
    /// <summary>
    /// 绘图版
    /// </summary>
    private RenderTexture _renderTex;
    /// <summary>
    /// 默认颜色
    /// </summary>
    private Color _defaultColor;
    /// <summary>
    /// 笔刷大小
    /// </summary>
    private float _brushSize;
    /// <summary>
    /// 屏幕宽度
    /// </summary>
    private int _screenWidth;
    /// <summary>
    /// 屏幕高度
    /// </summary>
    private int _screenHeight;
    /// <summary>
    /// 画刷一半宽度
    /// </summary>
    private float _brushLerpSize;
    /// <summary>
    /// 记录上次的点
    /// </summary>
    private Vector2 _lastPoint;

    private WritePaintCanvas currentPaintCanvas;

    private const string paintShaderRes = "Shader/WriteWithMe/PaintBrush";
    private const string brushDefaultRes = "Texture/WriteBrushDefault";

    public WritePaintTool(Color color,Material mat)
    {
        _defaultColor = color; 
        // A copy is used so this tool's texture, color and size settings leave the shared material
        // unchanged.
        _paintBrushMat = Object.Instantiate<Material>(mat);
        _defaultBrushTex = Resources.Load<Texture>(brushDefaultRes);
        InitData();
    }

    public void SetPaintCanvas(WritePaintCanvas writePaintCanvas)
    {
        currentPaintCanvas = writePaintCanvas;
        // SetPaintCanvas must run before DrawPoint or Clear, which both use the current canvas.
        CalcBrushSize(currentPaintCanvas.brushSize);
        _renderTex = currentPaintCanvas.targetRenderTex;
        // Resetting the last point keeps the first stamp on a new canvas from being joined to
        // points from the previous one.
        _lastPoint = Vector2.zero;
    }

    public void DrawPoint(Vector3 vector)
    {
        LerpPaint(vector);
    }
    public void Clear()
    {
        _lastPoint = Vector2.zero;
        currentPaintCanvas.Clear();
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    private void InitData()
    {
        _brushSize = 300;
        // The interpolation step is the brush texture's average side divided by 300; a 64 by 64
        // texture gives about 0.21 pixels between stamps.
        _brushLerpSize = (_defaultBrushTex.width + _defaultBrushTex.height) / 2f / _brushSize;
        _lastPoint = Vector2.zero;
        UpdateBrushMaterial();
        // The screen size is captured once here and sets the bounds Paint accepts.
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
    }

    private void UpdateBrushMaterial()
    {
        _paintBrushMat.SetTexture("_BrushTex", _defaultBrushTex);
        _paintBrushMat.SetColor("_Color", _defaultColor);
        _paintBrushMat.SetFloat("_Size", _brushSize);
    }

    public void LerpPaint(Vector2 point)
    {
        Paint(point);
        // Vector2.zero marks that there is no previous point, so a stroke's first point is only
        // stamped and recorded. A real point at exactly (0,0) is treated the same way.
        if (_lastPoint == Vector2.zero)
        {
            _lastPoint = point;
            return;
        }
        float dis = Vector2.Distance(point, _lastPoint);
        if (dis > _brushLerpSize)
        {
            Vector2 normalPos = (point - _lastPoint).normalized;
            // For a 1-pixel gap and a 0.2 step, num is 5 and the extra stamps fall at 0.2, 0.4,
            // 0.6, 0.8 and 1.0 along the way from the last point.
            int num = (int)(dis / _brushLerpSize);
            for (int i = 0; i < num; i++)
            {
                Vector2 tempPoint = _lastPoint + (normalPos * (i + 1) * _brushLerpSize);
                Paint(tempPoint);
            }
        }
        _lastPoint = point;
    }
   

    private void Paint(Vector2 point)
    { 
        // Points outside the screen size captured in InitData are dropped.
        if (point.x < 0 || point.x > _screenWidth || point.y < 0 || point.y > _screenHeight) return;
        Vector2 uv = currentPaintCanvas.GetUVPos(point);
        _paintBrushMat.SetVector("_UV", uv);
        if (currentPaintCanvas != null)
        {
            if (_renderTex == null)
            {
                _renderTex = currentPaintCanvas.targetRenderTex;
                }

            // The render texture is both source and target, so the brush shader draws the stamp at
            // _UV on top of what is already painted.
            Graphics.Blit(_renderTex, _renderTex, _paintBrushMat);
        }
    }

    private float Remap(float value ,float startValue,float enValue)
    {
        // Maps value from the range 1 to 100 linearly onto startValue to enValue: 1 gives
        // startValue, 100 gives enValue, and 50.5 gives the midpoint.
        float temp = (value - 1) / 99;
        temp = (enValue - startValue) * temp + startValue;
        return temp;
    }

    /// <summary>
    /// 计算画刷大小
    /// </summary>
    /// <param name="size"></param>
    private void CalcBrushSize(float size)
    {
        if (currentPaintCanvas == null) return;

        // The brush scale divides the canvas's initial size by the texture size, the 720-based
        // screen factor and size. A 300-wide canvas, a 64-wide texture, a 1080-high screen and
        // size 0.5 give 300/64/1.5/0.5 = 6.25.
        float rebulidTimes = Screen.height / 720.0f;
        _paintBrushMat.SetFloat("_BrushWidth", currentPaintCanvas.initTargetCanvasWidth / _defaultBrushTex.width / rebulidTimes / size);
        _paintBrushMat.SetFloat("_BrushHeight", currentPaintCanvas.initTargetCanvasHeight / _defaultBrushTex.height / rebulidTimes / size);
    }
}

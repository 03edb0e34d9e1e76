/*
 * Describes one stroke of a letter and turns its control points into a list of path positions. It
 * can also add a paint mask that covers the stroke image. InitPaintMaskCanvas hides the stroke's
 * own Image and sets up a WritePaintCanvas from that image's texture, size and position. InitPath
 * scales posArray by the letter's x scale, offsets it by the stroke's position in Root's space and
 * fills pathList according to Type. Root and BelongLetter must be assigned before InitPath runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 单个笔画名 
/// </summary>
public class WriteLetterStrokeItem : MonoBehaviour
{
    public WriteStrokeType Type = WriteStrokeType.Bezier;

    public int pointNum = 40;
    public Vector3[] posArray;

    /// <summary>
    /// 遮罩笔画宽度
    /// </summary>
    public float brushSize = 0.5f;
    /// <summary>
    /// 曲线数量
    /// </summary>
    public int curveCount;
    private const float linePointSpace = 5;
    private Transform root;

    public Transform Root
    {
        get => root;
        set => root = value;
    }
    private Transform m_belongLetter;
    public Transform BelongLetter
    {
        get => m_belongLetter;
        set => m_belongLetter = value;
    }

    [Tooltip("遮罩组件，默认动态生成，特殊的笔画有折叠关系的 提前做在预制体内")]
    public WritePaintCanvas paintCanvas;
    public List<Vector3> pathList { get; private set; }


    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It seeds a Bezier
    /// stroke with one curve and the four corners of a 200 by 200 square.
    /// </summary>
    public void Reset()
    {
        Type = WriteStrokeType.Bezier;
        curveCount = 1;
        posArray = new Vector3[]
        {
            new Vector3(-100,100,0),
            new Vector3(-100,-100,0),
            new Vector3(100,-100,0),
            new Vector3(100,100,0),
        };
    }

    /// <summary>
    /// 遮罩笔画-优先级事件拦截
    /// </summary>
    /// <param name="mat"></param>
    /// <param name="parent"></param>
    public void InitPaintMaskCanvas(Material mat, Color color,Transform parent)
    {
        // The stroke's own image is hidden, and its texture is shown through the mask canvas
        // instead.
        GetComponent<Image>().enabled = false;

        // A mask prebuilt in the prefab is kept; only a missing one is created under parent and
        // named after this stroke.
        if (paintCanvas == null)
        {
            GameObject temp = new GameObject(gameObject.name + "_Mask");
            temp.AddComponent<RectTransform>();
            temp.transform.SetParent(parent);
            paintCanvas = temp.gameObject.AddComponent<WritePaintCanvas> ();
        }
        // The camera is set before Init, when the canvas has no lower-left marker yet, so
        // SetCamera only stores the camera and the screen positions are computed later in
        // GetUVPos.
        paintCanvas.SetCamera(GameController.Instance.GameSceneCamera);
        // MaskTexture and brushSize must be assigned before Init, which copies the mask texture
        // into the new material; WritePaintTool later reads brushSize from the canvas.
        paintCanvas.MaskTexture = GetComponent<Image>().mainTexture;
        paintCanvas.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().sizeDelta;
        paintCanvas.transform.localPosition = transform.localPosition;
        paintCanvas.transform.localScale = Vector3.one;
        paintCanvas.brushSize = brushSize;
        paintCanvas.Init(mat,color);
    }

    public void InitPath()
    {
        Vector3[] pos = posArray;
        //计算路径绝对位置
        for(int i = 0; i < posArray.Length; i++)
        {
            // Only the x component of the letter's scale is used, and it is applied to all three
            // axes.
            pos[i] =  posArray[i] * BelongLetter.localScale.x;
        }
        // v is the stroke's own position in Root's local space and is added to every path point,
        // so posArray is relative to the stroke.
        Vector3 v = Root.transform.InverseTransformPoint(transform.position);
        
        if (Type == WriteStrokeType.Bezier)
        {
            pathList = new List<Vector3>(LineMoveTool.GetPathList(pos, v, curveCount, pointNum));
        }
        else if (Type == WriteStrokeType.Line)
        {
            pathList = new List<Vector3>() ;

            for (int i = 1; i < pos.Length; i++)
            {
                Vector3 normalUnit = pos[i] - pos[i - 1];
                normalUnit = normalUnit.normalized;
                float distance = Vector3.Distance(pos[i], pos[i - 1]);
                // count can be fractional and the loop runs while j < count. A 12-unit segment
                // (count 2.4) yields points at 0, 5 and 10 from its start; the segment's end
                // appears as the next segment's start.
                float count = distance / linePointSpace;
                for (int j = 0; j < count; j++)
                {
                    pathList.Add(pos[i - 1] + normalUnit * linePointSpace * j);
                }
            }
            // The final generated point is replaced by the last control point so the path ends
            // exactly on it. This needs at least one generated point, meaning two positions a
            // nonzero distance apart, or the index is -1.
            pathList[pathList.Count -1] = pos[pos.Length - 1];
            for (int i = 0; i < pathList.Count; i++)
            {
                pathList[i] += v;
            }
        }
        else if (Type == WriteStrokeType.Point)
        {
            // A Point stroke is a single offset position taken from the first control point.
            pathList = new List<Vector3>()
            {
                pos[0]+ v
            };
        }
    }
}

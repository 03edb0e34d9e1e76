/*
 * Builds a sampled path from the control points in posArray once in Awake and returns it as world
 * positions offset by this object's position with z set to 0. Each point from
 * LineMoveTool.GetPathList is scaled from UI canvas units to screen pixels, moved from a center
 * origin to a corner origin, and converted through the main camera.
 */
using UnityEngine;
public class RedHatPosItem : MonoBehaviour
{
    public RedHatPosType Type = RedHatPosType.Bezier;
    public Vector3[] posArray;
    public int pointNum = 40;
    private Vector2 uiCanvase;
    
    public int curveCount;
    private Vector3[] curvePosArray;

    public void Reset()
    {
        Type = RedHatPosType.Bezier;
        posArray = new[]
        {
            new Vector3(-100, 100, 0), new Vector3(-100, -100, 0), new Vector3(100, -100, 0),
            new Vector3(100, 100, 0)
        };
    }
    
    private void Awake()
    {
        uiCanvase = GameController.Instance.GetComponent<RectTransform>().sizeDelta;
        // Pixels per canvas unit; a 1920x1080 canvas on a 960x540 screen gives 0.5, so a point x
        // of 100 becomes 50 px right of center.
        var multiples = new Vector3(Screen.width / uiCanvase.x, Screen.height / uiCanvase.y, 0);
        curvePosArray = LineMoveTool.GetPathList(posArray, transform, curveCount, pointNum);
        for (int i = 0; i < curvePosArray.Length; i++)
        {
            curvePosArray[i] = (Camera.main.ScreenToWorldPoint(
                new Vector3(multiples.x * curvePosArray[i].x, multiples.y * curvePosArray[i].y, 0) +
                0.5f *
                new Vector3(
                    Screen.width,
                    Screen.height))
                );
        }
    }

    public Vector3 GetWorldPos(int index)
    {
        // index is one-based: GetWorldPos(1) reads curvePosArray[0].
        index--;
        Vector3 curvePos = gameObject.transform.position + curvePosArray[index];//转为世界坐标
        curvePos.z = 0;
        return curvePos;
    }

    public Vector3[] GetWorldPosArray()
    {
        Vector3[] curvePosMatch = new Vector3[curvePosArray.Length];
        for (int i = 0; i < curvePosMatch.Length; i++)
        {
            curvePosMatch[i] = gameObject.transform.position + curvePosArray[i];//转为世界坐标
            curvePosMatch[i].z = 0;
        }

        return curvePosMatch;
    }

    public Vector2 GetUISize()
    {
        return uiCanvase;
    }
}



public enum RedHatPosType
{
    Line,
    Bezier
}

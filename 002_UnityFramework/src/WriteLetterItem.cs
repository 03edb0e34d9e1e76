/*
 * Holds a letter's strokes, its error and score state, and the layers its strokes are painted
 * into. Init runs once after loading. It builds the start and end layers, replaces the prefab's
 * Image with a "complete" copy and an offset dark shadow copy, and wires each stroke to root, to
 * this letter and to a paint canvas under strokeStartLevel. Prefab resets the state before each
 * attempt, and Recycling returns finished canvases to the start layer, cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class WriteLetterItem : MonoBehaviour
{
    public Transform strokeStartLevel { get; private set; }
    public Transform strokeEndLevel { get; private set; }
    public WriteLetterStrokeItem[] strokeItems;

    public Image completeImg { get; private set; }
    public int ErrorNum { get; set; }
    public int Score { get; set; }
    public int LastArchiveScore { get; set; }
    /// <summary>
    /// After Init, the sibling order is shadow, complete, strokeEndLevel, then the prefab's own
    /// children, with strokeStartLevel last. Finished strokes therefore draw over the two images,
    /// and strokes in progress draw on top.
    /// </summary>
    public void Init(Material mat, Color color, Transform root)
    {
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;

        strokeStartLevel = new GameObject("[StrokeStartLevel]").transform;
        strokeStartLevel.transform.SetParent(transform);
        strokeStartLevel.transform.SetAsLastSibling();
        strokeStartLevel.transform.localPosition = Vector3.zero;
        strokeStartLevel.transform.localScale = Vector3.one;

        strokeEndLevel = new GameObject("[StrokeEndLevel]").transform;
        strokeEndLevel.transform.SetParent(transform);
        strokeEndLevel.transform.SetAsFirstSibling();
        strokeEndLevel.transform.localPosition = Vector3.zero;
        strokeEndLevel.transform.localScale = Vector3.one;

        Image letterImg = GetComponent<Image>();

        Transform completeTrans = new GameObject("complete").transform;
        completeImg = completeTrans.gameObject.AddComponent<Image>();
        completeImg.sprite = letterImg.sprite;
        completeImg.SetNativeSize();
        completeImg.transform.SetParent(transform);
        completeImg.transform.SetAsFirstSibling();
        completeImg.transform.localPosition = Vector3.zero;
        completeImg.transform.localScale = Vector3.one;


        Transform shadowImgTrans = new GameObject("shadow").transform;
        Image shadowImg = shadowImgTrans.gameObject.AddComponent<Image>();
        shadowImg.sprite = letterImg.sprite;
        shadowImg.SetNativeSize();
        shadowImg.transform.SetParent(transform);
        shadowImg.transform.SetAsFirstSibling();
        shadowImg.transform.localPosition = Vector3.zero;
        shadowImg.transform.localScale = Vector3.one;
        shadowImg.transform.localPosition += new Vector3 (20,-20);
        shadowImg.color = new Color(0,0,0, 0.098039215686274509803921568627451f);  //真机调试调暗一点看着就真了

        // The prefab's own Image is removed only after its sprite has been copied into both new
        // images.
        Destroy(GetComponent<Image>()); 

        for (int i = strokeItems.Length-1; i >=0; i--)
        {
            strokeItems[i].Root = root;
            strokeItems[i].BelongLetter = transform;
            strokeItems[i].InitPaintMaskCanvas(mat, color, strokeStartLevel);
        }
    }

    /// <summary>
    /// Restores the white fill and zeroes ErrorNum, and rebuilds every stroke's path; Score is left
    /// alone.
    /// </summary>
    public void Prefab()
    {
        completeImg.color = Color.white;
        ErrorNum = 0;
        for (int i = 0; i < strokeItems.Length; i++)
        {
            strokeItems[i].InitPath();
        }
    }

    public void Recycling()
    {
        // Reactivates the canvases that IOutofLetter hid and clears them for the next attempt.
        for (int i = strokeItems.Length-1; i >= 0; i--)
        {
            strokeItems[i].paintCanvas.transform.SetParent(strokeStartLevel);
            strokeItems[i].paintCanvas.gameObject.SetActive(true);
            strokeItems[i].paintCanvas.Clear();
        }
    }

}

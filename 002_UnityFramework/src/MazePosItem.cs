/*
 * Holds maze positions entered as canvas-space offsets from the screen centre. Awake converts them
 * once to world points through the main camera, and the getters return them offset by this
 * object's position with z cleared.
 */
using UnityEngine;

public class MazePosItem : MonoBehaviour
{
    public UnityEngine.Vector3[] posArray;
    private UnityEngine.Vector2 uiCanvase;
    private void Awake()
    {
        uiCanvase = GameController.Instance.GetComponent<UnityEngine.RectTransform>().sizeDelta;
        // Ratio of screen pixels to canvas units, e.g. a 1920-wide screen over a 960-wide canvas
        // gives an x scale of 2.
        UnityEngine.Vector3 newScale = new UnityEngine.Vector3(UnityEngine.Screen.width / uiCanvase.x, UnityEngine.Screen.height / uiCanvase.y, 0);
        for(int i = 0; i < posArray.Length; i++)
        {
            // Scaled offsets are shifted by half the screen so a canvas offset of (0,0) maps to
            // the screen centre.
            posArray[i] = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(newScale.x * posArray[i].x, newScale.y * posArray[i].y, 0) + 0.5f * new UnityEngine.Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height));
        }
    }
    public UnityEngine.Vector3 GetWorldPos(int index)
    {
        // Callers pass a 1-based index, so index 1 reads posArray[0].
        index--;
        UnityEngine.Vector3 pos = gameObject.transform.position + posArray[index];
        pos.z = 0;
        return pos;
    }

    public UnityEngine.Vector3[] GetWorldPosArray()
    {
        UnityEngine.Vector3[] posArray = new UnityEngine.Vector3[this.posArray.Length];
        for(int i = 0; i < posArray.Length; i++)
        {
            posArray[i] = gameObject.transform.position + this.posArray[i];
            posArray[i].z = 0;
        }
        return posArray;
    }

    public UnityEngine.Vector2 GetUISize()
    {
        return uiCanvase;
    }
}

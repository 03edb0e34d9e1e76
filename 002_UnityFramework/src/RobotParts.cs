/*
 * Inspector-set groups of GameObjects, each tagged with a project number, that are switched on or
 * off together: RobotPart.Set toggles every object of every part, and RobotPartData.Show toggles
 * one part's objects.
 */
using UnityEngine;
[ExecuteInEditMode]
public class RobotParts : MonoBehaviour
{
    public RobotPart[] robotParts;
}
[System.Serializable]
public class RobotPart
{
    public int projectNum;
    public RobotPartData[] parts;
    public void Set(bool value)
    {
        for (int i = 0; i < parts.Length; i++)
        {
            for (int j = 0; j < parts[i].objs.Length; j++)
            {
                parts[i].objs[j].SetActive(value);
            }
        }
    }
}
[System.Serializable]
public class RobotPartData
{
    public GameObject[] objs;
    public void Show(bool value)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            objs[i].SetActive(value);
        }
    }
}

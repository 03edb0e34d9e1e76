/*
 * Holds one letter cell of a UI grid. Setletter writes the string to up to two optional Text
 * labels and stores it, so Unused is true until a non-empty letter is set. Init, which Start runs,
 * clears the fill flag and hides the frame. SetActive shows the frame and the Blockhake object.
 * Each child reference is checked before use, so any of them may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterBlock : MonoBehaviour
{
    private string letter;

    public string Letter
    {
        get { return letter; }
        set { letter = value; }
    }

    public bool Unused { get { return string.IsNullOrEmpty(letter); } }
    private bool isfill;
    public bool Isfill { get => isfill; set => isfill = value; }
    public Text letterTxt;
    public Text letterTxt2;
    public GameObject EmptyBlock;
    public GameObject Frame;
    public GameObject Blockhake;
    public RectTransform rect;
    void Start()
    {
        rect = GetComponent<RectTransform>();
        Init();
    }

    public void Setletter(string str)
    {
        if (letterTxt)
        {
            letterTxt.text = str;
        }
        if (letterTxt2)
        {
            letterTxt2.text = str;
        }
        letter = str;
    }
    public void SetFontSize(int size)
    {
        if (letterTxt)
        {
            letterTxt.fontSize = size;
        }
        if (letterTxt2)
        {
            letterTxt2.fontSize = size;
        }
    }

    public void Init()
    {
        Isfill = false;
        if (Frame)
        {
            Frame.SetActive(false);
        }
    }
    public void SetActive()
    {
        if (Frame)
        {
            Frame.SetActive(true);
        }
        if (Blockhake)
        {
            Blockhake.SetActive(true);
        }

    }
}

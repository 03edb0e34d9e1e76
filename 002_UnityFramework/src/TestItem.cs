using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Demo list cell for TestUI: a user's name, description and head picture.
/// </summary>
public class TestItem : UIWarpContentItem
{
    [SerializeField]
    private Text _name;

    [SerializeField]
    private Text _desc;

    [SerializeField]
    private RawImage _head;

    public void SetInfo(string userName, string desc, Texture head)
    {
        _name.text = userName;
        _desc.text = desc;
        _head.texture = head;
    }
}

/*
 * Extends Unity's Dropdown to colour option labels. The label at the current index gets the
 * highlight colour and every other label gets the second colour. Created option items are
 * collected in order, recoloured when the value changes, and the list is cleared on Select. An
 * isDropdown controller is set to true on click and false on Select.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class LessonDropdown : Dropdown
{
    #region UI Field
    [SerializeField]
    private Transform _arrow;
    #endregion

    #region Data
    private Controller _isDropdownController;
    /// <summary>
    /// Filled in creation order by CreateItem, so the position in this list matches the option
    /// index.
    /// </summary>
    private List<DropdownItem> _dropdownItemList = new List<DropdownItem>();
    private int _curIndex;
    #endregion
    #region Unity liftcycle
    /// <summary>
    /// Resets the selection to the first option each time the object is enabled. Because the
    /// listener is added in Awake, which runs before OnEnable, a change from another value triggers
    /// OnSelectLevel.
    /// </summary>
    protected override void OnEnable()
    {
        value = 0;
    }
    protected override void Awake()
    {
        base.Awake();
        // Replaces any serialized value with the child named Arrow.
        _arrow = transform.Find("Arrow");
        _isDropdownController = ControllerUtil.GetController(transform, "isDropdown");
        _isDropdownController.SetSelectedState("false");
        onValueChanged.AddListener(OnSelectLevel);
    }
    protected override void Start()
    {
        UpdateDropdownChildrenView();
    }
    protected override void OnDestroy()
    {
        onValueChanged.RemoveListener(OnSelectLevel);
    }
    protected override DropdownItem CreateItem(DropdownItem itemTemplate)
    {
        DropdownItem item = base.CreateItem(itemTemplate);
        // The list count before Add is this item's index. Example: when _curIndex is 2, the third
        // item created gets the highlight colour.
        int itemIndex = _dropdownItemList.Count;
        Text label = item.transform.Find("itemLabel").GetComponent<Text>();

        Color color;
        if (itemIndex == _curIndex)
        {
            ColorUtility.TryParseHtmlString("#FF7B52", out color);
        }
        else
        {
            ColorUtility.TryParseHtmlString("#FFB66D", out color);
        }
        label.color = color;
        _dropdownItemList.Add(item);
        return item;
    }

    #endregion

    #region EventSystems
    /// <summary>
    /// Clearing the list makes the next CreateItem batch start again from index 0. Without it,
    /// indices would keep growing and stop matching _curIndex.
    /// </summary>
    public override void Select()
    {
        base.Select();
        Debug.Log("Select...");
        _isDropdownController.SetSelectedState("false");
        _dropdownItemList.Clear();
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        Debug.Log("OnPointClick");
        _isDropdownController.SetSelectedState("true");
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Stores the new index and recolours only the items currently held in the list.
    /// </summary>
    private void OnSelectLevel(int index)
    {
        _curIndex = index;
        UpdateDropdownChildrenView();
    }
    private void UpdateDropdownChildrenView()
    {
        for (int i = 0; i < _dropdownItemList.Count; i++)
        {
            Text label = _dropdownItemList[i].transform.Find("itemLabel").GetComponent<Text>();
            Color color;
            if (i == _curIndex)
            {
                ColorUtility.TryParseHtmlString("#FF7B52", out color);
            }
            else
            {
                ColorUtility.TryParseHtmlString("#FFB66D", out color);
            }
            label.color = color;
        }
    }
    #endregion
}

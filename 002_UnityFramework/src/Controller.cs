/*
 * Switches a set of UI objects between named states. stateValues holds the state names and
 * selectedIndex the current one. The parallel lists objects, properties and tweens describe the
 * controlled slots. For each registered object and property pair, a ControllerRelateItem keeps one
 * ControllerValue per state, located by GetIndex. SaveProperties records the components' current
 * look into the selected state, and SetSelectedIndex switches the state, raises OnSelectChange and
 * then pastes the stored values back through LoadFromProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TooltipAttribute = UnityEngine.TooltipAttribute;

public class Controller : MonoBehaviour
{
    /// <summary>
    /// Invoked by SetSelectedIndex with the new index, before the stored values are pasted.
    /// </summary>
    public delegate void SelectChangeDelegate(int index);
    public SelectChangeDelegate OnSelectChange;

    /// <summary>
    /// This field hides Object.name, so through a Controller reference `name` reads this string
    /// rather than the GameObject's name; ControllerUtil.GetController compares against it.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public string name;

    /// <summary>
    /// Index into stateValues; GetSelectedState throws if it falls outside the list.
    /// </summary>
    [HideInInspector]
    public int selectedIndex;

    [HideInInspector]
    [SerializeField]
    public List<string> stateValues = new List<string>();

    /// <summary>
    /// 可以指向舞台上的任意物体，而不仅限于当前组件下的
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<GameObject> objects = new List<GameObject>();

    /// <summary>
    /// 可指定任意物体的任一回调
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<ControllerProperty> properties = new List<ControllerProperty>();

    /// <summary>
    /// Entry i is the tween flag for slot i, kept the same length as objects and properties.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<bool> tweens = new List<bool>();

    /// <summary>
    /// 记录切换后，对应的变化，联动也基于该列表中的元素
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<string> relateKeys = new List<string>();

    /// <summary>
    /// Kept aligned with relateKeys by position; RemoveRelateItem deletes the same index from both.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    [Tooltip("请勿编辑！！！！")]
    public List<ControllerRelateItem> relateItems = new List<ControllerRelateItem>();

    /// <summary>
    /// Adds a slot with no object, the Active property and tweening off, so the three slot lists
    /// stay the same length.
    /// </summary>
    public void AddEmptyControl()
    {
        objects.Add(null);
        properties.Add(ControllerProperty.Active);
        tweens.Add(false);
    }
    /// <summary>
    /// Replacing a different object first drops the old object's relate item under the slot's
    /// stored property; the new object is then registered with the passed property, and
    /// AddRelateItem leaves an already registered pair as it is.
    /// </summary>
    public void SetGameObject(int index, GameObject go, ControllerProperty property, Component target)
    {
        if (objects[index] != null && objects[index] != go)
        {
            RemoveRelateItem(objects[index], properties[index]);
        }
        objects[index] = go;
        if (go != null)
            AddRelateItem(go, property, target);
    }

    /// <summary>
    /// Drops the slot's relate item first (nothing happens for an empty slot), then removes the
    /// slot from each parallel list, so later slots shift down by one.
    /// </summary>
    public void RemoveControl(int index)
    {
        RemoveRelateItem(objects[index], properties[index]);
        objects.RemoveAt(index);
        properties.RemoveAt(index);
        tweens.RemoveAt(index);
    }

    /// <summary>
    /// Writes each filled slot's current component state into the selected state's entry; pairs
    /// without a relate item are skipped by UpdateRelateItem.
    /// </summary>
    public void SaveProperties()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                Component target = objects[i].GetComponent(GetTypeByProperty(properties[i]));
                UpdateRelateItem(objects[i], properties[i], target);
            }
        }
    }
    /// <summary>
    /// For each filled slot, finds the component by the property's type and pastes the value stored
    /// for the selected state onto it.
    /// </summary>
    public void LoadFromProperties()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] == null)
                continue;
            Component target = objects[i].GetComponent(GetTypeByProperty(properties[i]));
            var controllerValue = GetControllerValue(objects[i], properties[i]);
            controllerValue.PasteToComponent(properties[i], target);
        }
    }

    public string[] GetValues()
    {
        return stateValues.ToArray();
    }

    /// <summary>
    /// Re-selecting the current index returns early, so no event fires and nothing is reloaded.
    /// </summary>
    public void SetSelectedIndex(int newIndex)
    {
        if (selectedIndex == newIndex)
            return;
        selectedIndex = newIndex;
        if (OnSelectChange != null)
            OnSelectChange(newIndex);
        LoadFromProperties();
    }
    
    /// <summary>
    /// A name that is not in stateValues is ignored.
    /// </summary>
    public void SetSelectedState(string value)
    {
        int i = stateValues.IndexOf(value);
        if (i >= 0)
            SetSelectedIndex(i);
    }

    /// <summary>
    /// Renames a state in place without touching selectedIndex.
    /// </summary>
    public void ChangeStateValue(int valueIndex,string newVal)
    {
        stateValues[valueIndex] = newVal;
    }

    /// <summary>
    /// Example: with states [A, B, C] and C selected (index 2), deleting A leaves [B, C] and
    /// selectedIndex 1, which is still C. Deleting the selected state resets the selection to 0,
    /// and the last remaining state cannot be deleted.
    /// </summary>
    public void DeleteStateValue(string value)
    {
        var list = stateValues;
        var index = list.IndexOf(value);
        if (index < 0)
            return;
        if (list.Count == 1&&index>=0)
        {
            Debug.LogError("状态值必须留一个！");
            return;
        }
        stateValues.RemoveAt(index);
        if(selectedIndex == index)
        {
            selectedIndex = 0;
            return;
        }
        if(selectedIndex>index)
        {
            selectedIndex--;
        }
    }

    public void AddStateValue(string value)
    {
        stateValues.Add(value);
    }

    /// <summary>
    /// Replaces the state list with a new list built from the array; selectedIndex is left
    /// unchanged.
    /// </summary>
    public void UpdateByValue(string name, string[] stateValues)
    {
        this.name = name;
        this.stateValues = stateValues.ToList();
    }

    public string GetSelectedState()
    {
        return stateValues[selectedIndex];
    }

    /// <summary>
    /// Does nothing for a pair that is already registered. Otherwise the new item starts with every
    /// state holding the target's current value, and the selected state's entry is written again
    /// from the target.
    /// </summary>
    public void AddRelateItem(GameObject go, ControllerProperty property, Component target)
    {
        var key = GetKey(go, property);
        var index = GetIndex(go, property);
        if (index < 0)
        {
            relateKeys.Add(key);
            if (target == null)
            {
                Debug.LogError("target是空的！！！");
                return;
            }
            var item = new ControllerRelateItem(go, property, key, stateValues, target);
            item.AddOrUpdateValue(GetSelectedState(), target);
            relateItems.Add(item);
        }
    }

    /// <summary>
    /// Only updates pairs that are already registered, writing into the selected state's entry.
    /// </summary>
    public void UpdateRelateItem(GameObject go, ControllerProperty property, Component newValue)
    {
        var index = GetIndex(go, property);
        if (index >= 0)
        {
            var item = relateItems[index];
            item.AddOrUpdateValue(GetSelectedState(), newValue);
        }
    }

    public void RemoveRelateItem(GameObject go, ControllerProperty property)
    {
        if (go == null)
            return;
        var index = GetIndex(go, property);
        if (index >= 0)
        {
            relateKeys.RemoveAt(index);
            relateItems.RemoveAt(index);
        }
    }

    /// <summary>
    /// Sets the slot's flag, then copies it onto every state value of the relate item at the same
    /// position, if there is one.
    /// </summary>
    public void UpdateTween(int index, bool isTween)
    {
        tweens[index] = isTween;
        if (index >= relateItems.Count)
            return;
        var values = relateItems[index].values;
        for (int i = 0; i < values.Count; i++)
        {
            values[i].isTween = isTween;
        }
    }

    /// <summary>
    /// Builds a path from go up to, but not including, this controller's object, then appends the
    /// property. Example: Icon under Panel under the controller gives "-&gt;Panel-&gt;Icon_Image".
    /// </summary>
    private string GetKey(GameObject go, ControllerProperty property)
    {
        string result = "";
        Transform tf = go.transform;
        do
        {
            result = "->" + tf.gameObject.name + result;
            tf = tf.parent;
        } while (tf != null && tf.gameObject != gameObject);

        result += "_" + property;
        return result;
    }

    /// <summary>
    /// Returns null for an unregistered pair; otherwise returns the selected state's value, which
    /// ControllerRelateItem.GetValue can also return as null.
    /// </summary>
    public ControllerValue GetControllerValue(GameObject go, ControllerProperty property)
    {
        var index = GetIndex(go, property);
        if (index >= 0)
        {
            var item = relateItems[index];
            return item.GetValue(GetSelectedState());
        }
        return null;
    }

    /// <summary>
    /// Maps a property to the component type to fetch from the object. Active looks up
    /// RectTransform, and any property not listed gives null.
    /// </summary>
    public static Type GetTypeByProperty(ControllerProperty property)
    {
        switch (property)
        {
            case ControllerProperty.TextStyle:
                return typeof(UnityEngine.UI.Text);
            case ControllerProperty.TextValue:
                return typeof(UnityEngine.UI.Text);
            case ControllerProperty.RectTransform:
                return typeof(RectTransform);
            case ControllerProperty.Active:
                return typeof(RectTransform);
            case ControllerProperty.ToggleOn:
                return typeof(UnityEngine.UI.Toggle);
            case ControllerProperty.Image:
                return typeof(UnityEngine.UI.Image);
            default:
                return null;
        }
    }

    /// <summary>
    /// Linear search matching the instance ID and the property; returns -1 when the pair is absent.
    /// </summary>
    private int GetIndex(GameObject go, ControllerProperty property)
    {
        for (int i = 0; i < relateItems.Count; i++)
        {
            var item = relateItems[i];
            if (item.go.GetInstanceID() == go.GetInstanceID() && item.property == property)
                return i;
        }
        return -1;
    }


    /// <summary>
    /// True if the object is registered under any property.
    /// </summary>
    public bool ContainsObject(GameObject go)
    {
        for (int i = 0; i < relateItems.Count; i++)
        {
            if (relateItems[i].go.GetInstanceID() == go.GetInstanceID())
                return true;
        }

        return false;
    }
}

/// <summary>
/// One object and property pair: values[i] is the stored value for stateValues[i].
/// </summary>
[Serializable]
public class ControllerRelateItem
{
    [SerializeField]
    public GameObject go;

    [SerializeField]
    public ControllerProperty property;

    [SerializeField]
    public List<string> stateValues;

    [SerializeField]
    public List<ControllerValue> values;

    /// <summary>
    /// Private and without SerializeField, so Unity's serializer does not save it.
    /// </summary>
    private string _key;

    /// <summary>
    /// Keeps the given state list by reference rather than copying it, then fills one value per
    /// state from target.
    /// </summary>
    public ControllerRelateItem(GameObject go, ControllerProperty property, string key, List<string> stateValues, Component target)
    {
        this.go = go;
        this.property = property;
        this._key = key;
        this.stateValues = stateValues;
        this.values = new List<ControllerValue>(stateValues.Count);
        for (int i = 0; i < stateValues.Count; i++)
        {
            this.values.Add(null);
        }
        InitWithValue(target);
    }

    /// <summary>
    /// A state not in the list is ignored; an existing value is overwritten in place, and a missing
    /// one is created from the component.
    /// </summary>
    public void AddOrUpdateValue(string state, Component target)
    {
        var index = this.stateValues.IndexOf(state);
        if (index >= 0)
        {
            if (values[index] != null)
            {
                values[index].CopyFromComponent(property, target);
            }
            else
            {
                values[index] = ControllerValue.CreateFromComponent(property, target);
            }
        }
    }

    /// <summary>
    /// Null for an unknown state.
    /// </summary>
    public ControllerValue GetValue(string state)
    {
        var index = this.stateValues.IndexOf(state);
        if (index >= 0)
        {
            return values[index];
        }
        return null;
    }

    private void InitWithValue(Component target)
    {
        for (int i = 0; i < values.Count; i++)
        {
            values[i] = ControllerValue.CreateFromComponent(property, target);
        }
    }

    public string GetKey()
    {
        return _key;
    }
}

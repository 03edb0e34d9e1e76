// Stands in for the Unity prefabs and the scene that the repository doesn't hold: what each
// placeholder prefab must carry for the code's jobs (its script, lists, indexed children, named
// controllers, clips and sprites, the listeners the editor wired) and the objects the scene holds
// beside Client. The player loads it before it creates Client; the tests load the same.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>Gives the engine every prefab's content and creates the scene's objects.</summary>
    public static void Load()
    {
        Screens();
        Lessons();
        Steps();
        Paradise();
        Scene();
    }

    #region helpers

    /// <summary>A serialized field, as the editor reads it.</summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)FieldOf(owner, name).GetValue(owner);
    }

    /// <summary>A serialized field, as the editor sets it.</summary>
    public static void SetField(object owner, string name, object value)
    {
        FieldOf(owner, name).SetValue(owner, value);
    }

    private static FieldInfo FieldOf(object owner, string name)
    {
        for (Type type = owner.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null) return field;
        }
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    /// <summary>A prefab with its script: a placeholder kept inactive as prefabs are.</summary>
    private static T Prefab<T>(string name) where T : Component
    {
        return Resources.Load<GameObject>("prefabs/" + name).AddComponent<T>();
    }

    /// <summary>Children carrying a T each, as a prefab lays them out.</summary>
    private static T[] Children<T>(Component parent, int count) where T : Component
    {
        T[] children = new T[count];
        for (int i = 0; i < count; i++)
        {
            GameObject child = new GameObject(typeof(T).Name + i);
            child.transform.SetParent(parent.transform, false);
            children[i] = child.AddComponent<T>();
        }
        return children;
    }

    /// <summary>A state controller of the project's UI, named as the scripts look it up; its first state shows.</summary>
    private static Controller AddController(Component target, string name, params string[] states)
    {
        Controller controller = target.gameObject.AddComponent<Controller>();
        controller.UpdateByValue(name, states);
        return controller;
    }

    /// <summary>A part the controller shows in the states given and hides in the others.</summary>
    private static void ShowIn(Controller controller, Component part, params string[] states)
    {
        Relate(controller, part, ControllerProperty.Active, state => part.gameObject.SetActive(states.Contains(controller.stateValues[state])));
    }

    /// <summary>
    /// A part's property related to the controller as the editor relates it: each state in turn is
    /// selected, the part set as that state shows it and saved; then the first state is selected.
    /// </summary>
    private static void Relate(Controller controller, Component part, ControllerProperty property, Action<int> set)
    {
        controller.AddEmptyControl();
        controller.properties[controller.objects.Count - 1] = property;
        controller.SetGameObject(controller.objects.Count - 1, part.gameObject, property, part.GetComponent(Controller.GetTypeByProperty(property)));
        for (int state = 0; state < controller.stateValues.Count; state++)
        {
            controller.SetSelectedIndex(state);
            set(state);
            controller.SaveProperties();
        }
        controller.SetSelectedIndex(0);
    }

    /// <summary>Blank sprites, as a prefab's lists of pictures hold them.</summary>
    private static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        return sprites;
    }

    /// <summary>Silent clips, as a prefab's lists of sounds hold them.</summary>
    private static AudioClip[] Clips(int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = AudioClip.Create("clip" + i, 1600, 1, 16000, false);
        return clips;
    }

    /// <summary>A head's pictures: its heads and head wear.</summary>
    private static void DressHead(UserHead head)
    {
        head._headSprites = Sprites(8);
        head._dressSprites = Sprites(8);
    }

    #endregion
}

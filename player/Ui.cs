// Builds scene objects as the Unity editor would have laid them out.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Ui
{
    public static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var g = new GameObject(name);
        // Passing false keeps the child's local position and scale as set, rather than preserving
        // its world placement.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        // Objects built with active false start hidden.
        g.SetActive(active);
        return g;
    }

    public static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    public static Text Text(string name, GameObject parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent)
    {
        return Add<Image>(name, parent);
    }

    public static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        // Every button gets an Image, which Commands.Clickable and the goti setup both read.
        var g = Obj(name, parent);
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        // A null onClick leaves no listener, so the caller can add its own.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static InputField Input(string name, GameObject parent, string text = "")
    {
        var f = Add<InputField>(name, parent);
        f.text = text;
        return f;
    }

    public static Toggle Toggle(string name, ToggleGroup group, bool on)
    {
        // Toggles are placed under the group's object, which is where Commands.SetToggle looks for
        // the group's members.
        var t = Add<Toggle>(name, group.gameObject);
        t.group = group;
        t.isOn = on;
        return t;
    }
}

// Builder helpers for the scenes and prefabs of the start: objects, UI widgets and blank art placeholders.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Make
{
    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's local values, so it sits at
    /// the parent's origin. With no parent, it is left at the scene root.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        // Deactivating before returning means components the caller adds afterwards do not run
        // Awake until the object is switched on.
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Go<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        // T is added after the active state is set, so with active false the new component's Awake
        // waits until activation.
        return Go(name, parent, active).AddComponent<T>();
    }

    /// <summary>A prefab asset: built outside every scene, never awake, only a source for Instantiate.</summary>
    public static GameObject Prefab(string name, Action<GameObject> fill)
    {
        GameObject go = Host.MakePrefab(new GameObject(name));
        // fill runs on the object Host.MakePrefab returned, so everything it adds becomes part of
        // that prefab.
        fill(go);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Go<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        Image i = Go<Image>(name, parent, active);
        // Each image gets its own placeholder sprite, named after the widget.
        i.sprite = Sprite(name);
        return i;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // A null onClick leaves the button with no listener.
        if (onClick != null)
            b.onClick.AddListener(onClick);
        // Only a null label skips the child Text. An empty string, as used for the key rows, still
        // creates an empty Text child.
        if (label != null)
            Text("Text", go.transform, label);
        return b;
    }

    public static Sprite Sprite(string name)
    {
        // Every call makes a fresh 1×1 texture and a full-rect sprite with a centred pivot;
        // nothing is shared between sprites.
        Sprite s = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }
}

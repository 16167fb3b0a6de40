// The typed commands of the start: frames, click, key, press, release, type, set, mouse, drag, show, where, quit.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Runs one typed line and returns false when the loop should stop: on quit, or once the host
    /// requests a quit. A blank line does nothing and returns true.
    /// </summary>
    public static bool Run(string line)
    {
        if (line.Length == 0)
            return true;
        // The line is split into at most three parts, so "type Field hello world" gives parts[2] =
        // "hello world". Repeated spaces are dropped.
        string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Any pending Start calls run before the command acts.
        Host.RunPendingStarts();
        switch (parts[0])
        {
            case "quit":
                return false;
            case "frames":
                // Runs one frame by default. A non-number makes int.Parse throw.
                Host.RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                break;
            case "click":
                // Substring(6) skips "click ", so a name containing spaces stays whole. The where
                // command does the same.
                Click(parts.Length > 1 ? line.Substring(6).Trim() : "");
                break;
            case "key":
                // The key, type and set commands read parts[1] without a check, so a missing name
                // throws.
                Key(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1);
                break;
            case "press":
                Hold(parts.Length > 1 ? parts[1] : "", true);
                break;
            case "release":
                Hold(parts.Length > 1 ? parts[1] : "", false);
                break;
            case "type":
                Type(parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "set":
                Set(parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "mouse":
                Input.SetMousePosition(Point(parts, 1));
                Host.RunFrames(1);
                break;
            case "drag":
                // The line is split again without a limit, because the three-part split would keep
                // X and Y together. As a result, the name must contain no spaces.
                Drag(parts[1], Point(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), 2));
                break;
            case "show":
                Show();
                break;
            case "where":
                Where(parts.Length > 1 ? line.Substring(6).Trim() : "");
                break;
            default:
                Console.WriteLine("unknown command: " + parts[0]);
                break;
        }
        return !Host.QuitRequested;
    }

    // NAME is the first active object of that name, NAME#N the Nth, in the order show prints them.
    public static GameObject FindActive(string name)
    {
        // "Button#2" gives hash 6 and n 2, and finds the second Button. With no '#', a leading
        // '#', or a non-number after it, the whole text is the name and n is 1. An n of 0 or less
        // skips nothing, so the first match is found.
        int hash = name.LastIndexOf('#'), n;
        if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out n))
        {
            hash = name.Length;
            n = 1;
        }
        return Shown().Where(t => t.name == name.Substring(0, hash)).Skip(n - 1).Select(t => t.gameObject).FirstOrDefault();
    }

    // The open scenes' active objects, depth first, as show prints them.
    static System.Collections.Generic.IEnumerable<Transform> Shown()
    {
        // Roots are pushed in reverse and children from last to first, so the pops come out in the
        // roots' listed order and each child in sibling order, depth first. An object whose
        // activeSelf is false is skipped together with its whole subtree.
        var stack = new System.Collections.Generic.Stack<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (!t.gameObject.activeSelf)
                continue;
            yield return t;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    public static bool Click(string name)
    {
        GameObject go = FindActive(name);
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
            return false;
        }
        // An object that is found but takes no click still counts as found: a frame runs and true
        // is returned.
        if (!UIClick.Click(go))
            Console.WriteLine(name + " takes no click");
        Host.RunFrames(1);
        return true;
    }

    public static void Key(string keys, int frames)
    {
        var codes = Codes(keys);
        if (codes == null)
            return;
        codes.ForEach(Input.PressKey);
        // The keys stay down for at least one frame, then one more frame runs after release. For
        // example, "key Space 3" runs four frames.
        Host.RunFrames(Math.Max(1, frames));
        codes.ForEach(Input.ReleaseKey);
        Host.RunFrames(1);
    }

    // press: the keys stay down until release lets them go; one frame runs.
    public static void Hold(string keys, bool down)
    {
        var codes = Codes(keys);
        if (codes == null)
            return;
        codes.ForEach(down ? Input.PressKey : Input.ReleaseKey);
        Host.RunFrames(1);
    }

    static System.Collections.Generic.List<KeyCode> Codes(string keys)
    {
        var codes = new System.Collections.Generic.List<KeyCode>();
        // Keys are joined with '+', as in LeftShift+A, and matched case-insensitively. A single
        // unknown name returns null, and nothing is pressed.
        foreach (string key in keys.Split('+'))
        {
            KeyCode code;
            if (!Enum.TryParse(key, true, out code))
            {
                Console.WriteLine("no key named " + key);
                return null;
            }
            codes.Add(code);
        }
        return codes;
    }

    public static bool Type(string name, string text)
    {
        GameObject go = FindActive(name);
        InputField field = go == null ? null : go.GetComponent<InputField>();
        if (field == null)
        {
            Console.WriteLine("no active input field named " + name);
            return false;
        }
        field.Type(text);
        Host.RunFrames(1);
        return true;
    }

    // A slider moved to a value, or a dropdown's option chosen (0 first), as the user's change fires it.
    public static bool Set(string name, string value)
    {
        GameObject go = FindActive(name);
        Slider slider = go == null ? null : go.GetComponent<Slider>();
        Dropdown dropdown = go == null ? null : go.GetComponent<Dropdown>();
        if (slider == null && dropdown == null)
        {
            Console.WriteLine("no active slider or dropdown named " + name);
            return false;
        }
        if (slider != null)
            UIClick.Run(() => slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
        else
            UIClick.Run(() => dropdown.value = int.Parse(value));
        Host.RunFrames(1);
        return true;
    }

    // Screen pixels X Y from parts[first], as Input.mousePosition gives them.
    static Vector3 Point(string[] parts, int first)
    {
        System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
        // The z coordinate stays 0.
        return new Vector3(float.Parse(parts[first], c), float.Parse(parts[first + 1], c));
    }

    // A pointer drag of the UI element NAME from where it stands to the screen point, through its drag handlers.
    public static bool Drag(string name, Vector3 to)
    {
        GameObject go = FindActive(name);
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
            return false;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        // The press starts at the object's transform position and the whole move is a single
        // delta, so each IDragHandler gets exactly one OnDrag call.
        data.pressPosition = go.transform.position;
        data.position = to;
        data.delta = data.position - data.pressPosition;
        data.pointerDrag = go;
        Input.SetMousePosition(to);
        // The mouse is first moved to the target. Then the begin, drag and end handlers run in
        // that order, each through UIClick.Run.
        go.GetComponents<IBeginDragHandler>().ToList().ForEach(h => UIClick.Run(() => h.OnBeginDrag(data)));
        go.GetComponents<IDragHandler>().ToList().ForEach(h => UIClick.Run(() => h.OnDrag(data)));
        go.GetComponents<IEndDragHandler>().ToList().ForEach(h => UIClick.Run(() => h.OnEndDrag(data)));
        Host.RunFrames(1);
        return true;
    }

    // Where the active object NAME stands in the world (x, y, z), as a user sees it on screen.
    public static void Where(string name)
    {
        GameObject go = FindActive(name);
        Console.WriteLine(go == null ? "no active object named " + name : name + " at " + go.transform.position);
    }

    // An object that is not the first of its name is printed NAME#N, as click, type, set and drag find it.
    public static void Show()
    {
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var seen = new System.Collections.Generic.Dictionary<string, int>();
        foreach (Transform t in Shown())
        {
            int n;
            // The count covers the whole tree in Shown order, the same order FindActive walks. So
            // the third object named Text anywhere prints as Text#3, and FindActive("Text#3")
            // finds that same object.
            seen[t.name] = n = seen.TryGetValue(t.name, out n) ? n + 1 : 1;
            int depth = 0;
            // Depth counts every ancestor, and each level indents by two spaces.
            for (Transform p = t.parent; p != null; p = p.parent)
                depth++;
            Text text = t.GetComponent<Text>();
            // Text content is appended only when the object has a Text component with non-empty
            // text.
            Console.WriteLine(new string(' ', depth * 2) + t.name + (n > 1 ? "#" + n : "") + (text != null && !string.IsNullOrEmpty(text.text) ? ": " + text.text : ""));
        }
    }
}

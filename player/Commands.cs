// Turns typed commands into clicks, typing, key presses and a listing of what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Splits into at most three parts, so TEXT in "type NAME TEXT" keeps its inner spaces: "type
    /// TableId 12 34" gives ["type", "TableId", "12 34"]. A blank line returns "" and so prints
    /// nothing. "wait" is handled by Player.Main before this is called, so it only appears here in
    /// the usage text.
    /// </summary>
    public static string Run(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "show": return Show();
            case "click": return Click(arg);
            case "type": return Type(arg, parts.Length > 2 ? parts[2] : "");
            case "toggle": return SetToggle(arg);
            case "key":
                // Case is ignored, so "key escape" matches KeyCode.Escape. A numeric argument also
                // parses, as the KeyCode with that value.
                if (!Enum.TryParse(arg, true, out KeyCode key)) return "no key " + arg;
                Input.keys.Add(key);
                return "";
            case "internet":
                // Only the exact word "off" cuts the connection; "on", any other word or no
                // argument sets it reachable.
                Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                return "";
            // Player.Main's frame loop checks this flag and stops.
            case "quit": Engine.quit = true; return "";
            default: return "commands: click NAME, type NAME TEXT, toggle NAME, key KEY, show, wait SECONDS, internet on|off, quit";
        }
    }

    /// <summary>
    /// Depth-first, parents before children. Roots and children are pushed in reverse so they pop
    /// in their listed order. An inactive object is dropped together with its whole subtree,
    /// because its children are never pushed.
    /// </summary>
    static IEnumerable<GameObject> Active()
    {
        var stack = new Stack<GameObject>(Engine.Roots.Reverse());
        while (stack.Count > 0)
        {
            var g = stack.Pop();
            if (!g.activeInHierarchy) continue;
            yield return g;
            foreach (var c in Engine.Children(g).Reverse()) stack.Push(c);
        }
    }

    // An object by its name, else the object whose text reads so.
    static GameObject Find(string name)
    {
        // Listed once so both searches walk the same objects. A name match anywhere wins over a
        // text match: a Text reading "Play" that comes first loses to a later object named "Play".
        var active = Active().ToList();
        return active.FirstOrDefault(g => g.name == name) ?? active.FirstOrDefault(g => g.GetComponent<Text>()?.text == name);
    }

    static bool Clickable(Button b)
    {
        var image = b.GetComponent<Image>();
        // An Image with raycastTarget off makes the button unclickable. Gotis are built that way,
        // so they show "[button, off]" and refuse clicks until that flag is set.
        return b.gameObject.activeInHierarchy && b.enabled && b.interactable && (image == null || image.raycastTarget);
    }

    static string Click(string name)
    {
        var g = Find(name);
        if (g == null) return "no " + name + " on screen";
        // Climbs parent by parent to the first Button, so a label found by its text clicks its
        // button: "click Challenge" reaches FriendItem through its FriendMessage text.
        var t = g.transform;
        while (t != null && t.GetComponent<Button>() == null) t = t.parent;
        if (t == null) return name + " is not a button";
        var button = t.GetComponent<Button>();
        if (!Clickable(button)) return name + " is not clickable";
        // A listener that throws is logged, and the command still returns "" instead of the
        // exception reaching the command loop.
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        return "";
    }

    static string Type(string name, string text)
    {
        var g = Find(name);
        // An InputField is preferred. Otherwise a Text is overwritten, even one that was found by
        // its own old text.
        if (g != null && g.GetComponent<InputField>() is InputField f) f.text = text;
        else if (g != null && g.GetComponent<Text>() is Text t) t.text = text;
        else return "no field " + name;
        return "";
    }

    static string SetToggle(string name)
    {
        var toggle = Find(name)?.GetComponent<Toggle>();
        if (toggle == null) return "no toggle " + name;
        // Without a group the toggle flips. With a group every Toggle under the group's object is
        // set, so only this one is on: "toggle Players3" turns Players2 and Players4 off. It
        // cannot be switched off this way.
        if (toggle.group == null) toggle.isOn = !toggle.isOn;
        else
            foreach (var other in toggle.group.GetComponentsInChildren<Toggle>()) other.isOn = other == toggle;
        return "";
    }

    static string Show()
    {
        var sb = new StringBuilder();
        foreach (var root in Engine.Roots) Show(root, 0, sb);
        // Drops the newline left after the last line.
        return sb.ToString().TrimEnd();
    }

    static void Show(GameObject g, int depth, StringBuilder sb)
    {
        if (!g.activeInHierarchy) return;
        var image = g.GetComponent<Image>();
        string info = Describe(g);
        // Bare clones, default-named objects and objects with a disabled Image are hidden when
        // they describe nothing. Their children still print, at the hidden object's depth.
        bool skip = info == "" && (g.name.Contains("(Clone)") || g.name == "New Game Object" || (image != null && !image.enabled));
        // Two spaces per level, e.g. "  Players2 [x]" one level down.
        if (!skip) sb.AppendLine(new string(' ', depth * 2) + g.name + info);
        foreach (var c in Engine.Children(g)) Show(c, skip ? depth : depth + 1, sb);
    }

    static string Describe(GameObject g)
    {
        var s = "";
        // Parts are appended in this fixed order. Only an enabled Text with non-empty content is
        // quoted.
        if (g.GetComponent<Text>() is Text t && t.enabled && t.text != "") s += " \"" + t.text + "\"";
        if (g.GetComponent<InputField>() is InputField f) s += " [input \"" + f.text + "\"]";
        if (g.GetComponent<Toggle>() is Toggle toggle) s += toggle.isOn ? " [x]" : " [ ]";
        if (g.GetComponent<Button>() is Button b) s += Clickable(b) ? " [button]" : " [button, off]";
        if (g.GetComponent<Image>() is Image i && i.enabled && i.sprite != null) s += " <" + i.sprite.name + ">";
        // Each Animator bool is appended as {key=value}.
        if (g.GetComponent<Animator>() is Animator a) s += string.Concat(a.bools.Select(p => " {" + p.Key + "=" + p.Value + "}"));
        // Gotis also get their world position, so moves show in the listing.
        if (g.CompareTag("Goti")) s += " at " + g.transform.position;
        return s;
    }
}

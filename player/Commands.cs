/*
 * Runs typed text commands against the live scene: each line is echoed, split into a verb and the
 * rest, and sent to a handler. Slash paths are resolved to a GameObject by name or child index,
 * and the object then gets pointer, text, drag or key input, or is printed as an indented tree. A
 * command whose handler reaches its object advances the engine through Step. Step runs further
 * frames while a frame reports a newly built scene, up to four in all. Every call into game code
 * goes through Guard, so an exception, and any exceptions the engine recorded meanwhile, is
 * printed instead of ending the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands: show, click, hover, leave, type, key, drag, wait, quit. Each but show, wait
/// and quit is followed by one frame.
/// </summary>
public static class Commands
{
    /// <summary>
    /// All output goes through this writer; replace it, for example with a StringWriter, before
    /// running commands to capture the log.
    /// </summary>
    public static TextWriter Out = Console.Out;

    /// <summary>Runs one command line; false when the host should end.</summary>
    public static bool Execute(string line)
    {
        // Trimming first lets an indented "#" line count as a comment, and lets blank lines pass
        // without being echoed.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        // The echo comes before the command runs, so its output and any errors follow it in the
        // log.
        Out.WriteLine("> " + line);
        // Only the first space splits: in "click Canvas/Menu Button" the verb is "click" and the
        // rest is "Canvas/Menu Button", so paths may hold spaces.
        int space = line.IndexOf(' ');
        string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        // Stays true unless a handler reports that it found nothing to act on; unknown verbs and a
        // bad wait argument return before any frame.
        bool frame = true;
        switch (verb)
        {
            case "quit":
                return false;
            case "show":
                Guard(() => Show(rest));
                return true;
            case "wait":
                // The invariant culture makes "0.5" parse the same whatever the machine's locale.
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    Out.WriteLine("wait takes seconds");
                    return true;
                }
                // Frames run are seconds over one frame's deltaTime, rounded: with deltaTime 0.02,
                // "wait 1" runs 50 Steps, and zero or negative seconds run none. The loop stops
                // early once a quit is requested.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !EngineHost.QuitRequested; i++) Step();
                // False tells the caller to end, since the game asked to quit during the wait.
                return !EngineHost.QuitRequested;
            case "click":
                frame = WithObject(rest, Click);
                break;
            case "hover":
                // Hover and leave send a fresh PointerEventData with no event system to the
                // nearest object up the tree that has enter or exit handlers.
                frame = WithObject(rest, go => Pointer<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e), new PointerEventData(null)));
                break;
            case "leave":
                frame = WithObject(rest, go => Pointer<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e), new PointerEventData(null)));
                break;
            case "type":
                frame = Type(rest);
                break;
            case "drag":
                frame = Drag(rest);
                break;
            case "key":
                frame = Key(rest);
                break;
            default:
                Out.WriteLine("unknown command: " + verb + " (show, click, hover, leave, type, key, drag, wait, quit)");
                return true;
        }
        // One frame after the input lets the scripts' Update react before the next command is
        // read.
        if (frame) Step();
        return !EngineHost.QuitRequested;
    }

    /// <summary>One frame; when it loaded a scene, one more so that the new scene's Start has run.</summary>
    public static void Step()
    {
        // Each round runs one frame and goes on only if that frame built a scene and no quit was
        // requested, so a chain of loads is followed at most four frames. Example: a click that
        // loads Map builds it in frame one; frame two builds nothing and the loop stops.
        for (int i = 0; i < 4; i++)
        {
            int before = Host.ScenesBuilt;
            Guard(EngineHost.RunFrame);
            if (Host.ScenesBuilt == before || EngineHost.QuitRequested) break;
        }
    }

    /// <summary>Runs the action, printing an exception from the game's code instead of stopping, and
    /// those the engine caught in messages meanwhile.</summary>
    public static void Guard(Action action)
    {
        // The count taken before the action marks where the engine's newly recorded exceptions
        // begin.
        int seen = EngineHost.Exceptions.Count;
        try { action(); }
        catch (Exception e) { Print(e); }
        // If the list got shorter during the action, the start is clamped to its end, so nothing
        // is printed instead of reading past it.
        for (int i = Math.Min(seen, EngineHost.Exceptions.Count); i < EngineHost.Exceptions.Count; i++) Print(EngineHost.Exceptions[i]);
    }

    /// <summary>
    /// Reflection wraps a game exception in TargetInvocationException; unwrapping reports the inner
    /// type and message. Only the first non-empty stack line is kept as the location.
    /// </summary>
    static void Print(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        // A null stack trace gives an empty location, and the message is then printed with no
        // parentheses.
        string at = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0) ?? "";
        Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
    }

    /// <summary>
    /// Returns whether the action ran; false for a missing or inactive object makes Execute skip
    /// the frame.
    /// </summary>
    static bool WithObject(string path, Action<GameObject> action)
    {
        var go = Find(path);
        if (go == null)
        {
            Out.WriteLine("no object: " + path);
            return false;
        }
        // As in the engine, an inactive object gets no pointer events.
        if (!go.activeInHierarchy)
        {
            Out.WriteLine("not active: " + path);
            return false;
        }
        // The object was found, so true is returned and a frame follows even if the action throws.
        Guard(() => action(go));
        return true;
    }

    // Paths.

    /// <summary>Names joined by '/' from a root of the loaded scene (or a kept one); a number is the N-th child.</summary>
    public static GameObject Find(string path)
    {
        // Outer slashes are dropped, so "/Map/Canvas/" finds the same object as "Map/Canvas"; an
        // empty path finds nothing.
        path = path.Trim().Trim('/');
        if (path.Length == 0) return null;
        string[] parts = path.Split('/');
        // The search starts at the root objects, and each part then narrows it to the children of
        // the object just picked.
        List<GameObject> candidates = EngineHost.RootObjects();
        GameObject current = null;
        foreach (var part in parts)
        {
            current = Pick(candidates, part.Trim());
            // A part that matches nothing ends the whole search with null.
            if (current == null) return null;
            candidates = Children(current);
        }
        return current;
    }

    static List<GameObject> Children(GameObject go)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < go.transform.childCount; i++) list.Add(go.transform.GetChild(i).gameObject);
        return list;
    }

    /// <summary>
    /// A name beats an index: a child named "0" is taken before the first child. Among equal names
    /// an active one wins, else the first. An index counts every candidate in list order, active or
    /// not.
    /// </summary>
    static GameObject Pick(List<GameObject> candidates, string part)
    {
        // Null entries are skipped; with Unity's equality this includes destroyed objects.
        var named = candidates.Where(c => c != null && c.name == part).ToList();
        if (named.Count > 0) return named.FirstOrDefault(c => c.activeInHierarchy) ?? named[0];
        if (int.TryParse(part, out int n) && n >= 0 && n < candidates.Count) return candidates[n];
        return null;
    }

    // show

    static void Show(string path)
    {
        var sb = new StringBuilder();
        // With no path, every active root is shown, then one line with the current cursor's name
        // and the last played sound's name, or "none".
        if (path.Length == 0)
        {
            // Only objects active themselves are walked, so an inactive object hides its whole
            // subtree.
            foreach (var root in EngineHost.RootObjects())
                if (root != null && root.activeSelf) ShowTree(root, 0, sb);
            sb.Append("cursor: ").Append(Cursor.current == null ? "none" : Cursor.current.name)
                .Append(", sound: ").Append(AudioSource.lastPlayed == null ? "none" : AudioSource.lastPlayed.name).Append('\n');
        }
        else
        {
            // A named object is shown even when inactive, marked " (inactive)", with its world
            // position to two decimals. Its active children follow at depth 1.
            var go = Find(path);
            if (go == null)
            {
                Out.WriteLine("no object: " + path);
                return;
            }
            Vector3 at = go.transform.position;
            // Only the z angle is reported: z 90 adds " rotated 90", and z 0 adds nothing.
            float z = go.transform.eulerAngles.z;
            sb.Append(Line(go, 0)).Append(go.activeInHierarchy ? "" : " (inactive)")
                .Append(FormattableString.Invariant($" at ({at.x:0.##}, {at.y:0.##})")).Append(z != 0 ? FormattableString.Invariant($" rotated {z:0.##}") : "").Append('\n');
            foreach (var c in Children(go))
                if (c.activeSelf) ShowTree(c, 1, sb);
        }
        Out.Write(sb.ToString());
    }

    /// <summary>
    /// Each level indents two more spaces; a child that is inactive itself is skipped along with
    /// everything under it.
    /// </summary>
    static void ShowTree(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append(Line(go, depth)).Append('\n');
        foreach (var c in Children(go))
            if (c.activeSelf) ShowTree(c, depth + 1, sb);
    }

    /// <summary>
    /// Example: a Text "Start\nGame" on an object Title at depth 1 gives the line   Title
    /// "Start\nGame". Carriage returns are dropped and newlines escaped so each object stays on one
    /// line.
    /// </summary>
    static string Line(GameObject go, int depth)
    {
        var sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
        var text = go.GetComponent<Text>();
        if (text != null && text.text != null) sb.Append(" \"").Append(text.text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
        var input = go.GetComponent<InputField>();
        if (input != null) sb.Append(" [").Append(input.text).Append(']');
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) sb.Append(toggle.isOn ? " (on)" : " (off)");
        var button = go.GetComponent<Button>();
        if (button != null && !button.interactable) sb.Append(" (disabled)");
        return sb.ToString();
    }

    // Pointer commands.

    /// <summary>The object's handlers of H; where it has none, those of its nearest parent that has.</summary>
    static void Pointer<H>(GameObject go, Action<H, PointerEventData> call, PointerEventData data) where H : class
    {
        // Walks up from the object; the first level with any H handler gets all of them and the
        // walk stops, so higher parents never see the event. With no handler at any level, nothing
        // happens and nothing is printed.
        for (var t = go.transform; t != null; t = t.parent)
        {
            // H is an interface, so components are filtered by OfType, and the handlers are listed
            // before any is called.
            var handlers = t.gameObject.GetComponents<Component>().OfType<H>().ToList();
            if (handlers.Count == 0) continue;
            foreach (var h in handlers) call(h, data);
            return;
        }
    }

    /// <summary>
    /// Anything with a Button, a Toggle or a pointer click, up or down handler can take a click.
    /// </summary>
    static bool HasClickTarget(GameObject go) =>
        go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null
        || go.GetComponents<Component>().Any(c => c is IPointerClickHandler || c is IPointerUpHandler || c is IPointerDownHandler);

    /// <summary>Pointer down, up and click on the object (or its nearest parent that takes clicks):
    /// a Button's onClick and a Toggle's flip when interactable.</summary>
    static void Click(GameObject go)
    {
        // The same upward walk as Pointer, stopping at the first object that can take a click.
        var t = go.transform;
        while (t != null && !HasClickTarget(t.gameObject)) t = t.parent;
        if (t == null)
        {
            Out.WriteLine("nothing to click on " + go.name);
            return;
        }
        go = t.gameObject;
        var data = new PointerEventData(null);
        // Button and Toggle are left out of the handler lists and handled directly below, so each
        // acts once and only through its interactable check.
        var components = go.GetComponents<Component>().Where(c => !(c is Button) && !(c is Toggle)).ToList();
        // Order: down handlers, up handlers, then the Button and Toggle, and click handlers last.
        foreach (var h in components.OfType<IPointerDownHandler>().ToList()) h.OnPointerDown(data);
        foreach (var h in components.OfType<IPointerUpHandler>().ToList()) h.OnPointerUp(data);
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            if (button.interactable) button.onClick.Invoke();
            else Out.WriteLine(go.name + " is not interactable");
        }
        var toggle = go.GetComponent<Toggle>();
        // As in the engine, a toggle that is on in a group that allows no switch-off stays on.
        if (toggle != null && toggle.interactable && !(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff))
            toggle.isOn = !toggle.isOn;
        // Click handlers run after onClick and the toggle flip, so they already see the new state.
        foreach (var h in components.OfType<IPointerClickHandler>().ToList()) h.OnPointerClick(data);
    }

    /// <summary>type PATH TEXT: the longest leading words that name an object are the path.</summary>
    static bool Type(string rest)
    {
        // Longest prefix first: for "Panel/Name Box Bob Smith", four and three words find nothing,
        // then "Panel/Name Box" is found and the text is "Bob Smith". Repeated spaces stay in the
        // text.
        var words = rest.Split(' ');
        for (int n = words.Length; n >= 1; n--)
        {
            var go = Find(string.Join(" ", words.Take(n)));
            if (go == null) continue;
            var input = go.GetComponent<InputField>();
            // A found object that is inactive or has no InputField ends the command; shorter
            // prefixes are not tried.
            if (!go.activeInHierarchy)
            {
                Out.WriteLine("not active: " + go.name);
                return false;
            }
            if (input == null)
            {
                Out.WriteLine(go.name + " has no InputField");
                return false;
            }
            string text = string.Join(" ", words.Skip(n));
            Guard(() =>
            {
                // The text is set and then onEndEdit is invoked with it, as when a user finishes
                // editing.
                input.text = text;
                input.onEndEdit.Invoke(text);
            });
            return true;
        }
        Out.WriteLine("no object: " + rest);
        return false;
    }

    static bool Drag(string rest)
    {
        // The last two words are DX and DY and the words before them are the path; empty entries
        // are dropped, so extra spaces don't shift them.
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < 3
            || !float.TryParse(words[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
            || !float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
        {
            Out.WriteLine("drag takes PATH DX DY");
            return false;
        }
        // A single OnDrag gets the whole delta: "drag Map/Canvas/MapView -100 50" sends (-100, 50)
        // once.
        var data = new PointerEventData(null);
        data.delta = new Vector2(dx, dy);
        return WithObject(string.Join(" ", words.Take(words.Length - 2)), go => Pointer<IDragHandler>(go, (h, e) => h.OnDrag(e), data));
    }

    static bool Key(string rest)
    {
        string name = rest.Trim();
        // A lone digit maps to its Alpha key, so "5" presses Alpha5; the name otherwise matches a
        // KeyCode ignoring case.
        if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
        // Enum.TryParse also accepts numbers such as "32" as raw values, so any name still numeric
        // after the digit mapping is refused.
        if (!Enum.TryParse(name, true, out KeyCode key) || int.TryParse(name, out _))
        {
            Out.WriteLine("unknown key: " + rest);
            return false;
        }
        EngineHost.PressKey(key);
        return true;
    }
}

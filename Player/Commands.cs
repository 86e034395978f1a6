/*
 * Runs one typed line at a time against the loaded scenes. Run splits the line into words and
 * dispatches on the first. It writes a short result, or the whole show listing, to the writer
 * given at construction, flushing after each line. Most commands then run frames through
 * EngineLoop, so the effects of a click, call or touch play out before the next line is read.
 * Show, FindActive and Click walk the hierarchy from Scenes.Roots, so the names show prints are
 * the names click and drag look for. Run returns false only for quit or exit, which ends the
 * caller's read loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The typed commands of the start, one a line:
//   wait S                 run frames for S virtual seconds
//   show                   the active objects, the texts of their active Text components, the board's cells
//   click NAME [N]         press the Button (or flip the Toggle) on the active object NAME (the Nth of that name)
//   call TYPE.METHOD ARGS  call a public method of the active instance of TYPE, as a button wired in the editor would
//   tap X Y                a touch at world point X Y
//   drag X1 Y1 X2 Y2       a touch moved from one world point to another
//   drag NAME DX DY        a UI drag over the active object NAME by DX DY screen pixels (a scroll view)
//   scene NAME             load a scene
//   pause / resume [S]     the app goes to the background / comes back (after S seconds away; lists the local
//                          notifications left scheduled)
//   offline on / off       the device loses / gets back its network (Application.internetReachability)
//   quit
public class Commands
{
    readonly TextWriter output;

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    public bool Run(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
        // spaces, so a blank line gives zero words and keeps the loop reading.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // Missing words (IndexOutOfRange) and unparsable numbers (FormatException) land in the
        // catch below, so a malformed command prints an error instead of ending the session.
        try
        {
            switch (words[0])
            {
                case "quit":
                case "exit":
                    Application.Quit();
                    return false;
                case "wait":
                    // With no argument, one virtual second is run.
                    EngineLoop.RunFor(words.Length > 1 ? Number(words[1]) : 1f);
                    output.WriteLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
                    break;
                case "show":
                    output.Write(Show());
                    break;
                case "click":
                    // The rest of the line is joined back, so names with spaces work and a
                    // trailing number reaches Click for its "NAME N" form.
                    output.WriteLine(Click(string.Join(" ", words.Skip(1))));
                    // Half a second of frames lets the listeners' effects show before the next
                    // command.
                    EngineLoop.RunFor(0.5f);
                    break;
                case "call":
                    output.WriteLine(Call(words[1], words.Skip(2).ToArray()));
                    EngineLoop.RunFor(0.5f);
                    break;
                case "tap":
                    // A tap is a Touch that starts and ends on the same world point.
                    Touch(new Vector3(Number(words[1]), Number(words[2])), new Vector3(Number(words[1]), Number(words[2])));
                    output.WriteLine("tapped");
                    break;
                case "drag":
                    // A first argument that is not a number selects the named UI drag: "drag
                    // ScrollView 0 -300" drags ScrollView by (0, -300) pixels; otherwise four
                    // world coordinates are expected.
                    if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                    {
                        GameObject target = FindActive(words[1]);
                        bool dragged = target != null && UnityEngine.EventSystems.EventSystem.Drag(target, Vector2.zero, new Vector2(Number(words[2]), Number(words[3])));
                        EngineLoop.RunFor(1f);
                        output.WriteLine(dragged ? "dragged " + words[1] : "nothing to drag at " + words[1]);
                        break;
                    }
                    Touch(new Vector3(Number(words[1]), Number(words[2])), new Vector3(Number(words[3]), Number(words[4])));
                    output.WriteLine("dragged");
                    break;
                case "scene":
                    SceneManager.LoadScene(words[1]);
                    EngineLoop.RunFor(1f);
                    output.WriteLine("scene " + SceneManager.ActiveSceneName);
                    break;
                case "pause":
                case "resume":
                    // The first word chooses paused or not; the seconds away default to 0.
                    EngineLoop.SetPaused(words[0] == "pause", words.Length > 1 ? Number(words[1]) : 0f);
                    foreach (UTNotifications.ScheduledNotification n in UTNotifications.Manager.Instance.StandInScheduled)
                        output.WriteLine("notification " + n.Id + " in " + n.TriggerInSeconds + " s: " + n.Text);
                    output.WriteLine(words[0] == "pause" ? "paused" : "resumed");
                    break;
                case "offline":
                    // Anything but "on", including no argument, turns offline off.
                    Application.Offline = words.Length > 1 && words[1] == "on";
                    output.WriteLine(Application.Offline ? "offline" : "online");
                    break;
                case "help":
                    output.WriteLine("wait S | show | click NAME | call TYPE.METHOD [ARGS] | tap X Y | drag X1 Y1 X2 Y2 | drag NAME DX DY | scene NAME | pause | resume | offline on|off | quit");
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection calls from Call wrap the thrown error in an outer exception, so the inner
            // message is the one reported.
            output.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        // Flushing each time lets a reader on the other end of the pipe see the answer before it
        // sends the next line.
        output.Flush();
        return true;
    }

    static float Number(string s)
    {
        // The invariant culture parses "1.5" the same whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + SceneManager.ActiveSceneName + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (GameObject root in Scenes.Roots())
            ShowObject(sb, root.transform, 0);
        string board = Scenes.DescribeBoard();
        if (board != null)
            sb.Append(board);
        return sb.ToString();
    }

    static void ShowObject(StringBuilder sb, Transform t, int depth)
    {
        // Returning here also skips every descendant, so nothing under an inactive object is
        // listed.
        if (!t.gameObject.activeSelf)
            return;
        var line = new StringBuilder(new string(' ', depth * 2) + t.name);
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            line.Append(" \"" + text.text.Replace("\n", " ") + "\"");
        // Only scripts from the game's assembly are named, and the null check skips missing-script
        // slots.
        var names = t.GetComponents<MonoBehaviour>().Where(c => c != null && c.GetType().Assembly == Scenes.GameAssembly).Select(c => c.GetType().Name).ToArray();
        if (names.Length > 0)
            line.Append(" [" + string.Join(", ", names) + "]");
        // Objects in the top two levels, or with a Text, a game script, a Button or a Toggle, get
        // a line; the others are left out, but their children are still walked.
        bool interesting = depth < 2 || text != null || names.Length > 0 || t.GetComponent<Button>() != null || t.GetComponent<Toggle>() != null;
        if (t.GetComponent<Button>() != null && !t.GetComponent<Button>().interactable)
            line.Append(" (not interactable)");
        // a popup whose Switch is off is not on screen: its name alone
        bool closed = t.GetComponents<MonoBehaviour>().Any(c => c != null && c.GetType().GetField("Switch", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c) is GameObject s && !s.activeSelf);
        if (closed)
            line.Append(" (closed)");
        if (interesting)
            sb.AppendLine(line.ToString());
        if (closed)
            return;
        foreach (Transform child in t)
            ShowObject(sb, child, depth + 1);
    }

    public static GameObject FindActive(string name)
    {
        foreach (GameObject root in Scenes.Roots())
        {
            var found = FindActive(root.transform, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Depth-first in child order: the first active match wins, and inactive subtrees are never
    /// entered.
    /// </summary>
    static GameObject FindActive(Transform t, string name)
    {
        if (!t.gameObject.activeSelf)
            return null;
        if (t.name == name)
            return t.gameObject;
        foreach (Transform child in t)
        {
            var found = FindActive(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static string Click(string name)
    {
        GameObject go = FindActive(name);
        // "NAME N": the Nth active object of that name, in the order show lists them
        int space = name.LastIndexOf(' ');
        if (go == null && space > 0 && int.TryParse(name.Substring(space + 1), out int nth) && nth > 0)
            go = Scenes.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>())
                .Where(t => t.name == name.Substring(0, space) && t.gameObject.activeInHierarchy).Select(t => t.gameObject).Skip(nth - 1).FirstOrDefault();
        if (go == null)
            return "no active object " + name;
        var button = go.GetComponent<Button>();
        // A Button is used before any Toggle on the same object.
        if (button != null)
            return button.Press() ? "clicked " + name : name + " is not interactable";
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null)
        {
            // Setting isOn flips the Toggle.
            toggle.isOn = !toggle.isOn;
            return name + " is " + (toggle.isOn ? "on" : "off");
        }
        return name + " has no Button or Toggle";
    }

    public static string Call(string target, string[] args)
    {
        // The split is at the last dot, so "A.B.Method" gives type "A.B" and method "Method"; a
        // target with no dot makes Substring throw, and Run reports it.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        Type type = Scenes.GameAssembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
        // The instance is looked up even for static methods; it is only required when the method
        // is not static.
        UnityEngine.Object instance = UnityEngine.Object.FindObjectOfType(type);
        // The first public method of that name whose required parameter count is at most the
        // number of arguments and whose total is at least that number: for M(int a, bool b =
        // false), one argument matches, and b gets its default below.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        if (method == null)
            return "no method " + target + " taking " + args.Length + " arguments";
        if (!method.IsStatic && instance == null)
            return "no active " + typeName;
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        // Static methods are invoked with a null target.
        object result = method.Invoke(method.IsStatic ? null : instance, values);
        // A void method returns null, so only "called TARGET" is printed.
        return "called " + target + (result != null ? " = " + result : "");
    }

    static object Convert(string s, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, s);
        // "1" or "true" in any case is true; every other text is false, not an error.
        if (type == typeof(bool))
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        // Other types (numbers, strings) go through ChangeType with the invariant culture; a type
        // it cannot convert to throws.
        return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    public static void Touch(Vector3 from, Vector3 to)
    {
        Camera camera = Camera.main;
        // World points become screen points through the main camera, so a scene without
        // Camera.main fails here.
        Vector3 a = camera.WorldToScreenPoint(from), b = camera.WorldToScreenPoint(to);
        Input.SetMouse(a, true);
        EngineLoop.RunFrame();
        // One press frame, six move frames each 1/6 nearer the end point, and one release frame:
        // eight frames in all.
        const int steps = 6;
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMouse(Vector3.Lerp(a, b, i / (float)steps), true);
            EngineLoop.RunFrame();
        }
        Input.SetMouse(b, false);
        EngineLoop.RunFrame();
        // A further second lets whatever the touch set off finish.
        EngineLoop.RunFor(1f);
    }
}

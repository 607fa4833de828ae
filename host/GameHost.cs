// The host: plays the engine's part for the game's scripts. It registers the scene builders,
// loads "MainMenu" and runs one command at a time (see README.md, ## Start), returning what the
// game printed during it. Program.cs reads the commands; the tests drive it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// No instance fields: all state lives in the static Engine, SceneKit.Prefabs, LocalizationManager
/// and the process environment, so a new GameHost resets what an earlier one used.
/// </summary>
public class GameHost
{
    /// <summary>
    /// NonPublic, Static and FlattenHierarchy let `set` and method calls reach private members and
    /// static ones declared on base classes.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    /// <summary>A fresh engine: no objects, Random seeded, saves in saveDir.</summary>
    public GameHost(int seed, string saveDir)
    {
        Engine.Reset();
        Engine.Seed(seed);
        // An environment variable is process-wide, so hosts in one process share whichever save
        // directory was set last.
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        LocalizationManager.CurrentLanguage = "English";
        LocalizationManager.CurrentLanguageCode = "en";
        SceneKit.Prefabs.Clear();
        // Each builder is registered wrapped, so its components get data and blanks right after it
        // runs.
        Engine.RegisterScene("MainMenu", Wrap(MainMenuScene.Build));
        Engine.RegisterScene("Town", Wrap(TownScene.Build));
        Engine.RegisterScene("GladGBattle", Wrap(BattleScene.Build));
    }

    /// <summary>Loads the first scene and runs its first frame.</summary>
    public string Start()
    {
        return Capture(() =>
        {
            Engine.LoadScene("MainMenu");
            Engine.Tick();
        });
    }

    /// <summary>Runs one command, then one frame; returns what was printed.</summary>
    public string Do(string command)
    {
        return Capture(() =>
        {
            Run(command.Trim());
            Engine.Flush();
            Engine.Tick();
        });
    }

    /// <summary>
    /// The catch runs before finally restores Console.Out, so whatever Engine.Report writes to the
    /// console is part of the returned text. An exception ends the action but not the host.
    /// </summary>
    static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        catch (Exception e)
        {
            Engine.Report(e);
        }
        finally
        {
            Console.SetOut(old);
        }
        return output.ToString();
    }

    // Every component the build made (scene and prefabs) gets its data, then blanks for what is left empty.
    static Action Wrap(Action build)
    {
        return () =>
        {
            // The snapshot taken before the build separates its new components from ones already
            // alive, such as managers kept from an earlier scene.
            HashSet<Component> before = new HashSet<Component>(Engine.Components());
            build();
            // Transforms are left out here; Apply and Fill also return at once for any other
            // engine-assembly component.
            List<Component> made = Engine.Components().Where(c => !before.Contains(c) && !(c is Transform)).ToList();
            // Every Apply runs before any Fill, so Fill blanks only what the data left null.
            foreach (Component c in made) GameData.Apply(c);
            foreach (Component c in made) Blanks.Fill(c);
            SceneKit.Prefabs.Clear();
        };
    }

    void Run(string line)
    {
        // Example `set TeamName.text "Red Team"`: the words are set, TeamName.text and Red Team;
        // rest is `TeamName.text "Red Team"`, and Set receives the unquoted Red Team.
        List<string> words = Split(line);
        if (words.Count == 0) return;
        string rest = line.Substring(line.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length).Trim();
        switch (words[0])
        {
            // quit changes nothing here, though Do still flushes and runs the frame.
            case "quit":
                return;
            case "screen":
                foreach ((string name, string text) in Engine.ScreenTexts()) Console.WriteLine(name + ": " + text.Replace("\n", "\n    "));
                return;
            case "wait":
                // Seconds are parsed with the invariant culture, so `wait 0.5` reads the same in
                // every locale.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1], true));
                return;
            case "click":
                Click(rest);
                return;
            case "mouse":
                // The hovered object is set before the press; with no third word it is cleared to
                // null.
                Engine.MouseOver = words.Count > 2 ? (Target(words[2]).obj as Component)?.gameObject : null;
                Engine.PressMouse(int.Parse(words[1]));
                return;
            case "drop":
                // Both names go through Target, which throws ArgumentException for an unknown
                // name; Capture reports it.
                Drop(Target(words[1]).obj as Component, Target(words[2]).obj as Component);
                return;
            case "set":
                // The value is cut from rest after the path, not taken from words, so an unquoted
                // value keeps its inner spaces.
                Set(words[1], Unquote(rest.Substring(words[1].Length).Trim()));
                return;
        }
        // Anything else is Type.Method or Object.Method. The last dot splits the two, and a word
        // with no dot or a leading dot is unknown.
        int dot = words[0].LastIndexOf('.');
        if (dot <= 0)
        {
            Console.WriteLine("Unknown command: " + line);
            return;
        }
        Call(words[0].Substring(0, dot), words[0].Substring(dot + 1), words.Skip(1).ToList());
    }

    // A button runs its onClick listeners; a toggle flips isOn, which raises its onValueChanged.
    static void Click(string text)
    {
        // With #n, the nth live control of that name is taken whether active or not, then refused
        // if inactive; without #n, the first active one is taken. An n of 0 or past the end finds
        // none.
        string[] parts = text.Split('#');
        List<Selectable> named = Engine.Live<Selectable>().Where(s => s.name == parts[0] && (s is Button || s is Toggle)).ToList();
        Selectable control = parts.Length > 1 ? named.ElementAtOrDefault(int.Parse(parts[1]) - 1) : named.FirstOrDefault(s => s.gameObject.activeInHierarchy);
        if (control == null || !control.gameObject.activeInHierarchy) Console.WriteLine("No active button or toggle " + text);
        else if (!control.interactable || !control.enabled) Console.WriteLine(text + " is not interactable");
        else if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
        else ((Button)control).onClick.Invoke();
    }

    // As the event system drags one active object onto another.
    static void Drop(Component dragged, Component target)
    {
        if (!dragged.gameObject.activeInHierarchy || !target.gameObject.activeInHierarchy)
        {
            Console.WriteLine("Cannot drop " + dragged.name + " on " + target.name + ": both must be active");
            return;
        }
        // One PointerEventData is shared by all three calls, so what a begin-drag handler stores
        // in it is seen by the drop and end-drag handlers.
        PointerEventData data = new PointerEventData { pointerDrag = dragged.gameObject, pointerEnter = target.gameObject };
        Handle<IBeginDragHandler>(dragged.gameObject, h => h.OnBeginDrag(data));
        Handle<IDropHandler>(target.gameObject, h => h.OnDrop(data));
        Handle<IEndDragHandler>(dragged.gameObject, h => h.OnEndDrag(data));
    }

    /// <summary>
    /// Each handler has its own try, so one that throws is reported and the rest on the object
    /// still run.
    /// </summary>
    static void Handle<T>(GameObject go, Action<T> call)
    {
        foreach (T handler in ComponentsOf(go).OfType<T>())
        {
            try
            {
                call(handler);
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }

    static List<Component> ComponentsOf(GameObject go)
    {
        return Engine.Components().Where(c => c.gameObject == go).ToList();
    }

    /// <summary>
    /// The path is split at its last dot, and Target picks the first component that has a member of
    /// that name. Only engine-assembly types may be written. For example, `set TeamName.text Reds`
    /// reaches the InputField and sets text, as a field if one exists, otherwise as the property.
    /// </summary>
    static void Set(string path, string value)
    {
        int dot = path.LastIndexOf('.');
        string name = path.Substring(dot + 1);
        (Type type, object obj) = Target(path.Substring(0, dot), name);
        if (type.Assembly != typeof(GameObject).Assembly)
        {
            Console.WriteLine("set writes only what a control writes, not " + type.Name + "." + name);
            return;
        }
        FieldInfo field = type.GetField(name, Members);
        PropertyInfo property = field == null ? type.GetProperty(name, Members) : null;
        if (field != null) field.SetValue(obj, Convert(value, field.FieldType));
        else if (property != null) property.SetValue(obj, Convert(value, property.PropertyType));
        else Console.WriteLine("No field " + name + " on " + type.Name);
    }

    /// <summary>
    /// Target runs first, so an unknown target throws before the ExtraDLCAdjustments refusal is
    /// reached.
    /// </summary>
    static void Call(string target, string name, List<string> args)
    {
        (Type type, object obj) = Target(target, name);
        if (name == nameof(DataTables.ExtraDLCAdjustments))
        {
            Console.WriteLine("The expansion content stays locked");
            return;
        }
        // A candidate must match the name, be static when no instance was found, and fit the
        // argument count. One with exactly as many parameters as arguments is preferred over one
        // relying on defaults.
        MethodInfo method = type.GetMethods(Members)
            .Where(m => m.Name == name && (obj != null || m.IsStatic) && Fits(m, args.Count))
            .OrderBy(m => m.GetParameters().Length == args.Count ? 0 : 1)
            .FirstOrDefault();
        if (method == null)
        {
            Console.WriteLine("No method " + name + " on " + type.Name + " taking " + args.Count + " argument(s)");
            return;
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        int next = 0;
        for (int i = 0; i < ps.Length; i++)
        {
            // PointerEventData parameters take no argument from the command; they get a fresh
            // event whose pointerEnter is the target's own object.
            if (ps[i].ParameterType == typeof(PointerEventData)) values[i] = new PointerEventData { pointerEnter = (obj as Component)?.gameObject };
            else if (next < args.Count) values[i] = Convert(args[next++], ps[i].ParameterType);
            else values[i] = ps[i].DefaultValue;
        }
        try
        {
            // DoNotWrapExceptions lets Report see the method's own exception rather than a
            // TargetInvocationException. An IEnumerator result is started as a coroutine only on a
            // MonoBehaviour target, so a static one is not run.
            object result = method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, null);
            if (result is IEnumerator routine && obj is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
        catch (Exception e)
        {
            Engine.Report(e);
        }
    }

    /// <summary>
    /// Event parameters count toward neither limit. Example (int a, float b = 1, PointerEventData
    /// e): needed is 1 and open is 2, so one or two arguments fit.
    /// </summary>
    static bool Fits(MethodInfo m, int count)
    {
        ParameterInfo[] ps = m.GetParameters();
        int needed = ps.Count(p => !p.IsOptional && p.ParameterType != typeof(PointerEventData));
        int open = ps.Count(p => p.ParameterType != typeof(PointerEventData));
        return count >= needed && count <= open;
    }

    // "Type", "Type#n" or a GameObject name (then the first of its components with that member).
    static (Type type, object obj) Target(string text, string member = null)
    {
        string[] parts = text.Split('#');
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        Type type = FindType(parts[0]);
        if (type != null)
        {
            List<Component> live = Engine.Live(type);
            Component c = n > 0 ? live[n - 1] : live.FirstOrDefault(x => x.gameObject.activeInHierarchy) ?? live.FirstOrDefault();
            return (type, c);
        }
        List<GameObject> named = Engine.Live<Transform>().Select(t => t.gameObject).Where(g => g.name == parts[0]).ToList();
        GameObject go = n > 0 ? named[n - 1] : named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
        if (go == null) throw new ArgumentException("No type or object named " + parts[0]);
        // With no member given, this is the object's first component; if no component has the
        // member, the GameObject itself becomes the target.
        Component found = ComponentsOf(go).FirstOrDefault(x => member == null || x.GetType().GetMember(member, Members).Length > 0);
        return (found?.GetType() ?? typeof(GameObject), (object)found ?? go);
    }

    static Type FindType(string name)
    {
        // The game assembly is searched first, by simple name, so a game type hides an engine type
        // of the same name.
        foreach (Assembly a in new[] { typeof(MainMenuScript).Assembly, typeof(GameObject).Assembly })
        {
            Type t = a.GetTypes().FirstOrDefault(x => x.Name == name);
            if (t != null) return t;
        }
        return null;
    }

    /// <summary>
    /// Only string, int, float, bool and enums convert. Ints and floats use the invariant culture
    /// and enum names ignore case; anything else throws and is reported.
    /// </summary>
    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type == typeof(int)) return int.Parse(value, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse(value, CultureInfo.InvariantCulture);
        if (type == typeof(bool)) return bool.Parse(value);
        if (type.IsEnum) return Enum.Parse(type, value, true);
        throw new ArgumentException("Can't pass '" + value + "' as " + type.Name);
    }

    static string Unquote(string s)
    {
        return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    }

    // Words split on spaces; "quoted strings" stay one word.
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i]))
            {
                i++;
                continue;
            }
            if (line[i] == '"')
            {
                int end = line.IndexOf('"', i + 1);
                if (end < 0) end = line.Length;
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
            }
            else
            {
                int end = i;
                while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
                words.Add(line.Substring(i, end - i));
                i = end;
            }
        }
        return words;
    }
}

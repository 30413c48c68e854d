// The start: plays Unity's part. Resets the stand-in engine, registers the scene builders, preloads the
// ScriptableObject assets, loads build index 0, then runs commands read from standard input.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static partial class Program
{
    const string Usage = "commands: wait S | key KeyCode | press [Name/]Type.Method [args] | show [Name/]Type.Member... | drag DX DY | background | foreground | quit";

    // The device's answers the options set (stubs/Device); see SetDevice.
    static readonly string[] DeviceOptions = { "--obb missing", "--obb fails", "--storage off", "--permission ask", "--permission deny", "--permission never" };

    public static int Main(string[] args)
    {
        string data = "host-data";
        System.Collections.Generic.List<string> device = new System.Collections.Generic.List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (i + 1 < args.Length && Array.IndexOf(DeviceOptions, args[i] + " " + args[i + 1]) >= 0) device.Add(args[i] + " " + args[++i]);
            else { Console.Error.WriteLine("usage: dotnet run --project host [-- [--data DIR] [--obb missing|fails] [--storage off] [--permission ask|deny|never]]"); return 2; }
        }
        Start(data, device.ToArray());
        PrintState();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try
            {
                Execute(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException || e is OverflowException)
            {
                Console.WriteLine("host: " + e.Message);
            }
            PrintState();
        }
        if (!Engine.QuitRequested) Application.Quit();
        Console.WriteLine("host: stopped");
        return 0;
    }

    /// <summary>
    /// A fresh world in dataPath with the registered scenes and the preloaded assets; build index 0 is
    /// loaded and its first frame run, on a device set by the host's options (e.g. "--obb missing").
    /// Tests start the game through this too.
    /// </summary>
    public static void Start(string dataPath, params string[] device)
    {
        Engine.Reset(dataPath);
        foreach (string option in device) SetDevice(option);
        RegisterScenes();
        Preload();
        if (Scenes.IsRegistered(0))
        {
            SceneManager.LoadScene(0);
            Engine.Step();
        }
        else
        {
            Console.WriteLine("host: no scene is registered yet, so no scene starts");
        }
    }

    // --obb missing: no main OBB on storage, FetchOBB delivers it; --obb fails: nor does the fetch;
    // --storage off: no external storage; --permission ask|deny|never: the storage read permission is
    // not granted, and a request is answered granted, denied, or denied and never ask again.
    static void SetDevice(string option)
    {
        switch (option)
        {
            case "--obb fails":
                GooglePlayObbDownloadManager.FetchDelivers = false;
                goto case "--obb missing";
            case "--obb missing":
                GooglePlayObbDownloadManager.ObbPresent = false;
                break;
            case "--storage off":
                GooglePlayObbDownloadManager.StorageAvailable = false;
                break;
            default:
                AndroidPermissionsManager.NotGranted.Add("android.permission.READ_EXTERNAL_STORAGE");
                AndroidPermissionsManager.RequestAnswer = option == "--permission ask" ? AndroidPermissionsManager.Answer.Grant
                    : option == "--permission deny" ? AndroidPermissionsManager.Answer.Deny : AndroidPermissionsManager.Answer.DenyAndNeverAskAgain;
                break;
        }
    }

    // Registers every scene builder with StandIn.Scenes.Register (written in another file of this class).
    static partial void RegisterScenes();

    // Unity loads the project's preloaded assets at start: here, each Resources/<Name>.json whose name is
    // a ScriptableObject type (its OnEnable sets the type's Instance).
    static void Preload()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        if (!Directory.Exists(folder)) return;
        string[] files = Directory.GetFiles(folder, "*.json");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Type type = FindType(name);
            if (type != null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) Resources.Load(name, type);
        }
    }

    // One command line, as read from standard input (tests play through this too).
    public static void Execute(string line)
    {
        string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "wait":
                Engine.Run(float.Parse(Arg(parts, 1), CultureInfo.InvariantCulture));
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(parts, 1), true));
                Engine.Step();
                break;
            case "show":
                for (int i = 1; i < parts.Length; i++) Console.WriteLine(parts[i] + " = " + Format(Show(parts[i])));
                break;
            case "press":
                Press(Arg(parts, 1), parts);
                Engine.Step();
                break;
            case "drag":
                Drag(float.Parse(Arg(parts, 1), CultureInfo.InvariantCulture), float.Parse(Arg(parts, 2), CultureInfo.InvariantCulture));
                break;
            case "background":
                Engine.Pause(true);
                break;
            case "foreground":
                Engine.Pause(false);
                Engine.Step();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("host: unknown command; " + Usage);
                break;
        }
    }

    static string Arg(string[] parts, int i)
    {
        if (i >= parts.Length) throw new FormatException("missing argument; " + Usage);
        return parts[i];
    }

    // ---- show ----

    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;

    // Type.Member[.Member...]: a static member, or one reached through the type's static Instance;
    // Name/Type.Member...: one reached through object Name's component of Type.
    static object Show(string path)
    {
        int slash = path.LastIndexOf('/');
        string[] names = path.Substring(slash + 1).Split('.');
        Type type = FindType(names[0]);
        if (type == null) throw new ArgumentException("no type " + names[0]);
        object value = null;
        int i = 1;
        if (slash >= 0) value = Find(path.Substring(0, slash), type);
        else if (names.Length == 1 || !TryGet(type, null, names[1], BindingFlags.Static, out value))
        {
            if (!TryGet(type, null, "Instance", BindingFlags.Static, out value)) throw new ArgumentException(names[0] + " has no static " + (names.Length > 1 ? names[1] : "Instance"));
        }
        else i = 2;
        for (; i < names.Length; i++)
        {
            if (IsNull(value)) return null;
            object next;
            if (!TryGet(value.GetType(), value, names[i], BindingFlags.Instance, out next)) throw new ArgumentException(value.GetType().Name + " has no member " + names[i]);
            value = next;
        }
        return value;
    }

    static bool TryGet(Type type, object target, string name, BindingFlags kind, out object value)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | kind | BindingFlags.DeclaredOnly);
            if (f != null) { value = f.GetValue(target); return true; }
            PropertyInfo p = t.GetProperty(name, Any | kind | BindingFlags.DeclaredOnly);
            if (p != null && p.GetGetMethod(true) != null && p.GetIndexParameters().Length == 0) { value = p.GetValue(target); return true; }
        }
        value = null;
        return false;
    }

    static bool IsNull(object o) { return o == null || (o is Object uo && uo == null); }

    static string Format(object value)
    {
        if (IsNull(value)) return "null";
        if (value is string s) return s;
        if (value is IEnumerable items)
        {
            StringBuilder sb = new StringBuilder("[");
            foreach (object item in items) sb.Append(sb.Length > 1 ? ", " : "").Append(Format(item));
            return sb.Append("]").ToString();
        }
        if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
        return value.ToString();
    }

    // ---- press ----

    // [Name/]Type.Method args: the public method, as a button calls it, on the active component of Type
    // (FindObjectOfType) or on object Name's; never on Player. Parameters left out take their default
    // values; a component argument is named by its active object.
    static void Press(string target, string[] parts)
    {
        int slash = target.LastIndexOf('/'), dot = target.LastIndexOf('.');
        if (dot <= slash) throw new FormatException("press [Name/]Type.Method [args]");
        string typeName = target.Substring(slash + 1, dot - slash - 1), name = target.Substring(dot + 1);
        Type type = FindType(typeName);
        if (type == null || !typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("no component type " + typeName);
        if (type == typeof(Player)) throw new ArgumentException("no button calls Player");
        Object component = Find(target.Substring(0, Math.Max(slash, 0)), type);
        int argc = parts.Length - 2;
        MethodInfo method = null;
        for (Type t = type; t != null && method == null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] mps = m.GetParameters();
                if (m.Name == name && mps.Length >= argc && Array.TrueForAll(mps, p => p.Position < argc || p.IsOptional)) { method = m; break; }
            }
        }
        if (method == null) throw new ArgumentException(type.Name + " has no public method " + name + " taking " + argc + " argument(s)");
        ParameterInfo[] ps = method.GetParameters();
        object[] args = new object[ps.Length];
        for (int i = argc; i < ps.Length; i++) args[i] = ps[i].DefaultValue;
        for (int i = 0; i < argc; i++)
        {
            Type pt = ps[i].ParameterType;
            args[i] = pt.IsEnum ? Enum.Parse(pt, parts[i + 2], true) : typeof(Component).IsAssignableFrom(pt) ? GameObject.Find(parts[i + 2])?.GetComponent(pt)
                : typeof(IConvertible).IsAssignableFrom(pt) ? Convert.ChangeType(parts[i + 2], pt, CultureInfo.InvariantCulture)
                : throw new ArgumentException(name + " takes a " + pt.Name + ", which press cannot give");
        }
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            // As when a button's handler throws in Unity: logged, and the frames go on.
            Engine.ReportException(e.InnerException);
        }
    }

    // Object name's component of type (GameObject.Find), or with no name the active one (FindObjectOfType).
    static Object Find(string name, Type type)
    {
        Object component = name.Length == 0 ? Object.FindObjectOfType(type) : GameObject.Find(name)?.GetComponent(type);
        if (component == null) throw new InvalidOperationException("no active " + (name.Length == 0 ? "" : name + "/") + type.Name);
        return component;
    }

    // ---- drag ----

    // A finger on the active touch pad: down at its centre, moved by (dx, dy) screen pixels over
    // five frames, up, through its pointer and drag handlers.
    static void Drag(float dx, float dy)
    {
        MyTouchPad pad = Object.FindObjectOfType<MyTouchPad>();
        if (pad == null) throw new InvalidOperationException("no active touch pad");
        Vector2 from = pad.transform.position;
        PointerEventData data = new PointerEventData { pointerId = 0, position = from };
        ((IPointerDownHandler)pad).OnPointerDown(data);
        Engine.Step();
        for (int i = 1; i <= 5; i++)
        {
            Vector2 to = from + new Vector2(dx, dy) * i / 5f;
            data.delta = to - data.position;
            data.position = to;
            ((IDragHandler)pad).OnDrag(data);
            Engine.Step();
        }
        ((IPointerUpHandler)pad).OnPointerUp(data);
        Engine.Step();
    }

    // ---- state ----

    static void PrintState()
    {
        StringBuilder scenes = new StringBuilder();
        for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Append(i > 0 ? ", " : "").Append(SceneManager.GetSceneAt(i).name);
        Console.WriteLine("> scenes: " + (scenes.Length > 0 ? scenes.ToString() : "-") + " | screen: " + CurrentScreen() + Sight());
    }

    // In a mission, what the player sees: where the crosshair points and the enemies that can be
    // hit (world units; a drag of about 87 pixels moves the crosshair by one).
    static string Sight()
    {
        PlayerController player = PlayerController.Instance;
        if (player == null || Player.Instance.EnemyManager2D == null) return "";
        StringBuilder sb = new StringBuilder(" | crosshair " + Point(player.Crosshair.transform.position) + " | enemies:");
        foreach (Enemy2D e in Object.FindObjectsOfType<Enemy2D>())
        {
            if (e.CanBeHitChecked) sb.Append(' ').Append(Point(e.SpriteRenderer.bounds.center));
        }
        return sb.ToString();
    }

    static string Point(Vector3 p)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);
    }

    // The current screen, when the game's UISystem has an Instance with a CurScreen.
    static string CurrentScreen()
    {
        Type ui = FindType("UISystem");
        object system, screen;
        if (ui == null || !TryGet(ui, null, "Instance", BindingFlags.Static, out system) || IsNull(system)) return "-";
        if (!TryGet(ui, system, "CurScreen", BindingFlags.Instance, out screen) || IsNull(screen)) return "-";
        return ((Object)screen).name;
    }

    static readonly System.Collections.Generic.Dictionary<string, Type> s_Types = new System.Collections.Generic.Dictionary<string, Type>();

    // A type of the game first, then of the stand-ins, then any other (by simple or full name).
    static Type FindType(string name)
    {
        Type found;
        if (s_Types.TryGetValue(name, out found)) return found;
        System.Collections.Generic.List<Assembly> order = new System.Collections.Generic.List<Assembly>();
        try { order.Add(Assembly.Load("Game")); }
        catch (IOException) { }
        order.Add(typeof(Object).Assembly);
        order.AddRange(AppDomain.CurrentDomain.GetAssemblies());
        foreach (Assembly a in order)
        {
            Type[] types;
            try { types = a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }
            foreach (Type t in types)
            {
                if (t != null && !t.IsNested && (t.Name == name || t.FullName == name)) { s_Types[name] = t; return t; }
            }
        }
        s_Types[name] = null;
        return null;
    }
}

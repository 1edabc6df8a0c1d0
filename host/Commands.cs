/*
 * The host's commands, one a line: wait S, touch left|right, click NAME, drag FROM TO, call Type.Method [args], screen, quit.
 * An object is named by its name ("(Clone)" left out), else by the text it shows, else by the sprite it shows; names before
 * it, separated by '/', are those of objects it is under ("Panels/knight": the knight shown in a panel); "#n" picks the
 * n-th of several, in hierarchy order. Names with spaces go in double quotes. An unknown or failing command prints an error and the next one runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    // Runs one command line; false once it is quit.
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        var words = Split(line);
        try
        {
            switch (words[0])
            {
                case "wait":
                    PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "touch":
                    Touch(words[1]);
                    break;
                case "click":
                    Click(string.Join(" ", words.Skip(1)));
                    break;
                case "drag":
                    Drag(words[1], words[2]);
                    break;
                case "call":
                    Call(words[1], words.Skip(2).ToArray());
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("Error: unknown command " + words[0]);
                    break;
            }
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine("Error: " + words[0] + " needs more arguments");
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => !l.Contains(" Commands.")) ?? "";
            Console.WriteLine("Error: " + e.Message + " " + at.Trim());
        }
        return true;
    }

    static string[] Split(string line)
    {
        var words = new List<string>();
        var word = new System.Text.StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any) words.Add(word.ToString());
                word.Clear();
                any = false;
            }
            else { word.Append(c); any = true; }
        }
        if (any) words.Add(word.ToString());
        return words.ToArray();
    }

    // A tap on the left (jump) or right (attack) half of the screen.
    public static void Touch(string side)
    {
        float x = side == "left" ? 100 : side == "right" ? UnityEngine.Screen.width - 100 : throw new ArgumentException("touch left or touch right");
        Input.QueueTouch(new Vector2(x, UnityEngine.Screen.height / 2f));
    }

    // ---- finding objects ----

    static string Bare(string name) { return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - "(Clone)".Length) : name; }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? Bare(t.name) : PathOf(t.parent) + "/" + Bare(t.name);
    }

    // The active objects in hierarchy order (roots in the order they were made, then depth first).
    static List<Transform> ActiveObjects()
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>();
        var roots = all.Where(t => t.parent == null).ToList();
        var ordered = new List<Transform>();
        foreach (var root in roots) AddTree(root, ordered);
        return ordered;
    }

    static void AddTree(Transform t, List<Transform> ordered)
    {
        if (!t.gameObject.activeInHierarchy) return;
        ordered.Add(t);
        for (int i = 0; i < t.childCount; i++) AddTree(t.GetChild(i), ordered);
    }

    // The ancestors (nearest first) hold the names before the last, in that order, though not necessarily one under the other.
    static bool Under(Transform t, string[] names)
    {
        int i = names.Length - 2;
        for (var parent = t.parent; parent != null && i >= 0; parent = parent.parent)
        {
            if (Bare(parent.name) == names[i]) i--;
        }
        return i < 0;
    }

    static string Shown(Transform t)
    {
        var text = t.GetComponent<Text>();
        if (text != null) return text.text;
        var tmp = t.GetComponent<TMP_Text>();
        return tmp != null ? tmp.text : null;
    }

    static string SpriteShown(Transform t)
    {
        var image = t.GetComponent<Image>();
        if (image != null && image.sprite != null) return image.sprite.name;
        var renderer = t.GetComponent<SpriteRenderer>();
        return renderer != null && renderer.sprite != null ? renderer.sprite.name : null;
    }

    // The active object named so (see the top of the file).
    public static GameObject Find(string name)
    {
        int index = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
        else index = 1;

        var names = name.Split('/');
        var last = names[names.Length - 1];
        var objects = ActiveObjects().Where(t => Under(t, names)).ToList();
        var found = objects.Where(t => Bare(t.name) == last).ToList();
        if (found.Count == 0) found = objects.Where(t => Shown(t) == last).ToList();
        if (found.Count == 0) found = objects.Where(t => SpriteShown(t) == last).ToList();
        if (found.Count == 0) throw new ArgumentException("no active object " + name);
        if (index < 1 || index > found.Count) throw new ArgumentException("there are " + found.Count + " active objects " + name);
        return found[index - 1].gameObject;
    }

    // ---- pointer events, as the event system sends them ----

    // The object or its nearest parent with a handler of that kind (as events bubble up in the engine).
    static GameObject Handler<T>(GameObject go) where T : class
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
        }
        return null;
    }

    static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        if (go == null) return;
        foreach (var handler in go.GetComponents<T>())
        {
            if (!(handler is Behaviour b) || b.isActiveAndEnabled) call(handler);
        }
    }

    static Vector2 ScreenPosition(GameObject go)
    {
        if (go.transform.root is RectTransform || Camera.main == null) return go.transform.position;
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    // A press and release on the object: pointer down, up, then click.
    public static void Click(string name)
    {
        LayOut();
        var go = Find(name);
        var data = new PointerEventData(EventSystem.current) { position = ScreenPosition(go) };
        var down = Handler<IPointerDownHandler>(go);
        var click = Handler<IPointerClickHandler>(go);
        // The engine's buttons take the press themselves: a press handler above the clicked button gets none
        if (click != null && click.GetComponent<Selectable>() != null && down != click && Handler<IPointerDownHandler>(click) == down) down = null;
        var press = down ?? click;
        if (press == null && Handler<IPointerUpHandler>(go) == null) throw new ArgumentException(name + " takes no clicks");
        var button = click == null ? null : click.GetComponent<Button>();
        if (button != null && !button.interactable) Console.WriteLine("Warning: " + name + " is not interactable");

        Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(press ?? Handler<IPointerUpHandler>(go), h => h.OnPointerUp(data));
        if (click != null && click == press) Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
    }

    // The object is pressed, dragged until the pointer is over the target, and released there.
    public static void Drag(string from, string to)
    {
        LayOut();
        var source = Find(from);
        var target = Find(to);
        var over = ScreenPosition(target);
        var data = new PointerEventData(EventSystem.current) { position = ScreenPosition(source) };
        var press = Handler<IPointerDownHandler>(source);
        var drag = Handler<IDragHandler>(source);
        var begin = Handler<IBeginDragHandler>(source);
        var end = Handler<IEndDragHandler>(source);
        if (drag == null && begin == null && end == null) throw new ArgumentException(from + " cannot be dragged");

        Send<IPointerDownHandler>(press, h => h.OnPointerDown(data));
        Send<IBeginDragHandler>(begin, h => h.OnBeginDrag(data));
        data.position = over;
        Send<IDragHandler>(drag, h => h.OnDrag(data));
        Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
        Drop(target, data);
        Send<IEndDragHandler>(end, h => h.OnEndDrag(data));
    }

    // IDropHandler on the target, where the event system has it.
    static void Drop(GameObject target, PointerEventData data)
    {
        var dropHandler = typeof(IPointerClickHandler).Assembly.GetType("UnityEngine.EventSystems.IDropHandler");
        if (dropHandler == null) return;
        for (var t = target.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<Component>().Where(dropHandler.IsInstanceOfType).ToList();
            if (handlers.Count == 0) continue;
            foreach (var h in handlers) dropHandler.GetMethod("OnDrop").Invoke(h, new object[] { data });
            return;
        }
    }

    // What the engine's layout does before input is handled: the children of each row side by side, centred on it.
    public static void LayOut()
    {
        foreach (var row in UnityEngine.Object.FindObjectsOfType<HorizontalLayoutGroup>())
        {
            if (!row.isActiveAndEnabled) continue;
            var children = Enumerable.Range(0, row.transform.childCount).Select(row.transform.GetChild).Where(c => c.gameObject.activeSelf).ToList();
            var widths = children.Select(c =>
            {
                var element = c.GetComponent<LayoutElement>();
                if (element != null && element.preferredWidth > 0) return element.preferredWidth;
                return c is RectTransform rect ? rect.rect.width : 0;
            }).ToList();
            float x = -(widths.Sum() + row.spacing * Math.Max(0, children.Count - 1)) / 2;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].localPosition = new Vector3(x + widths[i] / 2, 0, children[i].localPosition.z);
                x += widths[i] + row.spacing;
            }
        }
    }

    // ---- call ----

    static Type FindType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .FirstOrDefault(t => t.FullName == name || t.Name == name);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(bool)) return bool.Parse(value);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    // A public method of the active object of that type, as a button or an animation event wired in the scene calls it.
    public static object Call(string typeAndMethod, params string[] args)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        if (dot <= 0) throw new ArgumentException("call Type.Method [args]");
        var type = FindType(typeAndMethod.Substring(0, dot)) ?? throw new ArgumentException("no type " + typeAndMethod.Substring(0, dot));
        var methodName = typeAndMethod.Substring(dot + 1);
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition)
            .FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            ?? throw new ArgumentException("no public method " + type.Name + "." + methodName + " taking " + args.Length + " arguments");

        object target = null;
        if (!method.IsStatic)
        {
            target = UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault(o => !(o is Behaviour b) || b.isActiveAndEnabled)
                ?? throw new ArgumentException("no active " + type.Name);
        }
        var parameters = method.GetParameters();
        var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        var result = method.Invoke(target, values);
        if (method.ReturnType != typeof(void)) Console.WriteLine("= " + result);
        return result;
    }

    // ---- screen ----

    // Faded out by a canvas group (alpha 0) on the object or a parent.
    static bool Faded(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0) return true;
        }
        return false;
    }

    // Every text shown, with its object's path, then the currencies and the game status.
    public static void Screen()
    {
        Console.WriteLine("== screen: " + SceneManager.GetActiveScene().name);
        foreach (var t in ActiveObjects())
        {
            if (Faded(t)) continue;
            string text = null;
            var label = t.GetComponent<Text>();
            if (label != null && label.isActiveAndEnabled) text = label.text;
            var tmp = t.GetComponent<TextMeshProUGUI>();
            if (tmp != null && tmp.isActiveAndEnabled) text = tmp.text;
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(PathOf(t) + ": " + text.Replace("\n", "\\n"));
            // What can be dragged (a hero's card) and a picture in a row (a result's item, enemy or hero) are named by the picture
            else if ((Handler<IDragHandler>(t.gameObject) != null || (t.parent != null && t.parent.GetComponent<HorizontalLayoutGroup>() != null))
                && SpriteShown(t) != null) Console.WriteLine(PathOf(t) + ": [" + SpriteShown(t) + "]");
        }
        if (CurrencyManager.instance != null)
            Console.WriteLine("currencies: GOLD " + CurrencyManager.instance.GetCurrency(Currency.GOLD) + ", CAKE " + CurrencyManager.instance.GetCurrency(Currency.CAKE));
        if (SessionManager.instance != null)
            Console.WriteLine("status: " + SessionManager.instance.currentGameStatus
                + (ScoreManager.instance != null ? ", distance " + ScoreManager.instance.distanceTravelled.ToString("0.0", CultureInfo.InvariantCulture) : "")
                + ", volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? ", paused" : ""));
        // On a run, the party from its lead: each hero's health and how high it is off the ground
        if (SessionManager.instance != null && SessionManager.instance.currentGameStatus == SessionManager.GameStatus.IN_PLAY)
            Console.WriteLine("party: " + string.Join(", ", PartyController.instance.GetActiveParty().OrderBy(h => h.partyPosition).Select(h => h.snapshot.character.displayName
                + " " + h.currentHealth + "/" + h.snapshot.maxHealth + " hp, height " + Math.Max(0, h.transform.position.y - SessionManager.instance.playerStartHeight).ToString("0.0", CultureInfo.InvariantCulture))));
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part, played here: registers the scenes, loads Dummy, steps frames and turns typed commands into
/// taps, touches and keys. Run returns what the command printed.
/// </summary>
public class GameHost
{
    static readonly Vector2 ScreenCentre = new Vector2(540f, 960f);
    const float SwipeLength = 150f;

    public GameHost(string prefsFile)
    {
        EngineHost.Reset();
        EngineHost.PlayerPrefsFile = prefsFile;
        Scenes.Register();
    }

    /// <summary>Loads Dummy, which moves on to Main, and lets Main start.</summary>
    public string Launch()
    {
        EngineHost.LoadSceneNow("Dummy");
        EngineHost.StepSeconds(0.5f);
        return "scene Main, level " + LevelText() + "\n";
    }

    public string Run(string line)
    {
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        if (words.Length < 2 && words[0] != "touch" && words[0] != "screen")
        {
            return "missing argument: " + line + "\n";
        }
        try
        {
            switch (words[0])
            {
                case "tap": return Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                case "swipe": return Swipe(words[1], words.Length > 2 ? Number(words[2]) : 0f);
                case "touch": return Touch();
                case "twist": return Twist(Number(words[1]));
                case "key": return Key(words[1]);
                case "wait": EngineHost.StepSeconds(Number(words[1])); return "";
                case "call": return Call(words[1], words.Skip(2).ToArray());
                case "screen": return Screen();
                default: return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e)
        {
            // As Unity's event system does, a script's exception is logged and the game goes on.
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            return "error: " + line + "\n";
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static string LevelText()
    {
        var level = GameObject.FindGameObjectWithTag("LevelText");
        return level == null ? "-" : level.GetComponent<TextMeshProUGUI>().text;
    }

    // tap NAME [N]: the N-th clickable button of that name.
    string Tap(string name, int n)
    {
        var buttons = EngineHost.SceneObjects().Where(o => o.name == name && o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).Where(b => b != null).ToList();
        if (buttons.Count < n)
        {
            return "no button " + name + "\n";
        }
        if (!Visible(buttons[n - 1].transform) || !buttons[n - 1].Press())
        {
            return name + " is not clickable\n";
        }
        // Three frames: a scene the tap loads is built, started, and its stage started.
        EngineHost.Step(3);
        return "tapped " + name + "\n";
    }

    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f)
            {
                return false;
            }
        }
        return true;
    }

    static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase };
    }

    // swipe DIRECTION [HOLD]: one finger drags 150 px; HOLD seconds keeps it down before lifting.
    string Swipe(string direction, float hold)
    {
        Vector2 dir;
        switch (direction)
        {
            case "up": dir = new Vector2(0f, 1f); break;
            case "down": dir = new Vector2(0f, -1f); break;
            case "left": dir = new Vector2(-1f, 0f); break;
            case "right": dir = new Vector2(1f, 0f); break;
            case "upleft": dir = new Vector2(-1f, 1f); break;
            case "downright": dir = new Vector2(1f, -1f); break;
            default: return "unknown direction: " + direction + "\n";
        }
        var start = ScreenCentre;
        var half = start + dir * (SwipeLength / 2f);
        var end = start + dir * SwipeLength;
        EngineHost.SetTouches(Finger(0, start, Vector2.zero, TouchPhase.Began));
        EngineHost.Step();
        EngineHost.SetTouches(Finger(0, half, half - start, TouchPhase.Moved));
        EngineHost.Step();
        EngineHost.SetTouches(Finger(0, end, end - half, TouchPhase.Moved));
        EngineHost.Step();
        // A held finger drifts on slowly the way it swiped (20 px a second), as a real one does.
        for (float held = 0f; held < hold; held += EngineHost.FrameDelta)
        {
            var drift = dir * (20f * EngineHost.FrameDelta);
            end += drift;
            EngineHost.SetTouches(Finger(0, end, drift, TouchPhase.Moved));
            EngineHost.Step();
        }
        EngineHost.SetTouches(Finger(0, end, Vector2.zero, TouchPhase.Ended));
        EngineHost.Step();
        EngineHost.SetTouches();
        // Lets the 0.18 s turn finish, so swipes typed one after another each count.
        EngineHost.StepSeconds(0.25f);
        return "";
    }

    string Touch()
    {
        EngineHost.SetTouches(Finger(0, ScreenCentre, Vector2.zero, TouchPhase.Began));
        EngineHost.Step();
        EngineHost.SetTouches(Finger(0, ScreenCentre, Vector2.zero, TouchPhase.Ended));
        EngineHost.Step();
        EngineHost.SetTouches();
        EngineHost.Step();
        return "";
    }

    // twist DEGREES: two fingers 400 px apart turn about their midpoint.
    string Twist(float degrees)
    {
        const int steps = 6;
        Touch[] Fingers(float angle, TouchPhase phase)
        {
            var offset = (Vector2)(Quaternion.Euler(0f, 0f, angle) * new Vector3(200f, 0f, 0f));
            return new[] { Finger(0, ScreenCentre - offset, Vector2.zero, phase), Finger(1, ScreenCentre + offset, Vector2.zero, phase) };
        }
        EngineHost.SetTouches(Fingers(0f, TouchPhase.Began));
        EngineHost.Step();
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.SetTouches(Fingers(degrees * i / steps, TouchPhase.Moved));
            EngineHost.Step();
        }
        EngineHost.SetTouches(Fingers(degrees, TouchPhase.Ended));
        EngineHost.Step();
        EngineHost.SetTouches();
        EngineHost.Step();
        return "";
    }

    string Key(string name)
    {
        if (!Enum.TryParse(name, true, out KeyCode key))
        {
            return "unknown key: " + name + "\n";
        }
        EngineHost.PressKey(key);
        EngineHost.Step();
        EngineHost.ReleaseKey(key);
        EngineHost.Step();
        EngineHost.StepSeconds(0.25f);
        return EngineHost.QuitRequested ? "quit\n" : "";
    }

    // call OBJECT.Component.Member [ARGS]: what the scene's wiring or the editor's context menu does.
    string Call(string path, string[] args)
    {
        int last = path.LastIndexOf('.');
        int middle = last > 0 ? path.LastIndexOf('.', last - 1) : -1;
        if (middle <= 0)
        {
            return "use OBJECT.Component.Member\n";
        }
        string objectName = path.Substring(0, middle), typeName = path.Substring(middle + 1, last - middle - 1), member = path.Substring(last + 1);
        var obj = EngineHost.Find(objectName);
        var component = obj == null ? null : obj.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName);
        if (component == null)
        {
            return "no " + typeName + " on " + objectName + "\n";
        }
        var type = component.GetType();
        object result;
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == member && m.GetParameters().Length == args.Length);
        if (method != null)
        {
            var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            result = method.Invoke(component, values);
            if (result is IEnumerator routine && component is MonoBehaviour behaviour)
            {
                behaviour.StartCoroutine(routine);
                result = null;
            }
            else if (method.ReturnType == typeof(void))
            {
                result = "ok";
            }
        }
        else if (type.GetField(member) is FieldInfo field)
        {
            if (args.Length > 0)
            {
                field.SetValue(component, Convert(args[0], field.FieldType));
            }
            result = field.GetValue(component);
        }
        else if (type.GetProperty(member) is PropertyInfo property)
        {
            if (args.Length > 0)
            {
                property.SetValue(component, Convert(args[0], property.PropertyType));
            }
            result = property.GetValue(component);
        }
        else
        {
            return "no member " + member + " on " + typeName + "\n";
        }
        EngineHost.Step();
        return (result ?? "null") + "\n";
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // screen: the visible texts and sprites, the level and the stage's pieces.
    static string Screen()
    {
        var sb = new StringBuilder();
        sb.Append("level ").Append(LevelText()).Append('\n');
        foreach (var o in EngineHost.SceneObjects().Where(o => o.activeInHierarchy && Visible(o.transform)))
        {
            var tmp = o.GetComponent<TextMeshProUGUI>();
            if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text))
            {
                sb.Append("text ").Append(o.name).Append(": ").Append(tmp.text).Append('\n');
            }
            var text = o.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                sb.Append("text ").Append(o.name).Append(": ").Append(text.text).Append('\n');
            }
            var image = o.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
            {
                var button = o.GetComponent<Button>();
                sb.Append("image ").Append(o.name).Append(": ").Append(image.sprite.name)
                    .Append(button != null && !button.enabled ? " (disabled)" : "").Append('\n');
            }
        }
        var manager = UnityEngine.Object.FindObjectOfType<_StageManager>();
        if (manager != null)
        {
            var stage = manager.transform.parent;
            sb.Append("stage ").Append(stage.name).Append(", piece ").Append(Math.Min(manager.CurrentNum + 1, manager.upObjects.Length))
                .Append(" of ").Append(manager.upObjects.Length).Append(manager.cleared ? ", cleared" : "").Append('\n');
            foreach (var piece in new[] { manager.LowObjectParent.transform, stage.Find("Up") }.SelectMany(Descendants))
            {
                if (piece.gameObject.activeInHierarchy && piece.GetComponent<Renderer>() != null)
                {
                    sb.Append("piece ").Append(piece.name).Append(" at ").Append(piece.position)
                        .Append(" turned ").Append(piece.eulerAngles).Append('\n');
                }
            }
        }
        return sb.ToString();
    }

    static IEnumerable<Transform> Descendants(Transform root)
    {
        yield return root;
        foreach (Transform child in root)
        {
            foreach (var t in Descendants(child))
            {
                yield return t;
            }
        }
    }
}

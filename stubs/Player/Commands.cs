// Stand-in for the device's screen, touch and back key: runs the player's typed commands
// (tap, drag, back, type, send, wait, show, quit) against the running scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Commands
{
    /// Game seconds run after each touch, so its effects show before the next command.
    public static float Settle = 0.5f;

    readonly TextWriter output;

    public Commands(TextWriter output) { this.output = output; }

    /// Runs one command line; false when the player should stop.
    public bool Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        string[] words = line.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "tap": Touch(rest, null); break;
            case "drag":
                {
                    string[] p = rest.Split(' ');
                    Vector2 delta = new Vector2(Number(p[p.Length - 2]), Number(p[p.Length - 1]));
                    Touch(string.Join(" ", p, 0, p.Length - 2), (object)delta);
                    break;
                }
            case "back":
                Input.FeedKey(KeyCode.Escape, true);
                Input.FeedKey(KeyCode.Escape, false);
                EngineLoop.Run(Settle);
                break;
            case "type":
                {
                    int cut = rest.IndexOf(' ');
                    GameObject go = Find(cut < 0 ? rest : rest.Substring(0, cut));
                    UIInput input = go == null ? null : go.GetComponent<UIInput>();
                    if (input == null) { output.WriteLine("type: no input " + rest); break; }
                    input.value = cut < 0 ? "" : rest.Substring(cut + 1);
                    EngineLoop.Run(Settle);
                    break;
                }
            case "send":
                {
                    // A message from the device's plugins (UnitySendMessage): object, method, text.
                    string[] p = rest.Split(new[] { ' ' }, 3);
                    GameObject go = Find(p[0]);
                    if (go == null) { output.WriteLine("send: no object " + p[0]); break; }
                    go.SendMessage(p[1], p.Length > 2 ? p[2] : "");
                    EngineLoop.Run(Settle);
                    break;
                }
            case "wait": EngineLoop.Run(Number(rest)); break;
            case "show": Show(); break;
            case "quit": EngineLoop.Quit(); return false;
            default: output.WriteLine("unknown command: " + words[0]); break;
        }
        output.Flush();
        return !EngineLoop.QuitRequested;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// A tap (delta null) or a drag on the object at the path. Where the path's last part names no
    /// object but a handler method of the object before it, that method is called, as a button wired
    /// to it in the scene or prefab would call it.
    void Touch(string path, object delta)
    {
        GameObject go = Find(path);
        if (go != null)
        {
            // The finger, for what reads the touch itself: down on the object's screen point,
            // moved over a few frames, lifted.
            Vector3 at = ScreenPoint(go);
            Input.FeedMousePosition(at);
            Input.FeedMouseButton(0, true);
            UICamera.Notify(go, "OnPress", true);
            EngineLoop.Step();
            if (delta != null)
            {
                Vector2 d = (Vector2)delta;
                for (int i = 1; i <= 5; ++i)
                {
                    Input.FeedMousePosition(at + new Vector3(d.x, d.y, 0f) * (i / 5f));
                    EngineLoop.Step();
                }
                UICamera.Notify(go, "OnDrag", delta);
            }
            Input.FeedMouseButton(0, false);
            UICamera.Notify(go, "OnPress", false);
            if (delta != null) UICamera.Notify(go, "OnDragEnd", null);
            else UICamera.Notify(go, "OnClick", null);
            EngineLoop.Run(Settle);
            return;
        }
        int cut = path.LastIndexOf('/');
        GameObject owner = cut < 0 ? null : Find(path.Substring(0, cut));
        string method = path.Substring(cut + 1);
        foreach (Component c in owner == null ? new Component[0] : owner.GetComponents<Component>())
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) continue;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            EngineLoop.Run(Settle);
            return;
        }
        output.WriteLine("tap: nothing at " + path);
    }

    /// Where the object shows on the screen, through the camera that draws its layer.
    static Vector3 ScreenPoint(GameObject go)
    {
        UICamera ui = UICamera.FindCameraForLayer(go.layer);
        Camera cam = ui != null ? ui.cachedCamera
            : UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => (c.cullingMask & (1 << go.layer)) != 0) ?? Camera.main;
        return cam == null ? Vector3.zero : cam.WorldToScreenPoint(go.transform.position);
    }

    static string Name(GameObject go) { return go.name.Replace("(Clone)", ""); }

    /// The newest active object whose path ends with the given names ('/' between them); with
    /// "#n" at the end, the n-th such object in the order made (for objects of the same name).
    public static GameObject Find(string path)
    {
        int nth = 0;
        int hash = path.LastIndexOf('#');
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
        string[] names = path.Trim('/').Split('/');
        foreach (GameObject go in nth > 0 ? EngineLoop.Objects() : EngineLoop.Objects().Reverse())
        {
            if (!go.activeInHierarchy) continue;
            Transform t = go.transform;
            int i = names.Length - 1;
            for (; i >= 0 && t != null; --i, t = t.parent) if (Name(t.gameObject) != names[i]) break;
            if (i < 0 && --nth <= 0) return go;
        }
        return null;
    }

    /// Prints the active objects as a tree, with their label texts, sprite names and values.
    void Show()
    {
        foreach (GameObject go in EngineLoop.Objects().ToList())
            if (go.transform.parent == null && go.activeInHierarchy && ((int)go.hideFlags & 1) == 0) Show(go, 0);
    }

    void Show(GameObject go, int depth)
    {
        StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(Name(go));
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is UILabel) line.Append(" \"").Append(((UILabel)c).text).Append('"');
            else if (c is UISprite && !string.IsNullOrEmpty(((UISprite)c).spriteName)) line.Append(" [").Append(((UISprite)c).spriteName).Append(']');
            else if (c is UIProgressBar) line.Append(" =").Append(((UIProgressBar)c).value.ToString("0.##", CultureInfo.InvariantCulture));
            else if (c is UIToggle) line.Append(((UIToggle)c).value ? " (on)" : " (off)");
            else if (c is UIInput) line.Append(" <").Append(((UIInput)c).value).Append('>');
        }
        output.WriteLine(line);
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
    }
}

// A plain stand-in for Unity's UI and event types, and the small driver that the player (the
// example host) and the tests share: load a scene, run frames, find, click, type, call and show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        protected List<UnityAction> listeners = new List<UnityAction>();
        public void RemoveAllListeners() { listeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public bool supportRichText;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
        public int fontSize = 14;
    }

    public class Shadow : MonoBehaviour { }

    /// <summary>
    /// Unity's Selectable.image is its target graphic cast to Image, which can be set and may sit
    /// on another object; this stub has no setter and only returns the Image component on its own
    /// object.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>The Image on the same object.</summary>
        public Image image { get { return gameObject.GetComponent<Image>(); } }
    }

    /// <summary>
    /// Unity's Button also has an interactable state that blocks presses from the event system;
    /// this stub has none.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>
    /// Setting text here only stores the string; Unity's InputField also applies its content rules
    /// and raises onValueChanged, and this stub has no such events.
    /// </summary>
    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Slider : Selectable
    {
        float v;
        // Unity's default range is 0..1, and the value is held within it.
        public float value { get { return v; } set { v = Mathf.Clamp(value, 0, 1); } }
    }
}

namespace UnityEngine
{
    using UnityEngine.UI;

    /// <summary>The driver the example host and the tests share.</summary>
    public static class Driver
    {
        /// <summary>Finds an active object by path ("Canvas/LoginPage/LoginView", "Name[2]" for the third of that name);
        /// a path that names no root is taken under Canvas. Nothing is created.</summary>
        public static GameObject Find(string path)
        {
            List<string> parts = path.Split('/').ToList();
            IEnumerable<GameObject> level = Engine.roots.Where(r => r.activeInHierarchy);
            if (Pick(level, parts[0]) == null)
                parts.Insert(0, "Canvas");
            GameObject cur = null;
            foreach (string part in parts)
            {
                cur = Pick(level, part);
                if (cur == null) return null;
                level = cur.transform.children.Select(t => t.gameObject).Where(g => g.activeInHierarchy);
            }
            return cur;
        }

        static GameObject Pick(IEnumerable<GameObject> level, string part)
        {
            int index = 0;
            int b = part.LastIndexOf('[');
            if (b > 0 && part.EndsWith("]") && int.TryParse(part.Substring(b + 1, part.Length - b - 2), out index))
                part = part.Substring(0, b);
            return level.Where(g => g.name == part).Skip(index).FirstOrDefault();
        }

        static GameObject Must(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new ArgumentException("no active object at " + path);
            return go;
        }

        public static void Click(string path)
        {
            Button b = (Button)Must(path).GetComponent(typeof(Button));
            if (b == null) throw new ArgumentException("no button at " + path);
            b.onClick.Invoke();
        }

        public static void Type(string path, string text)
        {
            InputField f = (InputField)Must(path).GetComponent(typeof(InputField));
            if (f == null) throw new ArgumentException("no input field at " + path);
            f.text = text;
        }

        public static void Call(string path, string method, object arg)
        {
            Must(path).SendMessage(method, arg);
        }

        public static string TextAt(string path)
        {
            GameObject go = Find(path);
            Text t = go == null ? null : (Text)go.GetComponent(typeof(Text));
            return t == null ? null : t.text;
        }

        /// <summary>The active UI: paths with texts, input fields, buttons and slider values, then this frame's GUI labels.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.roots.Where(r => r.activeInHierarchy).ToList())
                Walk(root, PathName(Engine.roots, root), sb);
            foreach (string label in GUI.labels) sb.Append("gui: ").Append(label.Replace("\r", "").Replace("\n", " | ")).Append('\n');
            return sb.ToString();
        }

        static string PathName(IEnumerable<GameObject> siblings, GameObject go)
        {
            List<GameObject> same = siblings.Where(g => g.name == go.name && g.activeInHierarchy).ToList();
            return same.Count > 1 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
        }

        static void Walk(GameObject go, string path, StringBuilder sb)
        {
            List<string> parts = new List<string>();
            foreach (Component c in go.components.Where(c => !c.destroyed))
            {
                if (c is Text t) parts.Add("\"" + t.text.Replace("\n", "\\n") + "\"");
                else if (c is InputField f) parts.Add("input \"" + f.text + "\"");
                else if (c is Button) parts.Add("[button]");
                else if (c is Slider s) parts.Add("slider " + s.value.ToString("0.##"));
            }
            if (parts.Count > 0) sb.Append(path).Append("  ").Append(string.Join(" ", parts)).Append('\n');
            List<GameObject> kids = go.transform.children.Select(k => k.gameObject).ToList();
            foreach (GameObject k in kids.Where(k => k.activeInHierarchy))
                Walk(k, path + "/" + PathName(kids, k), sb);
        }
    }
}

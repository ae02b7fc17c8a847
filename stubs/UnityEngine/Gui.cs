// Stand-in for the engine's immediate-mode GUI: draws nothing, records what each OnGUI pass draws
// as lines of text, and answers clicks and typed text that the host queued (Engine.Click/Type/Slide).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>A typed text or slider value waiting for the first field after its label.</summary>
        private sealed class Pending
        {
            public string m_label;
            public string m_text;
            public float m_value;
            public bool m_armed;
        }

        private static GUISkin s_skin;
        private static GUISkin s_defaultSkin;
        private static Color s_color = Color.white;
        private static Color s_backgroundColor = Color.white;
        private static bool s_enabled = true;
        private static List<string> s_lines = new List<string>();
        private static readonly List<string> s_clicks = new List<string>();
        private static readonly List<Pending> s_types = new List<Pending>();
        private static readonly List<Pending> s_slides = new List<Pending>();

        public static GUISkin skin
        {
            get
            {
                if (s_skin != null)
                {
                    return s_skin;
                }
                if (s_defaultSkin == null)
                {
                    s_defaultSkin = new GUISkin();
                    s_defaultSkin.name = "default";
                }
                return s_defaultSkin;
            }
            set { s_skin = value; }
        }

        public static Color color
        {
            get { return s_color; }
            set { s_color = value; }
        }

        public static Color backgroundColor
        {
            get { return s_backgroundColor; }
            set { s_backgroundColor = value; }
        }

        public static bool enabled
        {
            get { return s_enabled; }
            set { s_enabled = value; }
        }

        /// <summary>
        /// Nothing is drawn and the rect is ignored; unlike Unity, the call only records the text
        /// as a line and arms any queued typing or slide whose label matches it.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            DrawLabel(text, Show(text));
        }

        /// <summary>
        /// Unlike Unity, which runs the window function on later GUI events and returns the rect
        /// after any drag, this stub calls func once, right away, ignores style and returns
        /// clientRect unchanged.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Record("== " + (string.IsNullOrEmpty(text) ? "window " + id : Show(text)) + " ==");
            if (func != null)
            {
                func(id);
            }
            return clientRect;
        }

        /// <summary>
        /// Empty here: Unity lets the user drag the window, but no window ever moves in this stub.
        /// </summary>
        public static void DragWindow()
        {
        }

        /// <summary>
        /// Empty: Unity moves keyboard focus to the named control or window; here no focus is kept,
        /// so this call and FocusWindow change nothing.
        /// </summary>
        public static void FocusControl(string name)
        {
        }

        public static void FocusWindow(int windowID)
        {
        }

        /// <summary>
        /// Empty: Unity names the next control so that focus calls can find it; the name is dropped
        /// here.
        /// </summary>
        public static void SetNextControlName(string name)
        {
        }

        // ---- hooks for Engine -------------------------------------------------------------------

        internal static void QueueClick(string text)
        {
            s_clicks.Add(text ?? string.Empty);
        }

        internal static void QueueType(string label, string text)
        {
            s_types.Add(new Pending { m_label = label ?? string.Empty, m_text = text ?? string.Empty });
        }

        internal static void QueueSlide(string label, float value)
        {
            s_slides.Add(new Pending { m_label = label ?? string.Empty, m_value = value });
        }

        internal static void BeginPass(KeyCode keyDown)
        {
            s_lines = new List<string>();
            Event.s_current = keyDown != KeyCode.None ? new Event(EventType.KeyDown, keyDown) : new Event(EventType.Repaint, KeyCode.None);
        }

        internal static List<string> EndPass()
        {
            List<string> lines = s_lines;
            s_lines = new List<string>();
            Event.s_current = null;
            foreach (string text in s_clicks)
            {
                Debug.Log("nothing to click: " + text);
            }
            foreach (Pending p in s_types)
            {
                Debug.Log("no field after label: " + p.m_label);
            }
            foreach (Pending p in s_slides)
            {
                Debug.Log("no slider after label: " + p.m_label);
            }
            s_clicks.Clear();
            s_types.Clear();
            s_slides.Clear();
            return lines;
        }

        internal static void Reset()
        {
            s_skin = null;
            s_color = s_backgroundColor = Color.white;
            s_enabled = true;
            s_lines = new List<string>();
            s_clicks.Clear();
            s_types.Clear();
            s_slides.Clear();
            Event.s_current = null;
        }

        // ---- shared by GUILayout ----------------------------------------------------------------

        internal static string Show(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", " / ");
        }

        internal static string ImageName(Texture image)
        {
            return "[" + image.name + "]";
        }

        internal static void Record(string line)
        {
            s_lines.Add(line);
        }

        /// <summary>Records a label line and arms the typed texts and slides queued for its text.</summary>
        internal static void DrawLabel(string text, string line)
        {
            Record(line);
            text = text ?? string.Empty;
            foreach (Pending p in s_types)
            {
                p.m_armed |= Matches(p.m_label, text);
            }
            foreach (Pending p in s_slides)
            {
                p.m_armed |= Matches(p.m_label, text);
            }
        }

        /// <summary>Takes the first queued click on this text, unless the GUI is disabled.</summary>
        internal static bool TakeClick(string text)
        {
            if (!s_enabled)
            {
                return false;
            }
            int i = s_clicks.FindIndex(c => Matches(c, text ?? string.Empty));
            if (i < 0)
            {
                return false;
            }
            s_clicks.RemoveAt(i);
            return true;
        }

        internal static string TakeTyped(string value)
        {
            Pending p = TakeArmed(s_types);
            return p != null ? p.m_text : value;
        }

        internal static float TakeSlide(float value, float leftValue, float rightValue)
        {
            Pending p = TakeArmed(s_slides);
            return p != null ? Mathf.Clamp(p.m_value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)) : value;
        }

        private static Pending TakeArmed(List<Pending> queue)
        {
            int i = queue.FindIndex(p => p.m_armed);
            if (i < 0)
            {
                return null;
            }
            Pending taken = queue[i];
            queue.RemoveAt(i);
            return taken;
        }

        private static bool Matches(string wanted, string text)
        {
            return wanted == text || wanted == Show(text);
        }
    }

    public class GUILayout
    {
        /// <summary>
        /// This method and the Begin/End group calls below it are empty, so no layout is computed,
        /// unlike Unity.
        /// </summary>
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>
        /// Unlike Unity, the position never changes, because this stub has no scroll input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
            GUI.Record("| " + GUI.Show(text) + " |");
        }

        public static void Box(Texture image, params GUILayoutOption[] options)
        {
            GUI.Record("| " + (image != null ? GUI.ImageName(image) : string.Empty) + " |");
        }

        /// <summary>
        /// Unlike Unity, true comes only from a click the host queued for this text; the layout
        /// options play no part.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record("[" + GUI.Show(text) + "]" + (GUI.enabled ? string.Empty : " (disabled)"));
            return GUI.TakeClick(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.DrawLabel(text, GUI.Show(text));
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
            string text = content != null ? content.text : string.Empty;
            Texture image = content != null ? content.image : null;
            string line = GUI.Show(text);
            if (image != null)
            {
                line += (line.Length > 0 ? " " : string.Empty) + GUI.ImageName(image);
            }
            GUI.DrawLabel(text, line);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            value = GUI.TakeSlide(value, leftValue, rightValue);
            GUI.Record("<-- " + value.ToString("F2", CultureInfo.InvariantCulture) + " -->");
            return value;
        }

        /// <summary>
        /// Unlike Unity, the result is the text queued for an armed label, in place of user edits;
        /// without one the input comes back unchanged.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            text = GUI.TakeTyped(text);
            GUI.Record("{" + GUI.Show(text) + "}");
            return text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return TextField(text, options);
        }

        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options)
        {
            password = GUI.TakeTyped(password);
            GUI.Record("{" + new string(maskChar, password == null ? 0 : password.Length) + "}");
            return password;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GUI.TakeClick(text))
            {
                value = !value;
            }
            GUI.Record((value ? "[x] " : "[ ] ") + GUI.Show(text));
            return value;
        }

        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
        {
            texts = texts ?? new string[0];
            selected = Choose(selected, Array.ConvertAll(texts, t => t ?? string.Empty));
            StringBuilder line = new StringBuilder("<");
            for (int i = 0; i < texts.Length; i++)
            {
                line.Append(i == 0 ? " " : " | ").Append(Mark(GUI.Show(texts[i]), i == selected));
            }
            GUI.Record(line.Append(" >").ToString());
            return selected;
        }

        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options)
        {
            contents = contents ?? new GUIContent[0];
            string[] keys = new string[contents.Length];
            string[] items = new string[contents.Length];
            for (int i = 0; i < contents.Length; i++)
            {
                string text = contents[i] != null ? contents[i].text ?? string.Empty : string.Empty;
                Texture image = contents[i] != null ? contents[i].image : null;
                string imageName = image != null ? GUI.ImageName(image) : string.Empty;
                keys[i] = text.Length > 0 || image == null ? text : image.name;
                items[i] = GUI.Show(text) + (text.Length > 0 && imageName.Length > 0 ? " " : string.Empty) + imageName;
            }
            selected = Choose(selected, keys);
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = Mark(items[i], i == selected);
            }
            GUI.Record("grid: " + string.Join(" | ", items));
            return selected;
        }

        /// <summary>
        /// The returned option carries no value, so this width and the other sizes below are
        /// ignored, unlike Unity.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption();
        }

        /// <summary>The index of the first item that takes a queued click, else selected.</summary>
        private static int Choose(int selected, string[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (GUI.TakeClick(keys[i]))
                {
                    return i;
                }
            }
            return selected;
        }

        private static string Mark(string item, bool selected)
        {
            return selected ? "*" + item + "*" : item;
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public sealed class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> m_styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUIStyle box
        {
            get { return GetStyle("box"); }
        }

        public GUIStyle button
        {
            get { return GetStyle("button"); }
        }

        public GUIStyle label
        {
            get { return GetStyle("label"); }
        }

        public GUIStyle textField
        {
            get { return GetStyle("textfield"); }
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!m_styles.TryGetValue(styleName ?? string.Empty, out style))
            {
                style = new GUIStyle(styleName ?? string.Empty);
                m_styles[style.name] = style;
            }
            return style;
        }
    }

    public sealed class GUIStyle
    {
        private string m_name;
        private float m_fixedHeight;
        private float m_fixedWidth;
        private Font m_font;

        internal GUIStyle(string name)
        {
            m_name = name;
        }

        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public float fixedHeight
        {
            get { return m_fixedHeight; }
            set { m_fixedHeight = value; }
        }

        public float fixedWidth
        {
            get { return m_fixedWidth; }
            set { m_fixedWidth = value; }
        }

        public Font font
        {
            get { return m_font; }
            set { m_font = value; }
        }
    }

    public class GUIContent
    {
        private string m_text = string.Empty;
        private Texture m_image;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public GUIContent(Texture image)
        {
            m_image = image;
        }

        public GUIContent(string text, Texture image)
        {
            this.text = text;
            m_image = image;
        }

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public Texture image
        {
            get { return m_image; }
            set { m_image = value; }
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8
    }

    public sealed class Event
    {
        internal static Event s_current;
        private readonly EventType m_type;
        private readonly KeyCode m_keyCode;

        internal Event(EventType type, KeyCode keyCode)
        {
            m_type = type;
            m_keyCode = keyCode;
        }

        public static Event current
        {
            get { return s_current; }
        }

        public EventType type
        {
            get { return m_type; }
        }

        public KeyCode keyCode
        {
            get { return m_keyCode; }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    public sealed class TouchScreenKeyboard
    {
        private string m_text;

        private TouchScreenKeyboard(string text)
        {
            m_text = text;
        }

        /// <summary>
        /// Unlike Unity, no on-screen keyboard opens; the object only holds the text, and the
        /// keyboard type and the flags are ignored.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            return new TouchScreenKeyboard(text);
        }

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}

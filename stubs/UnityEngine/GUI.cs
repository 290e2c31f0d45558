// Stand-in for the Unity 4 engine: the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, TextEditor ...).
// Nothing is drawn. Controls answer from Event.current, whose mousePosition is kept in the local space of
// GUI.matrix and of the open groups/scroll views, as in Unity. Text is measured from its length and font size.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum FocusType { Native, Keyboard, Passive }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left; this.right = right; this.top = top; this.bottom = bottom;
        }
    }

    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }

        // A Unicode font: every printable character is there.
        public bool HasCharacter(char c) { return !char.IsControl(c); }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }

        internal void CopyFrom(GUIStyleState o)
        {
            background = o.background;
            textColor = o.textColor;
        }
    }

    public class GUIStyle
    {
        // normal, hover, active, focused, onNormal, onHover, onActive, onFocused
        readonly GUIStyleState[] m_States = new GUIStyleState[8];

        public GUIStyle()
        {
            for (int i = 0; i < m_States.Length; i++)
                m_States[i] = new GUIStyleState();
        }

        public GUIStyle(GUIStyle other) : this()
        {
            name = other.name;
            for (int i = 0; i < m_States.Length; i++)
                m_States[i].CopyFrom(other.m_States[i]);
            border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            font = other.font;
            fontSize = other.fontSize;
            alignment = other.alignment;
            stretchWidth = other.stretchWidth;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        public string name { get; set; } = "";
        // The getters give the live state; the setters copy, as in Unity.
        public GUIStyleState normal { get { return m_States[0]; } set { m_States[0].CopyFrom(value); } }
        public GUIStyleState hover { get { return m_States[1]; } set { m_States[1].CopyFrom(value); } }
        public GUIStyleState active { get { return m_States[2]; } set { m_States[2].CopyFrom(value); } }
        public GUIStyleState focused { get { return m_States[3]; } set { m_States[3].CopyFrom(value); } }
        public GUIStyleState onNormal { get { return m_States[4]; } set { m_States[4].CopyFrom(value); } }
        public GUIStyleState onHover { get { return m_States[5]; } set { m_States[5].CopyFrom(value); } }
        public GUIStyleState onActive { get { return m_States[6]; } set { m_States[6].CopyFrom(value); } }
        public GUIStyleState onFocused { get { return m_States[7]; } set { m_States[7].CopyFrom(value); } }
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public bool stretchWidth { get; set; } = true;
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        // Glyph metrics of the stand-in: half the font size wide, 1.2 times it high (12 when unset).
        internal float CharWidth { get { return (fontSize > 0 ? fontSize : 12) * 0.5f; } }
        internal float LineHeight { get { return (fontSize > 0 ? fontSize : 12) * 1.2f; } }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines)
                longest = Mathf.Max(longest, l.Length);
            float w = longest * CharWidth, h = lines.Length * LineHeight;
            if (content.image != null)
            {
                w += content.image.width;
                h = Mathf.Max(h, content.image.height);
            }
            w += padding.horizontal;
            h += padding.vertical;
            return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : h);
        }

        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }

        public void Draw(Rect position, GUIContent content, int controlID, bool on) { }
    }

    public sealed class GUISettings
    {
        public bool doubleClickSelectsWord { get; set; } = true;
        public bool tripleClickSelectsLine { get; set; } = true;
    }

    public sealed class GUISkin : ScriptableObject
    {
        static readonly string[] s_Names = { "box", "button", "toggle", "label", "textfield", "textarea", "window", "horizontalscrollbar", "verticalscrollbar" };

        public Font font { get; set; } = new Font("Arial");
        public GUIStyle box { get; set; } = Named(0);
        public GUIStyle button { get; set; } = Named(1);
        public GUIStyle toggle { get; set; } = Named(2);
        public GUIStyle label { get; set; } = Named(3);
        public GUIStyle textField { get; set; } = Named(4);
        public GUIStyle textArea { get; set; } = Named(5);
        public GUIStyle window { get; set; } = Named(6);
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = s_Names[7], fixedHeight = 15 };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = s_Names[8], fixedWidth = 15 };
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
        public GUISettings settings { get; } = new GUISettings();

        static GUIStyle Named(int i) { return new GUIStyle { name = s_Names[i] }; }

        // Built-in styles by their fixed names, then custom styles by their own; case does not matter.
        public GUIStyle FindStyle(string styleName)
        {
            GUIStyle[] builtIn = { box, button, toggle, label, textField, textArea, window, horizontalScrollbar, verticalScrollbar };
            for (int i = 0; i < builtIn.Length; i++)
                if (string.Equals(s_Names[i], styleName, System.StringComparison.OrdinalIgnoreCase))
                    return builtIn[i];
            if (customStyles != null)
                foreach (GUIStyle s in customStyles)
                    if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase))
                        return s;
            return null;
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null)
                return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle();
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly bool isWidth;
        internal readonly float value;

        internal GUILayoutOption(bool isWidth, float value)
        {
            this.isWidth = isWidth;
            this.value = value;
        }
    }

    public class GUI
    {
        struct Clip
        {
            public Vector2 offset;
            public Rect rect;
        }

        static readonly Rect s_NoClip = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
        static readonly List<Clip> s_Clips = new List<Clip>();
        static GUISkin s_Skin, s_DefaultSkin;
        static Matrix4x4 s_Matrix = Matrix4x4.identity;
        static Event s_Event;
        // s_Screen: the event's mouse as the engine gave it; s_Root: after the inverse matrix;
        // s_Offset/s_ClipRect: origin and visible rect of the innermost group, in root space.
        static Vector2 s_Screen, s_Root, s_Written, s_Offset;
        static Rect s_ClipRect = s_NoClip;
        static bool s_DragVertical;

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null)
                {
                    if (s_DefaultSkin == null)
                    {
                        s_DefaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                        s_DefaultSkin.name = "GameSkin";
                    }
                    s_Skin = s_DefaultSkin;
                }
                return s_Skin;
            }
            set { s_Skin = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_Matrix; }
            set
            {
                Current();
                s_Matrix = value;
                Apply();
            }
        }

        internal static Vector2 LocalMouse { get { return s_Root - s_Offset; } }
        internal static Vector2 Origin { get { return s_Offset; } }

        // The current event, with its mouse mapped into the local space. A new event object clears
        // the group and layout stacks and the control ids; a mouse position that someone else
        // changed is taken as a new screen position.
        internal static Event Current()
        {
            Event e = Event.current;
            if (e == null)
                return null;
            if (!ReferenceEquals(e, s_Event))
            {
                s_Event = e;
                ResetStacks();
                s_Screen = e.mousePosition;
                Apply();
            }
            else if (e.mousePosition != s_Written)
            {
                s_Screen = e.mousePosition;
                Apply();
            }
            return e;
        }

        static void ResetStacks()
        {
            s_Clips.Clear();
            s_Offset = Vector2.zero;
            s_ClipRect = s_NoClip;
            GUILayout.Reset();
            GUIUtility.ResetIds();
        }

        static void Apply()
        {
            if (s_Event == null || !ReferenceEquals(s_Event, Event.current))
                return;
            Vector3 p = s_Matrix.inverse.MultiplyPoint3x4(new Vector3(s_Screen.x, s_Screen.y, 0f));
            s_Root = new Vector2(p.x, p.y);
            s_Written = s_Root - s_Offset;
            s_Event.mousePosition = s_Written;
        }

        // Mouse inside r (local coordinates) and inside every enclosing group.
        internal static bool Hit(Rect r)
        {
            return r.Contains(LocalMouse) && s_ClipRect.Contains(s_Root);
        }

        static void PushClip(Rect r, Vector2 inner)
        {
            Current();
            s_Clips.Add(new Clip { offset = s_Offset, rect = s_ClipRect });
            float x = r.x + s_Offset.x, y = r.y + s_Offset.y;
            float x0 = Mathf.Max(x, s_ClipRect.xMin), y0 = Mathf.Max(y, s_ClipRect.yMin);
            float x1 = Mathf.Min(x + r.width, s_ClipRect.xMax), y1 = Mathf.Min(y + r.height, s_ClipRect.yMax);
            s_ClipRect = new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
            s_Offset = new Vector2(x + inner.x, y + inner.y);
            Apply();
        }

        static void PopClip()
        {
            Current();
            if (s_Clips.Count == 0)
            {
                Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing.");
                return;
            }
            Clip c = s_Clips[s_Clips.Count - 1];
            s_Clips.RemoveAt(s_Clips.Count - 1);
            s_Offset = c.offset;
            s_ClipRect = c.rect;
            Apply();
        }

        // Button behaviour: a press inside takes the hot control; a release inside clicks.
        internal static bool Click(Rect r, int id)
        {
            Event e = Current();
            if (e == null || !enabled)
                return false;
            if (e.type == EventType.MouseDown && Hit(r))
            {
                GUIUtility.hotControl = id;
                e.Use();
            }
            else if (e.type == EventType.MouseUp)
            {
                bool mine = GUIUtility.hotControl == id;
                if (mine)
                    GUIUtility.hotControl = 0;
                if ((mine || GUIUtility.hotControl == 0) && Hit(r))
                {
                    e.Use();
                    changed = true;
                    return true;
                }
                if (mine)
                    e.Use();
            }
            return false;
        }

        public static void BeginGroup(Rect position) { PushClip(position, Vector2.zero); }

        public static void EndGroup() { PopClip(); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return BeginScrollView(position, scrollPosition, viewRect, false, false);
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Event e = Current();
            int id = GUIUtility.GetControlID(FocusType.Passive);
            float bw = skin.verticalScrollbar.fixedWidth, bh = skin.horizontalScrollbar.fixedHeight;
            bool v = alwaysShowVertical || viewRect.height > position.height;
            bool h = alwaysShowHorizontal || viewRect.width > position.width - (v ? bw : 0f);
            if (h && !v)
                v = viewRect.height > position.height - bh;
            float visW = position.width - (v ? bw : 0f), visH = position.height - (h ? bh : 0f);
            if (e != null && enabled)
            {
                if (e.type == EventType.ScrollWheel && Hit(position))
                {
                    scrollPosition += e.delta * 20f;
                    e.Use();
                }
                else if (e.type == EventType.MouseDown
                    && ((s_DragVertical = v && Hit(new Rect(position.x + visW, position.y, bw, visH)))
                        || h && Hit(new Rect(position.x, position.y + visH, visW, bh))))
                    GUIUtility.hotControl = id;
                if (GUIUtility.hotControl == id && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag))
                {
                    // The thumb centres on the mouse.
                    if (s_DragVertical)
                        scrollPosition.y = (LocalMouse.y - position.y) / visH * viewRect.height - visH * 0.5f;
                    else
                        scrollPosition.x = (LocalMouse.x - position.x) / visW * viewRect.width - visW * 0.5f;
                    e.Use();
                }
                else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                    e.Use();
                }
            }
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - visW));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - visH));
            PushClip(new Rect(position.x, position.y, visW, visH), new Vector2(-scrollPosition.x - viewRect.x, -scrollPosition.y - viewRect.y));
            return scrollPosition;
        }

        public static void EndScrollView() { PopClip(); }

        public static void Label(Rect position, string text) { }

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static void Box(Rect position, string text) { }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }

        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return Click(position, GUIUtility.GetControlID(FocusType.Native));
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true) { }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true) { }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            return Slider(position, value, leftValue, rightValue, true);
        }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
        {
            return Slider(position, value, topValue, bottomValue, false);
        }

        // A press inside takes the hot control; press and drag set the value from the mouse.
        static float Slider(Rect r, float value, float start, float end, bool horizontal)
        {
            int id = GUIUtility.GetControlID(FocusType.Native);
            Event e = Current();
            if (e != null && enabled)
            {
                if (e.type == EventType.MouseDown && Hit(r))
                    GUIUtility.hotControl = id;
                if (GUIUtility.hotControl == id && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag))
                {
                    float len = horizontal ? r.width : r.height;
                    float t = len > 0f ? (horizontal ? LocalMouse.x - r.x : LocalMouse.y - r.y) / len : 0f;
                    float nv = start + (end - start) * Mathf.Clamp01(t);
                    if (nv != value)
                        changed = true;
                    value = nv;
                    e.Use();
                }
                else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
                {
                    GUIUtility.hotControl = 0;
                    e.Use();
                }
            }
            return Mathf.Clamp(value, Mathf.Min(start, end), Mathf.Max(start, end));
        }
    }

    public class GUILayout
    {
        sealed class Group
        {
            public Rect rect;
            public bool horizontal, scroll;
            public float cursor, extent, fixedW = float.NaN, fixedH = float.NaN;
            public int scrollId;
        }

        static readonly List<Group> s_Groups = new List<Group>();
        static readonly Dictionary<int, Vector2> s_ScrollContent = new Dictionary<int, Vector2>();
        internal static Rect s_LastRect;

        internal static void Reset() { s_Groups.Clear(); }

        // Innermost group; outside any area the whole screen is one vertical group.
        static Group Top()
        {
            GUI.Current();
            if (s_Groups.Count == 0)
                s_Groups.Add(new Group { rect = new Rect(0, 0, Screen.width, Screen.height) });
            return s_Groups[s_Groups.Count - 1];
        }

        static Group Pop()
        {
            Group g = Top();
            s_Groups.RemoveAt(s_Groups.Count - 1);
            return g;
        }

        static float Opt(GUILayoutOption[] options, bool width)
        {
            if (options != null)
                foreach (GUILayoutOption o in options)
                    if (o.isWidth == width)
                        return o.value;
            return float.NaN;
        }

        // Takes the next w x h along the group's direction.
        static Rect Place(Group g, float w, float h)
        {
            // Each rect is handed out in the same event in which the control is called, by moving
            // the group's cursor. Unity works in two passes instead: every control is measured in
            // the Layout event, and the solved rects are given out in the events that follow.
            Rect r = g.horizontal ? new Rect(g.rect.x + g.cursor, g.rect.y, w, h) : new Rect(g.rect.x, g.rect.y + g.cursor, w, h);
            g.cursor += g.horizontal ? w : h;
            g.extent = Mathf.Max(g.extent, g.horizontal ? h : w);
            return s_LastRect = r;
        }

        static Rect Available(Group g)
        {
            return g.horizontal
                ? new Rect(g.rect.x + g.cursor, g.rect.y, g.rect.width - g.cursor, g.rect.height)
                : new Rect(g.rect.x, g.rect.y + g.cursor, g.rect.width, g.rect.height - g.cursor);
        }

        // Size from the options, else from the style; stretching styles fill a vertical group's width.
        static Rect GetRect(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            Group g = Top();
            Vector2 size = style.CalcSize(content);
            float w = Opt(options, true), h = Opt(options, false);
            if (float.IsNaN(w))
                w = !g.horizontal && style.stretchWidth && style.fixedWidth <= 0f ? g.rect.width : size.x;
            return Place(g, w, float.IsNaN(h) ? size.y : h);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }

        public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

        public static void Space(float pixels) { Top().cursor += pixels; }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GetRect(new GUIContent(text), style, options); }

        public static void Box(string text, params GUILayoutOption[] options) { GetRect(new GUIContent(text), GUI.skin.box, options); }

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(new GUIContent(text), options); }

        public static bool Button(Texture image, params GUILayoutOption[] options) { return Button(new GUIContent(image), options); }

        public static bool Button(GUIContent content, params GUILayoutOption[] options)
        {
            return GUI.Button(GetRect(content, GUI.skin.button, options), content, GUI.skin.button);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            Rect r = GetRect(new GUIContent(text), GUI.skin.toggle, options);
            return GUI.Click(r, GUIUtility.GetControlID(FocusType.Native)) ? !value : value;
        }

        // Cells of equal size, xCount per row; a click in a cell selects it.
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            Group g = Top();
            int n = texts.Length, cols = Mathf.Max(1, xCount), rows = Mathf.Max(1, (n + cols - 1) / cols);
            Vector2 cell = Vector2.zero;
            foreach (string t in texts)
            {
                Vector2 s = GUI.skin.button.CalcSize(new GUIContent(t));
                cell = new Vector2(Mathf.Max(cell.x, s.x), Mathf.Max(cell.y, s.y));
            }
            float w = Opt(options, true), h = Opt(options, false);
            if (float.IsNaN(w))
                w = g.horizontal ? cell.x * cols : g.rect.width;
            if (float.IsNaN(h))
                h = cell.y * rows;
            Rect r = Place(g, w, h);
            if (GUI.Click(r, GUIUtility.GetControlID(FocusType.Native)) && n > 0)
            {
                int col = Mathf.Clamp((int)((GUI.LocalMouse.x - r.x) * cols / w), 0, cols - 1);
                int row = Mathf.Clamp((int)((GUI.LocalMouse.y - r.y) * rows / h), 0, rows - 1);
                if (row * cols + col < n)
                    selected = row * cols + col;
            }
            return selected;
        }

        public static void BeginArea(Rect screenRect)
        {
            GUI.BeginGroup(screenRect);
            Top();
            s_Groups.Add(new Group { rect = new Rect(0, 0, screenRect.width, screenRect.height) });
        }

        public static void EndArea()
        {
            Pop();
            GUI.EndGroup();
        }

        public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, options); }

        public static void EndVertical() { End(); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, options); }

        public static void EndHorizontal() { End(); }

        static void Begin(bool horizontal, GUILayoutOption[] options)
        {
            Group g = new Group { horizontal = horizontal, fixedW = Opt(options, true), fixedH = Opt(options, false) };
            g.rect = Available(Top());
            if (!float.IsNaN(g.fixedW))
                g.rect.width = g.fixedW;
            if (!float.IsNaN(g.fixedH))
                g.rect.height = g.fixedH;
            s_Groups.Add(g);
        }

        // The closed group takes its used size in its parent.
        static void End()
        {
            Group g = Pop();
            float w = g.horizontal ? g.cursor : g.extent, h = g.horizontal ? g.extent : g.cursor;
            Place(Top(), float.IsNaN(g.fixedW) ? w : g.fixedW, float.IsNaN(g.fixedH) ? h : g.fixedH);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition, false, false, options);
        }

        // Fills the rest of the group unless sized by options; the content size is the one laid out
        // by the previous pass of the same control.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            Group p = Top();
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Rect a = Available(p);
            float w = Opt(options, true), h = Opt(options, false);
            Rect r = Place(p, float.IsNaN(w) ? a.width : w, float.IsNaN(h) ? a.height : h);
            Vector2 content;
            s_ScrollContent.TryGetValue(id, out content);
            bool v = alwaysShowVertical || content.y > r.height;
            scrollPosition = GUI.BeginScrollView(r, scrollPosition, new Rect(0, 0, content.x, content.y), alwaysShowHorizontal, alwaysShowVertical);
            float bw = v ? GUI.skin.verticalScrollbar.fixedWidth : 0f;
            s_Groups.Add(new Group { rect = new Rect(0, 0, r.width - bw, r.height), scroll = true, scrollId = id });
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            Group g = Pop();
            if (g.scroll)
                s_ScrollContent[g.scrollId] = new Vector2(g.extent, g.cursor);
            GUI.EndScrollView();
        }
    }

    public class GUILayoutUtility
    {
        // The rect that GUILayout gave the last control or closed group (local coordinates).
        public static Rect GetLastRect() { return GUILayout.s_LastRect; }
    }

    public class GUIUtility
    {
        static int s_LastId;
        static readonly Dictionary<int, object> s_States = new Dictionary<int, object>();

        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }

        internal static void ResetIds() { s_LastId = 0; }

        // A fresh engine (Engine.Reset): no control holds the keyboard or the mouse, no state objects.
        internal static void Reset() { hotControl = keyboardControl = 0; s_States.Clear(); }

        // Ids count up from 1 within one OnGUI pass, so the same control gets the same id every event.
        public static int GetControlID(FocusType focus) { return ++s_LastId; }

        /// <summary>
        /// Both the hint and the focus type are ignored, so this overload counts up exactly like
        /// the one above. Unity takes both into account when it hands out ids.
        /// </summary>
        public static int GetControlID(int hint, FocusType focus) { return ++s_LastId; }

        /// <summary>
        /// The rect is ignored here as well, so the result is simply the next number in the pass.
        /// </summary>
        public static int GetControlID(FocusType focus, Rect position) { return ++s_LastId; }

        public static object GetStateObject(System.Type t, int controlID)
        {
            object o;
            if (!s_States.TryGetValue(controlID, out o) || o.GetType() != t)
                s_States[controlID] = o = System.Activator.CreateInstance(t);
            return o;
        }

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x + GUI.Origin.x, pivotPoint.y + GUI.Origin.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one)
                * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    // Text editing state of a text field: pos is the cursor, selectPos the other end of the selection.
    public class TextEditor
    {
        public enum DblClickSnapping : byte { WORDS, PARAGRAPHS }

        public GUIContent content = new GUIContent();
        public GUIStyle style = new GUIStyle();
        public Rect position;
        public bool multiline;
        public int controlID;
        public int pos;
        public int selectPos;

        /// <summary>
        /// Copy, cut and paste in HandleKeyEvent go only through this static string, shared by all
        /// editors. Unity's TextEditor uses the system clipboard instead.
        /// </summary>
        static string s_Clipboard = "";
        DblClickSnapping m_Snap;
        bool m_WholeWords;
        string m_OldText = "";
        int m_OldPos, m_OldSelectPos;

        string Text { get { return content.text ?? ""; } }
        int SelMin { get { return Mathf.Min(pos, selectPos); } }
        int SelMax { get { return Mathf.Max(pos, selectPos); } }
        string Selected { get { return Text.Substring(SelMin, SelMax - SelMin); } }

        public void SaveBackup()
        {
            m_OldText = Text;
            m_OldPos = pos;
            m_OldSelectPos = selectPos;
        }

        public void ClampPos()
        {
            pos = Mathf.Clamp(pos, 0, Text.Length);
            selectPos = Mathf.Clamp(selectPos, 0, Text.Length);
        }

        public void OnFocus()
        {
            if (multiline)
                pos = selectPos = 0;
            else
                SelectAll();
        }

        public void SelectAll()
        {
            selectPos = 0;
            pos = Text.Length;
        }

        public void SelectNone() { selectPos = pos; }

        public void DrawCursor(string text) { }

        public void DblClickSnap(DblClickSnapping snapping) { m_Snap = snapping; }

        public void MouseDragSelectsWholeWords(bool on) { m_WholeWords = on; }

        public void MoveCursorToPosition(Vector2 cursorPosition)
        {
            pos = IndexAt(cursorPosition);
            Event e = Event.current;
            if (e == null || !e.shift)
                selectPos = pos;
        }

        public void SelectToPosition(Vector2 cursorPosition)
        {
            pos = IndexAt(cursorPosition);
            if (m_WholeWords)
            {
                bool words = m_Snap == DblClickSnapping.WORDS;
                pos = pos < selectPos ? (words ? WordStart(pos) : LineStart(pos)) : (words ? WordEnd(pos) : LineEnd(pos));
            }
        }

        public void SelectCurrentWord()
        {
            selectPos = WordStart(pos);
            pos = WordEnd(pos);
        }

        public void SelectCurrentParagraph()
        {
            selectPos = LineStart(pos);
            pos = LineEnd(pos);
        }

        public void Insert(char c) { ReplaceSelection(c.ToString()); }

        public void ReplaceSelection(string replace)
        {
            int a = SelMin;
            content.text = Text.Substring(0, a) + replace + Text.Substring(SelMax);
            pos = selectPos = a + replace.Length;
        }

        // Editing and cursor keys; typed characters are left to the caller (returns false).
        public bool HandleKeyEvent(Event e)
        {
            bool sel = pos != selectPos, shift = e.shift, ctrl = e.control;
            switch (e.keyCode)
            {
                case KeyCode.Backspace:
                    if (!sel && pos > 0)
                        selectPos = pos - 1;
                    ReplaceSelection("");
                    return true;
                case KeyCode.Delete:
                    if (!sel && pos < Text.Length)
                        selectPos = pos + 1;
                    ReplaceSelection("");
                    return true;
                case KeyCode.LeftArrow: Move(sel && !shift ? SelMin : pos - 1, shift); return true;
                case KeyCode.RightArrow: Move(sel && !shift ? SelMax : pos + 1, shift); return true;
                case KeyCode.Home: Move(multiline ? LineStart(pos) : 0, shift); return true;
                case KeyCode.End: Move(multiline ? LineEnd(pos) : Text.Length, shift); return true;
                case KeyCode.UpArrow: Move(multiline ? LineMove(-1) : 0, shift); return true;
                case KeyCode.DownArrow: Move(multiline ? LineMove(1) : Text.Length, shift); return true;
            }
            if (!ctrl)
                return false;
            switch (e.keyCode)
            {
                case KeyCode.A: SelectAll(); return true;
                case KeyCode.C: s_Clipboard = Selected; return true;
                case KeyCode.X: s_Clipboard = Selected; ReplaceSelection(""); return true;
                case KeyCode.V: ReplaceSelection(s_Clipboard); return true;
                case KeyCode.Z:
                    content.text = m_OldText;
                    pos = m_OldPos;
                    selectPos = m_OldSelectPos;
                    return true;
            }
            return false;
        }

        void Move(int p, bool extend)
        {
            pos = Mathf.Clamp(p, 0, Text.Length);
            if (!extend)
                selectPos = pos;
        }

        static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }

        int WordStart(int i)
        {
            while (i > 0 && IsWordChar(Text[i - 1]))
                i--;
            return i;
        }

        int WordEnd(int i)
        {
            while (i < Text.Length && IsWordChar(Text[i]))
                i++;
            return i;
        }

        int LineStart(int i) { return i <= 0 ? 0 : Text.LastIndexOf('\n', i - 1) + 1; }

        int LineEnd(int i)
        {
            int n = Text.IndexOf('\n', Mathf.Min(i, Text.Length));
            return n < 0 ? Text.Length : n;
        }

        // Same column on the line above (-1) or below (+1).
        int LineMove(int dir)
        {
            int start = LineStart(pos), col = pos - start;
            if (dir < 0)
                return start == 0 ? 0 : Mathf.Min(LineStart(start - 1) + col, start - 1);
            int end = LineEnd(pos);
            return end >= Text.Length ? Text.Length : Mathf.Min(end + 1 + col, LineEnd(end + 1));
        }

        // Character index under a point, with the style's glyph metrics (left-aligned text).
        int IndexAt(Vector2 p)
        {
            GUIStyle s = style ?? new GUIStyle();
            string[] lines = Text.Split('\n');
            int line = Mathf.Clamp(Mathf.FloorToInt((p.y - position.y - s.padding.top) / s.LineHeight), 0, lines.Length - 1);
            int start = 0;
            for (int i = 0; i < line; i++)
                start += lines[i].Length + 1;
            return start + Mathf.Clamp(Mathf.RoundToInt((p.x - position.x - s.padding.left) / s.CharWidth), 0, lines[line].Length);
        }
    }
}

// Plain stand-in for the Unity engine API: immediate-mode GUI (GUI, Event, GUIContent, GUIStyle, GUISkin) that records what each Repaint draws.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>
        /// Not Unity API: one record per control drawn during a Repaint.
        /// </summary>
        public class DrawRecord
        {
            public string Kind;
            public Rect Rect;
            public string Text;
            public string Tooltip;
            /// <summary>
            /// The content's image and the style's normal background (e.g. a pressed toggle's), or null.
            /// </summary>
            public string Image;
            public string Background;

            public override string ToString() { return Kind + " " + Rect + " \"" + Text + "\"" + (Image != null && Image != Text ? " image \"" + Image + "\"" : string.Empty); }
        }

        /// <summary>
        /// Not Unity API: what the current Repaint drew, in order; cleared by the host with clearDrawn.
        /// </summary>
        public static readonly List<DrawRecord> Drawn = new List<DrawRecord>();

        private static GUISkin sSkin;

        /// <summary>
        /// These colours are only stored. In Unity they tint the controls drawn after them; here no
        /// drawing or DrawRecord uses them.
        /// </summary>
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static string tooltip { get; set; } = string.Empty;

        public static GUISkin skin
        {
            get { return sSkin ?? (sSkin = new GUISkin()); }
            set { sSkin = value; }
        }

        // Host side, not Unity API.

        public static void clearDrawn() { Drawn.Clear(); }

        /// <summary>
        /// Starts an OnGUI pass: the tooltip is cleared and set again by the controls under the mouse.
        /// </summary>
        public static void beginPass() { tooltip = string.Empty; }

        internal static void reset()
        {
            Drawn.Clear();
            tooltip = string.Empty;
            color = Color.white;
            backgroundColor = Color.white;
            contentColor = Color.white;
            enabled = true;
            sSkin = null;
        }

        private static bool isEvent(EventType type) { return Event.current != null && Event.current.type == type; }

        private static string textOf(GUIContent content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            return string.IsNullOrEmpty(content.text) && content.image != null ? content.image.name : content.text ?? string.Empty;
        }

        /// <summary>
        /// Records the control on Repaint and picks up its tooltip when the mouse is over it.
        /// </summary>
        private static void control(string kind, Rect position, GUIContent content, GUIStyle style)
        {
            string contentTooltip = content != null ? content.tooltip : null;
            if (!string.IsNullOrEmpty(contentTooltip) && Event.current != null && position.Contains(Event.current.mousePosition))
            {
                tooltip = contentTooltip;
            }
            if (isEvent(EventType.Repaint))
            {
                Drawn.Add(new DrawRecord { Kind = kind, Rect = position, Text = textOf(content), Tooltip = contentTooltip ?? string.Empty,
                                       Image = content != null && content.image != null ? content.image.name : null, Background = style != null && style.normal.background != null ? style.normal.background.name : null });
            }
        }

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), skin.label); }
        public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { control("label", position, content, style); }

        public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
        public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), skin.button); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }

        /// <summary>
        /// True for a mouse-down event inside the rect; the event is then used, so a click counts once.
        /// </summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            control("button", position, content, style);
            if (enabled && isEvent(EventType.MouseDown) && position.Contains(Event.current.mousePosition))
            {
                Event.current.Use();
                return true;
            }
            return false;
        }

        public static string TextArea(Rect position, string text) { return TextArea(position, text, skin.textArea); }

        /// <summary>
        /// Unity returns the text as edited by keyboard input; this stub ignores input and always
        /// returns the text passed in.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            control("textarea", position, new GUIContent(text), style);
            return text;
        }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

        /// <summary>
        /// scaleMode is ignored and the record keeps the full rect, whereas Unity fits or crops the
        /// image for ScaleToFit and ScaleAndCrop.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            if (isEvent(EventType.Repaint))
            {
                Drawn.Add(new DrawRecord { Kind = "texture", Rect = position, Text = image != null ? image.name : string.Empty, Tooltip = string.Empty });
            }
        }
    }

    public enum EventType
    {
        MouseDown,
        MouseUp,
        MouseMove,
        MouseDrag,
        KeyDown,
        KeyUp,
        ScrollWheel,
        Repaint,
        Layout,
        Used,
        Ignore
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }

        /// <summary>
        /// GUI coordinates: origin top-left, y down.
        /// </summary>
        public Vector2 mousePosition { get; set; }

        public int button { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }

        public void Use() { type = EventType.Used; }
    }

    public enum ScaleMode
    {
        StretchToFill,
        ScaleAndCrop,
        ScaleToFit
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum TextClipping
    {
        Overflow,
        Clip
    }

    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        public GUIContent() : this(string.Empty, null, string.Empty) { }
        public GUIContent(string text) : this(text, null, string.Empty) { }
        public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
        public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
        public GUIContent(Texture image, string tooltip) : this(string.Empty, image, tooltip) { }
        public GUIContent(string text, Texture image) : this(text, image, string.Empty) { }

        public GUIContent(string text, Texture image, string tooltip)
        {
            this.text = text;
            this.image = image;
            this.tooltip = tooltip;
        }
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        internal RectOffset copy() { return new RectOffset(left, right, top, bottom); }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState copy() { return new GUIStyleState { background = background, textColor = textColor }; }
    }

    public class GUIStyle
    {
        private const int DefaultFontSize = 14;
        private static readonly Regex RichTextTags = new Regex("</?(color|b|i|size)(=[^>]*)?>");

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public TextClipping clipping { get; set; }
        public bool richText { get; set; } = true;
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = other.normal.copy();
            hover = other.hover.copy();
            active = other.active.copy();
            focused = other.focused.copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            clipping = other.clipping;
            richText = other.richText;
            margin = other.margin.copy();
            padding = other.padding.copy();
            border = other.border.copy();
            overflow = other.overflow.copy();
        }

        private float effectiveFontSize { get { return fontSize > 0 ? fontSize : DefaultFontSize; } }

        private string[] linesOf(GUIContent content)
        {
            string text = content != null && content.text != null ? content.text : string.Empty;
            // Tags are stripped even when richText is false, whereas Unity then shows and measures
            // them as plain text.
            return RichTextTags.Replace(text, string.Empty).Split('\n');
        }

        /// <summary>
        /// An estimate: 0.55 of the font size per character of the longest line, 1.3 per line.
        /// </summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = linesOf(content);
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float width = 0.55f * effectiveFontSize * longest;
            float height = 1.3f * effectiveFontSize * lines.Length;
            if (content != null && content.image != null)
            {
                width += content.image.width;
                height = Math.Max(height, content.image.height);
            }
            return new Vector2(width + padding.horizontal, height + padding.vertical);
        }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle label { get; set; } = new GUIStyle { padding = new RectOffset(2, 2, 1, 2), wordWrap = true };
        public GUIStyle button { get; set; } = new GUIStyle { padding = new RectOffset(6, 6, 3, 3), alignment = TextAnchor.MiddleCenter };
        public GUIStyle box { get; set; } = new GUIStyle { padding = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.UpperCenter };
        public GUIStyle textArea { get; set; } = new GUIStyle { padding = new RectOffset(3, 3, 3, 3), wordWrap = true };
    }
}

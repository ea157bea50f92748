// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUIContent, GUIUtility) and the
// legacy GUI elements (GUIElement, GUIText, GUITexture, GUILayer). Nothing is painted: each control drawn in
// the OnGUI pass is recorded in GUI.Drawn at its screen rect; buttons answer the player's clicks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // One control drawn in the last OnGUI pass. ScreenRect is in GUI coordinates (top-left origin), after GUI.matrix.
    public class GUIDrawn
    {
        public string Kind;
        public string Text;
        public Rect ScreenRect;
    }

    public static class GUI
    {
        static readonly List<GUIDrawn> s_Drawn = new List<GUIDrawn>();
        static bool s_ClickUsed;

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;

        public static IReadOnlyList<GUIDrawn> Drawn
        {
            get { return s_Drawn; }
        }

        internal static void BeginFrame()
        {
            s_Drawn.Clear();
            matrix = Matrix4x4.identity;
            color = Color.white;
            s_ClickUsed = false;
        }

        static Rect Record(string kind, string text, Rect position)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(position.x, position.y, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(position.x + position.width, position.y + position.height, 0f));
            Rect screen = new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
            GUIDrawn drawn = new GUIDrawn();
            drawn.Kind = kind;
            drawn.Text = text ?? string.Empty;
            drawn.ScreenRect = screen;
            s_Drawn.Add(drawn);
            return screen;
        }

        // Screen pixels (bottom-left origin) to GUI coordinates (top-left origin).
        static Vector2 ToGUI(Vector3 screen)
        {
            return new Vector2(screen.x, Screen.height - screen.y);
        }

        public static void Label(Rect position, string text) { Record("Label", text, position); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, position); }
        public static void Label(Rect position, GUIContent content) { Record("Label", content != null ? content.text : null, position); }
        public static void Label(Rect position, Texture image) { DrawTexture(position, image); }

        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text, position); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("Box", content != null ? content.text : null, position); }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", image != null ? image.name : null, position);
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, text, null);
        }

        // True when the mouse button went up this frame and both the press and the release were inside the
        // button; the first button drawn that takes a click uses it up.
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Rect screen = Record("Button", text, position);
            if (s_ClickUsed || !Input.GetMouseButtonUp(0))
            {
                return false;
            }
            if (!screen.Contains(ToGUI(Input.MouseDownPosition)) || !screen.Contains(ToGUI(Input.mousePosition)))
            {
                return false;
            }
            s_ClickUsed = true;
            return true;
        }

        // The text plus what was typed this frame (a backspace removes a character), at most maxLength long.
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string result = text ?? string.Empty;
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (result.Length > 0)
                    {
                        result = result.Substring(0, result.Length - 1);
                    }
                }
                else if (c != '\n' && c != '\r' && (maxLength < 0 || result.Length < maxLength))
                {
                    result += c;
                }
            }
            Record("TextField", result, position);
            return result;
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                       * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one)
                       * GUI.matrix;
        }
    }

    public class GUIContent
    {
        public string text = string.Empty;
        public Texture image;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public float fixedWidth;
        public float fixedHeight;

        // Size of the content in this style: the fixed size where set, else from the text
        // (0.6 x font size per character, 1.2 x font size per line; the default font size is 13).
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content != null && content.text != null ? content.text : string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float size = fontSize > 0 ? fontSize : 13f;
            return new Vector2(fixedWidth > 0f ? fixedWidth : longest * size * 0.6f,
                               fixedHeight > 0f ? fixedHeight : lines.Length * size * 1.2f);
        }
    }

    // A 2D element placed in viewport coordinates by its transform's x/y (z orders them, higher on top).
    public class GUIElement : Behaviour
    {
        public bool HitTest(Vector3 screenPosition)
        {
            return GetScreenRect().Contains(screenPosition);
        }

        // Screen pixels, bottom-left origin.
        public virtual Rect GetScreenRect()
        {
            return new Rect(0f, 0f, 0f, 0f);
        }
    }

    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        // The transform's scale is a fraction of the screen, centred on its position; pixelInset adds pixels.
        public override Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = s.x * Screen.width, h = s.y * Screen.height;
            return new Rect(p.x * Screen.width - w * 0.5f + pixelInset.x, p.y * Screen.height - h * 0.5f + pixelInset.y,
                            w + pixelInset.width, h + pixelInset.height);
        }
    }

    public class GUIText : GUIElement
    {
        public string text = string.Empty;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public Vector2 pixelOffset;
        public int fontSize;

        // Text box (0.6 x font size per character, 1.2 x font size per line; default font size 16) at the anchor.
        public override Rect GetScreenRect()
        {
            string[] lines = (text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float size = fontSize > 0 ? fontSize : 16f;
            float w = longest * size * 0.6f, h = lines.Length * size * 1.2f;
            int column = (int)anchor % 3, row = (int)anchor / 3;
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelOffset.x - w * column * 0.5f,
                            p.y * Screen.height + pixelOffset.y - h + h * row * 0.5f, w, h);
        }
    }

    // On a camera: finds the GUI element under a screen point.
    public class GUILayer : Behaviour
    {
        public GUIElement HitTest(Vector3 screenPosition)
        {
            GUIElement top = null;
            foreach (GUIElement element in FindObjectsOfType<GUIElement>())
            {
                if (element.enabled && element.gameObject.activeInHierarchy && element.HitTest(screenPosition)
                    && (top == null || element.transform.position.z > top.transform.position.z))
                {
                    top = element;
                }
            }
            return top;
        }
    }
}

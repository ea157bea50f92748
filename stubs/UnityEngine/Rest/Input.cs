// Stand-in for UnityEngine.Input, KeyCode, Touch, DeviceOrientation and TouchScreenKeyboard: the player's mouse,
// keys and typed text, rolled into each frame's state by the engine loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
    }

    // The on-screen keyboard device: Input.TypeText fills the open one and closes it as done.
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard Current;

        public static bool hideInput { get; set; }

        public static bool visible
        {
            get { return Current != null && Current.active; }
        }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            Current = new TouchScreenKeyboard();
            Current.text = text ?? string.Empty;
            Current.active = true;
            return Current;
        }

        internal void Type(string typed)
        {
            string result = text;
            foreach (char c in typed)
            {
                if (c == '\b')
                {
                    if (result.Length > 0)
                    {
                        result = result.Substring(0, result.Length - 1);
                    }
                }
                else if (c != '\n' && c != '\r')
                {
                    result += c;
                }
            }
            text = result;
            done = true;
            active = false;
        }
    }

    public static class Input
    {
        // What the player asked for; becomes the frame's state in NewFrame.
        static Vector3 s_NextMouse;
        static bool s_NextButton;
        static readonly List<KeyCode> s_QueuedKeys = new List<KeyCode>();
        static string s_QueuedText;

        static Vector3 s_Mouse;
        static bool s_Button, s_ButtonDown, s_ButtonUp;
        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static string s_InputString = string.Empty;

        // Where the mouse button last went down (GUI.Button needs the press and the release inside its rect).
        internal static Vector3 MouseDownPosition;

        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static string inputString { get { return s_InputString; } }
        public static int touchCount { get { return 0; } }
        public static bool multiTouchEnabled { get { return false; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }

        public static bool GetMouseButton(int button) { return button == 0 && s_Button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_ButtonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_ButtonUp; }

        // A pressed key is held for exactly one frame.
        public static bool GetKey(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException("index", "Index out of bounds.");
        }

        // Player side: mouse position (screen pixels, origin bottom-left) and button state for the next frames.
        public static void SetMouse(Vector3 screenPos, bool buttonDown)
        {
            s_NextMouse = screenPos;
            s_NextButton = buttonDown;
        }

        // Player side: the key goes down in the next frame and up in the one after.
        public static void PressKey(KeyCode key)
        {
            if (!s_QueuedKeys.Contains(key))
            {
                s_QueuedKeys.Add(key);
            }
        }

        // Player side: the text is Input.inputString in the next frame and fills an open TouchScreenKeyboard.
        public static void TypeText(string text)
        {
            s_QueuedText = (s_QueuedText ?? string.Empty) + (text ?? string.Empty);
        }

        internal static void NewFrame()
        {
            s_ButtonDown = s_NextButton && !s_Button;
            s_ButtonUp = !s_NextButton && s_Button;
            s_Button = s_NextButton;
            s_Mouse = s_NextMouse;
            if (s_ButtonDown)
            {
                MouseDownPosition = s_Mouse;
            }

            s_KeysUp = s_KeysDown;
            s_KeysDown = new HashSet<KeyCode>(s_QueuedKeys);
            s_QueuedKeys.Clear();

            string typed = s_QueuedText ?? string.Empty;
            if (s_KeysDown.Contains(KeyCode.Backspace))
            {
                typed += "\b";
            }
            if (s_KeysDown.Contains(KeyCode.Return))
            {
                typed += "\n";
            }
            s_InputString = typed;

            if (s_QueuedText != null && TouchScreenKeyboard.Current != null && TouchScreenKeyboard.Current.active)
            {
                TouchScreenKeyboard.Current.Type(s_QueuedText);
            }
            s_QueuedText = null;
        }
    }
}

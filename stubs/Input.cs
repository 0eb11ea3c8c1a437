// Stand-in for the Unity engine (no Unity on this machine): input. The host sets the pointer, the buttons and the
// touches before each frame; "down" means held now and not in the frame before.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseHeldLastFrame = new bool[3];
        private static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        private static readonly HashSet<string> buttonsHeldLastFrame = new HashSet<string>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static bool touchSupported { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return mouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseHeld[button] && !mouseHeldLastFrame[button];
        }

        /// <summary>
        /// An unknown button name just gives false here; Unity throws an ArgumentException for a
        /// button not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return buttonsHeld.Contains(buttonName) && !buttonsHeldLastFrame.Contains(buttonName);
        }

        // ------------------------------ set by the host ------------------------------

        public static void SetMouseButton(int button, bool held)
        {
            mouseHeld[button] = held;
        }

        public static void SetButton(string buttonName, bool held)
        {
            if (held)
                buttonsHeld.Add(buttonName);
            else
                buttonsHeld.Remove(buttonName);
        }

        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        internal static void EndFrame()
        {
            mouseHeld.CopyTo(mouseHeldLastFrame, 0);
            buttonsHeldLastFrame.Clear();
            buttonsHeldLastFrame.UnionWith(buttonsHeld);
        }
    }
}

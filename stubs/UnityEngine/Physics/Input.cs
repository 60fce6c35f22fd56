// Stand-in for Unity's Input (mouse and touches) and Touch: values the host sets through stand-in-only setters, read by the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
    }

    /// <summary>
    /// The host sets the mouse and touches between frames (SetMousePosition, SetMouseButton,
    /// SetTouches). A button pressed or released is reported by GetMouseButtonDown/Up until the end
    /// of the next frame that runs, then only its held state remains.
    /// </summary>
    public static class Input
    {
        static Vector3 mousePositionValue;
        static readonly bool[] held = new bool[7];
        static readonly bool[] down = new bool[7];
        static readonly bool[] up = new bool[7];
        static readonly List<Touch> touchList = new List<Touch>();

        static Input()
        {
            Host.Resetting += Reset;
            Host.EndOfFrameHooks += ClearFrameEdges;
        }

        static void Reset()
        {
            mousePositionValue = Vector3.zero;
            System.Array.Clear(held, 0, held.Length);
            ClearFrameEdges();
            touchList.Clear();
            multiTouchEnabled = true;
        }

        static void ClearFrameEdges()
        {
            System.Array.Clear(down, 0, down.Length);
            System.Array.Clear(up, 0, up.Length);
        }

        public static Vector3 mousePosition { get { return mousePositionValue; } }
        public static bool mousePresent { get { return true; } }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) { return Valid(button) && held[button]; }
        public static bool GetMouseButtonDown(int button) { return Valid(button) && down[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && up[button]; }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        static bool Valid(int button) { return button >= 0 && button < held.Length; }

        /// <summary>Stand-in only: where the mouse is, in screen pixels.</summary>
        public static void SetMousePosition(Vector3 position) { mousePositionValue = position; }

        /// <summary>Stand-in only: presses (true) or releases (false) a mouse button; a change shows as Down or Up until the end of the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (!Valid(button) || held[button] == pressed) return;
            held[button] = pressed;
            if (pressed) down[button] = true;
            else up[button] = true;
        }

        /// <summary>Stand-in only: the touches on screen now (none clears them).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            if (touches != null) touchList.AddRange(touches);
        }
    }
}

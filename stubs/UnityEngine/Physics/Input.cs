// Stand-in for Unity's Input (mouse and touches) and Touch: values the host sets through stand-in-only setters, read by the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
    }

    /// <summary>
    /// The host sets the mouse and touches between frames (SetMouseButton,
    /// SetTouches). A button pressed or released is reported by GetMouseButtonDown/Up until the end
    /// of the next frame that runs, then only its held state remains.
    /// </summary>
    public static class Input
    {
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

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) { return Valid(button) && down[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && up[button]; }

        public static int touchCount { get { return touchList.Count; } }

        static bool Valid(int button) { return button >= 0 && button < held.Length; }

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

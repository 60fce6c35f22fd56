// Stand-in for the Unity engine's player loop: the host program's side of the engine.
// Host.Frame() runs one frame (Time advances by a fixed delta); the example and the tests step frames with it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The fixed time one frame advances.</summary>
        public const float FrameDelta = 1f / 60f;

        /// <summary>Run by the libraries that advance on the frame clock (UniRx, DOTween), in this order within a frame.</summary>
        public static event Action FixedUpdateHooks;
        public static event Action UpdateHooks;
        public static event Action LateUpdateHooks;
        public static event Action EndOfFrameHooks;

        /// <summary>Raised when a component joins or leaves a GameObject (AlphaECS follows them).</summary>
        public static event Action<Component> ComponentAdded;
        public static event Action<Component> ComponentRemoved;

        /// <summary>Raised by Reset so that the libraries drop their global state.</summary>
        public static event Action Resetting;

        internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();

        internal static void RaiseComponentAdded(Component c) { ComponentAdded?.Invoke(c); }
        internal static void RaiseComponentRemoved(Component c) { ComponentRemoved?.Invoke(c); }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, then destruction.</summary>
        public static void Frame()
        {
            Time.Advance(FrameDelta);

            RunPendingStarts();
            ForEachBehaviour(b => b.InvokeMessage("FixedUpdate"));
            FixedUpdateHooks?.Invoke();
            RunPendingStarts();
            ForEachBehaviour(b => b.InvokeMessage("Update"));
            ForEachBehaviour(b => b.RunCoroutines(CoroutinePhase.Update));
            UpdateHooks?.Invoke();
            ForEachBehaviour(b => b.InvokeMessage("LateUpdate"));
            LateUpdateHooks?.Invoke();
            ForEachBehaviour(b => b.RunCoroutines(CoroutinePhase.EndOfFrame));
            EndOfFrameHooks?.Invoke();
            FlushDestroy();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>Runs frames for at least the given number of seconds of game time.</summary>
        public static void Seconds(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / FrameDelta) + 1);
        }

        /// <summary>Destroys every object and clears time and the libraries' global state: each test starts from here.</summary>
        public static void Reset()
        {
            foreach (var go in AllGameObjects.ToArray())
                if (go.transform.parent == null)
                    go.DestroyNow();
            AllGameObjects.Clear();
            PendingStart.Clear();
            pendingDestroy.Clear();
            Resetting?.Invoke();
            Time.Reset();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        static void FlushDestroy()
        {
            var due = pendingDestroy.FindAll(p => p.Key <= Time.time + 1e-5f);
            pendingDestroy.RemoveAll(p => p.Key <= Time.time + 1e-5f);
            foreach (var p in due)
                p.Value.DestroyNow();
        }

        static void RunPendingStarts()
        {
            while (PendingStart.Count > 0)
            {
                var list = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var b in list)
                    if (b && b.isActiveAndEnabled)
                        b.RunStart();
                    else if (b)
                        b.startQueued = false;
            }
        }

        static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (var go in AllGameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.ComponentsSnapshot())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && b.started && b.enabled && go.activeInHierarchy)
                        action(b);
                }
            }
        }
    }

    internal enum CoroutinePhase { Update, EndOfFrame }
}

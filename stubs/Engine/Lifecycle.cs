// Stand-in for the Unity engine: time, coroutines, the script messages (Awake, Start, Update,
// FixedUpdate, collisions) and the frame loop, plus a small entry for the host. Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Accumulator;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        /// <summary>Scaled length of the current frame (fixedDeltaTime inside a fixed step).</summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            s_Time = s_Accumulator = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_LastFrame;
        internal double m_WaitUntil = double.NegativeInfinity;
        internal Coroutine m_WaitFor;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner.m_Destroyed || owner.m_GameObject is null || !owner.m_GameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_All.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch { Finish(c); throw; }
            if (c.m_Done) return; // stopped from inside
            if (!more) { Finish(c); return; }
            c.m_LastFrame = Time.s_FrameCount;
            c.m_WaitFor = null;
            c.m_WaitUntil = double.NegativeInfinity;
            object y = c.m_Routine.Current;
            if (y is WaitForSeconds w) c.m_WaitUntil = Time.s_Time + w.m_Seconds;
            else if (y is Coroutine inner) c.m_WaitFor = inner;
            else if (y is IEnumerator nested) c.m_WaitFor = Start(c.m_Owner, nested);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            World.RemoveRef(s_All, c);
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null || c.m_Done) return;
            Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
            {
                Coroutine c = s_All[i];
                if (ReferenceEquals(c.m_Owner, owner)) { c.m_Done = true; s_All.RemoveAt(i); }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_All) c.m_Done = true;
            s_All.Clear();
        }

        /// <summary>Resumes every coroutine whose wait is over (once a frame, after Update).</summary>
        internal static void Run()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                GameObject go = c.m_Owner.m_GameObject;
                if (c.m_Owner.m_Destroyed || go is null || !go.activeInHierarchy) { Finish(c); continue; }
                if (c.m_LastFrame == Time.s_FrameCount) continue;
                if (c.m_WaitFor != null && !c.m_WaitFor.m_Done) continue;
                if (Time.s_Time + 1e-6 < c.m_WaitUntil) continue;
                Step(c);
            }
        }
    }

    /// <summary>Message methods found by name on the runtime type, public or not, base classes
    /// included (the most derived declaration first).</summary>
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Candidates = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Chosen = new Dictionary<(Type, string, Type), MethodInfo>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            MethodInfo[] result;
            if (s_Candidates.TryGetValue((type, name), out result)) return result;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract && m.GetParameters().Length <= 1) list.Add(m);
            }
            result = list.ToArray();
            s_Candidates[(type, name)] = result;
            return result;
        }

        /// <summary>The method taking one argType argument, else the one taking none.</summary>
        static MethodInfo Choose(Type type, string name, Type argType)
        {
            MethodInfo chosen;
            if (s_Chosen.TryGetValue((type, name, argType), out chosen)) return chosen;
            MethodInfo none = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (argType != null && chosen == null && ps[0].ParameterType.IsAssignableFrom(argType)) chosen = m;
            }
            if (chosen == null) chosen = none;
            s_Chosen[(type, name, argType)] = chosen;
            return chosen;
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
        }

        /// <summary>Engine message: arg is passed when the method takes it (null: no argument).</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Choose(mb.GetType(), name, arg == null ? null : arg.GetType());
            if (m == null) return;
            Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        /// <summary>SendMessage: value as the single argument when the method takes one.</summary>
        internal static void Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo one = null, none = null;
            foreach (MethodInfo m in Candidates(mb.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (one == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value)) one = m;
                }
            }
            if (one != null && (value != null || none == null)) Invoke(mb, one, new[] { value });
            else if (none != null) Invoke(mb, none, null);
        }
    }

    /// <summary>The frame loop.</summary>
    internal static class Loop
    {
        internal static void Frame(float dt)
        {
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            // Nothing caps the frame length in this stub, so one long dt runs as many fixed steps
            // as fit into it. Unity clamps the scaled frame to Time.maximumDeltaTime, which is a
            // third of a second by default.
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_Accumulator += Time.s_DeltaTime;

            while (Time.fixedDeltaTime > 0f && Time.s_Accumulator + 1e-7 >= Time.fixedDeltaTime)
            {
                Time.s_Accumulator -= Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    RunStarts();
                    foreach (MonoBehaviour mb in World.ActiveBehaviours())
                        if (mb.m_Started && World.Runnable(mb)) Messages.Call(mb, "FixedUpdate", null);
                    Physics2D.Step(Time.fixedDeltaTime);
                }
                finally { Time.s_InFixedStep = false; }
            }

            RunStarts();
            foreach (MonoBehaviour mb in World.ActiveBehaviours())
                if (mb.m_Started && World.Runnable(mb)) Messages.Call(mb, "Update", null);
            // This stub sends no LateUpdate. Unity calls LateUpdate on each runnable behaviour
            // after Update and after coroutines that yielded null have resumed, so code placed in
            // LateUpdate never runs here.
            Coroutines.Run();
            World.RunTimedDestroys();
            World.RunEndOfFrameDestroys();
        }

        /// <summary>Start, once, for every active and enabled behaviour that has not had it.</summary>
        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in World.ActiveBehaviours())
                {
                    if (mb.m_Started || !World.Runnable(mb)) continue;
                    any = true;
                    World.Awake(mb);
                    if (mb.m_Started || !World.Runnable(mb)) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start", null);
                }
                if (!any) return;
            }
        }
    }

    /// <summary>For the host only (the example and the tests); the scripts never call it.</summary>
    public static class Host
    {
        /// <summary>Destroys every object; clears pending destroys, coroutines and contacts; Time,
        /// gravity and the mouse back to their defaults.</summary>
        public static void Reset()
        {
            World.Clear();
            Coroutines.Clear();
            Physics2D.Reset();
            Time.Reset();
            Input.Clear();
        }

        /// <summary>Runs count frames of dt unscaled seconds each.</summary>
        public static void Frames(int count, float dt)
        {
            for (int i = 0; i < count; i++) Loop.Frame(dt);
        }

        /// <summary>Delivers a click to each enabled IPointerClickHandler of an active target.</summary>
        public static void Click(GameObject target)
        {
            if (target is null || !target.activeInHierarchy) return;
            foreach (Component c in target.m_Components.ToArray())
            {
                if (c.m_Destroyed || !target.activeInHierarchy) continue;
                if (c is Behaviour b && !b.m_Enabled) continue;
                if (c is UnityEngine.EventSystems.IPointerClickHandler h)
                    h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
            }
        }
    }
}

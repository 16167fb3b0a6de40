// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine), with the scheduler behind them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_YieldFrame;
        internal double m_ResumeAt;
        internal List<Coroutine> m_Waiters;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_Until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.s_Unscaled + waitTime;
                if (Time.s_Unscaled + 1e-6 < m_Until) return true;
                m_Until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        internal Action m_OnActivate;
        internal int m_RequestFrame;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Finish never runs here, while Unity calls a handler added to an
        /// already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            m_Done = true;
            m_Progress = 1f;
            if (completed != null) completed(this);
        }
    }

    internal enum Phase { Fixed, Update, EndOfFrame }

    internal static class Coroutines
    {
        internal static List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Root = routine;
            c.m_MethodName = methodName;
            c.m_Stack.Push(routine);
            if (owner.m_Coroutines == null) owner.m_Coroutines = new List<Coroutine>();
            owner.m_Coroutines.Add(c);
            s_All.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            if (owner.m_Coroutines == null) return;
            foreach (Coroutine c in owner.m_Coroutines.ToArray())
                if (!c.m_Done && match(c)) End(c);
        }

        static void End(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            if (c.m_Owner.m_Coroutines != null) c.m_Owner.m_Coroutines.Remove(c);
            if (c.m_Waiters != null)
            {
                List<Coroutine> waiters = c.m_Waiters;
                c.m_Waiters = null;
                foreach (Coroutine w in waiters)
                    if (!w.m_Done && w.m_Wait == c && Alive(w)) Step(w);
            }
        }

        static bool Alive(Coroutine c)
        {
            return !c.m_Owner.m_Destroyed && c.m_Owner.m_GameObject != null && c.m_Owner.m_GameObject.activeInHierarchy;
        }

        // Runs the routine until its next yield (or its end).
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    End(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { End(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_Wait = y;
                c.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws)
                {
                    c.m_ResumeAt = Time.s_Time + ws.m_Seconds;
                }
                else if (y is Coroutine other)
                {
                    if (other.m_Done) { c.m_Wait = null; }
                    else
                    {
                        if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                        other.m_Waiters.Add(c);
                    }
                }
                else if (y is IEnumerator e && !(y is CustomYieldInstruction))
                {
                    c.m_Stack.Push(e);
                    continue;
                }
                return;
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed && c.m_YieldFrame < Time.frameCount;
            if (phase != Phase.Update || c.m_YieldFrame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.s_Time + 1e-5 >= c.m_ResumeAt;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.m_Done;
            return true;
        }

        internal static void Run(Phase phase)
        {
            int n = s_All.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_All[i];
                if (c.m_Done) continue;
                if (!Alive(c)) { End(c); continue; }
                if (Ready(c, phase)) Step(c);
            }
            s_All.RemoveAll(x => x.m_Done);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

        internal static void Clear() { s_All.Clear(); }
    }

    internal static class Invokes
    {
        class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
            public float Repeat;
            public bool Dead;
        }

        static List<Entry> s_All = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_All.Add(new Entry { Owner = owner, Method = method, At = Time.s_Time + time, Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_All)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in s_All)
                if (!e.Dead && e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            return false;
        }

        internal static void Run()
        {
            int n = s_All.Count;
            for (int i = 0; i < n; i++)
            {
                Entry e = s_All[i];
                if (e.Dead) continue;
                if (e.Owner.m_Destroyed) { e.Dead = true; continue; }
                if (Time.s_Time + 1e-5 < e.At) continue;
                if (e.Repeat > 0f) e.At += e.Repeat;
                else e.Dead = true;
                System.Reflection.MethodInfo m = Messages.Find(e.Owner.GetType(), e.Method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else Messages.Call(e.Owner, m);
            }
            s_All.RemoveAll(x => x.Dead);
        }

        internal static void Clear() { s_All.Clear(); }
    }
}

// Part of the Unity engine stand-in: yield instructions, AsyncOperation and the coroutine scheduler behind StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Done from the start unless the engine made it for work still pending (a scene load).
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone = true;
        public bool isDone { get { return m_IsDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private enum Wait { None, Frame, Seconds, EndOfFrame, Custom, Async, Child }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Done;
        private Wait m_Wait;
        private int m_Frame;
        private double m_Until;
        private object m_On;
        private List<Coroutine> m_Waiters;

        private Coroutine() { }

        // Runs the routine at once up to its first yield, like Unity.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            s_All.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(Coroutine c) { c.m_Done = true; c.m_Waiters = null; }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (!c.m_Done && match(c)) Stop(c);
        }

        internal static void Clear() { s_All.Clear(); }

        private void Finish()
        {
            m_Done = true;
            List<Coroutine> waiters = m_Waiters;
            m_Waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
                if (!w.m_Done && w.m_Wait == Wait.Child) { w.m_Wait = Wait.None; w.Advance(); }
        }

        private void Advance()
        {
            while (!m_Done)
            {
                bool more;
                try { more = m_Routine.MoveNext(); }
                catch (Exception e) { EngineHost.LogException(e); Finish(); return; }
                if (m_Done) return;
                if (!more) { Finish(); return; }
                object y = m_Routine.Current;
                m_Frame = Time.frameCount;
                switch (y)
                {
                    case null:
                        m_Wait = Wait.Frame; return;
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds; m_Until = Time.s_Time + w.m_Seconds; return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame; if (EngineHost.s_InEndOfFrame) m_Frame++; return;
                    case Coroutine child:
                        if (child.m_Done) continue;
                        WaitFor(child); return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        m_Wait = Wait.Async; m_On = op; return;
                    case CustomYieldInstruction cy:
                        if (!KeepWaiting(cy)) { if (m_Done) return; continue; }
                        m_Wait = Wait.Custom; m_On = cy; return;
                    case IEnumerator nested:
                        Coroutine sub = Start(m_Owner, nested, null);
                        if (sub.m_Done) continue;
                        WaitFor(sub); return;
                    default:
                        m_Wait = Wait.Frame; return;
                }
            }
        }

        private void WaitFor(Coroutine child)
        {
            m_Wait = Wait.Child;
            (child.m_Waiters ??= new List<Coroutine>()).Add(this);
        }

        private bool KeepWaiting(CustomYieldInstruction cy)
        {
            try { return cy.keepWaiting; }
            catch (Exception e) { EngineHost.LogException(e); Finish(); return false; }
        }

        // One pass of the frame: endOfFrame false after Update, true for WaitForEndOfFrame.
        internal static void RunPhase(bool endOfFrame)
        {
            s_All.RemoveAll(c => c.m_Done);
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                bool ready;
                switch (c.m_Wait)
                {
                    case Wait.Frame: ready = !endOfFrame && Time.frameCount > c.m_Frame; break;
                    case Wait.Seconds: ready = !endOfFrame && Time.frameCount > c.m_Frame && Time.s_Time + 1e-6 >= c.m_Until; break;
                    case Wait.EndOfFrame: ready = endOfFrame && Time.frameCount >= c.m_Frame; break;
                    case Wait.Async: ready = !endOfFrame && ((AsyncOperation)c.m_On).isDone; break;
                    case Wait.Custom: ready = !endOfFrame && !c.KeepWaiting((CustomYieldInstruction)c.m_On) && !c.m_Done; break;
                    default: ready = false; break;
                }
                if (!ready) continue;
                c.m_Wait = Wait.None;
                c.m_On = null;
                c.Advance();
            }
        }
    }
}

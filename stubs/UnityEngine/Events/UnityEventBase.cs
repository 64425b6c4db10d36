// Part of the Unity engine stand-in: the listener list shared by all UnityEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();

        private protected void AddCall(Delegate call)
        {
            if (call != null)
                m_Calls.Add(call);
        }

        private protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        // A copy, like Unity: listeners added or removed during Invoke take effect on the next one.
        private protected Delegate[] PrepareInvoke()
        {
            return m_Calls.ToArray();
        }
    }
}

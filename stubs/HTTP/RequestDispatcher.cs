// Part of the UnityHTTP replacement: hands finished requests' callbacks to the main thread (drained in Update each frame).
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace HTTP
{
    public class RequestDispatcher : MonoBehaviour
    {
        private static readonly ConcurrentQueue<Action> s_pending = new ConcurrentQueue<Action>();
        private static RequestDispatcher s_instance;

        // Called on the main thread by Request.Send: creates the dispatcher object once (again if destroyed).
        internal static void Ensure()
        {
            if (s_instance != null) return;
            GameObject go = new GameObject("HTTPRequestDispatcher");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<RequestDispatcher>();
        }

        internal static void Post(Action action) { s_pending.Enqueue(action); }

        void Update()
        {
            while (s_pending.TryDequeue(out Action action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }
}

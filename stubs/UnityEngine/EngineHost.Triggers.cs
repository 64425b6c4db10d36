// Part of the Unity engine stand-in: trigger contacts. No physics runs, but once a frame (the physics step, after
// FixedUpdate) every pair of enabled colliders on active objects whose boxes overlap, one of them under a Rigidbody
// and not both under the same one, is a contact: each collider's object gets OnTriggerEnter(other) when it starts,
// OnTriggerStay(other) while it lasts and OnTriggerExit(other) when it ends, as Unity sends them. Colliders under a
// canvas (a view's showcase car) take no part: a screen space canvas lays them out in pixels, far from the world.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        private static void StepTriggers()
        {
            var colliders = LiveActiveObjects(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && c.GetComponentInParent<Canvas>() == null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a.bounds, b.bounds)) continue;
                    now.Add(s_Contacts.Contains((b, a)) ? (b, a) : (a, b));
                }
            foreach (var pair in now)
                Touch(pair, s_Contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in s_Contacts.Where(p => !now.Contains(p)).ToList())
                if (pair.Item1 != null && pair.Item2 != null) Touch(pair, "OnTriggerExit");
            s_Contacts.Clear();
            s_Contacts.UnionWith(now);
        }

        private static void Touch((Collider, Collider) pair, string message)
        {
            pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
            if (pair.Item2 != null && pair.Item1 != null) pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return System.Math.Abs(d.x) < e.x && System.Math.Abs(d.y) < e.y && System.Math.Abs(d.z) < e.z;
        }
    }
}

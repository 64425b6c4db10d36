/*
 * Holds one spline track transform and bakes it into a curve with a MaxCurveBaker on the same
 * object, reusing an existing one or adding it. Awake ensures the baker exists before Start bakes
 * any track already assigned. Listeners get the result through onCurveFinishedBaking after a short
 * delay. SetSpline and SetSceneSpline swap the track and drop a last point that repeats the first,
 * but they do not bake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanlaLin
{
    /// <summary>
    /// Class managing the spline track to bake.
    /// The track is baked by <see cref="MaxCurveBaker"/>
    /// </summary>
    [ExecuteInEditMode]
    public class SplineManager : MonoBehaviour
    {
        [SerializeField]
        private Transform m_trackToBake;
        [SerializeField]
        private bool m_generateAgain;
        [SerializeField]
        private Transform m_splineParent ;
        private BakedCurve m_lastBakedCurve;
        private ICurveBaker m_baker;

        public Transform SplineObject { get { return m_trackToBake; } }

        /// <summary>
        /// Callback to listen to curve baking event.
        /// </summary>
        public System.Action<BakedCurve> onCurveFinishedBaking;

        public ICurveBaker Baker { get { return m_baker; } }
        public BakedCurve LastBakedCurve { get { return m_lastBakedCurve; } }

        private bool m_started = false;

        void Awake()
        {
            m_baker = gameObject.GetComponent<MaxCurveBaker>();
            if (m_baker == null)
            {
                m_baker = gameObject.AddComponent<MaxCurveBaker>();
            }
        }

        void Start()
        {
            if (m_trackToBake != null)
            {
                GenerateBake();
            }

        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of zero holds the callback back.
        /// </summary>
        IEnumerator YieldToBroadcastCurve()
        {
            yield return new WaitForSeconds(0.1f);
            onCurveFinishedBaking.SafeCall(m_lastBakedCurve);
        }

        private void GenerateBake()
        {
            // Baking runs synchronously; only the announcement is delayed.
            m_lastBakedCurve = m_baker.Bake(m_trackToBake, true);
            StartCoroutine(YieldToBroadcastCurve());
        }

        internal void Clear()
        {
            if (m_trackToBake != null)
            {
                // Destroy takes effect at the end of the frame, but the reference is cleared at
                // once.
                Destroy(m_trackToBake.gameObject);
                m_trackToBake = null;
            }
        }

        internal void SetSpline(GameObject p_spline)
        {
            // Clones the prefab, parents it under m_splineParent and resets its local pose.
            var spline = Instantiate(p_spline).transform;
            m_trackToBake = spline;
            m_trackToBake.transform.parent = m_splineParent;
            m_trackToBake.localPosition = Vector3.zero;
            m_trackToBake.localRotation = Quaternion.identity;
            CheckSplineChildrenDistance();
        }

        /// <summary>
        /// Children are sorted by name with string.CompareTo, so "P10" comes before "P2". If the
        /// first and last points lie within 0.01 units, the last one is taken as a repeat of the
        /// first. The track needs at least one child, or indexing the list throws.
        /// </summary>
        private void CheckSplineChildrenDistance()
        {
            var tracks = m_trackToBake.GetComponentsInChildren<Transform>();
            var childTracks = new List<Transform>(tracks);
            childTracks.Remove(m_trackToBake.transform);

            childTracks.Sort((a, b) => a.name.CompareTo(b.name));

            var distance = Vector3.Distance(childTracks[0].transform.position, childTracks[childTracks.Count - 1].transform.position);
            if (distance < 0.01f)
            {
                childTracks[childTracks.Count - 1].gameObject.SetActive(false);
                // The repeated last point is destroyed and then dropped from the list.
                DestroyImmediate(childTracks[childTracks.Count - 1].gameObject);
                childTracks.RemoveAt(childTracks.Count - 1);
            }
        }

        internal void SetSceneSpline(Transform p_spline)
        {
            // Uses the given transform directly, without cloning it.
            m_trackToBake = p_spline;
            CheckSplineChildrenDistance();
        }

        internal Transform GetSpline()
        {
            return m_trackToBake;
        }
    }
}

/*
 * Keeps an ordered list of UINavControl slots and a cursor into it for moving through one row of
 * controls. Slots may be null: the navigation methods skip them, wrap between the ends and report
 * when they wrap, while IsAvailable is read only by HasAvailableControls and
 * RemoveUnavailableControls. The list must exist before most members run, which
 * CheckListInitialization or Add ensures.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using UnityEngine;
    using System.Collections.Generic;

    [System.Serializable]
    public class UINavControlRow
    {
        [SerializeField]
        private List<UINavControl> m_controls;

        private int m_currentControl = 0;

        /// <summary>
        /// Reading this can move the cursor: with five slots and cursor 4, after the list shrinks
        /// to three it returns slot 2 and leaves the cursor there. It returns null for an empty
        /// list or a null slot.
        /// </summary>
        public UINavControl ActiveControl
        {
            get
            {
                if (m_controls.Count == 0)
                    return null;

                if (m_currentControl > m_controls.Count - 1)
                    m_currentControl = m_controls.Count - 1;

                return m_controls[m_currentControl];
            }
        }

        public int Size
        {
            get { return this.m_controls.Count; }
        }

        public List<UINavControl> Controls
        {
            get { return this.m_controls; }
        }

        public bool HasAvailableControls
        {
            get
            {
                // Null slots are skipped, so an empty list or one holding only nulls gives false.
                for (int i = m_controls.Count - 1; i >= 0; i--)
                {
                    if (m_controls[i] == null)
                        continue;

                    if (m_controls[i].IsAvailable)
                        return true;
                }

                return false;
            }
        }

        public int CurrentIndex
        {
            get
            {
                return m_currentControl;
            }
            set
            {
                // With four slots, setting 7 stores 3 and logs a warning; if slot 3 is null,
                // NavigateBackwards then moves to the nearest non-null slot before it.
                m_currentControl = Mathf.Clamp(value, 0, m_controls.Count-1);

                if (m_currentControl != value)
                    HDebug.LogWarning(string.Format("[UINavControlRow] Invalid index: {0} - using {1} instead.", value, m_currentControl));

                if (ActiveControl == null)
                    NavigateBackwards();
            }
        }

        public void RemoveUnavailableControls()
        {
            // Runs from the end so that RemoveAt never shifts an index still to be visited; null
            // slots are kept and the cursor is not adjusted, so it may then name a different
            // control.
            for (int i = m_controls.Count - 1; i >= 0; i--)
            {
                if (m_controls[i] == null)
                    continue;

                if (!m_controls[i].IsAvailable)
                    m_controls.RemoveAt(i);
            }
        }

        public void CheckListInitialization()
        {
            if (m_controls == null)
                m_controls = new List<UINavControl>();
        }

        public void Clear()
        {
            m_controls.Clear();
            m_currentControl = 0;
        }

        public void Add(List<UINavControl> p_controls)
        {
            this.CheckListInitialization();
            this.m_controls.AddRange(p_controls);
        }

        public void SetRowSize(int p_newSize)
        {
            // Pads with null slots or drops slots from the end, e.g. going from size 2 to 4
            // appends two nulls; the cursor is left as it is.
            if (p_newSize == m_controls.Count)
                return;

            if (p_newSize > m_controls.Count)
            {
                do
                {
                    m_controls.Add(null);
                }
                while (m_controls.Count < p_newSize);
            }

            if (p_newSize < m_controls.Count)
            {
                do
                {
                    m_controls.RemoveAt(m_controls.Count - 1);
                }
                while (m_controls.Count > p_newSize);
            }
        }

        public bool ContainsControl(UINavControl p_control)
        {
            for (int i = 0; i < m_controls.Count; i++)
            {
                if (m_controls[i] == p_control)
                    return true;
            }

            return false;
        }

        public void SetActiveControl(UINavControl p_control)
        {
            // The first matching slot wins; if the control is absent, the cursor keeps its old
            // value.
            for (int i = 0; i < m_controls.Count; i++)
            {
                if (m_controls[i] == p_control)
                {
                    m_currentControl = i;
                    break;
                }
            }
        }

        /// <returns>if looped around.</returns>
        public bool NavigateForwards()
        {
            if (m_controls.Count == 0)
                return false;

            bool isLooping = false;
            int initialControlIndex = m_currentControl;

            // Steps right, wrapping from the last slot to 0, until it reaches a non-null slot or
            // the start index. With [A, null, B] and cursor 2 it wraps to A and returns true; if
            // every slot is null, it stops back at the start on a null slot.
            do
            {
                if (m_currentControl == m_controls.Count - 1)
                {
                    m_currentControl = 0;
                    isLooping = true;
                }
                else
                {
                    m_currentControl++;
                }

                if (m_currentControl == initialControlIndex)
                    break;

            }
            while (ActiveControl == null);

            return isLooping;
        }

        /// <returns>if looped around.</returns>
        public bool NavigateBackwards()
        {
            if (m_controls.Count == 0)
                return false;

            bool isLooping = false;
            int initialControlIndex = m_currentControl;

            // Mirrors NavigateForwards: it steps left, wrapping from 0 to the last slot, and sets
            // the loop flag on that wrap.
            do
            {
                if (m_currentControl == 0)
                {
                    m_currentControl = m_controls.Count - 1;
                    isLooping = true;
                }
                else
                {
                    m_currentControl--;
                }

                if (m_currentControl == initialControlIndex)
                    break;
            }
            while (ActiveControl == null);

            return isLooping;
        }

        public void Begin()
        {
            // Starts at slot 0 and, if that slot is null, moves forward to the first non-null
            // slot; the wrap result is discarded.
            m_currentControl = 0;

            if (ActiveControl == null)
                NavigateForwards();
        }

        public void End()
        {
            m_currentControl = m_controls.Count - 1;

            if (ActiveControl == null)
                NavigateBackwards();
        }
    }
}

namespace Branevia.HorizonChase.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UINavigation.UIAction;

    /// <summary>
    /// Rows of navigable controls with one active control. Listeners hear each change of the active
    /// control: the deactivation of the old one first, then the activation of the new one.
    /// </summary>
    [Serializable]
    public class UINavControlGrid
    {
        [SerializeField]
        private List<UINavControlRow> m_rows = new List<UINavControlRow>();

        private int m_currentRow = 0;

        private Action<UINavControl> m_onControlActivation;
        private Action<UINavControl> m_onControlDeactivation;

        private List<UINavControlRow> Rows
        {
            get
            {
                if (m_rows == null)
                    m_rows = new List<UINavControlRow>();
                return m_rows;
            }
        }

        private UINavControlRow CurrentRow
        {
            get
            {
                if (m_currentRow < 0 || m_currentRow >= Rows.Count)
                    return null;
                return Rows[m_currentRow];
            }
        }

        public UINavControl ActiveControl
        {
            get
            {
                UINavControlRow row = CurrentRow;
                return row == null ? null : row.ActiveControl;
            }
        }

        public void AddControlActivationListener(Action<UINavControl> p_listener) { m_onControlActivation += p_listener; }
        public void RemoveControlActivationListener(Action<UINavControl> p_listener) { m_onControlActivation -= p_listener; }
        public void AddControlDeactivationListener(Action<UINavControl> p_listener) { m_onControlDeactivation += p_listener; }
        public void RemoveControlDeactivationListener(Action<UINavControl> p_listener) { m_onControlDeactivation -= p_listener; }

        public void AddRow(List<UINavControl> p_controls)
        {
            UINavControlRow row = new UINavControlRow();
            row.Add(p_controls);
            Rows.Add(row);
        }

        public void ClearGrid()
        {
            Rows.Clear();
            m_currentRow = 0;
        }

        public List<UINavControl> GetAllControls()
        {
            List<UINavControl> controls = new List<UINavControl>();
            for (int i = 0; i < Rows.Count; i++)
            {
                Rows[i].CheckListInitialization();
                for (int j = 0; j < Rows[i].Controls.Count; j++)
                {
                    if (Rows[i].Controls[j] != null)
                        controls.Add(Rows[i].Controls[j]);
                }
            }
            return controls;
        }

        /// <summary>
        /// Drops the controls that are not available now and starts at the first control of the
        /// first row that has one.
        /// </summary>
        public void Initialize()
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                Rows[i].CheckListInitialization();
                Rows[i].RemoveUnavailableControls();
            }

            m_currentRow = 0;
            for (int i = 0; i < Rows.Count; i++)
            {
                if (Rows[i].HasAvailableControls)
                {
                    m_currentRow = i;
                    break;
                }
            }

            if (CurrentRow != null && CurrentRow.Size > 0)
                CurrentRow.Begin();
        }

        /// <summary>
        /// A control that is in no row leaves the active control as it was.
        /// </summary>
        public void SetActiveControl(UINavControl p_control)
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                Rows[i].CheckListInitialization();
                if (p_control != null && Rows[i].ContainsControl(p_control))
                {
                    UINavControl previous = ActiveControl;
                    m_currentRow = i;
                    Rows[i].SetActiveControl(p_control);
                    NotifyChange(previous);
                    return;
                }
            }
        }

        /// <summary>
        /// Steps right in the row; stepping past its end goes on to the start of the next row (the
        /// previous one when the order is inverted) if there is more than one row.
        /// </summary>
        public void NextControl(bool p_invertWrapAroundOrder)
        {
            UINavControlRow row = CurrentRow;
            if (row == null || row.Size == 0)
                return;

            UINavControl previous = ActiveControl;
            bool looped = row.NavigateForwards();
            if (looped && CountRowsWithControls() > 1)
            {
                if (p_invertWrapAroundOrder)
                    StepRow(-1);
                else
                    StepRow(1);
                CurrentRow.Begin();
            }
            NotifyChange(previous);
        }

        /// <summary>
        /// Mirror of NextControl: stepping past the start goes to the end of the previous row (the
        /// next one when the order is inverted).
        /// </summary>
        public void PreviousControl(bool p_invertWrapAroundOrder)
        {
            UINavControlRow row = CurrentRow;
            if (row == null || row.Size == 0)
                return;

            UINavControl previous = ActiveControl;
            bool looped = row.NavigateBackwards();
            if (looped && CountRowsWithControls() > 1)
            {
                if (p_invertWrapAroundOrder)
                    StepRow(1);
                else
                    StepRow(-1);
                CurrentRow.End();
            }
            NotifyChange(previous);
        }

        public void NextRow()
        {
            ChangeRow(1);
        }

        public void PreviousRow()
        {
            ChangeRow(-1);
        }

        // Keeps the column when the new row is long enough, else takes its last control.
        private void ChangeRow(int p_step)
        {
            if (CurrentRow == null || CountRowsWithControls() < 2)
                return;

            UINavControl previous = ActiveControl;
            int column = CurrentRow.CurrentIndex;
            StepRow(p_step);
            UINavControlRow row = CurrentRow;
            row.CurrentIndex = Mathf.Clamp(column, 0, row.Size - 1);
            NotifyChange(previous);
        }

        // Moves to the next row in the given direction that holds a non-null control, wrapping.
        private void StepRow(int p_step)
        {
            int count = Rows.Count;
            for (int i = 1; i <= count; i++)
            {
                int index = ((m_currentRow + p_step * i) % count + count) % count;
                if (RowHasControls(Rows[index]))
                {
                    m_currentRow = index;
                    return;
                }
            }
        }

        private int CountRowsWithControls()
        {
            int count = 0;
            for (int i = 0; i < Rows.Count; i++)
            {
                if (RowHasControls(Rows[i]))
                    count++;
            }
            return count;
        }

        private static bool RowHasControls(UINavControlRow p_row)
        {
            p_row.CheckListInitialization();
            for (int i = 0; i < p_row.Controls.Count; i++)
            {
                if (p_row.Controls[i] != null)
                    return true;
            }
            return false;
        }

        private void NotifyChange(UINavControl p_previous)
        {
            UINavControl current = ActiveControl;
            if (current == p_previous)
                return;

            if (m_onControlDeactivation != null && p_previous != null)
                m_onControlDeactivation(p_previous);
            if (m_onControlActivation != null && current != null)
                m_onControlActivation(current);
        }
    }
}

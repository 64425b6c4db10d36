/*
 * Casts BaseView's controller to ControlsController, giving null for other types.
 */
using UnityEngine;

public class ControlsView : BaseView
{
    protected ControlsController m_controller { get { return base.m_controller as ControlsController; } }
}

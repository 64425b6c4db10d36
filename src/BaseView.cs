/*
 * Tracks whether its GameObject is enabled and forwards enable and disable events to an attached
 * BaseController; Show and Hide are empty hooks for subclasses.
 */
using UnityEngine;

public class BaseView : MonoBehaviour {
	private BaseController _controller;

    protected BaseController m_controller {
        get { return _controller; }
    }

    private bool _visible;

    public bool IsVisible {
        get { return _visible; }
    }

    protected virtual void OnEnable() {
        this._visible = true;
        if (m_controller != null){
            m_controller.OnViewEnabled();
        }
    }

    protected virtual void OnDisable() {
        this._visible = false;
        if (m_controller != null){
            m_controller.OnViewDisabled();
        }
    }

    public virtual void Show() {

    }
    public virtual void Hide() {

    }

    public virtual void SetController(BaseController p_controller) {
        // A controller attached while the view is already enabled missed OnEnable. So the first
        // assignment sends OnViewEnabled itself, and later replacements do not.
        bool firstTime = _controller == null;
        this._controller = p_controller;
        if (firstTime && IsVisible){
            this._controller.OnViewEnabled();
        }
    }
}

using UnityEngine;

/// <summary>
/// In-race UI controller. Its view is the BaseView found at m_path under the UIManager's in-game
/// UI; the view is looked up in Start, or on first use when a subclass's Start does not call the
/// base.
/// </summary>
public abstract class BaseController : MonoBehaviour
{
    private BaseView _view;

    protected abstract string m_path { get; }

    protected BaseView m_view
    {
        get
        {
            if (_view == null)
                FindView();
            return _view;
        }
    }

    protected virtual void Start()
    {
        FindView();
    }

    private void FindView()
    {
        UIManager ui = GetComponentInParent<UIManager>();
        if (ui == null && RRApplication.Instance != null)
            ui = RRApplication.Instance.UI;
        if (ui == null || ui.IngameUITransform == null)
            return;

        Transform viewTransform = ui.IngameUITransform.Find(m_path);
        if (viewTransform == null)
        {
            HDebug.LogWarning(string.Format("[BaseController] {0}: no view at '{1}'.", GetType().Name, m_path));
            return;
        }

        _view = viewTransform.GetComponent<BaseView>();
        if (_view != null)
            _view.SetController(this);
    }

    public virtual void Show()
    {
        if (m_view == null)
            return;
        m_view.gameObject.SetActive(true);
        m_view.Show();
    }

    public virtual void Hide()
    {
        if (m_view == null)
            return;
        m_view.Hide();
        m_view.gameObject.SetActive(false);
    }

    public virtual void OnViewEnabled()
    {
    }

    public virtual void OnViewDisabled()
    {
    }
}

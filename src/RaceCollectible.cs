/*
 * Base for pickups carried on a pooled prop. Each PropAutoMover activation shows the mesh and
 * enables the collider. Collect hides both, shows the particle and runs the subclass's OnCollect;
 * after m_secondsBeforeDisappearing the pickup goes fully hidden. Subclasses supply OnCollect and
 * usually set m_collectOnce in Awake.
 */
using UnityEngine;
using System.Collections;

public abstract class RaceCollectible : MonoBehaviour
{
    public enum CollectibleState
    {
        None,
        Hidden,
        Collected,
        Available,
    }

    #region Fields

    protected CollectibleState m_state;
    protected Collider m_collider;
    protected PropAutoMover m_mover;
    /// <summary>
    /// When true, collecting also sets the mover's collected flag; most subclasses set it only
    /// outside endless races.
    /// </summary>
    protected bool m_collectOnce = false;
    
    [SerializeField]
    protected GameObject m_goParticle;
    
    [SerializeField]
    protected GameObject m_goMesh;

	[SerializeField]
	protected GameObject[] m_goMeshs;

    [SerializeField]
    protected float m_secondsBeforeDisappearing;

    #endregion

    #region public methods

    public void Collect()
    {
        SetState(CollectibleState.Collected);
    }

    #endregion

    protected abstract void OnCollect();

    #region monobehaviour methods

    protected virtual void Awake()
    {
        m_collider = gameObject.GetComponent<Collider>();
        m_mover = gameObject.GetComponent<PropAutoMover>();
        // Requires a PropAutoMover on the same GameObject.
        m_mover.OnPropActivate += HandlePropActivation;
    }

    #endregion

    protected void HandlePropActivation(bool p_enabled)
    {
        // Cancels a pending DisableParticle from an earlier pickup so it cannot hide the prop
        // after reuse.
        StopAllCoroutines();

        // On deactivation only the pending hide is cancelled; the visuals are left as they are.
        if (p_enabled)
            SetState(CollectibleState.Available);
    }

    protected void SetState(CollectibleState p_state)
    {
        m_state = p_state;

        switch (m_state)
        {
            case CollectibleState.Available:
                m_goParticle.SetActive(false);
                if(m_goMesh != null)
                {
                    m_goMesh.SetActive(true);
                }
                if(m_goMeshs != null && m_goMeshs.Length > 0)
                {
                    foreach(GameObject go in m_goMeshs)
                    {
                        go.SetActive(true);
                    }
                }
                m_collider.enabled = true;
                break;
            case CollectibleState.Collected:
                m_goParticle.SetActive(true);
                if(m_goMesh != null)
                {
                    m_goMesh.SetActive(false);
                }
                if(m_goMeshs != null && m_goMeshs.Length > 0)
                {
                    foreach(GameObject go in m_goMeshs)
                    {
                        go.SetActive(false);
                    }
                }
                // The collider goes off before OnCollect, so the pickup stops registering hits
                // during the disappear delay.
                m_collider.enabled = false;
                OnCollect();
                if (m_collectOnce)
                    m_mover.SetCollectedFlag(true);
                StartCoroutine(DisableParticle());
                break;
            case CollectibleState.Hidden:
                m_goParticle.SetActive(false);
                if(m_goMesh != null)
                {
                    m_goMesh.SetActive(false);
                }
                if(m_goMeshs != null && m_goMeshs.Length > 0)
                {
                    foreach(GameObject go in m_goMeshs)
                    {
                        go.SetActive(false);
                    }
                }
                m_collider.enabled = false;
                break;
            default:
                break;
        }
    }

    protected IEnumerator DisableParticle()
    {
        // After the delay the prop switches to Hidden, unless a new activation stopped this
        // coroutine first.
        yield return new WaitForSeconds(m_secondsBeforeDisappearing);

        SetState(CollectibleState.Hidden);
    }

    protected bool _IsEndless()
    {
        return StaticData.RaceType == RaceType.Endless;
    }
}

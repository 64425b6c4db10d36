/*
 * Keeps all colliders on a prop in one shared on/off state. They are off at start and when the
 * prop returns to the pool, and on when the prop is hit. After a hit they stay on until the prop
 * is pooled again.
 */
using UnityEngine;

public class PropCollidable : Collidable
{
	public bool m_state;
	protected bool m_justCollided = false;
	private bool m_initialized = false;
	private Collider[] m_colliders;
	
	public override Type type
	{
		get { return Type.Prop; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		m_colliders = GetComponents<Collider>();

		// Setting m_state to true first makes SetState(false) differ from it, so the colliders
		// really get disabled.
		m_state = true;
		SetState (false);
	}
	
	public virtual void ObjectReturnedToPool ()
	{
		m_justCollided = false;
		SetState (false);
	}
	
	public override void Collided ()
	{
		m_justCollided = true;
		SetState (true);
	}
	
	public virtual void SetCollider (bool p_enabled)
	{
		if (!m_justCollided)
			SetState (p_enabled);
	}
	
	private void SetState (bool p_state)
	{
		if(m_state != p_state)
		{
			m_state = p_state;
			foreach(var collider in m_colliders)
			{
				if(collider != null)
				{
					collider.enabled = m_state;
				}
			}
		}
	}
}

/*
 * Adds a horizontal velocity offset to each live particle of the ParticleSystem on this
 * GameObject, reading the particles into a reused buffer and writing them back.
 */
using UnityEngine;

public class ParticleFlow : MonoBehaviour 
{
	ParticleSystem m_system;
	ParticleSystem.Particle[] m_particles;
	
	public void StartFlow(float xDelta)
	{
		InitializeIfNeeded();
		
		int liveParticles= m_system.GetParticles(m_particles);
		for(int i=0; i < liveParticles; i++ )
		{
			m_particles[i].velocity += new Vector3(xDelta,0,0);
		}
		
		m_system.SetParticles( m_particles, liveParticles );	
	}
	
	void InitializeIfNeeded()
	{
		if( m_system == null )
			m_system = gameObject.GetComponent<ParticleSystem>();
		
		// The buffer is sized to maxParticles so GetParticles can return every live particle, and
		// it is reallocated only when too small.
		if( m_particles == null || m_particles.Length < m_system.maxParticles )
			m_particles = new ParticleSystem.Particle[m_system.maxParticles];
	}
	
}

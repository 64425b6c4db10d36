/*
 * Spawns a prop prefab from its object pool and makes sure it has a PropAutoMover. The mover is
 * reactivated and offset from the prop data, and the prop is parented under this view.
 */
using UnityEngine;

public class PropView : MonoBehaviour
{
	[SerializeField] private float m_zToStartColliding = 30f;
	
	public float ZToStartColliding
	{
		get
		{
			return m_zToStartColliding;
		}
	}
	
	public void SpawnProp (PropData p_prop, Vector3 p_position, PropProperty property)
	{
		ObjectPoolExtensions.CreatePool(p_prop.Prefab);
		GameObject newProp = ObjectPoolExtensions.Spawn(p_prop.Prefab, p_position, Quaternion.identity);
		PropAutoMover mover = newProp.GetComponent<PropAutoMover>();
		
		if (mover == null)
			mover = newProp.AddComponent<PropAutoMover>();
		
		mover.ReactivateProp(p_prop, property);
		mover.SetOffsetX(p_prop.Position, p_prop.TrackOffset);
		mover.transform.parent = transform;
	}
	
}

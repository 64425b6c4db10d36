/*
 * Extension methods that hand pool creation, spawning and recycling to ObjectPool; Recycle passes
 * on the component's GameObject, not the component itself.
 */
using UnityEngine;

public static class ObjectPoolExtensions
{
	public static void CreatePool(this GameObject prefab)
	{
		ObjectPool.CreatePool(prefab);
	}

	public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return ObjectPool.Spawn(prefab, position, rotation);
	}

	public static void Recycle<T>(this T obj) where T : Component
	{
		ObjectPool.Recycle(obj.gameObject);
	}
}

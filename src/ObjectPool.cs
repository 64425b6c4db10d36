/*
 * Pools prefab copies keyed by prefab. Only prefabs registered through CreatePool are pooled.
 * Spawn of any other prefab just instantiates an untracked copy, which Recycle later destroys.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps spawned copies of prefabs for reuse: Recycle deactivates a copy and parks it under the
/// pool, and the next Spawn of the same prefab takes it back instead of instantiating.
/// </summary>
public sealed class ObjectPool : MonoBehaviour
{
	private static ObjectPool s_instance;

	/// <summary>
	/// Maps a prefab to its idle, deactivated copies.
	/// </summary>
	private readonly Dictionary<GameObject, List<GameObject>> m_pooledObjects = new Dictionary<GameObject, List<GameObject>>();
	/// <summary>
	/// Maps each live copy to the prefab it came from, so Recycle can find the right list.
	/// </summary>
	private readonly Dictionary<GameObject, GameObject> m_spawnedObjects = new Dictionary<GameObject, GameObject>();

	public static ObjectPool Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = ComponentFactory<ObjectPool>.Get(null);
			}
			return s_instance;
		}
	}

	private void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}

	private void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public static void CreatePool(GameObject p_prefab)
	{
		if (p_prefab != null && !Instance.m_pooledObjects.ContainsKey(p_prefab))
			Instance.m_pooledObjects.Add(p_prefab, new List<GameObject>());
	}

	public static GameObject Spawn(GameObject p_prefab, Vector3 p_position, Quaternion p_rotation)
	{
		List<GameObject> list;
		if (!Instance.m_pooledObjects.TryGetValue(p_prefab, out list))
			return (GameObject)Object.Instantiate(p_prefab, p_position, p_rotation);

		GameObject obj = null;
		// Unity-destroyed copies compare equal to null, so destroyed parked copies are discarded
		// until a live one is found or the list runs out.
		while (obj == null && list.Count > 0)
		{
			obj = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		if (obj != null)
		{
			// The copy is detached from the pool before its world position and rotation are set.
			obj.transform.SetParent(null, false);
			obj.transform.position = p_position;
			obj.transform.rotation = p_rotation;
			obj.SetActive(true);
		}
		else
		{
			obj = (GameObject)Object.Instantiate(p_prefab, p_position, p_rotation);
		}
		Instance.m_spawnedObjects[obj] = p_prefab;
		return obj;
	}

	public static void Recycle(GameObject p_obj)
	{
		if (p_obj == null)
			return;
		GameObject prefab;
		// Recycle reads s_instance rather than Instance, so recycling never creates a pool.
		if (s_instance != null && s_instance.m_spawnedObjects.TryGetValue(p_obj, out prefab))
		{
			s_instance.m_spawnedObjects.Remove(p_obj);
			s_instance.m_pooledObjects[prefab].Add(p_obj);
			p_obj.transform.SetParent(s_instance.transform, true);
			p_obj.SetActive(false);
		}
		else
		{
			// Objects the pool did not spawn, or any object recycled while no pool exists, are
			// destroyed.
			Object.Destroy(p_obj);
		}
	}
}

// Stand-in for the object-pool extension methods (CreatePool / Spawn / Recycle): a small working
// replacement. A prefab gets a pool with CreatePool; Spawn reuses an inactive copy from its pool or
// instantiates one (a prefab without a pool just gets a fresh copy); Recycle deactivates a pooled
// copy and returns it to its pool, kept under an object "ObjectPool", where the game's letter code
// looks for pooled copies, and destroys an object that no pool made.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ObjectPool
{
	private static readonly Dictionary<GameObject, List<GameObject>> s_Pools = new Dictionary<GameObject, List<GameObject>>();
	private static readonly Dictionary<GameObject, GameObject> s_PrefabOf = new Dictionary<GameObject, GameObject>();
	private static int s_PruneAt = 256;
	private static GameObject s_Root;   // "ObjectPool": recycled copies wait under it (a scene load destroys it with them)

	public static void CreatePool<T>(this T prefab) where T : Component
	{
		prefab.gameObject.CreatePool();
	}

	public static void CreatePool(this GameObject prefab)
	{
		if (!s_Pools.ContainsKey(prefab))
			s_Pools.Add(prefab, new List<GameObject>());
	}

	public static T Spawn<T>(this T prefab) where T : Component
	{
		return prefab.gameObject.Spawn().GetComponent<T>();
	}

	/// <summary>An active copy of prefab at the prefab's position and rotation, with no parent.</summary>
	public static GameObject Spawn(this GameObject prefab)
	{
		List<GameObject> pool;
		if (!s_Pools.TryGetValue(prefab, out pool))
			return Object.Instantiate(prefab);
		GameObject copy = null;
		while (copy == null && pool.Count > 0)
		{
			copy = pool[pool.Count - 1];    // copies destroyed meanwhile (scene loads) are dropped
			pool.RemoveAt(pool.Count - 1);
		}
		if (copy == null)
		{
			Prune();
			copy = Object.Instantiate(prefab);
			s_PrefabOf[copy] = prefab;
			return copy;
		}
		copy.transform.SetParent(null);
		copy.transform.position = prefab.transform.position;
		copy.transform.rotation = prefab.transform.rotation;
		copy.SetActive(true);
		return copy;
	}

	public static void Recycle<T>(this T obj) where T : Component
	{
		obj.gameObject.Recycle();
	}

	public static void Recycle(this GameObject obj)
	{
		GameObject prefab;
		List<GameObject> pool;
		if (!s_PrefabOf.TryGetValue(obj, out prefab) || !s_Pools.TryGetValue(prefab, out pool))
		{
			Object.Destroy(obj);
			return;
		}
		if (pool.Contains(obj))
			return; // already recycled
		if (s_Root == null)
			s_Root = new GameObject("ObjectPool");
		obj.transform.SetParent(s_Root.transform);
		obj.SetActive(false);
		pool.Add(obj);
	}

	/// <summary>Forgets copies that were destroyed, now and then, so the map does not grow forever.</summary>
	private static void Prune()
	{
		if (s_PrefabOf.Count < s_PruneAt)
			return;
		foreach (GameObject dead in s_PrefabOf.Keys.Where(k => k == null).ToList())
			s_PrefabOf.Remove(dead);
		s_PruneAt = s_PrefabOf.Count * 2 + 256;
	}
}

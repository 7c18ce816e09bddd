using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses instances of often spawned prefabs (bullets, explosions, health bars, pop-up texts)
/// instead of instantiating and destroying them each time.
/// createPooled hands out an inactive instance of the prefab, made active, or a new one when none
/// is free; destroyPooled deactivates the instance and keeps it for the next createPooled of the
/// same prefab. Instances destroyed with their scene are dropped from the pool when met.
/// </summary>
public static class ObjectPoolManager
{
	// prefab -> its free (inactive) instances
	static Dictionary<GameObject, Stack<GameObject>> freeObjects = new Dictionary<GameObject, Stack<GameObject>>();

	// instance -> the prefab it was made from
	static Dictionary<GameObject, GameObject> instanceToPrefab = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// Makes free instances until the prefab has at least _count of them.
	/// </summary>
	public static void InitPrefabs(GameObject _prefab, int _count)
	{
		if (_prefab == null)
		{
			Debug.LogError("ObjectPoolManager.InitPrefabs: prefab is null");
			return;
		}

		Stack<GameObject> free = GetFreeStack(_prefab);
		RemoveDestroyed(free);
		while (free.Count < _count)
		{
			GameObject obj = CreateInstance(_prefab, _prefab.transform.position, _prefab.transform.rotation);
			obj.SetActive(false);
			free.Push(obj);
		}
	}

	public static GameObject createPooled(GameObject _prefab)
	{
		if (_prefab == null)
		{
			Debug.LogError("ObjectPoolManager.createPooled: prefab is null");
			return null;
		}

		return createPooled(_prefab, _prefab.transform.position, _prefab.transform.rotation);
	}

	public static GameObject createPooled(GameObject _prefab, Vector3 _position, Quaternion _rotation)
	{
		if (_prefab == null)
		{
			Debug.LogError("ObjectPoolManager.createPooled: prefab is null");
			return null;
		}

		Stack<GameObject> free = GetFreeStack(_prefab);
		while (free.Count > 0)
		{
			GameObject obj = free.Pop();
			// An instance destroyed with its scene (or by hand) cannot be reused.
			if (obj == null)
			{
				continue;
			}

			obj.transform.position = _position;
			obj.transform.rotation = _rotation;
			obj.SetActive(true);
			return obj;
		}

		return CreateInstance(_prefab, _position, _rotation);
	}

	/// <summary>
	/// Objects that did not come from the pool are destroyed. Giving back an instance twice keeps
	/// it once.
	/// </summary>
	public static void destroyPooled(GameObject _obj)
	{
		if (_obj == null)
		{
			return;
		}

		GameObject prefab;
		if (!instanceToPrefab.TryGetValue(_obj, out prefab))
		{
			Object.Destroy(_obj);
			return;
		}

		Stack<GameObject> free = GetFreeStack(prefab);
		if (!_obj.activeSelf && free.Contains(_obj))
		{
			return;
		}

		_obj.SetActive(false);
		free.Push(_obj);
	}

	static Stack<GameObject> GetFreeStack(GameObject _prefab)
	{
		Stack<GameObject> free;
		if (!freeObjects.TryGetValue(_prefab, out free))
		{
			free = new Stack<GameObject>();
			freeObjects.Add(_prefab, free);
		}

		return free;
	}

	static GameObject CreateInstance(GameObject _prefab, Vector3 _position, Quaternion _rotation)
	{
		RemoveDestroyedInstances();

		GameObject obj = Object.Instantiate(_prefab, _position, _rotation) as GameObject;
		instanceToPrefab[obj] = _prefab;
		return obj;
	}

	static void RemoveDestroyed(Stack<GameObject> _free)
	{
		if (_free.Count == 0)
		{
			return;
		}

		GameObject[] objs = _free.ToArray();
		_free.Clear();
		// ToArray lists the top first, so pushing back from the end keeps the order.
		for (int i = objs.Length - 1; i >= 0; i--)
		{
			if (objs[i] != null)
			{
				_free.Push(objs[i]);
			}
		}
	}

	// Instances of a scene that has been unloaded would otherwise stay in the table for ever.
	static int createdSinceCleanup = 0;
	const int CLEANUP_INTERVAL = 200;

	static void RemoveDestroyedInstances()
	{
		createdSinceCleanup++;
		if (createdSinceCleanup < CLEANUP_INTERVAL)
		{
			return;
		}
		createdSinceCleanup = 0;

		List<GameObject> dead = new List<GameObject>();
		foreach (GameObject obj in instanceToPrefab.Keys)
		{
			if (obj == null)
			{
				dead.Add(obj);
			}
		}

		for (int i = 0; i < dead.Count; i++)
		{
			instanceToPrefab.Remove(dead[i]);
		}
	}
}

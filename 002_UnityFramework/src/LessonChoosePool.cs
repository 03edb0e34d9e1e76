/*
 * Pools GameObjects of one prefab in a FIFO queue. Requests reuse queued objects or instantiate a
 * fresh, unparented copy when the queue is empty. Returned objects are only reparented under an
 * optional container, not deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LessonChoosePool : IDisposable
{
	private string _name;

	private Queue<GameObject> _pool;

	private GameObject _prefab;

	private Transform _uselessContainer;

	public LessonChoosePool(string name, GameObject prefab)
	{
		_name = name;
		_prefab = prefab;
		_pool = new Queue<GameObject>();
	}

	public void SetUselessContainer(Transform container)
	{
		_uselessContainer = container;
	}

	public GameObject GetFromPool()
	{
		if (_pool.Count > 0)
		{
			return _pool.Dequeue();
		}
		return UnityEngine.Object.Instantiate(_prefab);
	}

	public void ReturnToPool(GameObject obj)
	{
		// Without a container the object stays under its current parent.
		if (_uselessContainer != null)
		{
			obj.transform.SetParent(_uselessContainer);
		}
		_pool.Enqueue(obj);
	}

	public void Dispose()
	{
		// Destroys only objects that are queued; objects handed out and never returned are left
		// alone.
		while (_pool.Count > 0)
		{
			GameObject gameObject = _pool.Dequeue();
			UnityEngine.Object.Destroy(gameObject.gameObject);
		}
		_prefab = null;
		_name = null;
	}
}

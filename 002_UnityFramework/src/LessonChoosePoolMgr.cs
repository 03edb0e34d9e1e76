/*
 * Keeps pools by name and creates one hidden recycle container under an owner transform, which
 * each pool then uses for returned objects. Call SetOwner before CreateObjectPool, or
 * later-created pools get no container. Dispose tears down every pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LessonChoosePoolMgr
{
	public Dictionary<string, LessonChoosePool> _poolDic;

	private Transform _uselessContainer;

	public LessonChoosePoolMgr()
	{
		_poolDic = new Dictionary<string, LessonChoosePool>();
	}

	public void SetOwner(Transform container)
	{
		// The container is inactive, so anything parented under it is hidden without changing each
		// object's own active flag.
		GameObject gameObject = new GameObject("PoolRecycleContainer");
		gameObject.AddComponent<RectTransform>();
		gameObject.transform.SetParent(container);
		gameObject.SetActive(value: false);
		_uselessContainer = gameObject.transform;
	}

	public Transform GetUselessContainer()
	{
		return _uselessContainer;
	}

	public LessonChoosePool CreateObjectPool(string name, GameObject prefab)
	{
		// A duplicate name returns the existing pool, and the new prefab argument is ignored.
		if (!_poolDic.ContainsKey(name))
		{
			_poolDic[name] = new LessonChoosePool(name, prefab);
		}
		if (_uselessContainer != null)
		{
			_poolDic[name].SetUselessContainer(_uselessContainer);
		}
		return _poolDic[name];
	}

	public void RemovePool(string name)
	{
		if (_poolDic.ContainsKey(name))
		{
			_poolDic[name].Dispose();
			_poolDic.Remove(name);
		}
	}

	public LessonChoosePool GetPool(string name)
	{
		if (_poolDic.ContainsKey(name))
		{
			return _poolDic[name];
		}
		return null;
	}

	public void Dispose()
	{
		// Removing the first key each pass avoids changing the dictionary while enumerating it.
		while (_poolDic.Count > 0)
		{
			RemovePool(_poolDic.Keys.First());
		}
		_poolDic = null;
	}
}

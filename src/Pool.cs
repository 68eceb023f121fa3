using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of reusable GameObjects. Added objects start free; GetFreeObject hands out the first free
/// one and marks it used (null when none is free); SetFreeObject gives one back.
/// </summary>
public class Pool
{
	public class PoolObject
	{
		public GameObject Object;
		public bool isFree;

		public PoolObject(GameObject _object)
		{
			Object = _object;
			isFree = true;
		}
	}

	public List<PoolObject> pool;

	public Pool(int size)
	{
		pool = new List<PoolObject>(size);
	}

	public void AddObject(GameObject obj)
	{
		pool.Add(new PoolObject(obj));
	}

	public GameObject GetFreeObject()
	{
		foreach (PoolObject poolObject in pool)
		{
			if (poolObject.isFree)
			{
				poolObject.isFree = false;
				return poolObject.Object;
			}
		}
		return null;
	}

	public void SetFreeObject(GameObject obj)
	{
		foreach (PoolObject poolObject in pool)
		{
			if (poolObject.Object == obj)
			{
				poolObject.isFree = true;
				return;
			}
		}
	}
}

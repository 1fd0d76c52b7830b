using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A pool of objects made by create: initCount at the start and growCount more whenever it runs
/// empty. A released object is reset (when reset is given) and hidden until it is handed out
/// again; objects destroyed meanwhile, with their scene, are dropped.
/// </summary>
public class GameObjectPool<T> where T : Component
{
	readonly Func<T> create;
	readonly Action<T> reset;
	readonly int growCount;
	readonly Stack<T> pool = new Stack<T>();

	public GameObjectPool(Func<T> create, Action<T> reset, int initCount, int growCount)
	{
		this.create = create;
		this.reset = reset;
		this.growCount = growCount;
		Grow(initCount);
	}

	public T Get()
	{
		while(true)
		{
			if(pool.Count == 0)
			{
				Grow(Mathf.Max(1, growCount));
			}
			T obj = pool.Pop();
			if(obj != null)
			{
				obj.gameObject.SetActive(true);
				return obj;
			}
		}
	}

	public void Release(T obj)
	{
		if(reset != null)
		{
			reset(obj);
		}
		obj.gameObject.SetActive(false);
		pool.Push(obj);
	}

	void Grow(int count)
	{
		for(int i = 0; i < count; i++)
		{
			T obj = create();
			obj.gameObject.SetActive(false);
			pool.Push(obj);
		}
	}
}

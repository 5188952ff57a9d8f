using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// Pools.
/// 优化对象创建与销毁
/// </summary>
public class Pools {

	/// <summary>
	/// Poolable.
	/// 需要优化的对象应当实现该接口
	/// </summary>
	public interface Poolable {

		void init(bool isPooled);
		
		void recycled();
	}

	/// <summary>
	/// Pool.
	/// 对象池
	/// </summary>
	public class Pool {

		private static Type[] emptyTypes = new Type[0];
		
		private static object[] emptyObjs = new object[0];

		private Type type;

		private Stack<Poolable> pooledObjects = new Stack<Poolable>();

		public Pool(Type type) {
			this.type = type;
		}

		public Poolable obtain() {

			Poolable result = null;

			// Pooled objects get init(true). Newly built ones get init(false) and need a public
			// parameterless constructor.
			if (pooledObjects.Count != 0) {
				result = pooledObjects.Pop();
			}

			//new one
			if (result == null) {
				ConstructorInfo info = type.GetConstructor(emptyTypes);
				result = info.Invoke(emptyObjs) as Poolable;
				result.init(false);
			} else {
				result.init(true);
			}
			return result;
		}

		public void recycle(Poolable obj) {

            //if type is child?
            if (type.IsInstanceOfType(obj))
            {
                obj.recycled();
                pooledObjects.Push(obj);
            }
			
		}

		public void clearAll() {
			pooledObjects.Clear();
		}
	}

	private static Dictionary<Type, Pool> pools = new Dictionary<Type, Pool>();

	public static Poolable obtain(Type type) {
		if (type == null) {
			return null;
		}
		if (!pools.ContainsKey(type)) {
			Pool pool = new Pool(type);
			pools.Add(type, pool);
		}
		return pools[type].obtain();
	}

	public static void recycle(Poolable pooledObj) {
		// The pool is looked up by exact runtime type. If that type was never obtained, the object
		// is not pooled.
		Type type = pooledObj.GetType();
        Pool pool = null;
        if (!pools.TryGetValue(type, out pool))
        {
            return;
        }

		if (pool != null) {
			pool.recycle(pooledObj);
		}
	}

	/// <summary>
	/// this method will call gc method, should only call one time in very important game stage
	/// such if player throught level
	/// </summary>
	public static void clearAllPooledObj() {
		// Pooled objects are dropped, then a full collection is forced. This is costly and should
		// only be done at rare stage transitions.
		foreach (Type type in pools.Keys) {
			pools[type].clearAll();
		}
		GC.Collect();
	}

}

/*
 * A store of idle ZPoolable objects, either capped or unbounded, that creates new ones through a
 * supplied factory. The constructor fills it in advance. GetObject hands out the oldest stored
 * object, or spawns a new one while the total ever created is below MaxSize. PutObject takes
 * objects back without storing duplicates. A MaxSize of 0 means there is no limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selnevex
{
	public class ZPool
	{
		protected ZUniqueList<ZPoolable> _pool;

		protected Func<ZPoolable> _creationFunc;
		protected int _initialSize;
		public int MaxSize { get { return _maxSize;} }
		protected int _maxSize;
		public virtual int Count { get { return _pool.Count; } }
		public virtual int FreeSpace { get { return (_maxSize - Count);} }

		/// <summary>
		/// Counts every object this pool has spawned, whether handed out or not. It only ever
		/// increases, so it limits how many are created, not how many are stored.
		/// </summary>
		protected int _total;

		public ZPool(int initialSize = 0, int maxSize = 0, Func<ZPoolable> creationFunc = null)
		{
			if(creationFunc != null) _creationFunc = creationFunc;

			_maxSize = (maxSize <= 0) ? 0 : maxSize;

			// The initial size is clamped to maxSize; with no limit (maxSize 0) it is kept.
			_initialSize = (initialSize > 0) ? ((_maxSize == 0 || initialSize <= maxSize) ? initialSize : (initialSize = maxSize)) : 0;
			// initialSize was overwritten with the clamped value above, so the list capacity and
			// the pre-fill both use it.
			_pool = new ZUniqueList<ZPoolable>(initialSize);

			EnsurePool(initialSize);
		}

		//returns true if pool has at least the desired size
		public virtual bool EnsurePool(int size)
		{
			if(size <= 0) return true;

			while(Count < size)
			{
				if(MaxSize > 0 && FreeSpace <= 0) return false;
				if(!PutObject(SpawnPoolable())) break;
			}
			return true;
		}

		protected virtual ZPoolable SpawnPoolable()
		{
			if(_creationFunc != null)
			{
				++_total;
				return _creationFunc();
			}
			
			Debug.Log("ZPool was not given a creation function");
			return null;
		}

		public virtual ZPoolable GetObject()
		{
			ZPoolable obj = null;
			if(_pool.Count > 0)
			{
				obj = _pool[0];
				_pool.RemoveAt(0);
			}
			else if(MaxSize <= 0 || _total < MaxSize)
			{
				obj = SpawnPoolable();
			}
			return obj;
		}

		public virtual bool PutObject(ZPoolable obj)
		{
			if(obj == null) return false;
			if(_pool.Contains(obj)) return true;

			_pool.Add(obj);
			return true;
		}

		public virtual bool RemoveObject(ZPoolable obj)
		{
			if(_pool.Contains(obj))
			{
				_pool.Remove(obj);
				return true;
			}
			return false;
		}
	}
}

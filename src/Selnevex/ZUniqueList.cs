/*
 * Keeps pooled objects in insertion order in a List, while a HashSet mirrors the same items. The
 * set gives constant-time Contains and lets Add reject duplicates, and each change updates both
 * collections.
 */
using System;
using System.Collections.Generic;

namespace Selnevex
{
	public class ZUniqueList<T> where T : ZPoolable
	{
		private List<T> _list;
		private HashSet<T> _set;

		public int Count
		{
			get { return _list.Count; }
		}
		/// <summary>
		/// Any index outside 0..Count-1 throws IndexOutOfRangeException, for both get and set.
		/// </summary>
		public T this[int i]
		{
			get
			{
				if(i < Count && i >= 0)
				{
					return _list[i];
				}
				else
				{
					throw new IndexOutOfRangeException("Attempted to Access ZUniqueList out of range.");
				}
			}
			set
			{
				if(i < Count && i >= 0)
				{
					_set.Remove(_list[i]);
					_list[i] = value;
					_set.Add(value);
				}
				else
				{
					throw new IndexOutOfRangeException("Attempted to Set ZUniqueList out of range.");
				}
			}
		}

		public ZUniqueList()
		{
			_list = new List<T>();
			_set = new HashSet<T>();
		}

		public ZUniqueList(int initialCapacity)
		{
			_list = new List<T>(initialCapacity);
			_set = new HashSet<T>();
		}

		public bool Contains(T obj)
		{
			return _set.Contains(obj);
		}

		public bool Add(T obj)
		{
			if(!_set.Add(obj)) return false;

			_list.Add(obj);
			return true;
		}

		public bool Remove(T obj)
		{
			if(!_set.Remove(obj)) return false;

			return _list.Remove(obj);
		}

		/// <summary>
		/// Returns false for an index past the end or for a null entry.
		/// </summary>
		public bool RemoveAt(int index)
		{
			if(Count > index && _list[index] != null)
			{
				T obj = _list[index];
				_list.RemoveAt(index);
				_set.Remove(obj);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The array must already hold at least Count items.
		/// </summary>
		public void CopyTo(ref T[] array)
		{
			_list.CopyTo(array);
		}

	}

}

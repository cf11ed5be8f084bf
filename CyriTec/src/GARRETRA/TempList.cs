/*
 * Pools reusable collections so that short-lived temporaries do not allocate each time. Each of
 * the four classes has a private constructor and keeps its own static free list and in-use
 * counter, so every closed generic type (TempList<int>, TempList<string>, and so on) has a
 * separate pool. acquire pops the most recently freed instance, or builds a new one if the pool is
 * empty, then clears it and counts it as in use. release, or Dispose at the end of a using block,
 * pushes the instance back and decrements the counter. A returned collection keeps its contents
 * until it is acquired again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GARRETRA
{
	/// <summary>
	/// A List&lt;T&gt; taken from the pool through acquire and handed back through Dispose or
	/// release. Once released, the caller must not keep using the instance, because a later acquire
	/// can give it to someone else.
	/// </summary>
	public class TempList<T> : List<T>, System.IDisposable
	{
		private TempList () : base (minAllocationSize)
		{
		}

		public const int minAllocationSize= 64;

		/// <summary>
		/// The free list is an OrderedSet, so release can detect a duplicate and acquire can take
		/// the last element. The list is never trimmed, so it grows to the largest number of lists
		/// ever out at once.
		/// </summary>
		static OrderedSet<TempList<T>> _freeList = new OrderedSet<TempList<T>>(16);
		static int _listCount = 0;

		public void Dispose ()
		{

			release (this);
		}

		public static TempList<T> acquire ()
		{
			// Post-increment compares the count from before this call. The warning therefore
			// starts with the 102nd list held at once: 101 > 100.
			if (_listCount++ > 100) {
				Debug.LogWarning (string.Format ("There are a lot ({1}) of TempList<{0}> in use! Most likely you forgot to release them after usage?", typeof(T), _listCount));
			}

			TempList<T> tmpArray;
			if (_freeList.Count <= 0) {
				tmpArray = new TempList<T> ();
			} else {
				tmpArray = _freeList.PopLast ();
			}

			// Clearing happens here instead of in release, so a pooled list still holds its old
			// items while it sits in the free list.
			tmpArray.Clear ();
			return tmpArray;
		}

		public static void release (TempList<T> tmpArray)
		{
			// A second release of the same instance is refused and logged. _listCount is not
			// decremented again, so the counter stays balanced.
			if (!_freeList.Contains (tmpArray)) {
				_freeList.Add (tmpArray);
				_listCount--;
			} else {
				Debug.LogError ("The passed List has been released multiple times!");
			}
		}
	}

	/// <summary>
	/// Same pooling scheme as TempList, applied to OrderedSet&lt;T&gt;.
	/// </summary>
	public class TempOrderedSet<T> : OrderedSet<T>, System.IDisposable
	{
		private TempOrderedSet () : base (minAllocationSize)
		{
		}

		public const int minAllocationSize= 64;

		static OrderedSet<TempOrderedSet<T>> _freeList = new OrderedSet<TempOrderedSet<T>>(16);
		static int _listCount = 0;

		public void Dispose ()
		{
			release (this);
		}

		public static TempOrderedSet<T> acquire ()
		{
			if (_listCount++ > 100) {
				Debug.LogWarning (string.Format ("There are a lot of TempOrderedSet<{0}> in use! Most likely you forgot to release them after usage?", typeof(T)));
			}

			TempOrderedSet<T> tmpArray;
			if (_freeList.Count <= 0) {
				tmpArray = new TempOrderedSet<T> ();
			} else {
				tmpArray = _freeList.PopLast ();
			}

			tmpArray.Clear ();
			return tmpArray;
		}

		public static void release (TempOrderedSet<T> tmpArray)
		{
			if (!_freeList.Contains (tmpArray)) {
				_freeList.Add (tmpArray);
				_listCount--;
			} else {
				Debug.LogError ("The passed OrderedSet has been released multiple times!");
			}
		}
	}

	public class TempDictionary<K, V> : Dictionary<K, V>, System.IDisposable
	{
		private TempDictionary () : base (minAllocationSize)
		{
		}

		public const int minAllocationSize= 64;

		static OrderedSet<TempDictionary<K, V>> _freeList = new OrderedSet<TempDictionary<K, V>>(16);
		static int _listCount = 0;

		public void Dispose ()
		{
			release (this);
		}

		public static TempDictionary<K, V> acquire ()
		{
			if (_listCount++ > 100) {
				Debug.LogWarning (string.Format ("There are a lot of TempDictionary<{0},{1}> in use! Most likely you forgot to release them after usage?", typeof(K), typeof(V)));
			}

			TempDictionary<K, V> tmpArray;
			if (_freeList.Count <= 0) {
				tmpArray = new TempDictionary<K, V> ();
			} else {
				tmpArray = _freeList.PopLast ();
			}

			tmpArray.Clear ();
			return tmpArray;
		}

		public static void release (TempDictionary<K, V> tmpArray)
		{
			if (!_freeList.Contains (tmpArray)) {
				_freeList.Add (tmpArray);
				_listCount--;
			} else {
				Debug.LogError ("The passed List to be released is not part of this pool or has been released multiple times!");
			}
		}
	}

	public class TempHashSet<T> : HashSet<T>, System.IDisposable
	{
		/// <summary>
		/// Unlike the other pools, this one uses HashSet's default capacity instead of
		/// minAllocationSize.
		/// </summary>
		private TempHashSet ()
		{
		}

		static OrderedSet<TempHashSet<T>> _freeList = new OrderedSet<TempHashSet<T>>(16);
		static int _listCount = 0;

		public void Dispose ()
		{
			release (this);
		}

		public static TempHashSet<T> acquire ()
		{
			if (_listCount++ > 100) {
				Debug.LogWarning (string.Format ("There are a lot of TempHashSet<{0}> in use! Most likely you forgot to release them after usage?", typeof(T)));
			}

			TempHashSet<T> tmpArray;
			if (_freeList.Count <= 0) {
				tmpArray = new TempHashSet<T> ();
			} else {
				tmpArray = _freeList.PopLast ();
			}

			tmpArray.Clear ();
			return tmpArray;
		}

		public static void release (TempHashSet<T> tmpArray)
		{
			if (!_freeList.Contains (tmpArray)) {
				_freeList.Add (tmpArray);
				_listCount--;
			} else {
				Debug.LogError ("The passed HashSet has been released multiple times!");
			}
		}
	}
}

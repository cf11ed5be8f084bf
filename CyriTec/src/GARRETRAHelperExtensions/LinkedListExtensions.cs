using System;
using System.Collections.Generic;

namespace GARRETRAHelperExtensions
{
	/// <summary>
	/// Predicate searches on a LinkedList, as List has them.
	/// </summary>
	public static class LinkedListExtensions
	{
		/// <summary>
		/// The first match, or the default value if there is none.
		/// </summary>
		public static T Find<T>(this LinkedList<T> list, Predicate<T> match)
		{
			foreach (var item in list)
				if (match(item))
					return item;
			return default(T);
		}

		public static List<T> FindAll<T>(this LinkedList<T> list, Predicate<T> match)
		{
			var result = new List<T>();
			list.FindAll(match, ref result);
			return result;
		}

		/// <summary>
		/// Fills result (cleared first, created if null) with the matches, in list order.
		/// </summary>
		public static void FindAll<T>(this LinkedList<T> list, Predicate<T> match, ref List<T> result)
		{
			if (result == null)
				result = new List<T>();
			result.Clear();
			foreach (var item in list)
				if (match(item))
					result.Add(item);
		}
	}
}

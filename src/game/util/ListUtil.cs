/*
 * Two list helpers: one builds every combination that takes one element from each input list in
 * turn, the other sorts a list in place by insertion sort so equal elements keep their original
 * order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Color=Microsoft.Xna.Framework.Color;

namespace game.util
{
	/// <summary>
	///     Provides methods for handling lists
	/// </summary>
	public abstract class ListUtil
	    {
		/// <summary>
		/// Starts from a single empty combination and, for each list, extends every partial
		/// combination with each of its elements; [[a, b], [c]] goes [[]] to [[a], [b]] to [[a, c],
		/// [b, c]]. A null input returns [[]], and any empty inner list makes the result empty.
		/// </summary>
		public static List<List<T>> ComputeCombinations<T>(List<List<T>> lists)
		    where T : class
		    {
			List<List<T>> result = new List<List<T>>
			    {
				new List<T>()
			    };


			if ( lists != null )
			    foreach ( List<T> list in lists )
				    {
					List<List<T>> tmp = new List<List<T>>();
					foreach ( List<T> list2 in result )
						foreach ( T t1 in list )
							{
							// Each extension is a new list so combinations that share a prefix do
							// not share storage.
							List<T> tmp1 = new List<T>(list2);
							tmp1.Add(t1);
							tmp.Add(tmp1);
							}
					result = tmp;
					}

			return result;
		    }

		public static void StableSort<T>(IList<T> list, IComparer<T> comparer)
		    {
			int i, j;
			int count = list.Count;
			for ( j = 1; j < count; j++ )
			    {
				T key = list[ j ];

				// Shifting only while the comparer returns greater than zero never moves equal
				// elements past each other, which makes the sort stable; it costs O(n²)
				// comparisons in the worst case.
				for ( i = j - 1; i >= 0 && comparer.Compare(list[ i ], key) > 0; i-- )
				    {
					list[ i + 1 ] = list[ i ];
				    }
				list[ i + 1 ] = key;
			    }
		    }

		/// <summary>
		/// The same stable insertion sort, driven by a Comparison delegate instead of an IComparer.
		/// </summary>
		public static void StableSort<T>(IList<T> list, Comparison<T> comparison)
		    {
			int n = list.Count;
			for ( int i = 1; i < n; ++i )
			    {
				T value = list[ i ];
				int j = i - 1;

				while ( j >= 0 && comparison(list[ j ], value) > 0 )
				    {
					list[ j + 1 ] = list[ j ];
					j = j - 1;
				    }
				list[ j + 1 ] = value;
			    }
		    }
	    }
}

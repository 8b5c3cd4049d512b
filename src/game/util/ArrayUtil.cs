/*
 * Static helpers that build new arrays without modifying their inputs: concatenation, inclusive
 * integer ranges, reversal, membership tests for reference types, and list-to-array conversion. No
 * method shares state with another.
 */
using System;
using System.Collections.Generic;

namespace game.util
{
    public abstract class ArrayUtil
    {
        public static T[] Copy<T>(T[] source, params T[] extras)
        {
            // The result length is source plus extras. With no extras, params passes an empty
            // array, so this returns a shallow copy of source.
            T[] newArray = new T[source.Length + extras.Length];
            Array.Copy(source, newArray, source.Length);
            Array.Copy(extras, 0, newArray, source.Length, extras.Length);
            return newArray;
        }

        public static int[] FillArray(int first, int last)
        {
            // The range is inclusive: first 3 and last 5 give length 3, holding 3, 4, 5.
            int[] result = new int[last - first + 1];
            int cpt = first;
            for (int i = 0; i < result.Length; i++)
                result[i] = cpt++;
            return result;
        }

        public static int[] ReverseIntArray(int[] array)
        {
            int[] result = new int[array.Length];
            int cpt = 0;
            for (int i = array.Length - 1; i >= 0; i--)
                result[cpt++] = array[i];
            return result;
        }

        public static bool Contains<T>(T[] array, T test) where T : class
        {
            if (test == null)
                return false;
            for (int i = 0; i < array.Length; i++)
            {
                T value = array[i];
                // Reference equality is checked first, then Equals.
                if (test == value || test.Equals(value))
                    return true;
            }
            return false;
        }

        public static T[] FromList<T>(IList<T> list)
        {
            // A null list yields an empty array rather than throwing.
            if (list == null)
                return new T[0];

            T[] array = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
                array[i] = list[i];
            return array;
        }
    }
}

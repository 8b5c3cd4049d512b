/*
 * Small string helpers that uppercase the first letter with the invariant culture and replace the
 * first or last exact, case-sensitive match of a substring.
 */
using System;

namespace game.util
{
	/// <summary>
	///     Provides many methods for processing strings
	/// </summary>
	public abstract class StringUtil
	    {
		public static string CapitalizeFirstLetter(string text)
		    {
			// Null and empty input are returned unchanged.
			if ( string.IsNullOrEmpty(text) ) return text;
			if ( text.Length == 1 ) return text.ToUpperInvariant();
			return text.Substring(0, 1).ToUpperInvariant() + text.Substring(1);
		    }


		public static string ReplaceFirstOccurrence(
			string source,
			string find,
			string replace)
		    {
			// Ordinal search is case-sensitive; ReplaceFirstOccurrence("a-b-c", "-", "+") gives
			// "a+b-c", and a missing find returns the source as is.
			int place = source.IndexOf(find, StringComparison.Ordinal);
			if ( place < 0 ) return source;
			return source.Remove(place, find.Length).Insert(place, replace);
		    }


		public static string ReplaceLastOccurrence(
			string source,
			string find,
			string replace)
		    {
			// Same as above from the end, so ("a-b-c", "-", "+") gives "a-b+c".
			int place = source.LastIndexOf(find, StringComparison.Ordinal);
			if ( place < 0 ) return source;
			return source.Remove(place, find.Length).Insert(place, replace);
		    }
	    }
}

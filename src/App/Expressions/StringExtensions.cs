/*
 * Replaces a substring, repeating until it no longer occurs.
 */
namespace App.Expressions
  {
   internal static class StringExtensions
     {
      public static string ReplaceRecursively(this string s, string oldValue, string newValue, System.StringComparison stringComparison) {
         var index = s.IndexOf(oldValue, stringComparison);
         if (index >= 0) s = s
               .Remove(index, oldValue.Length)
               .Insert(index, newValue);
         // This re-check also catches occurrences formed by a replacement, e.g. "aaa" with
         // "aa"→"a" gives "aa", then "a".
         if (s.IndexOf(oldValue, stringComparison) != -1)
            s = s.ReplaceRecursively(oldValue, newValue, stringComparison);
         return s;
         }
      }
  }

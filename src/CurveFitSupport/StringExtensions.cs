/*
 * Formatting helpers: one inserts spaces into PascalCase text, and the other uppercases the first
 * character.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

// https://stackoverflow.com/questions/5796383/insert-spaces-between-words-on-a-camel-cased-token
namespace CurveFitSupport
{
    internal static class StringExtensions
    {
        internal static string SplitPascalCase(
            this string str)
        {
            // The inner pass splits before a capital that starts a lowercase run ("XMLFile" → "XML
            // File"), and the outer pass splits after lowercase ("fitData" → "fit Data").
            return Regex.Replace(
                Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"),
                @"(\p{Ll})(\P{Ll})", "$1 $2");
        }

        internal static string CapitalizeFirst(
            this string str)
        {
            // ReSharper disable once MergeConditionalExpression
            return string.IsNullOrEmpty(str)
                ? throw new ArgumentException()
                : str.First().ToString().ToUpper() + str.Substring(1);
        }
    }
}

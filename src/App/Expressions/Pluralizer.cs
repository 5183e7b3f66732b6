/*
 * Builds English wording for counts: "is" or "are", and the singular or plural form of a word. Any
 * count below 2 keeps the singular, including 0 and negative counts. Plurals come from a
 * case-sensitive irregular table or from suffix rules, tried in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Expressions
{
	internal static class Pluralizer
	{
		static readonly char[] Vowels = new[] { 'a', 'e', 'i', 'o', 'u' };
		static readonly Dictionary<string, string> IrregularPlurals = new Dictionary<string, string>
		{
			{ "person", "people" },
			{ "man", "men" },
			{ "child", "children" },
			{ "sex", "sexes" },
			{ "move", "moves" }
		};

		public static string GetBeVerb(int count)
		{
			// Counts of 0 and 1 both give "is", so the result reads "0 items is".
			return (count < 2) ? "is" : "are";
		}

		public static string Pluralize(this string word, int count)
		{
			return (count < 2) ? word : GetPlural(word);
		}

		static string GetPlural(this string word)
		{
			// Words of fewer than 3 letters are returned unchanged, which also guarantees that
			// word[Length - 2] exists in the checks below.
			if (string.IsNullOrEmpty(word) || word.Length < 3)
			{
				return word;
			}
			else if (TryGetIrregularPlural(word, out string plural))
			{
				return plural;
			}
			else if (NeedsEsSuffix(word))
			{
				return word + "es";
			}
			else if (EndsWithConsonantY(word))
			{
				return word.Substring(0, word.Length - 1) + "ies";
			}
			else if (EndsWithConsonantO(word))
			{
				// For example, "hero" gives "heroes", but "radio" has a vowel before the o and
				// takes the plain "s".
				return word + "es";
			}

			return word + "s";
		}

		static bool TryGetIrregularPlural(string word, out string plural)
		{
			if (IrregularPlurals.ContainsKey(word))
			{
				plural = IrregularPlurals[word];
				return true;
			}

			plural = null;
			return false;
		}

		static bool NeedsEsSuffix(string word)
		{
			return new[] { "ss", "x", "ch", "sh" }.Any(word.EndsWith);
		}

		static bool EndsWithConsonantY(string word)
		{
			return word.EndsWith("y") ? IsConsonant(word[word.Length - 2]) : false;
		}

		static bool EndsWithConsonantO(string word)
		{
			return word.EndsWith("o") ? IsConsonant(word[word.Length - 2]) : false;
		}

		static bool IsConsonant(char letter)
		{
			return !IsVowel(letter);
		}

		static bool IsVowel(char letter)
		{
			// Only lowercase vowels are listed, so the comparison is case-sensitive.
			return Vowels.Contains(letter);
		}
	}
}

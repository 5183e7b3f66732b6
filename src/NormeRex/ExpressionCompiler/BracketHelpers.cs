/*
 * Returns the characters that sit directly inside a string's first bracket pair, dropping nested
 * bracket groups and stopping at the matching close bracket. For example, "(a,(b,c),d)e" yields
 * "a,,d".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ExpressionCompiler
{
    public static class BracketHelpers
    {
        public static string GetStringAtBracketLevel(string s)
        {
            return new string(GetCharacerArrayAtBracket(s).ToArray());
        }

        private static IEnumerable<char> GetCharacerArrayAtBracket(string expression)
        {
            char open = '(';
            char close = ')';

            // The string must begin with '('; an empty string fails at index 0 before this check
            // can throw.
            if (expression[0] != open)
                throw new ArgumentException("Expected: " + open.ToString());

            int openBrackets = 0;

            for (int i = 1; i < expression.Length; i++)
            {
                char currentChar = expression[i];

                // While openBrackets is above zero, characters belong to a nested group and are
                // skipped.
                if (openBrackets == 0)
                {
                    // A close bracket at the outer level ends the result; if none is found, the
                    // rest of the string is returned.
                    if (currentChar == close)
                        yield break;

                    if (currentChar == open)
                        openBrackets++;
                    else
                        yield return currentChar;
                }
                else
                {
                    if (currentChar == open)
                        openBrackets++;
                    else if (currentChar == close)
                        openBrackets--;
                }
            }
        }
    }
}

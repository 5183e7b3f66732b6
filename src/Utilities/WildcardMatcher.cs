using System;

namespace Utilities
{
    /// <summary>
    /// A state-machine wildcard matcher supporting '*', '?' and the DOS characters '&lt;', '&gt;'
    /// and '"'.
    /// </summary>
    internal static class WildcardMatcher
    {
        private const int InitialStateCount = 16;
        /// <summary>
        /// These constants are declared but the matcher tests the literal characters directly.
        /// </summary>
        private const char DosQuestionMark = (char)62;
        private const char DosStar = (char)60;
        private const char DosDot = (char)34;
        /// <summary>
        /// The MatchesWildcard
        /// method performs comparing by using
        /// the wildcard chars ("*" and "?").
        /// </summary>
        /// <param name="pattern">Pattern to match</param>
        /// <param name="value">The string which must be compared against the pattern.</param>
        public static bool MatchesWildcard(string pattern, string value)
        {
            int stringIndex, increment;
            char currentChar = '\0', patternChar = '\0';
            int[] states = new int[InitialStateCount], newStates = new int[InitialStateCount];
            int finalState, stateCount = 0;
            int patternOffset = 0;
            bool endOfString = false;
            // Empty or null input never matches, even against "*".
            if (value == null || value.Length == 0 || pattern == null || pattern.Length == 0)
                return false;
            if (pattern.Equals("*") || pattern.Equals("*.*"))
                return true;
            // Shortcut for a single leading star such as "*.txt": a case-insensitive suffix
            // compare. If it fails, the full matcher still runs, and that one is case-sensitive.
            if (pattern[0] == '*')
            {
                if (pattern.IndexOf('*', 1) == -1)
                {
                    int suffixLength = pattern.Length - 1;

                    if (value.Length >= suffixLength)
                    {
                        if (string.Compare(pattern, 1, value, value.Length - suffixLength, suffixLength, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            states[0] = 0;
            stateCount = 1;
            stringIndex = 0;
            // States are doubled pattern offsets; pattern index i maps to state 2*i, so the accept
            // state is twice the pattern length, e.g. 10 for a 5-character pattern.
            finalState = pattern.Length * 2;

            while (!endOfString)
            {
                // Lets look at the next character
                if (stringIndex < value.Length)
                {
                    currentChar = value[stringIndex];
                    increment = 1;
                    stringIndex++;
                }
                else
                {
                    // We reached the end of the string
                    // Let's see if we have reached the end of the pattern also
                    endOfString = true;
                    // If the state cannot proceed with
                    // the current character then the matching failed
                    if (states[stateCount - 1] == finalState)
                        break;
                }
                int m = 0;  // First free position to store new states
                int mbackstate = 0;  // A state with a '*' before it
                int mstate = 0;
                while (m < stateCount)
                {
                    // All state have an offset about the original pattern
                    int mpatternIndexOfState = (states[m++] + 1) / 2;
                    increment = 0;
                    bool stateHandled = false;
                    while (true)
                    {
                        if (mpatternIndexOfState == pattern.Length)
                        {
                            stateHandled = true;
                            break;
                        }
                        mpatternIndexOfState += increment;
                        patternOffset = mpatternIndexOfState * 2;
                        // The pattern reached the end, but the string didn't, so the state can not proceed
                        if (mpatternIndexOfState == pattern.Length)
                        {
                            newStates[mstate++] = finalState;
                            stateHandled = true;
                            break;
                        }
                        patternChar = pattern[mpatternIndexOfState];
                        increment = 1; // Default increment value
                        // Grows both arrays together, keeping the swap at the end valid; the
                        // margin of two covers the up to two states one step can add.
                        if (mstate >= newStates.Length - 2)
                        {
                            // we have to enlarge the arrays
                            int newSize = newStates.Length * 2;
                            int[] newArray = new int[newSize];
                            Array.Copy(newStates, newArray, newStates.Length);
                            newStates = newArray;

                            newArray = new int[newSize];
                            Array.Copy(states, newArray, states.Length);
                            states = newArray;
                        }

                        if (patternChar == '*')
                        {
                            // We have found a state with a '*'
                            // A '*' can match 0 or more characters
                            // Let's add new state to represent that
                            newStates[mstate++] = patternOffset + 0;
                            newStates[mstate++] = patternOffset + 1;
                        }
                        else if (patternChar == '>')
                        {
                            // FileDos mode
                            // "Like" this mode
                            bool hasDot = false;
                            if (!endOfString && currentChar == '.')
                            {

                                // Looks ahead for another dot so '>' consumes this dot only when
                                // it is not the last one in the value.
                                for (int scanIndex = stringIndex; scanIndex < value.Length; scanIndex++)
                                {
                                    char x = value[scanIndex];
                                    increment = 1;
                                    if (x == '.')
                                    {
                                        hasDot = true;
                                        break;
                                    }
                                }
                            }
                            if (endOfString || currentChar != '.' || hasDot)
                            {
                                // At the end of the string or the char is not a dot or
                                // there is an dot somewhere in the string
                                newStates[mstate++] = patternOffset;
                                newStates[mstate++] = patternOffset + 1;
                            }
                            else
                            {
                                newStates[mstate++] = patternOffset + 1; // Match it but don't use it
                            }
                        }
                        else
                        {
                            // Advances the offset past the current pattern character; the states
                            // stored below point to the next one.
                            patternOffset += increment * 2;
                            // See <
                            if (patternChar == '<')
                            {
                                // FileDos mode
                                if (endOfString) continue;
                                if (currentChar == '.') continue; // We don't want to match a dot

                                newStates[mstate++] = patternOffset;
                                stateHandled = true;
                                break;
                            }
                            else if (patternChar == '"')
                            {
                                // FileDos mode
                                if (endOfString) continue;
                                if (currentChar == '.')
                                {
                                    // We don't want to match a dot
                                    newStates[mstate++] = patternOffset;
                                    stateHandled = true;
                                    break;
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // The char in the pattern is a '?' or
                    // both chars are equal

                    // A surpress state that equals with the oldstate with an increased patternoffset
                    if (!stateHandled && !endOfString)
                    {
                        // '?' always consumes exactly one character, including a dot.
                        if (patternChar == '?')
                        {
                            // Match for every char possible
                            newStates[mstate++] = patternOffset;
                        }
                        else if (patternChar == currentChar)
                        {
                            // Ordinary characters are compared case-sensitively here.
                            newStates[mstate++] = patternOffset;
                        }
                    }

                    // Find out if there are states in oldstate case
                    // the pattern is like "b*a".
                    // oldstate has the states 0 (='b') and 2 (and ='a')
                    // state2 is not checked
                    if (m < stateCount && mbackstate < mstate)
                    {
                        for (; mbackstate < mstate; mbackstate++)
                        {
                            for (; m < states.Length && states[m] < newStates[mbackstate]; m++)
                            {
                            }
                        }
                    }
                }
                // No live states means no continuation can match, so fail early.
                if (mstate == 0)
                    return false;

                // Swaps the buffers instead of allocating, reusing the old array for the next
                // step.
                int[] exchange = states;
                states = newStates;
                newStates = exchange;
                stateCount = mstate;
            }
            // Only the last state is checked; the final state is the highest value, so it lands
            // last when present.
            patternOffset = states[stateCount - 1];
            return patternOffset == finalState;
        }
    }
}

/*
 * Rewrites strings through ordered chains of substring replacements whose search and replacement
 * texts come from a numeric string table, and builds delimited lists from comma-separated terms.
 * NormalizeInput rewrites only input that passes the digit-string check, and may then drop one
 * leading character. NormalizeKey lowercases first and then replaces. BuildCombinedList splits the
 * input, normalizes each term with NormalizeKey and joins keys, raw terms and table fragments into
 * one string. The helper methods cast their object arguments back to string or char[], so a value
 * of another type throws InvalidCastException.
 */
namespace TextFormatting
{
    using System;
    using System.Runtime.CompilerServices;

    internal partial class StringRewriter
    {
        /// <summary>
        /// These three fields are filled from the string table by the static constructor, after the
        /// startup hook has run.
        /// </summary>
        internal static object StaticValueA;
        internal static object StaticValueB;
        internal static object StaticValueC;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NormalizeInput(object text)
        {
            // When the check fails, the input comes back unchanged, but it is still cast to string
            // on return.
            if (IsResolvable(text))
            {
                // The replacements run in this order, and each one sees the output of the one
                // before, so a later pair can match text that an earlier pair produced.
                text = ReplaceText(text, LookupString(5050), LookupString(6962));
                text = ReplaceText(text, LookupString(5076), LookupString(6982));
                text = ReplaceText(text, LookupString(5102), LookupString(7002));
                text = ReplaceText(text, LookupString(5130), LookupString(7022));
                text = ReplaceText(text, LookupString(7042), LookupString(7048));
                text = ReplaceText(text, LookupString(7068), LookupString(7074));
                text = ReplaceText(text, LookupString(7094), LookupString(7100));
                text = ReplaceText(text, LookupString(7120), LookupString(7126));
                // Substring(1) removes exactly one leading character, whatever the length of the
                // prefix from entry 550.
                if (StartsWithText(text, LookupString(550)))
                {
                    text = SubstringFrom(text, 1);
                }
            }
            return (string) text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NormalizeKey(object text)
        {
            // Lowercasing comes first, so the replacements below only need to match lowercase
            // text; ToLower uses the current culture.
            text = ToLowerText(text);
            text = ReplaceText(text, LookupString(6122), LookupString(7146));
            text = ReplaceText(text, LookupString(6140), LookupString(7154));
            text = ReplaceText(text, LookupString(6158), LookupString(7164));
            text = ReplaceText(text, LookupString(7174), LookupString(7192));
            text = ReplaceText(text, LookupString(7204), LookupString(7222));
            text = ReplaceText(text, LookupString(7234), LookupString(7252));
            text = ReplaceText(text, LookupString(7270), LookupString(7288));
            text = ReplaceText(text, LookupString(7302), LookupString(7320));
            return (string) text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildCombinedList(object text, bool combined, bool perTerm, bool addTail)
        {
            // Splits on both the ASCII comma and the full-width comma. Without split options,
            // Split keeps empty entries, so "a,,b" gives three terms with an empty one in the
            // middle.
            string[] terms = (string[]) SplitText(text, new char[] { ',', '，' });
            string result = "";
            if (terms.Length > 0)
            {
                // A single term cannot form a combined list, so the method switches to the
                // per-term form instead.
                if (combined && terms.Length == 1)
                {
                    combined = false;
                    perTerm = true;
                }
                if (combined)
                {
                    string keyList = "";
                    string rawList = "";
                    for (int i = 0; i < terms.Length; i++)
                    {
                        string term = terms[i];
                        // Each normalized key is followed by entry 550; only ',' characters are
                        // trimmed from the end at the step below.
                        keyList = (string) ConcatThree(keyList, NormalizeKeyValue(term), LookupString(550));
                        // Each raw term is wrapped between entries 7332 and 6102, and trailing ';'
                        // characters are trimmed after the loop.
                        rawList = (string) ConcatFour(rawList, LookupString(7332), term, LookupString(6102));
                    }
                    rawList = (string) TrimEndChars(rawList, new char[] { ';' });
                    keyList = (string) TrimEndChars(keyList, new char[] { ',' });
                    // The block places the key list first and the raw list twice, with table
                    // fragments between them.
                    string[] block = new string[6];
                    block[0] = keyList;
                    block[1] = (string) LookupString(7338);
                    block[2] = rawList;
                    block[3] = (string) LookupString(7344);
                    block[4] = rawList;
                    block[5] = (string) LookupString(7352);
                    result = (string) JoinStrings(block);
                }
                // The per-term pieces are appended to result, so when both flags are set they
                // follow the combined block.
                if (perTerm)
                {
                    for (int i = 0; i < terms.Length; i++)
                    {
                        string term = terms[i];
                        string[] pieces = new string[7];
                        pieces[0] = result;
                        pieces[1] = (string) NormalizeKeyValue(term);
                        pieces[2] = (string) LookupString(7358);
                        pieces[3] = term;
                        pieces[4] = (string) LookupString(7366);
                        pieces[5] = term;
                        pieces[6] = (string) LookupString(7352);
                        result = (string) JoinStrings(pieces);
                    }
                }
            }
            // The tail is added even when the term list produced nothing.
            if (addTail)
            {
                result = (string) ConcatTwo(result, LookupString(7376));
            }
            // TrimEnd removes every trailing '|', not just one.
            result = (string) TrimEndChars(result, new char[] { '|' });
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringRewriter()
        {
            // The hook runs on every instantiation, in addition to its run from the static
            // constructor.
            InvokeStartupHook();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StringRewriter()
        {
            // The hook runs before any static field reads the string table.
            InvokeStartupHook();
            StaticValueA = LookupString(7418);
            StaticValueB = LookupString(7508);
            StaticValueC = LookupString(7638);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsResolvable(object text)
        {
            return TextUtilities.TextHelpers.IsDigitString(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int id)
        {
            // The numeric id selects the entry from the string table.
            return ResourceLookup.StringResources.GetString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            // Replaces every occurrence. A null or empty search string makes string.Replace throw.
            return ((string) text).Replace((string) oldValue, (string) newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object text, object prefix)
        {
            // StartsWith(string) compares using the current culture.
            return ((string) text).StartsWith((string) prefix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object text, int startIndex)
        {
            return ((string) text).Substring(startIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object text)
        {
            return ((string) text).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText(object text, object separators)
        {
            return ((string) text).Split((char[]) separators);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NormalizeKeyValue(object text)
        {
            return NormalizeKey(text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            return string.Concat((string) first, (string) second, (string) third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatFour(object first, object second, object third, object fourth)
        {
            return string.Concat((string) first, (string) second, (string) third, (string) fourth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimEndChars(object text, object trimChars)
        {
            // Trims all trailing characters found in the array.
            return ((string) text).TrimEnd((char[]) trimChars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object parts)
        {
            // string.Concat treats null array elements as empty strings.
            return string.Concat((string[]) parts);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTwo(object first, object second)
        {
            return string.Concat((string) first, (string) second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeStartupHook()
        {
            Startup.StartupInitializer.Initialize();
        }
    }
}

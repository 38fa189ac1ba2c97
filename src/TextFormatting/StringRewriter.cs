namespace TextFormatting
{
    using System;
    using System.Runtime.CompilerServices;

    internal partial class StringRewriter
    {
        internal static object StaticValueA;
        internal static object StaticValueB;
        internal static object StaticValueC;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NormalizeInput(object o)
        {
            // The replacements run only when the helper accepts the input as a digit string;
            // anything else comes back unchanged. A null input makes the cast below throw.
            if (IsResolvable(o))
            {
                // The replacements run in a fixed order, and each one sees the output of the
                // previous one. Reordering them can change the result.
                o = ReplaceText(o, LookupString(5050), LookupString(6962));
                o = ReplaceText(o, LookupString(5076), LookupString(6982));
                o = ReplaceText(o, LookupString(5102), LookupString(7002));
                o = ReplaceText(o, LookupString(5130), LookupString(7022));
                o = ReplaceText(o, LookupString(7042), LookupString(7048));
                o = ReplaceText(o, LookupString(7068), LookupString(7074));
                o = ReplaceText(o, LookupString(7094), LookupString(7100));
                o = ReplaceText(o, LookupString(7120), LookupString(7126));
                if (StartsWithText(o, LookupString(550)))
                {
                    // Exactly one leading character is dropped, whatever the length of the matched
                    // prefix.
                    o = SubstringFrom(o, 1);
                }
            }
            return (string) o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string NormalizeKey(object o)
        {
            // Lower-casing comes first, so the search fragments below only need to match
            // lower-case text. ToLower uses the current culture.
            o = ToLowerText(o);
            o = ReplaceText(o, LookupString(6122), LookupString(7146));
            o = ReplaceText(o, LookupString(6140), LookupString(7154));
            o = ReplaceText(o, LookupString(6158), LookupString(7164));
            o = ReplaceText(o, LookupString(7174), LookupString(7192));
            o = ReplaceText(o, LookupString(7204), LookupString(7222));
            o = ReplaceText(o, LookupString(7234), LookupString(7252));
            o = ReplaceText(o, LookupString(7270), LookupString(7288));
            o = ReplaceText(o, LookupString(7302), LookupString(7320));
            return (string) o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildCombinedList(object o, bool t, bool @as, bool bs)
        {
            // Both the ASCII comma and the full-width comma separate terms. Split never returns an
            // empty array for a non-null string. An empty input gives one empty term, so this
            // check only ever sees at least one element.
            string[] strArray = (string[]) SplitText(o, new char[] { ',', '，' });
            string str = "";
            if (strArray.Length > 0)
            {
                // A combined expression over a single term is rewritten as a per-term expression
                // instead.
                if (t && strArray.Length == 1)
                {
                    t = false;
                    @as = true;
                }
                // When both flags are still set, the per-term pieces below are appended after the
                // combined block.
                if (t)
                {
                    string str2 = "";
                    string str3 = "";
                    for (int num = 0; num < strArray.Length; num++)
                    {
                        string str4 = strArray[num];
                        // Each term is added twice: in normalized form to the key list, and raw to
                        // the second list. The raw form is also the one placed in the combined
                        // block below.
                        str2 = (string) ConcatThree(str2, NormalizeKeyValue(str4), LookupString(550));
                        str3 = (string) ConcatFour(str3, LookupString(7332), str4, LookupString(6102));
                    }
                    // TrimEnd removes every trailing ';', including any that belong to the last
                    // term itself.
                    str3 = (string) TrimEndChars(str3, new char[] { ';' });
                    str2 = (string) TrimEndChars(str2, new char[] { ',' });
                    string[] strArray3 = new string[6];
                    strArray3[0] = str2;
                    strArray3[1] = (string) LookupString(7338);
                    strArray3[2] = str3;
                    strArray3[3] = (string) LookupString(7344);
                    // The same raw-term list is placed in the block twice, in the second and fifth
                    // positions.
                    strArray3[4] = str3;
                    strArray3[5] = (string) LookupString(7352);
                    str = (string) JoinStrings(strArray3);
                }
                if (@as)
                {
                    for (int num2 = 0; num2 < strArray.Length; num2++)
                    {
                        string str5 = strArray[num2];
                        string[] strArray5 = new string[7];
                        strArray5[0] = str;
                        // Each term adds one piece: its normalized key, then the raw term twice.
                        // Pieces are appended in input order, and duplicate terms repeat.
                        strArray5[1] = (string) NormalizeKeyValue(str5);
                        strArray5[2] = (string) LookupString(7358);
                        strArray5[3] = str5;
                        strArray5[4] = (string) LookupString(7366);
                        strArray5[5] = str5;
                        strArray5[6] = (string) LookupString(7352);
                        str = (string) JoinStrings(strArray5);
                    }
                }
            }
            if (bs)
            {
                // This fragment is appended before the final trim, so any trailing '|' it carries
                // is also removed.
                str = (string) ConcatTwo(str, LookupString(7376));
            }
            // Every trailing '|' is stripped, including separators left after the last piece.
            str = (string) TrimEndChars(str, new char[] { '|' });
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringRewriter()
        {
            InitializeDependencies();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StringRewriter()
        {
            // Dependencies are initialized before the lookups that fill the static fields.
            InitializeDependencies();
            StaticValueA = LookupString(7418);
            StaticValueB = LookupString(7508);
            StaticValueC = LookupString(7638);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsResolvable(object o)
        {
            return TextUtilities.TextHelpers.IsDigitString(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int o)
        {
            return ResourceLookup.StringResources.GetString(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object o, object t, object @as)
        {
            return ((string) o).Replace((string) t, (string) @as);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object o, object t)
        {
            return ((string) o).StartsWith((string) t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object o, int t)
        {
            return ((string) o).Substring(t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object o)
        {
            return ((string) o).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText(object o, object t)
        {
            return ((string) o).Split((char[]) t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NormalizeKeyValue(object o)
        {
            return NormalizeKey(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object o, object t, object @as)
        {
            return string.Concat((string) o, (string) t, (string) @as);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatFour(object o, object t, object @as, object bs)
        {
            return string.Concat((string) o, (string) t, (string) @as, (string) bs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimEndChars(object o, object t)
        {
            return ((string) o).TrimEnd((char[]) t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object o)
        {
            return string.Concat((string[]) o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTwo(object o, object t)
        {
            return string.Concat((string) o, (string) t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Startup.StartupInitializer.Initialize();
        }
    }
}

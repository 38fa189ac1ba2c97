/*
 * Turns the current local time into formatted strings and a seconds-since-midnight count, reading
 * format patterns from a numbered string resource table and the clock through one shared helper.
 * The labeled timestamp inserts the formatted time into resource text via a token-replacement
 * helper. Creating an instance runs a startup initializer.
 */
using System;
using System.Runtime.CompilerServices;
using ResourceLookup;
using TextUtilities;
using Startup;

namespace TimeUtilities
{
    partial class TimeHelper
    {
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetLabeledTimestamp()
        {
            // The time is formatted with one resource pattern, then combined with a second
            // resource text by the token-replacement helper.
            return (string)CombineValues((string)GetStringResource(1606), GetCurrentDateTime().ToString((string)GetStringResource(1620)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string FormatCurrentTime()
        {
            return GetCurrentDateTime().ToString((string)GetStringResource(1630));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string FormatCurrentDate()
        {
            return GetCurrentDateTime().ToString((string)GetStringResource(1654));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTimeOfDayIndex()
        {
            DateTime time = GetCurrentDateTime();
            // Seconds since local midnight, 0 to 86399; for example 13:05:09 gives 13*3600+5*60+9
            // = 47109.
            return time.Hour * 3600 + time.Minute * 60 + time.Second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TimeHelper()
        {
            // Each new instance triggers the startup initializer.
            InvokeStartupHook();
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStringResource(int id)
        {
            return StringResources.GetString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentDateTime()
        {
            // Local time, so every result follows the machine's time zone.
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineValues(object text, object value)
        {
            return TextHelpers.ReplaceTokens1(text, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsAlwaysEnabled()
        {
            // Returns a constant and reads no state.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeStartupHook()
        {
            StartupInitializer.Initialize();
        }
    }
}

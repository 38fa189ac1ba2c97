/*
 * Keeps the application's options as text under keys held in string resources, with a few more in
 * the standard .NET user settings object. Text options read and write one key each, and boolean
 * options are written with bool.ToString and read back by lower-casing the text and comparing it
 * with one resource string. Positions 0 to 11 of one further key form a row of single characters:
 * getters read one position through GetFlagChar, and setters rebuild the whole row in
 * ReplaceFlagChar and store it at once. The settings file path is built once, its folder and a
 * default file are created when missing, and the path is cached in a static field.
 */
namespace SettingsStore
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Resources;

    internal partial class AppSettingsHelper
    {
        internal static string GetAppDirectory()
        {
            // Chains three wrappers: the executing assembly, then its file location, then the
            // directory part of that path.
            return (string) GetDirectoryOfPath(GetAssemblyLocation(GetExecutingAssembly()));
        }

        internal static string GetDataDirectory()
        {
            // The path is a plain concatenation with no separator inserted, so any separator has
            // to be in the resource text. The folder is checked, and created if missing, on every
            // call, not only the first.
            string path = (string) ConcatStrings(GetSpecialFolderPath(Environment.SpecialFolder.Personal), GetStringResource(7972));
            if (!DirectoryExists(path))
            {
                CreateDirectoryAt(path);
            }
            return path;
        }

        internal static string GetSettingsFilePath()
        {
            // The static constructor sets the field to an empty string, so the first call builds
            // the path and later calls return the cached value without touching the disk.
            if (GetStringLength(settingsFilePath) == 0)
            {
                settingsFilePath = ConcatStrings(GetDataDirectoryValue(), GetStringResource(7990));
                // The default content is written as UTF-8 only when no file exists, so an existing
                // file is never overwritten here.
                if (!FileExists(settingsFilePath))
                {
                    string defaultContent = (string) GetStringResource(8010);
                    WriteTextFile(settingsFilePath, defaultContent, GetUtf8Encoding());
                }
            }
            return (string) settingsFilePath;
        }

        internal static string GetTextSettingOne()
        {
            return (string) ReadSettingText(GetStringResource(8146));
        }

        internal static void SetTextSettingOne(object value)
        {
            // value.ToString() is called before the write, so a null value throws here and nothing
            // is stored.
            WriteSettingText(GetStringResource(8146), value.ToString(), true);
        }

        internal static string GetTextSettingTwo()
        {
            return (string) ReadSettingText(GetStringResource(8170));
        }

        internal static void SetTextSettingTwo(object value)
        {
            WriteSettingText(GetStringResource(8170), value.ToString(), true);
        }

        internal static bool GetBoolSettingThree()
        {
            string stored = (string) ReadSettingText(GetStringResource(8192));
            // Lower-casing first means the stored text matches whatever its case, so "True" from
            // bool.ToString compares the same as "true". Any other text, including an empty value,
            // reads as false.
            return StringEquals(ToLowerText(stored), GetStringResource(6872));
        }

        internal static void SetBoolSettingThree(bool value)
        {
            WriteSettingText(GetStringResource(8192), value.ToString(), true);
        }

        internal static bool bAfterUpdate
        {
            get
            {
                string stored = (string) ReadSettingText(GetStringResource(8218));
                return StringEquals(ToLowerText(stored), GetStringResource(6872));
            }
            set
            {
                WriteSettingText(GetStringResource(8218), value.ToString(), true);
            }
        }

        internal static bool GetBoolSettingFour()
        {
            string stored = (string) ReadSettingText(GetStringResource(8246));
            return StringEquals(ToLowerText(stored), GetStringResource(6872));
        }

        internal static void SetBoolSettingFour(bool value)
        {
            WriteSettingText(GetStringResource(8246), value, true);
        }

        /// <summary>
        /// An empty stored value falls back to resource text instead of being returned empty, so
        /// this getter never returns an empty string because of a missing entry.
        /// </summary>
        internal static string GetTextSettingFive()
        {
            string result = (string) ReadSettingText(GetStringResource(8276));
            if (GetStringLength(result) == 0)
            {
                result = (string) GetStringResource(8322);
            }
            return result;
        }

        internal static void SetTextSettingFive(object value)
        {
            WriteSettingText(GetStringResource(8276), value, true);
        }

        internal static string GetTextSettingSix()
        {
            // Same empty-value fallback as above, but the default comes from
            // DefaultValueProvider.GetAssemblyName.
            string result = (string) ReadSettingText(GetStringResource(8330));
            if (GetStringLength(result) == 0)
            {
                result = (string) GetDefaultSource();
            }
            return result;
        }

        internal static void SetTextSettingSix(object value)
        {
            WriteSettingText(GetStringResource(8330), value, true);
        }

        private static string LoadFlagString()
        {
            // A stored row shorter than the defaults is replaced as a whole, not padded. If the
            // defaults have 12 characters and the stored row has 5, all 5 stored positions are
            // dropped and the defaults are returned.
            string defaults = (string) GetStringResource(8378);
            string result = (string) ReadSettingText(GetStringResource(8406));
            if (GetStringLength(result) < GetStringLength(defaults))
            {
                result = defaults;
            }
            return result;
        }

        /// <summary>
        /// Reads the single character at the given index. If the index is past the end of the row, it
        /// reports the problem and returns the same value that the flag getters treat as on, so a
        /// missing position reads as set.
        /// </summary>
        private static string GetFlagChar(int index)
        {
            if (index >= GetStringLength(GetFlagString()))
            {
                ShowMessage(GetStringResource(8424));
                return (string) GetStringResource(5050);
            }
            return (string) SubstringOf(GetFlagString(), index, 1);
        }

        private static void ApplyFlagBit(int index, bool on)
        {
            // The two written characters come from resources 5050 and 100. The getters treat only
            // the 5050 character as on, so any other character at a position reads as off.
            if (on)
            {
                WriteFlagChar(index, GetStringResource(5050));
            }
            else
            {
                WriteFlagChar(index, GetStringResource(100));
            }
        }

        /// <summary>
        /// Rebuilds the row as the text before index, then flag, then the text after index, and
        /// stores it. For example, the row "1010" with index = 2 and flag = "x" becomes
        /// "10" + "x" + "0" = "10x0". Only a single character is accepted. Anything else is
        /// reported and nothing is written.
        /// </summary>
        private static void ReplaceFlagChar(int index, object flag)
        {
            if (GetStringLength(flag) != 1)
            {
                ShowMessage(GetStringResource(8424));
                return;
            }
            // The row is read again through LoadFlagString, so each flag write rebuilds and saves
            // the whole row, including any defaults substituted for a short stored row.
            string row = (string) GetFlagString();
            string newRow = "";
            if (index > 0)
            {
                // For index 0 the prefix stays empty, so the new character becomes the first one.
                newRow = (string) RemoveTail(row, index);
            }
            newRow = (string) ConcatStrings(newRow, flag);
            if (index < GetStringLength(row))
            {
                newRow = (string) ConcatStrings(newRow, SubstringFrom(row, index + 1));
            }
            // The save argument is true, so every single flag change is persisted at once.
            WriteSettingText(GetStringResource(8406), newRow, true);
        }

        internal static bool GetFlag0()
        {
            // Each flag getter reads one position of the shared row and is true only when that
            // character equals resource 5050. Out-of-range positions also return that character
            // from GetFlagChar.
            return StringEquals(ReadFlagChar(0), GetStringResource(5050));
        }

        internal static void SetFlag0(bool value)
        {
            // Each flag setter runs SetFlagBit, then ApplyFlagBit, then WriteFlagChar, then
            // ReplaceFlagChar, so it is a full read, modify and write of the row.
            SetFlagBit(0, value);
        }

        internal static bool GetFlag1()
        {
            return StringEquals(ReadFlagChar(1), GetStringResource(5050));
        }

        internal static void SetFlag1(bool value)
        {
            SetFlagBit(1, value);
        }

        internal static bool GetFlag2()
        {
            return StringEquals(ReadFlagChar(2), GetStringResource(5050));
        }

        internal static void SetFlag2(bool value)
        {
            SetFlagBit(2, value);
        }

        internal static bool GetFlag3()
        {
            return StringEquals(ReadFlagChar(3), GetStringResource(5050));
        }

        internal static void SetFlag3(bool value)
        {
            SetFlagBit(3, value);
        }

        internal static bool GetFlag4()
        {
            return StringEquals(ReadFlagChar(4), GetStringResource(5050));
        }

        internal static void SetFlag4(bool value)
        {
            SetFlagBit(4, value);
        }

        internal static bool GetFlag5()
        {
            return StringEquals(ReadFlagChar(5), GetStringResource(5050));
        }

        internal static void SetFlag5(bool value)
        {
            SetFlagBit(5, value);
        }

        internal static bool GetFlag6()
        {
            return StringEquals(ReadFlagChar(6), GetStringResource(5050));
        }

        internal static void SetFlag6(bool value)
        {
            SetFlagBit(6, value);
        }

        internal static bool GetFlag7()
        {
            return StringEquals(ReadFlagChar(7), GetStringResource(5050));
        }

        internal static void SetFlag7(bool value)
        {
            SetFlagBit(7, value);
        }

        internal static bool GetDebugEnabled()
        {
            // Position 8 of the row, handled the same way as the numbered flags.
            return StringEquals(ReadFlagChar(8), GetStringResource(5050));
        }

        internal static void SetDebugEnabled(bool value)
        {
            SetFlagBit(8, value);
        }

        internal static bool GetFlag9()
        {
            return StringEquals(ReadFlagChar(9), GetStringResource(5050));
        }

        internal static void SetFlag9(bool value)
        {
            SetFlagBit(9, value);
        }

        internal static bool GetFlag10()
        {
            return StringEquals(ReadFlagChar(10), GetStringResource(5050));
        }

        internal static void SetFlag10(bool value)
        {
            SetFlagBit(10, value);
        }

        /// <summary>
        /// Position 11 holds a digit, not an on/off character. Examples: "4" gives 4, "1" fails the
        /// range check and gives 2, and a non-numeric character makes Convert.ToInt16 throw, so the
        /// default 2 is kept.
        /// </summary>
        internal static int ReadDecimalCount()
        {
            int num = 2;
            try
            {
                num = ParseShortValue(ReadFlagChar(11));
            }
            catch
            {
            }
            // Only 2 to 5 pass, and every other parsed value collapses to 2.
            if (num <= 1 || num >= 6)
            {
                return 2;
            }
            return num;
        }

        internal static void WriteDecimalCount(int count)
        {
            // The count is written as its decimal text. A value such as 10 becomes "10", which has
            // two characters, so ReplaceFlagChar reports it and writes nothing.
            WriteFlagChar(11, count.ToString());
        }

        internal static string GetLastSelectedPath()
        {
            string result;
            try
            {
                // Any exception while reading the user settings object yields an empty string.
                result = (string) GetLastSelPathValue(GetSettingsDefault());
            }
            catch
            {
                result = "";
            }
            return result;
        }

        internal static void SetLastSelectedPath(object value)
        {
            try
            {
                // The value is saved immediately after being set. Failures in either the set or
                // the save are swallowed, so callers get no sign that the path was not kept.
                SetLastSelPathValue(GetSettingsDefault(), value);
                SaveSettings(GetSettingsDefault());
            }
            catch
            {
            }
        }

        internal static int GetDecimalsSetting()
        {
            int result;
            try
            {
                result = GetDecimalsValue(GetSettingsDefault());
            }
            catch
            {
                // The fallback here is 3, while ReadDecimalCount falls back to 2; the two values
                // come from different stores.
                result = 3;
            }
            return result;
        }

        internal static bool GetShowGcd()
        {
            bool result;
            try
            {
                result = GetShowGcdValue(GetSettingsDefault());
            }
            catch
            {
                // A failed read defaults to showing, not hiding.
                result = true;
            }
            return result;
        }

        public AppSettingsHelper()
        {
            // The startup hook runs on every instance construction as well as once in the static
            // constructor.
            InvokeStartupHook();
        }

        static AppSettingsHelper()
        {
            // The hook runs before the cached path is reset, so the path field is set to an empty
            // string only after initialization.
            InvokeStartupHook();
            settingsFilePath = "";
        }

        internal static object GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        internal static object GetAssemblyLocation(object assembly)
        {
            return ((Assembly) assembly).Location;
        }

        internal static object GetDirectoryOfPath(object path)
        {
            return Path.GetDirectoryName((string) path);
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>
        /// Every key, default and message in this class is fetched by numeric id through this call.
        /// </summary>
        internal static object GetStringResource(int id)
        {
            return global::ResourceLookup.StringResources.GetString(id);
        }

        internal static object ConcatStrings(object first, object second)
        {
            // Both arguments are cast to string, so passing a non-string object throws
            // InvalidCastException.
            return string.Concat((string) first, (string) second);
        }

        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string) path);
        }

        internal static object CreateDirectoryAt(object path)
        {
            return Directory.CreateDirectory((string) path);
        }

        internal static int GetStringLength(object text)
        {
            // Casting and reading Length means a null argument throws instead of counting as zero.
            return ((string) text).Length;
        }

        internal static object GetDataDirectoryValue()
        {
            return GetDataDirectory();
        }

        internal static bool FileExists(object path)
        {
            return File.Exists((string) path);
        }

        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        internal static bool WriteTextFile(object path, object text, object encoding)
        {
            return global::TextUtilities.TextHelpers.WriteTextWithEncoding(path, text, encoding);
        }

        internal static object ReadSettingText(object key)
        {
            // All text settings are read through SettingsStore2.FormatValue with the resource key.
            return global::ConfigPersistence.SettingsStore2.FormatValue(key);
        }

        internal static bool WriteSettingText(object key, object value, bool save)
        {
            // The save flag is passed through to SettingsStore2.StoreValue unchanged.
            return global::ConfigPersistence.SettingsStore2.StoreValue(key, value, save);
        }

        internal static object ToLowerText(object text)
        {
            return ((string) text).ToLower();
        }

        internal static bool StringEquals(object first, object second)
        {
            // Uses string equality, which compares by value and is case-sensitive; the
            // case-insensitive reads come from calling ToLowerText first.
            return (string) first == (string) second;
        }

        internal static object GetDefaultSource()
        {
            return global::SettingsStore.DefaultValueProvider.GetAssemblyName();
        }

        internal static object GetFlagString()
        {
            return LoadFlagString();
        }

        internal static void ShowMessage(object message)
        {
            // Flag-row problems are logged as warnings rather than thrown, so callers continue
            // with the fallback value.
            global::ErrorReporter.Logger.Warning(message);
        }

        internal static object SubstringOf(object text, int startIndex, int length)
        {
            return ((string) text).Substring(startIndex, length);
        }

        internal static void WriteFlagChar(int index, object flag)
        {
            ReplaceFlagChar(index, flag);
        }

        internal static object RemoveTail(object text, int startIndex)
        {
            return ((string) text).Remove(startIndex);
        }

        internal static object SubstringFrom(object text, int startIndex)
        {
            return ((string) text).Substring(startIndex);
        }

        internal static object ReadFlagChar(int index)
        {
            return GetFlagChar(index);
        }

        internal static void SetFlagBit(int index, bool on)
        {
            ApplyFlagBit(index, on);
        }

        internal static short ParseShortValue(object text)
        {
            // Convert.ToInt16 returns 0 for null and throws on non-numeric or out-of-range text.
            return Convert.ToInt16((string) text);
        }

        internal static object GetSettingsDefault()
        {
            // The settings getters below cast this object to Settings to read or write named
            // properties, so each cast shares this single default instance.
            return global::ZalneVel.Properties.Settings.Default;
        }

        internal static object GetLastSelPathValue(object settings)
        {
            return ((global::ZalneVel.Properties.Settings) settings).KY_LastSelPath;
        }

        internal static void SetLastSelPathValue(object settings, object path)
        {
            ((global::ZalneVel.Properties.Settings) settings).KY_LastSelPath = (string) path;
        }

        internal static void SaveSettings(object settings)
        {
            ((global::System.Configuration.SettingsBase) settings).Save();
        }

        internal static int GetDecimalsValue(object settings)
        {
            return ((global::ZalneVel.Properties.Settings) settings).KY_iDecimals;
        }

        internal static bool GetShowGcdValue(object settings)
        {
            return ((global::ZalneVel.Properties.Settings) settings).GC_ShowGCD;
        }

        internal static void InvokeStartupHook()
        {
            global::Startup.StartupInitializer.Initialize();
        }

        /// <summary>
        /// Holds the cached settings file path as an object; it is empty until GetSettingsFilePath
        /// first builds it.
        /// </summary>
        private static object settingsFilePath;
    }

}

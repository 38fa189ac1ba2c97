/*
 * Reads and writes line-based key/value settings files, where lookups split each line at its first
 * '=' into a key and a value. Every file operation first passes its path through ResolvePath,
 * which falls back to the instance's defaultPath and places short names without a backslash in the
 * application directory. Updates read the whole file into a string, close it, then reopen it with
 * FileMode.Create to truncate it and write the new text, so each write replaces the full file.
 * MergeList and the AddListItem methods build on ReadValue and SetValueInFile to keep a list of
 * unique items under one key.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace ConfigStore
{
    internal class ConfigFile
    {
        /// <summary>
        /// Held as object and cast to string wherever it is used; the default value comes from a
        /// resource string, and the path constructor overwrites it.
        /// </summary>
        internal object defaultPath;

        /// <summary>
        /// Runs the startup hook before anything else, then loads the default path from the
        /// resource table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConfigFile()
        {
            InvokeStartupHook();
            defaultPath = GetResourceString(6084);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the startup hook still runs and the resource
        /// default is replaced by the given path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConfigFile(string path) : this()
        {
            defaultPath = path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ResolvePath(string path)
        {
            // An empty argument means the default path. A path with a backslash, or one of 20 or
            // more characters, is returned unchanged. Any other name gets the application
            // directory and a resource string prepended, so a 9-character "app.cfg.x" is placed
            // there.
            if (path.Length == 0)
            {
                path = (string)defaultPath;
            }

            if (path.IndexOf('\\') != -1)
            {
                return path;
            }

            if (path.Length >= 20)
            {
                return path;
            }

            return string.Concat(SettingsStore.AppSettingsHelper.GetAppDirectory(), GetResourceString(18), path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ReadDefaultValue(string key)
        {
            return ReadValue(key, (string)defaultPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ReadValue(string key, string filePath)
        {
            // A missing file or a missing key both give the empty string, so callers cannot tell
            // the two apart.
            filePath = ResolvePath(filePath);
            if (!File.Exists(filePath))
            {
                return "";
            }

            string value = "";
            FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // The split is at the first '=', so the line "a=b=c" read with key "a" yields
                // "b=c". Keys are compared exactly, with surrounding spaces kept.
                int index = line.IndexOf('=');
                if (index == -1)
                {
                    continue;
                }

                string lineKey = line.Remove(index);
                string lineValue = line.Substring(index + 1);
                if (key == lineKey)
                {
                    value = lineValue;
                    // Only the first matching line counts; later lines with the same key are
                    // ignored.
                    break;
                }
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Hashtable ReadAllSettings(string filePath)
        {
            filePath = ResolvePath(filePath);
            Hashtable settings = new Hashtable();
            if (!File.Exists(filePath))
            {
                return settings;
            }

            FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int index = line.IndexOf('=');
                if (index == -1)
                {
                    continue;
                }

                // Lines that begin with this resource string are skipped even when they contain
                // '='.
                if (line.StartsWith(GetResourceString(6102)))
                {
                    continue;
                }

                string key = line.Remove(index);
                string value = line.Substring(index + 1);
                // With duplicate keys, the earliest line wins, which matches ReadValue's
                // first-match rule.
                if (!settings.ContainsKey(key))
                {
                    settings.Add(key, value);
                }
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();
            return settings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetDefaultValue(string key, string value)
        {
            return SetValueInFile(key, value, (string)defaultPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetValueInFile(string key, string value, string filePath)
        {
            filePath = ResolvePath(filePath);
            // For a new file, FileMode.Create makes it empty, the read loop finds no lines, and
            // the content becomes just the appended entry.
            bool exists = File.Exists(filePath);
            if (!exists)
            {
                // The folder is created first so that File.Open can create the file inside it. A
                // bare name's folder is the current directory.
                string directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            FileStream stream = File.Open(filePath, exists ? FileMode.Open : FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);

            string content = "";
            bool found = false;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int index = line.IndexOf('=');
                // There is no break here, so every line with this key is rewritten, not only the
                // first. Lines without '=' pass through unchanged.
                if (index != -1 && key == line.Remove(index))
                {
                    line = key + GetResourceString(6050) + value;
                    found = true;
                }

                // Every kept line is re-terminated with Environment.NewLine, so the original line
                // endings are normalised on rewrite.
                content = content + line + Environment.NewLine;
            }

            if (!found)
            {
                content = string.Concat(new string[] { content, key, GetResourceString(6050), value, Environment.NewLine });
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();

            // The reader has been closed before this point; reopening with FileMode.Create
            // truncates the file before the rebuilt content is written.
            stream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextWriter writer = new StreamWriter(stream, Encoding.UTF8);
            writer.Write(content);
            writer.Close();
            writer.Dispose();
            stream.Close();
            stream.Dispose();
            // Reaching the end returns true; I/O failures surface as exceptions rather than a
            // false result.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool RewriteFile(string key, string filePath)
        {
            filePath = ResolvePath(filePath);
            if (!File.Exists(filePath))
            {
                return false;
            }

            FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);

            string content = "";
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Unlike ReadValue, leading whitespace is ignored here and the match is by prefix
                // on key plus the separator resource string. Every matching line is dropped.
                if (line.TrimStart().StartsWith(key + GetResourceString(6050)))
                {
                    continue;
                }

                content = content + line + Environment.NewLine;
            }

            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();

            stream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextWriter writer = new StreamWriter(stream, Encoding.UTF8);
            writer.Write(content);
            writer.Close();
            writer.Dispose();
            stream.Close();
            stream.Dispose();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetValues(Hashtable values, string filePath)
        {
            bool result = true;
            // Each key triggers a full read and rewrite of the file. New keys are appended in the
            // Hashtable's enumeration order.
            foreach (object key in values.Keys)
            {
                if (!SetValueInFile(key.ToString(), values[key].ToString(), filePath))
                {
                    result = false;
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AddListItemToDefault(string key, string items)
        {
            // Reading, merging and writing happen as separate file opens, so the file is reread
            // for every call.
            string current = ReadDefaultValue(key);
            string merged = MergeList(current, items);
            return SetValueInFile(key, merged, (string)defaultPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool AddListItem(string key, string items, string filePath)
        {
            string current = ReadValue(key, filePath);
            string merged = MergeList(current, items);
            return SetValueInFile(key, merged, filePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string MergeList(string existing, string added)
        {
            // Both the ASCII comma and the fullwidth comma split items. Items are compared
            // exactly, with no trimming, so "a" and " a" stay separate. An empty existing string
            // holds no items.
            string[] existingItems = existing.Length == 0 ? new string[0] : existing.Split(new char[] { ',', '，' });
            // An empty added string splits into one empty item, which is kept as an item if none
            // is present yet.
            string[] addedItems = added.Split(new char[] { ',', '，' });
            ArrayList items = new ArrayList();

            foreach (string item in existingItems)
            {
                if (!items.Contains(item))
                {
                    items.Add(item);
                }
            }

            foreach (string item in addedItems)
            {
                if (!items.Contains(item))
                {
                    items.Add(item);
                }
            }

            string result = "";
            foreach (object item in items)
            {
                // Each item is followed by the separator resource string. The trailing separator
                // is removed afterwards by dropping one character, so for existing "a,b" and added
                // "b,c" the items are a, b and c.
                result = result + item.ToString() + GetResourceString(550);
            }

            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeStartupHook()
        {
            // Called from the parameterless constructor, so it runs for every new instance.
            Startup.StartupInitializer.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetResourceString(int id)
        {
            return ResourceLookup.StringResources.GetString(id);
        }
    }
}

/*
 * Reads and writes text and byte files, and reshapes strings for display, file naming and
 * numbering. The file methods open streams through File.Open via the thin object-typed wrappers at
 * the end of the class, read or write, then close. Some of them let exceptions through, while
 * others turn them into false, null, "" or a logged message. The string helpers measure width by
 * counting characters from code 255 up as two columns, cut text into width-limited chunks, pull
 * out bracketed or quoted tokens, split paths into folder, name and extension, and shift the
 * number inside a name. Patterns, separators, encoding names and messages come by index from
 * ResourceLookup.StringResources, errors go to WindowLogger.WindowTextLauncher, and the only
 * shared state is fullWidthBraceChecked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TextFileTools
{
    /// <summary>
    /// Holds instance and static helpers side by side. The instance methods read no fields, so
    /// every instance gives the same results.
    /// </summary>
    class TextFileHelper
    {
        /// <summary>
        /// Set by the first call of ExpandBracedTemplate with non-empty text. The full-width brace
        /// warning is therefore logged at most once while this static field lives, and every caller
        /// shares it.
        /// </summary>
        static bool fullWidthBraceChecked;

        /// <summary>
        /// TXT写入
        /// </summary>
        internal bool WriteBytesToFile(string path, byte[] data)
        {
            try
            {
                // FileMode.Create truncates an existing file. A null array, or any I/O error,
                // returns false, and the file is closed either way.
                using (Stream stream = (Stream)OpenFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    WriteStreamBytes(stream, data, 0, data.Length);
                    // Flushes before the explicit dispose. The using block disposes the stream
                    // again at its end, which a Stream allows.
                    FlushStream(stream);
                    DisposeStream(stream);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// TXT没有的写入,如果有将覆盖
        /// </summary>
        internal bool WriteBytesPrefixToFile(string path, byte[] data, int count)
        {
            // Writes only the first count bytes of data. A count larger than data.Length, or a
            // negative one, throws inside the try and gives false, after FileMode.Create has
            // already emptied the file.
            try
            {
                using (Stream stream = (Stream)OpenFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    WriteStreamBytes(stream, data, 0, count);
                    FlushStream(stream);
                    DisposeStream(stream);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 返回字节流
        /// </summary>
        internal byte[] ReadFileBytes(string path)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                if (!FileInfoExists(fileInfo))
                {
                    // A missing file gives null, and so does any exception below.
                    return null;
                }
                // A file of 2 GiB or more overflows the int conversion, which throws and so
                // returns null.
                int length = ConvertLongToInt(GetFileLength(fileInfo));
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] data = new byte[length];
                    length = ReadStreamBytes(stream, data, 0, data.Length);
                    DisposeStream(stream);
                    return data;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 将源从一个编码，转换成目标编码
        /// </summary>
        internal string ConvertTextEncoding(string text, Encoding sourceEncoding, Encoding targetEncoding)
        {
            // Encodes the text with the source encoding, converts the bytes to the target
            // encoding, and decodes them with the target. A character that either encoding cannot
            // represent comes back as that encoding's fallback substitute.
            Byte[] sourceBytes = (Byte[])GetEncodingBytes(sourceEncoding, ToCharArray(text));
            Byte[] targetBytes = (Byte[])ConvertEncodingBytes(sourceEncoding, targetEncoding, sourceBytes);
            return (String)DecodeBytes(targetEncoding, targetBytes);
        }

        /// <summary>
        /// 读取文本文件全部内容
        /// </summary>
        internal static string ReadFileText(object path)
        {
            FileInfo fileInfo = new FileInfo((string)path);
            // A missing file gives "" instead of an exception. Other I/O errors still propagate,
            // because there is no catch.
            if (!FileInfoExists(fileInfo))
            {
                return "";
            }
            using (FileStream stream = (FileStream)OpenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Encoding.Default decides the code page. StreamReader still switches encoding
                // when the file starts with a byte-order mark.
                TextReader reader = new StreamReader(stream, (Encoding)GetDefaultEncoding());
                string content = (string)ReadTextToEnd(reader);
                CloseTextReader(reader);
                DisposeTextReader(reader);
                CloseStream(stream);
                DisposeStream(stream);
                return content;
            }
        }

        /// <summary>
        /// 按指定编码读取文本文件全部内容
        /// </summary>
        internal static string ReadTextWithEncoding(object path, object encoding)
        {
            // Follows the same flow as ReadFileText but uses the caller's encoding, which must be
            // an Encoding instance. A null encoding makes the StreamReader constructor throw.
            FileInfo fileInfo = new FileInfo((string)path);
            if (!FileInfoExists(fileInfo))
            {
                return "";
            }
            FileStream stream = (FileStream)OpenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, (Encoding)encoding);
            string content = (string)ReadTextToEnd(reader);
            CloseTextReader(reader);
            DisposeTextReader(reader);
            CloseStream(stream);
            DisposeStream(stream);
            return content;
        }

        /// <summary>
        /// 读取文本文件全部数据
        /// </summary>
        internal static List<string> ReadLinesFromFile(object path, object encoding, bool keepEmptyLines)
        {
            List<string> lines = new List<string>();
            // The returned list always begins with one empty string, even when the file is
            // missing, so the file's real lines start at index 1.
            lines.Add("");
            FileInfo fileInfo = new FileInfo((string)path);
            if (!fileInfo.Exists)
            {
                return lines;
            }
            if (encoding == null)
            {
                // With no encoding given, the encoding named by resource string 0 is used.
                encoding = Encoding.GetEncoding(ResourceLookup.StringResources.GetString(0));
            }
            FileStream stream = File.Open((string)path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, (Encoding)encoding);
            // ReadLine ends a line at \r, \n or \r\n and drops the terminator. Empty lines are
            // kept only when keepEmptyLines is set.
            String line = reader.ReadLine();
            while (line != null)
            {
                if (line.Length == 0)
                {
                    if (keepEmptyLines)
                    {
                        lines.Add(line);
                    }
                }
                else
                {
                    lines.Add(line);
                }
                line = reader.ReadLine();
            }
            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();
            return lines;
        }

        /// <summary>
        /// 以UTF8编码读取文件全部内容
        /// </summary>
        internal static string ReadFileUtf8Text(object path)
        {
            // A missing file gives "".
            if (!FileExists(path))
            {
                return "";
            }
            FileInfo fileInfo = new FileInfo((string)path);
            // The length is read before the try. A file that vanishes at this point, or one of 2
            // GiB or more, throws out of the method instead of giving "".
            int length = ConvertLongToInt(GetFileLength(fileInfo));
            byte[] data = new byte[length];
            try
            {
                FileStream stream = new FileStream((string)path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // A single Read call fills the buffer. Only an exception while opening or reading
                // is turned into "".
                length = ReadStreamBytes(stream, data, 0, data.Length);
                DisposeStream(stream);
            }
            catch
            {
                return "";
            }
            // Encoding.UTF8.GetString keeps a leading UTF-8 byte-order mark as the character
            // U+FEFF in the result.
            return (string)DecodeBytes(GetUtf8Encoding(), data);
        }

        /// <summary>
        /// 写文本初始化
        /// </summary>
        internal static bool WriteTextFile(object path, object text)
        {
            // Passes a null encoding, so StreamWriter's own default encoding is used.
            return WriteTextInternal(path, text, null);
        }

        /// <summary>
        /// 写文本初始化
        /// </summary>
        internal static bool WriteTextWithEncoding(object path, object text, object encoding)
        {
            // Creates the parent folder first when it is missing. A bare file name has an empty
            // directory name and skips this step.
            string folder = (string)GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !DirectoryExists(folder))
            {
                CreateDirectory(folder);
            }

            // FileMode.Create empties an existing file. The text is written with WriteLine, so a
            // line break always follows it. The method returns true whenever it returns at all,
            // because any failure throws.
            FileStream stream = (FileStream)OpenFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            TextWriter writer;
            if (encoding == null)
            {
                writer = new StreamWriter(stream);
            }
            else
            {
                writer = new StreamWriter(stream, (Encoding)encoding);
            }
            WriteLineToWriter(writer, text);
            CloseTextWriter(writer);
            DisposeTextWriter(writer);
            CloseStream(stream);
            DisposeStream(stream);
            return true;
        }

        /// <summary>
        /// 向文件里追加数据
        /// </summary>
        internal static bool AppendTextToFile(object path, object text)
        {
            try
            {
                // Appends when the file exists; otherwise FileMode.Create makes a new file.
                FileMode mode = FileMode.Append;
                if (!FileExists(path))
                {
                    mode = FileMode.Create;
                }
                // FileShare.Write lets other writers keep the file open while this one appends,
                // but blocks readers.
                FileStream stream = (FileStream)OpenFileStream(path, mode, FileAccess.Write, FileShare.Write);
                TextWriter writer = new StreamWriter(stream);
                WriteLineToWriter(writer, text);
                CloseTextWriter(writer);
                DisposeTextWriter(writer);
                CloseStream(stream);
                DisposeStream(stream);
            }
            catch (Exception ex)
            {
                // A failure is reported with the exception message and the path. The method still
                // returns true, so its result does not show whether the write happened.
                ReportError(ConcatFourStrings(LookupString(16), GetExceptionMessage(ex), LookupString(48), path));
            }

            return true;
        }

        /// <summary>
        /// 在路径中写入文件，追加模式下文件存在则追加，否则创建或覆盖
        /// </summary>
        internal void WriteLinesToFileWithMode(string path, string text, bool append, Encoding encoding)
        {
            FileMode mode = FileMode.Append;
            // Appends only when append is set and the file already exists; otherwise the file is
            // created or emptied.
            if (!append || !FileExists(path))
            {
                mode = FileMode.Create;
            }
            // FileMode.Append accepts only FileAccess.Write, so ReadWrite is used only together
            // with FileMode.Create.
            FileAccess access = mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite;
            FileStream stream = (FileStream)OpenFileStream(path, mode, access, FileShare.ReadWrite);
            // As in WriteTextWithEncoding, no encoding means UTF-8 without a byte-order mark.
            TextWriter writer = encoding == null ? new StreamWriter(stream) : new StreamWriter(stream, encoding);
            WriteLineToWriter(writer, text);
            CloseTextWriter(writer);
            DisposeTextWriter(writer);
            CloseStream(stream);
            DisposeStream(stream);
        }

        /// <summary>
        /// Encodes the text with the encoding named by resource 58, converts the bytes to the
        /// encoding named by resource 74, and decodes them with the latter. Encoding.GetEncoding
        /// throws when a name is unknown.
        /// </summary>
        internal string ConvertEncodedString(string text)
        {
            Encoding sourceEncoding = (Encoding)GetEncodingByName(LookupString(58));
            Encoding targetEncoding = (Encoding)GetEncodingByName(LookupString(74));
            byte[] bytes = (byte[])GetStringBytes(sourceEncoding, text);
            bytes = (byte[])ConvertEncodingBytes(sourceEncoding, targetEncoding, bytes);
            return (string)DecodeBytes(targetEncoding, bytes);
        }

        /// <summary>
        /// Does the same as ConvertEncodedString in the opposite direction, from resource 74's
        /// encoding to resource 58's.
        /// </summary>
        internal string ConvertEncodedStringRoundTrip(string text)
        {
            Encoding sourceEncoding = (Encoding)GetEncodingByName(LookupString(74));
            Encoding targetEncoding = (Encoding)GetEncodingByName(LookupString(58));
            byte[] bytes = (byte[])GetStringBytes(sourceEncoding, text);
            bytes = (byte[])ConvertEncodingBytes(sourceEncoding, targetEncoding, bytes);
            return (string)DecodeBytes(targetEncoding, bytes);
        }

        /// <summary>
        /// Counts each character below code 255 as one column and each one from 255 up as two, so
        /// "ab中" gives 1 + 1 + 2 = 4. Null text throws.
        /// </summary>
        internal static int GetDisplayWidth(object text)
        {
            char[] chars = (char[])ToCharArray(text);
            int width = 0;
            for (int i = 0; i < chars.Length; i++)
            {
                int code = GetCharCode(chars[i]);
                if (code >= 255)
                {
                    width += 2;
                }
                else
                {
                    width++;
                }
            }
            return width;
        }

        /// <summary>
        /// Rounds with Math.Round, which sends midpoints to the even neighbour, then pads the
        /// fraction of the current-culture text with copies of resource 88 until it has decimals
        /// characters. A whole number gets resource 94 appended before the padding, even when
        /// decimals is 0.
        /// </summary>
        internal string FormatNumberWithDecimals(double value, int decimals)
        {
            value = RoundValue(value, decimals);
            string text = value.ToString();
            int dotIndex = IndexOfChar(text, '.');
            if (dotIndex < 0)
            {
                text = (string)ConcatStrings(text, LookupString(94));
                for (int i = 0; i < decimals; i++)
                {
                    text = (string)ConcatStrings(text, LookupString(88));
                }
                return text;
            }
            string fraction = (string)SubstringFrom(text, dotIndex + 1);
            // The loop starts at the fraction's current length, so it adds nothing when the
            // fraction is already long enough.
            for (int i = GetStringLength(fraction); i < decimals; i++)
            {
                text = (string)ConcatStrings(text, LookupString(88));
            }
            return text;
        }

        internal string RoundNumericString(string text, int decimals)
        {
            try
            {
                // Adding just under half a unit in the last kept place and then cutting off the
                // rest rounds half up. "1.236" becomes about 1.241 and is cut to "1.24"; "1.234"
                // becomes about 1.239 and gives "1.23". Unparsable text, or any decimals other
                // than 1 or 2, returns the text unchanged.
                if (decimals == 2)
                {
                    float value = ParseSingle(text);
                    value += 0.00499999f;
                    string result = value.ToString();
                    try
                    {
                        // The cut relies on '.' as the decimal separator in the current culture.
                        // A whole number has none and stays as it is; when the cut index is past
                        // the end, the empty catch keeps the uncut string.
                        if (IndexOfChar(result, '.') != -1)
                        {
                            result = (string)RemoveFromIndex(result, IndexOfChar(result, '.') + 3);
                        }
                    }
                    catch
                    {
                    }
                    return result;
                }
                // Does the same with one kept digit: "0.26" becomes about 0.31 and gives "0.3",
                // while "0.24" becomes about 0.29 and gives "0.2".
                if (decimals == 1)
                {
                    float value = ParseSingle(text);
                    value += 0.04999999f;
                    string result = value.ToString();
                    try
                    {
                        if (IndexOfChar(result, '.') != -1)
                        {
                            result = (string)RemoveFromIndex(result, IndexOfChar(result, '.') + 2);
                        }
                    }
                    catch
                    {
                    }
                    return result;
                }
            }
            catch
            {
            }
            return text;
        }

        /// <summary>
        /// Builds one string with resource 100 placed after each chunk and splits it on '∴' to give
        /// the chunks. Width is counted as in GetDisplayWidth.
        /// </summary>
        internal string[] SplitTextByWidth(string text, int maxWidth)
        {
            char[] chars = (char[])ToCharArray(text);
            int width = 0;
            string result = "";
            for (int i = 0; i < chars.Length; i++)
            {
                int code = GetCharCode(chars[i]);
                if (code >= 255)
                {
                    width += 2;
                }
                else
                {
                    width++;
                }
                result = (string)ConcatStrings(result, chars[i].ToString());
                // The chunk closes once the running width reaches maxWidth and the count restarts.
                // A double-width character that passes the limit stays in the chunk it ends, so
                // with maxWidth 3 the text "ab中c" closes after 中 at width 4.
                if (width >= maxWidth)
                {
                    result = (string)ConcatStrings(result, LookupString(100));
                    width = 0;
                }
            }
            char[] separator = new char[1];
            separator[0] = '∴';
            return (string[])SplitByChars(result, separator);
        }

        /// <summary>
        /// Uses the same width rule but collects the chunks directly. "abc" with maxWidth 2 gives
        /// ["ab", "c"]. A chunk that closes on the last character is added only once, by the first
        /// branch, and empty text gives an empty list.
        /// </summary>
        internal static List<string> SplitTextByWidthToList(object text, int maxWidth)
        {
            List<string> parts = new List<string>();
            int width = 0;
            string current = "";
            char[] chars = ((string)text).ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int code = Convert.ToInt32(chars[i]);
                if (code < 255)
                {
                    width++;
                }
                else
                {
                    width += 2;
                }
                current += chars[i].ToString();
                if (width >= maxWidth)
                {
                    width = 0;
                    parts.Add(current);
                    current = "";
                }
                else if (i == chars.Length - 1)
                {
                    parts.Add(current);
                }
            }
            return parts;
        }

        /// <summary>
        /// Builds the list from the TextBox's own line numbering. Each entry runs from a line's
        /// first character up to the next Environment.NewLine or the end of the text.
        /// </summary>
        internal List<string> GetTextBoxLines(TextBox textBox, bool skipEmptyLines)
        {
            List<string> lines = new List<string>();
            // The line holding the position just past the last character is the last line, so
            // adding one gives the count. An empty box counts as one line.
            int lineCount = textBox.GetLineFromCharIndex(textBox.Text.Length) + 1;
            for (int i = 0; i < lineCount; i++)
            {
                int start = textBox.GetFirstCharIndexFromLine(i);
                // With word wrap, the TextBox numbers display lines. A wrapped line then yields
                // the text from its start up to the next newline.
                string line = textBox.Text.Substring(start);
                if (line.IndexOf(Environment.NewLine) != -1)
                {
                    line = line.Remove(line.IndexOf(Environment.NewLine));
                }
                // With skipEmptyLines, empty lines are dropped; otherwise every line is kept.
                if (!skipEmptyLines || line.Length != 0)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        internal static string RemoveMatchedPattern(object text)
        {
            // Removes every match of the regex in resource 106.
            return (string)ReplaceByRegex(text, LookupString(106), "");
        }

        /// <summary>
        /// Returns the run of trailing digits rather than the text without them: "ab123" gives
        /// "123", and "abc" gives "". Char.IsNumber also accepts other Unicode number characters,
        /// such as full-width digits.
        /// </summary>
        internal static string TrimTrailingDigits(object text)
        {
            string digits = "";
            for (int i = GetStringLength(text) - 1; i >= 0; i--)
            {
                char c = GetCharAt(text, i);
                if (!IsDigitChar(c))
                {
                    break;
                }
                digits = (string)SubstringFrom(text, i);
            }
            return digits;
        }

        internal static string RemoveNonKeyCharacters(object text)
        {
            // Removes every match of the regex in resource 114. SortPathsByFileName uses the
            // result as a sort key, and ExpandBracedTemplate uses it as the digit source.
            return (string)ReplaceByRegex(text, LookupString(114), "");
        }

        internal static string FirstRegexMatch(object text)
        {
            string pattern = (string)LookupString(130);
            // Finds the first match of the pattern in resource 130, ignoring case and letting ^
            // and $ match at line breaks. It gives "" when nothing matches.
            Match match = (Match)RegexMatch(text, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return (string)GetCaptureValue(match);
        }

        internal static string ReplaceRegexMatches(object text)
        {
            string pattern = (string)LookupString(130);
            // Uses the same pattern as FirstRegexMatch but without its options, and removes every
            // match.
            Regex regex = new Regex(pattern);
            return (string)RegexReplace(regex, text, "");
        }

        /// <summary>
        /// Keeps, in order, characters that are Unicode numbers or upper-case or lower-case
        /// letters. Letters without case, such as CJK ideographs, and all punctuation are dropped.
        /// </summary>
        internal static string FilterLetterCharacters(object text)
        {
            char[] chars = (char[])ToCharArray(text);
            List<char> kept = new List<char>();
            for (int i = 0; i < chars.Length; i++)
            {
                if (IsDigitChar(chars[i]) || IsUpperChar(chars[i]) || IsLowerChar(chars[i]))
                {
                    kept.Add(chars[i]);
                }
            }
            if (GetCharListCount(kept) <= 0)
            {
                return "";
            }
            return new string((char[])ListToArray(kept));
        }

        /// <summary>
        /// With checkEachChar false, gives true when the resource 166 pattern matches anywhere in
        /// the text. With it true, each character is matched on its own and every one must match,
        /// so empty text gives true.
        /// </summary>
        internal static bool SubstringMatchesPattern(object text, bool checkEachChar)
        {
            string pattern = (string)LookupString(166);
            if (!checkEachChar)
            {
                return RegexIsMatch(text, pattern);
            }
            for (int i = 0; i < GetStringLength(text); i++)
            {
                string single = (string)SubstringRange(text, i, 1);
                if (!RegexIsMatch(single, pattern))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the characters that match the resource 166 pattern when tested one at a time.
        /// </summary>
        internal static int CountRegexMatches(object text)
        {
            int count = 0;
            string pattern = (string)LookupString(166);
            for (int i = 0; i < GetStringLength(text); i++)
            {
                string single = (string)SubstringRange(text, i, 1);
                if (RegexIsMatch(single, pattern))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts each character of text that also occurs in chars. Text "a1b2" with chars "12"
        /// gives 2.
        /// </summary>
        internal static int CountCharsNotIn(object text, object chars)
        {
            int count = 0;
            string value = (string)text;
            for (int i = 0; i < GetStringLength(value); i++)
            {
                char c = GetCharAt(value, i);
                if (IndexOfChar(chars, c) != -1)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Orders paths by a key built from the file name after the last backslash.
        /// RemoveNonKeyCharacters filters the name, and copies of resource 88 are added on the left
        /// until the key is at least ten characters long.
        /// </summary>
        internal List<string> SortPathsByFileName(List<string> paths)
        {
            Hashtable pathByKey = new Hashtable();
            List<string> keys = new List<string>();
            foreach (string path in paths)
            {
                string fileName = path;
                if (path.IndexOf('\\') != -1)
                {
                    fileName = path.Substring(path.LastIndexOf('\\') + 1);
                }
                string key = RemoveNonKeyCharacters(fileName);
                while (key.Length < 10)
                {
                    key = ResourceLookup.StringResources.GetString(88) + key;
                }
                // Paths whose names filter to the same key stay together, in the order given.
                if (!pathByKey.ContainsKey(key))
                {
                    keys.Add(key);
                    pathByKey.Add(key, new List<string>());
                }
                ((List<string>)pathByKey[key]).Add(path);
            }
            List<string> sorted = new List<string>();
            // List.Sort compares the keys with the current culture's string comparison. Each key's
            // group then goes out in that order.
            keys.Sort();
            for (int i = 0; i < keys.Count; i++)
            {
                sorted.AddRange((List<string>)pathByKey[keys[i]]);
            }
            return sorted;
        }

        /// <summary>
        /// Gives true when any character is above code 255. Code 255 itself does not count here,
        /// although GetDisplayWidth gives it two columns.
        /// </summary>
        internal static bool ContainsWideCharacter(object text)
        {
            char[] chars = (char[])ToCharArray(text);
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] > 255)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives true for empty text, and Char.IsNumber accepts any Unicode number character.
        /// </summary>
        internal static bool AllCharsAreNumbers(object text)
        {
            string value = (string)text;
            for (int i = 0; i < GetStringLength(value); i++)
            {
                char c = GetCharAt(value, i);
                if (!IsDigitChar(c))
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool MatchesFixedPattern(object text)
        {
            return RegexIsMatch(text, LookupString(200));
        }

        /// <summary>
        /// Splits the text at every '[' and ']' and keeps each piece whose wrapped form, built from
        /// resources 338 and 344, occurs somewhere in the text. A piece that appears several times
        /// in the split is added each time, and an empty piece can qualify too.
        /// </summary>
        internal static List<string> ExtractBracketTokens(object text)
        {
            char[] separators = new char[2];
            separators[0] = '[';
            separators[1] = ']';
            string[] parts = ((string)text).Split(separators);
            List<string> tokens = new List<string>();
            foreach (string part in parts)
            {
                string wrapped = string.Concat(ResourceLookup.StringResources.GetString(338), part, ResourceLookup.StringResources.GetString(344));
                if (((string)text).IndexOf(wrapped) != -1)
                {
                    tokens.Add(part);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Works like ExtractBracketTokens, splitting at the full-width brackets and wrapping each
        /// piece with resources 350 and 356.
        /// </summary>
        internal static List<string> ExtractFullWidthBracketTokens(object text)
        {
            char[] separators = new char[2];
            separators[0] = '【';
            separators[1] = '】';
            string[] parts = ((string)text).Split(separators);
            List<string> tokens = new List<string>();
            foreach (string part in parts)
            {
                string wrapped = string.Concat(ResourceLookup.StringResources.GetString(350), part, ResourceLookup.StringResources.GetString(356));
                if (((string)text).IndexOf(wrapped) != -1)
                {
                    tokens.Add(part);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Works like ExtractBracketTokens, splitting at '{' and '}' and wrapping each piece with
        /// resources 362 and 368.
        /// </summary>
        internal static List<string> ExtractBraceTokens(object text)
        {
            char[] separators = new char[2];
            separators[0] = '{';
            separators[1] = '}';
            string[] parts = ((string)text).Split(separators);
            List<string> tokens = new List<string>();
            foreach (string part in parts)
            {
                string wrapped = string.Concat(ResourceLookup.StringResources.GetString(362), part, ResourceLookup.StringResources.GetString(368));
                if (((string)text).IndexOf(wrapped) != -1)
                {
                    tokens.Add(part);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Works like ExtractBracketTokens, splitting at '&lt;' and '&gt;' and wrapping each piece
        /// with resources 374 and 380.
        /// </summary>
        internal static List<string> ExtractAngleTokens(object text)
        {
            char[] separators = new char[2];
            separators[0] = '<';
            separators[1] = '>';
            string[] parts = ((string)text).Split(separators);
            List<string> tokens = new List<string>();
            foreach (string part in parts)
            {
                string wrapped = string.Concat(ResourceLookup.StringResources.GetString(374), part, ResourceLookup.StringResources.GetString(380));
                if (((string)text).IndexOf(wrapped) != -1)
                {
                    tokens.Add(part);
                }
            }
            return tokens;
        }

        /// <summary>
        /// Takes the text between each pair of double quotes, recursing on what follows each
        /// closing quote. For a"x"b"y" the first pass takes x and recurses on b"y", which yields y,
        /// giving ["x", "y"]. A final unpaired quote is ignored.
        /// </summary>
        internal static List<string> ExtractQuotedStrings(object text)
        {
            char quote = '"';
            List<string> values = new List<string>();
            int start = ((string)text).IndexOf(quote);
            if (start >= 0 && start < ((string)text).Length)
            {
                string rest = ((string)text).Substring(start + 1);
                int end = rest.IndexOf(quote);
                if (end >= 0 && end < rest.Length)
                {
                    string value = rest.Remove(end);
                    values.Add(value);
                    rest = rest.Substring(end + 1);
                    if (rest.IndexOf(quote) >= 0)
                    {
                        List<string> more = ExtractQuotedStrings(rest);
                        if (more != null && more.Count > 0)
                        {
                            values.AddRange(more.ToArray());
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Splits the text and picks one part by a 1-based index. A multi-character delimiter is
        /// first replaced by resource 100 and the split uses '∴', but only when the text holds no
        /// '∴'; otherwise only the delimiter's first character separates. The delimiter must not be
        /// empty.
        /// </summary>
        internal static string SelectDelimitedPart(object text, object delimiter, object index)
        {
            char[] separators = new char[1];
            separators[0] = GetCharAt(delimiter, 0);
            if (GetStringLength(delimiter) > 1 && IndexOfChar(text, '∴') == -1)
            {
                text = ReplaceText(text, delimiter, LookupString(100));
                separators[0] = '∴';
            }
            string[] parts = (string[])SplitByChars(text, separators);
            int position = 1;
            try
            {
                // An index that cannot be parsed leaves position at 1. A null index parses as 0,
                // which the next step also turns into 1.
                position = ParseInt(index);
            }
            catch
            {
            }
            if (position == 0)
            {
                position = 1;
            }
            if (position >= 1 && position <= parts.Length)
            {
                return parts[position - 1];
            }
            if (position >= 0)
            {
                return "";
            }
            // A negative index counts from the end: for "a,b,c" split on ",", index -1 gives 3 - 1
            // = 2, which is "c". An index past either end gives "".
            position = parts.Length + position;
            if (position < 0 || position >= parts.Length)
            {
                return "";
            }
            return parts[position];
        }

        internal static void ShowMessageIfEnabled(object message)
        {
            // Shows the message, prefixed by resource 386, only while the settings report debug
            // mode enabled.
            if (ShouldShowMessage())
            {
                ShowMessageBox(ConcatStrings(LookupString(386), message));
            }
        }

        internal static bool WriteLinesCore(object path, object lines)
        {
            if (GetStringLength(path) == 0)
            {
                // An empty path sends the lines to resource 408 appended to the assembly
                // directory. A null path throws at the length check.
                path = ConcatStrings(GetAssemblyDirectory(), LookupString(408));
            }
            FileMode mode = FileMode.Append;
            if (!FileExists(path))
            {
                mode = FileMode.Create;
            }
            // FileMode.Append accepts only FileAccess.Write, so ReadWrite is used only together
            // with FileMode.Create.
            FileAccess access = mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite;
            FileStream stream = (FileStream)OpenFileStream(path, mode, access, FileShare.ReadWrite);
            TextWriter writer = new StreamWriter(stream);
            bool written = true;
            try
            {
                // The lines argument must be a string[]. A failure part way through gives false,
                // and the lines already written stay in the file.
                string[] lineArray = (string[])lines;
                for (int i = 0; i < lineArray.Length; i++)
                {
                    string line = lineArray[i];
                    WriteLineToWriter(writer, line);
                }
            }
            catch
            {
                written = false;
            }
            CloseTextWriter(writer);
            DisposeTextWriter(writer);
            CloseStream(stream);
            DisposeStream(stream);
            return written;
        }

        internal static bool WriteSingleLineToFile(object path, object line)
        {
            string[] lines = new string[1];
            lines[0] = (string)line;
            // Wraps the single line in a one-element array, because WriteLinesCore needs a
            // string[].
            return WriteLinesFromArray(path, lines);
        }

        /// <summary>
        /// 将{}中的数值按指定值增减后替换回原文本
        /// </summary>
        internal static string ExpandBracedTemplate(object text, int offset)
        {
            // Returns empty text as it is. Null text throws.
            if (GetStringLength(text) == 0)
            {
                return (string)text;
            }
            if (!fullWidthBraceChecked)
            {
                // Checks only for full-width braces, which the brace branch below does not handle,
                // and logs resource 432 as a warning.
                if (IndexOfChar(text, '｛') != -1 || IndexOfChar(text, '｝') != -1)
                {
                    LogDebug(LookupString(432));
                }
                fullWidthBraceChecked = true;
            }

            int openIndex = IndexOfString(text, LookupString(362));
            int closeIndex = IndexOfString(text, LookupString(368));
            // The brace branch runs only when resource 362's text occurs before resource 368's
            // text. The split must then give exactly three pieces, meaning exactly two brace
            // characters; otherwise the whole text falls through to the digit branch.
            if (openIndex >= 0 && closeIndex > 0 && closeIndex > openIndex)
            {
                char[] braces = new char[2];
                braces[0] = '{';
                braces[1] = '}';
                string[] parts = (string[])SplitByChars(text, braces);
                if (parts.Length == 3)
                {
                    // Shifts only the inside of the braces, recursively through
                    // ExpandTemplatePart. The pieces around it are rejoined with resources 362 and
                    // 368 between them.
                    parts[1] = (string)ExpandTemplatePart(parts[1], offset);
                    string[] pieces = new string[5];
                    pieces[0] = parts[0];
                    pieces[1] = (string)LookupString(362);
                    pieces[2] = parts[1];
                    pieces[3] = (string)LookupString(368);
                    pieces[4] = parts[2];
                    return (string)ConcatStringArray(pieces);
                }
            }

            try
            {
                string digits = (string)RemoveNonKeyCharactersObj(text);
                bool hasLeadingZero = false;
                // When the digit string starts with resource 88, resource 540 is put in front so
                // parsing keeps that start. The first two characters of the shifted value are
                // removed again below.
                if (StartsWithText(digits, LookupString(88)))
                {
                    hasLeadingZero = true;
                    digits = (string)ConcatStrings(LookupString(540), digits);
                }
                // Lands in the catch when parsing fails, for example when no digits remain or the
                // value overflows long. The catch reports the text, the offset and the message and
                // returns the text unchanged.
                long value = ParseLong(digits) + offset;
                string valueText = value.ToString();
                if (hasLeadingZero)
                {
                    valueText = (string)SubstringFrom(valueText, 2);
                }
                char[] newChars = (char[])ToCharArray(valueText);
                char[] resultChars = (char[])ToCharArray(text);
                int fromEnd = 0;
                int firstDigit = -1;
                // Walks the digits of the text from the right and overwrites each one with the
                // digit at the same distance from the end of the new value. Digits beyond the new
                // value's length are left as they are; digits the new value has beyond the text's
                // go in front of its first digit. Worked example: new value "130" over "A12B5"
                // gives 5→0, 2→3, 1→1, so the result is "A13B0"; "100" over "A99" gives "A100".
                for (int i = resultChars.Length - 1; i >= 0; i--)
                {
                    if (!IsDigitChar(resultChars[i]))
                    {
                        continue;
                    }
                    fromEnd++;
                    firstDigit = i;
                    if (newChars.Length - fromEnd < 0)
                    {
                        continue;
                    }
                    if (newChars[newChars.Length - fromEnd] != resultChars[i])
                    {
                        resultChars[i] = newChars[newChars.Length - fromEnd];
                    }
                }
                // When the new value has more digits than the text, the surplus leading digits are
                // inserted before the leftmost digit found.
                if (firstDigit != -1 && newChars.Length > fromEnd)
                {
                    return new string(resultChars).Insert(firstDigit, valueText.Substring(0, newChars.Length - fromEnd));
                }
                return new string(resultChars);
            }
            catch (Exception ex)
            {
                string[] pieces = new string[6];
                pieces[0] = (string)LookupString(548);
                pieces[1] = (string)text;
                pieces[2] = (string)LookupString(568);
                pieces[3] = offset.ToString();
                pieces[4] = (string)LookupString(574);
                pieces[5] = (string)GetExceptionMessage(ex);
                ReportError(ConcatStringArray(pieces));
                return (string)text;
            }
        }

        /// <summary>
        /// 在字符串左侧补齐到指定长度
        /// </summary>
        internal static string PadStringToLength(object text, int length)
        {
            // Pads on the left with copies of resource 88 until the length is reached. Text that
            // is already long enough is returned unchanged.
            while (GetStringLength(text) < length)
            {
                text = ConcatStrings(LookupString(88), text);
            }
            return (string)text;
        }

        /// <summary>
        /// 将文件名中的非法字符替换为全角字符
        /// </summary>
        internal static string SanitizeFileName(object fileName)
        {
            // Replaces each character that Windows rejects in file names with a look-alike. The
            // backslash alone becomes '-'. No replacement is itself one of the replaced
            // characters, so the order of the steps does not affect the result.
            if (IndexOfChar(fileName, ':') != -1)
            {
                fileName = ReplaceChar(fileName, ':', '：');
            }

            if (IndexOfChar(fileName, '"') != -1)
            {
                fileName = ReplaceChar(fileName, '"', '“');
            }

            if (IndexOfChar(fileName, '*') != -1)
            {
                fileName = ReplaceChar(fileName, '*', '×');
            }

            if (IndexOfChar(fileName, '/') != -1)
            {
                fileName = ReplaceChar(fileName, '/', '／');
            }

            if (IndexOfChar(fileName, '\\') != -1)
            {
                fileName = ReplaceChar(fileName, '\\', '-');
            }

            if (IndexOfChar(fileName, '<') != -1)
            {
                fileName = ReplaceChar(fileName, '<', '《');
            }

            if (IndexOfChar(fileName, '>') != -1)
            {
                fileName = ReplaceChar(fileName, '>', '》');
            }

            if (IndexOfChar(fileName, '?') != -1)
            {
                fileName = ReplaceChar(fileName, '?', '？');
            }

            if (IndexOfChar(fileName, '|') != -1)
            {
                fileName = ReplaceChar(fileName, '|', '｜');
            }

            return (string)fileName;
        }

        /// <summary>
        /// 处理末尾带方括号标记的字符串
        /// </summary>
        internal static string ResolveBracketedValue(object text)
        {
            // Checks four cases in order. Text that starts with resource 590 keeps its first two
            // characters, and resource 596 is replaced by 590 in the rest. Text whose end, after
            // trimming, is not resource 344 gets that replacement throughout. Text without
            // resource 338 comes back unchanged. Otherwise, when ExtractBracketTokens finds a
            // token, everything from the last '[' on is cut off.
            if (StartsWithText(text, LookupString(590)))
            {
                return (string)ConcatStrings(SubstringRange(text, 0, 2), ReplaceText(SubstringFrom(text, 2), LookupString(596), LookupString(590)));
            }

            // TrimEnd with an empty array trims white space, so trailing spaces do not hide the
            // end marker.
            if (!EndsWithText(TrimEndChars(text, new char[0]), LookupString(344)))
            {
                return (string)ReplaceText(text, LookupString(596), LookupString(590));
            }

            if (IndexOfString(text, LookupString(338)) == -1)
            {
                return (string)text;
            }

            List<string> tokens = ExtractBracketTokens(text);
            if (GetListCount(tokens) <= 0)
            {
                return (string)text;
            }

            text = RemoveFromIndex(text, LastIndexOfChar(text, '['));
            return (string)text;
        }

        /// <summary>
        /// 文件路径分解
        /// </summary>
        internal static string[] SplitFileNameParts(object path)
        {
            // Returns [folder, name, extension], each "" by default. "C:\dir\file.txt" gives
            // ["C:\dir", "file", ".txt"], and "a.tar.gz" gives ["", "a.tar", ".gz"].
            string[] parts = new string[3];
            parts[0] = "";
            parts[1] = "";
            parts[2] = "";

            try
            {
                string fileName = (string)path;
                if (IndexOfChar(path, '\\') != -1)
                {
                    parts[0] = (string)RemoveFromIndex(path, LastIndexOfChar(path, '\\'));
                    fileName = (string)SubstringFrom(path, LastIndexOfChar(path, '\\') + 1);
                }
                parts[1] = fileName;

                if (IndexOfChar(fileName, '.') != -1)
                {
                    char[] separator = new char[1];
                    separator[0] = '.';
                    string[] pieces = (string[])SplitByChars(fileName, separator);
                    string extension = pieces[pieces.Length - 1];
                    // A trailing bracket tag is removed from the extension only for the test
                    // below; parts[2] still takes everything from the last dot on.
                    if (EndsWithText(extension, LookupString(344)) && IndexOfChar(extension, '[') != -1)
                    {
                        extension = (string)RemoveFromIndex(extension, IndexOfChar(extension, '['));
                    }
                    // The part after the last dot counts as an extension only when it has no
                    // character above 255 and is shorter than ten characters; otherwise the name
                    // stays whole. A name that ends in '.' gets "." as its extension.
                    if (!ContainsWideCharacterObj(extension) && GetStringLength(extension) < 10)
                    {
                        parts[1] = (string)RemoveFromIndex(fileName, LastIndexOfChar(fileName, '.'));
                        parts[2] = (string)SubstringFrom(fileName, LastIndexOfChar(fileName, '.'));
                    }
                }
            }
            catch { }

            return parts;
        }

        /// <summary>
        /// 如果文件所在文件夹不存在，则创建
        /// </summary>
        internal static void CreateDirectoryIfMissing(object path)
        {
            try
            {
                // A path without a folder part gives an empty or null folder name. Creating that
                // folder throws, and the error is reported instead of thrown.
                string folder = (string)GetDirectoryName(path);
                if (!DirectoryExists(folder))
                {
                    CreateDirectory(folder);
                }
            }
            catch (Exception ex)
            {
                ReportError(ConcatStrings(LookupString(604), GetExceptionMessage(ex)));
            }
        }

        /// <summary>
        /// 获取多个文件路径的公共文件夹路径
        /// </summary>
        internal static string FindCommonPathPrefix(List<string> paths)
        {
            if (paths == null)
            {
                // A null list logs resource 622 and gives "".
                WindowLogger.WindowTextLauncher.AppendLogLine(ResourceLookup.StringResources.GetString(622));
                return "";
            }
            char[] trimChars = new char[1];
            trimChars[0] = '\\';
            String prefix = "";
            try
            {
                foreach (string path in paths)
                {
                    if (prefix.Length == 0)
                    {
                        // Takes the folder of the first path, with its trailing backslash:
                        // "C:\a\b\x.txt" gives "C:\a\b\". A path without a backslash gives "", so
                        // the next path sets the prefix again.
                        prefix = path.Remove(1 + path.LastIndexOf('\\'));
                    }
                    else
                    {
                        // A path already under the prefix leaves it as it is. The
                        // culture-sensitive StartsWith also tells upper from lower case.
                        if (path.StartsWith(prefix))
                        {
                            continue;
                        }
                        // Removes trailing backslashes, then drops one folder at a time until the
                        // path starts with the prefix plus resource 590, which is then appended.
                        // When no backslash is left, the prefix stays without an ending separator.
                        prefix = prefix.TrimEnd(trimChars);

                        while (prefix.IndexOf('\\') != -1)
                        {
                            prefix = prefix.Remove(prefix.LastIndexOf('\\'));
                            if (path.StartsWith(prefix + ResourceLookup.StringResources.GetString(590)))
                            {
                                prefix += ResourceLookup.StringResources.GetString(590);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is reported with resource 692, and the prefix found so far is still
                // returned.
                WindowLogger.WindowTextLauncher.LaunchMessage(ResourceLookup.StringResources.GetString(692) + ex.Message);
            }
            // A prefix of two characters or fewer, such as a bare drive, counts as no common
            // folder and gives "".
            if (prefix.Length <= 2)
            {
                prefix = "";
            }
            return prefix;
        }

        /// <summary>
        /// 判断是否存在同类型的名称之后后缀，如果有，在输出证一个新名称
        /// </summary>
        internal static string FormatTruncatedName(object path)
        {
            // A path that does not exist yet is returned as it is.
            if (!FileExists(path))
            {
                return (string)path;
            }

            string[] parts = (string[])SplitFileNameObj(path);
            // Tries numbers 2 to 99, each built as folder + resource 590 + name + resource 738 +
            // number + resource 744 + extension, and returns the first candidate not found on
            // disk. When all 98 are taken, the original path is returned.
            int number = 2;
            while (number < 100)
            {
                string[] pieces = new string[7];
                pieces[0] = parts[0];
                pieces[1] = (string)LookupString(590);
                pieces[2] = parts[1];
                pieces[3] = (string)LookupString(738);
                pieces[4] = number.ToString();
                pieces[5] = (string)LookupString(744);
                pieces[6] = parts[2];
                string candidate = (string)ConcatStringArray(pieces);
                if (!FileExists(candidate))
                {
                    return candidate;
                }
                number++;
            }
            return (string)path;
        }

        /// <summary>
        /// 对小数进行数据处理
        /// </summary>
        internal static double RoundDoubleToDecimals(double value, double divisor)
        {
            // Subtracts the first tail of the value's decimal text, read from the second character
            // on, that is at most value / divisor. For 123.45 with divisor 10 the limit is 12.345:
            // "23.45" is too large, but "3.45" fits, so the result is about 120.
            try
            {
                // The conversion to decimal throws for NaN, infinity or values beyond decimal's
                // range. The catch then returns the value unchanged.
                decimal exact = ToDecimal(value);
                string text = exact.ToString();
                int dotIndex = IndexOfChar(text, '.');
                double limit = value / divisor;
                for (int start = 1; start < GetStringLength(text); start++)
                {
                    string tail = (string)SubstringFrom(text, start);
                    // Past the dot the tail holds fraction digits only, so it is rebuilt as a
                    // fraction: resource 750 followed by one resource 88 for each fraction digit
                    // skipped.
                    if (dotIndex >= 0 && start > dotIndex)
                    {
                        string prefix = (string)LookupString(750);
                        int zeros = start - dotIndex - 1;
                        for (int i = 0; i < zeros; i++)
                        {
                            prefix = (string)ConcatStrings(prefix, LookupString(88));
                        }
                        tail = (string)ConcatStrings(prefix, tail);
                    }
                    double tailValue = ParseDouble(tail);
                    // When no tail fits, the loop ends without a change and the value comes back
                    // unchanged.
                    if (tailValue <= limit)
                    {
                        value -= tailValue;
                        break;
                    }
                }
                return value;
            }
            catch
            {
                return value;
            }
        }

        internal static object OpenFileStream(object path, FileMode mode, FileAccess access, FileShare share)
        {
            // Returns object, so callers cast the stream to Stream or FileStream.
            return File.Open((string)path, mode, access, share);
        }

        internal static void WriteStreamBytes(object stream, object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        internal static void FlushStream(object stream)
        {
            ((Stream)stream).Flush();
        }

        internal static void DisposeStream(object stream)
        {
            ((Stream)stream).Dispose();
        }

        internal static bool FileInfoExists(object info)
        {
            return ((FileSystemInfo)info).Exists;
        }

        internal static long GetFileLength(object info)
        {
            return ((FileInfo)info).Length;
        }

        internal static int ConvertLongToInt(long value)
        {
            // Convert.ToInt32 throws OverflowException for values above int.MaxValue, which covers
            // files of 2 GiB or more.
            return Convert.ToInt32(value);
        }

        internal static int ReadStreamBytes(object stream, object buffer, int offset, int count)
        {
            // Returns the number of bytes actually read, which may be fewer than count.
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }

        internal static object ToCharArray(object text)
        {
            return ((string)text).ToCharArray();
        }

        internal static object GetEncodingBytes(object encoding, object chars)
        {
            return ((Encoding)encoding).GetBytes((char[])chars);
        }

        internal static object ConvertEncodingBytes(object sourceEncoding, object targetEncoding, object bytes)
        {
            return Encoding.Convert((Encoding)sourceEncoding, (Encoding)targetEncoding, (byte[])bytes);
        }

        internal static object DecodeBytes(object encoding, object bytes)
        {
            return ((Encoding)encoding).GetString((byte[])bytes);
        }

        internal static object GetDefaultEncoding()
        {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later.
            return Encoding.Default;
        }

        internal static object ReadTextToEnd(object reader)
        {
            return ((TextReader)reader).ReadToEnd();
        }

        internal static void CloseTextReader(object reader)
        {
            ((TextReader)reader).Close();
        }

        internal static void DisposeTextReader(object reader)
        {
            ((TextReader)reader).Dispose();
        }

        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        internal static bool WriteTextInternal(object path, object text, object encoding)
        {
            return WriteTextWithEncoding(path, text, encoding);
        }

        internal static object GetDirectoryName(object path)
        {
            return Path.GetDirectoryName((string)path);
        }

        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        internal static object CreateDirectory(object path)
        {
            return Directory.CreateDirectory((string)path);
        }

        internal static void WriteLineToWriter(object writer, object text)
        {
            ((TextWriter)writer).WriteLine((string)text);
        }

        internal static void CloseTextWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        internal static void DisposeTextWriter(object writer)
        {
            ((TextWriter)writer).Dispose();
        }

        internal static object LookupString(int index)
        {
            // Every resource string in the class is fetched through this index lookup.
            return ResourceLookup.StringResources.GetString(index);
        }

        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        internal static object ConcatFourStrings(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        internal static void ReportError(object message)
        {
            // Every error in the class is sent to the window logger's message call from here.
            WindowLogger.WindowTextLauncher.LaunchMessage(message);
        }

        internal static object GetEncodingByName(object name)
        {
            // Encoding.GetEncoding throws ArgumentException for an unknown name.
            return Encoding.GetEncoding((string)name);
        }

        internal static object GetStringBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        internal static int GetCharCode(char c)
        {
            // Gives the UTF-16 code unit, so each half of a surrogate pair counts on its own.
            return Convert.ToInt32(c);
        }

        internal static double RoundValue(double value, int decimals)
        {
            // Math.Round rounds midpoints to the even neighbour and accepts decimals only from 0
            // to 15.
            return Math.Round(value, decimals);
        }

        internal static int IndexOfChar(object text, char c)
        {
            return ((string)text).IndexOf(c);
        }

        internal static object SubstringFrom(object text, int start)
        {
            return ((string)text).Substring(start);
        }

        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        internal static float ParseSingle(object text)
        {
            // Convert.ToSingle parses with the current culture, so the decimal separator follows
            // the system settings.
            return Convert.ToSingle((string)text);
        }

        internal static object RemoveFromIndex(object text, int start)
        {
            return ((string)text).Remove(start);
        }

        internal static object SplitByChars(object text, object separators)
        {
            return ((string)text).Split((char[])separators);
        }

        internal static object ReplaceByRegex(object input, object pattern, object replacement)
        {
            return Regex.Replace((string)input, (string)pattern, (string)replacement);
        }

        internal static char GetCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        internal static bool IsDigitChar(char c)
        {
            // Char.IsNumber is true for every Unicode number character, not only 0 to 9.
            return Char.IsNumber(c);
        }

        internal static object RegexMatch(object input, object pattern, RegexOptions options)
        {
            return Regex.Match((string)input, (string)pattern, options);
        }

        internal static object GetCaptureValue(object capture)
        {
            return ((Capture)capture).Value;
        }

        internal static object RegexReplace(object regex, object input, object replacement)
        {
            return ((Regex)regex).Replace((string)input, (string)replacement);
        }

        internal static bool IsUpperChar(char c)
        {
            return Char.IsUpper(c);
        }

        internal static bool IsLowerChar(char c)
        {
            return Char.IsLower(c);
        }

        internal static int GetCharListCount(object list)
        {
            return ((List<char>)list).Count;
        }

        internal static object ListToArray(object list)
        {
            return ((List<char>)list).ToArray();
        }

        internal static object SubstringRange(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }

        internal static bool RegexIsMatch(object input, object pattern)
        {
            return Regex.IsMatch((string)input, (string)pattern);
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static int ParseInt(object text)
        {
            // Convert.ToInt32 parses with the current culture and returns 0 for a null string.
            return Convert.ToInt32((string)text);
        }

        internal static bool ShouldShowMessage()
        {
            // Reads the debug setting that decides whether ShowMessageIfEnabled shows anything.
            return ConfigStore.AppSettings.GetDebugEnabled();
        }

        internal static DialogResult ShowMessageBox(object message)
        {
            return MessageBox.Show((string)message);
        }

        internal static object GetAssemblyDirectory()
        {
            return ConfigStore.AppSettings.GetAssemblyDirectory();
        }

        internal static bool WriteLinesFromArray(object path, object lines)
        {
            return WriteLinesCore(path, lines);
        }

        internal static void LogDebug(object message)
        {
            // Sends the full-width brace warning from ExpandBracedTemplate to the window logger.
            WindowLogger.WindowTextLauncher.LaunchAtTime(message);
        }

        internal static int IndexOfString(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        internal static object ExpandTemplatePart(object text, int offset)
        {
            // Makes ExpandBracedTemplate recurse on the text found inside braces.
            return ExpandBracedTemplate(text, offset);
        }

        internal static object ConcatStringArray(object values)
        {
            return string.Concat((string[])values);
        }

        internal static object RemoveNonKeyCharactersObj(object text)
        {
            return RemoveNonKeyCharacters(text);
        }

        internal static bool StartsWithText(object text, object value)
        {
            return ((string)text).StartsWith((string)value);
        }

        internal static long ParseLong(object text)
        {
            // Convert.ToInt64 throws FormatException for non-numeric text and OverflowException
            // beyond the range of long.
            return Convert.ToInt64((string)text);
        }

        internal static object ReplaceChar(object text, char oldChar, char newChar)
        {
            return ((string)text).Replace(oldChar, newChar);
        }

        internal static object TrimEndChars(object text, object trimChars)
        {
            // An empty array makes TrimEnd remove trailing white space.
            return ((string)text).TrimEnd((char[])trimChars);
        }

        internal static bool EndsWithText(object text, object value)
        {
            return ((string)text).EndsWith((string)value);
        }

        internal static int GetListCount(object list)
        {
            return ((List<string>)list).Count;
        }

        internal static int LastIndexOfChar(object text, char c)
        {
            return ((string)text).LastIndexOf(c);
        }

        internal static bool ContainsWideCharacterObj(object text)
        {
            return ContainsWideCharacter(text);
        }

        internal static object SplitFileNameObj(object path)
        {
            return SplitFileNameParts(path);
        }

        internal static decimal ToDecimal(double value)
        {
            // The cast throws OverflowException for NaN, infinity or values outside decimal's
            // range.
            return (decimal)value;
        }

        internal static double ParseDouble(object text)
        {
            return Convert.ToDouble((string)text);
        }
    }
}

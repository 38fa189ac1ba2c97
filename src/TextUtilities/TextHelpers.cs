/*
 * Provides file reading and writing with a chosen text encoding, string measuring, splitting and
 * classifying, numbered-sequence generation, and token replacement. Most public methods call a
 * layer of small object-typed wrappers at the end of the class. Each wrapper casts its arguments
 * and forwards them to one framework call. A wrong argument type therefore surfaces as an
 * InvalidCastException from inside a wrapper. Fixed text such as padding characters, regex
 * patterns, separators and log prefixes is fetched from ResourceLookup.StringResources by numeric
 * index. The only shared state is DefaultEncoding, set to UTF-8 by the static constructor and used
 * as the fallback when a text method gets a null encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TextUtilities
{
    internal partial class TextHelpers
    {
        /// <summary>
        /// Typed as object but always cast to Encoding where it is used. The static constructor
        /// sets it to Encoding.UTF8, and ReadTextFileWithEncoding, ReadLines,
        /// WriteTextWithEncoding, AppendTextToFile and WriteTextWithMode fall back to it when their
        /// encoding is null. If it is reassigned to something that is not an Encoding, every one of
        /// those fallbacks throws InvalidCastException. The write methods catch that exception and
        /// the read methods do not.
        /// </summary>
        internal static object DefaultEncoding;

        private static Dictionary<string, string> lookupCache;

        /// <summary>
        /// The static constructor has already run by the time this body executes, so
        /// DefaultEncoding is set before any instance method can use it.
        /// </summary>
        internal TextHelpers()
        {
            // Repeats the startup call of the static constructor on every construction.
            InvokeStartupHook();
        }

        #region
        /// <summary>
        /// 文件写入
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="bytes">字节</param>
        /// <returns></returns>
        internal bool WriteBytesToFile(string fileName, byte[] bytes)
        {
            try
            {
                // FileMode.Create truncates an existing file. Any exception, including from null
                // bytes, gives false, and the file is closed either way.
                using (Stream stream = (Stream)OpenFile(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // Writes the whole array in one call, so every byte is in the stream before
                    // the flush.
                    WriteBytes(stream, bytes, 0, bytes.Length);
                    // Pushes any buffered bytes to the file before the stream is disposed.
                    FlushStream(stream);
                    // The using block disposes the stream again after this call. FileStream
                    // accepts repeated Dispose calls, so the second one has no effect.
                    DisposeStream(stream);
                }
                // Reached only when opening, writing and flushing all finished without an
                // exception.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 文件写入
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="bytes">字节</param>
        /// <param name="count">数量</param>
        /// <returns></returns>
        internal bool WriteBytesToFilePartial(string fileName, byte[] bytes, int count)
        {
            try
            {
                // FileMode.Create truncates the file before the write. If count is negative or
                // larger than bytes.Length, Write throws after the truncation, the catch returns
                // false, and an existing file is left empty.
                using (Stream stream = (Stream)OpenFile(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // Writes only bytes 0 to count-1. For example, a 10-byte array with count 4
                    // writes its first four bytes.
                    WriteBytes(stream, bytes, 0, count);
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
        /// 文件读取
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        internal byte[] ReadFileBytes(string fileName)
        {
            // The result is null for a missing file and for any exception. A file that exists but
            // is empty gives a zero-length array rather than null.
            byte[] result;
            try
            {
                FileInfo info = new FileInfo(fileName);
                if (!FileExists(info))
                {
                    // A missing file gives null, and so does any exception below.
                    return null;
                }
                // Convert.ToInt32 throws OverflowException above int.MaxValue bytes, which ends in
                // the null result.
                int length = ConvertLengthToInt(GetFileLength(info));
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The buffer is sized from the FileInfo length taken before the stream was
                    // opened.
                    byte[] buffer = new byte[length];
                    // Read returns how many bytes it actually delivered. The buffer is returned as
                    // sized, whatever that count was.
                    ReadBytes(stream, buffer, 0, buffer.Length);
                    DisposeStream(stream);
                    result = buffer;
                }
            }
            catch
            {
                result = null;
            }
            return result;
        }

        #region
        /// <summary>
        /// 编码转换
        /// </summary>
        /// <param name="text">要转换的字符串</param>
        /// <param name="fromEncoding">编码格式A</param>
        /// <param name="toEncoding">编码格式B</param>
        internal string ConvertStringEncoding(string text, Encoding fromEncoding, Encoding toEncoding)
        {
            // Encodes text with fromEncoding. A null text throws NullReferenceException inside
            // ToCharArray, and this method does not catch it.
            byte[] bytes = (byte[])GetEncodedBytes(fromEncoding, ToCharArray(text));
            // Encoding.Convert re-encodes the bytes into toEncoding. A character that either
            // encoding cannot represent is replaced by that encoding's fallback character, so the
            // round trip can lose characters. For example, going from UTF-8 to ASCII turns "é"
            // into "?".
            byte[] converted = (byte[])ConvertEncoding(fromEncoding, toEncoding, bytes);
            return (string)DecodeBytes(toEncoding, converted);
        }
        #endregion

        /// <summary>
        /// 文件读取（默认编码）
        /// </summary>
        /// <param name="fileName">文件</param>
        /// <returns></returns>
        internal static string ReadTextFile(object fileName)
        {
            // The argument must be a string. A path that does not exist gives "" rather than an
            // exception.
            FileInfo info = new FileInfo((string)fileName);
            if (!FileExists(info))
            {
                return "";
            }
            using (FileStream stream = (FileStream)OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Uses Encoding.Default, not the DefaultEncoding field. StreamReader also honours
                // a byte-order mark at the start of the file, which overrides the encoding passed
                // here.
                TextReader reader = new StreamReader(stream, (Encoding)GetDefaultEncoding());
                string text = (string)ReadToEnd(reader);
                CloseReader(reader);
                DisposeReader(reader);
                CloseStream(stream);
                DisposeStream(stream);
                return text;
            }
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="fileName">文件位置（包含路径）</param>
        /// <param name="encoding">文件编码（为空时为默认编码，一般为UTF-8）</param>
        /// <returns></returns>
        internal static string ReadTextFileWithEncoding(object fileName, object encoding)
        {
            // There is no try block, so an exception from opening or reading the file reaches the
            // caller.
            FileInfo info = new FileInfo((string)fileName);
            if (!FileExists(info))
            {
                return "";
            }
            FileStream stream = (FileStream)OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // A null encoding becomes DefaultEncoding, which is UTF-8 once the static constructor
            // has run. A non-null argument that is not an Encoding throws InvalidCastException on
            // the next cast.
            if (encoding == null)
            {
                encoding = DefaultEncoding;
            }
            TextReader reader = new StreamReader(stream, (Encoding)encoding);
            string text = (string)ReadToEnd(reader);
            CloseReader(reader);
            DisposeReader(reader);
            CloseStream(stream);
            DisposeStream(stream);
            return text;
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <param name="encoding">文件编码（为空时为默认编码，一般为UTF-8）</param>
        /// <param name="keepEmptyLines">是否保留空行</param>
        /// <returns></returns>
        internal static List<string> ReadLines(object fileName, object encoding, bool keepEmptyLines)
        {
            // The list always starts with one empty entry, so even a missing file returns a
            // single-element list and file lines begin at index 1. For the file content "a", "",
            // "b", the result is ["", "a", "b"] when keepEmptyLines is false and ["", "a", "",
            // "b"] when it is true.
            List<string> lines = new List<string>();
            lines.Add("");
            FileInfo info = new FileInfo((string)fileName);
            if (!info.Exists)
            {
                return lines;
            }
            if (encoding == null)//如果没有填入 形参encode的内容 就使用 默认的编码 UTF-8
            { encoding = DefaultEncoding; }
            FileStream stream = File.Open((string)fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            TextReader reader = new StreamReader(stream, (Encoding)encoding);
            // ReadLine splits on \n, \r or \r\n and strips the terminator. A newline at the very
            // end of the file does not produce an extra empty line.
            string line = reader.ReadLine();
            while (line != null)
            {
                if (line.Length == 0)
                {
                    if (keepEmptyLines) { lines.Add(line); }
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
        #endregion

        #region
        /// <summary>
        /// 读取文件（UTF-8）
        /// </summary>
        /// <param name="fileName">文件</param>
        /// <returns></returns>
        internal static string ReadFileText(object fileName)
        {
            // File.Exists is false for a directory, a null path or an invalid path, and every such
            // case returns "".
            if (!PathExists(fileName))
            {
                return "";
            }
            FileInfo info = new FileInfo((string)fileName);
            // The length is read and converted outside the try block. A file over int.MaxValue
            // bytes therefore throws OverflowException to the caller instead of returning "".
            int length = ConvertLengthToInt(GetFileLength(info));
            byte[] buffer = new byte[length];
            try
            {
                FileStream stream = new FileStream((string)fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                ReadBytes(stream, buffer, 0, buffer.Length);
                DisposeStream(stream);
            }
            catch
            {
                // A failure to open or read the file returns "", the same value as a missing file.
                return "";
            }
            // Always decodes as UTF-8, whatever DefaultEncoding holds. Encoding.GetString keeps a
            // leading byte-order mark as the character U+FEFF in the result.
            return (string)DecodeBytes(GetUtf8Encoding(), buffer);
        }
        #endregion

        #region
        /// <summary>
        /// 文件写入
        /// </summary>
        /// <param name="fileName">文件名，必须有完整的目录，示例：@"d:\record\a.txt"</param>
        /// <param name="lines">字符串集合</param>
        /// <param name="encoding">编码</param>
        /// <returns></returns>
        internal static bool WriteLines(object fileName, List<string> lines, object encoding)
        {
            // AppendLine ends every line with Environment.NewLine, and WriteTextWithEncoding then
            // adds one more newline. For example, ["a", "b"] is written as a, newline, b, newline,
            // newline.
            StringBuilder builder = new StringBuilder();
            foreach (string line in lines) { builder.AppendLine(line); }
            // The write, the null-encoding fallback, the directory creation and the error logging
            // all happen in WriteTextWithEncoding.
            return WriteTextWithEncoding(fileName, builder.ToString(), encoding);
        }
        #endregion

        #region
        /// <summary>
        /// 文件写入（以默认编码）
        /// </summary>
        /// <param name="fileName">文件名，必须有完整的目录，示例：@"d:\record\a.txt"</param>
        /// <param name="text">文本</param>
        /// <returns></returns>
        internal static bool WriteText(object fileName, object text)
        {
            // Passes a null encoding, so the text is written with DefaultEncoding.
            return WriteTextWithOptionalEncoding(fileName, text, null);
        }
        #endregion

        #region
        /// <summary>
        /// 文件写入，目录不存在时自动创建
        /// </summary>
        /// <param name="fileName">文件名，必须有完整的目录，示例：@"d:\record\a.txt"</param>
        /// <param name="text">字符串</param>
        /// <param name="encoding">编码</param>
        /// <returns></returns>
        internal static bool WriteTextWithEncoding(object fileName, object text, object encoding)
        {
            try
            {
                // For a bare file name such as "a.txt", Path.GetDirectoryName returns an empty
                // string. Directory.Exists is then false and CreateDirectory throws
                // ArgumentException, which the catch turns into false. The path must therefore
                // contain a directory.
                string directory = (string)GetDirectoryName(fileName);
                if (!DirectoryExists(directory))
                {
                    // Creates every missing parent directory in one call.
                    CreateDirectory(directory);
                }
                // FileMode.Create replaces the content of an existing file.
                FileStream stream = (FileStream)OpenFile(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                if (encoding == null)
                {
                    encoding = DefaultEncoding;
                }
                // With the default Encoding.UTF8, StreamWriter writes a byte-order mark at the
                // start of the new file.
                TextWriter writer = new StreamWriter(stream, (Encoding)encoding);
                // WriteLine adds Environment.NewLine after the text.
                WriteLine(writer, text);
                CloseWriter(writer);
                DisposeWriter(writer);
                CloseStream(stream);
                DisposeStream(stream);
                return true;
            }
            catch (Exception ex)
            {
                // The logged message is resource 0, then the exception message, then resource 18,
                // then the path.
                LogError(ConcatFour(LookupString(0), GetExceptionMessage(ex), LookupString(18), fileName));
                return false;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 将文本追加写入文档（在文档末尾追加写入），如果指定的文件不存在则创建相应的文件
        /// </summary>
        /// <param name="fileName">文档路径和文件名</param>
        /// <param name="text">将要追加的文本</param>
        /// <param name="encoding">指定编码</param>
        /// <returns>返回是否成功</returns>
        internal static bool AppendTextToFile(object fileName, object text, object encoding)
        {
            try
            {
                // Appends when the file exists and creates it otherwise. The parent directory is
                // not created here, so a missing directory ends in the catch and returns false.
                FileMode mode = FileMode.Append;
                if (!PathExists(fileName))
                {
                    mode = FileMode.Create;
                }
                // FileShare.Write lets other handles write to the file while it is open, but not
                // read it.
                FileStream stream = (FileStream)OpenFile(fileName, mode, FileAccess.Write, FileShare.Write);
                if (encoding == null)
                {
                    encoding = DefaultEncoding;
                }
                // StreamWriter writes the encoding's byte-order mark only when the stream position
                // is 0. Appending to a non-empty file therefore adds no mark in the middle of the
                // file.
                TextWriter writer = new StreamWriter(stream, (Encoding)encoding);
                WriteLine(writer, text);
                CloseWriter(writer);
                DisposeWriter(writer);
                CloseStream(stream);
                DisposeStream(stream);
                return true;
            }
            catch (Exception ex)
            {
                LogError(ConcatFour(LookupString(24), GetExceptionMessage(ex), LookupString(18), fileName));
                return false;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 写入文件，可选择追加或覆盖
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <param name="text">添加的文本</param>
        /// <param name="append">true是追加（没有就新建），false是覆盖</param>
        /// <param name="encoding">编码</param>
        internal void WriteTextWithMode(string fileName, string text, bool append, Encoding encoding)
        {
            // Returns nothing: a failure is only logged, so the caller cannot tell whether the
            // write happened.
            try
            {
                FileMode mode = FileMode.Append;
                // Worked cases: append=false always truncates or creates the file. append=true
                // truncates only when the file is missing, which is the same as creating it, and
                // otherwise appends to the end.
                if (!append || !PathExists(fileName))
                {
                    mode = FileMode.Create;
                }
                // Append mode is only valid with write-only access.
                FileStream stream = (FileStream)OpenFile(fileName, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, FileShare.ReadWrite);
                // A null encoding falls back to DefaultEncoding.
                TextWriter writer = new StreamWriter(stream, encoding ?? (Encoding)DefaultEncoding);
                // The text is written followed by Environment.NewLine in both modes.
                WriteLine(writer, text);
                CloseWriter(writer);
                DisposeWriter(writer);
                CloseStream(stream);
                DisposeStream(stream);
            }
            catch (Exception ex)
            {
                // Uses the same log format as AppendTextToFile: resource 24, the exception
                // message, resource 18, then the path.
                LogError(ConcatFour(LookupString(24), GetExceptionMessage(ex), LookupString(18), fileName));
            }
        }
        #endregion

        #region
        /// <summary>
        /// 转换字符串编码
        /// </summary>
        /// <param name="text">原字符串</param>
        internal string RecodeText(string text)
        {
            // Both encodings are looked up by the names stored in resources 70 and 86.
            // Encoding.GetEncoding throws for a name it does not know, and this method does not
            // catch that.
            Encoding source = (Encoding)GetEncodingByName(LookupString(70));
            Encoding target = (Encoding)GetEncodingByName(LookupString(86));
            // The text is encoded in the source encoding, converted to bytes in the target
            // encoding, and decoded with the target. The result equals the input except for
            // characters that either encoding cannot hold, which come back as fallback characters.
            byte[] bytes = (byte[])GetStringBytes(source, text);
            bytes = (byte[])ConvertEncoding(source, target, bytes);
            return (string)DecodeBytes(target, bytes);
        }
        #endregion

        #region
        /// <summary>
        /// 反向转换字符串编码
        /// </summary>
        /// <param name="text">原字符串</param>
        internal string RecodeTextWithDefault(string text)
        {
            // Uses the same steps as RecodeText with resources 70 and 86 swapped, so the source
            // and target encodings trade places.
            Encoding source = (Encoding)GetEncodingByName(LookupString(86));
            Encoding target = (Encoding)GetEncodingByName(LookupString(70));
            byte[] bytes = (byte[])GetStringBytes(source, text);
            bytes = (byte[])ConvertEncoding(source, target, bytes);
            return (string)DecodeBytes(target, bytes);
        }
        #endregion

        #region
        /// <summary>
        /// 计算显示长度（双字节字符计为2）
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static int GetDisplayWidth(object text)
        {
            // Counts each UTF-16 code unit below 255 as 1 and every other code unit as 2. For
            // example, "ab中" measures 1 + 1 + 2 = 4. Code 255 itself counts as 2, and each half of
            // a surrogate pair counts as 2, so an emoji measures 4.
            char[] chars = (char[])ToCharArray(text);
            int textLen = 0;
            for (int charIndex = 0; charIndex < chars.Length; charIndex++)
            {
                int code = CharToInt(chars[charIndex]);
                if (code < 255)
                    textLen++;
                else
                    textLen += 2;
            }
            return textLen;
        }
        #endregion

        #region
        /// <summary>
        /// 保留小数
        /// </summary>
        /// <param name="value">处理数字</param>
        /// <param name="digits">保留位数</param>
        /// <returns></returns>
        internal string FormatNumber(double value, int digits)
        {
            // Math.Round uses banker's rounding by default, so 2.345 rounded to 2 digits can
            // become 2.34. It throws ArgumentOutOfRangeException when digits is outside 0 to 15.
            value = RoundValue(value, digits);
            string text = value.ToString();
            int dot = IndexOfChar(text, '.');
            if (dot < 0)
            {
                // When the rounded value has no '.', resource 106 is appended once, followed by
                // one copy of resource 100 for each requested digit.
                text = (string)ConcatStrings(text, LookupString(106));
                for (int i = 0; i < digits; i++)
                {
                    text = (string)ConcatStrings(text, LookupString(100));
                }
                return text;
            }
            // Here the fraction is the text after '.'. Resource 100 is appended until the fraction
            // is digits characters long. For example, 2.5 with digits 2 gets one copy appended.
            string fraction = (string)SubstringFrom(text, dot + 1);
            for (int i = GetLength(fraction); i < digits; i++)
            {
                text = (string)ConcatStrings(text, LookupString(100));
            }
            return text;
        }
        #endregion

        #region
        /// <summary>
        /// 保留小数
        /// </summary>
        /// <param name="text">处理数字</param>
        /// <param name="digits">保留位数</param>
        /// <returns></returns>
        internal string RoundDecimalString(string text, int digits)
        {
            try
            {
                // Only digits values of 1 and 2 are handled. Any other value returns the input
                // text unchanged.
                if (digits == 2)
                {
                    float value = ParseSingle(text);
                    // Adding just under half of the last kept place and then cutting the string
                    // gives half-up rounding. For example, "1.236" becomes about 1.241, which is
                    // cut to "1.24". "1" becomes 1.005, which is cut to "1.00".
                    value += 0.00499999f;
                    string result = value.ToString();
                    // Remove cuts the string three characters after the '.'. If the string is too
                    // short for that cut, Remove throws, the empty catch swallows it, and the
                    // uncut string is returned.
                    try { result = (string)TruncateAt(result, IndexOfChar(result, '.') + 3); } catch { }
                    return result;
                }
                if (digits == 1)
                {
                    float value = ParseSingle(text);
                    value += 0.04999999f;
                    string result = value.ToString();
                    try { result = (string)TruncateAt(result, IndexOfChar(result, '.') + 2); } catch { }
                    return result;
                }
            }
            catch { }
            // Reached for digits other than 1 and 2, and when ParseSingle fails, for example on
            // non-numeric text.
            return text;
        }
        #endregion

        #region
        /// <summary>
        /// 截取字符串，返回字符串数组
        /// </summary>
        /// <param name="text">原始字符串</param>
        /// <param name="width">每行宽度</param>
        /// <returns></returns>
        internal string[] SplitByWidth(string text, int width)
        {
            // A null text throws NullReferenceException in ToCharArray.
            char[] chars = (char[])ToCharArray(text);
            int count = 0;
            string result = "";
            for (int i = 0; i < chars.Length; i++) //循环原始字符列表
            {
                int code = CharToInt(chars[i]);
                if (code < 255) { count++; } else { count += 2; }

                // The character is added to the current chunk before the width check. A
                // double-width character can therefore push a chunk past width. With width 3,
                // "a中b" gives the chunks "a中" and "b".
                result = (string)ConcatStrings(result, chars[i].ToString());
                if (count >= width)
                {
                    // Resource 112 marks the end of a chunk. The counter resets to 0, so each new
                    // chunk starts counting from zero.
                    result = (string)ConcatStrings(result, LookupString(112));
                    count = 0;
                }
            }
            // The whole string is split on '∴'. Any '∴' already present in the input also starts a
            // new element.
            return (string[])SplitByChars(result, new char[] { '∴' });
        }
        #endregion

        #region
        /// <summary>
        /// 截取字符串，返回字符串集合
        /// </summary>
        /// <param name="text">原始字符串</param>
        /// <param name="width">每行宽度</param>
        /// <returns></returns>
        internal static List<string> SplitIntoWidthChunks(object text, int width)
        {
            // Empty text gives an empty list. A width of 0 or less closes a chunk after every
            // character.
            List<string> chunks = new List<string>();//返回所有
            int count = 0; string current = "";
            char[] chars = ((string)text).ToCharArray();
            for (int i = 0; i < chars.Length; i++) //循环原始字符列表
            {
                int code = Convert.ToInt32(chars[i]);
                if (code < 255) { count++; } else { count += 2; }
                // Uses the same width rule as GetDisplayWidth: below 255 counts 1, everything else
                // counts 2.
                current += chars[i].ToString();
                // For example, width 4 with "ab中cd": a, b and 中 reach a count of 4 and close
                // "ab中". Then "cd" is added at the last index, giving ["ab中", "cd"].
                if (count >= width)
                {
                    count = 0;
                    chunks.Add(current);
                    current = "";
                }
                else if (i == chars.Length - 1)
                {
                    // Adds the final chunk when the text ends before the width is reached. A chunk
                    // that ended exactly at the width was already added by the branch above.
                    chunks.Add(current);
                }
            }
            return chunks;
        }
        #endregion

        #region
        /// <summary>
        /// 拼接字符串
        /// </summary>
        /// <param name="items">原始数组</param>
        /// <param name="separator">分隔字符</param>
        /// <param name="addLeading">true为在开头添加分隔字符</param>
        /// <param name="keepTrailing">true为保留末尾的分隔字符</param>
        internal static string JoinFormatted(object items, object separator, bool addLeading, bool keepTrailing)
        {
            // Both null and an empty array return "".
            if (items == null)
            {
                return "";
            }
            if (((Array)items).Length == 0)
            {
                return "";
            }
            string result = "";
            if (addLeading)
            {
                result = (string)ConcatStrings(result, separator);
            }
            // Each item is cast through object[], so a string[] argument works through array
            // covariance. Every item is followed by the separator.
            for (int i = 0; i < ((Array)items).Length; i++)
            {
                result = (string)ConcatThree(result, ((object[])items)[i], separator);
            }
            if (keepTrailing)
            {
                return result;
            }
            // Only reached when keepTrailing is false. If the separator never occurs, the text is
            // returned as it is.
            if (IndexOfString(result, separator) == -1)
            {
                return result;
            }
            // The last separator occurrence is always the one appended after the final item, so
            // only that trailing separator is cut off. For example, ["a", "b"] with "," and
            // addLeading false builds "a,b," and returns "a,b".
            result = (string)TruncateAt(result, LastIndexOfString(result, separator));
            return result;
        }
        #endregion

        #region 查找字符串
        /// <summary>
        /// 按预设正则删除匹配内容,返回剩余字符串
        /// </summary>
        /// <param name="text">原始字符串</param>
        /// <returns></returns>
        internal static string RemoveMatches(object text)
        {
            // Every match of the pattern in resource 118 is removed. The static Regex.Replace
            // builds the pattern on each call, using the framework's regex cache.
            return (string)RegexReplace(text, LookupString(118), "");
        }
        #endregion

        #region
        /// <summary>
        /// 获取末尾的数字
        /// </summary>
        /// <param name="text">原始字符串</param>
        /// <returns></returns>
        internal static string ExtractTrailingNumber(object text)
        {
            // Scans from the end while characters are numeric. The result is the text from the
            // first digit of that final run onward. For example, "abc123" gives "123", "abc" gives
            // "", and "" gives "".
            string result = "";
            // IsDigitChar uses char.IsNumber, so characters such as '²' or full-width digits also
            // count as part of the run.
            for (int i = GetLength(text) - 1; i >= 0; i--)
            {
                char c = GetCharAt(text, i);
                if (!IsDigitChar(c))
                {
                    break;
                }
                result = (string)SubstringFrom(text, i);
            }
            return result;
        }
        #endregion

        #region
        /// <summary>
        /// 去掉末尾的数字，返回前面的文本
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static string ExtractLeadingNumber(object text)
        {
            // start ends as the index of the first character of the trailing numeric run, or stays
            // -1 when the text does not end in a digit.
            int start = -1;
            for (int i = GetLength(text) - 1; i >= 0; i--)
            {
                char c = GetCharAt(text, i);
                if (!IsDigitChar(c))
                {
                    break;
                }
                start = i;
            }
            // A start of 0 means the whole text is numeric, so nothing is left before it.
            if (start == 0)
            {
                return "";
            }
            // After the check above, only -1 can reach this point. It means there is no trailing
            // number, so the text is returned unchanged.
            if (start <= 0)
            {
                return (string)text;
            }
            // For example, "ab12" has start 2 and returns "ab".
            return (string)TruncateAt(text, start);
        }
        #endregion

        #region
        /// <summary>
        /// 获取文本中数字与非数字分段的集合
        /// </summary>
        /// <param name="text">原始文本</param>
        /// <param name="dotIsNumber">true时小数点视为数字</param>
        internal static List<string> SplitNumberRuns(object text, bool dotIsNumber)
        {
            // Groups consecutive characters by whether they count as numeric. For example,
            // "ab12.5c" gives ["ab", "12.5", "c"] with dotIsNumber true and ["ab", "12", ".", "5",
            // "c"] with dotIsNumber false.
            List<string> list = new List<string>();
            // Text of length 0 or 1 is returned as a one-element list. An empty string therefore
            // gives [""], while longer text never produces empty entries.
            if (((string)text).Length <= 1)
            {
                list.Add((string)text); return list;
            }
            bool isNum = false;
            string chars = "";
            for (int l = 0; l < ((string)text).Length; l++)
            {
                bool num1 = char.IsNumber(((string)text)[l]);
                if (num1 == false) //非数字
                {
                    if (dotIsNumber)
                    {
                        // With dotIsNumber set, '.' joins a neighbouring numeric run. It also
                        // forms a run of its own, or joins other dots, when no digit is next to
                        // it.
                        if (((string)text)[l] == '.') { num1 = true; }
                    }
                }

                if (l == 0)
                {
                    isNum = num1;
                    chars = ((string)text).Substring(0, 1);
                }
                else
                {
                    if (num1 == isNum)
                    {
                        chars += ((string)text).Substring(l, 1);
                    }
                    else
                    {
                        // A change of class closes the current run and starts a new one with the
                        // current character.
                        list.Add(chars);
                        chars = ((string)text).Substring(l, 1);
                        isNum = num1;
                    }
                }
            }
            // The run still open when the loop ends is added here.
            list.Add(chars);

            return list;
        }
        #endregion

        #region
        /// <summary>
        /// 按预设正则清理文本
        /// </summary>
        /// <param name="text">原始文本</param>
        internal static string CollapseWhitespace(object text)
        {
            // Every match of the pattern in resource 126 is removed. SortPathsByName and
            // ExpandNumberRange also depend on this result, through NormalizeSpacing for the
            // latter.
            return (string)RegexReplace(text, LookupString(126), "");
        }
        #endregion

        #region
        /// <summary>
        /// 获取文本中第一个匹配项
        /// </summary>
        /// <param name="text">原始文本</param>
        internal static string FindFirstMatch(object text)
        {
            string pattern = (string)LookupString(142);
            // The match is case-insensitive and multiline, so ^ and $ match at each line. When
            // nothing matches, Match.Value is "".
            Match match = (Match)RegexMatch(text, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return (string)GetCaptureValue(match);
        }

        /// <summary>
        /// 从字符串中去除全部匹配项
        /// </summary>
        internal static string ReplaceRegexMatches(object text)
        {
            string pattern = (string)LookupString(142);
            // The same resource 142 pattern is used here without IgnoreCase or Multiline. It can
            // therefore remove a different set of matches than FindFirstMatch finds.
            Regex regex = new Regex(pattern);
            return (string)RegexReplaceInstance(regex, text, "");
        }
        #endregion

        #region
        /// <summary>
        /// 提取文本中的字母和数字
        /// </summary>
        /// <param name="text">原始字符串</param>
        internal static string ExtractUppercaseWords(object text)
        {
            // Keeps only characters that are numeric, uppercase or lowercase letters, in their
            // original order. For example, "A-b 3中" gives "Ab3". CJK ideographs are neither
            // uppercase nor lowercase, so they are dropped.
            char[] cs = (char[])ToCharArray(text);
            List<char> list = new List<char>();
            for (int h = 0; h < cs.Length; h++)
            {
                if (IsDigitChar(cs[h])) //是数字
                {
                    list.Add(cs[h]);
                }
                else if (IsUpperChar(cs[h]))
                {
                    list.Add(cs[h]);
                }
                else if (IsLowerChar(cs[h]))//小写字母
                {
                    list.Add(cs[h]);
                }
            }
            // An empty or fully filtered input returns "".
            if (GetListCount(list) > 0) { return new string((char[])ListToArray(list)); }
            return "";
        }
        #endregion

        #region
        /// <summary>
        /// 判断是否全部为大写
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static bool IsUpperCase(object text)
        {
            // Compares the text with its current-culture uppercase form. Text with no cased
            // letters, such as "123" or "", returns true.
            return StringEquals(text, ToUpperString(text));
        }
        #endregion

        #region
        /// <summary>
        /// 按预设正则判断文本
        /// </summary>
        /// <param name="text">原始文本</param>
        /// <param name="eachChar">true时逐个字符判断，全部匹配才返回true</param>
        internal static bool MatchesWordPattern(object text, bool eachChar)
        {
            string pattern = (string)LookupString(178);
            if (!eachChar)
            {
                // When eachChar is false, it is enough for the pattern to match anywhere in the
                // text.
                return RegexIsMatch(text, pattern);
            }
            // When eachChar is true, every single character must match the pattern on its own. An
            // empty text returns true, because the loop does not run.
            for (int l = 0; l < GetLength(text); l++)
            {
                string ch = (string)SubstringRange(text, l, 1);
                if (!RegexIsMatch(ch, pattern))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取符合预设正则的字符数量
        /// </summary>
        /// <param name="text">原始文本</param>
        internal static int CountMatches(object text)
        {
            // Counts the characters that match the resource 178 pattern when tested one at a time.
            // Surrogate halves are tested separately.
            int num = 0;
            string pattern = (string)LookupString(178);
            for (int l = 0; l < GetLength(text); l++)
            {
                string ch = (string)SubstringRange(text, l, 1);
                if (RegexIsMatch(ch, pattern))
                {
                    num = num + 1;
                }
            }
            return num;
        }
        #endregion

        #region
        /// <summary>
        /// 查找文本中属于指定字符集的字符出现的次数
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="chars">搜索的字符</param>
        internal static int CountOccurrences(object text, object chars)//查找特定字符出现的次数
        {
            int count = 0;
            string value = (string)text;
            for (int l = 0; l < GetLength(value); l++)
            {
                char cc = GetCharAt(value, l);
                // chars acts as a set. For example, text "a,b;c" with chars ",;" gives 2.
                // Repeating a character in chars does not count it twice.
                if (IndexOfChar(chars, cc) != -1)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion

        #region
        /// <summary>
        /// 按文件名排序
        /// </summary>
        /// <param name="paths">内容集合</param>
        /// <returns></returns>
        internal List<string> SortPathsByName(List<string> paths)
        {
            // The Hashtable maps each sort key to its list of paths, and keys records each
            // distinct key once so the keys can be sorted.
            Hashtable hashtable = new Hashtable();
            List<string> keys = new List<string>();
            string name;
            foreach (string path in paths)
            {
                // Only '\\' is treated as a path separator. A path that uses '/' is keyed by its
                // full text.
                name = path;
                if (path.IndexOf('\\') != -1)
                {
                    name = path.Substring(path.LastIndexOf('\\') + 1);
                }
                // The key is the file name with resource 126 matches removed.
                string key = CollapseWhitespace(name);
                // Short keys are prefixed with resource 100 until they are at least 10 characters
                // long, so short names are compared at an equal length. Keys that are already
                // longer are left as they are.
                while (key.Length < 10)
                {
                    key = ResourceLookup.StringResources.GetString(100) + key;
                }
                // Paths with the same key stay together, in the order given.
                if (!hashtable.ContainsKey(key))
                {
                    keys.Add(key);
                    hashtable.Add(key, new List<string>());
                }
                ((List<string>)hashtable[key]).Add(path);
            }
            List<string> result = new List<string>();
            // List.Sort without a comparer orders strings by the current culture.
            keys.Sort();
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                result.AddRange((List<string>)hashtable[key]);
            }
            return result;
        }
        #endregion

        #region
        /// <summary>
        /// 返回true,字符串包含双字节字符（如中文）
        /// 返回false，字符串不包含
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static bool IsLatin1(object text)
        {
            // Returns true as soon as any UTF-16 code unit is above 255. Text with only code units
            // up to 255, and empty text, return false.
            char[] chars = (char[])ToCharArray(text);
            for (int i = 0; i < chars.Length; i++)
            {
                char cc = chars[i];
                if (cc > 255)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region
        /// <summary>
        /// 判断是否全部为数字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static bool IsDigitString(object text)
        {
            // Empty text returns true. IsDecimalNumber and GenerateSequence rely on this rule.
            string value = (string)text;
            for (int l = 0; l < GetLength(value); l++)
            {
                char cc = GetCharAt(value, l);
                if (!IsDigitChar(cc))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region
        /// <summary>
        /// 判断正负数
        /// </summary>
        internal static bool IsNumericText(object text)
        {
            // Text equal to resource 212 or to resource 106 on its own is rejected.
            if (StringEquals(text, LookupString(212)))
            {
                return false;
            }
            if (StringEquals(text, LookupString(106)))
            {
                return false;
            }
            // If text contains '-', it must start with resource 212. Removing every occurrence of
            // resource 212 may shorten the text by at most one character.
            if (IndexOfChar(text, '-') != -1)
            {
                if (!StartsWithText(text, LookupString(212)))
                {
                    return false;
                }
                string withoutSign = (string)ReplaceText(text, LookupString(212), "");
                if (GetLength(text) - GetLength(withoutSign) >= 2)
                {
                    return false;
                }
            }
            // The same single-occurrence limit applies to resource 106 when text contains '.'.
            if (IndexOfChar(text, '.') != -1)
            {
                string withoutDot = (string)ReplaceText(text, LookupString(106), "");
                if (GetLength(text) - GetLength(withoutDot) >= 2)
                {
                    return false;
                }
            }
            // Every character other than '.' and '-' must be numeric. Empty text passes every
            // check and returns true.
            string value = (string)text;
            for (int l = 0; l < GetLength(value); l++)
            {
                char cc = GetCharAt(value, l);
                if (cc != '.' && cc != '-')
                {
                    if (IsDigitChar(cc) == false)
                    { return false; }
                }
            }
            return true;
        }
        #endregion

        #region
        /// <summary>
        /// 判断是否以指定前缀开头且其后全为数字
        /// </summary>
        internal static bool StartsWithSignedDigit(object text)
        {
            // The prefix is checked as resource 212, but SubstringFrom drops exactly one
            // character. An empty remainder passes IsDigitString.
            return StartsWithText(text, LookupString(212)) && IsDecimalNumber(SubstringFrom(text, 1));
        }
        #endregion

        #region
        /// <summary>
        /// 按预设正则判断格式
        /// </summary>
        internal static bool MatchesRegexPattern(object text)
        {
            // The pattern in resource 218 is not anchored by this code, so a match anywhere in
            // text counts.
            return RegexIsMatch(text, LookupString(218));
        }
        #endregion

        #region
        /// <summary>
        /// 截取两个字符之间的文本
        /// </summary>
        /// <param name="text">待截取的字符串</param>
        /// <param name="start">截取的开始字符</param>
        /// <param name="end">截取的结束字符</param>
        /// <returns></returns>
        internal static List<string> GetDelimitedItems(object text, char start, char end)
        {//支持中文等
            // Splits on both delimiters and then keeps only the pieces that occur wrapped as start
            // + piece + end. For example, "[a]x[b]" splits into "", "a", "x", "b", "". Only "[a]"
            // and "[b]" occur, so the result is ["a", "b"].
            string[] ss = ((string)text).Split(start, end);
            List<string> list = new List<string>();
            foreach (string s in ss)
            {
                string cc = start.ToString() + s + end.ToString();

                // With nesting, only the innermost piece survives: "[a[b]]" gives ["b"]. A
                // repeated item is returned once per occurrence, so "[a][a]" gives ["a", "a"].
                if (((string)text).IndexOf(cc) != -1) { list.Add(s); }
            }
            return list;
        }

        /// <summary>
        /// 截取[]中文本
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static List<string> GetBracketItems(object text)
        {
            return GetDelimitedItems(text, '[', ']');
        }

        /// <summary>
        /// 截取【】中文本
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static List<string> GetFullWidthBracketItems(object text)
        {
            return GetDelimitedItems(text, '【', '】');
        }

        /// <summary>
        /// 截取{}中文本
        /// </summary>
        /// <returns></returns>
        internal static List<string> GetBraceItems(object text)
        {
            return GetDelimitedItems(text, '{', '}');
        }

        /// <summary>
        /// 截取&lt;&gt;中文本
        /// </summary>
        /// <returns></returns>
        internal static List<string> GetAngleBracketItems(object text)
        {
            return GetDelimitedItems(text, '<', '>');
        }

        /// <summary>
        /// 截取双引号中文本
        /// </summary>
        /// <returns></returns>
        internal static List<string> GetQuotedStrings(object text)
        {
            // Pairs quotes from left to right and returns the text between each pair. For example,
            // a "b" c "d" gives ["b", "d"]. A final unpaired quote is ignored, and a pair with
            // nothing between it gives "".
            char bb = '"';
            List<string> list = new List<string>();
            int bbstart = ((string)text).IndexOf(bb);
            if (bbstart >= 0 && bbstart < ((string)text).Length)
            {
                string str = ((string)text).Substring(bbstart + 1);//逐步删除
                int bbend = str.IndexOf(bb);
                if (bbend >= 0 && bbend < str.Length)
                {
                    string tr = str.Remove(bbend);
                    list.Add(tr);
                    str = str.Substring(bbend + 1);
                    if (str.IndexOf(bb) >= 0)
                    {
                        // The rest of the text after a closed pair is handled by a recursive call,
                        // so the pairs are processed from left to right.
                        List<string> otmp = GetQuotedStrings(str);
                        if (otmp != null && otmp.Count > 0) { list.AddRange(otmp.ToArray()); }
                    }
                }
            }
            return list;
        }
        #endregion

        #region
        /// <summary>
        /// 截取字符串
        /// </summary>
        /// <param name="text">原始字符</param>
        /// <param name="separator">分隔符</param>
        /// <param name="position">索引（从1开始，负数从末尾计）</param>
        /// <returns></returns>
        internal static string SplitAndGetPart(object text, object separator, object position)//截取字符串
        {
            // Only the first character of separator is used. An empty separator throws in
            // GetCharAt.
            char[] separators = new char[1];
            separators[0] = GetCharAt(separator, 0);
            // A separator longer than one character is replaced by resource 112 and then split on
            // '∴'. This is done only when the text has no '∴' already. Otherwise only its first
            // character splits the text.
            if (GetLength(separator) > 1 && IndexOfChar(text, '∴') == -1)
            {
                text = ReplaceText(text, separator, LookupString(112));
                separators[0] = '∴';
            }
            string[] parts = (string[])SplitByChars(text, separators);
            int index = 1;
            try
            {
                // A null position converts to 0. A value that does not parse leaves index at 1, as
                // does any non-string position, which fails the cast.
                index = ParseInt(position);
            }
            catch
            {
            }
            // Position 0 is treated as 1, the first part.
            if (index == 0)
            {
                index = 1;
            }
            // Positive positions are 1-based. For example, "a,b,c" with "," and position 2 gives
            // "b". Position 5 falls through and gives "".
            if (index >= 1 && index <= parts.Length)
            {
                return parts[index - 1];
            }
            if (index >= 0)
            {
                return "";
            }
            // Negative positions count from the end. For example, -1 with three parts gives index
            // 2, which is "c". -4 gives -1, which returns "".
            index = parts.Length + index;
            if (index < 0 || index >= parts.Length)
            {
                return "";
            }
            return parts[index];
        }
        #endregion

        #region
        /// <summary>
        /// 提示信息
        /// </summary>
        /// <param name="message"></param>
        internal static void ShowMessageIfEnabled(object message)
        {
            // Shown only when AppSettingsHelper.GetDebugEnabled returns true; the message is
            // prefixed with resource 356.
            if (ShouldShowMessage())
            {
                // MessageBox.Show is modal, so the caller waits until the box is closed.
                ShowMessage(ConcatStrings(LookupString(356), message));
            }
        }

        /// <summary>
        /// 追加到文本文件
        /// </summary>
        /// <param name="fileName">文本文件名（为空时使用默认文件）</param>
        /// <param name="lines">字符串数组</param>
        /// <returns></returns>
        internal static bool AppendLinesToFile(object fileName, object lines)
        {
            // An empty name is replaced by the application directory followed by resource 378. A
            // null fileName throws here, because GetLength cannot handle null.
            if (GetLength(fileName) == 0)
            {
                fileName = ConcatStrings(GetAppDirectory(), LookupString(378));
            }
            // Appends when the file exists and creates it otherwise. The open is outside the try
            // block, so a failure to open reaches the caller.
            FileMode mode = FileMode.Append;
            if (!PathExists(fileName))
            {
                mode = FileMode.Create;
            }
            // Append mode is only valid with write-only access.
            FileStream stream = (FileStream)OpenFile(fileName, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, FileShare.ReadWrite);
            // StreamWriter without an encoding writes UTF-8 without a byte-order mark. This
            // differs from the DefaultEncoding writers in this class.
            TextWriter writer = new StreamWriter(stream);
            bool written = true;
            try
            {
                // lines must be a string array. An exception while writing gives false, and the
                // lines already written stay in the file.
                string[] items = (string[])lines;
                for (int i = 0; i < items.Length; i++)
                {
                    string line = items[i];
                    WriteLine(writer, line);
                }
            }
            catch
            {
                written = false;
            }
            CloseWriter(writer);
            DisposeWriter(writer);
            CloseStream(stream);
            DisposeStream(stream);
            return written;
        }
        #endregion

        #region
        /// <summary>
        /// 将一行文本追加到文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="line">文本</param>
        internal static bool SaveSingleLineToFile(object fileName, object line)
        {
            // Wraps the single line in an array. The line therefore goes through AppendLinesToFile
            // and is appended with the same rules, including the default-file rule for an empty
            // name.
            string[] lines = new string[1];
            lines[0] = (string)line;
            return SaveLines(fileName, lines);
        }
        #endregion

        #region
        /// <summary>
        /// 按增量递增文本中的编号
        /// </summary>
        /// <param name="text">编号文本</param>
        /// <param name="step">增量</param>
        internal static string ExpandNumberRange(object text, int step)
        {
            // Empty text is returned as it is. A null text throws in GetLength.
            if (GetLength(text) == 0)
            {
                return (string)text;
            }
            // Full-width braces only cause an informational log with resource 402. Processing then
            // continues unchanged.
            if (IndexOfChar(text, '｛') != -1 || IndexOfChar(text, '｝') != -1)
            {
                LogMessage(LookupString(402));
            }
            // The brace path is taken only when resource 510 occurs before resource 516 in the
            // text.
            int open = IndexOfString(text, LookupString(510));
            int close = IndexOfString(text, LookupString(516));
            if (open >= 0 && close > 0 && close > open)
            {
                // The split is on '{' and '}', so the text must contain exactly two of those
                // characters to give three parts. Any other count falls through to the number
                // handling below.
                string[] parts = (string[])SplitByChars(text, new char[] { '{', '}' });
                if (parts.Length == 3)
                {
                    // Only the middle part is incremented, by a recursive call, and the text on
                    // either side of it is kept as it was.
                    parts[1] = (string)ExpandBraces(parts[1], step);
                    string[] pieces = new string[5];
                    pieces[0] = parts[0];
                    pieces[1] = (string)LookupString(510);
                    pieces[2] = parts[1];
                    pieces[3] = (string)LookupString(516);
                    pieces[4] = parts[2];
                    return (string)ConcatArray(pieces);
                }
            }
            try
            {
                // A numeric text is parsed and incremented directly when it equals resource 100 or
                // does not start with it. For example, "41" with step 1 gives "42", assuming it
                // does not start with resource 100. A parse or overflow failure is swallowed and
                // handled by the general path.
                if (IsDecimalNumber(text))
                {
                    if (StringEquals(text, LookupString(100)) || StringNotEquals(SubstringRange(text, 0, 1), LookupString(100)))
                    {
                        long number = ParseLong(text);
                        number += step;
                        return number.ToString();
                    }
                }
            }
            catch
            {
            }
            try
            {
                // The general path removes resource 126 matches, then needs the remaining text to
                // parse as a long. If it does not parse, the catch below runs.
                string digits = (string)NormalizeSpacing(text);
                bool leadingZero = false;
                // For text starting with resource 100, resource 522 is put in front before
                // parsing, and the first two characters of the incremented value are dropped
                // afterwards.
                if (StartsWithText(digits, LookupString(100)))
                {
                    leadingZero = true;
                    digits = (string)ConcatStrings(LookupString(522), digits);
                }
                long next = ParseLong(digits) + step;
                string nextText = next.ToString();
                if (leadingZero)
                {
                    nextText = (string)SubstringFrom(nextText, 2);
                }
                char[] newDigits = (char[])ToCharArray(nextText);
                char[] chars = (char[])ToCharArray(text);
                int used = 0;
                // Writes the new digits from right to left into the positions that hold numeric
                // characters, leaving every other character in place. For example, when the new
                // value is 124 and the text is 1-2-3, the loop writes 4, 2 and 1 and gives 1-2-4.
                for (int i = chars.Length - 1; i >= 0; i--)
                {
                    if (!IsDigitChar(chars[i]))
                    {
                        continue;
                    }
                    used++;
                    // When the new value has more digits than the text has digit positions, its
                    // extra leading digits are dropped. Surplus digit positions on the left keep
                    // their old characters.
                    if (newDigits.Length - used < 0)
                    {
                        continue;
                    }
                    chars[i] = newDigits[newDigits.Length - used];
                }
                return new string(chars);
            }
            catch (Exception ex)
            {
                // On failure, logs a warning built from resource 530, the text, resource 550, the
                // step, resource 556 and the exception message, and returns the text unchanged.
                string[] messages = new string[6];
                messages[0] = (string)LookupString(530);
                messages[1] = (string)text;
                messages[2] = (string)LookupString(550);
                messages[3] = step.ToString();
                messages[4] = (string)LookupString(556);
                messages[5] = (string)GetExceptionMessage(ex);
                LogWarning(ConcatArray(messages));
                return (string)text;
            }
        }
        #endregion

        #region
        /// <summary>
        /// 数字文本加上增量，保留原有位数
        /// </summary>
        /// <param name="text">数字文本</param>
        /// <param name="step">增量</param>
        internal static string IncrementNumericString(object text, int step)
        {
            // Empty text returns the step on its own. For example, "" with step 3 gives "3".
            if (StringEquals(text, ""))
            {
                return step.ToString();
            }
            int length = GetLength(text.ToString());
            int stepLength = GetLength(step.ToString());
            // Convert.ToInt64 accepts leading zeros and surrounding whitespace, and throws for
            // anything else that is not an integer. This method does not catch that.
            long number = ParseLong(text) + step;
            // When the step has at least as many characters as the text, the plain sum is returned
            // with no padding. For example, "07" with step 10 gives "17".
            if (stepLength >= length)
            {
                return number.ToString();
            }
            int numberLength = GetLength(number.ToString());
            // When the sum already reaches the original width, it is returned as it is. For
            // example, "099" plus 1 gives "100".
            if (numberLength >= length)
            {
                return number.ToString();
            }
            // Otherwise the missing width is filled with the text's own leading characters. For
            // example, "007" plus 1 gives 8, and padding 2 adds "00" to give "008".
            int padding = length - numberLength;
            return (string)ConcatStrings(SubstringRange(text, 0, padding), number.ToString());
        }
        #endregion

        #region
        /// <summary>
        /// 生成序列
        /// </summary>
        internal static List<string> GenerateSequence(object text, int step, int count)//生成序列
        {
            // The result always starts with the original text followed by count generated entries.
            // A count of 0 returns only the original, and a negative count throws when the array
            // is created.
            int open = ((string)text).IndexOf(ResourceLookup.StringResources.GetString(510));
            int close = ((string)text).IndexOf(ResourceLookup.StringResources.GetString(516));
            if (open >= 0 && close > 0 && close > open)//不允许嵌套
            {
                string[] strss = ((string)text).Split('{', '}');
                if (strss.Length == 3)
                {
                    // The middle part is expanded recursively and each entry is wrapped back in
                    // the outer text. The first element therefore rebuilds the original text.
                    List<string> ss = GenerateSequence(strss[1], step, count);
                    string[] strws = ss.ToArray();
                    for (int i = 0; i < strws.Length; i++)
                    {
                        strws[i] = strss[0] + strws[i] + strss[2];
                    }
                    ss.Clear();
                    ss.AddRange(strws);
                    return ss;
                }
            }
            string[] strs = new string[count];
            List<string> strings = new List<string>();
            strings.Add((string)text);
            List<string> runs = SplitNumberRuns(text, false);
            int numberIndex = -1;
            string s = "";
            // Searches for the last run that is entirely numeric. That run is the one that gets
            // incremented.
            for (int i = runs.Count - 1; i >= 0; i--)
            {
                if (IsDigitString(runs[i]))
                {
                    s = runs[i];
                    numberIndex = i; break;
                }
            }
            if (numberIndex == -1)
            {
                for (int i = 0; i < count; i++)
                {
                    // With no numeric run, the step is ignored and each entry is the previous one
                    // passed through IncrementAlphanumeric.
                    strs[i] = IncrementAlphanumeric(text);
                    text = strs[i];
                }
            }
            else
            {
                string head = "";
                string tail = "";
                for (int i = 0; i < runs.Count; i++)
                {
                    if (i < numberIndex)
                    {
                        head += runs[i];
                    }
                    else if (i > numberIndex)
                    {
                        tail += runs[i];
                    }
                }
                // A run that starts with resource 100 and has at least two characters keeps its
                // width through IncrementNumericString.
                if (s.StartsWith(ResourceLookup.StringResources.GetString(100)) && s.Length >= 2)
                {
                    for (int i = 0; i < count; i++)
                    {
                        s = IncrementNumericString(s, step);
                        strs[i] = head + s + tail;
                    }
                }
                else
                {
                    // Otherwise the run is parsed once and step is added for each entry. For
                    // example, "item12x" with step 5 and count 2 gives ["item12x", "item17x",
                    // "item22x"].
                    long sno = Convert.ToInt64(s);
                    for (int i = 0; i < count; i++)
                    {
                        sno += step;
                        strs[i] = head + sno.ToString() + tail;
                    }
                }
            }
            strings.AddRange(strs);
            return strings;
        }
        #endregion

        #region
        /// <summary>
        /// 末位字母或数字递增
        /// </summary>
        internal static string IncrementAlphanumeric(object text)
        {
            // The last character is cast to byte, which keeps only its low 8 bits. Empty text
            // throws, because the index is -1.
            byte code = (byte)GetCharAt(text, GetLength(text) - 1);
            string suffix = "";
            string head = (string)SubstringRange(text, 0, GetLength(text) - 1);
            // A to Y and a to y advance to the next letter. Z and z stay the same and get resource
            // 572 or resource 578 added after them.
            if (code >= 65 && code <= 90)
            {
                if (code == 90)
                {
                    suffix = (string)LookupString(572);
                }
                else
                {
                    code++;
                }
            }
            else if (code >= 97 && code <= 122)
            {
                if (code == 122)
                {
                    suffix = (string)LookupString(578);
                }
                else
                {
                    code++;
                }
            }
            else if (code >= 48 && code <= 57)
            {
                // 0 to 8 advance to the next digit, and 9 becomes A. For example, "B9" gives "BA".
                // Any other character is kept as its low byte.
                if (code == 57)
                {
                    code = 65;
                }
                else
                {
                    code++;
                }
            }
            char next = ByteToChar(code);
            return (string)ConcatThree(head, next.ToString(), suffix);
        }
        #endregion

        #region
        /// <summary>
        /// 在左侧补足到指定长度
        /// </summary>
        internal static string PadToLength(object text, int length)
        {
            // Resource 100 is put in front until the text reaches the target length. Text that is
            // already long enough is returned unchanged and is never cut.
            while (GetLength(text) < length)
            {
                text = ConcatStrings(LookupString(100), text);
            }
            return (string)text;
        }
        #endregion

        #region
        internal static double RoundToStep(double value, double step)
        {
            double result;
            try
            {
                // The decimal conversion gives an exact decimal string to slice. NaN, infinity and
                // out-of-range values throw here, and the catch then returns the value unchanged.
                decimal exact = ToDecimal(value);
                string text = exact.ToString();
                int dot = IndexOfChar(text, '.');
                // Each tail of the decimal string is compared with value / step, and the first
                // tail that is not larger is subtracted.
                double quotient = value / step;
                // For example, 123.45 with step 10 gives a quotient of 12.345. The tail "23.45" is
                // larger, then "3.45" is not, so the result is about 120.
                for (int i = 1; i < GetLength(text); i++)
                {
                    string tail = (string)SubstringFrom(text, i);
                    // Tails past the decimal point are rebuilt as resource 584, then one copy of
                    // resource 100 for each skipped fraction position, then the remaining digits.
                    if (dot >= 0 && i > dot)
                    {
                        string prefix = (string)LookupString(584);
                        int zeros = i - dot - 1;
                        for (int j = 0; j < zeros; j++)
                        {
                            prefix = (string)ConcatStrings(prefix, LookupString(100));
                        }
                        tail = (string)ConcatStrings(prefix, tail);
                    }
                    double part = ParseDouble(tail);
                    // When no tail qualifies, the loop ends and the value is returned unchanged.
                    if (part <= quotient)
                    {
                        value -= part;
                        break;
                    }
                }
                result = value;
            }
            catch
            {
                result = value;
            }
            return result;
        }
        #endregion

        #region
        /// <summary>
        /// 首尾都是指定字符时删除首尾字符
        /// </summary>
        /// <param name="text"></param>
        /// <param name="marks"></param>
        /// <returns></returns>
        internal static string TrimSurroundingChars(object text, object marks) //首尾索引删除字符
        {
            // Only the first and last characters of marks are used. For example, "(abc)" with
            // marks "()" gives "abc", and a single mark such as a quote serves as both ends.
            string first = (string)SubstringRange(marks, 0, 1);
            string last = (string)SubstringFrom(marks, GetLength(marks) - 1);
            if (StartsWithText(text, first) && EndsWithText(text, last))
            {
                return (string)SubstringRange(text, 1, GetLength(text) - 2);
            }
            return (string)text;
        }
        #endregion

        #region
        /// <summary>
        /// 删除左侧开始的字符
        /// </summary>
        /// <param name="text"></param>
        /// <param name="prefix"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        internal static string RemoveBeforeSeparator(object text, object prefix, object separator)
        {
            // TrimStart with an empty array removes leading whitespace, so the prefix test ignores
            // indentation.
            text = TrimStartChars(text, new char[0]);
            if (!StartsWithText(text, prefix))
            {
                return (string)text;
            }
            try
            {
                // When the separator is found after position 0, everything up to one character
                // past its start is removed. For example, "ID:42" with prefix "ID" and ":" gives
                // "42". With a longer separator such as "::", its remaining characters stay in the
                // result, giving ":42".
                int p = IndexOfString(text, separator);
                if (p > 0)
                {
                    text = SubstringFrom(text, p + 1);
                }
            }
            catch
            {
            }
            return (string)text;
        }
        #endregion

        #region
        /// <summary>
        /// 删除左侧开始的字符（分隔符位置不超过指定值）
        /// </summary>
        /// <param name="text"></param>
        /// <param name="prefix"></param>
        /// <param name="separator"></param>
        /// <param name="maxIndex"></param>
        /// <returns></returns>
        internal static string RemoveBeforeNthSeparator(object text, object prefix, object separator, int maxIndex) //删除左侧开始的字符
        {
            text = TrimStartChars(text, new char[0]);
            if (!StartsWithText(text, prefix))
            {
                return (string)text;
            }
            try
            {
                int p = IndexOfString(text, separator);
                // Uses the same cut as RemoveBeforeSeparator, but only when the separator's first
                // index is at most maxIndex. For example, "ID:42" with maxIndex 1 is returned
                // unchanged, because the separator is at index 2.
                if (p > 0 && p <= maxIndex)
                {
                    text = SubstringFrom(text, p + 1);
                }
            }
            catch
            {
            }
            return (string)text;
        }
        #endregion

        #region
        /// <summary>
        /// 将布尔值转换为文本
        /// </summary>
        /// <param name="value">表达式</param>
        /// <returns></returns>
        internal static string BoolToText(bool value)
        {
            // True maps to resource 592 and false to resource 600. The ReplaceTokens overloads
            // that take bool use this text through BoolToString.
            if (value)
            { return (string)LookupString(592); }
            return (string)LookupString(600);
        }
        #endregion

        #region
        /// <summary>
        /// 将布尔值转换为另一种文本
        /// </summary>
        /// <param name="value">表达式</param>
        /// <returns></returns>
        internal static string BoolToAltText(bool value)
        {
            // True maps to resource 608 and false to resource 614. No other method in this class
            // calls this one.
            if (value)
            {
                return (string)LookupString(608);
            }
            return (string)LookupString(614);
        }
        #endregion

        #region
        /// <summary>
        /// 将换行占位符替换为换行
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        internal static string JoinWithNewLine(object text)
        {
            // Every occurrence of resource 620 becomes Environment.NewLine.
            return (string)ReplaceText(text, LookupString(620), GetNewLine());
        }
        #endregion

        #region
        /// <summary>
        /// 替换文本中的占位符
        /// </summary>
        internal static string ReplaceTokens1(object text, object first)
        {
            // The ReplaceTokens overloads fill their unused slots with "", so a token with no
            // value is deleted from the text.
            return (string)ReplaceTokensCore(text, first, "", "", "");
        }

        /// <summary>
        /// 替换文本中的占位符
        /// </summary>
        internal static string ReplaceTokensWithFlag(object text, object first, bool second)
        {
            // The bool is converted with BoolToText before substitution.
            string secondText = (string)BoolToString(second);
            return (string)ReplaceTokensCore(text, first, secondText, "", "");
        }

        /// <summary>
        /// 替换文本中的占位符
        /// </summary>
        internal static string ReplaceTokensWithFlags(object text, bool first, bool second)
        {
            string firstText = (string)BoolToString(first);
            string secondText = (string)BoolToString(second);
            return (string)ReplaceTokensCore(text, firstText, secondText, "", "");
        }

        /// <summary>
        /// 替换文本中的占位符
        /// </summary>
        internal static string ReplaceTokens3(object text, object first, object second)
        {
            return (string)ReplaceTokensCore(text, first, second, "", "");
        }

        /// <summary>
        /// 替换文本中的占位符
        /// </summary>
        internal static string ReplaceTokens4(object text, object first, object second, object third)
        {
            return (string)ReplaceTokensCore(text, first, second, third, "");
        }

        /// <summary>
        /// 替换文本中的占位符，并将换行占位符替换为换行
        /// </summary>
        internal static string ReplaceTokens5(object text, object first, object second, object third, object fourth)
        {
            // The replacements run in a fixed order: tokens 632, 642, 652 and 662, then 620
            // becomes a newline. A value inserted earlier that contains a later token is replaced
            // as well.
            return (string)ReplaceText(ReplaceText(ReplaceText(ReplaceText(ReplaceText(text, LookupString(632), first), LookupString(642), second), LookupString(652), third), LookupString(662), fourth), LookupString(620), GetNewLine());
        }
        #endregion

        static TextHelpers()
        {
            // InvokeStartupHook runs before DefaultEncoding is set.
            InvokeStartupHook();
            // Encoding.UTF8 writes a byte-order mark, which the StreamWriter-based writers above
            // put at the start of new files.
            DefaultEncoding = GetUtf8Encoding();
            lookupCache = null;
        }

        internal static void InvokeStartupHook()
        {
            Startup.StartupInitializer.Initialize();
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        #region 文件与流

        /// <summary>
        /// FileMode, FileAccess and FileShare are passed straight to File.Open. Exceptions from it
        /// reach the calling method.
        /// </summary>
        internal static object OpenFile(object fileName, FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open((string)fileName, mode, access, share);
        }

        internal static void WriteBytes(object stream, object bytes, int offset, int count)
        {
            ((Stream)stream).Write((byte[])bytes, offset, count);
        }

        internal static void FlushStream(object stream)
        {
            ((Stream)stream).Flush();
        }

        internal static void DisposeStream(object stream)
        {
            ((Stream)stream).Dispose();
        }

        internal static bool FileExists(object info)
        {
            return ((FileSystemInfo)info).Exists;
        }

        internal static long GetFileLength(object info)
        {
            return ((FileInfo)info).Length;
        }

        /// <summary>
        /// Throws OverflowException for lengths above int.MaxValue.
        /// </summary>
        internal static int ConvertLengthToInt(long length)
        {
            return Convert.ToInt32(length);
        }

        /// <summary>
        /// Returns the number of bytes delivered, which may be fewer than count.
        /// </summary>
        internal static int ReadBytes(object stream, object buffer, int offset, int count)
        {
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }

        internal static object ToCharArray(object text)
        {
            return ((string)text).ToCharArray();
        }

        internal static object GetEncodedBytes(object encoding, object chars)
        {
            return ((Encoding)encoding).GetBytes((char[])chars);
        }

        internal static object ConvertEncoding(object source, object target, object bytes)
        {
            return Encoding.Convert((Encoding)source, (Encoding)target, (byte[])bytes);
        }

        internal static object DecodeBytes(object encoding, object bytes)
        {
            return ((Encoding)encoding).GetString((byte[])bytes);
        }

        /// <summary>
        /// Returns Encoding.Default, which can differ from the DefaultEncoding field. On .NET
        /// Framework it is the system code page, and on .NET Core it is UTF-8.
        /// </summary>
        internal static object GetDefaultEncoding()
        {
            return Encoding.Default;
        }

        internal static object ReadToEnd(object reader)
        {
            return ((TextReader)reader).ReadToEnd();
        }

        internal static void CloseReader(object reader)
        {
            ((TextReader)reader).Close();
        }

        internal static void DisposeReader(object reader)
        {
            ((TextReader)reader).Dispose();
        }

        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        /// <summary>
        /// Returns false, rather than throwing, for null, invalid or inaccessible paths and for
        /// directories.
        /// </summary>
        internal static bool PathExists(object fileName)
        {
            return File.Exists((string)fileName);
        }

        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        internal static bool WriteTextWithOptionalEncoding(object fileName, object text, object encoding)
        {
            return WriteTextWithEncoding(fileName, text, encoding);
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

        internal static void WriteLine(object writer, object text)
        {
            ((TextWriter)writer).WriteLine((string)text);
        }

        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        internal static void DisposeWriter(object writer)
        {
            ((TextWriter)writer).Dispose();
        }

        #endregion

        #region 字符串与其他

        /// <summary>
        /// Every resource-indexed text in this class comes through this method. Callers cast the
        /// object result to string.
        /// </summary>
        internal static object LookupString(int index)
        {
            return ResourceLookup.StringResources.GetString(index);
        }

        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        internal static object ConcatFour(object a, object b, object c, object d)
        {
            return string.Concat((string)a, (string)b, (string)c, (string)d);
        }

        internal static void LogError(object message)
        {
            ErrorReporter.Logger.Error(message);
        }

        internal static object GetEncodingByName(object name)
        {
            return Encoding.GetEncoding((string)name);
        }

        internal static object GetStringBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        /// <summary>
        /// Returns the UTF-16 code unit value, so a surrogate pair is seen as two values.
        /// </summary>
        internal static int CharToInt(char c)
        {
            return Convert.ToInt32(c);
        }

        /// <summary>
        /// Uses MidpointRounding.ToEven, for example Math.Round(0.125, 2) gives 0.12. digits must
        /// be between 0 and 15.
        /// </summary>
        internal static double RoundValue(double value, int digits)
        {
            return Math.Round(value, digits);
        }

        internal static int IndexOfChar(object text, char c)
        {
            return ((string)text).IndexOf(c);
        }

        internal static object SubstringFrom(object text, int start)
        {
            return ((string)text).Substring(start);
        }

        internal static int GetLength(object text)
        {
            return ((string)text).Length;
        }

        internal static object ConcatStrings(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }

        internal static float ParseSingle(object text)
        {
            return Convert.ToSingle((string)text);
        }

        /// <summary>
        /// Keeps the characters before start. A start beyond the length throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static object TruncateAt(object text, int start)
        {
            return ((string)text).Remove(start);
        }

        internal static object SplitByChars(object text, object separators)
        {
            return ((string)text).Split((char[])separators);
        }

        internal static object ConcatThree(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        internal static int IndexOfString(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        internal static int LastIndexOfString(object text, object value)
        {
            return ((string)text).LastIndexOf((string)value);
        }

        internal static object RegexReplace(object text, object pattern, object replacement)
        {
            return Regex.Replace((string)text, (string)pattern, (string)replacement);
        }

        internal static char GetCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        /// <summary>
        /// char.IsNumber accepts every Unicode number category, including '½', '²' and full-width
        /// digits. Text made of such characters can pass the numeric checks here and then fail in
        /// ParseLong.
        /// </summary>
        internal static bool IsDigitChar(char c)
        {
            return char.IsNumber(c);
        }

        internal static object RegexMatch(object text, object pattern, RegexOptions options)
        {
            return Regex.Match((string)text, (string)pattern, options);
        }

        internal static object GetCaptureValue(object capture)
        {
            return ((Capture)capture).Value;
        }

        internal static object RegexReplaceInstance(object regex, object text, object replacement)
        {
            return ((Regex)regex).Replace((string)text, (string)replacement);
        }

        internal static bool IsUpperChar(char c)
        {
            return char.IsUpper(c);
        }

        internal static bool IsLowerChar(char c)
        {
            return char.IsLower(c);
        }

        /// <summary>
        /// Casts to List&lt;char&gt;, so this method and ListToArray only accept character lists.
        /// </summary>
        internal static int GetListCount(object list)
        {
            return ((List<char>)list).Count;
        }

        internal static object ListToArray(object list)
        {
            return ((List<char>)list).ToArray();
        }

        /// <summary>
        /// Uses the current culture, so results can differ by culture for some letters.
        /// </summary>
        internal static object ToUpperString(object text)
        {
            return ((string)text).ToUpper();
        }

        /// <summary>
        /// String == compares values ordinally, and two nulls are equal.
        /// </summary>
        internal static bool StringEquals(object a, object b)
        {
            return (string)a == (string)b;
        }

        internal static object SubstringRange(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }

        internal static bool RegexIsMatch(object text, object pattern)
        {
            return Regex.IsMatch((string)text, (string)pattern);
        }

        /// <summary>
        /// string.StartsWith(string) compares using the current culture, and EndsWithText does the
        /// same.
        /// </summary>
        internal static bool StartsWithText(object text, object value)
        {
            return ((string)text).StartsWith((string)value);
        }

        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        /// <summary>
        /// Forwards to IsDigitString, so an empty string counts as a number.
        /// </summary>
        internal static bool IsDecimalNumber(object text)
        {
            return IsDigitString(text);
        }

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string and throws FormatException or
        /// OverflowException for bad text.
        /// </summary>
        internal static int ParseInt(object text)
        {
            return Convert.ToInt32((string)text);
        }

        internal static bool ShouldShowMessage()
        {
            return SettingsStore.AppSettingsHelper.GetDebugEnabled();
        }

        internal static DialogResult ShowMessage(object message)
        {
            return MessageBox.Show((string)message);
        }

        internal static object GetAppDirectory()
        {
            return SettingsStore.AppSettingsHelper.GetAppDirectory();
        }

        /// <summary>
        /// Forwards to AppendLinesToFile, so saving always appends.
        /// </summary>
        internal static bool SaveLines(object fileName, object lines)
        {
            return AppendLinesToFile(fileName, lines);
        }

        internal static void LogMessage(object message)
        {
            ErrorReporter.Logger.Info(message);
        }

        /// <summary>
        /// This call is the recursion step for the braced part of ExpandNumberRange.
        /// </summary>
        internal static object ExpandBraces(object text, int step)
        {
            return ExpandNumberRange(text, step);
        }

        internal static object ConcatArray(object parts)
        {
            return string.Concat((string[])parts);
        }

        internal static bool StringNotEquals(object a, object b)
        {
            return (string)a != (string)b;
        }

        /// <summary>
        /// Allows surrounding whitespace and a leading sign, and throws for anything else.
        /// </summary>
        internal static long ParseLong(object text)
        {
            return Convert.ToInt64((string)text);
        }

        /// <summary>
        /// Forwards to CollapseWhitespace, so the resource 126 pattern decides which characters are
        /// dropped before parsing.
        /// </summary>
        internal static object NormalizeSpacing(object text)
        {
            return CollapseWhitespace(text);
        }

        internal static void LogWarning(object message)
        {
            ErrorReporter.Logger.Warning(message);
        }

        internal static char ByteToChar(byte value)
        {
            return Convert.ToChar(value);
        }

        /// <summary>
        /// Throws OverflowException for NaN, infinity and values outside the decimal range.
        /// </summary>
        internal static decimal ToDecimal(double value)
        {
            return (decimal)value;
        }

        internal static double ParseDouble(object text)
        {
            return Convert.ToDouble((string)text);
        }

        internal static bool EndsWithText(object text, object value)
        {
            return ((string)text).EndsWith((string)value);
        }

        /// <summary>
        /// An empty array trims leading whitespace.
        /// </summary>
        internal static object TrimStartChars(object text, object chars)
        {
            return ((string)text).TrimStart((char[])chars);
        }

        internal static object GetNewLine()
        {
            return Environment.NewLine;
        }

        /// <summary>
        /// Every ReplaceTokens overload ends here, which forwards to ReplaceTokens5 with all four
        /// values.
        /// </summary>
        internal static object ReplaceTokensCore(object text, object first, object second, object third, object fourth)
        {
            return ReplaceTokens5(text, first, second, third, fourth);
        }

        internal static object BoolToString(bool value)
        {
            return BoolToText(value);
        }

        #endregion
    }
}

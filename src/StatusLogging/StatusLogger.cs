/*
 * Shows status text either right away or after collecting it as a block. Immediate output builds a
 * time-stamped line and fills in field tokens. It then passes the line to UpdateHelperWindow,
 * which starts a helper process, waits for its main window, finds a child window and sets that
 * window's text with SendMessage; when that fails, the text goes to ErrorReporter.Logger.
 * Collected output goes into a shared static list through AddLine, AddUniqueLine and their
 * placeholder variants. FlushLines, FillDataTable or TraceLines later emit the list under a header
 * running from the collection start time to now. All state lives in static fields shared by every
 * caller, and instances hold none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace StatusLogging
{
	internal partial class StatusLogger
	{
		/// <summary>
		/// Time index stored by StartHelperProcess after a successful start; 0 means no start
		/// recorded.
		/// </summary>
		internal static int HelperStartTime;
		/// <summary>
		/// Tick count of the last message LogThrottled let through.
		/// </summary>
		private static long lastLogTicks;
		/// <summary>
		/// Key of the last message LogThrottled let through; it starts at -1, so the first call
		/// with any other key logs at once.
		/// </summary>
		private static int lastLogKey;
		/// <summary>
		/// Collected lines, null while nothing is being collected; created on demand by the add
		/// methods or ResetLines and set back to null by the emitting methods.
		/// </summary>
		private static List<string> pendingLines;
		/// <summary>
		/// Long time string taken when the list was created, or "" after a clear; it is typed
		/// object but only ever holds strings.
		/// </summary>
		private static object startTime;
		[DllImport("User32.DLL", EntryPoint = "SetWindowText")]
		internal static extern int SetWindowText(IntPtr hWnd, string text);
		/// <summary>
		/// Win32 SendMessage with a string lParam; the code uses message 12, WM_SETTEXT, which
		/// returns nonzero when the window accepted the text.
		/// </summary>
		[DllImport("User32.DLL", EntryPoint = "SendMessage")]
		internal static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, string lParam);
		/// <summary>
		/// Win32 FindWindowEx: searches the children of parentHandle, starting after childAfter
		/// (zero means from the first child), for the class name; a null window name matches any
		/// title.
		/// </summary>
		[DllImport("User32.DLL", EntryPoint = "FindWindowEx")]
		internal static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, string windowName);
		/// <summary>
		/// Resets the recorded start before calling StartHelperProcess, so a new helper process is
		/// started here unless the time index is 1 or less.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateHelperWindow(object text)
		{
			// Clearing HelperStartTime first makes the gap check in StartHelperProcess pass on every
			// call made through here.
			HelperStartTime = 0;
			IntPtr windowHandle = default(IntPtr);
			int status = -1;
			Process process = StartHelperProcess(ref windowHandle, ref status);
			// Status 1 with a live process sends the text to the helper; otherwise the text goes
			// to the writer with a message and a log entry. The handles held for the helper are
			// released either way; the helper keeps running.
			using (process)
			{
				if (status != 0 && process != null)
				{
					SendMessage(windowHandle, 12u, 0, (string)text);
					return;
				}
				// Both flags are true, so the writer is asked to show a message and also write a
				// log entry.
				LogToWriter(text, true, true);
			}
		}
		/// <summary>
		/// Returns the started process, or null on an early return or failure; the status ref
		/// parameter is left untouched on the early return. Through the ref parameters it hands
		/// back the child window handle and a status: 1 if a probe text was accepted, and 0 if the
		/// probe was refused or threw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Process StartHelperProcess(ref IntPtr windowHandle, ref int status)
		{
			int timeIndex = GetTimeOfDayIndex();
			int elapsed = timeIndex - HelperStartTime;
			// HelperStartTime is the index stored at the last successful start; a gap of one or less
			// returns null, so callers skip the window and fall back to LogToWriter.
			if (elapsed <= 1)
			{
				return null;
			}
			Process process;
			try
			{
				process = new Process();
				// The executable name comes from string resource 2124; UseShellExecute must be
				// false for the standard stream redirections below to be allowed.
				SetFileName(GetStartInfo(process), LookupString(2124));
				SetUseShellExecute(GetStartInfo(process), false);
				SetRedirectStandardInput(GetStartInfo(process), true);
				SetRedirectStandardOutput(GetStartInfo(process), true);
				SetRedirectStandardError(GetStartInfo(process), true);
				StartProcess(process);
				// MainWindowHandle stays zero until the helper shows its main window, and Refresh
				// is needed to read it again; the loop also ends when the helper exits first.
				while (IntPtrEquals(GetMainWindowHandle(process), IntPtr.Zero) && !process.HasExited)
				{
					RefreshProcess(process);
				}
				// The child is looked up by the class name in resource 2150; a handle of zero
				// comes back if no such child exists.
				windowHandle = FindWindowEx(GetMainWindowHandle(process), IntPtr.Zero, (string)LookupString(2150), null);
				// Set only after the start and lookup succeed, so a failed start leaves the
				// previous value.
				HelperStartTime = timeIndex;
			}
			catch (Exception ex)
			{
				// After a failure the probe below still runs, using whatever handle windowHandle
				// already held.
				LogToWriter(ConcatTwo(LookupString(2162), GetExceptionMessage(ex)), true, true);
				process = null;
			}
			status = -1;
			try
			{
				// The probe sends resource 212 as the window text; its result alone decides the
				// status.
				int result = SendMessage(windowHandle, 12u, 0, (string)LookupString(212));
				if (result != 0)
				{
					status = 1;
				}
				else
				{
					status = 0;
				}
			}
			catch (Exception ex)
			{
				status = 0;
				LogToWriter(ConcatTwo(LookupString(2186), GetExceptionMessage(ex)), true, false);
			}
			return process;
		}
		/// <summary>
		/// Logs text with all three fields empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogMessage(object text)
		{
			LogWithFields(text, "", "", "");
		}
		/// <summary>
		/// Builds resource 2260, the current local time, resource 2266, then the text, and replaces
		/// tokens in that line with the three fields. For example, text "ready" becomes that prefix
		/// followed by "ready".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BuildLogLine(object text, object field1, object field2, object field3)
		{
			string line = (string)ConcatThree(LookupString(2260), GetNow().ToString(), LookupString(2266));
			line = (string)ConcatTwo(line, text);
			SendToHelperWindow(FormatMessage(line, field1, field2, field3));
		}
		/// <summary>
		/// The value must be a string array. StringBuilder.AppendLine puts Environment.NewLine
		/// after every entry, so the text sent ends with a newline, and an empty array sends "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendLines(object value)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string[] lines = (string[])value;
			for (int i = 0; i < lines.Length; i++)
			{
				string text = lines[i];
				AppendLine(stringBuilder, text);
			}
			SendToHelperWindow(stringBuilder.ToString());
		}
		/// <summary>
		/// Joins prefix, resource 2284 and text, in that order, and logs the result with no fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogFormattedText(object text, object prefix)
		{
			string line = (string)ConcatThree(prefix, LookupString(2284), text);
			LogWithFields(line, "", "", "");
		}
		/// <summary>
		/// Drops a message when the same key was logged less than the given number of seconds ago;
		/// a different key always logs and becomes the new key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogThrottled(object text, int seconds, int key)
		{
			if (lastLogKey == key)
			{
				DateTime now = GetNow();
				long elapsed = now.Ticks - lastLogTicks;
				// Ticks are 100 ns, so one second is 10,000,000 ticks and the long literal keeps
				// the product from overflowing. For example, seconds = 3 gives 30,000,000 ticks,
				// so a repeat of the same key 2.5 s later is dropped.
				if (elapsed < seconds * 10000000L)
				{
					return;
				}
			}
			LogWithFields(text, "", "", "");
			// The time is read after logging, so the window runs from the end of the last output.
			DateTime logged = GetNow();
			lastLogTicks = logged.Ticks;
			lastLogKey = key;
		}
		/// <summary>
		/// Discards any collected lines and restarts the header time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResetLines()
		{
			pendingLines = new List<string>();
			DateTime now = GetNow();
			startTime = now.ToLongTimeString();
		}
		/// <summary>
		/// The first call creates the list and adds the text unchanged. Later calls replace a line
		/// with resource 2306 when it is more than 10 characters long and equals the line just
		/// before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddLine(object text)
		{
			if (pendingLines == null)
			{
				pendingLines = new List<string>();
				DateTime now = GetNow();
				startTime = now.ToLongTimeString();
			}
			else if (GetTextLength(text) > 10 && GetLineCount(pendingLines) > 0)
			{
				// The check looks only at the last line, so a repeat separated by another line is
				// stored in full.
				string lastLine = pendingLines[GetLineCount(pendingLines) - 1];
				if (StringEquals(lastLine, text))
				{
					// A 5-character repeat is stored again as is; an 11-character repeat is stored
					// as this resource string instead.
					text = LookupString(2306);
				}
			}
			pendingLines.Add((string)text);
		}
		/// <summary>
		/// String.Replace swaps every occurrence of the resource 632 placeholder, not only the
		/// first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddReplacedLine(object format, object value1)
		{
			AppendToLines(ReplaceText(format, LookupString(632), value1));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddTwoReplacedLines(object format, object value1, object value2)
		{
			AppendToLines(ReplaceText(ReplaceText(format, LookupString(632), value1), LookupString(642), value2));
		}
		/// <summary>
		/// The placeholders are replaced in order 632, 642, 652, so if value1 contains the text of
		/// placeholder 642, that part is replaced by value2 as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddThreeReplacedLines(object format, object value1, object value2, object value3)
		{
			AppendToLines(ReplaceText(ReplaceText(ReplaceText(format, LookupString(632), value1), LookupString(642), value2), LookupString(652), value3));
		}
		/// <summary>
		/// Unlike AddLine, this searches the whole list with ordinal string equality and skips any
		/// exact duplicate, whatever its length.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddUniqueLine(object text)
		{
			if (pendingLines == null)
			{
				pendingLines = new List<string>();
				DateTime now = GetNow();
				startTime = now.ToLongTimeString();
				pendingLines.Add((string)text);
			}
			else if (!pendingLines.Contains((string)text))
			{
				pendingLines.Add((string)text);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendReplacedUniqueLine(object format, object value1)
		{
			AppendUniqueLine(ReplaceText(format, LookupString(632), value1));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendTwoReplacedUniqueLines(object format, object value1, object value2)
		{
			AppendUniqueLine(ReplaceText(ReplaceText(format, LookupString(632), value1), LookupString(642), value2));
		}
		/// <summary>
		/// Fills the 632 and 642 placeholders, then flushes the collected lines with the result as
		/// the extra heading text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteReplacedLines(object format, bool clear, object value1, object value2)
		{
			WriteLines(ReplaceText(ReplaceText(format, LookupString(632), value1), LookupString(642), value2), clear);
		}
		/// <summary>
		/// Sends the joined block, if any, to the helper window. With clear false the list is kept,
		/// so the next flush repeats the same lines; errors are only reported, not thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FlushLines(object text, bool clear)
		{
			try
			{
				string joined = (string)JoinLinesAsObject(text);
				if (GetTextLength(joined) > 0)
				{
					SendToHelperWindow(joined);
				}
				if (clear)
				{
					pendingLines = null;
					startTime = "";
				}
			}
			catch (Exception ex)
			{
				ReportException(ConcatTwo(LookupString(2318), GetExceptionMessage(ex)));
			}
		}
		/// <summary>
		/// Builds startTime, resource 212 and the current long time as a header line, then the text
		/// on its own line if it is not empty, then one line per collected entry, each ending in
		/// Environment.NewLine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string JoinLines(object text)
		{
			// With nothing collected, text that contains the marker string still goes on to the
			// count check, which gives "" as for an empty collection.
			if (pendingLines == null && IndexOfText(text, LookupString(2356)) == -1)
			{
				return "";
			}
			if (pendingLines == null || GetLineCount(pendingLines) <= 0)
			{
				return "";
			}
			string result = (string)ConcatFour(startTime, LookupString(212), GetNow().ToLongTimeString(), GetNewLine());
			if (GetTextLength(text) > 0)
			{
				result = (string)ConcatThree(result, text, GetNewLine());
			}
			for (int i = 0; i < GetLineCount(pendingLines); i++)
			{
				result = (string)ConcatThree(result, pendingLines[i], GetNewLine());
			}
			return result;
		}
		/// <summary>
		/// Fills column 0 of the table with an empty separator row, the header row, an optional
		/// text row and one row per line. After that it clears the collection, including an empty
		/// one. If the early return fires, nothing is cleared; if a row add throws, the rows
		/// already added stay and the lines are kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FillDataTable(object text, ref DataTable table)
		{
			DataRow dataRow;
			try
			{
				if (pendingLines == null && IndexOfText(text, LookupString(2356)) == -1)
				{
					return;
				}
				if (pendingLines != null && GetLineCount(pendingLines) > 0)
				{
					dataRow = (DataRow)NewDataRow(table);
					AddRow(GetRows(table), dataRow);
					dataRow = (DataRow)NewDataRow(table);
					SetRowValue(dataRow, 0, ConcatThree(startTime, LookupString(212), GetNow().ToLongTimeString()));
					AddRow(GetRows(table), dataRow);
					if (GetTextLength(text) > 0)
					{
						dataRow = (DataRow)NewDataRow(table);
						SetRowValue(dataRow, 0, text);
						AddRow(GetRows(table), dataRow);
					}
					for (int i = 0; i < GetLineCount(pendingLines); i++)
					{
						dataRow = (DataRow)NewDataRow(table);
						SetRowValue(dataRow, 0, pendingLines[i]);
						AddRow(GetRows(table), dataRow);
					}
				}
				pendingLines = null;
				startTime = "";
			}
			catch (Exception ex)
			{
				ReportException(ConcatTwo(LookupString(2318), GetExceptionMessage(ex)));
			}
		}
		/// <summary>
		/// Unlike FlushLines, this always clears, and it writes the block to the writer with a
		/// message and a time stamp but no log entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TraceLines(object text)
		{
			try
			{
				string joined = (string)JoinLinesAsObject(text);
				if (GetTextLength(joined) > 0)
				{
					WriteTrace(joined, true, false, true);
				}
				pendingLines = null;
				startTime = "";
			}
			catch (Exception ex)
			{
				ReportException(ConcatTwo(LookupString(2318), GetExceptionMessage(ex)));
			}
		}
		/// <summary>
		/// Each new instance runs the startup hook again; no instance state is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StatusLogger()
		{
			InvokeStartupHook();
		}
		/// <summary>
		/// Runs once, before first use of the type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static StatusLogger()
		{
			// InvokeStartupHook runs before the static fields are set, so the values below are what
			// the logger starts with.
			InvokeStartupHook();
			HelperStartTime = 0;
			lastLogTicks = 0L;
			lastLogKey = -1;
			pendingLines = null;
			startTime = "";
		}
		/// <summary>
		/// Returns the writer's result; the fourth argument, passed as false here, is the
		/// time-stamp flag that WriteTrace sets.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool LogToWriter(object text, bool showMessage, bool writeLog)
		{
			return ErrorReporter.Logger.Write(text, showMessage, writeLog, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTimeOfDayIndex()
		{
			return TimeUtilities.TimeHelper.GetTimeOfDayIndex();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStartInfo(object process)
		{
			return ((Process)process).StartInfo;
		}
		/// <summary>
		/// Fetches a resource string by its number.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int index)
		{
			return ResourceLookup.StringResources.GetString(index);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileName(object startInfo, object fileName)
		{
			((ProcessStartInfo)startInfo).FileName = (string)fileName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUseShellExecute(object startInfo, bool value)
		{
			((ProcessStartInfo)startInfo).UseShellExecute = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRedirectStandardInput(object startInfo, bool value)
		{
			((ProcessStartInfo)startInfo).RedirectStandardInput = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRedirectStandardOutput(object startInfo, bool value)
		{
			((ProcessStartInfo)startInfo).RedirectStandardOutput = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRedirectStandardError(object startInfo, bool value)
		{
			((ProcessStartInfo)startInfo).RedirectStandardError = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StartProcess(object process)
		{
			return ((Process)process).Start();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshProcess(object process)
		{
			((Process)process).Refresh();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object process)
		{
			return ((Process)process).MainWindowHandle;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IntPtrEquals(IntPtr left, IntPtr right)
		{
			return left == right;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWithFields(object text, object field1, object field2, object field3)
		{
			BuildLogLine(text, field1, field2, field3);
		}
		/// <summary>
		/// Local time, so headers and log lines use the machine's time zone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetNow()
		{
			return DateTime.Now;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}
		/// <summary>
		/// Replaces tokens in the text with the three field values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatMessage(object text, object field1, object field2, object field3)
		{
			return TextUtilities.TextHelpers.ReplaceTokens4(text, field1, field2, field3);
		}
		/// <summary>
		/// Every immediate output path ends here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SendToHelperWindow(object text)
		{
			UpdateHelperWindow(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendLine(object builder, object text)
		{
			return ((StringBuilder)builder).AppendLine((string)text);
		}
		/// <summary>
		/// Throws NullReferenceException for null text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTextLength(object text)
		{
			return ((string)text).Length;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetLineCount(object lines)
		{
			return ((List<string>)lines).Count;
		}
		/// <summary>
		/// Ordinal value equality; two nulls compare equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object first, object second)
		{
			return (string)first == (string)second;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendToLines(object text)
		{
			AddLine(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendUniqueLine(object text)
		{
			AddUniqueLine(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLines(object text, bool clear)
		{
			FlushLines(text, clear);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object JoinLinesAsObject(object text)
		{
			return JoinLines(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReportException(object text)
		{
			TextUtilities.TextHelpers.ShowMessageIfEnabled(text);
		}
		/// <summary>
		/// String.IndexOf(string) uses the current culture; -1 means not found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfText(object text, object value)
		{
			return ((string)text).IndexOf((string)value);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNewLine()
		{
			return Environment.NewLine;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object first, object second, object third, object fourth)
		{
			return string.Concat((string)first, (string)second, (string)third, (string)fourth);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object NewDataRow(object table)
		{
			return ((DataTable)table).NewRow();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRows(object table)
		{
			return ((DataTable)table).Rows;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddRow(object rows, object row)
		{
			((DataRowCollection)rows).Add((DataRow)row);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRowValue(object row, int columnIndex, object value)
		{
			((DataRow)row)[columnIndex] = value;
		}
		/// <summary>
		/// Ignores the writer's result, unlike LogToWriter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteTrace(object text, bool showMessage, bool writeLog, bool addTime)
		{
			ErrorReporter.Logger.Write(text, showMessage, writeLog, addTime);
		}
		/// <summary>
		/// Called from both constructors.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeStartupHook()
		{
			Startup.StartupInitializer.Initialize();
		}
	}
}

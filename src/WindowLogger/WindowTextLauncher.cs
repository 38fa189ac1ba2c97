/*
 * Shows text to the user by starting an external program, waiting for its main window, and setting
 * the text of one of that window's child windows through Win32 SendMessage. The static Launch
 * methods build a timestamped string and pass it through StartWithText to RunWithText, which
 * blocks until the program has a window. A second path keeps a shared static log. The Append
 * methods add lines to it, optionally filling placeholders or skipping duplicates, and FlushLog
 * shows all the lines at once between the log's start and end times, then optionally clears the
 * list. Most helpers only cast their object arguments and forward them to a single framework call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowLogger;

internal partial class WindowTextLauncher
{
	/// <summary>
	/// Ticks of the last launch done by LaunchWhenIntervalElapsed, read together with lastLaunchId.
	/// </summary>
	private static long lastLaunchTicks;

	/// <summary>
	/// Id of that launch; the static constructor sets it to -1.
	/// </summary>
	private static int lastLaunchId;

	/// <summary>
	/// Null means no log is open; the Append methods create the list on first use, and FlushLog
	/// with reset sets it back to null.
	/// </summary>
	private static List<string> logEntries;

	/// <summary>
	/// Long time string of when the current log began, or "" after a reset; it is held as object
	/// and cast back to string when the flush header is built.
	/// </summary>
	private static object logStartTime;

	[DllImport("User32.DLL", EntryPoint = "SendMessage")]
	internal static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, string lParam);

	[DllImport("User32.DLL", EntryPoint = "FindWindowEx")]
	internal static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowTitle);

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void LaunchAtTime(object message)
	{
		WindowTextLauncher launcher = new WindowTextLauncher();
		DateTime now = CurrentTime();
		// The text becomes time, resource text 6824, then message; afterwards every resource text
		// 6844 in the whole string, prefix included, is turned into a line break.
		message = ConcatThree(now.ToLongTimeString(), GetResourceString(6824), message);
		StartWithText(launcher, ReplaceText(message, GetResourceString(6844), GetNewLine()));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void LaunchJoinedLines(object lines)
	{
		WindowTextLauncher launcher = new WindowTextLauncher();
		StringBuilder builder = new StringBuilder();
		// The argument must be a string[]; every item, the last one included, gets its own
		// trailing line break.
		string[] items = (string[])lines;
		for (int i = 0; i < items.Length; i++)
		{
			AppendLineTo(builder, items[i]);
		}
		StartWithText(launcher, builder.ToString());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void LaunchWhenIntervalElapsed(object message, int seconds, int id)
	{
		if (lastLaunchId == id)
		{
			long elapsed = CurrentTime().Ticks - lastLaunchTicks;
			// Ticks are 100 ns, so a second is 10,000,000 ticks. With seconds=5 and the same id
			// called again 2 s later, elapsed is 20,000,000, which is below 50,000,000, so nothing
			// is shown. A different id always shows its text and then becomes the tracked id. The
			// long operand keeps the product from overflowing int.
			if (elapsed < seconds * 10000000L)
			{
				return;
			}
		}
		WindowTextLauncher launcher = new WindowTextLauncher();
		DateTime now = CurrentTime();
		message = ConcatThree(now.ToLongTimeString(), GetResourceString(6824), message);
		StartWithText(launcher, ReplaceText(message, GetResourceString(6844), GetNewLine()));
		// This time is read after StartWithText returns, and that call waits for the editor
		// window, so the interval counts from delivery rather than from the call.
		lastLaunchTicks = CurrentTime().Ticks;
		lastLaunchId = id;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void LaunchWithLabel(object message, object label)
	{
		WindowTextLauncher launcher = new WindowTextLauncher();
		// The final order is label, 6856, 6824, message, 6824, time; after that the 6844 markers
		// become line breaks.
		string text = (string)ConcatTwo(label, GetResourceString(6856));
		text = (string)ConcatTwo(text, GetResourceString(6824));
		text = (string)ConcatTwo(text, message);
		text = (string)ConcatTwo(text, GetResourceString(6824));
		text = (string)ConcatTwo(text, CurrentTime().ToLongTimeString());
		StartWithText(launcher, ReplaceText(text, GetResourceString(6844), GetNewLine()));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void LaunchMessage(object message)
	{
		WindowTextLauncher launcher = new WindowTextLauncher();
		DateTime now = CurrentTime();
		// No marker replacement is done here, so text passed through ReportError is shown exactly
		// as given.
		message = ConcatFour(now.ToLongTimeString(), GetNewLine(), GetNewLine(), message);
		StartWithText(launcher, message);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal void RunWithText(string text)
	{
		Process process;
		IntPtr editHandle;
		try
		{
			process = new Process();
			// Any exception while starting the program is caught and leads to a silent return, so
			// the text is not shown.
			SetFileName(GetStartInfo(process), GetResourceString(6862));
			SetUseShellExecute(GetStartInfo(process), false);
			SetRedirectStandardInput(GetStartInfo(process), true);
			SetRedirectStandardOutput(GetStartInfo(process), true);
			StartProcess(process);
		}
		catch
		{
			process = null;
		}
		if (process == null)
		{
			return;
		}
		// MainWindowHandle stays zero until the editor has created its window, and Process caches
		// it, so Refresh is needed on each pass. The caller is blocked until a window appears or
		// the editor exits.
		while (HandlesEqual(GetMainWindowHandle(process), IntPtr.Zero) && !process.HasExited)
		{
			RefreshProcess(process);
		}
		// The child is looked up by the class name in resource 6888 among the main window's direct
		// children.
		editHandle = FindWindowEx(GetMainWindowHandle(process), IntPtr.Zero, (string)GetResourceString(6888), null);
		// WM_SETTEXT replaces the child's entire text with the given string.
		SendMessage(editHandle, 12u, 0, text);
		// Releases the handles held for the editor, which keeps running.
		process.Dispose();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ResetLog()
	{
		// Discards any entries not yet flushed and restarts the log's start time.
		logEntries = new List<string>();
		DateTime now = CurrentTime();
		logStartTime = now.ToLongTimeString();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendLogLine(object line)
	{
		// The log is created lazily, so the start time is the moment of the first append.
		if (logEntries == null)
		{
			logEntries = new List<string>();
			DateTime now = CurrentTime();
			logStartTime = now.ToLongTimeString();
		}
		logEntries.Add((string)line);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendWithOneValue(object format, object value1)
	{
		// Every occurrence of placeholder text 6900 is replaced by value1.
		AppendLogEntry(ReplaceText(format, GetResourceString(6900), value1));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendWithTwoValues(object format, object value1, object value2)
	{
		// Substitution runs in sequence, so if value1 contains the 6910 placeholder, that text is
		// then replaced by value2 as well.
		AppendLogEntry(ReplaceText(ReplaceText(format, GetResourceString(6900), value1), GetResourceString(6910), value2));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendWithThreeValues(object format, object value1, object value2, object value3)
	{
		AppendLogEntry(ReplaceText(ReplaceText(ReplaceText(format, GetResourceString(6900), value1), GetResourceString(6910), value2), GetResourceString(6920), value3));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendUnique(object line)
	{
		if (logEntries == null)
		{
			logEntries = new List<string>();
			DateTime now = CurrentTime();
			logStartTime = now.ToLongTimeString();
			logEntries.Add((string)line);
			return;
		}
		// List<string>.Contains uses ordinal string equality, so only exact, case-sensitive
		// duplicates are skipped.
		if (!logEntries.Contains((string)line))
		{
			logEntries.Add((string)line);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendUniqueWithOneValue(object format, object value1)
	{
		AppendUniqueEntry(ReplaceText(format, GetResourceString(6900), value1));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendUniqueWithTwoValues(object format, object value1, object value2)
	{
		AppendUniqueEntry(ReplaceText(ReplaceText(format, GetResourceString(6900), value1), GetResourceString(6910), value2));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FlushWithTwoValues(object format, bool reset, object value1, object value2)
	{
		// The formatted text is passed as the flush header, not added to the log as an entry.
		FlushLogEntry(ReplaceText(ReplaceText(format, GetResourceString(6900), value1), GetResourceString(6910), value2), reset);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FlushLog(object header, bool reset)
	{
		try
		{
			// With no list, flushing is skipped unless the header contains the 6930 text; then,
			// as with an empty list, nothing is shown and only the reset is done.
			if (logEntries == null && IndexOfText(header, GetResourceString(6930)) == -1)
			{
				return;
			}
			if (logEntries != null && GetLineCount(logEntries) > 0)
			{
				// For example, a log started at 10:00:00 and flushed at 10:05:00 gives "10:00:00",
				// text 6938, "10:05:00", then a line break.
				string text = (string)ConcatFour(logStartTime, GetResourceString(6938), CurrentTime().ToLongTimeString(), GetNewLine());
				if (GetTextLength(header) > 0)
				{
					text = (string)ConcatThree(text, header, GetNewLine());
				}
				for (int i = 0; i < GetLineCount(logEntries); i++)
				{
					// Each entry becomes one line; every pass builds a new string.
					text = (string)ConcatThree(text, logEntries[i], GetNewLine());
				}
				WindowTextLauncher launcher = new WindowTextLauncher();
				StartWithText(launcher, text);
			}
			if (reset)
			{
				logEntries = null;
				logStartTime = "";
			}
		}
		catch (Exception ex)
		{
			// Any exception thrown while building or showing the log is reported through a
			// separate window, and in that case the reset is not done.
			ReportError(ConcatTwo(GetResourceString(6944), GetExceptionMessage(ex)));
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public WindowTextLauncher()
	{
		// Every instance created calls the hook; the static constructor also calls it before the
		// fields are set.
		InvokeStartupHook();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static WindowTextLauncher()
	{
		InvokeStartupHook();
		// These values mean that no interval launch has happened yet and that no log is open.
		lastLaunchTicks = 0L;
		lastLaunchId = -1;
		logEntries = null;
		logStartTime = "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static DateTime CurrentTime()
	{
		// Local time, used both for the displayed timestamps and for the interval ticks.
		return DateTime.Now;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetResourceString(int id)
	{
		return ResourceLookup.StringResources.GetString(id);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ConcatThree(object first, object second, object third)
	{
		return string.Concat((string)first, (string)second, (string)third);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetNewLine()
	{
		return Environment.NewLine;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ReplaceText(object text, object oldValue, object newValue)
	{
		return ((string)text).Replace((string)oldValue, (string)newValue);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void StartWithText(object launcher, object text)
	{
		((WindowTextLauncher)launcher).RunWithText((string)text);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object AppendLineTo(object builder, object line)
	{
		return ((StringBuilder)builder).AppendLine((string)line);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ConcatTwo(object first, object second)
	{
		return string.Concat((string)first, (string)second);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ConcatFour(object first, object second, object third, object fourth)
	{
		return string.Concat((string)first, (string)second, (string)third, (string)fourth);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetStartInfo(object process)
	{
		return ((Process)process).StartInfo;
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
	internal static bool HandlesEqual(IntPtr first, IntPtr second)
	{
		return first == second;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendLogEntry(object line)
	{
		AppendLogLine(line);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AppendUniqueEntry(object line)
	{
		AppendUnique(line);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void FlushLogEntry(object header, bool reset)
	{
		FlushLog(header, reset);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int IndexOfText(object text, object value)
	{
		return ((string)text).IndexOf((string)value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetLineCount(object lines)
	{
		return ((List<string>)lines).Count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetTextLength(object text)
	{
		return ((string)text).Length;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetExceptionMessage(object exception)
	{
		return ((Exception)exception).Message;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ReportError(object message)
	{
		// Errors go through LaunchMessage, so each reported error opens its own editor window.
		LaunchMessage(message);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void InvokeStartupHook()
	{
		Startup.StartupInitializer.Initialize();
	}
}

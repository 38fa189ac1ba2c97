using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ConfigPersistence;
using ConfigStore;
using SettingsStore;
using StatusLogging;
using TextUtilities;
using Xunit;

namespace ZalneVel.Tests
{
    public class HelperRuleTests
    {
        /// <summary>
        /// The user's settings file in the data folder, which these tests delete, overwrite and
        /// read. KeepsUserData restores it after each test.
        /// </summary>
        private static readonly string UserFile = AppSettings.GetDataDirectory() + AppSettings.sfile;

        private static readonly string RowKey = (string)AppSettingsHelper.GetStringResource(8406);

        private static readonly string Defaults = (string)AppSettingsHelper.GetStringResource(8378);

        /// <summary>Drops the settings cache so the next read loads the user's file again.</summary>
        private static void ReloadSettings()
        {
            // Reaches the private static cache by name, so renaming that field breaks every test
            // here and TestHost.Settings.
            typeof(AppSettings).GetField("settingsCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void SettingsFileIsCopiedFromBesideTheDllOnlyWhenMissing()
        {
            // Settings deletes the user file, so the first read copies the shipped file from
            // beside the dll.
            TestHost.Settings();
            Assert.Equal("1", AppSettings.GetSettingValue("MajorVer"));
            Assert.Equal(File.ReadAllText(AppSettings.GetAssemblyDirectory() + AppSettings.sfile), File.ReadAllText(UserFile));

            // An existing user file is read as it stands and is not replaced by the shipped copy.
            // A key it lacks reads as "".
            File.WriteAllText(UserFile, "<ZalneVel><cfgReg><MajorVer>7</MajorVer></cfgReg></ZalneVel>");
            ReloadSettings();
            Assert.Equal("7", AppSettings.GetSettingValue("MajorVer"));
            Assert.Equal("", AppSettings.GetSettingValue("OldAPIVer"));
        }

        [Fact]
        public void KeyStartingWithADigitIsStoredUnderAPrefix()
        {
            TestHost.Settings();
            // An XML element name cannot start with a digit, so "3D" is written as iKYC3D. Reading
            // the bare key finds it again.
            AppSettings.StoreSettingValue("3D", "on", true);
            Assert.Contains("<iKYC3D>on</iKYC3D>", File.ReadAllText(UserFile));
            ReloadSettings();
            Assert.Equal("on", AppSettings.GetSettingValue("3D"));
        }

        [Fact]
        public void DuplicateElementInTheFileKeepsTheFirstAndIsShownInDebug()
        {
            TestHost.Settings();
            // The second Mode is reported in a modal window even with Debug at 0. Person answers
            // it with OK and records "Mode:second".
            File.WriteAllText(UserFile, "<ZalneVel><cfgReg><Debug>0</Debug><Mode>first</Mode><Mode>second</Mode></cfgReg></ZalneVel>");
            ReloadSettings();
            using (Person person = new Person("OK"))
            {
                Assert.Equal("first", AppSettings.GetSettingValue("Mode"));
                Assert.Equal(new[] { "Mode:second" }, person.Seen);
            }
            // Puts the shipped settings back so the file with the duplicate does not reach later
            // tests through the cache.
            TestHost.Settings();
        }

        [Fact]
        public void FormLocationIsRestoredInsideTheScreen()
        {
            string prefix = SettingsStore2.GetResourceString(6950);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(30, 40), Size = new Size(300, 200) })
            {
                // The first separator is a full-width comma, and the expected location needs both
                // numbers read across it. X is pulled back to 80 px inside the working area's
                // right edge and -5 up to 0. The stored size is not applied.
                SettingsStore2.StoreValue(prefix + "Far", "99999，-5,99999,99999", false);
                SettingsStore2.RestoreFormLocation(form, "Far");
                Assert.Equal(new Point(area.Width - 80, 0), form.Location);
                Assert.Equal(new Size(300, 200), form.Size);
            }
        }

        [Fact]
        public void FlagRowShorterThanDefaultsIsReplacedAndAMissingPositionReadsAsSet()
        {
            // A row one character shorter than Defaults is replaced, so position 0 reads Defaults'
            // first character, not 'x'.
            SettingsStore2.StoreValue(RowKey, new string('x', Defaults.Length - 1), false);
            Assert.Equal(Defaults.Substring(0, 1), AppSettingsHelper.ReadFlagChar(0));

            // A longer row is kept, so its extra 'y' is readable. One past its end reads string
            // 5050.
            SettingsStore2.StoreValue(RowKey, Defaults + "y", false);
            Assert.Equal("y", AppSettingsHelper.ReadFlagChar(Defaults.Length));
            Assert.Equal(AppSettingsHelper.GetStringResource(5050), AppSettingsHelper.ReadFlagChar(Defaults.Length + 1));
            SettingsStore2.StoreValue(RowKey, "", false);
        }

        [Fact]
        public void StatusLoggerMarksARepeatedLongLineAndKeepsShortRepeats()
        {
            // Both "first long line" rows become the line plus marker 2306, while both "short"
            // rows stay. Skip(2) drops the two rows the table gets before the header.
            StatusLogger.ResetLines();
            foreach (string line in new[] { "first long line", "first long line", "short", "short" })
            {
                StatusLogger.AddLine(line);
            }
            Assert.Equal(new[] { "head", "first long line", (string)StatusLogger.LookupString(2306), "short", "short" }, Rows("head").Skip(2));
        }

        /// <summary>The collected lines as StatusLogger puts them into a table (which also clears them).</summary>
        private static List<string> Rows(string header)
        {
            DataTable table = new DataTable();
            table.Columns.Add();
            StatusLogger.FillDataTable(header, ref table);
            // An empty cell holds DBNull, which "as string" turns into null.
            return table.Rows.Cast<DataRow>().Select(row => row[0] as string).ToList();
        }

        [Fact]
        public void TimeOfDayIndexCountsTheSecondsSinceMidnight()
        {
            int before = (int)DateTime.Now.TimeOfDay.TotalSeconds;
            int index = TimeUtilities.TimeHelper.GetTimeOfDayIndex();
            // The index is whole seconds since midnight, truncated like both bounds.
            Assert.InRange(index, before, (int)DateTime.Now.TimeOfDay.TotalSeconds);
        }

        [Fact]
        public void ReadLinesStartsWithAnEmptyEntryAndDropsEmptyLinesUnlessAsked()
        {
            string path = Path.Combine(TestHost.NewFolder(), "lines.txt");
            // Reading this BOM-less UTF-8 file with a null encoding still yields 甲. The result
            // always starts with "" and has no entry after the final newline. An empty line is
            // dropped unless the last argument is true, but a whitespace-only line is kept. A
            // missing file gives just [""].
            File.WriteAllText(path, "甲\r\n\r\n  \nb\n", new UTF8Encoding(false));
            Assert.Equal(new[] { "", "甲", "  ", "b" }, TextHelpers.ReadLines(path, null, false));
            Assert.Equal(new[] { "", "甲", "", "  ", "b" }, TextHelpers.ReadLines(path, Encoding.UTF8, true));
            Assert.Equal(new[] { "" }, TextHelpers.ReadLines(path + ".missing", null, false));
        }

        [Fact]
        public void WriteTextCreatesTheFolderAndReplacesTheFileInTheGivenEncoding()
        {
            string path = Path.Combine(TestHost.NewFolder(), "sub", "a.txt");
            // The folder "sub" does not exist yet and is created. The shorter second text leaves
            // nothing of the longer first one.
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "a much longer old text", Encoding.UTF8));
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "甲", Encoding.Unicode));
            // The file holds the encoding's preamble, the text and a newline. A null encoding
            // writes UTF-8 with its preamble.
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("甲" + Environment.NewLine)), File.ReadAllBytes(path));
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "é", null));
            Assert.Equal(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("é" + Environment.NewLine)), File.ReadAllBytes(path));
        }

        [Fact]
        public void TextHelpersAppendReadAndSortWithoutLosingData()
        {
            string path = Path.Combine(TestHost.NewFolder(), "a.txt");
            TextHelpers helpers = new TextHelpers();
            helpers.WriteTextWithMode(path, "a", false, Encoding.UTF8);
            // With append true, "b" goes onto a new line after "a".
            helpers.WriteTextWithMode(path, "b", true, Encoding.UTF8);
            Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
            Assert.Null(helpers.ReadFileBytes(""));

            List<string> paths = new List<string> { "a\\x.txt", "b\\x.txt", "c\\w.txt" };
            // Paths are ordered by file name alone, and the two x.txt paths keep their input
            // order.
            Assert.Equal(new[] { "c\\w.txt", "a\\x.txt", "b\\x.txt" }, helpers.SortPathsByName(paths));
            Assert.Equal(new[] { "c\\w.txt", "a\\x.txt", "b\\x.txt" }, new TextFileTools.TextFileHelper().SortPathsByFileName(paths));
        }

        [Fact]
        public void NumbersKeepTheirWholePartWhenShiftedOrRounded()
        {
            // 99 shifted by 1 carries into a third digit: "100".
            Assert.Equal("100", TextFileTools.TextFileHelper.ExpandBracedTemplate("99", 1));
            Assert.Equal("100000", new TextFileTools.TextFileHelper().RoundNumericString("100000", 2));
        }

        [Fact]
        public void ReplaceTokensFillsThePlaceholdersInOrderAndBreaksLines()
        {
            string[] marks = new[] { 632, 642, 652, 662, 620 }.Select(id => (string)TextHelpers.LookupString(id)).ToArray();
            string text = "x" + marks[0] + "|" + marks[1] + "|" + marks[2] + "|" + marks[3] + "|" + marks[4] + "y";
            // Tokens are replaced in order, so the marks[2] inside the second value is itself
            // replaced by C. The fourth mark becomes "" and the fifth a line break.
            Assert.Equal("xA|BC|C||" + Environment.NewLine + "y", TextHelpers.ReplaceTokens4(text, "A", "B" + marks[2], "C"));
        }
    }
}

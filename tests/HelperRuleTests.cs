using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ConfigPersistence;
using ConfigStore;
using SettingsStore;
using StatusLogging;
using TextUtilities;
using WindowLogger;
using Xunit;

namespace ZalneVel.Tests
{
    public class HelperRuleTests
    {
        private static readonly string UserFile = AppSettings.GetDataDirectory() + AppSettings.sfile;

        private static readonly string RowKey = (string)AppSettingsHelper.GetStringResource(8406);

        private static readonly string Defaults = (string)AppSettingsHelper.GetStringResource(8378);

        /// <summary>Drops the settings cache so the next read loads the user's file again.</summary>
        private static void ReloadSettings()
        {
            typeof(AppSettings).GetField("settingsCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static T Field<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void SettingsFileIsCopiedFromBesideTheDllOnlyWhenMissing()
        {
            TestHost.Settings();
            Assert.Equal("1", AppSettings.GetSettingValue("MajorVer"));
            Assert.Equal(File.ReadAllText(AppSettings.GetAssemblyDirectory() + AppSettings.sfile), File.ReadAllText(UserFile));

            File.WriteAllText(UserFile, "<ZalneVel><cfgReg><MajorVer>7</MajorVer></cfgReg></ZalneVel>");
            ReloadSettings();
            Assert.Equal("7", AppSettings.GetSettingValue("MajorVer"));
            Assert.Equal("", AppSettings.GetSettingValue("OldAPIVer"));
        }

        [Fact]
        public void KeyStartingWithADigitIsStoredUnderAPrefix()
        {
            TestHost.Settings();
            AppSettings.StoreSettingValue("3D", "on", true);
            Assert.Contains("<iKYC3D>on</iKYC3D>", File.ReadAllText(UserFile));
            ReloadSettings();
            Assert.Equal("on", AppSettings.GetSettingValue("3D"));
        }

        [Fact]
        public void DuplicateElementInTheFileKeepsTheFirstAndIsShownInDebug()
        {
            TestHost.Settings();
            File.WriteAllText(UserFile, "<ZalneVel><cfgReg><Debug>0</Debug><Mode>first</Mode><Mode>second</Mode></cfgReg></ZalneVel>");
            ReloadSettings();
            using (Person person = new Person("OK"))
            {
                Assert.Equal("first", AppSettings.GetSettingValue("Mode"));
                Assert.Equal(new[] { "Mode:second" }, person.Seen);
            }
            TestHost.Settings();
        }

        [Fact]
        public void ValueStoredWithoutSavingIsWrittenByTheNextCacheSave()
        {
            TestHost.Settings();
            AppSettings.StoreSettingValue("Pending", "later", false);
            AppSettings.StoreSettingValue("Direct", "now", true);
            Assert.DoesNotContain("Pending", File.ReadAllText(UserFile));
            Assert.Contains("<Direct>now</Direct>", File.ReadAllText(UserFile));

            Assert.True(AppSettings.SaveSettingsCache());
            ReloadSettings();
            Assert.Equal("later", AppSettings.GetSettingValue("Pending"));
        }

        [Fact]
        public void SplitValueGivesItsPartsAndFillsControlsInOrder()
        {
            SettingsStore2.StoreValue("9Split", "a∴∴c", false);
            Assert.Equal(new[] { "a", "", "c", "" }, new[] { 0, 1, 2, 3 }.Select(i => SettingsStore2.GetSplitPart("9Split", i)));
            Assert.Equal("", SettingsStore2.GetSplitPart("NoSuchSplit", 0));
            Assert.Equal(new[] { "" }, SettingsStore2.SplitSettingValues("NoSuchSplit"));

            TextBox[] boxes = { new TextBox { Text = "x" }, new TextBox { Text = "y" } };
            SettingsStore2.StoreValue("Boxes", "p∴q∴r", false);
            Assert.Equal(2, SettingsStore2.CountMatchingValues(boxes, "Boxes"));
            Assert.Equal(new[] { "p", "q" }, boxes.Select(box => box.Text));
        }

        [Fact]
        public void FormBoundsAreStoredAndRestoredInsideTheScreen()
        {
            string prefix = SettingsStore2.GetResourceString(6950);
            string comma = SettingsStore2.GetResourceString(550);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(30, 40), Size = new Size(300, 200) })
            {
                SettingsStore2.StoreFormBounds(form, "Bounds", false);
                Assert.Equal(string.Join(comma, "30", "40", "300", "200"), SettingsStore2.FormatValue(prefix + "Bounds"));
                form.WindowState = FormWindowState.Minimized;
                SettingsStore2.StoreFormBounds(form, "Skipped", false);
                Assert.Equal("", SettingsStore2.FormatValue(prefix + "Skipped"));
                form.WindowState = FormWindowState.Normal;

                SettingsStore2.StoreValue(prefix + "Far", "99999，-5,99999,99999", false);
                SettingsStore2.RestoreFormLocation(form, "Far");
                Assert.Equal(new Point(area.Width - 80, 0), form.Location);
                Assert.Equal(new Size(300, 200), form.Size);
                form.Location = new Point(30, 40);
                SettingsStore2.ApplyFormLocation(form, "Far");
                Assert.Equal(new Rectangle(area.Width - 80, 0, area.Width, area.Height), form.Bounds);
            }
        }

        [Fact]
        public void FlagRowShorterThanDefaultsIsReplacedAndAMissingPositionReadsAsSet()
        {
            SettingsStore2.StoreValue(RowKey, new string('x', Defaults.Length - 1), false);
            Assert.Equal(Defaults.Substring(0, 1), AppSettingsHelper.ReadFlagChar(0));

            SettingsStore2.StoreValue(RowKey, Defaults + "y", false);
            Assert.Equal("y", AppSettingsHelper.ReadFlagChar(Defaults.Length));
            Assert.Equal(AppSettingsHelper.GetStringResource(5050), AppSettingsHelper.ReadFlagChar(Defaults.Length + 1));
            SettingsStore2.StoreValue(RowKey, "", false);
        }

        [Fact]
        public void DecimalCountIsOneDigitAtIndexElevenWithFallbackTwo()
        {
            string row = new string('0', Math.Max(12, Defaults.Length + 1));
            SettingsStore2.StoreValue(RowKey, row, false);
            Assert.Equal(2, AppSettingsHelper.ReadDecimalCount());

            AppSettingsHelper.WriteDecimalCount(4);
            Assert.Equal(4, AppSettingsHelper.ReadDecimalCount());
            Assert.Equal(row.Remove(11, 1).Insert(11, "4"), SettingsStore2.FormatValue(RowKey));
            AppSettingsHelper.WriteDecimalCount(12);
            Assert.Equal(4, AppSettingsHelper.ReadDecimalCount());
            AppSettingsHelper.WriteDecimalCount(7);
            Assert.Equal(2, AppSettingsHelper.ReadDecimalCount());
            SettingsStore2.StoreValue(RowKey, row.Remove(11, 1).Insert(11, "k"), false);
            Assert.Equal(2, AppSettingsHelper.ReadDecimalCount());
            SettingsStore2.StoreValue(RowKey, "", false);
        }

        [Fact]
        public void StatusLoggerMarksARepeatedLongLineAndKeepsShortRepeats()
        {
            StatusLogger.ResetLines();
            foreach (string line in new[] { "first long line", "first long line", "short", "short" })
            {
                StatusLogger.AddLine(line);
            }
            Assert.Equal(new[] { "head", "first long line", (string)StatusLogger.LookupString(2306), "short", "short" }, Rows("head").Skip(2));
        }

        [Fact]
        public void StatusLoggerAddsAUniqueLineOnce()
        {
            Rows("");
            foreach (string line in new[] { "a", "b", "a", "A", "b" })
            {
                StatusLogger.AddUniqueLine(line);
            }
            Assert.Equal(new[] { "a", "b", "A" }, Rows("").Skip(2));
        }

        /// <summary>The collected lines as StatusLogger puts them into a table (which also clears them).</summary>
        private static List<string> Rows(string header)
        {
            DataTable table = new DataTable();
            table.Columns.Add();
            StatusLogger.FillDataTable(header, ref table);
            return table.Rows.Cast<DataRow>().Select(row => row[0] as string).ToList();
        }

        [Fact]
        public void StatusLoggerThrottlesARepeatOfTheLastKeyOnly()
        {
            string log = AppSettings.GetDataDirectory() + "\\ZalneVel.log";
            File.AppendAllText(log, "");
            long start = new FileInfo(log).Length;
            using (new Person())
            {
                foreach ((string tag, int seconds, int key) in new[] { ("Pa", 5, 71), ("Pb", 5, 71), ("Pc", 5, 72), ("Pd", 5, 71), ("Pe", 0, 71) })
                {
                    StatusLogger.LogThrottled("zqxThrottle" + tag, seconds, key);
                }
            }
            byte[] bytes = File.ReadAllBytes(log);
            string written = Encoding.UTF8.GetString(bytes, (int)start, bytes.Length - (int)start);
            Assert.Equal(new[] { "Pa", "Pc", "Pd", "Pe" }, new[] { "Pa", "Pb", "Pc", "Pd", "Pe" }.Where(tag => written.Contains("zqxThrottle" + tag)));
        }

        [Fact]
        public void WindowTextLauncherAddsAUniqueLineOnce()
        {
            WindowTextLauncher.ResetLog();
            foreach (string line in new[] { "a", "b", "a", "A", "b" })
            {
                WindowTextLauncher.AppendUnique(line);
            }
            Assert.Equal(new[] { "a", "b", "A" }, Field<List<string>>(typeof(WindowTextLauncher), "logEntries"));
        }

        [Fact]
        public void WindowTextLauncherThrottlesARepeatOfTheLastKeyOnly()
        {
            WindowTextLauncher.LaunchWhenIntervalElapsed("first", 5, 81);
            long first = Field<long>(typeof(WindowTextLauncher), "lastLaunchTicks");
            Thread.Sleep(20);
            WindowTextLauncher.LaunchWhenIntervalElapsed("repeat", 5, 81);
            Assert.Equal(first, Field<long>(typeof(WindowTextLauncher), "lastLaunchTicks"));

            WindowTextLauncher.LaunchWhenIntervalElapsed("other key", 5, 82);
            long other = Field<long>(typeof(WindowTextLauncher), "lastLaunchTicks");
            Assert.True(other > first);
            Thread.Sleep(20);
            WindowTextLauncher.LaunchWhenIntervalElapsed("back", 5, 81);
            Assert.True(Field<long>(typeof(WindowTextLauncher), "lastLaunchTicks") > other);
            Assert.Equal(81, Field<int>(typeof(WindowTextLauncher), "lastLaunchId"));
        }

        [Fact]
        public void ReadLinesStartsWithAnEmptyEntryAndDropsEmptyLinesUnlessAsked()
        {
            string path = Path.Combine(TestHost.NewFolder(), "lines.txt");
            File.WriteAllText(path, "甲\r\n\r\n  \nb\n", new UTF8Encoding(false));
            Assert.Equal(new[] { "", "甲", "  ", "b" }, TextHelpers.ReadLines(path, null, false));
            Assert.Equal(new[] { "", "甲", "", "  ", "b" }, TextHelpers.ReadLines(path, Encoding.UTF8, true));
            Assert.Equal(new[] { "" }, TextHelpers.ReadLines(path + ".missing", null, false));
        }

        [Fact]
        public void WriteTextCreatesTheFolderAndReplacesTheFileInTheGivenEncoding()
        {
            string path = Path.Combine(TestHost.NewFolder(), "sub", "a.txt");
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "a much longer old text", Encoding.UTF8));
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "甲", Encoding.Unicode));
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("甲" + Environment.NewLine)), File.ReadAllBytes(path));
            Assert.True(TextHelpers.WriteTextWithEncoding(path, "é", null));
            Assert.Equal(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("é" + Environment.NewLine)), File.ReadAllBytes(path));
        }

        [Fact]
        public void ReplaceTokensFillsThePlaceholdersInOrderAndBreaksLines()
        {
            string[] marks = new[] { 632, 642, 652, 662, 620 }.Select(id => (string)TextHelpers.LookupString(id)).ToArray();
            string text = "x" + marks[0] + "|" + marks[1] + "|" + marks[2] + "|" + marks[3] + "|" + marks[4] + "y";
            Assert.Equal("xA|BC|C||" + Environment.NewLine + "y", TextHelpers.ReplaceTokens4(text, "A", "B" + marks[2], "C"));
        }
    }
}

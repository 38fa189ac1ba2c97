using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ConfigEditor;
using ConfigStore;
using ResourceLookup;
using SettingsStore;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace ZalneVel.Tests
{
    public class CommandJobTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own host and folder.
        /// </summary>
        private readonly SldWorks host = new SldWorks();
        private readonly string folder = TestHost.NewFolder();

        private SwAddin513 Connect(params string[] settings)
        {
            TestHost.Settings(settings);
            return TestHost.Connect(host);
        }

        private string[] WindowTitles()
        {
            return TestHost.Windows().Select(form => form.Text).ToArray();
        }

        /// <summary>Runs the test's action with CommandItems.txt replaced by the given lines.</summary>
        private static void WithCommandItems(string[] lines, Action action)
        {
            string file = Path.Combine(TestHost.AppDirectory, "CommandItems.txt");
            string shipped = File.ReadAllText(file);
            File.WriteAllLines(file, lines);
            try
            {
                action();
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }

        [Fact]
        public void ToolButtonsOpenTheirWindowAndTheLastOneReopens()
        {
            Connect();
            using (Person person = new Person())
            {
                // Before any tool has been opened, 300 shows one dialog and opens no window. Once
                // tool 7 has run, 300 reopens "7".
                host.RunCommand("KYGongNeng300", "");
                Assert.Single(person.Seen);
            }
            Assert.Empty(TestHost.Windows());

            host.RunCommand("KYGongNeng7", "");
            Assert.Equal(new[] { "7" }, WindowTitles());
            TestHost.CloseWindows();
            host.RunCommand("KYGongNeng300", "");
            Assert.Equal(new[] { "7" }, WindowTitles());
            TestHost.CloseWindows();
        }

        [Fact]
        public void ResetRebuildsTheCommandTabFromTheLastCommands()
        {
            Connect();
            CommandTab[] before = host.CommandManager.Tabs.ToArray();
            using (new Person())
            {
                host.RunCommand("KYGongNeng301", "");
            }
            CommandTab[] after = host.CommandManager.Tabs.ToArray();
            Assert.Equal(before.Length, after.Length);
            for (int i = 0; i < after.Length; i++)
            {
                // The reset replaces every tab object but keeps each box's command IDs and
                // separators.
                Assert.NotSame(before[i], after[i]);
                Assert.Equal(before[i].Boxes.Single().CommandIDs, after[i].Boxes.Single().CommandIDs);
                Assert.Equal(before[i].Boxes.Single().SeparatorsBefore, after[i].Boxes.Single().SeparatorsBefore);
            }
        }

        [Fact]
        public void GroupButtonsOpenTheConfiguredToolAndTheEditorOnASecondClick()
        {
            Connect();
            string formConfig = AppSettings.GetDataDirectory() + "\\FormConfig.ini";
            File.Delete(formConfig);
            host.RunCommand("KYGongNeng302", "");
            Assert.IsType<MainForm>(TestHost.Windows().Single());
            TestHost.CloseWindows();

            // "Form2=9" configures button 303. A second click on the same button opens the editor
            // instead.
            File.WriteAllText(formConfig, "Form2=9" + Environment.NewLine);
            try
            {
                host.RunCommand("KYGongNeng303", "");
                Assert.Equal(new[] { "9" }, WindowTitles());
                host.RunCommand("KYGongNeng303", "");
                Assert.IsType<MainForm>(TestHost.Windows().Last());
            }
            finally
            {
                File.Delete(formConfig);
                TestHost.CloseWindows();
            }
        }

        [Fact]
        public void GroupEditorListsEachToolOnceAndSavesTheChoice()
        {
            TestHost.Settings();
            string list = AppSettingsHelper.GetAppDirectory() + StringResources.GetString(2374);
            string saved = AppSettings.GetDataDirectory() + StringResources.GetString(2462);
            // Only "a" and "f" survive. "c" repeats ToolA, which is listed once. "b" is excluded,
            // "d" and "e" have too few fields, and the resource-named key is skipped.
            File.WriteAllLines(list, new[] { "a=5=ToolA", "b=250=Beyond", "c=6=ToolA", "d", "e=7", StringResources.GetString(2412) + "=8=Skipped", "f=7=ToolB" });
            File.Delete(saved);
            try
            {
                // The editor for group 3. Picking ToolB saves "3", the separator and 7, which is
                // the middle field of ToolB's line, and then closes the form.
                MainForm editor = new MainForm(3);
                editor.Show();
                ComboBox tools = editor.Controls.OfType<ComboBox>().Single();
                Assert.Equal(new object[] { "ToolA", "ToolB" }, tools.Items.Cast<object>());

                tools.Text = "ToolB";
                editor.Controls.OfType<Button>().Single().PerformClick();
                Assert.Empty(TestHost.Windows());
                Assert.Contains(StringResources.GetString(2364) + "3" + StringResources.GetString(6050) + "7", File.ReadAllText(saved));
            }
            finally
            {
                File.Delete(list);
                File.Delete(saved);
            }
        }

        [Fact]
        public void EnableMethodsAnswerForTheActiveDocumentsType()
        {
            Connect();
            string[] methods = { "EnablePMP", "EnableAll", "EnableNo", "Enable2D", "EnableASM", "EnableASMAndDrw" };
            // One digit per method, in array order. The answers follow the last opened document:
            // none gives 010000 and a drawing gives 110101.
            Func<string> answers = () => string.Concat(methods.Select(method => host.AskEnable(method)));
            Assert.Equal("010000", answers());
            foreach (string name in new[] { "A.sldprt", "A.sldasm", "A.slddrw" })
            {
                File.WriteAllText(Path.Combine(folder, name), "");
            }
            TestHost.Open(host, Path.Combine(folder, "A.sldprt"));
            Assert.Equal("110000", answers());
            TestHost.Open(host, Path.Combine(folder, "A.sldasm"));
            Assert.Equal("110011", answers());
            TestHost.Open(host, Path.Combine(folder, "A.slddrw"));
            Assert.Equal("110101", answers());
        }

        [Fact]
        public void ThePropertyPageIsCreatedShownAndDropped()
        {
            SwAddin513 addin = Connect();
            host.RunCommand("AddPMP", "");
            host.RunCommand("ShowPMP", "");
            PropertyManagerPage2 page = host.Pages.Single();
            Assert.Equal(addin.cmdTitle, page.Title);
            Assert.True(page.Shown);

            host.RunCommand("RemovePMP", "");
            // RemovePMP drops the page reference to null.
            Assert.Null(addin.ppage);
        }

        [Fact]
        public void CommandItemsLinesGiveCommandsSpacersFieldsAndEnableMethods()
        {
            // "  # ..." is skipped despite its leading spaces. "-" and " - " both give spacers.
            // "1=KYGongNeng3=x" has only three fields and is dropped.
            string[] lines =
            {
                "// comment=a=b=c", "  # comment=a=b=c", "3=KYGongNeng2=装配=Two=Hint two=Tip two", "-", " - ", "1=KYGongNeng3=x",
                "4=KYGongNeng6=全部=Six==", "5=KYGongNeng7=PDM=Seven", "6=KYGongNeng8=零件=Eight", "7=KYGongNeng9=工程=Nine",
            };
            WithCommandItems(lines, () =>
            {
                Connect();
                CommandGroup group = TestHost.Group(host);
                Assert.Equal(new[] { false, true, true, false, false, false, false }, group.Items.Select(item => item.IsSpacer));
                Assert.Equal(new[] { 201, 202, 203, 204, 205 }, group.Commands.Select(item => item.UserID));
                // An empty or absent fifth or sixth field falls back to the fourth, as "Six=="
                // shows.
                Assert.Equal(new[] { "Hint two", "Six", "Seven", "Eight", "Nine" }, group.Commands.Select(item => item.Hint));
                Assert.Equal(new[] { "Tip two", "Six", "Seven", "Eight", "Nine" }, group.Commands.Select(item => item.ToolTip));
                // The image index comes from the first field, and the enable method from the
                // third.
                Assert.Equal(new[] { 3, 4, 5, 6, 7 }, group.Commands.Select(item => item.ImageIndex));
                Assert.Equal(new[] { "OpenKYTasks", "", "OpenKYTasks2", "OpenKYTasks3", "OpenKYTasks4" }, group.Commands.Select(item => item.Enable));
                Assert.Equal("KYGongNeng2", group.Commands[0].Callback);
                int six = group.Commands[1].CommandID;
                // Two spacers before the same command put its ID twice into SeparatorsBefore.
                Assert.Equal(new[] { six, six }, host.CommandManager.Tabs[0].Boxes.Single().SeparatorsBefore);
            });
        }

        [Fact]
        public void TheSavedLayoutIsKeptOnlyWhileTheCommandsStayTheSame()
        {
            // Waits until seconds 7 to 57, so the connects below do not straddle a minute change.
            while (DateTime.Now.Second < 7 || DateTime.Now.Second > 57)
            {
                Thread.Sleep(200);
            }
            Connect();
            // The first connect ignores the saved layout. A repeat with the same commands keeps
            // it, and a changed command list ignores it again.
            Assert.True(TestHost.Group(host).IgnorePrevious);
            TestHost.Connect(host);
            Assert.False(TestHost.Group(host).IgnorePrevious);
            WithCommandItems(new[] { "1=KYGongNeng1=全部=One" }, () => TestHost.Connect(host));
            Assert.True(TestHost.Group(host).IgnorePrevious);
        }

        [Fact]
        public void ConfigFileReadsTheFirstExactKeyAndRewritesEveryMatch()
        {
            string path = Path.Combine(folder, "config.ini");
            File.WriteAllText(path, "a=1\nb=2\na=3\n");
            ConfigFile config = new ConfigFile(path);
            // The first matching line wins ("1", not "3"). Keys are case-sensitive, and a missing
            // key gives "".
            Assert.Equal("1", config.ReadDefaultValue("a"));
            Assert.Equal("", config.ReadDefaultValue("A"));

            string separator = StringResources.GetString(6050);
            config.SetDefaultValue("a", "9");
            config.SetDefaultValue("c", "4");
            // Every matching line is rewritten using the resource separator. An unknown key is
            // appended, and untouched lines keep "=".
            Assert.Equal(new[] { "a" + separator + "9", "b=2", "a" + separator + "9", "c" + separator + "4" }, File.ReadAllLines(path));
            config.AddListItemToDefault("d", "x,y");
            // Of the list "x,y", the appended line starts with x.
            Assert.StartsWith("d" + separator + "x", File.ReadAllLines(path).Last());

            string bareName = "a-name-of-twenty-or-more.ini";
            string currentDirectory = Environment.CurrentDirectory;
            // The current directory is process-wide, so it is restored in finally.
            Environment.CurrentDirectory = folder;
            try
            {
                new ConfigFile(bareName).SetDefaultValue("a", "1");
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
            }
            Assert.True(File.Exists(Path.Combine(folder, bareName)));
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigStore;
using DocumentProperties;
using SolidWorks.Interop.sldworks;
using Xunit;
using Xunit.Sdk;
using ZalneVel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: ZalneVel.Tests.KeepsUserData]

namespace ZalneVel.Tests
{
    /// <summary>Joins the add-in to the host stand-in as the host does, with settings chosen by the test.</summary>
    internal static class TestHost
    {
        internal static readonly string AppDirectory = Path.GetDirectoryName(typeof(SwAddin513).Assembly.Location);

        /// <summary>Starts from the shipped settings file, then overrides keys in memory (not saved).</summary>
        internal static void Settings(params string[] keyValues)
        {
            // Deleting the file makes the next read copy the shipped one. Clearing the cache stops
            // the previous test's values being reused.
            File.Delete(AppSettings.GetDataDirectory() + AppSettings.sfile);
            typeof(AppSettings).GetField("settingsCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                // keyValues holds key, value pairs, and an odd count throws on the last key.
                AppSettings.StoreSettingValue(keyValues[i], keyValues[i + 1], false);
            }
            // These static fields would otherwise carry from one test into the next.
            DocumentPropertyUpdater.SaveAsAnswer = -1;
            DocumentPropertyUpdater.CarryDrawing = false;
        }

        internal static SwAddin513 Connect(SldWorks host)
        {
            SwAddin513 addin = new SwAddin513();
            Assert.True(addin.ConnectToSW(host, 1));
            return addin;
        }

        internal static CommandGroup Group(SldWorks host)
        {
            // Fails unless the add-in created exactly one command group.
            return host.CommandManager.Groups.Single();
        }

        internal static string NewFolder()
        {
            // A fresh folder per call, left in place afterwards.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalnevel-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        internal static ModelDoc2 Open(SldWorks host, string path)
        {
            int errors = 0;
            int warnings = 0;
            return host.OpenDoc6(path, 0, 1, "", ref errors, ref warnings);
        }

        internal static void SaveAs(ModelDoc2 doc, string path)
        {
            int errors = 0;
            int warnings = 0;
            doc.Extension.SaveAs(path, 0, 1, null, ref errors, ref warnings);
        }

        internal static List<Form> Windows()
        {
            // Modal windows are left out; Person answers those.
            return Application.OpenForms.Cast<Form>().Where(form => !form.Modal).ToList();
        }

        internal static void CloseWindows()
        {
            Windows().ForEach(form => form.Close());
        }
    }

    /// <summary>
    /// Puts the user's data back after each test as it was before it: the files of the add-in's data
    /// folder (a file that was not there is deleted) and the saved user name.
    /// </summary>
    internal sealed class KeepsUserDataAttribute : BeforeAfterTestAttribute
    {
        private Dictionary<string, byte[]> files;

        private string userName;

        public override void Before(MethodInfo methodUnderTest)
        {
            // Only files directly in the data folder are kept, not subfolders.
            files = Directory.GetFiles(AppSettings.GetDataDirectory()).ToDictionary(file => file, File.ReadAllBytes);
            userName = Properties.Settings.Default.Z_UserName;
        }

        public override void After(MethodInfo methodUnderTest)
        {
            // Files the test created are deleted first, then every kept file is rewritten byte for
            // byte.
            foreach (string file in Directory.GetFiles(AppSettings.GetDataDirectory()).Where(file => !files.ContainsKey(file)))
            {
                File.Delete(file);
            }
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                File.WriteAllBytes(file.Key, file.Value);
            }
            // Reload picks up a name the test saved, and Save runs only when it differs.
            Properties.Settings.Default.Reload();
            if (Properties.Settings.Default.Z_UserName != userName)
            {
                Properties.Settings.Default.Z_UserName = userName;
                Properties.Settings.Default.Save();
            }
        }
    }

    /// <summary>
    /// The person at the screen: answers each modal window in turn (OK, Cancel, Yes or No; "link TEXT"
    /// clicks a link) and records what it showed. With no answer left a window is cancelled.
    /// </summary>
    internal sealed class Person : IDisposable
    {
        private readonly Queue<string> answers;
        /// <summary>
        /// A Windows Forms timer ticks only while this thread pumps messages, for example inside
        /// ShowDialog or DoEvents.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 50 };

        internal readonly List<string> Seen = new List<string>();

        internal Person(params string[] answers)
        {
            this.answers = new Queue<string>(answers);
            timer.Tick += Answer;
            timer.Start();
        }

        private void Answer(object sender, EventArgs e)
        {
            // The last open modal form is the one on top.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (form == null)
            {
                return;
            }
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // A message box is recorded by its text, any other window by its type name.
            Seen.Add(message != null ? (string)message.GetValue(form) : form.GetType().Name);
            string answer = answers.Count > 0 ? answers.Dequeue() : "Cancel";
            if (answer.StartsWith("link "))
            {
                LinkLabel link = form.Controls.OfType<LinkLabel>().First(l => l.Text == answer.Substring(5));
                MethodInfo onClicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
                // OnLinkClicked is protected. The click is posted so it runs after this tick
                // returns.
                form.BeginInvoke((Action)(() => onClicked.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) })));
                return;
            }
            // Case is ignored, and an answer that is no DialogResult name throws.
            DialogResult result = (DialogResult)Enum.Parse(typeof(DialogResult), answer, true);
            Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
            if (button != null)
            {
                button.PerformClick();
            }
            // Set even when no button carries the result, so the window still closes.
            form.DialogResult = result;
        }

        public void Dispose()
        {
            // Windows shown after this stay unanswered.
            timer.Dispose();
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace ZalneVel.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void UserNameAppFormSavesAndRestoresOnlyThisAccountsName()
        {
            SavesAndRestoresOnlyThisAccountsName(() => new UserNameApp.UserNameForm(), form => (TextBox)form.UserNameBox);
        }

        [Fact]
        public void UserNameDialogFormSavesAndRestoresOnlyThisAccountsName()
        {
            SavesAndRestoresOnlyThisAccountsName(() => new UserNameDialog.UserNameForm(), form => form.UserNameBox);
        }

        /// <summary>
        /// The name is stored with the Windows account name in front. A name stored for another
        /// account is never shown.
        /// </summary>
        private static void SavesAndRestoresOnlyThisAccountsName<T>(Func<T> open, Func<T, TextBox> box) where T : Form
        {
            TestHost.Settings();
            // With no answers given, any modal window these forms raise is cancelled.
            using (new Person())
            {
                Properties.Settings.Default.Z_UserName = "";
                Properties.Settings.Default.Save();
                // The box starts empty when nothing is stored.
                Assert.Equal("", OpenAndSave(open(), box, "  Li Lei  "));
                // Reload reads what was saved, proving OK saved the setting and did not only set
                // it in memory.
                Properties.Settings.Default.Reload();
                Assert.StartsWith(Environment.UserName, Properties.Settings.Default.Z_UserName);
                // The reopened box ends with the name without the typed trailing spaces.
                Assert.EndsWith("Li Lei", OpenAndSave(open(), box, null));

                // Set in memory only and not saved.
                Properties.Settings.Default.Z_UserName = "other-account=Han Meimei";
                Assert.Equal("", OpenAndSave(open(), box, null));
            }
        }

        /// <summary>
        /// Shows the screen, checks it shows the account name and answers the box's text; with a
        /// name, types it and presses OK.
        /// </summary>
        private static string OpenAndSave<T>(T form, Func<T, TextBox> box, string name) where T : Form
        {
            using (form)
            {
                form.Show();
                Assert.Contains(form.Controls.OfType<Label>(), label => label.Text.EndsWith(Environment.UserName));
                string shown = box(form).Text;
                if (name != null)
                {
                    box(form).Text = name;
                    // Single fails if the form gains a second button.
                    form.Controls.OfType<Button>().Single().PerformClick();
                }
                form.Close();
                return shown;
            }
        }

        [Fact]
        public void ExportSaveFormSavesTheWaitingDocumentWhenTheTitleComesUp()
        {
            string folder = TestHost.NewFolder();
            SldWorks host = Host(folder);
            ModelDoc2 waiting = TestHost.Open(host, Path.Combine(folder, "A.sldprt"));
            TestHost.Open(host, Path.Combine(folder, "B.sldasm"));
            ModelDoc2 other = TestHost.Open(host, Path.Combine(folder, "C.sldprt"));

            // "b.SLDASM" differs in case from the opened B.sldasm, yet the form still saves A.
            DocumentExport.DocumentSaveForm saving = new DocumentExport.DocumentSaveForm { ModelDoc = waiting, ExpectedTitle = "b.SLDASM", DocumentPath = waiting.GetPathName() };
            // Its title D.sldasm never comes up. Its alternate title B.sldasm does, and the form
            // closes without saving C.
            DocumentExport.DocumentSaveForm passing = new DocumentExport.DocumentSaveForm { ModelDoc = other, ExpectedTitle = "D.sldasm", AlternateTitle = "B.sldasm", DocumentPath = other.GetPathName() };
            RunUntilClosed(host, saving, passing);

            Assert.True(File.Exists(Path.Combine(folder, "A.SLDASM")));
            Assert.Null(Find(host, waiting.GetPathName()));
            Assert.False(File.Exists(Path.Combine(folder, "C.SLDASM")));
            Assert.Same(other, Find(host, other.GetPathName()));
        }

        [Fact]
        public void AddinSaveFormSavesTheWaitingDocumentWhenTheTitleComesUp()
        {
            string folder = TestHost.NewFolder();
            SldWorks host = Host(folder);
            ModelDoc2 waiting = TestHost.Open(host, Path.Combine(folder, "A.sldprt"));
            TestHost.Open(host, Path.Combine(folder, "B.sldasm"));
            ModelDoc2 other = TestHost.Open(host, Path.Combine(folder, "C.sldprt"));

            // A full path in another folder, in other case, still matches B when it comes up.
            SolidWorksAddin.DocumentSaveForm saving = new SolidWorksAddin.DocumentSaveForm { ModelDoc = waiting, ExcludedTitle = "X:\\Parts\\b.SLDASM", FilePath = waiting.GetPathName() };
            SolidWorksAddin.DocumentSaveForm passing = new SolidWorksAddin.DocumentSaveForm { ModelDoc = other, ExcludedTitle = "D.sldasm", TargetTitle = "B.sldasm", FilePath = other.GetPathName() };
            RunUntilClosed(host, saving, passing);

            string saved = Path.Combine(folder, "A" + SolidWorksAddin.DocumentSaveForm.LoadStringResource(6158));
            Assert.True(File.Exists(saved));
            Assert.Null(Find(host, saved));
            Assert.Same(other, Find(host, other.GetPathName()));
            // A.sldprt, B.sldasm and C.sldprt plus the saved A. Nothing else was written for C.
            Assert.Equal(4, Directory.GetFiles(folder).Length);
        }

        /// <summary>A host with parts A and C and assembly B in the folder, set as the add-in's host.</summary>
        private static SldWorks Host(string folder)
        {
            File.WriteAllText(Path.Combine(folder, "A.sldprt"), "part A");
            File.WriteAllText(Path.Combine(folder, "C.sldprt"), "part C");
            File.WriteAllText(Path.Combine(folder, "B.sldasm"), "assembly B");
            SldWorks host = new SldWorks();
            // The forms reach the host through this static field, so each test sets it before
            // creating a form.
            SwAddin513.iswapp2 = host;
            return host;
        }

        private static ModelDoc2 Find(SldWorks host, string path)
        {
            for (ModelDoc2 doc = (ModelDoc2)host.GetFirstDocument(); doc != null; doc = (ModelDoc2)doc.GetNext())
            {
                // Open documents keep paths in the host's form, so the given path is converted
                // before comparing.
                if (doc.GetPathName() == SldWorks.ToHostPath(path))
                {
                    return doc;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows the forms and pumps messages until all have closed (8 s at most); none closes before the
        /// 3rd tick. C is active at that first check; B is activated once every form has made it.
        /// </summary>
        private static void RunUntilClosed(SldWorks host, params Form[] forms)
        {
            using (new Person())
            {
                Stopwatch watch = Stopwatch.StartNew();
                Array.ForEach(forms, form => form.Show());
                bool checkedOnce = false;
                // The 8 s cap makes a form that never closes fail the final assertion instead of
                // hanging the run.
                while (forms.Any(form => !form.IsDisposed) && watch.Elapsed < TimeSpan.FromSeconds(8))
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                    // No form may close within the first 1.9 s.
                    Assert.True(forms.All(form => !form.IsDisposed) || watch.Elapsed > TimeSpan.FromSeconds(1.9));
                    // Only after every form has counted 3 ticks is B activated, so each form first
                    // sees C, the last opened, as active.
                    if (!checkedOnce && forms.All(form => (int)form.GetType().GetField("tickCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form) >= 3))
                    {
                        checkedOnce = true;
                        int errors = 0;
                        host.ActivateDoc2("B.sldasm", false, ref errors);
                    }
                }
                Assert.All(forms, form => Assert.True(form.IsDisposed));
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigStore;
using DocumentProperties;
using ResourceLookup;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace ZalneVel.Tests
{
    public class DocumentJobTests
    {
        /// <summary>
        /// A new instance per test gives a fresh host and folder.
        /// </summary>
        private readonly SldWorks host = new SldWorks();
        private readonly string folder = TestHost.NewFolder();
        private SwAddin513 addin;

        private string PathOf(string name)
        {
            return Path.Combine(folder, name);
        }

        private ModelDoc2 PartWithDrawing(params string[] settings)
        {
            TestHost.Settings(settings);
            addin = TestHost.Connect(host);
            File.WriteAllText(PathOf("A.sldprt"), "part A");
            // The drawing's text names its part, so a copy shows which part it points at.
            File.WriteAllText(PathOf("A.slddrw"), "drawing of A.sldprt");
            return TestHost.Open(host, PathOf("A.sldprt"));
        }

        private ModelDoc2 NewDocument(string template)
        {
            return (ModelDoc2)host.NewDocument(template, 0, 0, 0);
        }

        private string PropertyOf(ModelDoc2 doc, string name)
        {
            string value;
            string resolved;
            doc.Extension.get_CustomPropertyManager("Default").Get3(name, false, out value, out resolved);
            return value;
        }

        [Fact]
        public void HandlersFollowOpenedCreatedResolvedAndClosedDocuments()
        {
            TestHost.Settings();
            addin = TestHost.Connect(host);
            File.WriteAllText(PathOf("A.sldprt"), "part");
            File.WriteAllText(PathOf("C.sldprt"), "component");
            File.WriteAllText(PathOf("D.slddrw"), "drawing");

            ModelDoc2 part = TestHost.Open(host, PathOf("A.sldprt"));
            Assert.IsType<PartEventHandler>(addin.OpenDocs[part]);
            ModelDoc2 drawing = TestHost.Open(host, PathOf("D.slddrw"));
            AssemblyDoc assembly = (AssemblyDoc)NewDocument("assembly.asmdot");
            ModelDoc2 component = assembly.ResolveComponent(PathOf("C.sldprt"));
            Assert.IsType<DrawingEventHandler>(addin.OpenDocs[drawing]);
            Assert.IsType<AssemblyEventHandler>(addin.OpenDocs[assembly]);
            Assert.IsType<PartEventHandler>(addin.OpenDocs[component]);

            // Closing by path name or by title both remove the handler.
            host.CloseDoc(drawing.GetPathName());
            host.CloseDoc(part.GetTitle());
            Assert.Equal(new HashSet<object> { assembly, component }, new HashSet<object>(addin.OpenDocs.Keys.Cast<object>()));
        }

        [Fact]
        public void PartSaveAsCarriesItsDrawingPointingAtTheNewPart()
        {
            ModelDoc2 part = PartWithDrawing();
            using (Person person = new Person("OK"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
                Assert.Equal(new[] { "ConfirmDialog" }, person.Seen);
            }
            // The copy points at B, and A's drawing is left as it was.
            Assert.Equal("drawing of B.sldprt", File.ReadAllText(PathOf("B.slddrw")));
            Assert.Equal("drawing of A.sldprt", File.ReadAllText(PathOf("A.slddrw")));
            // The drawing opened for the copy is closed again, so only the part stays open.
            Assert.Same(part, host.GetFirstDocument());
            Assert.Null(part.GetNext());
        }

        [Fact]
        public void YesAndNoAreRememberedAndSkipTheDialog()
        {
            ModelDoc2 part = PartWithDrawing();
            using (Person person = new Person("Yes"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
                TestHost.SaveAs(part, PathOf("C.sldprt"));
                // "Yes" is remembered, so the second save copies without asking.
                Assert.Single(person.Seen);
            }
            Assert.Equal("drawing of C.sldprt", File.ReadAllText(PathOf("C.slddrw")));

            // The remembered answer is static, so it outlives this test. Setting -1 makes the next
            // save ask again.
            DocumentPropertyUpdater.SaveAsAnswer = -1;
            using (Person person = new Person("No"))
            {
                TestHost.SaveAs(part, PathOf("D.sldprt"));
                Assert.False(File.Exists(PathOf("D.slddrw")));
                File.WriteAllText(PathOf("D.slddrw"), "drawing of D.sldprt");
                TestHost.SaveAs(part, PathOf("E.sldprt"));
                Assert.Single(person.Seen);
            }
            // "No" is remembered too: no copy is made even though D.slddrw exists.
            Assert.False(File.Exists(PathOf("E.slddrw")));
        }

        [Fact]
        public void CancelSkipsThisSaveOnlyAndTheDialogAsksAgain()
        {
            ModelDoc2 part = PartWithDrawing();
            using (Person person = new Person("Cancel", "OK"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
                // "Cancel" skips only this save and is not remembered, so C's save asks again.
                Assert.False(File.Exists(PathOf("B.slddrw")));
                File.WriteAllText(PathOf("B.slddrw"), "drawing of B.sldprt");
                TestHost.SaveAs(part, PathOf("C.sldprt"));
                Assert.Equal(2, person.Seen.Count);
            }
            Assert.Equal("drawing of C.sldprt", File.ReadAllText(PathOf("C.slddrw")));
        }

        [Fact]
        public void WithModelSyncOffTheDrawingIsCopiedWithoutOpeningIt()
        {
            // With bModelSync "1" the drawing file is copied without being opened.
            ModelDoc2 part = PartWithDrawing("bModelSync", "1");
            List<string> opened = new List<string>();
            host.FileOpenPostNotify += name =>
            {
                opened.Add(name);
                return 0;
            };
            using (new Person("OK"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
            }
            Assert.Equal("drawing of B.sldprt", File.ReadAllText(PathOf("B.slddrw")));
            Assert.Empty(opened);
        }

        [Fact]
        public void AnExistingDrawingAtTheNewNameIsKeptAndTheUserWarned()
        {
            ModelDoc2 part = PartWithDrawing();
            File.WriteAllText(PathOf("B.slddrw"), "another drawing");
            using (Person person = new Person("OK", "OK"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
                // The existing B.slddrw is kept, and the second dialog names it.
                Assert.Contains("B.slddrw", person.Seen[1]);
            }
            Assert.Equal("another drawing", File.ReadAllText(PathOf("B.slddrw")));
        }

        [Fact]
        public void ASaveUnderANameThatIsNoPartAsksNothing()
        {
            ModelDoc2 part = PartWithDrawing();
            using (Person person = new Person())
            {
                // A save under an assembly name asks nothing and copies nothing.
                TestHost.SaveAs(part, PathOf("B.sldasm"));
                Assert.Empty(person.Seen);
            }
            Assert.False(File.Exists(PathOf("B.slddrw")));
        }

        [Fact]
        public void SameFileNameIgnoresFolderAndCaseButOnlyBackslashSeparates()
        {
            Assert.True(DocumentPropertyUpdater.IsSameFileName("C:\\Work\\Part1.SLDPRT", "part1.sldprt"));
            Assert.False(DocumentPropertyUpdater.IsSameFileName("C:\\Work\\Part1.sldprt", "Part2.sldprt"));
            // Forward slashes do not separate folders, so the whole string is compared as the
            // name.
            Assert.False(DocumentPropertyUpdater.IsSameFileName("C:/Work/Part1.sldprt", "Part1.sldprt"));
        }

        [Fact]
        public void AFirstSaveFillsInTheAuthorProperty()
        {
            TestHost.Settings();
            addin = TestHost.Connect(host);
            ModelDoc2 part = NewDocument("part.prtdot");
            TestHost.SaveAs(part, PathOf("N.sldprt"));
            ModelDoc2 assembly = NewDocument("assembly.asmdot");
            TestHost.SaveAs(assembly, PathOf("N.sldasm"));
            ModelDoc2 named = NewDocument("part.prtdot");
            // 30 is swCustomInfoText. A first save still overwrites this value with "Designer".
            named.Extension.get_CustomPropertyManager("Default").Add2("Author", 30, "someone");
            TestHost.SaveAs(named, PathOf("M.sldprt"));
            Assert.Equal("Designer", PropertyOf(part, "Author"));
            Assert.Equal("Designer", PropertyOf(assembly, "Author"));
            Assert.Equal("Designer", PropertyOf(named, "Author"));
        }

        [Fact]
        public void NoAuthorPropertyWhenThePropertySettingIsOff()
        {
            TestHost.Settings("bShowPropertyMnager", "1");
            addin = TestHost.Connect(host);
            ModelDoc2 part = NewDocument("part.prtdot");

            TestHost.SaveAs(part, PathOf("N.sldprt"));
            // "" means the property was never written.
            Assert.Equal("", PropertyOf(part, "Author"));
        }

        [Fact]
        public void TheDialogsLinksWriteTheCarryOverSetting()
        {
            ModelDoc2 part = PartWithDrawing();
            string settingsFile = AppSettings.GetDataDirectory() + AppSettings.sfile;
            // The first answer clicks the dialog link with that resource text. The link writes the
            // setting before OK and Cancel answer the rest.
            using (new Person("link " + StringResources.GetString(2102), "OK", "Cancel"))
            {
                TestHost.SaveAs(part, PathOf("B.sldprt"));
            }
            Assert.Contains("<autoSaveAsDrawing>True</autoSaveAsDrawing>", File.ReadAllText(settingsFile));

            File.WriteAllText(PathOf("B.slddrw"), "drawing of B.sldprt");
            using (new Person("link " + StringResources.GetString(2132), "OK", "Cancel"))
            {
                TestHost.SaveAs(part, PathOf("C.sldprt"));
            }
            Assert.Contains("<autoSaveAsDrawing>False</autoSaveAsDrawing>", File.ReadAllText(settingsFile));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using ConfigStore;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace ZalneVel.Tests
{
    public class AddinTests
    {
        [Fact]
        public void RegisterWritesTheAddinKeysAndUnregisterRemovesThem()
        {
            // Registration keys are named after the type's GUID, so the test touches the real
            // registry and needs write access to HKLM.
            Type type = typeof(SwAddin513);
            string machineKey = "SOFTWARE\\SolidWorks\\Addins\\" + type.GUID;
            string userKey = "Software\\SolidWorks\\AddInsStartup\\" + type.GUID;

            SwAddin513.RegisterFunction(type);
            Assert.Equal("ZalneVel", Registry.LocalMachine.OpenSubKey(machineKey).GetValue("Title"));
            // The startup key holds 1 in its unnamed default value.
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(userKey).GetValue(null));

            SwAddin513.UnregisterFunction(type);
            Assert.Null(Registry.LocalMachine.OpenSubKey(machineKey));
            Assert.Null(Registry.CurrentUser.OpenSubKey(userKey));
            // A second unregister throws, because the keys it removes are already gone.
            Assert.ThrowsAny<Exception>(() => SwAddin513.UnregisterFunction(type));
        }

        [Fact]
        public void ConnectBuildsTheGroupFromCommandItemsWithTabPopupsAndHandlers()
        {
            TestHost.Settings();
            SldWorks host = new SldWorks();
            SwAddin513 addin = TestHost.Connect(host);

            // This is the same filter the add-in applies: lines starting with "//" or "#" are
            // skipped, and a line needs at least four '=' fields. The second field is the
            // callback.
            string[] commands = File.ReadAllLines(Path.Combine(TestHost.AppDirectory, "CommandItems.txt"))
                .Where(line => !line.StartsWith("//") && !line.StartsWith("#") && line.Split('=').Length >= 4).ToArray();
            CommandGroup group = TestHost.Group(host);
            Assert.True(group.Active);
            Assert.Equal(commands.Select(line => line.Split('=')[1]), group.Commands.Select(item => item.Callback));
            // User IDs follow file order from 201, so five commands get 201 to 205.
            Assert.Equal(Enumerable.Range(201, commands.Length), group.Commands.Select(item => item.UserID));
            Assert.Equal(3, host.CommandManager.Tabs.Count);
            Assert.Equal(2, host.MainFrame.PopupEntries.Count);
            Assert.True(group.ToolbarVisible);

            string folder = TestHost.NewFolder();
            File.WriteAllText(Path.Combine(folder, "A.sldprt"), "part");
            ModelDoc2 part = TestHost.Open(host, Path.Combine(folder, "A.sldprt"));
            // OpenDocs maps each open document to its handler.
            Assert.IsType<PartEventHandler>(addin.OpenDocs[part]);
        }

        [Fact]
        public void ConnectWithOldApiBuildsTheFixedList()
        {
            // With OldAPIVer "0" the fixed list is used: 32 commands (IDs 201 to 232), six spacers
            // and no tabs.
            TestHost.Settings("OldAPIVer", "0");
            SldWorks host = new SldWorks();
            TestHost.Connect(host);

            CommandGroup group = TestHost.Group(host);
            Assert.Equal(Enumerable.Range(201, 32), group.Commands.Select(item => item.UserID));
            Assert.Equal(6, group.Items.Count(item => item.IsSpacer));
            Assert.Empty(host.CommandManager.Tabs);
        }

        [Fact]
        public void ConnectAttachesNoHandlersWhenBothSettingsAreOff()
        {
            // With both settings at "1", no document gets a handler.
            TestHost.Settings("bShowPropertyMnager", "1", "autoSaveAsDrawing", "1");
            SldWorks host = new SldWorks();
            SwAddin513 addin = TestHost.Connect(host);

            string folder = TestHost.NewFolder();
            File.WriteAllText(Path.Combine(folder, "A.sldprt"), "part");
            TestHost.Open(host, Path.Combine(folder, "A.sldprt"));
            Assert.Empty(addin.OpenDocs);
        }

        [Fact]
        public void PopupMenuSettingTurnedOffLeavesOutThePopupMenus()
        {
            TestHost.Settings();
            // Turning popup menus off removes only the popup entries. The command group is still
            // built and active.
            AppSettings.SetAddPopupMenus(false);
            SldWorks host = new SldWorks();
            TestHost.Connect(host);
            Assert.Empty(host.MainFrame.PopupEntries);
            Assert.True(TestHost.Group(host).Active);
        }

        [Fact]
        public void DisableFileSkipsTheWholeConnect()
        {
            TestHost.Settings();
            string disable = Path.Combine(TestHost.AppDirectory, "disable.txt");
            // An empty disable.txt is enough to skip connecting. It must be deleted in finally,
            // because every test shares AppDirectory.
            File.WriteAllText(disable, "");
            try
            {
                SldWorks host = new SldWorks();
                SwAddin513 addin = TestHost.Connect(host);
                Assert.Empty(host.CommandManager.Groups);
                Assert.Null(addin.OpenDocs);
                // Disconnect still reports true even though OpenDocs stayed null.
                Assert.True(addin.DisconnectFromSW());
            }
            finally
            {
                File.Delete(disable);
            }
        }

        [Fact]
        public void FailingConnectWritesTheErrorLogAndStillReportsSuccess()
        {
            TestHost.Settings();
            string log = Path.Combine(TestHost.AppDirectory, "错误.log");
            // Deleting the log first means the check below sees only this run's text.
            File.Delete(log);
            SldWorks host = new SldWorks();
            // Revision "31" is what sends the connect down its failure path here.
            host.Revision = "31";

            SwAddin513 addin = TestHost.Connect(host);
            Assert.Contains("凯元工具SE失败", File.ReadAllText(log));
            File.Delete(log);
            Assert.True(addin.DisconnectFromSW());
        }

        [Fact]
        public void DisconnectRemovesTheGroupAndDetachesHandlers()
        {
            TestHost.Settings();
            SldWorks host = new SldWorks();
            SwAddin513 addin = TestHost.Connect(host);
            string folder = TestHost.NewFolder();
            File.WriteAllText(Path.Combine(folder, "A.sldprt"), "part");
            File.WriteAllText(Path.Combine(folder, "B.sldprt"), "part");
            TestHost.Open(host, Path.Combine(folder, "A.sldprt"));

            Assert.True(addin.DisconnectFromSW());
            Assert.Empty(host.CommandManager.Groups);
            Assert.Empty(addin.OpenDocs);
            // B is opened after the disconnect and gets no handler, so the events were detached,
            // not just the map cleared.
            TestHost.Open(host, Path.Combine(folder, "B.sldprt"));
            Assert.Empty(addin.OpenDocs);
        }
    }
}

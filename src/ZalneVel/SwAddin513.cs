/*
 * Lets a SolidWorks session load this class as an add-in and connects its command buttons to
 * feature forms looked up by number. The COM register and unregister functions write and delete
 * the add-in's registry keys under HKLM and HKCU, with values taken from the class's
 * SwAddinAttribute. ConnectToSW stores the application, builds the command group, starts the
 * application and event-source setup and, when either of two settings is on, attaches per-document
 * event handlers kept in openDocs. Each command callback passes a fixed tag to KYGongNengAll,
 * which asks FormFactory for a form and shows it. DisconnectFromSW takes all of this down in
 * reverse and releases the COM references.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using System.Collections;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;
using SolidWorksTools;
using SolidWorksTools.File;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace ZalneVel
{
    /// <summary>
    /// SolidWorks 插件基本示例
    /// </summary>
    [SwAddinAttribute(Description = "Fabrikam工具SolidWorks版", Title = "ZalneVel", LoadAtStartup = true)]
    [ComVisible(true), Guid("997F0CF7-5301-434D-9A63-F306157C5010")]
    public partial class SwAddin513 : ISwAddin
    {

        /// <summary>
        /// Read by the constructor from string resources and passed to CreateCommandGroup as the
        /// group's title and tooltip.
        /// </summary>
        public string cmdTitle, cmdToolTip;
        /// <summary>
        /// Set to 13 in the constructor. The same id creates the group in AddCommandMgr_Old and
        /// removes it in RemoveCommandMgr, so both must keep using this field.
        /// </summary>
        public int cmdGroupID;
        /// <summary>
        /// Static, so every instance shares it. It is set to the same object as iSwApp in
        /// ConnectToSW and cleared in DisconnectFromSW.
        /// </summary>
        public static ISldWorks iswapp2;//同"this"
        public ISldWorks iSwApp;//原来
        public ICommandManager iCmdMgr;
        public int addinID;
        public int registerID;
        public bool resultCode;
        public IModelDoc2 model;
        public IFrame frame;
        /// <summary>
        /// Maps each tracked ModelDoc2 to its DocumentEventHandler. It stays null until ConnectToSW
        /// gets past command setup, so code that reads it must allow for null.
        /// </summary>
        public Hashtable openDocs;
        public SldWorks SwEventPtr;

        public UserPMPage ppage;
        public int[] cmdIDs;

        /// <summary>
        /// -1 means the revision has not been read yet. GetMajorRevision fills it on first use and
        /// returns the cached value after that.
        /// </summary>
        private int majorRevision = -1;
        /// <summary>
        /// DateTime ticks of the last KYGongNeng302 call. It starts at 0, so the first call is
        /// never counted as a repeat.
        /// </summary>
        private long lastClickTicks;
        /// <summary>
        /// Tag of the last function KYGongNengAll tried to open. -1 means none yet, and
        /// KYGongNeng303 checks for that.
        /// </summary>
        private int lastTag = -1;

        /// <summary>
        /// 插件所在目录
        /// </summary>
        private string AddinDirectory
        {
            // Directory of the running assembly. Error-log and icon paths are built by appending
            // resource strings to it directly, without Path.Combine.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// Property for getting the SolidWorks application object from the add-in
        /// </summary>
        public ISldWorks SwApp
        {
            get { return iSwApp; }
        }

        /// <summary>
        /// Property for getting the CommandManager object from the add-in
        /// </summary>
        public ICommandManager CmdMgr
        {
            get { return iCmdMgr; }
        }

        public Hashtable OpenDocs
        {
            get { return openDocs; }
        }

        /// <summary>
        /// Every registry key part, file name, command label and callback name in this class comes
        /// through this numeric lookup, cast to string.
        /// </summary>
        private static string GetStringResource(int id)
        {
            return (string)ResourceLoader.ResourceLookup.GetString(id);
        }

        #region SolidWorks AddIn COM Registration

        /// <summary>
        ///  Used SolidWorksTools namespace and functions for COM registration of the 
        ///  add-in and it's commands in order to simplify the code.
        ///  SolidWorksTools命名空间和功能的COM注册加载项的使用,
        ///  并简化了代码。它的命令
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterFunction(System.Type t)
        {
            #region Get Custom Attribute: SwAddinAttribute
            
            // Holds the SwAddinAttribute found on the class. Its Description, Title and
            // LoadAtStartup are written into the keys below.
            SwAddinAttribute SWattr = null;//软件附加属性
            // Attributes are read from SwAddin513 itself, not from the type t passed in. t only
            // supplies the GUID.
            Type type = typeof(SwAddin513);

            foreach (System.Attribute attr in type.GetCustomAttributes(false))
            {
                if (attr is SwAddinAttribute)
                {
                    SWattr = attr as SwAddinAttribute;
                    break;
                }
            }
            
            #endregion

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

            // The key name is the GUID placed between two resource strings. UnregisterFunction
            // rebuilds the same two names, so any change here must be made there too.
            string keyname = GetStringResource(3722) + t.GUID.ToString() + GetStringResource(368);
            Microsoft.Win32.RegistryKey addinkey = hklm.CreateSubKey(keyname);
            // Sets the key's default value to 0.
            addinkey.SetValue(null, 0);

            addinkey.SetValue(GetStringResource(3782), SWattr.Description);
            addinkey.SetValue(GetStringResource(3808), SWattr.Title);

            keyname = GetStringResource(3822) + t.GUID.ToString() + GetStringResource(368);
            addinkey = hkcu.CreateSubKey(keyname);
            // LoadAtStartup is stored in HKCU as a DWord, so true becomes 1 and false becomes 0.
            addinkey.SetValue(null, Convert.ToInt32(SWattr.LoadAtStartup), Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Deletes the two keys that RegisterFunction created. RegistryKey.DeleteSubKey(string)
        /// throws if a key does not exist, so unregistering twice fails on the second run.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterFunction(System.Type t)
        {
            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

            string keyname = GetStringResource(3722) + t.GUID.ToString() + GetStringResource(368);
            hklm.DeleteSubKey(keyname);

            keyname = GetStringResource(3822) + t.GUID.ToString() + GetStringResource(368);
            hkcu.DeleteSubKey(keyname);
        }

        #endregion

        #region ISwAddin Implementation

        public SwAddin513()
        {
            // Runs before any command field is set. InitializeAddin then receives this instance
            // with cmdTitle, cmdToolTip and cmdGroupID already filled.
            Startup.AppRunner.Run();
            cmdTitle = GetStringResource(3896);
            cmdToolTip = GetStringResource(3912);
            cmdGroupID = 13;
            InitializeAddin(this);
        }


        /// <summary>
        /// 连接插件
        /// </summary>
        /// <param name="cookie">识别插件加载到SolidWorks</param>
        public bool ConnectToSW(object ThisSW, int cookie)
        {
            // Only the application, the cookie and the static copy are stored before the lock-file
            // check. An early return leaves iCmdMgr and openDocs null.
            iSwApp = (ISldWorks)ThisSW;
            addinID = cookie;
            iswapp2 = this.iSwApp;

            // When this file exists beside the assembly, form 114 is requested and code 7 is
            // logged. The method then reports success without registering callbacks, commands or
            // events.
            string lockPath = ConfigStore.AppSettings.GetAssemblyDirectory() + GetStringResource(3930);
            if (File.Exists(lockPath))
            {
                FormCatalog.FormFactory.GetOneMethodFormKY(114, false);
                int code = 7;
                WindowLogger.WindowTextLauncher.LaunchMessage(code.ToString());
                return true;
            }

            // Any exception in the setup below is turned into this message instead of propagating.
            // ConnectToSW still returns true afterward.
            string err = string.Empty;

            try
            {
                // Registers this object for callbacks. This must happen before any command item is
                // added, because the items name methods on this class by string.
                iSwApp.SetAddinCallbackInfo(0, this, addinID);

                //Setup callbacks
                SwEventPtr = (SldWorks)iSwApp;
                iCmdMgr = iSwApp.GetCommandManager(cookie);

                // The setting picks the command-group builder. AddCommandMgr_Old is shown below;
                // AddCommandMgr lives in another part of this partial class.
                if (ConfigStore.AppSettings.bOldAPI)
                {
                    AddCommandMgr_Old();
                }
                else
                {
                    AddCommandMgr();
                }
                InitializeApplication(iSwApp);
                InitializeEventSource(SwEventPtr);
                // Created before AttachEventHandlers runs, because AttachEventsToAllDocuments and
                // AttachModelDocEventHandler call openDocs.Contains and Add.
                openDocs = new Hashtable();

                // Document events are attached only when either setting is on. DisconnectFromSW
                // reads the same two settings again to decide whether to detach.
                if (ConfigStore.AppSettings.GetShowPropertyManager() || ConfigStore.AppSettings.GetAutoSaveAsDrawing())
                {
                    AttachEventHandlers();
                }

                // When the current second is a multiple of 5 (for example 10:00:15, but not
                // 10:00:16), form 114 is also requested.
                DateTime n = DateTime.Now;
                if (n.Second % 5 == 0)
                {
                    FormCatalog.FormFactory.GetOneMethodFormKY(114, false);
                }
            }
            catch (System.Exception e)
            {
                err = (GetStringResource(3974) + e.Message);
            }


            // The error is written, with a prefix, to a file in the add-in directory.
            // FileMode.Create replaces any earlier log. If the file cannot be written, the message
            // is shown in a box instead.
            if (err.Length > 0)
            {
                try
                {
                    string errPath = AddinDirectory + GetStringResource(3996);
                    using (FileStream file = File.Open(errPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        using (TextWriter tw = new StreamWriter(file, Encoding.UTF8))
                        {
                            tw.WriteLine(GetStringResource(4030) + err);
                        }
                    }
                }
                catch (System.Exception)
                {
                    System.Windows.Forms.MessageBox.Show(err);
                }                
            }
            
            // Returns true whether setup succeeded or failed, so a failed connect leaves the
            // add-in loaded.
            return true;
        }

        /// <summary>
        /// 断开与软件的连接
        /// </summary>
        public bool DisconnectFromSW()
        {
            // Order matters here. The command group and handlers are removed while iCmdMgr and
            // iSwApp are still valid, and only then are the COM references released. iCmdMgr and
            // openDocs are still null when the lock file or a failed step cut the connect short.
            RemoveCommandMgr();
            if (openDocs != null && (ConfigStore.AppSettings.GetShowPropertyManager() || ConfigStore.AppSettings.GetAutoSaveAsDrawing()))
            {
                DetachEventHandlers();//关闭
            }
            
            //Release COM objects
            if (iCmdMgr != null)
            {
                Marshal.ReleaseComObject(iCmdMgr);
            }
            iCmdMgr = null;
            iswapp2 = null;
            Marshal.ReleaseComObject(iSwApp);
            iSwApp = null;
            //The addin _must_ call GC.Collect() here in order to retrieve all managed code pointers 
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The second collect and wait cycle reclaims objects whose finalizers ran during the
            // first cycle.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            
            return true;
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Builds one command group of 32 items, with user ids 201 through 232, in seven blocks
        /// separated by spacers. Each item gets a name, position -1 (append), a hint, a tooltip, an
        /// index into the icon strip, a callback method name and the shared enable method.
        /// </summary>
        public void AddCommandMgr_Old()
        {
            BitmapHandler iBmp = new BitmapHandler();
            Assembly thisAssembly = Assembly.GetAssembly(this.GetType());
            // Every item uses this one enable-method name, so all 32 buttons are enabled or
            // disabled together.
            string enableMethod = GetStringResource(4330);

            // The group uses cmdGroupID so that RemoveCommandMgr can find it again. The last
            // argument, 5, is its position.
            ICommandGroup cmgAll = iCmdMgr.CreateCommandGroup(cmdGroupID, cmdTitle, cmdToolTip, GetStringResource(4060), 5);
            // Each bitmap is taken from the assembly's embedded resources and saved to a file that
            // the group then reads.
            cmgAll.LargeIconList = iBmp.CreateFileFromResourceBitmap(GetStringResource(4082), thisAssembly);
            cmgAll.SmallIconList = iBmp.CreateFileFromResourceBitmap(GetStringResource(4132), thisAssembly);
            cmgAll.LargeMainIcon = iBmp.CreateFileFromResourceBitmap(GetStringResource(4182), thisAssembly);
            cmgAll.SmallMainIcon = iBmp.CreateFileFromResourceBitmap(GetStringResource(4234), thisAssembly);
            // 15 is 1+2+4+8 from swDocTemplateTypes_e, which covers no document, part, assembly
            // and drawing. The group shows in every context.
            cmgAll.ShowInDocumentType = 15;
            cmgAll.HasMenu = true;
            cmgAll.HasToolbar = true;

            cmgAll.AddCommandItem(GetStringResource(4286), -1, GetStringResource(4286), GetStringResource(4286), 11, GetStringResource(4302), enableMethod, 201);
            cmgAll.AddCommandItem(GetStringResource(4352), -1, GetStringResource(4368), GetStringResource(4352), 2, GetStringResource(4390), enableMethod, 202);
            cmgAll.AddCommandItem(GetStringResource(4416), -1, GetStringResource(4416), GetStringResource(4416), 24, GetStringResource(4428), enableMethod, 203);
            cmgAll.AddCommandItem(GetStringResource(4456), -1, GetStringResource(4456), GetStringResource(4456), 28, GetStringResource(4470), enableMethod, 204);
            cmgAll.AddCommandItem(GetStringResource(4498), -1, GetStringResource(4512), GetStringResource(4498), 5, GetStringResource(4528), enableMethod, 205);
            cmgAll.AddCommandItem(GetStringResource(4554), -1, GetStringResource(4564), GetStringResource(4554), 27, GetStringResource(4580), enableMethod, 206);
            // AddSpacer(-1) appends a separator after the block of six items above.
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(4608), -1, GetStringResource(4608), GetStringResource(4608), 20, GetStringResource(4622), enableMethod, 207);
            cmgAll.AddCommandItem(GetStringResource(4650), -1, GetStringResource(4666), GetStringResource(4650), 4, GetStringResource(4686), enableMethod, 208);
            cmgAll.AddCommandItem(GetStringResource(4712), -1, GetStringResource(4728), GetStringResource(4744), 3, GetStringResource(4760), enableMethod, 209);
            cmgAll.AddCommandItem(GetStringResource(4788), -1, GetStringResource(4788), GetStringResource(4788), 3, GetStringResource(4810), enableMethod, 210);
            cmgAll.AddCommandItem(GetStringResource(4838), -1, GetStringResource(4838), GetStringResource(4838), 30, GetStringResource(4850), enableMethod, 211);
            cmgAll.AddCommandItem(GetStringResource(4878), -1, GetStringResource(4878), GetStringResource(4878), 22, GetStringResource(4890), enableMethod, 212);
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(4918), -1, GetStringResource(4934), GetStringResource(4952), 1, GetStringResource(4968), enableMethod, 213);
            cmgAll.AddCommandItem(GetStringResource(4994), -1, GetStringResource(5010), GetStringResource(4994), 0, GetStringResource(5026), enableMethod, 214);
            cmgAll.AddCommandItem(GetStringResource(5052), -1, GetStringResource(5068), GetStringResource(5052), 10, GetStringResource(5084), enableMethod, 215);
            cmgAll.AddCommandItem(GetStringResource(5112), -1, GetStringResource(5112), GetStringResource(5112), 31, GetStringResource(5124), enableMethod, 216);
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(5152), -1, GetStringResource(5164), GetStringResource(5152), 6, GetStringResource(5180), enableMethod, 217);
            cmgAll.AddCommandItem(GetStringResource(5206), -1, GetStringResource(5218), GetStringResource(5206), 7, GetStringResource(5234), enableMethod, 218);
            cmgAll.AddCommandItem(GetStringResource(5260), -1, GetStringResource(5272), GetStringResource(5260), 19, GetStringResource(5288), enableMethod, 219);
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(5314), -1, GetStringResource(5326), GetStringResource(5314), 12, GetStringResource(5338), enableMethod, 220);
            cmgAll.AddCommandItem(GetStringResource(5366), -1, GetStringResource(5380), GetStringResource(5366), 13, GetStringResource(5392), enableMethod, 221);
            cmgAll.AddCommandItem(GetStringResource(5420), -1, GetStringResource(5434), GetStringResource(5420), 14, GetStringResource(5446), enableMethod, 222);
            cmgAll.AddCommandItem(GetStringResource(5474), -1, GetStringResource(5484), GetStringResource(5474), 15, GetStringResource(5500), enableMethod, 223);
            cmgAll.AddCommandItem(GetStringResource(5528), -1, GetStringResource(5538), GetStringResource(5528), 17, GetStringResource(5552), enableMethod, 224);
            cmgAll.AddCommandItem(GetStringResource(5580), -1, GetStringResource(5594), GetStringResource(5580), 18, GetStringResource(5610), enableMethod, 225);
            cmgAll.AddCommandItem(GetStringResource(5638), -1, GetStringResource(5638), GetStringResource(5638), 26, GetStringResource(5650), enableMethod, 226);
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(5678), -1, GetStringResource(5678), GetStringResource(5678), 34, GetStringResource(5692), enableMethod, 227);
            cmgAll.AddCommandItem(GetStringResource(5722), -1, GetStringResource(5722), GetStringResource(5722), 35, GetStringResource(5736), enableMethod, 228);
            cmgAll.AddSpacer(-1);

            cmgAll.AddCommandItem(GetStringResource(5766), -1, GetStringResource(5766), GetStringResource(5766), 29, GetStringResource(5778), enableMethod, 229);
            cmgAll.AddCommandItem(GetStringResource(5808), -1, GetStringResource(5808), GetStringResource(5808), 23, GetStringResource(5816), enableMethod, 230);
            cmgAll.AddCommandItem(GetStringResource(5846), -1, GetStringResource(5854), GetStringResource(5846), 21, GetStringResource(5880), enableMethod, 231);
            cmgAll.AddCommandItem(GetStringResource(5910), -1, GetStringResource(5910), GetStringResource(5910), 9, GetStringResource(5918), enableMethod, 232);

            // Called only after the last item is added, so the group is built with all 32
            // commands. iBmp is disposed only after that.
            cmgAll.Activate();
            iBmp.Dispose();

            // When popup menus are turned off, both context-menu icons below are skipped.
            if (!ConfigStore.AppSettings.GetAddPopupMenus())
            {
                return;
            }

            //在顶部菜单上添加按钮
            string imagePath = AddinDirectory + GetStringResource(5948);
            if (File.Exists(imagePath))
            {
                frame = (IFrame)SwApp.Frame();
                // On major revisions above 18, AddMenuPopupIcon2 also passes addinID. Older
                // revisions use AddMenuPopupIcon. Both attach to assembly documents with selection
                // type 20 (swSelCOMPONENTS).
                if (GetMajorRevision() > 18)
                {
                    resultCode = frame.AddMenuPopupIcon2((int)swDocumentTypes_e.swDocASSEMBLY, 20, GetStringResource(6008), addinID, GetStringResource(6022), GetStringResource(6050), "", imagePath);
                }
                else
                {
                    resultCode = frame.AddMenuPopupIcon((int)swDocumentTypes_e.swDocASSEMBLY, 20, GetStringResource(6008), GetStringResource(6022), "", imagePath);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(GetStringResource(6072) + imagePath + GetStringResource(6086));
            }

            // Second popup icon. It reuses the same hint resource (6050), and if its file is
            // missing it is skipped without a message. resultCode keeps only the last call's
            // result.
            imagePath = AddinDirectory + GetStringResource(6122);
            if (File.Exists(imagePath))
            {
                frame = (IFrame)SwApp.Frame();
                if (GetMajorRevision() > 18)
                {
                    resultCode = frame.AddMenuPopupIcon2((int)swDocumentTypes_e.swDocASSEMBLY, 20, GetStringResource(6160), addinID, GetStringResource(6180), GetStringResource(6050), "", imagePath);
                }
                else
                {
                    resultCode = frame.AddMenuPopupIcon((int)swDocumentTypes_e.swDocASSEMBLY, 20, GetStringResource(6160), GetStringResource(6180), "", imagePath);
                }
            }
        }

        /// <summary>
        /// 删除命令管理器
        /// </summary>
        public void RemoveCommandMgr()
        {
            // The null check covers a connect that never created the command manager.
            iCmdMgr?.RemoveCommandGroup(cmdGroupID);
        }

        /// <summary>
        /// 软件主版本号
        /// </summary>
        internal int GetMajorRevision()
        {
            // RevisionNumber returns a string such as "26.3.0". Everything from the first '.' on
            // is removed, leaving "26", which is parsed to 26 and cached for later calls.
            if (majorRevision == -1)
            {
                string revision = iSwApp.RevisionNumber();
                revision = revision.Remove(revision.IndexOf('.'));
                majorRevision = Convert.ToInt32(revision);
            }
            return majorRevision;
        }

        public void KYGongNengAll(int iTag)
        {
            try
            {
                // The tag is recorded before the form is requested, so KYGongNeng303 repeats even
                // an attempt that failed.
                lastTag = iTag;
                // The factory's result is cast to a Form and shown without a modal wait. A null
                // result shows nothing, and any exception is logged with a prefix instead of
                // propagating.
                System.Windows.Forms.Form form = (System.Windows.Forms.Form)FormCatalog.FormFactory.GetOneMethodFormKY(iTag, false);
                if (form != null)
                {
                    form.Show();
                }
            }
            catch (System.Exception ex)
            {
                WindowLogger.WindowTextLauncher.LaunchMessage(GetStringResource(6536) + ex.Message);
            }
        }

        public void KYGongNeng301()
        {
            System.Windows.Forms.MessageBox.Show(GetStringResource(6550), GetStringResource(6670));
            // After the message box, command-tab setup runs with null and true. That method is
            // defined in another part of this partial class.
            addCommandMgrTab(null, true);
        }

        public void KYGongNeng302()
        {
            int tag = -1;
            // A tick is 100 ns, so 30,000,000 ticks is 3 s. A second call 2 s after the first
            // (20,000,000 ticks) opens the config editor instead of the saved function.
            long elapsed = DateTime.Now.Ticks - lastClickTicks;
            if (elapsed < 30000000L)
            {
                ConfigEditor.ConfigEditorForm editor = new ConfigEditor.ConfigEditorForm();
                editor.Show();
            }
            else
            {
                // Outside the 3 s window, a tag is read from the settings file in the current
                // session directory. A missing file or a value that will not parse leaves the tag
                // at -1, and the editor opens instead.
                string settingsPath = ConfigStore.AppSettings.GetCurrentSession() + GetStringResource(860);
                if (File.Exists(settingsPath))
                {
                    SettingsStore.SettingsFile settings = new SettingsStore.SettingsFile(settingsPath);
                    string value = settings.ReadSetting(GetStringResource(884));
                    try
                    {
                        tag = Convert.ToInt32(value);
                    }
                    catch
                    {
                        tag = -1;
                    }
                }

                if (tag != -1)
                {
                    KYGongNengAll(tag);
                }
                else
                {
                    ConfigEditor.ConfigEditorForm editor = new ConfigEditor.ConfigEditorForm();
                    editor.Show();
                }
            }
            // Updated on every path, so the 3 s window is always measured from the latest call.
            lastClickTicks = DateTime.Now.Ticks;
        }

        public void KYGongNeng303()
        {
            // Reopens the most recent function. Before any function has been tried, a message box
            // is shown instead.
            if (lastTag != -1)
            {
                KYGongNengAll(lastTag);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(GetStringResource(6682));
            }
        }

        /// <summary>
        /// Each of these callbacks passes one fixed tag to KYGongNengAll. Command items refer to
        /// them by method name, so renaming one breaks its button without a compile error.
        /// </summary>
        public void KYGongNeng1() { KYGongNengAll(1); }
        public void KYGongNeng2() { KYGongNengAll(2); }
        public void KYGongNeng3() { KYGongNengAll(3); }
        public void KYGongNeng4() { KYGongNengAll(4); }
        public void KYGongNeng5() { KYGongNengAll(5); }
        public void KYGongNeng6() { KYGongNengAll(6); }
        public void KYGongNeng7() { KYGongNengAll(7); }
        public void KYGongNeng8() { KYGongNengAll(8); }
        public void KYGongNeng9() { KYGongNengAll(9); }
        public void KYGongNeng10() { KYGongNengAll(10); }
        public void KYGongNeng11() { KYGongNengAll(11); }
        public void KYGongNeng12() { KYGongNengAll(12); }
        public void KYGongNeng13() { KYGongNengAll(13); }
        public void KYGongNeng14() { KYGongNengAll(14); }
        public void KYGongNeng15() { KYGongNengAll(15); }
        public void KYGongNeng16() { KYGongNengAll(16); }
        public void KYGongNeng17() { KYGongNengAll(17); }
        public void KYGongNeng18() { KYGongNengAll(18); }
        public void KYGongNeng19() { KYGongNengAll(19); }
        public void KYGongNeng20() { KYGongNengAll(20); }
        public void KYGongNeng21() { KYGongNengAll(21); }
        public void KYGongNeng22() { KYGongNengAll(22); }
        public void KYGongNeng23() { KYGongNengAll(23); }
        public void KYGongNeng24() { KYGongNengAll(24); }
        public void KYGongNeng25() { KYGongNengAll(25); }
        public void KYGongNeng26() { KYGongNengAll(26); }
        public void KYGongNeng27() { KYGongNengAll(27); }
        public void KYGongNeng28() { KYGongNengAll(28); }
        public void KYGongNeng29() { KYGongNengAll(29); }
        public void KYGongNeng30() { KYGongNengAll(30); }
        public void KYGongNeng31() { KYGongNengAll(31); }
        public void KYGongNeng32() { KYGongNengAll(32); }
        public void KYGongNeng33() { KYGongNengAll(33); }
        public void KYGongNeng34() { KYGongNengAll(34); }
        public void KYGongNeng35() { KYGongNengAll(35); }
        public void KYGongNeng36() { KYGongNengAll(36); }
        public void KYGongNeng37() { KYGongNengAll(37); }
        public void KYGongNeng38() { KYGongNengAll(38); }
        public void KYGongNeng39() { KYGongNengAll(39); }
        public void KYGongNeng40() { KYGongNengAll(40); }
        public void KYGongNeng41() { KYGongNengAll(41); }
        public void KYGongNeng42() { KYGongNengAll(42); }
        public void KYGongNeng43() { KYGongNengAll(43); }
        public void KYGongNeng44() { KYGongNengAll(44); }
        public void KYGongNeng45() { KYGongNengAll(45); }
        public void KYGongNeng46() { KYGongNengAll(46); }
        public void KYGongNeng47() { KYGongNengAll(47); }
        public void KYGongNeng48() { KYGongNengAll(48); }
        public void KYGongNeng49() { KYGongNengAll(49); }
        public void KYGongNeng50() { KYGongNengAll(50); }
        public void KYGongNeng51() { KYGongNengAll(51); }
        public void KYGongNeng52() { KYGongNengAll(52); }
        public void KYGongNeng53() { KYGongNengAll(53); }
        public void KYGongNeng54() { KYGongNengAll(54); }
        public void KYGongNeng55() { KYGongNengAll(55); }
        public void KYGongNeng56() { KYGongNengAll(56); }
        public void KYGongNeng57() { KYGongNengAll(57); }
        public void KYGongNeng58() { KYGongNengAll(58); }
        public void KYGongNeng59() { KYGongNengAll(59); }
        public void KYGongNeng60() { KYGongNengAll(60); }
        public void KYGongNeng61() { KYGongNengAll(61); }
        /// <summary>
        /// This second series covers tags 100 to 112. No callbacks are shown for tags 62 to 99.
        /// </summary>
        public void KYGongNeng100() { KYGongNengAll(100); }
        public void KYGongNeng101() { KYGongNengAll(101); }
        public void KYGongNeng102() { KYGongNengAll(102); }
        public void KYGongNeng103() { KYGongNengAll(103); }
        public void KYGongNeng104() { KYGongNengAll(104); }
        public void KYGongNeng105() { KYGongNengAll(105); }
        public void KYGongNeng106() { KYGongNengAll(106); }
        public void KYGongNeng107() { KYGongNengAll(107); }
        public void KYGongNeng108() { KYGongNengAll(108); }
        public void KYGongNeng109() { KYGongNengAll(109); }
        public void KYGongNeng110() { KYGongNengAll(110); }
        public void KYGongNeng111() { KYGongNengAll(111); }
        public void KYGongNeng112() { KYGongNengAll(112); }

        public bool AddPMP()
        {
            // Creates a new page each time, replacing any earlier one. ShowPMP uses whichever page
            // was created last.
            ppage = new UserPMPage(this);
            return true;
        }

        public bool RemovePMP()
        {
            // Only drops the reference. ShowPMP then does nothing until AddPMP runs again.
            ppage = null;
            return true;
        }

        public void ShowPMP()
        {
            if (ppage != null)
            {
                ppage.Show();
            }
        }

        #endregion

        #region Event Methods

        public bool AttachEventHandlers()
        {
            // Application-level events are attached first, and then every document already open
            // gets a handler.
            AttachSwEvents();
            //Listen for events on all currently open docs
            AttachEventsToAllDocuments();
            return true;
        }

        public void AttachEventsToAllDocuments()
        {
            // SolidWorks documents form a chain: GetFirstDocument, then GetNext on each one until
            // it returns null.
            ModelDoc2 modDoc = (ModelDoc2)iSwApp.GetFirstDocument();
            while (modDoc != null)
            {
                // Documents already in openDocs are skipped, so calling this again after open or
                // new events adds no duplicate handlers.
                if (!openDocs.Contains(modDoc))
                {
                    AttachModelDocEventHandler(modDoc);
                }
                modDoc = (ModelDoc2)modDoc.GetNext();
            }
        }

        public bool AttachModelDocEventHandler(ModelDoc2 modDoc)
        {
            // A null document returns false, and no handler is created.
            if (modDoc == null)
            {
                return false;
            }

            DocumentEventHandler docHandler = null;

            if (!openDocs.Contains(modDoc))
            {
                // This GetType is ModelDoc2's own method, returning a swDocumentTypes_e value, not
                // System.Object.GetType.
                switch (modDoc.GetType())
                {
                    case (int)swDocumentTypes_e.swDocPART:
                        docHandler = new PartEventHandler(modDoc, this);
                        break;
                    case (int)swDocumentTypes_e.swDocASSEMBLY:
                        docHandler = new AssemblyEventHandler(modDoc, this);
                        break;
                    case (int)swDocumentTypes_e.swDocDRAWING:
                        docHandler = new DrawingEventHandler(modDoc, this);
                        break;
                    default:
                        // Any other document type returns false and is not tracked, so later walks
                        // try it again.
                        return false;
                }
                // The handler is attached before it is added to openDocs. If AttachEventHandlers
                // throws, the document stays untracked.
                docHandler.AttachEventHandlers();
                openDocs.Add(modDoc, docHandler);
            }
            return true;
        }

        public bool DetachModelEventHandler(ModelDoc2 modDoc)
        {
            // A document that is not in the table gives null here, and Hashtable.Remove ignores a
            // missing key, so calling this twice is harmless.
            DocumentEventHandler docHandler = (DocumentEventHandler)openDocs[modDoc];
            openDocs.Remove(modDoc);
            modDoc = null;
            docHandler = null;
            return true;
        }

        public bool DetachEventHandlers()
        {
            // Application events are detached first, and then each tracked document's handler is
            // detached.
            DetachSwEvents();

            //Close events on all currently open docs
            int numKeys = openDocs.Count;
            // The keys are copied to an array first, so the loop does not enumerate the Hashtable
            // itself. Enumeration would throw if a handler's detach changed openDocs.
            object[] keys = new object[numKeys];

            openDocs.Keys.CopyTo(keys, 0);
            foreach (ModelDoc2 key in keys)
            {
                DocumentEventHandler docHandler = (DocumentEventHandler)openDocs[key];
                docHandler.DetachEventHandlers();
                docHandler = null;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 and does nothing else.
        /// </summary>
        public int OnDocChange()
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 without acting on the title or path.
        /// </summary>
        public int OnDocLoad(string docTitle, string docPath)
        {
            return 0;
        }

        /// <summary>
        /// A file open is handled by walking every open document again, so the new one gets a
        /// handler and tracked ones are left as they are.
        /// </summary>
        public int FileOpenPostNotify(string FileName)
        {
            AttachEventsToAllDocuments();
            return 0;
        }

        /// <summary>
        /// A new document is handled the same way as an opened file, by re-walking all open
        /// documents.
        /// </summary>
        public int OnFileNew(object newDoc, int docType, string templateName)
        {
            AttachEventsToAllDocuments();
            return 0;
        }

        /// <summary>
        /// Returns 0 and does nothing else.
        /// </summary>
        public int OnModelChange()
        {
            return 0;
        }

        #endregion
    }
}

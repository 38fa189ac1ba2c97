/*
 * Hooks this SolidWorks add-in into the host. ConnectToSW stores the application object and
 * registers this instance for named callbacks. It then builds one command group, either from the
 * fixed item list in AddCommandMgr_Old or from the lines of CommandItems.txt in AddCommandMgr, and
 * can add assembly-component popup entries and CommandManager tabs. AddCommandMgr leaves
 * commandIndexes and spacerPositions filled, so KYGongNeng301 can later rebuild the tabs through
 * addCommandMgrTab. The public KYGongNeng callbacks send clicks to OpenToolForm with a fixed form
 * number, or to OpenGroupForm, which picks a form from FormConfig.ini or opens an editor on a
 * quick second click. Per-document event handlers live in openDocs, keyed by document, and
 * DisconnectFromSW detaches them under the same settings test that attached them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;
using SolidWorksTools;
using System.Windows.Forms;
using SolidWorksTools.File;
using System.IO;
using System.Reflection;
using StatusLogging;
using SettingsStore;
using ConfigEditor;
using TextUtilities;
using FormCatalog;
using ErrorReporter;
using ConfigStore;

namespace ZalneVel
{
    /// <summary>
    /// SolidWorks插件，设置ComVisible，Guid，设置属性
    /// </summary>
    [ComVisible(true), Guid("997F0CF7-5301-434d-9A63-F306157C5010"), SwAddinAttribute(Description = "凯元工具SolidWorks版", Title = "ZalneVel", LoadAtStartup = true)]
    public partial class SwAddin513 : ISwAddin
    {
        #region 成员变量
        /// <summary>
        /// Title of the command group and of its CommandManager tabs. addCommandMgrTab also looks
        /// up existing tabs by this text, so it must match the title they were created under for a
        /// reset or reuse to find them.
        /// </summary>
        public string cmdTitle;
        public string cmdToolTip;
        /// <summary>
        /// User ID of the single command group. The same value creates the group, reads its saved
        /// layout from the registry and removes it on disconnect.
        /// </summary>
        public int cmdGroupID;
        /// <summary>
        /// Combined with the suffix V_KY or V_KY2 into an argument of both popup menu
        /// registrations.
        /// </summary>
        private string VERSION_DATE;
        /// <summary>
        /// Passed as the position argument when the command group is created.
        /// </summary>
        private int VERSION_KY;
        #endregion

        #region Local Variables
        /// <summary>
        /// Static copy of the host application, set in ConnectToSW. DisconnectFromSW clears iSwApp
        /// but not this field.
        /// </summary>
        public static ISldWorks iswapp2;
        public ISldWorks iSwApp = null;
        /// <summary>
        /// Set by GetCommandManager during ConnectToSW. It stays null when disable.txt ends the
        /// connect early, which is why RemoveCommandMgr tests it.
        /// </summary>
        public ICommandManager CommandManagerHandle = null;
        public int addinID = 0;
        public int registerID;
        public bool resultCode;
        public IModelDoc2 model;
        public IFrame frame;
        /// <summary>
        /// Maps each ModelDoc2 that has a handler to its DocumentEventHandler. It is created in
        /// ConnectToSW only after command setup succeeds, so it is null if that setup threw or
        /// never ran.
        /// </summary>
        public Hashtable openDocs = null;  //打开的模型文档
        public SldWorks SwEventPtr = null; //SolidWorks应用程序事件
        public UserPMPage ppage;
        /// <summary>
        /// One entry per usable line of CommandItems.txt, in file order: -1 for a spacer, otherwise
        /// the user ID the item will get, counting from 201. SameIds compares it with the layout
        /// the host saved for this group.
        /// </summary>
        private List<int> userIds;
        /// <summary>
        /// Filled only by AddCommandMgr. KYGongNeng301 reads it together with spacerPositions to
        /// rebuild the tabs.
        /// </summary>
        private List<int> commandIndexes;
        private List<int> spacerPositions;
        /// <summary>
        /// Cached major version of the host. -1 means not read yet, and GetSwMajorVersion fills it
        /// on first use.
        /// </summary>
        private int UserCadVersion;
        /// <summary>
        /// Last click time per group number, held under a string key, in seconds within the hour
        /// (minute * 60 + second). OpenGroupForm uses it to spot a second click.
        /// </summary>
        private Dictionary<string, int> groupOpenTimes;
        /// <summary>
        /// Form number from the latest OpenToolForm call, or -1 before any call. It is recorded
        /// even when opening that form then fails.
        /// </summary>
        private int lastFormId;
        #endregion

        #region 属性
        /// <summary>
        /// Folder of the loaded add-in DLL. The error log, the fallback toolbar bitmaps and the
        /// popup menu bitmaps are looked up here, while disable.txt and CommandItems.txt come from
        /// AppSettingsHelper.GetAppDirectory.
        /// </summary>
        private string AssemblyDirectory
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        public ISldWorks SwApp
        {
            get { return iSwApp; }
        }

        public ICommandManager CmdMgr
        {
            get { return CommandManagerHandle; }
        }

        public Hashtable OpenDocs
        {
            get { return openDocs; }
        }
        #endregion

        #region COM注册函数
        /// <summary>
        /// Runs during COM registration. It reads SwAddinAttribute from SwAddin513 and writes the
        /// add-in key the host scans under HKLM, plus the load-at-startup flag under HKCU. Both
        /// keys are named by the GUID of the registered type.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterFunction(Type t)
        {
            #region Get Custom Attribute: SwAddinAttribute
            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

            SwAddinAttribute SWattr = null;
            Type type = typeof(SwAddin513);
            object[] attrs = type.GetCustomAttributes(false);
            foreach (Attribute attr in attrs)
            {
                if (attr is SwAddinAttribute)
                {
                    SWattr = attr as SwAddinAttribute;
                    break;
                }
            }
            #endregion

            string keyname = "SOFTWARE\\SolidWorks\\Addins\\" + t.GUID.ToString();
            Microsoft.Win32.RegistryKey addinkey = hklm.CreateSubKey(keyname);
            // The key's default value is set to 0, and Description and Title come from the
            // attribute on the class.
            addinkey.SetValue(null, 0);
            addinkey.SetValue("Description", SWattr.Description);
            addinkey.SetValue("Title", SWattr.Title);
            keyname = "Software\\SolidWorks\\AddInsStartup\\" + t.GUID.ToString();
            addinkey = hkcu.CreateSubKey(keyname);
            // Convert.ToInt32 turns the LoadAtStartup flag into 1 or 0 and stores it as a DWORD.
            // With the attribute on this class it is 1.
            addinkey.SetValue(null, Convert.ToInt32(SWattr.LoadAtStartup), Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Deletes the two keys RegisterFunction created. DeleteSubKey throws when a key does not
        /// exist, so if the HKLM key is already gone, the HKCU key is never reached.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnregisterFunction(Type t)
        {
            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;

            string keyname = "SOFTWARE\\SolidWorks\\Addins\\" + t.GUID.ToString();
            hklm.DeleteSubKey(keyname);

            keyname = "Software\\SolidWorks\\AddInsStartup\\" + t.GUID.ToString();
            hkcu.DeleteSubKey(keyname);
        }
        #endregion

        #region 构造函数析构函数
        /// <summary>
        /// Sets the titles, the version values and the group ID (0x0D, that is 13). It also resets
        /// the caches used by GetSwMajorVersion, OpenGroupForm and KYGongNeng300.
        /// </summary>
        public SwAddin513()
        {
            cmdTitle = "凯元工具SE";
            cmdToolTip = "凯元工具SE";
            VERSION_DATE = "2024.04";
            VERSION_KY = 5;
            cmdGroupID = 0x0D;

            UserCadVersion = -1;
            groupOpenTimes = new Dictionary<string, int>();
            lastFormId = -1;
        }
        #endregion

        #region SolidWorks插件需要的函数
        /// <summary>
        /// 实现SW连接 通常是Interface的定义引用
        /// </summary>
        /// <param name="ThisSW"></param>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public bool ConnectToSW(object ThisSW, int cookie)
        {
            // Entry point the host calls on load, with its application object and the add-in
            // cookie. The callback target is registered and the command manager fetched before the
            // command group is built. openDocs is created before event handlers are attached
            // because AttachEventsToAllDocuments writes into it. The method returns true on every
            // path, including the disabled one and after an exception, which is logged rather than
            // reported to the host.
            string errMSG;
            iSwApp = (ISldWorks)ThisSW;
            addinID = cookie;
            iswapp2 = iSwApp;

            // When disable.txt exists in the application directory, the add-in connects without
            // commands or events. It calls FormRegistry.GetOneMethodFormKY(114, false), logs an
            // error and returns, leaving CommandManagerHandle and openDocs null.
            if (System.IO.File.Exists(AppSettingsHelper.GetAppDirectory() + "\\disable.txt"))
            {
                FormRegistry.GetOneMethodFormKY(114, false);
                Logger.Error("插件已停用。");
                return true;
            }

            errMSG = "";
            try
            {
                #region Setup Callbacks API回调函数
                // Registers this instance as the target for the callback and enable-method names
                // given to command items and popup menus. The first argument is the module handle,
                // 0 for a .NET add-in.
                iSwApp.SetAddinCallbackInfo(0, this, addinID);
                #endregion

                // The SldWorks class type exposes the .NET events that AttachSwEvents subscribes
                // to.
                SwEventPtr = (SldWorks)iSwApp;
                CommandManagerHandle = iSwApp.GetCommandManager(cookie);

                #region Setup the Command Manager 设置命令管理
                // bOldAPI picks the fixed item list in AddCommandMgr_Old; otherwise the items come
                // from CommandItems.txt.
                if (AppSettings.bOldAPI)
                {
                    AddCommandMgr_Old();
                }
                else
                {
                    AddCommandMgr();
                }
                #endregion

                #region Setup Sample Data
                openDocs = new Hashtable();
                #endregion

                #region Setup the Event Handlers 设置事件处理
                // Document and application events are hooked only when one of these two settings
                // is on. DisconnectFromSW repeats this test before detaching.
                if (AppSettings.GetShowPropertyManager() || AppSettings.GetAutoSaveAsDrawing())
                {
                    AttachEventHandlers();
                }
                #endregion

                // True on 12 of every 60 clock seconds (second 0, 5, ..., 55) at connect time. It
                // then calls the same FormRegistry entry used on the disabled path.
                if (DateTime.Now.Second % 5 == 0)
                {
                    FormRegistry.GetOneMethodFormKY(114, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from setup ends up here, prefixed with the group title. Steps
                // after the failing one are skipped, including the creation of openDocs if it had
                // not happened yet.
                errMSG = string.Format("{0}失败:{1}", cmdTitle, ex.Message);
            }
            // An empty message means setup finished without an exception.
            if (errMSG.Length <= 0)
            {
                return true;
            }

            try
            {
                // The error goes to 错误.log beside the DLL. FileMode.Create truncates any older
                // log, so only the latest failure is kept. If writing fails, StatusLogger receives
                // the message instead.
                string fileName = AssemblyDirectory + "\\错误.log";
                using (FileStream fs = System.IO.File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    using (TextWriter tw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                    {
                        tw.WriteLine("错误消息:" + errMSG);
                    }
                    fs.Close();
                }
            }
            catch (Exception)
            {
                StatusLogger.LogMessage(errMSG);
            }
            return true;
        }

        /// <summary>
        /// 断开连接 也是对Interface的定义赋值
        /// </summary>
        /// <returns></returns>
        public bool DisconnectFromSW()
        {
            // The command group is removed first. With a null command manager this call does
            // nothing.
            RemoveCommandMgr();
            // This must match the condition in ConnectToSW. Otherwise handlers would be detached
            // that were never attached, or left attached. openDocs is still null when the connect
            // stopped before its handlers were set up.
            if (openDocs != null && (AppSettings.GetShowPropertyManager() || AppSettings.GetAutoSaveAsDrawing()))
            {
                DetachEventHandlers();
            }

            // Drops the application reference, then collects twice with finalizers run in between.
            // This lets unreachable COM wrappers release their host references before the add-in
            // unloads.
            iSwApp = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return true;
        }

        #region 一些创建界面工具栏上面的菜单的事件

        /// <summary>
        /// 旧版创建工具栏界面
        /// </summary>
        public void AddCommandMgr_Old()
        {
            // Builds the command group from a fixed list of 32 items, with user IDs 201 to 232 and
            // six spacers, then can add the two assembly-component popup entries. Items with an
            // empty callback name have no method bound. Unlike AddCommandMgr, it neither fills
            // commandIndexes or spacerPositions nor adds a CommandManager tab.
            BitmapHandler iBmp = new BitmapHandler();
            Assembly thisAssembly;
            string toolbarBmpPath;

            thisAssembly = Assembly.GetAssembly(this.GetType());

            #region CommandGroup

            ICommandGroup cmdGroup = CommandManagerHandle.CreateCommandGroup(cmdGroupID, cmdTitle, cmdToolTip, cmdToolTip, VERSION_KY);

            // The four icon files are produced from bitmaps embedded in this assembly.
            cmdGroup.LargeIconList = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.ToolbarLarge.bmp", thisAssembly);
            cmdGroup.SmallIconList = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.ToolbarSmall.bmp", thisAssembly);
            cmdGroup.LargeMainIcon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.MainIconLarge.bmp", thisAssembly);
            cmdGroup.SmallMainIcon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.MainIconSmall.bmp", thisAssembly);

            // The group is shown for parts, assemblies, drawings and in-process documents,
            // combined as a bit mask.
            cmdGroup.ShowInDocumentType = (int)(swDocTemplateTypes_e.swDocTemplateTypePART | swDocTemplateTypes_e.swDocTemplateTypeASSEMBLY | swDocTemplateTypes_e.swDocTemplateTypeDRAWING | swDocTemplateTypes_e.swDocTemplateTypeINPROCESS);
            cmdGroup.HasMenu = true;
            cmdGroup.HasToolbar = true;

            // Arguments are name, position (-1 appends), hint, tooltip, image index in the toolbar
            // strip, callback, enable method (empty throughout this list) and user ID.
            cmdGroup.AddCommandItem("常用工具", -1, "常用工具", "常用工具", 11, "KYGongNeng1", "", 201);
            cmdGroup.AddCommandItem("工程图纸建议V1.0", -1, "工程图纸建议V1.0的提示信息", "工程图纸建议V1.0", 2, "KYGongNeng3", "", 202);
            cmdGroup.AddCommandItem("功能203", -1, "功能203", "功能203", 24, "", "", 203);
            cmdGroup.AddCommandItem("检查工具", -1, "检查工具", "检查工具", 28, "KYGongNeng4", "", 204);
            cmdGroup.AddCommandItem("报告生成", -1, "报告生成的提示信息", "报告生成", 5, "KYGongNeng5", "", 205);
            cmdGroup.AddCommandItem("客户问题检查", -1, "客户问题检查的提示信息", "客户问题检查", 27, "KYGongNeng6", "", 206);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("零部件工具", -1, "零部件工具", "零部件工具", 20, "KYGongNeng7", "", 207);
            cmdGroup.AddCommandItem("投影视图相关", -1, "投影视图相关的提示信息", "投影视图相关", 4, "KYGongNeng8", "", 208);
            cmdGroup.AddCommandItem("PDF特征_孔特征_实体倒角面倒圆角", -1,
                "PDF特征_孔特征_实体倒角面倒圆角的提示信息", "PDF_孔特征_倒角倒圆角", 3, "KYGongNeng9", "", 209);
            cmdGroup.AddCommandItem("特输出工具集合", -1, "特输出工具集合", "特输出工具集合", 3, "KYGongNeng14", "", 210);
            cmdGroup.AddCommandItem("更新标准件库", -1, "更新标准件库", "更新标准件库", 30, "", "", 211);
            cmdGroup.AddCommandItem("进程管理和关闭", -1, "进程管理和关闭", "进程管理和关闭", 22, "KYGongNeng12", "", 212);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("万能钥匙", -1, "万能钥匙的提示信息", "万能钥匙", 1, "KYGongNeng13", "", 213);
            cmdGroup.AddCommandItem("功能214", -1, "功能214的提示信息", "功能214", 0, "", "", 214);
            cmdGroup.AddCommandItem("材质属性", -1, "材质属性的提示信息", "材质属性", 10, "KYGongNeng15", "", 215);
            cmdGroup.AddCommandItem("更多2功能2", -1, "更多2功能2", "更多2功能2", 31, "KYGongNeng257", "", 216);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("功能217", -1, "功能217的提示信息", "功能217", 6, "", "", 217);
            cmdGroup.AddCommandItem("功能218", -1, "功能218的提示信息", "功能218", 7, "", "", 218);
            cmdGroup.AddCommandItem("常用工具2", -1, "常用工具2的提示信息", "常用工具2", 19, "KYGongNeng2", "", 219);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("常用工具3", -1, "常用工具3的提示信息", "常用工具3", 12, "KYGongNeng14", "", 220);
            cmdGroup.AddCommandItem("物料下单购买", -1, "物料下单购买的提示信息", "物料下单购买", 13, "", "", 221);
            cmdGroup.AddCommandItem("批量 参考图CAD输出 和改名", -1, "批量 参考图CAD输出 和改名的提示信息", "批量 参考图CAD输出 和改名", 14, "KYGongNeng38", "", 222);
            cmdGroup.AddCommandItem("批量参考图renew输出PDFDRW", -1, "批量参考图renew输出PDFDRW的提示信息", "批量参考图renew输出PDFDRW", 15, "KYGongNeng39", "", 223);
            cmdGroup.AddCommandItem("功能224", -1, "功能224的提示信息", "功能224", 17, "", "", 224);
            cmdGroup.AddCommandItem("优化独显适配 仅供培训{来自PDM没配置独显经验}", -1, "优化独显适配 仅供培训{来自PDM没配置独显经验}", "优化独显适配 仅供培训{来自PDM没配置独显经验}", 18, "KYGongNeng36", "", 225);
            cmdGroup.AddCommandItem("打开和保存工作目录的集合", -1, "打开和保存工作目录的集合", "打开和保存工作目录的集合", 26, "KYGongNeng41", "", 226);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("批输出透视图", -1, "批输出透视图", "批输出透视图", 34, "KYGongNeng11", "", 227);
            cmdGroup.AddCommandItem("教学训练工具", -1, "教学训练工具", "教学训练工具", 35, "", "", 228);
            cmdGroup.AddSpacer(-1);
            cmdGroup.AddCommandItem("功能229", -1, "功能229", "功能229", 29, "", "", 229);
            cmdGroup.AddCommandItem("打开相关目录", -1, "打开相关目录", "打开相关目录", 23, "KYGongNeng42", "", 230);
            cmdGroup.AddCommandItem("打开视图文件目录", -1, "打开视图文件目录的提示信息", "打开视图文件目录", 21, "KYGongNeng43", "", 231);
            cmdGroup.AddCommandItem("功能232", -1, "功能232", "功能232", 9, "", "", 232);

            // Activate hands the finished group to the host, so every item and spacer has to be
            // added before this call.
            cmdGroup.Activate();

            thisAssembly = null;
            iBmp.Dispose();
            #endregion

            // Popup menu entries are optional. When the setting is off, the method ends after the
            // toolbar.
            if (!AppSettings.GetAddPopupMenus())
            {
                return;
            }

            #region 上下文菜单
            // Each popup entry needs its bitmap beside the DLL. A missing SwAddinKY.bmp is
            // reported in a message box, while a missing SwAddinKY2.bmp is skipped silently.
            toolbarBmpPath = AssemblyDirectory + "\\SwAddinKY.bmp";
            if (System.IO.File.Exists(toolbarBmpPath))
            {
                frame = (IFrame)SwApp.Frame();
                // Host major versions above 18 use AddMenuPopupIcon2, which also takes the add-in
                // cookie. Older hosts get AddMenuPopupIcon.
                if (GetSwMajorVersion() > 18)
                {
                    resultCode = frame.AddMenuPopupIcon2((int)swDocumentTypes_e.swDocASSEMBLY, (int)swSelectType_e.swSelCOMPONENTS,
                        "凯元工具菜单", addinID, VERSION_DATE + "V_KY", "", "", toolbarBmpPath);
                }
                else
                {
                    resultCode = frame.AddMenuPopupIcon((int)swDocumentTypes_e.swDocASSEMBLY, (int)swSelectType_e.swSelCOMPONENTS,
                        "凯元工具菜单", VERSION_DATE + "V_KY", "", toolbarBmpPath);
                }
            }
            else
            {
                MessageBox.Show("图标文件不存在:" + toolbarBmpPath + "");
            }

            toolbarBmpPath = AssemblyDirectory + "\\SwAddinKY2.bmp";
            if (System.IO.File.Exists(toolbarBmpPath))
            {
                frame = (IFrame)SwApp.Frame();
                if (GetSwMajorVersion() > 18)
                {
                    resultCode = frame.AddMenuPopupIcon2((int)swDocumentTypes_e.swDocASSEMBLY, (int)swSelectType_e.swSelCOMPONENTS,
                        "凯元工具右键菜单", addinID, VERSION_DATE + "V_KY2", "", "", toolbarBmpPath);
                }
                else
                {
                    resultCode = frame.AddMenuPopupIcon((int)swDocumentTypes_e.swDocASSEMBLY, (int)swSelectType_e.swSelCOMPONENTS,
                        "凯元工具右键菜单", VERSION_DATE + "V_KY2", "", toolbarBmpPath);
                }
            }
            #endregion
        }

        /// <summary>
        /// 根据文本取得启用方法的名称
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string tiquTextNeiRong(string text)
        {
            // Maps the third field of a CommandItems.txt line to an enable-method name, for
            // example "零件" to "OpenKYTasks3". "全部" and any text not listed give an empty name, so
            // the item gets no enable method.
            if (text == "全部")
            {
                return "";
            }
            else if (text == "装配")
            {
                return "OpenKYTasks";
            }
            else if (text == "PDM")
            {
                return "OpenKYTasks2";
            }
            else if (text == "零件")
            {
                return "OpenKYTasks3";
            }
            else if (text == "工程")
            {
                return "OpenKYTasks4";
            }

            return "";
        }

        /// <summary>
        /// Reports whether two ID arrays hold the same values with the same counts, ignoring order.
        /// Both are copied into lists, sorted, then compared pair by pair. For example, stored
        /// {202, -1, 201} and current {201, 202, -1} match, while {201, 201} and {201, 202} do not.
        /// The arrays passed in are not reordered.
        /// </summary>
        private bool SameIds(int[] stored, int[] current)
        {
            List<int> a = new List<int>(current);
            List<int> b = new List<int>(stored);
            a.Sort();
            b.Sort();

            if (a.Count != b.Count)
            {
                return false;
            }

            for (int i = 0; i < b.Count; i++)
            {
                if (b[i] != a[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 根据配置文件创建工具栏界面
        /// </summary>
        public void AddCommandMgr()
        {
            // Builds the command group from CommandItems.txt in two passes over the same lines.
            // The first pass fills userIds to decide whether the host's saved toolbar layout still
            // fits. The second adds the items and spacers. Both passes skip the same lines and
            // count user IDs from 201, so the IDs compared with the registry are the ones actually
            // assigned. Changing the skip rules in one loop and not the other breaks that match.
            // Status lines gathered along the way are written to 加载菜单.log.
            BitmapHandler iBmp = new BitmapHandler();
            Assembly thisAssembly;

            thisAssembly = Assembly.GetAssembly(this.GetType());
            StatusLogger.ResetLines();

            string configPath = AppSettingsHelper.GetAppDirectory() + "\\CommandItems.txt";
            // Without the file, no command group is created at all, and the log names the path
            // that was missing.
            if (!System.IO.File.Exists(configPath))
            {
                StatusLogger.AddLine("未找到菜单配置文件:");
                StatusLogger.AddLine(configPath);
                StatusLogger.AddLine("请检查安装目录。");
                StatusLogger.FlushLines("加载菜单.log", true);
                return;
            }

            #region 读取配置的命令编号
            // User IDs start at 201, the same first ID the fixed list in AddCommandMgr_Old uses.
            int userId = 201;
            userIds = new List<int>();
            // Each usable line has at least four '='-separated fields: image index, callback name,
            // enable text and name, then an optional hint and tooltip. Lines starting with // or #
            // are comments.
            List<string> lines = TextHelpers.ReadLines(configPath, System.Text.Encoding.UTF8, false);
            foreach (string line in lines)
            {
                string text = line.Trim();
                if (text.StartsWith("//"))
                {
                    continue;
                }
                if (text.StartsWith("#"))
                {
                    continue;
                }
                // A line holding only "-" is a spacer. It is recorded as -1 in userIds but consumes
                // no user ID.
                if (text == "-")
                {
                    userIds.Add(-1);
                    continue;
                }
                // Splitting uses the untrimmed line, but each field is trimmed later, so spaces
                // around the separators do not matter. A line with fewer than four fields is
                // skipped and takes no user ID.
                string[] parts = line.Split('=');
                if (parts.Length < 4)
                {
                    continue;
                }
                userIds.Add(userId);
                userId++;
            }
            #endregion

            // ignorePrevious is set here only for host versions 19 and up with the command bar
            // option on. It becomes true when the current second is below 7, when the host has no
            // saved data for this group, or when the saved IDs differ from userIds in value or
            // count. For example, adding one line to the file gives a different count and forces a
            // fresh layout.
            bool ignorePrevious = false;
            if (GetSwMajorVersion() >= 19 && AppSettings.bAddKYCommandBar)
            {
                if (DateTime.Now.Second < 7)
                {
                    ignorePrevious = true;
                }
                object registryData;
                // GetGroupDataFromRegistry returns the user IDs the host stored for this group ID,
                // cast to int[] for SameIds.
                bool hasData = CommandManagerHandle.GetGroupDataFromRegistry(cmdGroupID, out registryData);
                if (!hasData)
                {
                    ignorePrevious = true;
                }
                else if (!SameIds((int[])registryData, userIds.ToArray()))
                {
                    ignorePrevious = true;
                }
            }

            #region CommandGroup
            int cmdGroupErr = 0;
            ICommandGroup cmdGroup;
            if (GetSwMajorVersion() > 18)
            {
                // CreateCommandGroup2 takes ignorePrevious, which makes the host drop the layout
                // it saved for this group. cmdGroupErr receives the host's error code.
                cmdGroup = CommandManagerHandle.CreateCommandGroup2(cmdGroupID, cmdTitle, cmdToolTip, cmdToolTip, VERSION_KY, ignorePrevious, ref cmdGroupErr);
            }
            else
            {
                cmdGroup = CommandManagerHandle.CreateCommandGroup(cmdGroupID, cmdTitle, cmdToolTip, cmdToolTip, VERSION_KY);
            }

            // These locals remember which icons were set from embedded resources. An exception
            // stops the sequence, so the icon that failed and every one after it stay empty and
            // fall back below to a bitmap file in the DLL folder.
            string largeIconList = "";
            string smallIconList = "";
            string largeMainIcon = "";
            string smallMainIcon = "";
            try
            {
                string icon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.ToolbarLarge.bmp", thisAssembly);
                cmdGroup.LargeIconList = icon;
                largeIconList = icon;

                icon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.ToolbarSmall.bmp", thisAssembly);
                cmdGroup.SmallIconList = icon;
                smallIconList = icon;

                icon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.MainIconLarge.bmp", thisAssembly);
                cmdGroup.LargeMainIcon = icon;
                largeMainIcon = icon;

                icon = (string)iBmp.CreateFileFromResourceBitmap("ZalneVel.MainIconSmall.bmp", thisAssembly);
                cmdGroup.SmallMainIcon = icon;
                smallMainIcon = icon;
            }
            catch
            {
            }

            string addinDir = AssemblyDirectory;
            if (largeIconList.Length == 0)
            {
                cmdGroup.LargeIconList = addinDir + "\\ToolbarLarge.bmp";
            }
            if (smallIconList.Length == 0)
            {
                cmdGroup.SmallIconList = addinDir + "\\ToolbarSmall.bmp";
            }
            if (largeMainIcon.Length == 0)
            {
                cmdGroup.LargeMainIcon = addinDir + "\\MainIconLarge.bmp";
            }
            if (smallMainIcon.Length == 0)
            {
                // The small main icon falls back to SwAddinKY.bmp, the same file the first popup
                // entry uses.
                cmdGroup.SmallMainIcon = addinDir + "\\SwAddinKY.bmp";
            }

            // Every item is added to both the menu and the toolbar.
            int menuToolbarOption = (int)(swCommandItemType_e.swMenuItem | swCommandItemType_e.swToolbarItem);
            commandIndexes = new List<int>();
            spacerPositions = new List<int>();
            // Restarting at 201 makes the IDs assigned here equal those the first pass recorded in
            // userIds.
            userId = 201;
            foreach (string line in lines)
            {
                string text = line.Trim();
                if (text.StartsWith("//"))
                {
                    continue;
                }
                if (text.StartsWith("#"))
                {
                    continue;
                }
                if (text == "-")
                {
                    cmdGroup.AddSpacer2(-1, -1);
                    // This records the position in commandIndexes where the spacer falls, meaning
                    // the number of commands added before it. For example, with two commands and
                    // then "-", it stores 2.
                    spacerPositions.Add(commandIndexes.Count);
                    continue;
                }
                string[] parts = line.Split('=');
                if (parts.Length < 4)
                {
                    continue;
                }
                // A first field that is not a whole number in Int16 range throws. The exception
                // leaves AddCommandMgr and ConnectToSW records it in 错误.log, so later lines and
                // the tab setup are skipped.
                int imageIndex = Convert.ToInt16(parts[0].Trim());
                string callback = parts[1].Trim();
                string enableMethod = tiquTextNeiRong(parts[2].Trim());
                string name = parts[3].Trim();
                string hint = name;
                // Hint and tooltip fall back to the name when their field is absent or blank.
                // Example: "5=KYGongNeng5=全部=Report" gives image 5, callback KYGongNeng5, no
                // enable method, and "Report" as name, hint and tooltip.
                if (parts.Length >= 5 && parts[4].Trim().Length > 0)
                {
                    hint = parts[4].Trim();
                }
                string toolTip = name;
                if (parts.Length >= 6 && parts[5].Trim().Length > 0)
                {
                    toolTip = parts[5].Trim();
                }
                int cmdId = cmdGroup.AddCommandItem2(name, -1, hint, toolTip, imageIndex, callback, enableMethod, userId, menuToolbarOption);
                // This stores the ID returned by the host, which is not the userId, in the order
                // the lines were read.
                commandIndexes.Add(cmdId);
                userId++;
            }

            // The group is activated here, before addCommandMgrTab, because that method turns item
            // indexes into command IDs through get_CommandID, which reads the IDs the host assigns
            // on activation.
            cmdGroup.HasToolbar = true;
            cmdGroup.HasMenu = true;
            cmdGroup.Activate();
            iBmp.Dispose();
            #endregion

            #region 右键菜单的绘制
            // The same two popup entries as in AddCommandMgr_Old, except that a missing first
            // bitmap goes to the status log instead of a message box.
            if (AppSettings.GetAddPopupMenus())
            {
                int docType = (int)swDocumentTypes_e.swDocASSEMBLY;
                int selectType = (int)swSelectType_e.swSelCOMPONENTS;
                string toolbarBmpPath = addinDir + "\\SwAddinKY.bmp";
                if (System.IO.File.Exists(toolbarBmpPath))
                {
                    frame = (IFrame)SwApp.Frame();
                    if (GetSwMajorVersion() > 18)
                    {
                        resultCode = frame.AddMenuPopupIcon2(docType, selectType, "凯元工具菜单", addinID, VERSION_DATE + "V_KY", "", "", toolbarBmpPath);
                    }
                    else
                    {
                        resultCode = frame.AddMenuPopupIcon(docType, selectType, "凯元工具菜单", VERSION_DATE + "V_KY", "", toolbarBmpPath);
                    }
                }
                else
                {
                    StatusLogger.AddLine("图标文件不存在:" + toolbarBmpPath + "");
                }

                toolbarBmpPath = addinDir + "\\SwAddinKY2.bmp";
                if (System.IO.File.Exists(toolbarBmpPath))
                {
                    frame = (IFrame)SwApp.Frame();
                    if (GetSwMajorVersion() > 18)
                    {
                        resultCode = frame.AddMenuPopupIcon2(docType, selectType, "凯元工具右键菜单", addinID, VERSION_DATE + "V_KY2", "", "", toolbarBmpPath);
                    }
                    else
                    {
                        resultCode = frame.AddMenuPopupIcon(docType, selectType, "凯元工具右键菜单", VERSION_DATE + "V_KY2", "", toolbarBmpPath);
                    }
                }
            }
            #endregion

            // Tabs are touched only for host versions 19 and up with the command bar option on,
            // the same test that guarded the ignorePrevious checks above.
            if (GetSwMajorVersion() >= 19 && AppSettings.bAddKYCommandBar)
            {
                if (!ignorePrevious)
                {
                    try
                    {
                        DateTime createdTime = System.IO.File.GetCreationTime(addinDir + "\\ZalneVel.dll");
                        DateTime now = DateTime.Now;
                        // A DLL created today or yesterday (calendar-date difference below 2) also
                        // forces the tabs to be rebuilt. For example, created yesterday gives 1
                        // and a rebuild, while two days ago gives 2 and the existing tab stays.
                        // Errors reading the time are logged and leave ignorePrevious as it was.
                        if ((now.Date - createdTime.Date).Days < 2)
                        {
                            ignorePrevious = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("读取文件时间失败:" + ex.Message);
                    }
                }
                addCommandMgrTab(cmdGroup, commandIndexes.ToArray(), spacerPositions.ToArray(), ignorePrevious);
            }

            // Shows the group's toolbar only when bAddZalneVelBar is set.
            if (AppSettings.bAddZalneVelBar)
            {
                cmdGroup.SetToolbarVisibility(true, 14);
            }
            // The group is activated a second time, after the tabs are in place.
            cmdGroup.HasToolbar = true;
            cmdGroup.HasMenu = true;
            cmdGroup.Activate();

            thisAssembly = null;
            // Everything added to StatusLogger since ResetLines, including missing-bitmap notes,
            // is written out here.
            StatusLogger.FlushLines("加载菜单.log", true);
        }
        #endregion

        /// <summary>
        /// 创建命令标签页
        /// </summary>
        /// <param name="group">The command group; null means the one this add-in created under cmdGroupID.</param>
        /// <param name="items">Command indexes returned by AddCommandItem2, in order.</param>
        /// <param name="spacers">For each spacer, the number of commands added before it.</param>
        /// <param name="reset">Removes an existing tab of this title and builds it again.</param>
        public void addCommandMgrTab(ICommandGroup group, int[] items, int[] spacers, bool reset)
        {
            // Turns item indexes into command IDs, then looks up a tab titled cmdTitle for parts,
            // assemblies and drawings. Without reset, an existing tab is left exactly as it is, so
            // added or removed items reach it only after a reset. With reset, the tab is removed
            // and rebuilt from all items in one box.
            if (group == null)
            {
                // A null group is the path KYGongNeng301 takes; the group is then fetched again by
                // cmdGroupID.
                group = CommandManagerHandle.GetCommandGroup(cmdGroupID);
            }
            int[] cmdIDs = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                cmdIDs[i] = group.get_CommandID(items[i]);
            }
            int[] docTypes = new int[] { (int)swDocumentTypes_e.swDocPART, (int)swDocumentTypes_e.swDocASSEMBLY, (int)swDocumentTypes_e.swDocDRAWING };
            foreach (int docType in docTypes)
            {
                CommandTab cmdTab = CommandManagerHandle.GetCommandTab(docType, cmdTitle);
                if (cmdTab != null && reset)
                {
                    CommandManagerHandle.RemoveCommandTab(cmdTab);
                    cmdTab = null;
                }
                if (cmdTab != null)
                {
                    continue;
                }

                cmdTab = CommandManagerHandle.AddCommandTab(docType, cmdTitle);
                CommandTabBox cmdBox = cmdTab.AddCommandTabBox();
                // Every command goes into one box, with a zero text-display style for each.
                cmdBox.AddCommands(cmdIDs, new int[items.Length]);
                // A spacer after n commands becomes a separator before command n.
                foreach (int spacer in spacers)
                {
                    // Spacer counts of 0 and of the command count are skipped. A separator before
                    // the first command would divide nothing, and a count equal to the length has
                    // no command after it to index. For example, with five commands and spacers
                    // {2, 5}, one separator goes before cmdIDs[2] and 5 is ignored.
                    if (spacer > 0 && spacer < cmdIDs.Length)
                    {
                        cmdTab.AddSeparator(cmdBox, cmdIDs[spacer]);
                    }
                }
            }
        }

        #region 卸载
        public void RemoveCommandMgr()
        {
            // Null when disable.txt switched the add-in off at connect.
            CommandManagerHandle?.RemoveCommandGroup(cmdGroupID);
        }
        #endregion

        #region 获取SW里面的版本号

        /// <summary>
        /// 取得版本号第1部分
        /// </summary>
        internal int GetSwMajorVersion()
        {
            // Reads RevisionNumber once and keeps the part before the first dot, so "31.2.0"
            // becomes 31. Later calls return the cached value. The first call needs iSwApp, which
            // ConnectToSW sets.
            if (UserCadVersion == -1)
            {
                string version = iSwApp.RevisionNumber();
                version = version.Remove(version.IndexOf('.'));
                UserCadVersion = Convert.ToInt32(version);
            }

            return UserCadVersion;
        }

        #endregion
        #endregion

        #region 打开功能窗体
        /// <summary>
        /// Records formId, asks FormRegistry for the object for that number, and shows it
        /// modelessly when it is not null. A result that is not a Form, or any error while creating
        /// or showing it, is caught and written to the log.
        /// </summary>
        private void OpenToolForm(int formId)
        {
            try
            {
                lastFormId = formId;
                Form form = (Form)FormRegistry.GetOneMethodFormKY(formId, false);
                if (form != null)
                {
                    form.Show();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("打开窗体失败:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns 0 for a group that has not been clicked yet.
        /// </summary>
        private int GetOpenTime(string key)
        {
            if (groupOpenTimes.ContainsKey(key))
            {
                return groupOpenTimes[key];
            }
            return 0;
        }

        /// <summary>
        /// Adds the stored time for the key or overwrites it.
        /// </summary>
        private void SetOpenTime(string key, int time)
        {
            if (groupOpenTimes.ContainsKey(key))
            {
                groupOpenTimes[key] = time;
            }
            else
            {
                groupOpenTimes.Add(key, time);
            }
        }

        /// <summary>
        /// 按配置打开分组对应的窗体，2秒内再次点击则打开配置窗体
        /// </summary>
        private void OpenGroupForm(int group)
        {
            // Clicks more than 2 seconds apart open the form named by the FormN entry in
            // FormConfig.ini (for group 3, "Form3"). A missing file, a value that does not
            // convert, or -1 opens the MainForm editor for the group instead. A click within 2
            // seconds of the last one for the same group opens the editor directly. Example: a
            // click at minute 10 second 15 stores 615; a click at second 17 gives 617, a
            // difference of 2, and the editor opens.
            int formId = -1;
            int lastTime = GetOpenTime(group.ToString());
            DateTime now = DateTime.Now;
            int nowTime = now.Minute * 60 + DateTime.Now.Second;
            if (Math.Abs(nowTime - lastTime) > 2)
            {
                string configPath = AppSettings.GetDataDirectory() + "\\FormConfig.ini";
                if (System.IO.File.Exists(configPath))
                {
                    ConfigFile config = new ConfigFile(configPath);
                    string value = config.ReadDefaultValue("Form" + group.ToString());
                    try
                    {
                        formId = Convert.ToInt32(value);
                    }
                    catch
                    {
                        formId = -1;
                    }
                }
                else
                {
                    formId = -1;
                }

                if (formId != -1)
                {
                    OpenToolForm(formId);
                }
                else
                {
                    MainForm editor = new MainForm(group);
                    editor.Show();
                }
            }
            else
            {
                MainForm editor = new MainForm(group);
                editor.Show();
            }
            // The time is stored on both paths, so a third quick click is measured from the second
            // one.
            SetOpenTime(group.ToString(), nowTime);
        }
        #endregion

        #region 菜单的具体功能实现
        /// <summary>
        /// Reopens the form from the most recent OpenToolForm call. Before any such call, it shows
        /// a message instead.
        /// </summary>
        public void KYGongNeng300()
        {
            if (lastFormId != -1)
            {
                OpenToolForm(lastFormId);
                return;
            }
            MessageBox.Show("还没有打开过任何功能。");
        }

        /// <summary>
        /// Rebuilds the CommandManager tabs from the lists AddCommandMgr left, forcing a reset.
        /// </summary>
        public void KYGongNeng301()
        {
            StatusLogger.LogMessage("重置" + cmdTitle + "的工具栏。");
            addCommandMgrTab(null, commandIndexes.ToArray(), spacerPositions.ToArray(), true);
        }

        /// <summary>
        /// KYGongNeng302 to KYGongNeng306 serve groups 1 to 5 through OpenGroupForm, each with its
        /// own entry in groupOpenTimes.
        /// </summary>
        public void KYGongNeng302()
        {
            OpenGroupForm(1);
        }

        public void KYGongNeng303()
        {
            OpenGroupForm(2);
        }

        public void KYGongNeng304()
        {
            OpenGroupForm(3);
        }

        public void KYGongNeng305()
        {
            OpenGroupForm(4);
        }

        public void KYGongNeng306()
        {
            OpenGroupForm(5);
        }

        /// <summary>
        /// From here on, each callback opens the form with its own number through OpenToolForm. The
        /// callback name given to a command item, in CommandItems.txt or AddCommandMgr_Old, decides
        /// which one the host calls.
        /// </summary>
        public void KYGongNeng1()
        {
            OpenToolForm(1);
        }

        public void KYGongNeng2()
        {
            OpenToolForm(2);
        }

        public void KYGongNeng3()
        {
            OpenToolForm(3);
        }

        public void KYGongNeng4()
        {
            OpenToolForm(4);
        }

        public void KYGongNeng5()
        {
            OpenToolForm(5);
        }

        public void KYGongNeng6()
        {
            OpenToolForm(6);
        }

        public void KYGongNeng7()
        {
            OpenToolForm(7);
        }

        public void KYGongNeng8()
        {
            OpenToolForm(8);
        }

        public void KYGongNeng9()
        {
            OpenToolForm(9);
        }

        public void KYGongNeng10()
        {
            OpenToolForm(10);
        }

        public void KYGongNeng11()
        {
            OpenToolForm(11);
        }

        public void KYGongNeng12()
        {
            OpenToolForm(12);
        }

        public void KYGongNeng13()
        {
            OpenToolForm(13);
        }

        public void KYGongNeng14()
        {
            OpenToolForm(14);
        }

        public void KYGongNeng15()
        {
            OpenToolForm(15);
        }

        public void KYGongNeng16()
        {
            OpenToolForm(16);
        }

        public void KYGongNeng17()
        {
            OpenToolForm(17);
        }

        public void KYGongNeng18()
        {
            OpenToolForm(18);
        }

        public void KYGongNeng19()
        {
            OpenToolForm(19);
        }

        public void KYGongNeng20()
        {
            OpenToolForm(20);
        }

        public void KYGongNeng21()
        {
            OpenToolForm(21);
        }

        public void KYGongNeng22()
        {
            OpenToolForm(22);
        }

        public void KYGongNeng23()
        {
            OpenToolForm(23);
        }

        public void KYGongNeng24()
        {
            OpenToolForm(24);
        }

        public void KYGongNeng25()
        {
            OpenToolForm(25);
        }

        public void KYGongNeng26()
        {
            OpenToolForm(26);
        }

        public void KYGongNeng27()
        {
            OpenToolForm(27);
        }

        public void KYGongNeng28()
        {
            OpenToolForm(28);
        }

        public void KYGongNeng29()
        {
            OpenToolForm(29);
        }

        public void KYGongNeng30()
        {
            OpenToolForm(30);
        }

        public void KYGongNeng31()
        {
            OpenToolForm(31);
        }

        public void KYGongNeng32()
        {
            OpenToolForm(32);
        }

        public void KYGongNeng33()
        {
            OpenToolForm(33);
        }

        public void KYGongNeng34()
        {
            OpenToolForm(34);
        }

        public void KYGongNeng35()
        {
            OpenToolForm(35);
        }

        public void KYGongNeng36()
        {
            OpenToolForm(36);
        }

        public void KYGongNeng37()
        {
            OpenToolForm(37);
        }

        public void KYGongNeng38()
        {
            OpenToolForm(38);
        }

        public void KYGongNeng39()
        {
            OpenToolForm(39);
        }

        public void KYGongNeng40()
        {
            OpenToolForm(40);
        }

        public void KYGongNeng41()
        {
            OpenToolForm(41);
        }

        public void KYGongNeng42()
        {
            OpenToolForm(42);
        }

        public void KYGongNeng43()
        {
            OpenToolForm(43);
        }

        public void KYGongNeng44()
        {
            OpenToolForm(44);
        }

        public void KYGongNeng45()
        {
            OpenToolForm(45);
        }

        public void KYGongNeng46()
        {
            OpenToolForm(46);
        }

        public void KYGongNeng47()
        {
            OpenToolForm(47);
        }

        public void KYGongNeng48()
        {
            OpenToolForm(48);
        }

        public void KYGongNeng49()
        {
            OpenToolForm(49);
        }

        public void KYGongNeng50()
        {
            OpenToolForm(50);
        }

        public void KYGongNeng51()
        {
            OpenToolForm(51);
        }

        public void KYGongNeng52()
        {
            OpenToolForm(52);
        }

        public void KYGongNeng53()
        {
            OpenToolForm(53);
        }

        public void KYGongNeng54()
        {
            OpenToolForm(54);
        }

        public void KYGongNeng55()
        {
            OpenToolForm(55);
        }

        public void KYGongNeng56()
        {
            OpenToolForm(56);
        }

        public void KYGongNeng57()
        {
            OpenToolForm(57);
        }

        public void KYGongNeng58()
        {
            OpenToolForm(58);
        }

        public void KYGongNeng59()
        {
            OpenToolForm(59);
        }

        public void KYGongNeng60()
        {
            OpenToolForm(60);
        }

        public void KYGongNeng61()
        {
            OpenToolForm(61);
        }

        public void KYGongNeng62()
        {
            OpenToolForm(62);
        }

        public void KYGongNeng63()
        {
            OpenToolForm(63);
        }

        public void KYGongNeng64()
        {
            OpenToolForm(64);
        }

        public void KYGongNeng65()
        {
            OpenToolForm(65);
        }

        public void KYGongNeng66()
        {
            OpenToolForm(66);
        }

        public void KYGongNeng67()
        {
            OpenToolForm(67);
        }

        public void KYGongNeng68()
        {
            OpenToolForm(68);
        }

        public void KYGongNeng69()
        {
            OpenToolForm(69);
        }

        public void KYGongNeng70()
        {
            OpenToolForm(70);
        }

        public void KYGongNeng71()
        {
            OpenToolForm(71);
        }

        public void KYGongNeng72()
        {
            OpenToolForm(72);
        }

        public void KYGongNeng73()
        {
            OpenToolForm(73);
        }

        public void KYGongNeng74()
        {
            OpenToolForm(74);
        }

        public void KYGongNeng75()
        {
            OpenToolForm(75);
        }

        public void KYGongNeng76()
        {
            OpenToolForm(76);
        }

        public void KYGongNeng77()
        {
            OpenToolForm(77);
        }

        public void KYGongNeng78()
        {
            OpenToolForm(78);
        }

        public void KYGongNeng79()
        {
            OpenToolForm(79);
        }

        public void KYGongNeng80()
        {
            OpenToolForm(80);
        }

        /// <summary>
        /// The same one-line pattern covers forms 100 to 112 here and the numbers from 210 to 285
        /// below.
        /// </summary>
        public void KYGongNeng100()
        {
            OpenToolForm(100);
        }

        public void KYGongNeng101()
        {
            OpenToolForm(101);
        }

        public void KYGongNeng102()
        {
            OpenToolForm(102);
        }

        public void KYGongNeng103()
        {
            OpenToolForm(103);
        }

        public void KYGongNeng104()
        {
            OpenToolForm(104);
        }

        public void KYGongNeng105()
        {
            OpenToolForm(105);
        }

        public void KYGongNeng106()
        {
            OpenToolForm(106);
        }

        public void KYGongNeng107()
        {
            OpenToolForm(107);
        }

        public void KYGongNeng108()
        {
            OpenToolForm(108);
        }

        public void KYGongNeng109()
        {
            OpenToolForm(109);
        }

        public void KYGongNeng110()
        {
            OpenToolForm(110);
        }

        public void KYGongNeng111()
        {
            OpenToolForm(111);
        }

        public void KYGongNeng112()
        {
            OpenToolForm(112);
        }

        public void KYGongNeng210()
        {
            OpenToolForm(210);
        }

        public void KYGongNeng220()
        {
            OpenToolForm(220);
        }

        public void KYGongNeng230()
        {
            OpenToolForm(230);
        }

        public void KYGongNeng240()
        {
            OpenToolForm(240);
        }

        public void KYGongNeng250()
        {
            OpenToolForm(250);
        }

        public void KYGongNeng260()
        {
            OpenToolForm(260);
        }

        public void KYGongNeng261()
        {
            OpenToolForm(261);
        }

        public void KYGongNeng262()
        {
            OpenToolForm(262);
        }

        public void KYGongNeng263()
        {
            OpenToolForm(263);
        }

        public void KYGongNeng264()
        {
            OpenToolForm(264);
        }

        public void KYGongNeng265()
        {
            OpenToolForm(265);
        }

        public void KYGongNeng270()
        {
            OpenToolForm(270);
        }

        public void KYGongNeng271()
        {
            OpenToolForm(271);
        }

        public void KYGongNeng272()
        {
            OpenToolForm(272);
        }

        public void KYGongNeng273()
        {
            OpenToolForm(273);
        }

        public void KYGongNeng274()
        {
            OpenToolForm(274);
        }

        public void KYGongNeng275()
        {
            OpenToolForm(275);
        }

        public void KYGongNeng280()
        {
            OpenToolForm(280);
        }

        public void KYGongNeng281()
        {
            OpenToolForm(281);
        }

        public void KYGongNeng282()
        {
            OpenToolForm(282);
        }

        public void KYGongNeng283()
        {
            OpenToolForm(283);
        }

        public void KYGongNeng284()
        {
            OpenToolForm(284);
        }

        public void KYGongNeng285()
        {
            OpenToolForm(285);
        }
        #endregion

        #region 属性页
        /// <summary>
        /// Creates the property manager page object for this add-in. ShowPMP does nothing until
        /// this has run.
        /// </summary>
        public bool AddPMP()
        {
            ppage = new UserPMPage(this);
            return true;
        }

        /// <summary>
        /// Drops the page reference, so ShowPMP becomes a no-op again.
        /// </summary>
        public bool RemovePMP()
        {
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

        /// <summary>
        /// Enable callbacks return 1 to enable a command and 0 to disable it. This one enables
        /// whenever any document is active.
        /// </summary>
        public int EnablePMP()
        {
            if (iSwApp.ActiveDoc != null)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// EnableAll and EnableNo give fixed answers whatever document is active.
        /// </summary>
        public int EnableAll()
        {
            return 1;
        }

        public int EnableNo()
        {
            return 0;
        }

        /// <summary>
        /// Enable2D and EnableASM enable only for an active drawing or an active assembly
        /// respectively.
        /// </summary>
        public int Enable2D()
        {
            ModelDoc2 doc = (ModelDoc2)iSwApp.ActiveDoc;
            if (doc == null)
            {
                return 0;
            }
            if (doc.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
            {
                return 1;
            }
            return 0;
        }

        public int EnableASM()
        {
            ModelDoc2 doc = (ModelDoc2)iSwApp.ActiveDoc;
            if (doc == null)
            {
                return 0;
            }
            if (doc.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 with no active document or with a part, and 1 for every other document type,
        /// which covers assemblies and drawings.
        /// </summary>
        public int EnableASMAndDrw()
        {
            ModelDoc2 doc = (ModelDoc2)iSwApp.ActiveDoc;
            if (doc == null)
            {
                return 0;
            }
            if (doc.GetType() == (int)swDocumentTypes_e.swDocPART)
            {
                return 0;
            }
            return 1;
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Subscribes to application events first, then gives each document already open a handler.
        /// openDocs must exist before this is called.
        /// </summary>
        public bool AttachEventHandlers()
        {
            AttachSwEvents();
            AttachEventsToAllDocuments();
            return true;
        }

        /// <summary>
        /// Walks the host's document list from GetFirstDocument through GetNext and adds a handler
        /// for each document not yet in openDocs. Calling it again therefore picks up only new
        /// documents.
        /// </summary>
        public void AttachEventsToAllDocuments()
        {
            ModelDoc2 modDoc = (ModelDoc2)iSwApp.GetFirstDocument();
            while (modDoc != null)
            {
                if (!openDocs.Contains(modDoc))
                {
                    AttachModelDocEventHandler(modDoc);
                }
                modDoc = (ModelDoc2)modDoc.GetNext();
            }
        }

        /// <summary>
        /// Returns false for a null document or for a type other than part, assembly or drawing.
        /// Returns true when a handler was attached or already existed.
        /// </summary>
        public bool AttachModelDocEventHandler(ModelDoc2 modDoc)
        {
            if (modDoc == null)
            {
                return false;
            }

            DocumentEventHandler docHandler = null;

            if (!openDocs.Contains(modDoc))
            {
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
                        return false;
                }
                // The handler's own events are attached before it is stored in openDocs.
                docHandler.AttachEventHandlers();
                openDocs.Add(modDoc, docHandler);
            }
            return true;
        }

        /// <summary>
        /// Drops the document's entry from openDocs, so a later AttachModelDocEventHandler for it
        /// builds a new handler.
        /// </summary>
        public bool DetachModelEventHandler(ModelDoc2 modDoc)
        {
            DocumentEventHandler docHandler;
            docHandler = (DocumentEventHandler)openDocs[modDoc];
            openDocs.Remove(modDoc);
            modDoc = null;
            return true;
        }

        /// <summary>
        /// Unsubscribes the application events, then asks each stored handler to detach its own
        /// events.
        /// </summary>
        public bool DetachEventHandlers()
        {
            DetachSwEvents();

            DocumentEventHandler docHandler;
            int numKeys = openDocs.Count;
            object[] keys = new object[numKeys];

            // The keys are copied to an array first, so the loop does not enumerate the table
            // itself while handlers run.
            openDocs.Keys.CopyTo(keys, 0);
            foreach (ModelDoc2 key in keys)
            {
                docHandler = (DocumentEventHandler)openDocs[key];
                docHandler.DetachEventHandlers();
                docHandler = null;
            }
            return true;
        }

        /// <summary>
        /// Subscribes five application events. DetachSwEvents has to remove the same five with the
        /// same handlers.
        /// </summary>
        public bool AttachSwEvents()
        {
            SwEventPtr.ActiveDocChangeNotify += OnDocChange;
            SwEventPtr.DocumentLoadNotify2 += OnDocLoad;
            SwEventPtr.FileNewNotify2 += OnFileNew;
            SwEventPtr.ActiveModelDocChangeNotify += OnModelChange;
            SwEventPtr.FileOpenPostNotify += FileOpenPostNotify;
            return true;
        }

        public bool DetachSwEvents()
        {
            SwEventPtr.ActiveDocChangeNotify -= OnDocChange;
            SwEventPtr.DocumentLoadNotify2 -= OnDocLoad;
            SwEventPtr.FileNewNotify2 -= OnFileNew;
            SwEventPtr.ActiveModelDocChangeNotify -= OnModelChange;
            SwEventPtr.FileOpenPostNotify -= FileOpenPostNotify;
            return true;
        }

        /// <summary>
        /// OnDocChange, OnDocLoad and OnModelChange do nothing and return 0.
        /// </summary>
        public int OnDocChange()
        {
            return 0;
        }

        public int OnDocLoad(string docTitle, string docPath)
        {
            return 0;
        }

        /// <summary>
        /// After a file opens or a new document is created, all open documents are scanned again so
        /// the new one gets a handler.
        /// </summary>
        public int FileOpenPostNotify(string FileName)
        {
            AttachEventsToAllDocuments();
            return 0;
        }

        public int OnFileNew(object newDoc, int docType, string templateName)
        {
            AttachEventsToAllDocuments();
            return 0;
        }

        public int OnModelChange()
        {
            return 0;
        }
        #endregion
    }
}

/*
 * Keeps a process-wide cache of string settings, read from the child elements of a cfgReg node in
 * an XML file, and writes changes back into the same loaded document. The first call to
 * LoadSettingsCache settles the user's copy under the Personal folder through PrepareSettingsFile,
 * which copies the default file beside the assembly or, failing that, writes a fresh one with
 * CreateSettingsFile. It then loads that file and fills the cache. Every getter and setter below
 * goes through GetSettingValue or StoreSettingValue, which load the cache on demand and share one
 * key rule. Saving reads settingsDocument directly, so the cache must have been loaded before
 * SaveSettingsCache runs.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ConfigStore
{
    internal partial class AppSettings
    {
        /// <summary>
        /// Maps element names to their text, or to whatever object was later stored under that key.
        /// It stays null until the first LoadSettingsCache, the only place it is created; after a
        /// failed load it stays an empty, non-null table.
        /// </summary>
        private static Hashtable settingsCache;
        /// <summary>
        /// The parsed settings file, kept in memory so that saves edit its cfgReg node in place and
        /// write the whole document back; it is created together with the cache.
        /// </summary>
        private static XmlDocument settingsDocument;

        /// <summary>
        /// The settings file's name: a default copy beside the add-in, and the user's copy in the
        /// data folder.
        /// </summary>
        internal static string sfile = "\\ZalneVel.xml";

        internal static string GetAppName()
        {
            return "SolidWorkTool";
        }

        /// <summary>
        /// Folder of the running assembly, where the default settings file is looked for.
        /// </summary>
        internal static string GetAssemblyDirectory()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Returns the app folder under the user's Personal folder and creates it on first use;
        /// PrepareSettingsFile builds the user file path from the same parts.
        /// </summary>
        internal static string GetDataDirectory()
        {
            string text;//数据目录
            text = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + GetAppName();
            if (System.IO.Directory.Exists(text) == false)
            {//如果没有创建
                System.IO.Directory.CreateDirectory(text);
            }
            return text;
        }

        /// <summary>
        /// Path of the default file beside the assembly; if it is absent a new one is written there
        /// first, so the path normally exists unless that write failed silently.
        /// </summary>
        internal static string GetSettingsFilePath()
        {
            string text = GetAssemblyDirectory() + sfile;
            if (System.IO.File.Exists(text) == false)
            {//配置文件不存在，构造新参数文件
                CreateSettingsFile(text);
            }
            return text;
        }

        /// <summary>
        /// Resolves the user's settings file, which every load and save uses. Work happens only
        /// when that file is missing: its folder is ensured, the default copy is copied if there is
        /// one, and a new file is written if there still is none. An existing user file is never
        /// replaced by the default.
        /// </summary>
        private static string PrepareSettingsFile()
        {
            string userFile;//数据文件
            string defaultFile;//默认数据
            userFile = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + GetAppName() + sfile;
            if (System.IO.File.Exists(userFile) == false)
            {
                string folder = System.IO.Path.GetDirectoryName(userFile);
                if (System.IO.Directory.Exists(folder) == false)
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                defaultFile = GetAssemblyDirectory() + sfile;
                if (System.IO.File.Exists(defaultFile))
                {//拷贝默认数据
                    File.Copy(defaultFile, userFile);
                }
                // Checked again because the copy is skipped when no default file exists.
                if (System.IO.File.Exists(userFile) == false)
                {//构造新参数文件
                    CreateSettingsFile(userFile);
                }
            }
            return userFile;
        }

        /// <summary>
        /// Writes a new file of a "#" line followed by a resource string, replacing any file at
        /// that path. Any failure is swallowed, so callers learn of it only by checking the file
        /// afterwards, as PrepareSettingsFile does.
        /// </summary>
        private static void CreateSettingsFile(object path)
        {
            string text = (string)path;//配置文件路径
            System.IO.FileStream stream = null;
            try
            {
                string content = "#";
                content += Environment.NewLine;
                content += ResourceLookup.StringResources.GetString(2870);
                string folder = System.IO.Path.GetDirectoryName(text);
                if (System.IO.Directory.Exists(folder) == false)
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                // FileMode.Create truncates a file that already exists.
                stream = System.IO.File.Open(text, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                using (System.IO.TextWriter sW = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    sW.WriteLine(content);
                    sW.Close();
                }
                stream.Close();
                stream.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the shared cache and loads it only on the first call, one entry per child
        /// element of cfgReg, from name to inner text. A failure in loading or parsing shows a
        /// message box but leaves the cache created, so later calls return what was read before the
        /// failure and never retry.
        /// </summary>
        internal static Hashtable LoadSettingsCache()
        {
            string key = null;
            if (AppSettings.settingsCache == null)//第一次读取
            {
                AppSettings.settingsCache = new Hashtable();
                AppSettings.settingsDocument = new XmlDocument();//分配空间
                try
                {
                    AppSettings.settingsDocument.Load(PrepareSettingsFile());//从文件导入
                    XmlElement documentElement = AppSettings.settingsDocument.DocumentElement;//设置根节点
                    XmlNode cfgReg = documentElement.SelectSingleNode("cfgReg");
                    foreach (object obj in cfgReg.ChildNodes)
                    {//循环读取子节点
                        XmlNode xmlNode = (XmlNode)obj;
                        key = xmlNode.Name;//Name数据从子节点中获取
                        // For a duplicate element name the first one wins; the later text is only
                        // shown when debug mode is on. GetDebugEnabled reads this same cache while
                        // it is still being filled, so it sees Debug only if that element came
                        // earlier.
                        if (AppSettings.settingsCache.ContainsKey(key))
                        {
                            if (GetDebugEnabled())
                            {
                                MessageBox.Show(key.ToString() + ":" + xmlNode.InnerText);
                            }
                        }
                        else
                        {
                            AppSettings.settingsCache.Add(key, xmlNode.InnerText);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("读取配置文件：" + ex.Message);
                }
            }
            return AppSettings.settingsCache;
        }

        /// <summary>
        /// Writes each cached entry into cfgReg, updating the element of the same name or appending
        /// a new one, then saves the whole document to the user file. Elements with no cache entry
        /// are left as they are. It returns true whenever it finishes; failures come out as
        /// exceptions.
        /// </summary>
        internal static bool SaveSettingsCache()
        {
            XmlElement root = AppSettings.settingsDocument.DocumentElement;
            XmlNode cfgReg = root.SelectSingleNode("cfgReg");
            string name;
            foreach (object obj in LoadSettingsCache().Keys)
            {
                object key = obj;
                name = key.ToString();
                // The key is used as a child name in the query and as an element name, which a
                // text starting with a digit cannot be; the fixed prefix added in
                // StoreSettingValue avoids that.
                XmlNode node = cfgReg.SelectSingleNode(name);
                if (node != null)
                {
                    node.InnerText = AppSettings.settingsCache[key].ToString();
                }
                else
                {
                    XmlElement xmlElement = AppSettings.settingsDocument.CreateElement(name);
                    xmlElement.InnerText = AppSettings.settingsCache[key].ToString();
                    cfgReg.AppendChild(xmlElement);
                }
            }
            AppSettings.settingsDocument.Save(PrepareSettingsFile());
            return true;
        }

        /// <summary>
        /// Uses the enum member's name as the key.
        /// </summary>
        internal static bool SetNamedValue(ZalneVel.cfgNames name, object value, bool save)
        {
            return StoreSettingValue(name.ToString(), value, save);
        }

        /// <summary>
        /// Updates the cache entry for key, adding it if new, and with save also writes that one
        /// element into the loaded document and saves the file. Key must be a non-empty string,
        /// since it is cast to string and its first character tested. Example: key "5" becomes
        /// "iKYC5" both in the cache and as the element name. It always returns true.
        /// </summary>
        internal static bool StoreSettingValue(object key, object value, bool save)
        {
            string name;
            if (char.IsNumber((string)key, 0))
            {
                key = "iKYC" + key;
            }
            // A Hashtable compares string keys by value, so the same prefix rule in
            // GetSettingValue lets a read find what was stored here.
            if (LoadSettingsCache().ContainsKey(key))
            {
                LoadSettingsCache()[key] = value;
            }
            else
            {
                LoadSettingsCache().Add(key, value);
            }
            // Without save only the cache changes. The file gets this value on the next
            // SaveSettingsCache, not on another key's single save, which writes just its own
            // element.
            if (save)
            {
                XmlElement root = AppSettings.settingsDocument.DocumentElement;
                XmlNode cfgReg = root.SelectSingleNode("cfgReg");
                name = key.ToString();
                XmlNode node = cfgReg.SelectSingleNode(name);
                if (node != null)
                {//找到命令，进行修改
                    // The value is written with ToString, so a bool becomes "True" or "False" in
                    // the file and in any later load.
                    node.InnerText = AppSettings.settingsCache[key].ToString();
                }
                else
                {
                    XmlElement xmlElement = AppSettings.settingsDocument.CreateElement(name);
                    xmlElement.InnerText = AppSettings.settingsCache[key].ToString();
                    cfgReg.AppendChild(xmlElement);
                }
                AppSettings.settingsDocument.Save(PrepareSettingsFile());//写入
            }
            return true;
        }

        internal static string GetNamedValue(ZalneVel.cfgNames name)
        {
            return AppSettings.GetSettingValue(name.ToString());
        }

        /// <summary>
        /// Returns the cached text for key, or an empty string when the key is absent, so callers
        /// can test Length or compare text without null checks. It applies the same digit-prefix
        /// rule as StoreSettingValue.
        /// </summary>
        internal static string GetSettingValue(object key)
        {
            if (char.IsNumber((string)key, 0))
            {
                key = "iKYC" + key;
            }
            if (LoadSettingsCache().ContainsKey(key))
            {
                // An entry set in this session holds the stored object, so this returns its
                // ToString, such as "True" for a bool.
                return AppSettings.settingsCache[key].ToString();
            }
            return "";
        }

        internal static string GetCommandName()
        {
            string text = AppSettings.GetSettingValue("KYCommandNameAXIDLL");//命令名称
            return text;
        }

        internal static void SetCommandName(object value)
        {
            AppSettings.StoreSettingValue("KYCommandNameAXIDLL", value.ToString(), true);
        }

        internal static string GetSecondCommandName()
        {
            string text = AppSettings.GetSettingValue("KYCommandNameAXIDLL_1");//命令名称
            return text;
        }

        internal static void SetSecondCommandName(object value)
        {
            AppSettings.StoreSettingValue("KYCommandNameAXIDLL_1", value.ToString(), true);
        }

        /// <summary>
        /// True only when the stored text is "0", ignoring case; a missing key gives an empty
        /// string and so false.
        /// </summary>
        internal static bool GetDebugEnabled()
        {
            string text = AppSettings.GetNamedValue(ZalneVel.cfgNames.Debug);
            return text.ToLower() == "0";
        }

        /// <summary>
        /// Changes only the cache, with no file write.
        /// </summary>
        internal static void SetDebugEnabled(bool value)
        {
            AppSettings.SetNamedValue(ZalneVel.cfgNames.Debug, value, false);
        }

        internal static bool GetAutoSaveAsDrawing()
        {
            string text = AppSettings.GetNamedValue(ZalneVel.cfgNames.autoSaveAsDrawing);
            return text.ToLower() == "0";
        }

        internal static void SetAutoSaveAsDrawing(bool value)
        {
            AppSettings.SetNamedValue(ZalneVel.cfgNames.autoSaveAsDrawing, value, true);
        }

        /// <summary>
        /// The opposite rule to GetDebugEnabled: any text other than "0", including a missing key,
        /// reads as true.
        /// </summary>
        internal static bool GetModelSync()
        {
            string text = AppSettings.GetSettingValue("bModelSync");
            return text.ToLower() != "0";
        }

        internal static void SetModelSync(bool value)
        {
            AppSettings.StoreSettingValue("bModelSync", value, true);
        }

        internal static bool GetShowPropertyManager()
        {
            string text = AppSettings.GetSettingValue("bShowPropertyMnager");
            return text.ToLower() == "0";
        }

        internal static void SetShowPropertyManager(bool value)
        {
            AppSettings.StoreSettingValue("bShowPropertyMnager", value, true);
        }

        /// <summary>
        /// An empty or missing value falls back to a built-in title.
        /// </summary>
        internal static string GetCommandTitleCN()
        {
            string text;
            text = AppSettings.GetSettingValue("KYCommandCN");
            if (text.Length == 0)
            {
                text = "&快易工具";
            }
            return text;
        }

        internal static void SetCommandTitleCN(object value)
        {
            AppSettings.StoreSettingValue("KYCommandCN", value, true);
        }

        /// <summary>
        /// Falls back to the name from SettingsStore.DefaultValueProvider.GetAssemblyName when no
        /// title is stored.
        /// </summary>
        internal static string GetCommandTitleEN()
        {
            string text;
            text = AppSettings.GetSettingValue("KYCommandEN");
            if (text.Length == 0)
            {
                text = SettingsStore.DefaultValueProvider.GetAssemblyName();
            }
            return text;
        }

        internal static void SetCommandTitleEN(object value)
        {
            AppSettings.StoreSettingValue("KYCommandEN", value, true);
        }

        /// <summary>
        /// Reads the MajorVer key; true unless its text is "0", so a missing key counts as on.
        /// </summary>
        internal static bool GetAddPopupMenus()
        {
            string text = AppSettings.GetSettingValue("MajorVer");
            return text.ToLower() != "0";
        }

        internal static void SetAddPopupMenus(bool value)
        {
            // Stored as GetAddPopupMenus reads it: "0" is off.
            AppSettings.StoreSettingValue("MajorVer", value ? "1" : "0", true);
        }

        /// <summary>
        /// True unless the stored text is "0"; a missing key counts as true.
        /// </summary>
        internal static bool bAddKYCommandBar
        {
            get
            {
                string text = AppSettings.GetSettingValue("bAddKYCommandBar");
                return text.ToLower() != "0";
            }
        }

        /// <summary>
        /// True only for "0"; a missing key counts as false.
        /// </summary>
        internal static bool bAddZalneVelBar
        {
            get
            {
                string text = AppSettings.GetSettingValue("bAddZalneVelBar");
                return text.ToLower() == "0";
            }
        }

        /// <summary>
        /// Returns the raw stored text, empty when the key is absent.
        /// </summary>
        internal static string bAutoAddAuthorPPTName
        {
            get
            {
                return AppSettings.GetSettingValue("bAutoAddAuthorPPTName");
            }
        }

        internal static string bAutoAddAuthorPPTValue
        {
            get
            {
                return AppSettings.GetSettingValue("bAutoAddAuthorPPTValue");
            }
        }

        /// <summary>
        /// Get is true only when the text is "0"; set stores the bool and saves the file at once.
        /// </summary>
        internal static bool bOldAPI
        {
            get
            {
                string text = AppSettings.GetSettingValue("OldAPIVer");
                return text.ToLower() == "0";
            }
            set
            {
                AppSettings.StoreSettingValue("OldAPIVer", value, true);
            }
        }
    }
}

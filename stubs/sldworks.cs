// Stand-in for the CAD host's application API (SolidWorks.Interop.sldworks). It is not the host: it is a
// plain, file-based stand-in that lets the add-in run. Documents are files on disk, typed by extension;
// the host's toolbars, menus, tabs and property pages are lists that a runner can print; callbacks and
// enable methods are called by name on the add-in's callback object. Paths handed to the add-in use
// backslashes, as on the host's own system (MONO_IOMAP=all maps them to the files here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SolidWorks.Interop.sldworks
{
    public delegate int NotifyHandler();

    public delegate int FileNameNotifyHandler(string FileName);

    public delegate int FileSavePostNotifyHandler(int saveType, string FileName);

    public delegate int DocumentLoadNotifyHandler(string docTitle, string docPath);

    public delegate int FileNewNotifyHandler(object newDoc, int docType, string templateName);

    public delegate int CustomPropertyNotifyHandler(string propName, string Configuration, string oldValue, string NewValue, int valueType);

    public delegate int ComponentStateNotify2Handler(object componentModel, string CompName, short oldCompState, short newCompState);

    public delegate int ComponentStateNotifyHandler(object componentModel, short oldCompState, short newCompState);

    public delegate int ComponentNotifyHandler(object swObject);

    public interface ISldWorks
    {
        object ActiveDoc { get; }

        bool SetAddinCallbackInfo(int ModuleHandle, object AddinCallbacks, int AddinID);

        ICommandManager GetCommandManager(int AddinID);

        string RevisionNumber();

        object Frame();

        object GetFirstDocument();

        ModelDoc2 OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings);

        object ActivateDoc2(string Name, bool Silent, ref int Errors);

        void CloseDoc(string Name);

        bool ReplaceReferencedDocument(string ReferencingDocument, string ReferencedDocument, string NewReference);

        object CreatePropertyManagerPage(string Title, int Options, object Handler, ref int Errors);
    }

    public class SldWorks : ISldWorks
    {
        /// <summary>The revision the host reports; the add-in reads the number before the first dot.</summary>
        public string Revision = "31.0.0";

        public readonly CommandManager CommandManager = new CommandManager();

        public readonly Frame MainFrame = new Frame();

        public readonly List<PropertyManagerPage2> Pages = new List<PropertyManagerPage2>();

        internal readonly List<ModelDoc2> documents = new List<ModelDoc2>();

        private ModelDoc2 active;

        private object callbacks;

        private int newCount;

        public event NotifyHandler ActiveDocChangeNotify;

        public event DocumentLoadNotifyHandler DocumentLoadNotify2;

        public event FileNewNotifyHandler FileNewNotify2;

        public event NotifyHandler ActiveModelDocChangeNotify;

        public event FileNameNotifyHandler FileOpenPostNotify;

        public object ActiveDoc
        {
            get { return active; }
        }

        public bool SetAddinCallbackInfo(int ModuleHandle, object AddinCallbacks, int AddinID)
        {
            callbacks = AddinCallbacks;
            return true;
        }

        public ICommandManager GetCommandManager(int AddinID)
        {
            // The add-in ID is ignored here, so every caller shares one manager; the real host
            // returns the command manager of the add-in the ID names.
            return CommandManager;
        }

        public string RevisionNumber()
        {
            // This stub always reports the fixed Revision field; the real host reports the
            // revision of the version that is running.
            return Revision;
        }

        public object Frame()
        {
            return MainFrame;
        }

        public object GetFirstDocument()
        {
            return documents.Count > 0 ? documents[0] : null;
        }

        public ModelDoc2 OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings)
        {
            // Type, Options and Configuration are ignored in this stub; the real host uses them to
            // pick the document type, the open options and the configuration to open.
            Errors = 0;
            Warnings = 0;
            ModelDoc2 doc = Find(FileName);
            if (doc == null)
            {
                doc = Load(FileName);
                if (doc == null)
                {
                    Errors = 2;
                    return null;
                }
                DocumentLoadNotify2?.Invoke(doc.GetTitle(), doc.GetPathName());
                FileOpenPostNotify?.Invoke(doc.GetPathName());
            }
            Activate(doc);
            return doc;
        }

        /// <summary>Creates an unsaved document of the template's type (.prtdot, .asmdot or .drwdot).</summary>
        public object NewDocument(string TemplateName, int PaperSize, double Width, double Height)
        {
            ModelDoc2 doc = ModelDoc2.Create(this, ModelDoc2.TypeOf(TemplateName));
            if (doc == null)
            {
                return null;
            }
            newCount++;
            doc.title = doc.GetType() == 1 ? "Part" + newCount : doc.GetType() == 2 ? "Assembly" + newCount : "Drawing" + newCount;
            documents.Add(doc);
            FileNewNotify2?.Invoke(doc, doc.GetType(), TemplateName);
            Activate(doc);
            return doc;
        }

        public object ActivateDoc2(string Name, bool Silent, ref int Errors)
        {
            ModelDoc2 doc = Find(Name);
            Errors = doc == null ? 1 : 0;
            if (doc != null)
            {
                Activate(doc);
            }
            return doc;
        }

        public void CloseDoc(string Name)
        {
            ModelDoc2 doc = Find(Name);
            if (doc == null)
            {
                return;
            }
            documents.Remove(doc);
            if (active == doc)
            {
                active = null;
                if (documents.Count > 0)
                {
                    Activate(documents[documents.Count - 1]);
                }
            }
            doc.RaiseDestroy();
        }

        /// <summary>Rewrites the old file name to the new one in the referencing file's text.</summary>
        public bool ReplaceReferencedDocument(string ReferencingDocument, string ReferencedDocument, string NewReference)
        {
            string path = ToHostPath(ReferencingDocument);
            if (!File.Exists(path))
            {
                return false;
            }
            string text = File.ReadAllText(path);
            text = Regex.Replace(text, Regex.Escape(FileNameOf(ReferencedDocument)), FileNameOf(NewReference).Replace("$", "$$"), RegexOptions.IgnoreCase);
            File.WriteAllText(path, text);
            return true;
        }

        public object CreatePropertyManagerPage(string Title, int Options, object Handler, ref int Errors)
        {
            Errors = 0;
            // Options and Handler are ignored in this stub; the real host calls the handler's
            // methods as the page is used.
            PropertyManagerPage2 page = new PropertyManagerPage2(Title);
            Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Runs a command as the host does: the enable method first (a method the add-in lacks counts as
        /// none), and the callback only when that does not answer 0. Returns whether the callback ran.
        /// </summary>
        public bool RunCommand(string callback, string enableMethod)
        {
            if (AskEnable(enableMethod) == 0)
            {
                return false;
            }
            if (FindMethod(callback) == null)
            {
                return false;
            }
            Invoke(callback);
            return true;
        }

        /// <summary>Answers a command's enable method: 1 when there is none.</summary>
        public int AskEnable(string enableMethod)
        {
            return FindMethod(enableMethod) == null ? 1 : Convert.ToInt32(Invoke(enableMethod));
        }

        private MethodInfo FindMethod(string name)
        {
            if (callbacks == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            return callbacks.GetType().GetMethod(name, Type.EmptyTypes);
        }

        private object Invoke(string name)
        {
            try
            {
                return FindMethod(name).Invoke(callbacks, null);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        internal void Activate(ModelDoc2 doc)
        {
            if (active == doc)
            {
                return;
            }
            active = doc;
            ActiveDocChangeNotify?.Invoke();
            ActiveModelDocChangeNotify?.Invoke();
        }

        /// <summary>Loads a document from disk without the open notifications (as a referenced file is).</summary>
        internal ModelDoc2 Load(string fileName)
        {
            string path = ToHostPath(fileName);
            ModelDoc2 doc = ModelDoc2.Create(this, ModelDoc2.TypeOf(path));
            if (doc == null || !File.Exists(path))
            {
                return null;
            }
            doc.content = File.ReadAllText(path);
            doc.SetPath(path);
            documents.Add(doc);
            return doc;
        }

        internal ModelDoc2 Find(string name)
        {
            string path = ToHostPath(name);
            foreach (ModelDoc2 doc in documents)
            {
                if (string.Equals(doc.GetPathName(), path, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(doc.GetTitle(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return doc;
                }
            }
            return null;
        }

        public static string ToHostPath(string path)
        {
            return path.Replace('/', '\\');
        }

        internal static string FileNameOf(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }
    }

    public interface IModelDoc2
    {
        int GetType();

        string GetTitle();

        string GetPathName();

        object GetNext();

        ModelDocExtension Extension { get; }

        ConfigurationManager ConfigurationManager { get; }
    }

    public class ModelDoc2 : IModelDoc2
    {
        internal readonly SldWorks host;
        internal string title = "";
        internal string content = "";
        private readonly int type;
        private string path = "";
        private readonly Dictionary<string, Dictionary<string, string>> properties = new Dictionary<string, Dictionary<string, string>>();

        public event FileNameNotifyHandler FileSaveAsNotify2;

        public event FileNameNotifyHandler FileSaveAsNotify;

        public event FileSavePostNotifyHandler FileSavePostNotify;

        public event CustomPropertyNotifyHandler ChangeCustomPropertyNotify;

        public event NotifyHandler DestroyNotify;

        public event NotifyHandler NewSelectionNotify;

        internal ModelDoc2(SldWorks host, int type)
        {
            this.host = host;
            this.type = type;
        }

        public new int GetType()
        {
            return type;
        }

        public string GetTitle()
        {
            return title;
        }

        public string GetPathName()
        {
            return path;
        }

        public object GetNext()
        {
            int index = host.documents.IndexOf(this);
            return index >= 0 && index + 1 < host.documents.Count ? host.documents[index + 1] : null;
        }

        public ModelDocExtension Extension
        {
            get { return new ModelDocExtension(this); }
        }

        public ConfigurationManager ConfigurationManager
        {
            get { return new ConfigurationManager(type == 3 ? null : new Configuration("Default")); }
        }

        internal void SetPath(string newPath)
        {
            path = newPath;
            title = SldWorks.FileNameOf(newPath);
        }

        internal Dictionary<string, string> PropertiesOf(string configuration)
        {
            if (!properties.ContainsKey(configuration))
            {
                properties.Add(configuration, new Dictionary<string, string>());
            }
            return properties[configuration];
        }

        /// <summary>Save-as: the notifications come in the host's order around writing the file.</summary>
        internal bool SaveAs(string newName)
        {
            string newPath = SldWorks.ToHostPath(newName);
            FileSaveAsNotify2?.Invoke(path.Length > 0 ? path : title);
            FileSaveAsNotify?.Invoke(newPath);
            File.WriteAllText(newPath, content);
            SetPath(newPath);
            FileSavePostNotify?.Invoke(2, newPath);
            return true;
        }

        internal void RaisePropertyChange(string name, string configuration, string oldValue, string newValue)
        {
            ChangeCustomPropertyNotify?.Invoke(name, configuration, oldValue, newValue, 30);
        }

        internal void RaiseDestroy()
        {
            DestroyNotify?.Invoke();
        }

        internal static int TypeOf(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".sldprt":
                case ".prtdot":
                    return 1;
                case ".sldasm":
                case ".asmdot":
                    return 2;
                case ".slddrw":
                case ".drwdot":
                    return 3;
                default:
                    return 0;
            }
        }

        internal static ModelDoc2 Create(SldWorks host, int type)
        {
            switch (type)
            {
                case 1:
                    return new PartDoc(host);
                case 2:
                    return new AssemblyDoc(host);
                case 3:
                    return new DrawingDoc(host);
                default:
                    return null;
            }
        }
    }

    public class PartDoc : ModelDoc2
    {
        internal PartDoc(SldWorks host) : base(host, 1)
        {
        }
    }

    public class DrawingDoc : ModelDoc2
    {
        internal DrawingDoc(SldWorks host) : base(host, 3)
        {
        }
    }

    public class AssemblyDoc : ModelDoc2
    {
        public event ComponentStateNotify2Handler ComponentStateChangeNotify2;

        public event ComponentStateNotifyHandler ComponentStateChangeNotify;

        public event ComponentNotifyHandler ComponentDisplayStateChangeNotify;

        public event ComponentNotifyHandler ComponentVisualPropertiesChangeNotify;

        internal AssemblyDoc(SldWorks host) : base(host, 2)
        {
        }

        /// <summary>
        /// Resolves a component of this assembly: its file is loaded as a referenced document (no open
        /// notifications) and the component's state change is announced. Returns the component's document.
        /// </summary>
        public ModelDoc2 ResolveComponent(string fileName)
        {
            ModelDoc2 model = host.Find(fileName) ?? host.Load(fileName);
            if (model == null)
            {
                return null;
            }
            ComponentStateChangeNotify2?.Invoke(model, model.GetTitle(), 1, 3);
            ComponentStateChangeNotify?.Invoke(model, 1, 3);
            Component2 component = new Component2(model);
            ComponentDisplayStateChangeNotify?.Invoke(component);
            ComponentVisualPropertiesChangeNotify?.Invoke(component);
            return model;
        }
    }

    public class Component2
    {
        private readonly ModelDoc2 model;

        internal Component2(ModelDoc2 model)
        {
            this.model = model;
        }

        public object GetModelDoc()
        {
            return model;
        }
    }

    public class ModelDocExtension
    {
        private readonly ModelDoc2 doc;

        internal ModelDocExtension(ModelDoc2 doc)
        {
            this.doc = doc;
        }

        public bool SaveAs(string Name, int Version, int Options, object ExportData, ref int Errors, ref int Warnings)
        {
            Errors = 0;
            Warnings = 0;
            // Version and Options are ignored and Errors is always 0 in this stub; the real host
            // applies them and reports save errors.
            return doc.SaveAs(Name);
        }

        public CustomPropertyManager get_CustomPropertyManager(string ConfigName)
        {
            return new CustomPropertyManager(doc, ConfigName ?? "");
        }

        /// <summary>The indexed form: Extension.CustomPropertyManager[configuration].</summary>
        public CustomPropertyManagers CustomPropertyManager
        {
            get { return new CustomPropertyManagers(this); }
        }
    }

    public class CustomPropertyManagers
    {
        private readonly ModelDocExtension extension;

        internal CustomPropertyManagers(ModelDocExtension extension)
        {
            this.extension = extension;
        }

        public CustomPropertyManager this[string ConfigName]
        {
            get { return extension.get_CustomPropertyManager(ConfigName); }
        }
    }

    public class ConfigurationManager
    {
        internal ConfigurationManager(Configuration active)
        {
            ActiveConfiguration = active;
        }

        public Configuration ActiveConfiguration { get; private set; }
    }

    public class Configuration
    {
        internal Configuration(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public interface ICustomPropertyManager
    {
        void Get2(string FieldName, out string ValOut, out string ResolvedValOut);

        bool Get3(string FieldName, bool UseCached, out string ValOut, out string ResolvedValOut);

        bool Get4(string FieldName, bool UseCached, out string ValOut, out string ResolvedValOut);

        int Set(string FieldName, string FieldValue);

        int Delete(string FieldName);

        int Add2(string FieldName, int FieldType, string FieldValue);

        object GetNames();
    }

    /// <summary>The custom properties of one document and configuration ("" is the document's own set).</summary>
    public class CustomPropertyManager : ICustomPropertyManager
    {
        private readonly ModelDoc2 doc;
        private readonly string configuration;

        internal CustomPropertyManager(ModelDoc2 doc, string configuration)
        {
            this.doc = doc;
            this.configuration = configuration;
        }

        private Dictionary<string, string> Values
        {
            get { return doc.PropertiesOf(configuration); }
        }

        public void Get2(string FieldName, out string ValOut, out string ResolvedValOut)
        {
            Get3(FieldName, false, out ValOut, out ResolvedValOut);
        }

        public bool Get3(string FieldName, bool UseCached, out string ValOut, out string ResolvedValOut)
        {
            bool found = Values.TryGetValue(FieldName, out ValOut);
            ValOut = ValOut ?? "";
            // The resolved value is always the stored text here; the real host evaluates linked or
            // expression values into it.
            ResolvedValOut = ValOut;
            return found;
        }

        public bool Get4(string FieldName, bool UseCached, out string ValOut, out string ResolvedValOut)
        {
            return Get3(FieldName, UseCached, out ValOut, out ResolvedValOut);
        }

        /// <summary>Changes an existing property (0); a missing one is not created (1).</summary>
        public int Set(string FieldName, string FieldValue)
        {
            string old;
            if (!Values.TryGetValue(FieldName, out old))
            {
                return 1;
            }
            Values[FieldName] = FieldValue;
            doc.RaisePropertyChange(FieldName, configuration, old, FieldValue);
            return 0;
        }

        public int Delete(string FieldName)
        {
            return Values.Remove(FieldName) ? 0 : 1;
        }

        /// <summary>Adds a new property (1); an existing one is left as it is (0).</summary>
        public int Add2(string FieldName, int FieldType, string FieldValue)
        {
            if (Values.ContainsKey(FieldName))
            {
                return 0;
            }
            Values.Add(FieldName, FieldValue);
            return 1;
        }

        public object GetNames()
        {
            return new List<string>(Values.Keys).ToArray();
        }
    }

    public interface ICommandManager
    {
        ICommandGroup CreateCommandGroup(int UserID, string Title, string ToolTip, string Hint, int Position);

        ICommandGroup CreateCommandGroup2(int UserID, string Title, string ToolTip, string Hint, int Position, bool IgnorePreviousVersion, ref int Errors);

        ICommandGroup GetCommandGroup(int UserID);

        bool RemoveCommandGroup(int UserID);

        bool GetGroupDataFromRegistry(int UserID, out object Data);

        CommandTab GetCommandTab(int DocumentType, string Title);

        CommandTab AddCommandTab(int DocumentType, string Title);

        bool RemoveCommandTab(CommandTab Tab);
    }

    public class CommandManager : ICommandManager
    {
        public readonly List<CommandGroup> Groups = new List<CommandGroup>();

        public readonly List<CommandTab> Tabs = new List<CommandTab>();

        /// <summary>The host's registry of each group's last layout: user IDs in order, -1 for a spacer.</summary>
        internal readonly Dictionary<int, int[]> registry = new Dictionary<int, int[]>();

        internal int nextCommandId = 1;

        public ICommandGroup CreateCommandGroup(int UserID, string Title, string ToolTip, string Hint, int Position)
        {
            int errors = 0;
            return CreateCommandGroup2(UserID, Title, ToolTip, Hint, Position, false, ref errors);
        }

        public ICommandGroup CreateCommandGroup2(int UserID, string Title, string ToolTip, string Hint, int Position, bool IgnorePreviousVersion, ref int Errors)
        {
            Errors = 0;
            RemoveCommandGroup(UserID);
            CommandGroup group = new CommandGroup(this, UserID, Title, IgnorePreviousVersion);
            Groups.Add(group);
            return group;
        }

        public ICommandGroup GetCommandGroup(int UserID)
        {
            return Groups.Find(g => g.UserID == UserID);
        }

        public bool RemoveCommandGroup(int UserID)
        {
            return Groups.RemoveAll(g => g.UserID == UserID) > 0;
        }

        public bool GetGroupDataFromRegistry(int UserID, out object Data)
        {
            int[] ids;
            bool found = registry.TryGetValue(UserID, out ids);
            Data = ids;
            return found;
        }

        public CommandTab GetCommandTab(int DocumentType, string Title)
        {
            return Tabs.Find(t => t.DocumentType == DocumentType && t.Title == Title);
        }

        public CommandTab AddCommandTab(int DocumentType, string Title)
        {
            CommandTab tab = new CommandTab(DocumentType, Title);
            Tabs.Add(tab);
            return tab;
        }

        public bool RemoveCommandTab(CommandTab Tab)
        {
            return Tabs.Remove(Tab);
        }
    }

    public interface ICommandGroup
    {
        string LargeIconList { get; set; }

        string SmallIconList { get; set; }

        string LargeMainIcon { get; set; }

        string SmallMainIcon { get; set; }

        int ShowInDocumentType { get; set; }

        bool HasMenu { get; set; }

        bool HasToolbar { get; set; }

        bool AddCommandItem(string Name, int Position, string HintString, string ToolTip, int ImageListIndex, string CallbackFunction, string UpdateCallbackFunction, int UserID);

        int AddCommandItem2(string Name, int Position, string HintString, string ToolTip, int ImageListIndex, string CallbackFunction, string EnableMethod, int UserID, int MenuTBOption);

        bool AddSpacer(int Position);

        bool AddSpacer2(int Position, int MenuTBOption);

        bool Activate();

        void SetToolbarVisibility(bool Visible, int DocumentTypes);

        int get_CommandID(int Index);
    }

    /// <summary>One command of a group; a spacer is an item with IsSpacer set.</summary>
    public class CommandItem
    {
        public string Name;
        public string Hint;
        public string ToolTip;
        public int ImageIndex;
        public string Callback;
        public string Enable;
        public int UserID;
        public int CommandID;
        public bool IsSpacer;
    }

    public class CommandGroup : ICommandGroup
    {
        private readonly CommandManager manager;

        public readonly List<CommandItem> Items = new List<CommandItem>();

        public readonly List<CommandItem> Commands = new List<CommandItem>();

        internal CommandGroup(CommandManager manager, int userId, string title, bool ignorePrevious)
        {
            this.manager = manager;
            UserID = userId;
            Title = title;
            IgnorePrevious = ignorePrevious;
        }

        public int UserID { get; private set; }

        public string Title { get; private set; }

        public bool IgnorePrevious { get; private set; }

        public bool Active { get; private set; }

        public bool ToolbarVisible { get; private set; }

        public string LargeIconList { get; set; }

        public string SmallIconList { get; set; }

        public string LargeMainIcon { get; set; }

        public string SmallMainIcon { get; set; }

        public int ShowInDocumentType { get; set; }

        public bool HasMenu { get; set; }

        public bool HasToolbar { get; set; }

        public bool AddCommandItem(string Name, int Position, string HintString, string ToolTip, int ImageListIndex, string CallbackFunction, string UpdateCallbackFunction, int UserID)
        {
            AddCommandItem2(Name, Position, HintString, ToolTip, ImageListIndex, CallbackFunction, UpdateCallbackFunction, UserID, 3);
            return true;
        }

        public int AddCommandItem2(string Name, int Position, string HintString, string ToolTip, int ImageListIndex, string CallbackFunction, string EnableMethod, int UserID, int MenuTBOption)
        {
            CommandItem item = new CommandItem
            {
                Name = Name, Hint = HintString, ToolTip = ToolTip, ImageIndex = ImageListIndex,
                Callback = CallbackFunction, Enable = EnableMethod, UserID = UserID, CommandID = -1
            };
            Items.Add(item);
            Commands.Add(item);
            return Commands.Count - 1;
        }

        public bool AddSpacer(int Position)
        {
            Items.Add(new CommandItem { IsSpacer = true, UserID = -1, CommandID = -1 });
            return true;
        }

        public bool AddSpacer2(int Position, int MenuTBOption)
        {
            return AddSpacer(Position);
        }

        /// <summary>Gives each command its host ID and records the group's layout in the host's registry.</summary>
        public bool Activate()
        {
            foreach (CommandItem item in Commands)
            {
                if (item.CommandID == -1)
                {
                    item.CommandID = manager.nextCommandId++;
                }
            }
            manager.registry[UserID] = Items.ConvertAll(i => i.UserID).ToArray();
            Active = true;
            return true;
        }

        public void SetToolbarVisibility(bool Visible, int DocumentTypes)
        {
            // DocumentTypes is ignored, so this stub keeps one visibility for all document types;
            // the real host sets it per type.
            ToolbarVisible = Visible;
        }

        public int get_CommandID(int Index)
        {
            return Commands[Index].CommandID;
        }
    }

    public class CommandTab
    {
        public readonly List<CommandTabBox> Boxes = new List<CommandTabBox>();

        internal CommandTab(int documentType, string title)
        {
            DocumentType = documentType;
            Title = title;
        }

        public int DocumentType { get; private set; }

        public string Title { get; private set; }

        public CommandTabBox AddCommandTabBox()
        {
            CommandTabBox box = new CommandTabBox();
            Boxes.Add(box);
            return box;
        }

        /// <summary>Puts a separator in the box before the given command.</summary>
        public bool AddSeparator(CommandTabBox Box, int CommandID)
        {
            if (!Box.CommandIDs.Contains(CommandID))
            {
                return false;
            }
            Box.SeparatorsBefore.Add(CommandID);
            return true;
        }
    }

    public class CommandTabBox
    {
        public readonly List<int> CommandIDs = new List<int>();

        public readonly List<int> SeparatorsBefore = new List<int>();

        public bool AddCommands(int[] CommandIDs, int[] TextTypes)
        {
            this.CommandIDs.AddRange(CommandIDs);
            return true;
        }
    }

    public interface IFrame
    {
        bool AddMenuPopupIcon(int DocumentType, int SelectType, string HintString, string CallbackFcnAndModule, string CustomNames, string BitmapFileName);

        bool AddMenuPopupIcon2(int DocumentType, int SelectType, string HintString, int Identifier, string CallbackFcnAndModule, string EnableMethod, string CustomNames, string BitmapFileName);
    }

    /// <summary>One entry of a popup (context) menu.</summary>
    public class PopupEntry
    {
        public string Hint;
        public string Callback;
        public string Bitmap;
    }

    public class Frame : IFrame
    {
        public readonly List<PopupEntry> PopupEntries = new List<PopupEntry>();

        public bool AddMenuPopupIcon(int DocumentType, int SelectType, string HintString, string CallbackFcnAndModule, string CustomNames, string BitmapFileName)
        {
            return AddMenuPopupIcon2(DocumentType, SelectType, HintString, 0, CallbackFcnAndModule, "", CustomNames, BitmapFileName);
        }

        public bool AddMenuPopupIcon2(int DocumentType, int SelectType, string HintString, int Identifier, string CallbackFcnAndModule, string EnableMethod, string CustomNames, string BitmapFileName)
        {
            // Only the hint, callback and bitmap are kept; the document type, selection type,
            // identifier and enable method that the real host uses are dropped.
            PopupEntries.Add(new PopupEntry
            {
                Hint = HintString, Callback = CallbackFcnAndModule, Bitmap = BitmapFileName
            });
            return true;
        }
    }

    public class PropertyManagerPage2
    {
        internal PropertyManagerPage2(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }

        public bool Shown { get; private set; }

        public int Show()
        {
            // Only a flag is set here; the real host displays the page.
            Shown = true;
            return 0;
        }
    }
}

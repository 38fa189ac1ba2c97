// Host runner: does the host's part for the add-in and no more. It makes the host stand-in (stubs/),
// registers the add-in, creates SwAddin513 and connects it, then carries out the user's actions read one
// per line from a script file and prints what the host sees after each. See README for the actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using ZalneVel;

static class Program
{
    static SldWorks host;
    static SwAddin513 addin;
    /// <summary>
    /// Files are read and written here until a "folder" action changes it.
    /// </summary>
    static string folder = Directory.GetCurrentDirectory();
    /// <summary>
    /// Filled by "answer" actions and emptied one at a time by AnswerDialogs.
    /// </summary>
    static readonly Queue<string> answers = new Queue<string>();

    /// <summary>
    /// WinForms dialogs and message boxes need a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // UTF-8 without a byte order mark, so the output starts with the first printed line.
        Console.OutputEncoding = new UTF8Encoding(false);
        if (args.Length != 1)
        {
            Console.WriteLine("usage: mono Example.exe <script>");
            return 2;
        }
        // The person at the screen: answers each modal dialog or message box in turn.
        Timer person = new Timer { Interval = 100 };
        person.Tick += AnswerDialogs;
        person.Start();

        host = new SldWorks();
        // The add-in is registered before it is created and connected, as the host would have it.
        SwAddin513.RegisterFunction(typeof(SwAddin513));
        Console.WriteLine("registered " + typeof(SwAddin513).GUID);
        addin = new SwAddin513();
        Console.WriteLine("connect: " + addin.ConnectToSW(host, 1));
        PrintCommands();
        foreach (string raw in File.ReadAllLines(args[0]))
        {
            string line = raw.Trim();
            // Blank lines and lines starting with # are skipped.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine();
            Console.WriteLine("> " + line);
            // A failing action is printed and the script goes on with the next line.
            try
            {
                Run(line);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message);
            }
            // Lets deferred calls and non-modal windows handle their pending messages between
            // actions.
            Application.DoEvents();
        }
        return 0;
    }

    static void Run(string line)
    {
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        // The argument is everything after the first space; "list" alone gives "".
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        int errors = 0;
        int warnings = 0;
        switch (verb)
        {
            case "list":
                PrintCommands();
                break;
            case "click":
                // A callback with no button is still tried, with no enable method, which counts as
                // enabled.
                Click(FindItem(item => item.Callback == arg) ?? new CommandItem { Callback = arg, Enable = "" });
                break;
            case "button":
                Click(FindItem(item => item.Name == arg));
                break;
            case "enable":
                Console.WriteLine(arg + " answers " + host.AskEnable(arg));
                break;
            case "answer":
                answers.Enqueue(arg);
                break;
            case "folder":
                // With no argument a new temp folder is made, e.g. zalnevel- followed by 8 hex
                // digits.
                string name = arg.Length > 0 ? arg : Path.Combine(Path.GetTempPath(), "zalnevel-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                folder = Directory.CreateDirectory(name).FullName;
                Console.WriteLine("folder " + folder);
                break;
            case "file":
                WriteFile(Path.Combine(folder, Before(arg)), After(arg));
                PrintFiles();
                break;
            case "datafile":
                // With only a file name the data file is printed, not written.
                string dataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SolidWorkTool", Before(arg));
                if (After(arg).Length > 0)
                {
                    WriteFile(dataFile, After(arg));
                }
                Console.WriteLine(File.Exists(dataFile) ? File.ReadAllText(dataFile).TrimEnd() : "(no file)");
                break;
            case "open":
                Console.WriteLine(host.OpenDoc6(Path.Combine(folder, arg), 0, 1, "", ref errors, ref warnings) == null ? "not opened, error " + errors : "opened");
                PrintDocuments();
                break;
            case "new":
                host.NewDocument(arg, 0, 0, 0);
                PrintDocuments();
                break;
            case "activate":
                host.ActivateDoc2(arg, false, ref errors);
                PrintDocuments();
                break;
            case "saveas":
                ((ModelDoc2)host.ActiveDoc).Extension.SaveAs(Path.Combine(folder, arg), 0, 1, null, ref errors, ref warnings);
                PrintDocuments();
                PrintFiles();
                break;
            case "close":
                host.CloseDoc(arg);
                PrintDocuments();
                break;
            case "resolve":
                ((AssemblyDoc)host.ActiveDoc).ResolveComponent(Path.Combine(folder, arg));
                PrintDocuments();
                break;
            case "docs":
                PrintDocuments();
                break;
            case "files":
                PrintFiles();
                break;
            case "windows":
                PrintWindows();
                break;
            case "closewindows":
                foreach (Form form in OpenForms())
                {
                    form.Close();
                }
                PrintWindows();
                break;
            case "wait":
                DateTime end = DateTime.Now.AddMilliseconds(int.Parse(arg));
                // Messages are pumped while waiting so timers and windows keep running.
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                PrintWindows();
                break;
            case "disconnect":
                Console.WriteLine("disconnect: " + addin.DisconnectFromSW());
                PrintCommands();
                PrintDocuments();
                break;
            case "unregister":
                SwAddin513.UnregisterFunction(typeof(SwAddin513));
                Console.WriteLine("unregistered");
                break;
            default:
                Console.WriteLine("unknown action");
                break;
        }
    }

    static string Before(string arg)
    {
        int space = arg.IndexOf(' ');
        return space < 0 ? arg : arg.Substring(0, space);
    }

    static string After(string arg)
    {
        int space = arg.IndexOf(' ');
        // A literal backslash-n in the script becomes a line break, so "a\nb" writes two lines.
        return space < 0 ? "" : arg.Substring(space + 1).Replace("\\n", Environment.NewLine);
    }

    static void WriteFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text + Environment.NewLine);
    }

    static CommandItem FindItem(Predicate<CommandItem> match)
    {
        // Spacers are left out, because only Commands is searched.
        return host.CommandManager.Groups.SelectMany(group => group.Commands).FirstOrDefault(item => match(item));
    }

    static void Click(CommandItem item)
    {
        if (item == null)
        {
            Console.WriteLine("no such button");
            return;
        }
        Console.WriteLine(host.RunCommand(item.Callback, item.Enable) ? "ran " + item.Callback : "not run: " + item.Callback);
        PrintWindows();
    }

    static void PrintCommands()
    {
        foreach (CommandGroup group in host.CommandManager.Groups)
        {
            Console.WriteLine("group " + group.UserID + " '" + group.Title + "' active=" + group.Active + " menu=" + group.HasMenu
                + " toolbar=" + group.HasToolbar + " toolbar shown=" + group.ToolbarVisible + " layout reset=" + group.IgnorePrevious);
            foreach (CommandItem item in group.Items)
            {
                Console.WriteLine(item.IsSpacer ? "  -" : "  [" + item.CommandID + "] " + item.Name + " -> " + item.Callback
                    + (item.Enable.Length > 0 ? " (enable: " + item.Enable + ")" : ""));
            }
        }
        foreach (CommandTab tab in host.CommandManager.Tabs)
        {
            foreach (CommandTabBox box in tab.Boxes)
            {
                Console.WriteLine("tab '" + tab.Title + "' for document type " + tab.DocumentType + ": " + string.Join(" ", box.CommandIDs.Select(id =>
                    (box.SeparatorsBefore.Contains(id) ? "| " : "") + NameOf(id))));
            }
        }
        foreach (PopupEntry entry in host.MainFrame.PopupEntries)
        {
            Console.WriteLine("popup '" + entry.Hint + "' -> " + entry.Callback + " icon " + Path.GetFileName(entry.Bitmap));
        }
        foreach (PropertyManagerPage2 page in host.Pages)
        {
            Console.WriteLine("property page '" + page.Title + "' shown=" + page.Shown);
        }
    }

    static string NameOf(int commandId)
    {
        CommandItem item = FindItem(i => i.CommandID == commandId);
        return item == null ? commandId.ToString() : item.Name;
    }

    static void PrintDocuments()
    {
        for (ModelDoc2 doc = (ModelDoc2)host.GetFirstDocument(); doc != null; doc = (ModelDoc2)doc.GetNext())
        {
            // When OpenDocs is null the handler prints as none.
            object handler = addin.OpenDocs == null ? null : addin.OpenDocs[doc];
            Console.WriteLine("document " + doc.GetTitle() + (doc == host.ActiveDoc ? " (active)" : "") + " path '" + doc.GetPathName()
                + "' handler: " + (handler == null ? "none" : handler.GetType().Name));
            Configuration config = doc.ConfigurationManager.ActiveConfiguration;
            // A document with no active configuration reads its own property set ("").
            ICustomPropertyManager properties = doc.Extension.get_CustomPropertyManager(config == null ? "" : config.Name);
            foreach (string property in (string[])properties.GetNames())
            {
                string value;
                string resolved;
                properties.Get2(property, out value, out resolved);
                Console.WriteLine("  property " + property + " = " + value);
            }
        }
    }

    static void PrintFiles()
    {
        foreach (string path in Directory.GetFiles(folder).OrderBy(p => p))
        {
            Console.WriteLine("file " + Path.GetFileName(path) + ": " + File.ReadAllText(path).Trim().Replace(Environment.NewLine, " / "));
        }
    }

    static List<Form> OpenForms()
    {
        // Modal windows are left to AnswerDialogs.
        return Application.OpenForms.Cast<Form>().Where(form => !form.Modal).ToList();
    }

    static void PrintWindows()
    {
        foreach (Form form in OpenForms())
        {
            Console.WriteLine("window '" + form.Text + "' (" + form.GetType().Name + ")");
            foreach (ComboBox list in form.Controls.OfType<ComboBox>())
            {
                Console.WriteLine("  list of " + list.Items.Count + ": " + string.Join(", ", list.Items.Cast<object>()));
            }
        }
    }

    /// <summary>
    /// Answers the topmost modal window with the next answer: OK, Cancel, Yes or No presses that button;
    /// "link TEXT" clicks the window's link of that text. With no answer left it is cancelled.
    /// </summary>
    static void AnswerDialogs(object sender, EventArgs e)
    {
        // The last modal form in OpenForms is the topmost one.
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
        if (form != null)
        {
            string answer = answers.Count > 0 ? answers.Dequeue() : "Cancel";
            // A message box form holding a private msgbox_text field gives its text from that; any
            // other form gives its labels joined.
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            string text = message != null ? (string)message.GetValue(form) : string.Join(" ", form.Controls.OfType<Label>().Select(label => label.Text));
            Console.WriteLine("dialog '" + form.Text + "': " + text.Replace(Environment.NewLine, " ") + " -> " + answer);
            if (answer.StartsWith("link "))
            {
                LinkLabel link = form.Controls.OfType<LinkLabel>().First(l => l.Text == answer.Substring(5));
                MethodInfo onClicked = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
                // Deferred, so the link's handler runs from the dialog's message loop after this
                // tick returns, not inside it.
                form.BeginInvoke((Action)(() => onClicked.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) })));
                return;
            }
            // Case is ignored, so "ok" works; a word that names no DialogResult throws.
            DialogResult result = (DialogResult)Enum.Parse(typeof(DialogResult), answer, true);
            Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
            if (button != null)
            {
                button.PerformClick();
            }
            // Setting the result closes the modal form even when no button has that result.
            form.DialogResult = result;
        }
    }
}

/*
 * Shows a small fixed-size dialog that pairs the current Windows account name with a name the
 * person types, kept together as one settings string. On load, the saved string is tested for a
 * prefix made of the trimmed account name plus resource separator text. On a match, the part after
 * the first '=' fills the text box, and a message box echoes it when the debug flag is on.
 * Clicking OK writes the account prefix plus the trimmed box text back to that same setting and
 * saves it at once. Every control property is set through small static helpers that take Object
 * and cast to the WinForms type, so a wrong argument type fails with InvalidCastException at that
 * call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace UserNameApp
{
    internal partial class UserNameForm : Form
    {
        /// <summary>
        /// Cleans up components only on the disposing path, meaning an explicit Dispose call rather
        /// than the finalizer path, and always passes on to Form.Dispose so the window handle and
        /// child controls are released too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components is object)
                {
                    DisposeObject(components);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four controls with layout suspended so each property change doesn't trigger
        /// its own layout pass; ResumeLayout(false) followed by PerformLayout then lays out once.
        /// Tab indexes put the OK button first (0), then the prompt label, the text box and the
        /// account label. AutoScaleDimensions of 6x12 with Font mode rescales the 357x194 client
        /// area when the system font differs. Because the button's DialogResult is OK, a click
        /// closes the form after OkButton_Click runs when it is shown modally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            okButton = new Button();
            promptLabel = new Label();
            UserNameBox = new TextBox();
            accountLabel = new Label();
            SuspendLayout();
            SetFont(UserNameBox, new Font((string)LookupText(5928), (float)(11.0), FontStyle.Regular, GraphicsUnit.Point, 134));
            SetDialogResult(okButton, DialogResult.OK);
            SetControlName(okButton, (string)LookupText(766));
            SetSize(okButton, new Size(75, 23));
            SetTabIndex(okButton, 0);
            SetText(okButton, (string)LookupText(2536));
            SetUseVisualStyleBackColor(okButton, true);
            AddClickHandler(okButton, new EventHandler(OkButton_Click));
            SetLocation(okButton, new Point(132, 146));
            SetControlName(promptLabel, (string)LookupText(1908));
            SetSize(promptLabel, new Size(137, 12));
            SetTabIndex(promptLabel, 1);
            SetText(promptLabel, (string)LookupText(5902));
            SetAutoSize(promptLabel, true);
            SetLocation(promptLabel, new Point(22, 55));
            SetControlName(accountLabel, (string)LookupText(5956));
            SetSize(accountLabel, new Size(41, 12));
            SetTabIndex(accountLabel, 3);
            SetText(accountLabel, (string)LookupText(1938));
            SetAutoSize(accountLabel, true);
            SetLocation(accountLabel, new Point(22, 20));
            SetLocation(UserNameBox, new Point(24, 85));
            SetSize(UserNameBox, new Size(304, 24));
            SetTabIndex(UserNameBox, 2);
            SetControlName(UserNameBox, (string)LookupText(5936));
            SetAutoScaleDimensions(this, new SizeF((float)(6.0), (float)(12.0)));
            SetAutoScaleMode(this, AutoScaleMode.Font);
            SetClientSize(this, new Size(357, 194));
            AddControl(GetControls(this), accountLabel);
            AddControl(GetControls(this), promptLabel);
            AddControl(GetControls(this), UserNameBox);
            AddControl(GetControls(this), okButton);
            SetMaximizeBox(this, false);
            SetMinimizeBox(this, false);
            SetFormName(this, (string)LookupText(5970));
            SetShowIcon(this, false);
            SetStartPosition(this, FormStartPosition.CenterScreen);
            SetText(this, (string)LookupText(5998));
            ResumeControlLayout(this, false);
            AddLoadHandler(this, new EventHandler(UserNameForm_Load));
            PerformControlLayout(this);
        }

        /// <summary>
        /// Returns Environment.UserName without leading or trailing white space, since TrimStart
        /// and TrimEnd given an empty char array remove white space. It also rewrites the account
        /// label on every call, so both Load and the OK click refresh it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetUserName()
        {
            string userName = (string)TrimEndChars(TrimStartChars(GetEnvironmentUserName(), new char[] { }), new char[] { });
            // The label becomes resource text 6032 followed by the name, replacing the old text
            // rather than appending to it.
            SetText(accountLabel, ConcatStrings(LookupText(6032), userName));
            return userName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UserNameForm_Load(Object sender, EventArgs e)
        {
            // The debug flag is read before the prefix test, so it is fetched on every load even
            // when no saved name applies.
            bool showNotice = GetDebugEnabled();
            // Only one saved value exists, so an entry written under another account fails the
            // prefix test below and leaves the box empty.
            string savedUserName = (string)GetSavedUserName(GetSettings());
            // The prefix is the account name plus the resource 6050 separator, matched with the
            // culture-sensitive StartsWith(string).
            if (StartsWithText(savedUserName, ConcatStrings(GetUserName(), LookupText(6050))) == true)
            {
                // Any exception from extracting or showing the name is caught and dropped, so the
                // form still opens.
                try
                {
                    // Takes everything after the first '='. With no '=' IndexOf gives -1, the
                    // start becomes 0, and the whole string is used. For example, "acct=abc" gives
                    // "abc" and "acct=abc=x" gives "abc=x".
                    string enteredName = ((string)SubstringFrom(savedUserName, (IndexOfChar(savedUserName, '=') + 1)));
                    SetText(UserNameBox, enteredName);
                    // The notice appears only when debugging is enabled and a saved name for this
                    // account was found.
                    if (showNotice)
                    {
                        ShowMessage(ConcatStrings(LookupText(6056), enteredName));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Persists the typed name for the current account, overwriting whatever entry was stored
        /// before, even one written under a different account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OkButton_Click(Object sender, EventArgs e)
        {
            string enteredName;
            // Trim drops surrounding white space, so a box holding only spaces saves an empty name
            // after the separator.
            enteredName = (string)TrimText(GetControlText(UserNameBox));
            // Builds account name + separator + text, the same shape that UserNameForm_Load looks
            // for; GetUserName also refreshes the account label here.
            SetSavedUserName(GetSettings(), ConcatThreeStrings(GetUserName(), LookupText(6050), enteredName));
            // GetSettings returns the shared Settings.Default instance, so this Save writes the
            // value that was just set.
            SaveSettings(GetSettings());
        }

        /// <summary>
        /// Casts to IDisposable, so an object that doesn't implement it throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(Object target)
        {
            ((IDisposable)target).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDialogResult(Object button, System.Windows.Forms.DialogResult value)
        {
            ((System.Windows.Forms.Button)button).DialogResult = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(Object control, System.Drawing.Point value)
        {
            ((System.Windows.Forms.Control)control).Location = value;
        }

        /// <summary>
        /// Resolves display text from the resource helper by numeric id; callers cast the result to
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object LookupText(int id)
        {
            return ResourceLookup.StringResources.GetString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(Object control, Object value)
        {
            ((System.Windows.Forms.Control)control).Name = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(Object control, System.Drawing.Size value)
        {
            ((System.Windows.Forms.Control)control).Size = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(Object control, int value)
        {
            ((System.Windows.Forms.Control)control).TabIndex = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetText(Object control, Object value)
        {
            ((System.Windows.Forms.Control)control).Text = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(Object button, bool value)
        {
            ((System.Windows.Forms.ButtonBase)button).UseVisualStyleBackColor = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(Object control, Object handler)
        {
            ((System.Windows.Forms.Control)control).Click += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoSize(Object control, bool value)
        {
            ((System.Windows.Forms.Control)control).AutoSize = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFont(Object control, Object font)
        {
            ((System.Windows.Forms.Control)control).Font = (System.Drawing.Font)font;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleDimensions(Object container, System.Drawing.SizeF value)
        {
            ((System.Windows.Forms.ContainerControl)container).AutoScaleDimensions = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(Object container, System.Windows.Forms.AutoScaleMode value)
        {
            ((System.Windows.Forms.ContainerControl)container).AutoScaleMode = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(Object form, System.Drawing.Size value)
        {
            ((System.Windows.Forms.Form)form).ClientSize = value;
        }

        /// <summary>
        /// Returns the control's live child collection, so adding to it changes the form itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetControls(Object control)
        {
            return ((System.Windows.Forms.Control)control).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(Object collection, Object control)
        {
            ((System.Windows.Forms.Control.ControlCollection)collection).Add((System.Windows.Forms.Control)control);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaximizeBox(Object form, bool value)
        {
            ((System.Windows.Forms.Form)form).MaximizeBox = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMinimizeBox(Object form, bool value)
        {
            ((System.Windows.Forms.Form)form).MinimizeBox = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(Object control, Object value)
        {
            ((System.Windows.Forms.Control)control).Name = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowIcon(Object form, bool value)
        {
            ((System.Windows.Forms.Form)form).ShowIcon = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartPosition(Object form, System.Windows.Forms.FormStartPosition value)
        {
            ((System.Windows.Forms.Form)form).StartPosition = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLoadHandler(Object form, Object handler)
        {
            ((System.Windows.Forms.Form)form).Load += (System.EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(Object control, bool performLayout)
        {
            ((System.Windows.Forms.Control)control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(Object control)
        {
            ((System.Windows.Forms.Control)control).PerformLayout();
        }

        /// <summary>
        /// Runs from the constructor before InitializeComponent, so whatever it sets up is in place
        /// before any control is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeStartupHook()
        {
            Startup.StartupInitializer.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetEnvironmentUserName()
        {
            return System.Environment.UserName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object TrimStartChars(Object text, Object chars)
        {
            return ((string)text).TrimStart((char[])chars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object TrimEndChars(Object text, Object chars)
        {
            return ((string)text).TrimEnd((char[])chars);
        }

        /// <summary>
        /// String.Concat treats a null argument as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ConcatStrings(Object first, Object second)
        {
            return System.String.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetDebugEnabled()
        {
            return SettingsStore.AppSettingsHelper.GetDebugEnabled();
        }

        /// <summary>
        /// Settings.Default is the single shared instance, so every read, write and save through
        /// these helpers acts on the same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetSettings()
        {
            return ZalneVel.Properties.Settings.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetSavedUserName(Object settings)
        {
            return ((ZalneVel.Properties.Settings)settings).Z_UserName;
        }

        /// <summary>
        /// Uses the culture-sensitive String.StartsWith(string) overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(Object text, Object prefix)
        {
            return ((string)text).StartsWith((string)prefix);
        }

        /// <summary>
        /// Returns -1 when the character is absent, which the +1 in UserNameForm_Load turns into a
        /// start index of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(Object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object SubstringFrom(Object text, int startIndex)
        {
            return ((string)text).Substring(startIndex);
        }

        /// <summary>
        /// Blocks until the message box is dismissed and returns the button that closed it; the
        /// load handler ignores the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.Forms.DialogResult ShowMessage(Object text)
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object GetControlText(Object control)
        {
            return ((System.Windows.Forms.Control)control).Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object TrimText(Object text)
        {
            return ((string)text).Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Object ConcatThreeStrings(Object first, Object second, Object third)
        {
            return System.String.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// Changes only the in-memory value; SaveSettings must follow for the change to persist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSavedUserName(Object settings, Object value)
        {
            ((ZalneVel.Properties.Settings)settings).Z_UserName = (string)value;
        }

        /// <summary>
        /// SettingsBase.Save writes the current values of the settings properties to their storage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveSettings(Object settings)
        {
            ((System.Configuration.SettingsBase)settings).Save();
        }
        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private Object components;
        /// <summary>
        /// Controls are held as Object and cast back to their WinForms types inside each helper.
        /// </summary>
        private Object okButton;
        private Object promptLabel;
        private Object accountLabel;

        /// <summary>
        /// Invokes the startup hook first, then builds the controls; the Load handler wired in
        /// InitializeComponent runs later, when the form is first shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UserNameForm()
        {
            InvokeStartupHook();
            InitializeComponent();
        }

        /// <summary>
        /// Internal, so other code in the assembly can reach the text box holding the typed name.
        /// </summary>
        internal Object UserNameBox;
    }
}

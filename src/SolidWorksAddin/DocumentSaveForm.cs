using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using System.Threading;
using System.Drawing;
using System.ComponentModel;

namespace SolidWorksAddin
{
    internal partial class DocumentSaveForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Held as Object but cast to IModelDoc2 when saving; null means the matching title only
        /// closes the form, with nothing saved.
        /// </summary>
        internal Object ModelDoc;
        /// <summary>
        /// These title and path fields are cast to string on each tick, so they must hold strings;
        /// the constructor sets them to empty strings.
        /// </summary>
        internal Object ExcludedTitle;
        internal Object TargetTitle;
        internal Object PendingPath;
        internal Object FilePath;
        private int tickCount;
        private object components;
        private object saveTimer;


        internal DocumentSaveForm()
        {
            InvokeStartupHook();
            ExcludedTitle = "";
            TargetTitle = "";
            PendingPath = "";
            FilePath = "";
            // The timer only exists after InitializeComponent, so enabling and starting it must
            // come after this call.
            InitializeComponent();
            SetTimerEnabled(saveTimer, true);
            StartTimer(saveTimer);
            // The negative Left and Top place the window off-screen, keeping the helper form out
            // of sight.
            SetLeft(this, -200);
            SetTop(this, -100);
        }

        private void OnFormLoad(Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Runs once per timer interval (1000 ms) and compares the active document's title against
        /// ExcludedTitle, then TargetTitle; while neither matches it keeps polling, until tick 20.
        /// </summary>
        private void OnSaveTimerTick(System.Object sender, System.EventArgs e)
        {
            ModelDoc2 activeDoc = null;
            string newPath;

            int errors;
            int warnings;
            ModelDocExtension extension;

            tickCount += 1;
            // The first two ticks return early, so the first title check happens on the third
            // tick, about three seconds after the timer starts.
            if ((tickCount < 3))
            {
                return;
            }

            // ActiveDoc is null when no document is open; returning here leaves the timer running
            // so a later tick can check again.
            activeDoc = (ModelDoc2)ZalneVel.SwAddin513.iswapp2.ActiveDoc;
            if ((activeDoc == null))
            {
                return;
            }

            if ((TitlesMatch(activeDoc.GetTitle(), (string)ExcludedTitle)))
            {
                if ((ModelDoc != null))
                {
                    // Cuts FilePath at its last '.' and appends a resource string, e.g. "C:\a\b.x"
                    // becomes "C:\a\b" plus that string. FilePath must contain a '.', because
                    // Remove(-1) throws.
                    newPath = (string)ConcatStrings(RemoveFrom(FilePath, FindLastIndex(FilePath, '.')), LoadStringResource(6158));

                    errors = 0;
                    warnings = 0;
                    extension = ((IModelDoc2)ModelDoc).Extension;
                    // errors and warnings start at zero and are filled in by SaveAs through ref.
                    extension.SaveAs(newPath, 0, 1, null, ref errors, ref warnings);

                    // Closes the document by the path ModelDoc reports after the SaveAs call.
                    ZalneVel.SwAddin513.iswapp2.CloseDoc(((IModelDoc2)ModelDoc).GetPathName());
                }
                // The timer is stopped before the form closes so no further Tick runs this
                // handler.
                StopTimer(saveTimer);
                CloseForm(this);
            }
            else if ((TitlesMatch(activeDoc.GetTitle(), (string)TargetTitle)))
            {
                StopTimer(saveTimer);
                CloseForm(this);
            }

            if ((tickCount > 20))
            {
                StopTimer(saveTimer);
                CloseForm(this);
            }
        }

        /// <summary>
        /// Matching ignores case, removes three resource strings from both titles, and compares
        /// only the text after the last backslash. For example, "C:\Dir\Part" and "part" match. A
        /// null title throws on ToLower.
        /// </summary>
        private bool TitlesMatch(string first, string second)
        {
            first = (string)ToLowerCase(first);
            second = (string)ToLowerCase(second);
            first = (string)ReplaceText(ReplaceText(ReplaceText(first, LoadStringResource(6122), ""), LoadStringResource(6140), ""), LoadStringResource(6158), "");
            second = (string)ReplaceText(ReplaceText(ReplaceText(second, LoadStringResource(6122), ""), LoadStringResource(6140), ""), LoadStringResource(6158), "");
            if ((IndexOfChar(first, '\\') != -1))
            {
                first = (string)SubstringFrom(first, FindLastIndex(first, '\\') + 1);
            }
            if ((IndexOfChar(second, '\\') != -1))
            {
                second = (string)SubstringFrom(second, FindLastIndex(second, '\\') + 1);
            }
            return AreEqual(first, second);
        }

        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {
                // components is null until InitializeComponent has run.
                if ((components != null))
                {
                    DisposeObject(components);
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            saveTimer = new System.Windows.Forms.Timer((System.ComponentModel.IContainer)components);

            SuspendControlLayout(this);

            AddLoadHandler(this, new System.EventHandler(OnFormLoad));

            SetTimerInterval(saveTimer, (1000));
            AddTickHandler(saveTimer, new System.EventHandler(OnSaveTimerTick));

            SetAutoScaleDimensions(this, new System.Drawing.SizeF(6f, 12f));
            SetAutoScaleMode(this, System.Windows.Forms.AutoScaleMode.Font);
            SetClientSize(this, new System.Drawing.Size(251, 37));
            SetControlName(this, LoadStringResource(6176));
            SetControlText(this, LoadStringResource(6212));

            ResumeControlLayout(this, false);
        }

        internal static void InvokeStartupHook() => Startup.StartupInitializer.Initialize();

        internal static void SetTimerEnabled(Object timer, bool enabled) => ((System.Windows.Forms.Timer)timer).Enabled = enabled;

        internal static void StartTimer(Object timer) => ((System.Windows.Forms.Timer)timer).Start();

        internal static void SetLeft(Object control, int left) => ((System.Windows.Forms.Control)control).Left = left;

        internal static void SetTop(Object control, int top) => ((System.Windows.Forms.Control)control).Top = top;

        internal static int FindLastIndex(Object text, char value) => ((string)text).LastIndexOf(value);

        internal static object RemoveFrom(object text, int startIndex) => ((string)text).Remove(startIndex);

        internal static object LoadStringResource(int id) => ResourceLookup.StringResources.GetString(id);

        internal static object ConcatStrings(object first, object second) => string.Concat((string)first, (string)second);

        internal static void StopTimer(Object timer) => ((System.Windows.Forms.Timer)timer).Stop();

        internal static void CloseForm(Object form) => ((System.Windows.Forms.Form)form).Close();

        internal static object ToLowerCase(object text) => ((string)text).ToLower();

        internal static object ReplaceText(object text, object oldValue, object newValue) => ((string)text).Replace((string)oldValue, (string)newValue);

        internal static int IndexOfChar(object text, char value) => ((string)text).IndexOf(value);

        internal static object SubstringFrom(object text, int startIndex) => ((string)text).Substring(startIndex);

        internal static bool AreEqual(object first, object second) => (string)first == (string)second;

        internal static void DisposeObject(object value) => ((System.IDisposable)value).Dispose();

        internal static void SuspendControlLayout(object control) => ((System.Windows.Forms.Control)control).SuspendLayout();

        internal static void SetTimerInterval(Object timer, int interval) => ((System.Windows.Forms.Timer)timer).Interval = interval;

        internal static void AddTickHandler(object timer, object handler) => ((System.Windows.Forms.Timer)timer).Tick += (System.EventHandler)handler;

        internal static void SetAutoScaleDimensions(object control, System.Drawing.SizeF dimensions) => ((System.Windows.Forms.ContainerControl)control).AutoScaleDimensions = dimensions;

        internal static void SetAutoScaleMode(object control, System.Windows.Forms.AutoScaleMode mode) => ((System.Windows.Forms.ContainerControl)control).AutoScaleMode = mode;

        internal static void SetClientSize(object form, System.Drawing.Size size) => ((System.Windows.Forms.Form)form).ClientSize = size;

        internal static void SetControlName(object control, object name) => ((System.Windows.Forms.Control)control).Name = (string)name;

        internal static void SetControlText(object control, object text) => ((System.Windows.Forms.Control)control).Text = (string)text;

        internal static void AddLoadHandler(object form, object handler) => ((System.Windows.Forms.Form)form).Load += (System.EventHandler)handler;

        internal static void ResumeControlLayout(object control, bool performLayout) => ((System.Windows.Forms.Control)control).ResumeLayout(performLayout);
    }
}

/*
 * Waits in an off-screen form until a chosen document becomes active in the host application, then
 * saves ModelDoc as an assembly file. The constructor starts a one-second timer that drives
 * FullPathCheck, which reads ModelDoc, ExpectedTitle, AlternateTitle and DocumentPath from the
 * third tick on. When the active title matches ExpectedTitle, ModelDoc is saved silently at
 * DocumentPath with an .SLDASM extension and then closed. A match on AlternateTitle ends the wait
 * without saving. The form closes itself after either match or after twenty-one ticks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace DocumentExport
{
    internal class DocumentSaveForm : Form
    {
        /// <summary>
        /// Document that is saved and closed on an ExpectedTitle match; when null, a match only
        /// closes the form.
        /// </summary>
        internal ModelDoc2 ModelDoc;
        internal string ExpectedTitle = "";
        internal string AlternateTitle = "";
        internal string LastPath = "";
        /// <summary>
        /// Supplies the folder and file name for the save; only the text after its last dot is
        /// swapped, so C:\Parts\Box.sldprt becomes C:\Parts\Box.SLDASM.
        /// </summary>
        internal string DocumentPath = "";
        private int tickCount;
        private IContainer components;
        private Timer timer;

        internal DocumentSaveForm()
        {
            InitializeComponent();
            timer.Enabled = true;
            timer.Start();
            //Keep the form off screen
            Left = -200;
            Top = -100;
        }

        private void DocumentSaveForm_Load(object sender, EventArgs e)
        {
        }

        private void FullPathCheck(object sender, EventArgs e)
        {
            tickCount++;
            // With the 1000 ms interval, the first two ticks are skipped, so checking begins about
            // three seconds after construction.
            if (tickCount < 3)
            {
                return;
            }

            ModelDoc2 ActiveDocument = (ModelDoc2)ZalneVel.SwAddin513.iswapp2.ActiveDoc;
            if (ActiveDocument == null)
            {
                return;
            }

            // While another document is active the timer keeps polling, until tick 20.
            if (TitlesMatch(ActiveDocument.GetTitle(), ExpectedTitle))
            {
                if (ModelDoc != null)
                {
                    //Get Path and append the assembly extension
                    string docPath = DocumentPath.Remove(DocumentPath.LastIndexOf('.')) + ".SLDASM";
                    int lErrors = 0;
                    int lWarnings = 0;
                    ModelDocExtension swExt = ModelDoc.Extension;

                    swExt.SaveAs(docPath, (int)swSaveAsVersion_e.swSaveAsCurrentVersion, (int)swSaveAsOptions_e.swSaveAsOptions_Silent, null, ref lErrors, ref lWarnings);
                    ZalneVel.SwAddin513.iswapp2.CloseDoc(ModelDoc.GetPathName());
                }
                timer.Stop(); Close();
            }
            else if (TitlesMatch(ActiveDocument.GetTitle(), AlternateTitle))
            {
                timer.Stop(); Close();
            }

            // The 21st tick closes the form whatever the active document is, so it waits about 21
            // seconds at most.
            if (tickCount > 20)
            {
                timer.Stop(); Close();
            }
        }

        private bool TitlesMatch(string filename, string title)
        {
            filename = filename.ToLower();
            title = title.ToLower();

            // Case and separators are dropped before comparing, so C:/A/b.SLDPRT and c:\a\b.sldprt
            // both become cab.sldprt and match.
            filename = filename.Replace("\\", "").Replace("/", "").Replace(":", "");
            title = title.Replace("\\", "").Replace("/", "").Replace(":", "");

            if (filename.IndexOf('\\') != -1) { filename = filename.Substring(filename.LastIndexOf('\\') + 1); }
            if (title.IndexOf('\\') != -1) { title = title.Substring(title.LastIndexOf('\\') + 1); }

            return filename == title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            timer = new Timer(components);
            SuspendLayout();
            // 
            // timer
            // 
            timer.Interval = 1000;
            timer.Tick += new EventHandler(FullPathCheck);
            // 
            // DocumentSaveForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(251, 37);
            Name = "Update";
            Text = "Update";
            Load += new EventHandler(DocumentSaveForm_Load);
            ResumeLayout(false);
        }
    }
}

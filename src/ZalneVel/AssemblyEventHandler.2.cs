/*
 * Carries a drawing that belongs to a document along to the document's new name on save-as, and
 * attaches event handlers to components once they are resolved. doc_FileSaveAsNotify2 records the
 * old path before the save. doc_FileSaveAsNotify then decides from a remembered answer or a dialog
 * whether the drawing is carried, and may open it. doc_FileSavePostNotify saves or copies that
 * drawing under the new name and repoints its reference. The three steps share state through
 * static AuthorPropertyWriter fields and the originalParentDoc field, so they depend on running in
 * that order.
 */
namespace ZalneVel
{
    using ErrorReporter;
    using OptionsDialogs;
    using ResourceLookup;
    using SettingsStore;
    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;
    using SolidWorksCustomProperties;
    using StatusLogging;
    using System;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// All handlers return 0 whatever they did; their results go through shared state and side
    /// effects, not through the return value.
    /// </summary>
    public class AssemblyEventHandler : DocumentEventHandler
    {
        public AssemblyDoc doc;
        public SwAddin513 swAddin;
        /// <summary>
        /// Holds the drawing opened by doc_FileSaveAsNotify so doc_FileSavePostNotify can reuse it
        /// when its path matches the old drawing name; it is set back to null once that drawing has
        /// been saved under the new name and closed.
        /// </summary>
        private ModelDoc2 originalParentDoc;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int doc_FileSaveAsNotify2(string FileName)
        {
            try
            {
                // flag stays true for a name without a backslash or for a file that does not exist
                // yet. In that case the old path and name are cleared, and doc_FileSaveAsNotify
                // takes its branch that only writes the author.
                bool flag = true;
                if (FileName.IndexOf('\\') != -1 && File.Exists(FileName))
                {
                    flag = false;
                }
                // NewFileName is cleared so a name left from an earlier save-as does not stay
                // behind before doc_FileSaveAsNotify sets it again.
                AuthorPropertyWriter.NewFileName = "";
                if (flag)
                {
                    AuthorPropertyWriter.OldFilePath = "";
                    AuthorPropertyWriter.OldFileName = "";
                }
                else
                {
                    AuthorPropertyWriter.OldFilePath = FileName;
                    AuthorPropertyWriter.OldFileName = FileName;
                    if (AuthorPropertyWriter.OldFileName.IndexOf('\\') != -1)
                    {
                        // OldFilePath keeps the full path, while OldFileName keeps only the part
                        // after the last backslash; for example, C:\w\box.xyz leaves box.xyz.
                        AuthorPropertyWriter.OldFileName = AuthorPropertyWriter.OldFileName.Substring(AuthorPropertyWriter.OldFileName.LastIndexOf('\\') + 1);
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int doc_FileSaveAsNotify(string FileName)
        {
            AuthorPropertyWriter.NewFileName = FileName;
            // Only the part after the last backslash is kept, the same way as for OldFileName.
            if (AuthorPropertyWriter.NewFileName.IndexOf('\\') != -1)
            {
                AuthorPropertyWriter.NewFileName = AuthorPropertyWriter.NewFileName.Substring(AuthorPropertyWriter.NewFileName.LastIndexOf('\\') + 1);
            }
            try
            {
                // An empty OldFileName means no existing file was found before the save, so there
                // is no drawing to carry. The author is written to the active document only when
                // that setting is on.
                if (AuthorPropertyWriter.OldFileName.Length == 0)
                {
                    if (AppSettingsHelper.GetBoolSettingFour())
                    {
                        ModelDoc2 newDoc = (ModelDoc2)iSwApp.ActiveDoc;
                        AuthorPropertyWriter.WriteAuthor(newDoc);
                    }
                    return 0;
                }
                // The drawing name is the old path cut at its last dot plus a resource suffix, so
                // C:\w\box.xyz becomes C:\w\box followed by that suffix. A path without a dot
                // makes Remove(-1) throw, and the catch below turns that into a plain return.
                string FileName2 = AuthorPropertyWriter.OldFilePath.Remove(AuthorPropertyWriter.OldFilePath.LastIndexOf('.')) + (string)StringResources.GetString(6158);
                if (!File.Exists(FileName2))
                {
                    // Without a drawing next to the old file, CarryDrawing is cleared, and
                    // doc_FileSavePostNotify then does nothing.
                    AuthorPropertyWriter.CarryDrawing = false;
                    return 0;
                }
                // A new name without the resource suffix returns here and leaves CarryDrawing as
                // an earlier save set it.
                if (!AuthorPropertyWriter.NewFileName.ToLower().EndsWith((string)StringResources.GetString(6140)))
                {
                    return 0;
                }
                ModelDoc2 activeDoc = (ModelDoc2)iSwApp.ActiveDoc;
                // Answers 3 and 4 are remembered and skip the dialog on later saves: 3 carries the
                // drawing and 4 does not. Answers 1 and 2 show the dialog again, and values above
                // 4 leave CarryDrawing unchanged.
                if (AuthorPropertyWriter.SaveAsAnswer > 2)
                {
                    if (AuthorPropertyWriter.SaveAsAnswer == 3)
                    {
                        AuthorPropertyWriter.CarryDrawing = true;
                    }
                    else if (AuthorPropertyWriter.SaveAsAnswer == 4)
                    {
                        AuthorPropertyWriter.CarryDrawing = false;
                        return 0;
                    }
                }
                else
                {
                    // OK maps to 1 and Yes to 3, both of which carry the drawing. Cancel maps to 2
                    // and No to 4, both of which stop here. Any other result changes neither field
                    // and goes on.
                    OptionsForm dialog = new OptionsForm();
                    DialogResult result = dialog.ShowDialog();
                    dialog.Dispose();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        AuthorPropertyWriter.SaveAsAnswer = 1;
                        AuthorPropertyWriter.CarryDrawing = true;
                    }
                    else if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        AuthorPropertyWriter.SaveAsAnswer = 2;
                        AuthorPropertyWriter.CarryDrawing = false;
                        return 0;
                    }
                    else if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        AuthorPropertyWriter.SaveAsAnswer = 3;
                        AuthorPropertyWriter.CarryDrawing = true;
                    }
                    else if (result == System.Windows.Forms.DialogResult.No)
                    {
                        AuthorPropertyWriter.SaveAsAnswer = 4;
                        AuthorPropertyWriter.CarryDrawing = false;
                        return 0;
                    }
                }
                // This is closed and reset on every save-as, so a document from an earlier save is
                // never reused.
                CloseDrawing(ref this.originalParentDoc);
                // When defaultChoice is false, the drawing is opened silently as a drawing
                // document and kept for the post-save step. The saving document is then activated
                // again by its title so that it stays the active one.
                if (!OptionsForm.defaultChoice)
                {
                    int pError = 0;
                    int pWarnings = 0;
                    this.originalParentDoc = iSwApp.OpenDoc6(FileName2, 3, 1, "", ref pError, ref pWarnings);
                    iSwApp.ActivateDoc2(activeDoc.GetTitle(), false, ref pError);
                }
            }
            catch
            {
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int doc_FileSavePostNotify(int saveType, string FileName)
        {
            // The post-save step runs only when CarryDrawing is set, the saved name has the same
            // suffix checked before the save, the save type is 2, 3 or 4, and FileName matches the
            // name recorded before the save.
            if (!AuthorPropertyWriter.CarryDrawing)
            {
                return 0;
            }
            if (!FileName.ToLower().EndsWith((string)StringResources.GetString(6140)))
            {
                return 0;
            }
            try
            {
                if (saveType != 2 && saveType != 3 && saveType != 4)
                {
                    return 0;
                }
                if (!AuthorPropertyWriter.ArePathsEqual(FileName, AuthorPropertyWriter.NewFileName))
                {
                    return 0;
                }
                // The ending of the old path picks which drawing suffix is used for both the old
                // and the new drawing name. Both names are built by cutting at the last dot.
                bool isOtherType = AuthorPropertyWriter.OldFilePath.EndsWith((string)StringResources.GetString(6552));
                string NewExtention = (string)StringResources.GetString(6158);
                if (isOtherType)
                {
                    NewExtention = (string)StringResources.GetString(6430);
                }
                string OldFileName = AuthorPropertyWriter.OldFilePath.Remove(AuthorPropertyWriter.OldFilePath.LastIndexOf('.')) + NewExtention;
                string NewFileName = FileName.Remove(FileName.LastIndexOf('.')) + NewExtention;
                if (!File.Exists(OldFileName))
                {
                    return 0;
                }
                // An existing drawing under the new name is never overwritten. The user is told
                // and the drawing opened for this save is closed.
                if (File.Exists(NewFileName))
                {
                    MessageBox.Show((string)StringResources.GetString(6448) + Environment.NewLine + NewFileName, (string)StringResources.GetString(6482));
                    CloseDrawing(ref this.originalParentDoc);
                    return 0;
                }
                // When defaultChoice is true the drawing file is copied as it is; when it is false
                // the drawing is opened and saved under the new name.
                bool copyFile = OptionsForm.defaultChoice;
                if (!copyFile)
                {
                    int pError = 0;
                    int pWarnings = 0;
                    // A kept drawing with a different path is closed first, so only the drawing
                    // matching OldFileName is saved. If none is open, it is opened here.
                    if (this.originalParentDoc != null && this.originalParentDoc.GetPathName().ToLower() != OldFileName.ToLower())
                    {
                        CloseDrawing(ref this.originalParentDoc);
                    }
                    if (this.originalParentDoc == null)
                    {
                        this.originalParentDoc = iSwApp.OpenDoc6(OldFileName, 3, 1, "", ref pError, ref pWarnings);
                    }
                    if (this.originalParentDoc != null)
                    {
                        ModelDocExtension docExtension = this.originalParentDoc.Extension;
                        // After SaveAs, the drawing is closed and ReplaceReferencedDocument points
                        // the new drawing from the old model path to the new model file name.
                        // Clearing the field keeps a later save from reusing the closed document.
                        docExtension.SaveAs(NewFileName, 0, 1, null, ref pError, ref pWarnings);
                        SwAddin513.iswapp2.CloseDoc(this.originalParentDoc.GetPathName());
                        iSwApp.ReplaceReferencedDocument(NewFileName, AuthorPropertyWriter.OldFilePath, AuthorPropertyWriter.NewFileName);
                        this.originalParentDoc = null;
                    }
                    else
                    {
                        // If the drawing could not be opened, the file copy below is used instead.
                        copyFile = true;
                    }
                }
                if (copyFile)
                {
                    // File.Copy may overwrite, but an existing target already returned above. The
                    // reference is replaced only once the copy is seen on disk; otherwise a status
                    // line is logged.
                    File.Copy(OldFileName, NewFileName, true);
                    if (File.Exists(NewFileName))
                    {
                        iSwApp.ReplaceReferencedDocument(NewFileName, AuthorPropertyWriter.OldFilePath, AuthorPropertyWriter.NewFileName);
                    }
                    else
                    {
                        StatusLogger.AddLine(StringResources.GetString(6506));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only with debug on; otherwise they are dropped and 0 is still
                // returned.
                if (AppSettingsHelper.GetDebugEnabled())
                {
                    Logger.Write((string)StringResources.GetString(6524) + ex.Message);
                }
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int OnDestroy()
        {
            // Detaches this handler's event subscriptions when the document is destroyed.
            this.DetachEventHandlers();
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int OnNewSelection()
        {
            // Selection changes are received but ignored.
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentStateChange(object componentModel, short newCompState)
        {
            // The cast throws for an object that is not a ModelDoc2, while null passes through and
            // is skipped by the check below.
            ModelDoc2 doc = (ModelDoc2)componentModel;
            swComponentSuppressionState_e secompSupState = (swComponentSuppressionState_e)newCompState;
            switch (secompSupState)
            {
                case swComponentSuppressionState_e.swComponentFullyResolved:
                case swComponentSuppressionState_e.swComponentResolved:
                    // Only the two resolved states attach a handler, and the OpenDocs check keeps
                    // an already tracked document from getting a second one. Every other state
                    // does nothing.
                    if ((doc != null) && !this.swAddin.OpenDocs.Contains(doc))
                    {
                        this.swAddin.AttachModelDocEventHandler(doc);
                    }
                    break;
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentStateChange(object componentModel)
        {
            // This overload has no state of its own, so it passes the fixed value 3 on every call.
            this.ComponentStateChange(componentModel, 3);
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentStateChangeNotify2(object componentModel, string CompName, short oldCompState, short newCompState)
        {
            // Only the new state is used; the old state and the component name are ignored.
            return this.ComponentStateChange(componentModel, newCompState);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentStateChangeNotify(object componentModel, short oldCompState, short newCompState)
        {
            // The old state is ignored; the result depends only on the new state.
            return this.ComponentStateChange(componentModel, newCompState);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentDisplayStateChangeNotify(object swObject)
        {
            Component2 component = (Component2)swObject;
            // The component's model document goes to the one-argument overload, and a null model
            // document is skipped there by the null check.
            ModelDoc2 modelDoc = (ModelDoc2)component.GetModelDoc();
            return this.ComponentStateChange(modelDoc);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ComponentVisualPropertiesChangeNotify(object swObject)
        {
            Component2 component = (Component2)swObject;
            // Handled the same way as a display state change.
            ModelDoc2 modelDoc = (ModelDoc2)component.GetModelDoc();
            return this.ComponentStateChange(modelDoc);
        }
    }
}

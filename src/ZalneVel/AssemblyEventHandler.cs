/*
 * Handles events of one assembly document: on a save-as it carries the drawing that shares the
 * assembly's base name over to the new name, and it hooks event handling onto components as they
 * become resolved. The three save handlers run in order and share state through static fields on
 * DocumentPropertyUpdater and the instance field drawing. doc_FileSaveAsNotify2 records the old
 * path. doc_FileSaveAsNotify records the new name, asks the user or uses a remembered answer, sets
 * CarryDrawing, and may open the drawing silently. doc_FileSavePostNotify then saves that drawing
 * under the new name, or copies the file on disk, and repoints its reference to the new assembly
 * name.
 */
using SolidWorks.Interop.sldworks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SolidWorks.Interop.swconst;
using System.IO;
using DocumentProperties;
using ConfigStore;
using ConfirmationDialogs;
using WindowLogger;

namespace ZalneVel
{
    /// <summary>
    /// Each handler subscribed in AttachEventHandlers must be removed in DetachEventHandlers with
    /// the same delegate, so the two lists have to be changed together.
    /// </summary>
    public class AssemblyEventHandler : DocumentEventHandler
    {
        /// <summary>
        /// The same object passed to the constructor, viewed as an AssemblyDoc so that the assembly
        /// events can be reached.
        /// </summary>
        public AssemblyDoc doc;
        /// <summary>
        /// Used by ComponentStateChange to check OpenDocs and to attach handlers to component
        /// models.
        /// </summary>
        public SwAddin513 swAddin;

        /// <summary>
        /// The drawing opened silently during a save-as and held until doc_FileSavePostNotify saves
        /// or closes it. It is null when no drawing is held.
        /// </summary>
        ModelDoc2 drawing;

        public AssemblyEventHandler(ModelDoc2 modDoc, SwAddin513 addin) : base(modDoc, addin)
        {
            // The cast throws InvalidCastException if modDoc is not an assembly, so the handler
            // cannot be built for other document types.
            doc = (AssemblyDoc)modDoc;
            swAddin = addin;
        }

        /// <summary>
        /// Subscribes all nine handlers and reports success unconditionally.
        /// </summary>
        public override bool AttachEventHandlers()
        {
            doc.FileSaveAsNotify2 += doc_FileSaveAsNotify2;
            doc.FileSaveAsNotify += doc_FileSaveAsNotify;
            doc.FileSavePostNotify += doc_FileSavePostNotify;
            doc.DestroyNotify += OnDestroy;
            doc.NewSelectionNotify += OnNewSelection;
            doc.ComponentStateChangeNotify2 += ComponentStateChangeNotify2;
            doc.ComponentStateChangeNotify += ComponentStateChangeNotify;
            doc.ComponentDisplayStateChangeNotify += ComponentDisplayStateChangeNotify;
            doc.ComponentVisualPropertiesChangeNotify += ComponentVisualPropertiesChangeNotify;
            return true;
        }

        /// <summary>
        /// Removes the nine handlers added above and then lets the base class do its own cleanup,
        /// returning its result.
        /// </summary>
        public override bool DetachEventHandlers()
        {
            doc.FileSaveAsNotify2 -= doc_FileSaveAsNotify2;
            doc.FileSaveAsNotify -= doc_FileSaveAsNotify;
            doc.FileSavePostNotify -= doc_FileSavePostNotify;
            doc.DestroyNotify -= OnDestroy;
            doc.NewSelectionNotify -= OnNewSelection;
            doc.ComponentStateChangeNotify2 -= ComponentStateChangeNotify2;
            doc.ComponentStateChangeNotify -= ComponentStateChangeNotify;
            doc.ComponentDisplayStateChangeNotify -= ComponentDisplayStateChangeNotify;
            doc.ComponentVisualPropertiesChangeNotify -= ComponentVisualPropertiesChangeNotify;
            return base.DetachEventHandlers();
        }

        /// <summary>
        /// Records the document's current path before a save-as. FileSaveAsNotify and
        /// doc_FileSavePostNotify read OldFilePath and OldFileName from here, so this must have
        /// run first in the same save-as.
        /// </summary>
        public int doc_FileSaveAsNotify2(string FileName)
        {
            // Any exception, such as a null FileName, is swallowed. The static fields then keep
            // whatever values they held before.
            try
            {
                // Only a full path (one containing a backslash) that exists on disk counts as an
                // existing file. A bare title such as "Assem1" stays new.
                bool isNewFile = true;

                if (FileName.IndexOf('\\') != -1)
                {
                    if (File.Exists(FileName))
                    {
                        isNewFile = false;
                    }
                }

                // Cleared so that a name left over from an earlier save-as is not used.
                // doc_FileSaveAsNotify sets it again.
                DocumentPropertyUpdater.NewFileName = "";

                if (isNewFile)
                {
                    DocumentPropertyUpdater.OldFilePath = "";
                    DocumentPropertyUpdater.OldFileName = "";
                }
                else
                {
                    DocumentPropertyUpdater.OldFilePath = FileName;
                    DocumentPropertyUpdater.OldFileName = FileName;

                    if (DocumentPropertyUpdater.OldFileName.IndexOf('\\') != -1)
                    {
                        // Keeps only the part after the last backslash, e.g. "C:\Jobs\Frame.a"
                        // gives "Frame.a", while OldFilePath keeps the full path.
                        DocumentPropertyUpdater.OldFileName = DocumentPropertyUpdater.OldFileName.Substring(DocumentPropertyUpdater.OldFileName.LastIndexOf('\\') + 1);
                    }
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Fires with the target name of the save-as and decides whether the drawing is carried.
        /// </summary>
        public int doc_FileSaveAsNotify(string FileName)
        {
            ModelDoc2 thisModel;
            string newFile;

            // Stored as a bare file name. doc_FileSavePostNotify compares the saved path against
            // it through IsSameFileName.
            DocumentPropertyUpdater.NewFileName = FileName;

            if (DocumentPropertyUpdater.NewFileName.IndexOf('\\') != -1)
            {
                DocumentPropertyUpdater.NewFileName = DocumentPropertyUpdater.NewFileName.Substring(DocumentPropertyUpdater.NewFileName.LastIndexOf('\\') + 1);
            }

            try
            {
                // An empty OldFileName means the document had no file on disk yet, so there is
                // nothing to copy.
                if (DocumentPropertyUpdater.OldFileName.Length == 0)
                {
                    // For a document that was never on disk, the only work is applying the author
                    // property, and only when the property-manager setting is on.
                    if (AppSettings.GetShowPropertyManager())
                    {
                        thisModel = (ModelDoc2)iSwApp.ActiveDoc;
                        DocumentPropertyUpdater.ApplyAuthorProperty(thisModel);
                    }
                    return 0;
                }

                // The drawing path is the old path with everything from its last '.' replaced by
                // resource 1066, e.g. "C:\Jobs\Frame.a" becomes "C:\Jobs\Frame" plus that suffix.
                // A path without a '.' makes Remove throw, and the catch ends the handler with
                // CarryDrawing unchanged.
                newFile = DocumentPropertyUpdater.OldFilePath.Remove(DocumentPropertyUpdater.OldFilePath.LastIndexOf('.')) + GetResourceString(1066);
                if (!File.Exists(newFile))
                {
                    // Clearing CarryDrawing makes doc_FileSavePostNotify return early.
                    DocumentPropertyUpdater.CarryDrawing = false;
                    return 0;
                }

                // The lowered new name must end with resource 1048. Returning here leaves
                // CarryDrawing at its previous value.
                if (!DocumentPropertyUpdater.NewFileName.ToLower().EndsWith(GetResourceString(1048)))
                {
                    return 0;
                }

                // Captured before any drawing is opened so the assembly can be activated again
                // afterwards.
                thisModel = (ModelDoc2)iSwApp.ActiveDoc;

                // SaveAsAnswer 3 and 4 are remembered answers that skip the dialog. After 1 (OK) or
                // 2 (Cancel) the dialog is shown again on the next save-as.
                if (DocumentPropertyUpdater.SaveAsAnswer > 2)
                {
                    // Answer 3 carries the drawing without asking.
                    if (DocumentPropertyUpdater.SaveAsAnswer == 3)
                    {
                        DocumentPropertyUpdater.CarryDrawing = true;
                    }
                    else if (DocumentPropertyUpdater.SaveAsAnswer == 4)
                    {
                        DocumentPropertyUpdater.CarryDrawing = false;
                        return 0;
                    }
                }
                else
                {
                    // OK and Yes carry the drawing, while Cancel and No skip it. Only Yes and No
                    // are remembered. Any other result changes neither field and falls through to
                    // the open below.
                    ConfirmDialog dialog = new ConfirmDialog();
                    DialogResult MsgResult = dialog.ShowDialog();
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // disposed here.
                    dialog.Dispose();

                    if (MsgResult == DialogResult.OK)
                    {
                        DocumentPropertyUpdater.SaveAsAnswer = 1;
                        DocumentPropertyUpdater.CarryDrawing = true;
                    }
                    else if (MsgResult == DialogResult.Cancel)
                    {
                        DocumentPropertyUpdater.SaveAsAnswer = 2;
                        DocumentPropertyUpdater.CarryDrawing = false;
                        return 0;
                    }
                    else if (MsgResult == DialogResult.Yes)
                    {
                        DocumentPropertyUpdater.SaveAsAnswer = 3;
                        DocumentPropertyUpdater.CarryDrawing = true;
                    }
                    else if (MsgResult == DialogResult.No)
                    {
                        DocumentPropertyUpdater.SaveAsAnswer = 4;
                        DocumentPropertyUpdater.CarryDrawing = false;
                        return 0;
                    }
                }

                // Closed and cleared so doc_FileSavePostNotify does not reuse a document from an
                // earlier save.
                CloseDrawing(ref drawing);

                // With model sync on, no drawing is opened here. doc_FileSavePostNotify then
                // copies the file on disk instead.
                if (AppSettings.GetModelSync())
                {
                    return 0;
                }

                int Errors = 0;
                int Warnings = 0;

                // Opened silently and kept in drawing. doc_FileSavePostNotify reuses it only if
                // its path still matches the drawing it needs.
                drawing = iSwApp.OpenDoc6(newFile, (int)swDocumentTypes_e.swDocDRAWING, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref Errors, ref Warnings);
                // Opening a document can change the active window, so the assembly is activated
                // again by its title.
                iSwApp.ActivateDoc2(thisModel.GetTitle(), false, ref Errors);
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Runs after the save completes and does the actual carry of the drawing.
        /// </summary>
        public int doc_FileSavePostNotify(int saveType, string FileName)
        {
            string newFile;
            string oldFile;
            string extension;
            bool useAlternateExtension;
            bool copyFile;
            int Errors = 0;
            int Warnings = 0;
            ModelDocExtension thisModelEx;

            // Runs only after FileSaveAsNotify set CarryDrawing, either from the user's answer or
            // from a remembered one.
            if (DocumentPropertyUpdater.CarryDrawing == false)
            {
                return 0;
            }

            // Repeats the suffix check of doc_FileSaveAsNotify on the path that was actually
            // saved.
            if (!FileName.ToLower().EndsWith(GetResourceString(1048)))
            {
                return 0;
            }

            try
            {
                // Only the three save-as kinds are handled. A plain save falls through and returns
                // 0.
                if (saveType == (int)swFileSaveTypes_e.swFileSaveAs || saveType == (int)swFileSaveTypes_e.swFileSaveAsCopy || saveType == (int)swFileSaveTypes_e.swFileSaveAsCopyAndOpen)
                {
                    // Matches this save against the name recorded in doc_FileSaveAsNotify, so a
                    // different save-as does not take the drawing.
                    if (DocumentPropertyUpdater.IsSameFileName(FileName, DocumentPropertyUpdater.NewFileName))
                    {
                        // If the old path ends with resource 2576, suffix 2454 is used for both
                        // drawing paths instead of 1066.
                        useAlternateExtension = DocumentPropertyUpdater.OldFilePath.EndsWith(GetResourceString(2576));

                        extension = GetResourceString(1066);
                        if (useAlternateExtension)
                        {
                            extension = GetResourceString(2454);
                        }

                        // E.g. OldFilePath "C:\Jobs\Frame.a" and FileName "D:\Out\Frame2.a" give
                        // oldFile "C:\Jobs\Frame" and newFile "D:\Out\Frame2", each followed by
                        // the chosen suffix.
                        oldFile = DocumentPropertyUpdater.OldFilePath.Remove(DocumentPropertyUpdater.OldFilePath.LastIndexOf('.')) + extension;
                        newFile = FileName.Remove(FileName.LastIndexOf('.')) + extension;

                        if (!File.Exists(oldFile))
                        {
                            return 0;
                        }

                        // An existing target is never overwritten. The user is told, the document
                        // opened for this save is closed, and nothing is copied.
                        if (File.Exists(newFile))
                        {
                            MessageBox.Show(GetResourceString(2472) + Environment.NewLine + newFile, GetResourceString(2506));
                            CloseDrawing(ref drawing);
                            return 0;
                        }

                        // Model sync selects a plain file copy. Otherwise the drawing is saved
                        // through the application.
                        copyFile = AppSettings.GetModelSync();

                        if (!copyFile)
                        {
                            // The path check ignores case, so a document for a different file is
                            // closed and dropped.
                            if (drawing != null && drawing.GetPathName().ToLower() != oldFile.ToLower())
                            {
                                CloseDrawing(ref drawing);
                            }

                            if (drawing == null)
                            {
                                // Opened here only when doc_FileSavePostNotify had no matching
                                // drawing from the pre-save step.
                                drawing = iSwApp.OpenDoc6(oldFile, (int)swDocumentTypes_e.swDocDRAWING, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref Errors, ref Warnings);
                            }

                            // If the drawing cannot be opened, the code falls back to the file
                            // copy below.
                            if (drawing == null)
                            {
                                copyFile = true;
                            }
                            else
                            {
                                thisModelEx = drawing.Extension;
                                // Writes the open drawing as newFile in the current format and
                                // closes it by the path it then reports. ReplaceReferencedDocument
                                // then changes newFile's reference from OldFilePath to
                                // NewFileName, the bare file name.
                                thisModelEx.SaveAs(newFile, (int)swSaveAsVersion_e.swSaveAsCurrentVersion, (int)swSaveAsOptions_e.swSaveAsOptions_Silent, null, ref Errors, ref Warnings);
                                SwAddin513.iswapp2.CloseDoc(drawing.GetPathName());
                                iSwApp.ReplaceReferencedDocument(newFile, DocumentPropertyUpdater.OldFilePath, DocumentPropertyUpdater.NewFileName);
                                // Cleared so that later events do not use a document that has been
                                // closed.
                                drawing = null;
                            }
                        }

                        if (copyFile)
                        {
                            // The overwrite flag is set, although newFile was found absent above.
                            File.Copy(oldFile, newFile, true);

                            if (File.Exists(newFile))
                            {
                                iSwApp.ReplaceReferencedDocument(newFile, DocumentPropertyUpdater.OldFilePath, DocumentPropertyUpdater.NewFileName);
                            }
                            else
                            {
                                // The copy did not produce the file, so the failure is only
                                // written to the log.
                                WindowTextLauncher.AppendLogLine(GetResourceString(2530));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown only when debug is enabled. Otherwise they are dropped and
                // the handler returns 0.
                if (AppSettings.GetDebugEnabled())
                {
                    WindowTextLauncher.LaunchMessage(GetResourceString(2548) + ex.Message);
                }
            }

            return 0;
        }

        public int OnDestroy()
        {
            // Unsubscribes all handlers when the assembly is destroyed, so they stop receiving its
            // events.
            this.DetachEventHandlers();
            return 0;
        }

        public int OnNewSelection()
        {
            return 0;
        }

        /// <summary>
        /// A component model that becomes resolved or fully resolved gets a handler through the
        /// add-in, unless OpenDocs already contains it. All other states are ignored. A null model
        /// is skipped.
        /// </summary>
        public int ComponentStateChange(object componentModel, short newCompState)
        {
            ModelDoc2 componentDoc = (ModelDoc2)componentModel;
            swComponentSuppressionState_e newSuppressionState = (swComponentSuppressionState_e)newCompState;

            switch (newSuppressionState)
            {
                case swComponentSuppressionState_e.swComponentResolved:
                case swComponentSuppressionState_e.swComponentFullyResolved:
                    if (componentDoc != null && !swAddin.OpenDocs.Contains(componentDoc))
                    {
                        swAddin.AttachModelDocEventHandler(componentDoc);
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Treats the component as resolved, so the display and visual-property events below still
        /// reach the attach check.
        /// </summary>
        public int ComponentStateChange(object componentModel)
        {
            return this.ComponentStateChange(componentModel, (short)swComponentSuppressionState_e.swComponentResolved);
        }

        public int ComponentStateChangeNotify2(object componentModel, string CompName, short oldCompState, short newCompState)
        {
            // The old state and the component name are not used, only the new state.
            return this.ComponentStateChange(componentModel, newCompState);
        }

        public int ComponentStateChangeNotify(object componentModel, short oldCompState, short newCompState)
        {
            // Same routing as ComponentStateChangeNotify2, without the component name.
            return this.ComponentStateChange(componentModel, newCompState);
        }

        public int ComponentDisplayStateChangeNotify(object swObject)
        {
            Component2 swComponent = (Component2)swObject;
            // A null result from GetModelDoc passes through and is skipped by
            // ComponentStateChange's null check.
            ModelDoc2 swModel = (ModelDoc2)swComponent.GetModelDoc();
            return this.ComponentStateChange(swModel);
        }

        public int ComponentVisualPropertiesChangeNotify(object swObject)
        {

                Component2 swComponent = (Component2)swObject;
                ModelDoc2 swModel = (ModelDoc2)swComponent.GetModelDoc();
                return this.ComponentStateChange(swModel);

        }

        private static string GetResourceString(int id)
        {
            // Looks up a resource string by numeric id. All messages and file suffixes in this
            // class come through this method.
            return ResourceLookup.StringResources.GetString(id);
        }

    }   //EO_Class

}

/*
 * Carries a part's drawing along when the part is saved under a new name. doc_FileSaveAsNotify2
 * records the old part path, doc_FileSaveAsNotify records the new name, asks whether to carry the
 * drawing and may open the old drawing silently, and doc_FileSavePostNotify saves or copies that
 * drawing beside the new part and repoints its reference. The three handlers share state only
 * through static DocumentPropertyUpdater fields and the drawing field, so they depend on being
 * called in that order. The user's dialog answer can be remembered across saves, so later saves
 * skip the prompt.
 */
using System;
using System.IO;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using SolidWorksTools;
using System.Windows.Forms;
using ConfigStore;
using ConfirmationDialogs;
using DocumentProperties;
using WindowLogger;

namespace ZalneVel
{
    public class PartEventHandler : DocumentEventHandler
    {
        /// <summary>
        /// Holds the document cast to PartDoc; the constructor's cast throws InvalidCastException
        /// when the document is not a part.
        /// </summary>
        PartDoc swPart;
        /// <summary>
        /// Handle to the old drawing opened during save-as. It is reused in doc_FileSavePostNotify,
        /// then closed or set to null once that drawing has been written.
        /// </summary>
        ModelDoc2 drawing;

        public PartEventHandler(ModelDoc2 modDoc, SwAddin513 addin) : base(modDoc, addin)
        {
            swPart = (PartDoc)modDoc;
        }

        /// <summary>
        /// Subscribes every handler below to the part's events and always reports success.
        /// </summary>
        public override bool AttachEventHandlers()
        {
            swPart.FileSaveAsNotify2 += doc_FileSaveAsNotify2;
            swPart.FileSaveAsNotify += doc_FileSaveAsNotify;
            swPart.FileSavePostNotify += doc_FileSavePostNotify;
            swPart.ChangeCustomPropertyNotify += doc_ChangeCustomPropertyNotify;
            swPart.DestroyNotify += OnDestroy;
            swPart.NewSelectionNotify += OnNewSelection;
            return true;
        }

        /// <summary>
        /// Removes the same six subscriptions before running the base class detach, whose result is
        /// returned.
        /// </summary>
        public override bool DetachEventHandlers()
        {
            swPart.FileSaveAsNotify2 -= doc_FileSaveAsNotify2;
            swPart.FileSaveAsNotify -= doc_FileSaveAsNotify;
            swPart.FileSavePostNotify -= doc_FileSavePostNotify;
            swPart.ChangeCustomPropertyNotify -= doc_ChangeCustomPropertyNotify;
            swPart.DestroyNotify -= OnDestroy;
            swPart.NewSelectionNotify -= OnNewSelection;
            return base.DetachEventHandlers();
        }

        /// <summary>
        /// Takes no action on custom property changes.
        /// </summary>
        public int doc_ChangeCustomPropertyNotify(string propName, string Configuration, string oldValue, string NewValue, int valueType)
        {
            return 0;
        }

        public int doc_FileSaveAsNotify2(string FileName)
        {
            try
            {
                // A name without a backslash counts as no path, as does a path whose file does not
                // exist, such as an unsaved new part; either way the old-name fields are cleared.
                bool found = FileName.IndexOf('\\') != -1 && File.Exists(FileName);
                // Clears the new name so that a value left from an earlier save cannot match in
                // doc_FileSavePostNotify before doc_FileSaveAsNotify sets it again.
                DocumentPropertyUpdater.NewFileName = "";
                if (found)
                {
                    DocumentPropertyUpdater.OldFilePath = FileName;

                    // Keeps only the part after the last backslash, e.g. "C:\a\b.sldprt" gives
                    // "b.sldprt".
                    DocumentPropertyUpdater.OldFileName = FileName.Substring(FileName.LastIndexOf('\\') + 1);
                }
                else
                {
                    DocumentPropertyUpdater.OldFilePath = "";
                    DocumentPropertyUpdater.OldFileName = "";
                }
            }
            catch { }
            return 0;
        }
        public int doc_FileSaveAsNotify(string FileName)
        {
            // Stores the bare file name; "D:\q\shaft2.sldprt" becomes "shaft2.sldprt", and a name
            // without a backslash is stored unchanged.
            if (FileName.IndexOf('\\') != -1)
            {
                DocumentPropertyUpdater.NewFileName = FileName;
                DocumentPropertyUpdater.NewFileName = DocumentPropertyUpdater.NewFileName.Substring(DocumentPropertyUpdater.NewFileName.LastIndexOf('\\') + 1);

            }
            else
            {

                DocumentPropertyUpdater.NewFileName = FileName;

            }

            try
            {

                // OldFileName is non-empty only when doc_FileSaveAsNotify2 found an existing
                // source file, so a first save of a new part goes to the author-property branch
                // instead.
                if (DocumentPropertyUpdater.OldFileName.Length > 0)
                {
                    // Expects the drawing beside the old part with the same base name, e.g.
                    // "C:\a\b.SLDPRT" gives "C:\a\b.slddrw".
                    string sourceFile = DocumentPropertyUpdater.OldFilePath.Remove(DocumentPropertyUpdater.OldFilePath.LastIndexOf('.')) + ".slddrw";

                    if (!File.Exists(sourceFile))
                    {
                        DocumentPropertyUpdater.CarryDrawing = false;
                        return 0;
                    }

                    if (!DocumentPropertyUpdater.NewFileName.ToLower().EndsWith(".sldprt"))
                    {
                        return 0;
                    }

                    // Captures the active part before the drawing is opened, so that the part can
                    // be reactivated afterwards.
                    ModelDoc2 activeDoc = (ModelDoc2)iSwApp.ActiveDoc;

                    // Only answers 3 and 4 are remembered; 3 carries the drawing and 4 skips it
                    // without a prompt. Answers 1 and 2 apply to the current save only, so the
                    // dialog is shown again next time.
                    if (DocumentPropertyUpdater.SaveAsAnswer > 2)
                    {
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
                        ConfirmDialog dialog = new ConfirmDialog();
                        DialogResult answer;
                        answer = dialog.ShowDialog();
                        dialog.Dispose();
                        if (answer == System.Windows.Forms.DialogResult.OK)
                        {
                            DocumentPropertyUpdater.SaveAsAnswer = 1;
                            DocumentPropertyUpdater.CarryDrawing = true;
                        }
                        else if (answer == System.Windows.Forms.DialogResult.Cancel)
                        {
                            DocumentPropertyUpdater.SaveAsAnswer = 2;
                            DocumentPropertyUpdater.CarryDrawing = false;
                            return 0;
                        }
                        else if (answer == System.Windows.Forms.DialogResult.Yes)
                        {
                            DocumentPropertyUpdater.SaveAsAnswer = 3;
                            DocumentPropertyUpdater.CarryDrawing = true;
                        }
                        else if (answer == System.Windows.Forms.DialogResult.No)
                        {
                            DocumentPropertyUpdater.SaveAsAnswer = 4;
                            DocumentPropertyUpdater.CarryDrawing = false;
                            return 0;
                        }
                    }

                    // A drawing still open from an earlier save-as is closed before it is dropped.
                    CloseDrawing(ref drawing);

                    // With model sync on, the drawing is not opened here; doc_FileSavePostNotify
                    // copies the file instead.
                    if (AppSettings.GetModelSync())
                    {
                        return 0;
                    }

                    int Errors = 0;

                    int Warnings = 0;

                    // Opens the old drawing silently and keeps the handle for
                    // doc_FileSavePostNotify, then reactivates the part.
                    drawing = iSwApp.OpenDoc6(sourceFile, (int)swDocumentTypes_e.swDocDRAWING, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref Errors, ref Warnings);
                    iSwApp.ActivateDoc2(activeDoc.GetTitle(), false, ref Errors);
                }
                else
                {
                    if (AppSettings.GetShowPropertyManager())
                    {
                        // Applies the author property only when the property-manager setting is
                        // enabled.
                        DocumentPropertyUpdater.ApplyAuthorProperty((ModelDoc2)iSwApp.ActiveDoc);
                    }
                }
            }
            catch (Exception)
            {

            }
            return 0;
        }


        /// <summary>
        /// Runs after the save and acts only when CarryDrawing was set and the saved file has a
        /// .sldprt extension in any case.
        /// </summary>
        public int doc_FileSavePostNotify(int saveType, string FileName)
        {
            if (!DocumentPropertyUpdater.CarryDrawing)
            {
                return 0;
            }

            if (!FileName.ToLower().EndsWith(".sldprt"))
            {
                return 0;
            }

            try
            {
                // Ordinary saves are ignored; only the three save-as kinds move the drawing.
                if (saveType == (int)swFileSaveTypes_e.swFileSaveAs
                    || saveType == (int)swFileSaveTypes_e.swFileSaveAsCopy
                    || saveType == (int)swFileSaveTypes_e.swFileSaveAsCopyAndOpen)
                {
                    // Proceeds only when the saved file matches the name recorded in
                    // doc_FileSaveAsNotify.
                    if (DocumentPropertyUpdater.IsSameFileName(FileName, DocumentPropertyUpdater.NewFileName))
                    {
                        string extension = ".slddrw";
                        // The drawing's extension follows the case of the old part's extension.
                        // E.g. for old "D:\p\shaft.SLDPRT" and saved "D:\q\shaft2.sldprt",
                        // oldDrawing is "D:\p\shaft.SLDDRW" and target is "D:\q\shaft2.SLDDRW".
                        if (DocumentPropertyUpdater.OldFilePath.EndsWith(".SLDPRT"))
                        {
                            extension = ".SLDDRW";
                        }

                        string oldDrawing = DocumentPropertyUpdater.OldFilePath.Remove(DocumentPropertyUpdater.OldFilePath.LastIndexOf('.')) + extension;
                        string target = FileName.Remove(FileName.LastIndexOf('.')) + extension;

                        if (!File.Exists(oldDrawing))
                        {
                            return 0;
                        }

                        // An existing drawing under the new name is never overwritten. The user is
                        // warned, the drawing opened for this save is closed, and nothing is changed.
                        if (File.Exists(target))
                        {
                            MessageBox.Show("找不到是否有无同名的零件：" + Environment.NewLine + target, "保存图纸");
                            CloseDrawing(ref drawing);
                            return 0;
                        }

                        // Model sync chooses a plain file copy over opening and re-saving the
                        // drawing.
                        bool copyOnly = AppSettings.GetModelSync();
                        if (!copyOnly)
                        {
                            int Errors = 0;
                            int Warnings = 0;

                            // A handle left from another file is closed and discarded, and the right
                            // drawing is opened instead.
                            if (drawing != null && drawing.GetPathName().ToLower() != oldDrawing.ToLower())
                            {
                                CloseDrawing(ref drawing);
                            }

                            if (drawing == null)
                            {
                                drawing = iSwApp.OpenDoc6(oldDrawing, (int)swDocumentTypes_e.swDocDRAWING, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref Errors, ref Warnings);
                            }

                            if (drawing != null)
                            {
                                ModelDocExtension modelExtension = drawing.Extension;
                                // Writes the drawing under the target name, closes it, and
                                // repoints the target drawing's reference from the old part path
                                // to the new name.
                                modelExtension.SaveAs(target, (int)swSaveAsVersion_e.swSaveAsCurrentVersion, (int)swSaveAsOptions_e.swSaveAsOptions_Silent, null, ref Errors, ref Warnings);
                                SwAddin513.iswapp2.CloseDoc(drawing.GetPathName());
                                iSwApp.ReplaceReferencedDocument(target, DocumentPropertyUpdater.OldFilePath, DocumentPropertyUpdater.NewFileName);
                                drawing = null;
                            }
                            else
                            {
                                // Falls back to a file copy when the drawing could not be opened.
                                copyOnly = true;
                            }
                        }

                        if (copyOnly)
                        {
                            // Overwriting is allowed here, but an existing target was already
                            // rejected above.
                            File.Copy(oldDrawing, target, true);
                            // The reference is replaced only when the copy is actually present;
                            // otherwise a log line is added.
                            if (File.Exists(target))
                            {
                                iSwApp.ReplaceReferencedDocument(target, DocumentPropertyUpdater.OldFilePath, DocumentPropertyUpdater.NewFileName);
                            }
                            else
                            {
                                WindowTextLauncher.AppendLogLine("复制图纸失败");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported only when debug output is enabled.
                if (AppSettings.GetDebugEnabled())
                {
                    WindowTextLauncher.LaunchMessage("保存图纸后报错:" + ex.Message);
                }
            }
            return 0;
        }

        public int OnDestroy()
        {
            // Runs the base class detach when the part is destroyed.
            base.DetachEventHandlers();
            return 0;
        }

        /// <summary>
        /// Takes no action on selection changes.
        /// </summary>
        public int OnNewSelection()
        {
            return 0;
        }
    }
}

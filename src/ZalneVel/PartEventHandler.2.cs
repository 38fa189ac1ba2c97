/*
 * Carries a drawing file that sits beside a part over to the part's new name when the part is
 * saved under another name. The drawing's path is the part path with its extension swapped for one
 * looked up from string resources. doc_FileSaveAsNotify2 records the old path and name in static
 * fields on AuthorPropertyWriter. doc_FileSaveAsNotify then stores the new name, decides from a
 * dialog or a stored answer whether to carry the drawing, and may open it into exportDoc.
 * doc_FileSavePostNotify reads that shared state to save or copy the drawing to the new name and
 * repoint its reference, so the three handlers must run in that order.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SettingsStore;
using SolidWorksCustomProperties;
using OptionsDialogs;
using StatusLogging;
using ErrorReporter;
using ResourceLookup;

namespace ZalneVel
{
	public class PartEventHandler : DocumentEventHandler
	{
		private PartDoc partDoc;

		/// <summary>
		/// Drawing opened before the save and used or closed after it; null when none is held.
		/// </summary>
		private ModelDoc2 exportDoc;

		public int doc_ChangeCustomPropertyNotify(string propName, string Configuration, string oldValue, string NewValue, int valueType)
		{
			return 0;
		}

		/// <summary>
		/// Any name without a backslash, or one not on disk, counts as a new file and blanks both
		/// old fields. That later makes doc_FileSaveAsNotify skip the drawing. Every exception is
		/// swallowed and every handler here returns 0.
		/// </summary>
		public int doc_FileSaveAsNotify2(string FileName)
		{
			try
			{
				bool notFound = true;
				if (FileName.IndexOf('\\') != -1 && File.Exists(FileName))
				{
					notFound = false;
				}
				AuthorPropertyWriter.NewFileName = "";
				if (notFound)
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
						// Keeps the part after the last backslash, e.g. C:\work\a.x gives a.x.
						AuthorPropertyWriter.OldFileName = AuthorPropertyWriter.OldFileName.Substring(AuthorPropertyWriter.OldFileName.LastIndexOf('\\') + 1);
					}
				}
			}
			catch
			{
			}
			return 0;
		}

		public int doc_FileSaveAsNotify(string FileName)
		{
			AuthorPropertyWriter.NewFileName = FileName;
			if (AuthorPropertyWriter.NewFileName.IndexOf('\\') != -1)
			{
				AuthorPropertyWriter.NewFileName = AuthorPropertyWriter.NewFileName.Substring(AuthorPropertyWriter.NewFileName.LastIndexOf('\\') + 1);
			}
			try
			{
				// An empty old name means there was no earlier file, so the only work is the
				// optional call on the active document.
				if (AuthorPropertyWriter.OldFileName.Length == 0)
				{
					if (AppSettingsHelper.GetBoolSettingFour())
					{
						ModelDoc2 activeDoc = (ModelDoc2)iSwApp.ActiveDoc;
						AuthorPropertyWriter.Mi9dTIoptH(activeDoc);
					}
					return 0;
				}
				// Remove cuts from the last dot onward, e.g. C:\p\part.x becomes C:\p\part plus
				// the resource extension. A path with no dot throws, and the catch below absorbs
				// it.
				string text = AuthorPropertyWriter.OldFilePath.Remove(AuthorPropertyWriter.OldFilePath.LastIndexOf('.')) + GetResourceValue(6158);
				if (!File.Exists(text))
				{
					AuthorPropertyWriter.CarryDrawing = false;
					return 0;
				}
				// Only new names ending in the resource suffix continue; the test is done in lower
				// case.
				if (!AuthorPropertyWriter.NewFileName.ToLower().EndsWith(GetResourceValue(6122)))
				{
					return 0;
				}
				ModelDoc2 modelDoc = (ModelDoc2)iSwApp.ActiveDoc;
				// SaveAsAnswer 3 or 4 reuses an earlier Yes or No without showing the dialog again;
				// 1, 2 or unset asks each time.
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
					// OK sets 1 and Cancel sets 2, answering only this time. Yes sets 3 and No
					// sets 4, which are reused without asking again. Any other result leaves
					// CarryDrawing as it was.
					OptionsForm optionsForm = new OptionsForm();
					DialogResult dialogResult = optionsForm.ShowDialog();
					optionsForm.Dispose();
					if (dialogResult == DialogResult.OK)
					{
						AuthorPropertyWriter.SaveAsAnswer = 1;
						AuthorPropertyWriter.CarryDrawing = true;
					}
					else if (dialogResult == DialogResult.Cancel)
					{
						AuthorPropertyWriter.SaveAsAnswer = 2;
						AuthorPropertyWriter.CarryDrawing = false;
						return 0;
					}
					else if (dialogResult == DialogResult.Yes)
					{
						AuthorPropertyWriter.SaveAsAnswer = 3;
						AuthorPropertyWriter.CarryDrawing = true;
					}
					else if (dialogResult == DialogResult.No)
					{
						AuthorPropertyWriter.SaveAsAnswer = 4;
						AuthorPropertyWriter.CarryDrawing = false;
						return 0;
					}
				}
				// Closed and cleared so a drawing from an earlier save is not reused by the
				// post-save handler.
				CloseDrawing(ref exportDoc);
				// With defaultChoice set, nothing is opened here, and the post-save step copies
				// the file instead.
				if (OptionsForm.defaultChoice)
				{
					return 0;
				}
				int errors = 0;
				int warnings = 0;
				exportDoc = iSwApp.OpenDoc6(text, 3, 1, "", ref errors, ref warnings);
				// Puts the part back as the active document after the drawing was opened.
				iSwApp.ActivateDoc2(modelDoc.GetTitle(), false, ref errors);
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		/// Acts only when CarryDrawing is set, the name has the suffix, saveType is 2, 3 or 4, and
		/// the name matches the stored new name.
		/// </summary>
		public int doc_FileSavePostNotify(int saveType, string FileName)
		{
			if (!AuthorPropertyWriter.CarryDrawing)
			{
				return 0;
			}
			if (!FileName.ToLower().EndsWith(GetResourceValue(6122)))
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
				// An old path ending in one resource string switches to the alternate drawing
				// extension.
				bool useAlternateExtension = AuthorPropertyWriter.OldFilePath.EndsWith(GetResourceValue(6412));
				string extension = GetResourceValue(6158);
				if (useAlternateExtension)
				{
					extension = GetResourceValue(6430);
				}
				string sourcePath = AuthorPropertyWriter.OldFilePath.Remove(AuthorPropertyWriter.OldFilePath.LastIndexOf('.')) + extension;
				string targetPath = FileName.Remove(FileName.LastIndexOf('.')) + extension;
				if (!File.Exists(sourcePath))
				{
					return 0;
				}
				// An existing drawing at the new name is never overwritten; the user is told
				// instead, and the drawing opened for this save is closed.
				if (File.Exists(targetPath))
				{
					MessageBox.Show(GetResourceValue(6448) + Environment.NewLine + targetPath, GetResourceValue(6482));
					CloseDrawing(ref exportDoc);
					return 0;
				}
				// The drawing is re-saved through SolidWorks when possible. A plain file copy is
				// used when defaultChoice is set or the drawing cannot be opened.
				bool copyFile = OptionsForm.defaultChoice;
				if (!copyFile)
				{
					int errors = 0;
					int warnings = 0;
					// A drawing left open for another path is closed and the correct one opened.
					if (exportDoc != null && exportDoc.GetPathName().ToLower() != sourcePath.ToLower())
					{
						CloseDrawing(ref exportDoc);
					}
					if (exportDoc == null)
					{
						exportDoc = iSwApp.OpenDoc6(sourcePath, 3, 1, "", ref errors, ref warnings);
					}
					if (exportDoc != null)
					{
						ModelDocExtension docExtension = exportDoc.Extension;
						docExtension.SaveAs(targetPath, 0, 1, null, ref errors, ref warnings);
						// After SaveAs the drawing is closed and the new drawing's reference is
						// moved from the old part to the new name. exportDoc is cleared so no
						// later save reuses it.
						SwAddin513.iswapp2.CloseDoc(exportDoc.GetPathName());
						iSwApp.ReplaceReferencedDocument(targetPath, AuthorPropertyWriter.OldFilePath, AuthorPropertyWriter.NewFileName);
						exportDoc = null;
					}
					else
					{
						copyFile = true;
					}
				}
				if (copyFile)
				{
					File.Copy(sourcePath, targetPath, true);
					if (File.Exists(targetPath))
					{
						iSwApp.ReplaceReferencedDocument(targetPath, AuthorPropertyWriter.OldFilePath, AuthorPropertyWriter.NewFileName);
					}
					else
					{
						// A copy that leaves no file behind is only reported to the status log.
						StatusLogger.AddLine(GetResourceValue(6506));
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are written out only when debugging is enabled; otherwise they pass
				// silently.
				if (AppSettingsHelper.GetDebugEnabled())
				{
					Logger.MuPGSqj246(GetResourceValue(6524) + ex.Message);
				}
			}
			return 0;
		}

		public int OnDestroy()
		{
			DetachEventHandlers();
			return 0;
		}

		public int OnNewSelection()
		{
			return 0;
		}

		private static string GetResourceValue(int id)
		{
			return (string)StringResources.a3nWegmOJ6(id);
		}
	}
}

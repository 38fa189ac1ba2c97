/*
 * Writes a configured author custom property into SolidWorks part and assembly documents.
 * AutoAddAuthor reads the property value from ConfigStore settings. That value passes through
 * ApplyAuthorProperty, UpdateDocumentAuthorProperty (which picks the active configuration's
 * property manager), SaveCustomProperty and WriteCustomProperty. WriteCustomProperty sets the
 * value, reads it back through TryGetCustomProperty and adds it again when needed. Small static
 * wrappers carry strings, settings and resource text as object. ArePathsEqual compares two paths
 * by their last segment, case-insensitively, after removing three resource strings.
 */
using SettingsStore;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SolidWorksCustomProperties
{
      internal partial class AuthorPropertyWriter
      {
            /// <summary>
            /// Static, so one set of these values is shared by every instance in the process.
            /// </summary>
            static internal object OldFileName;
            static internal object OldFilePath;
            static internal object NewFileName;
            static internal bool CarryDrawing;
            static internal int SaveAsAnswer;

            /// <summary>
            /// The property name comes from GetAuthorName and the value from GetAuthorValue, both
            /// read from the same settings object.
            /// </summary>
            static internal void AutoAddAuthor(object document)
            {
                  ApplyAuthorProperty(document, GetAuthorValue());
            }

            /// <summary>
            /// Returns without effect for a null document or any document type other than part or
            /// assembly.
            /// </summary>
            static internal void UpdateDocumentAuthorProperty(object document, object value)
            {
                  int docType;
                  string configName;
                  Configuration config;
                  CustomPropertyManager propertyManager;

                  if (document != null)
                  {
                        docType = GetDocumentType(document);
                        if (docType == (int)swDocumentTypes_e.swDocPART || docType == (int)swDocumentTypes_e.swDocASSEMBLY)
                        {
                              // With no active configuration the empty name is passed on, which
                              // makes CustomPropertyManager return the document-level properties
                              // instead of a configuration's.
                              configName = "";
                              config = (document as IModelDoc2).ConfigurationManager.ActiveConfiguration;
                              if (config != null)
                              {
                                    configName = config.Name;
                              }
                              propertyManager = (document as IModelDoc2).Extension.CustomPropertyManager[configName];
                              SaveCustomProperty(propertyManager, GetAuthorName(), value);
                              // ConcatStrings casts each argument to string, so a non-string value
                              // would throw here, but only when debug is enabled.
                              if (IsDebugEnabled())
                              {
                                    ShowMessage(ConcatStrings((document as IModelDoc2).GetPathName(), GetNewLine(), GetResourceString(6108), value));
                              }
                        }
                  }
            }

            /// <summary>
            /// Tries Get2, then Get3, then Get4 in turn, moving on only when a call throws. Get2
            /// returns nothing, so finishing without an exception counts as found. If Get3 runs
            /// without throwing, its own result is returned even when false, and Get4 is not tried.
            /// </summary>
            static internal bool TryGetCustomProperty(object name, object manager, ref string value, ref string resolvedValue)
            {
                  bool found;
                  try
                  {
                        (manager as ICustomPropertyManager).Get2(name as string, out value, out resolvedValue);
                        found = true;
                        return found;
                  }
                  catch
                  {
                        found = false;
                  }
                  try
                  {
                        found = (manager as ICustomPropertyManager).Get3(name as string, false, out value, out resolvedValue);
                        return found;
                  }
                  catch
                  {
                        found = false;
                  }
                  if (!found)
                  {
                        try
                        {
                              found = (manager as ICustomPropertyManager).Get4(name as string, false, out value, out resolvedValue);
                        }
                        catch
                        {
                              found = false;
                        }
                  }
                  return found;
            }

            /// <summary>
            /// Sets the value, then reads it back to check it. If the stored text differs, the
            /// property is deleted and re-added as text, and success means Add2 returned 1. If it
            /// matches and is non-empty, success means Set returned 0. If the read-back is empty
            /// and matches, as when writing "", the property is added, and success again means 1.
            /// </summary>
            static internal bool WriteCustomProperty(object manager, object name, object value)
            {
                  int result;
                  string currentValue;
                  string resolvedValue;

                  result = (manager as ICustomPropertyManager).Set(name as string, value as string);
                  currentValue = "";
                  resolvedValue = "";
                  TryGetCustomProperty(name, manager, ref currentValue, ref resolvedValue);
                  // AreStringsDifferent uses "as string", so a non-string value counts as null
                  // here.
                  if (AreStringsDifferent(currentValue, value))
                  {
                        (manager as ICustomPropertyManager).Delete(name as string);
                        result = (manager as ICustomPropertyManager).Add2(name as string, (int)swCustomInfoType_e.swCustomInfoText, value as string);
                        return result == 1;
                  }
                  // GetStringLength throws if currentValue is null.
                  if (GetStringLength(currentValue) != 0)
                  {
                        return result == 0;
                  }
                  result = (manager as ICustomPropertyManager).Add2(name as string, (int)swCustomInfoType_e.swCustomInfoText, value as string);
                  return result == 1;
            }

            /// <summary>
            /// For example, "C:\A\Name" and "d:\b\NAME" both reduce to "name" and compare equal,
            /// provided none of the removed strings occur in them. Only backslashes count as
            /// separators.
            /// </summary>
            static internal bool ArePathsEqual(object firstPath, object secondPath)
            {
                  firstPath = ToLowerCase(firstPath);
                  secondPath = ToLowerCase(secondPath);
                  firstPath = ReplaceText(ReplaceText(ReplaceText(firstPath, GetResourceString(6122), ""), GetResourceString(6140), ""), GetResourceString(6158), "");
                  secondPath = ReplaceText(ReplaceText(ReplaceText(secondPath, GetResourceString(6122), ""), GetResourceString(6140), ""), GetResourceString(6158), "");
                  // A path without a backslash is compared whole.
                  if (IndexOfChar(firstPath, '\\') != -1)
                  {
                        firstPath = SubstringFrom(firstPath, LastIndexOfChar(firstPath, '\\') + 1);
                  }
                  if (IndexOfChar(secondPath, '\\') != -1)
                  {
                        secondPath = SubstringFrom(secondPath, LastIndexOfChar(secondPath, '\\') + 1);
                  }
                  return AreStringsEqual(firstPath, secondPath);
            }

            /// <summary>
            /// Instances also run the startup hook, after the static constructor has already run it
            /// once.
            /// </summary>
            public AuthorPropertyWriter()
            {
                  InvokeStartupHook();
            }

            /// <summary>
            /// Sets the static defaults: empty file names, no carry-over and no answer (-1).
            /// </summary>
            static AuthorPropertyWriter()
            {
                  // Runs the startup hook before any static field is assigned.
                  InvokeStartupHook();
                  NewFileName = "";
                  OldFileName = "";
                  OldFilePath = "";
                  CarryDrawing = false;
                  SaveAsAnswer = -1;
            }

            static internal object GetAuthorValue()
            {
                  return ConfigStore.AppSettings.bAutoAddAuthorPPTValue;
            }

            static internal void ApplyAuthorProperty(object document, object value)
            {
                  UpdateDocumentAuthorProperty(document, value);
            }

            static internal bool ReturnTrue()
            {
                  return true;
            }

            static internal bool ReturnFalse()
            {
                  return false;
            }

            /// <summary>
            /// This is IModelDoc2.GetType, which returns a swDocumentTypes_e value, not
            /// object.GetType. A document that is not an IModelDoc2 becomes null here and throws.
            /// </summary>
            static internal int GetDocumentType(object document)
            {
                  return (document as IModelDoc2).GetType();
            }

            static internal object GetAuthorName()
            {
                  return ConfigStore.AppSettings.bAutoAddAuthorPPTName;
            }

            static internal bool SaveCustomProperty(object manager, object name, object value)
            {
                  return WriteCustomProperty(manager, name, value);
            }

            static internal bool IsDebugEnabled()
            {
                  return AppSettingsHelper.GetDebugEnabled();
            }

            static internal object GetNewLine()
            {
                  return Environment.NewLine;
            }

            static internal object GetResourceString(int id)
            {
                  return ResourceLookup.StringResources.GetString(id);
            }

            static internal object ConcatStrings(object first, object second, object third, object fourth)
            {
                  // Hard casts throw InvalidCastException for non-string arguments, while null
                  // passes through.
                  return string.Concat((string)first, (string)second, (string)third, (string)fourth);
            }

            static internal DialogResult ShowMessage(object text)
            {
                  return MessageBox.Show((string)text);
            }

            static internal bool AreStringsDifferent(object first, object second)
            {
                  // Any non-string argument becomes null, so two non-strings compare as equal.
                  return (first as string) != (second as string);
            }

            static internal int GetStringLength(object text)
            {
                  // Throws on null or non-string input.
                  return (text as string).Length;
            }

            static internal object ToLowerCase(object text)
            {
                  // Uses the current culture's casing rules.
                  return (text as string).ToLower();
            }

            static internal object ReplaceText(object text, object oldValue, object newValue)
            {
                  return (text as string).Replace(oldValue as string, newValue as string);
            }

            static internal int IndexOfChar(object text, char value)
            {
                  return (text as string).IndexOf(value);
            }

            static internal int LastIndexOfChar(object text, char value)
            {
                  return (text as string).LastIndexOf(value);
            }

            static internal object SubstringFrom(object text, int startIndex)
            {
                  return (text as string).Substring(startIndex);
            }

            static internal bool AreStringsEqual(object first, object second)
            {
                  // Case-sensitive ordinal comparison, which is why callers lowercase first.
                  return (first as string) == (second as string);
            }

            static internal void InvokeStartupHook()
            {
                  Startup.StartupInitializer.Initialize();
            }
      }
}

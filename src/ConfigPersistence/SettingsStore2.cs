/*
 * Keeps application settings as a flat table of element names to text, read lazily from one XML
 * file and written back to it. It also moves values between that table and Windows Forms controls,
 * list items and form bounds. LoadSettings fills the static cache and the static XmlDocument from
 * the child elements of one section node on first use, and most readers and writers call it first.
 * StoreValue updates the cache and, unless SaveDeferred is set, writes that one element straight
 * to disk; SaveSettings writes every cached entry at once and clears SaveDeferred. Multi-value
 * settings are split on '∴', and form geometry keys share a resource prefix and are split on ASCII
 * or fullwidth commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace ConfigPersistence
{
    internal class SettingsStore2
    {
        /// <summary>
        /// When true, StoreValue only changes the cache and returns, leaving the write to a later
        /// SaveSettings call, which resets this flag to false.
        /// </summary>
        internal static bool SaveDeferred;

        /// <summary>
        /// Maps element name to inner text and is shared by all methods. It stays null until the
        /// first LoadSettings call, which is how that call knows whether to read the file.
        /// </summary>
        private static System.Collections.Hashtable settingsCache;

        /// <summary>
        /// The loaded document is kept so that saves edit its existing nodes in place and keep the
        /// rest of the file. Only LoadSettings assigns it.
        /// </summary>
        private static System.Xml.XmlDocument settingsDocument;

        internal static bool IsInitialized;

        internal static System.Collections.Hashtable LoadSettings()
        {
            // The file is read once per process; later calls return the same table, including any
            // values stored since.
            if (settingsCache == null)
            {
                settingsDocument = new System.Xml.XmlDocument();

                // With no resolver, the parser does not fetch external DTDs or entities that the
                // file refers to.
                settingsDocument.XmlResolver = null;

                // The cache is created before the load. If the file is missing or malformed, the
                // catch below leaves an empty table, and later calls do not retry the read.
                settingsCache = new System.Collections.Hashtable();
                
                try
                {
                    settingsDocument.Load(GetSettingsPath());

                    System.Xml.XmlElement root = settingsDocument.DocumentElement;

                    // Only the children of the first node matching this resource path become
                    // settings. A missing section makes the loop throw, and the empty catch
                    // absorbs that.
                    System.Xml.XmlNode section = root.SelectSingleNode(GetResourceString(6720));

                    foreach (System.Xml.XmlNode node in section.ChildNodes)
                    {
                        string name = node.Name;

                        // The first element with a given name wins, and later duplicates keep none
                        // of their text.
                        if (!settingsCache.ContainsKey(name))
                        {
                            settingsCache.Add(name, node.InnerText);
                        }
                        else if (GetDebugEnabled())
                        {
                            // A repeated element name is reported only when debugging is enabled.
                            // The loop goes on either way.
                            System.Windows.Forms.MessageBox.Show((GetResourceString(6730)));
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            return settingsCache;
        }
        
        /// <summary>
        /// Writes every cached entry into the loaded document and saves the file. It reads
        /// settingsDocument before calling LoadSettings, so LoadSettings must have run at least
        /// once. If that earlier load failed, the document has no root and false is returned
        /// without writing.
        /// </summary>
        internal static bool SaveSettings()
        {
            System.Xml.XmlElement root = settingsDocument.DocumentElement;

            if (root == null)
            {
                return false;
            }

            try
            {
                System.Xml.XmlNode section = root.SelectSingleNode(GetResourceString(6720));
                
                // Keys already in the section get their text replaced; new keys become child
                // elements appended at the end of the section.
                foreach (System.Object key in LoadSettings().Keys)
                {
                    string name = key.ToString();

                    System.Xml.XmlNode node = section.SelectSingleNode(name);

                    if (node == null)
                    {
                        System.Xml.XmlElement element = settingsDocument.CreateElement(name);

                        element.InnerText = (settingsCache[key]).ToString();

                        section.AppendChild(element);
                    }
                    else
                    {
                        node.InnerText = (settingsCache[key]).ToString();
                    }
                }

                settingsDocument.Save(GetSettingsPath());
            }
            catch (System.Exception ex)
            {    
                // A read-only file gets an extra message naming its path, and then the exception
                // message itself is reported.
                if (File.Exists(GetSettingsPath()))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(GetSettingsPath());
                   
                    if (fileInfo.IsReadOnly) 
                    {
                        ReportError(GetResourceString(6768)+(GetSettingsPath())+GetResourceString(6778));
                    }
                }

                ReportError(ex.Message);
            }

            // SaveDeferred is cleared and true is returned even when the save above threw and was
            // only reported.
            SaveDeferred = false;

            return true;
        }

        /// <summary>
        /// Puts one value in the cache and, when save is true and SaveDeferred is false, writes
        /// that single element to disk. Whenever it returns, it returns true, including after a
        /// failed write.
        /// </summary>
        internal static bool StoreValue(object key, object value, bool save)
        {
            // XML element names cannot begin with a digit, so such keys get the resource 6812
            // prefix, and FormatValue applies the same prefix so reads find them. A key "3" is
            // stored under that prefix followed by "3". An empty key string throws here because
            // index 0 does not exist.
            if (char.IsNumber((string)key, 0))
            {
                key = GetResourceString(6812) + (string)key;
            }

            // Each LoadSettings call returns the shared table, so these three calls all act on one
            // object.
            if (!LoadSettings().ContainsKey(key))
            {
                LoadSettings().Add(key, value);
            }
            else
            {
                LoadSettings()[key] = value;
            }

            // Deferred mode skips the write even when save is true.
            if (SaveDeferred)
            {
                return true;
            }

            if ( save )
            {
                try
                {
                    System.Xml.XmlElement xmlElement = settingsDocument.DocumentElement;

                    System.Xml.XmlNode section = xmlElement.SelectSingleNode(GetResourceString(6720));

                    // The key is used both as the cache key and as an XPath step, so it has to be
                    // a valid element name.
                    System.Xml.XmlNode node = section.SelectSingleNode((string)key);

                    if (node == null)
                    {
                        System.Xml.XmlElement element = settingsDocument.CreateElement((string)key);
                     
                        element.InnerText = (settingsCache[key]).ToString();
                        
                        section.AppendChild(element);
                    }
                    else
                    {
                        node.InnerText = (settingsCache[key]).ToString();
                    }

                    settingsDocument.Save(GetSettingsPath());
                }
                catch (System.Exception ex)
                {
                    // When the file is read-only, the flag is cleared so that a later save can
                    // write it; this save is not repeated. A failure to clear the flag is logged,
                    // and the original exception is still reported.
                    if (File.Exists(GetSettingsPath()))
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(GetSettingsPath());

                        if (fileInfo.IsReadOnly)
                        {
                            try
                            {
                                fileInfo.IsReadOnly = false;
                            }
                            catch (System.Exception innerEx)
                            {
                                LogError(innerEx.Message);
                            }
                        }
                    }

                    ReportError(ex.Message);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the cached text for a key, or an empty string when the key is empty or not
        /// stored. The empty check comes first because char.IsNumber at index 0 would throw for an
        /// empty string.
        /// </summary>
        internal static string FormatValue(object key)
        {
            if (((string)key).Length == 0)
            {
                return ("");
            }

            if (char.IsNumber((string)key, 0))
            {
                key = GetResourceString(6812) + (string)key;
            }

            if (LoadSettings().ContainsKey(key))
            {
                return (settingsCache[key]).ToString();
            }

            return ("");
        }

        /// <summary>
        /// Returns one '∴'-separated field of a setting. For "a∴b∴c", index 1 gives "b" and index 3
        /// gives an empty string.
        /// </summary>
        internal static string GetSplitPart(object key, int index)
        {
            string value = FormatValue(key);

            string[] parts = value.Split(new char[] { '∴' });

            if (value.Length > 0 && parts.Length > index)
            {
                return parts[index];
            }

            return ("");
        }

        /// <summary>
        /// Parses the stored text as an int and returns -1 when parsing throws. An absent value
        /// comes back from FormatValue as an empty string, which Convert.ToInt32 rejects, so it
        /// also gives -1.
        /// </summary>
        internal static int ParseIntOrDefault(object key)
        {
            string value = FormatValue(key);

            try
            {
                int result = Convert.ToInt32(value);

                return result;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads a separate settings file into a fresh table without touching the cache or the
        /// loaded document. Duplicate names keep the first value. On any error, the error is
        /// reported and the entries read so far are returned.
        /// </summary>
        internal static System.Collections.Hashtable ParseSettingsXml(object path)
        {
            System.Collections.Hashtable values = new System.Collections.Hashtable();

            System.Xml.XmlDocument document = new System.Xml.XmlDocument();

            document.XmlResolver = null;

            try
            {
                document.Load((string)path);

                System.Xml.XmlElement root = document.DocumentElement;

                System.Xml.XmlNode section = root.SelectSingleNode(GetResourceString(6720));

                foreach (System.Xml.XmlNode node in section.ChildNodes)
                {
                    string name = node.Name;

                    if (values.ContainsKey(name))
                    {
                        continue;
                    }

                    values.Add(name, node.InnerText);
                }
            }
            catch (System.Exception ex)
            {
                ReportError(GetResourceString(6820) + (ex.Message));
            }

            return values;
        }

        /// <summary>
        /// Returns false without storing when IsDisabled is true. Otherwise it stores the joined
        /// control text and saves at once, unless saving is deferred.
        /// </summary>
        internal static bool StoreControlValue(object controls, object key)
        {
            if (IsDisabled())
            {
                return false;
            }
            
            string text = ReadControlText(controls);

            return StoreValue(key, text, true);
        }
       
        /// <summary>
        /// Joins one text per control, in array order, with the resource 112 separator between
        /// items; the argument must cast to object[]. Type checks are exact, so a control of a
        /// derived class adds no text but still gets its separator. Exact checks are also why a
        /// LinkLabel reaches its own branch instead of the Label branch.
        /// </summary>
        internal static string ReadControlText(object controls) 
        {
            string text = "";

            for (int index = 0; index < ((System.Array)controls).Length; index++)
            {
                object control = ((object[])controls)[index];

                System.Type type = control.GetType();

                if (type == typeof(System.Windows.Forms.TextBox))
                {
                    text = text + ((System.Windows.Forms.TextBox)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.Label))
                {
                    text = text + ((System.Windows.Forms.Label)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.Button))
                {
                    text = text + ((System.Windows.Forms.Button)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.TabControl))
                {
                    text = text + ((System.Windows.Forms.TabControl)control).SelectedIndex.ToString();                    
                }
                else if (type == typeof(System.Windows.Forms.CheckBox))
                {
                    // Check boxes and radio buttons store resource 5050 when checked and resource
                    // 100 when not. ReadBoolAt and ApplyControlValue compare against these same
                    // strings.
                    text = text + (((System.Windows.Forms.CheckBox)control).Checked ? GetResourceString(5050) : GetResourceString(100));
                }
                else if (type == typeof(System.Windows.Forms.ToolStripComboBox))
                {
                    text = text + ((System.Windows.Forms.ToolStripComboBox)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.ComboBox))
                {
                    text = text + ((System.Windows.Forms.ComboBox)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.LinkLabel))
                {
                    text = text + ((System.Windows.Forms.LinkLabel)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.RadioButton))
                {
                    text = text + (((System.Windows.Forms.RadioButton)control).Checked ? GetResourceString(5050) : GetResourceString(100));
                }
                else if (type == typeof(System.Windows.Forms.ToolStripTextBox))
                {
                    text = text + ((System.Windows.Forms.ToolStripTextBox)control).Text;
                }
                else if (type == typeof(System.Windows.Forms.ToolStripMenuItem))
                {
                    // Menu items store bool.ToString text, which ApplyControlValue reads back with
                    // Convert.ToBoolean.
                    text = text + ((System.Windows.Forms.ToolStripMenuItem)control).Checked.ToString();
                }
                else if (type == typeof(System.Windows.Forms.NumericUpDown))
                {
                    text = text + ((System.Windows.Forms.NumericUpDown)control).Value.ToString();
                }

                // The separator goes after every item except the last. A TextBox holding "a"
                // followed by a checked CheckBox gives "a", the separator, then resource 5050.
                if (index < ((System.Array)controls).Length - 1)
                {
                    text = text + GetResourceString(112);
                }
            }

            return text;
        }

        /// <summary>
        /// Applies a stored multi-value setting to controls by position and returns how many were
        /// set without error. Fields beyond the control count are ignored, and controls beyond the
        /// field count are left alone. With "x∴y∴z" and two controls, only two are tried.
        /// </summary>
        internal static int CountMatchingValues(object controls, object key)
        {
            int count = 0;
            
            string value = FormatValue(key);
                
            // An empty or absent value is applied, as an empty string, only when there is exactly
            // one control; with several controls nothing changes and 0 is returned. A single
            // CheckBox given an empty string fails in Convert.ToBoolean, so that case also counts
            // 0.
            if (value.Length == 0)
            {
                if (((System.Array)controls).Length == 1 && ApplyControlValue(((object[])controls)[0], value))
                {
                    count += 1;
                }
            }
            else
            {
                string[] parts = value.Split(new char[] { '∴' });

                for (int index = 0; index < parts.Length; index++)
                {
                    if (index >= ((System.Array)controls).Length)
                        break;
                    
                    // ApplyControlValue has already reported each failure, and a failure here only
                    // skips the count.
                    bool applied = ApplyControlValue(((object[])controls)[index], parts[index]);

                    if (applied == false)
                        continue;

                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Unlike GetSplitPart, this returns the whole split array. An absent value gives a
        /// one-element array holding an empty string, so callers always get at least one element.
        /// </summary>
        internal static string[] SplitSettingValues(object key)
        {
            string value = FormatValue(key);

            if (value.Length == 0)
            {
                string[] empty = new string[1];

                empty[0] = "";

                return empty;
            }

            return value.Split(new char[] { '∴' });
        }

        /// <summary>
        /// Copies element index of an object[] into value. A null array or an index past the end
        /// leaves value as it was, so the caller's default stands.
        /// </summary>
        internal static void ReadStringAt(ref string value, object values, int index)
        {
            if (values == null)
                return;

            if (index >= ((System.Array)values).Length)
                return;
            
            value = (string)((object[])values)[index];
        }

        /// <summary>
        /// Sets value to true or false only when the text matches one of the recognised spellings,
        /// and any other text leaves the caller's value unchanged. The second comparison in each
        /// pair lowercases the text first.
        /// </summary>
        internal static void ReadBoolAt(ref bool value, object values, int index)
        {
            if (values == null)
                return;

            if (index >= ((System.Array)values).Length)
                return;

            string text = (string)((object[])values)[index];

            if (text == GetResourceString(5050) || text.ToLower() == GetResourceString(6872))
            {
                value = true;
            }

            if (text == GetResourceString(100) || text.ToLower() == GetResourceString(6884))
            {
                value = false;
            }
        }
        
        /// <summary>
        /// Writes a stored text into a control chosen by exact type. If a cast or conversion
        /// throws, it reports the error and returns false. Types not listed are left unchanged and
        /// still return true. A TabControl index is capped at the last tab, so "7" with three tabs
        /// selects index 2.
        /// </summary>
        internal static bool ApplyControlValue(object control, object value)
        {
            try
            {
                System.Type type = control.GetType();

                if (type == typeof(System.Windows.Forms.TextBox))
                {
                    (control as System.Windows.Forms.TextBox).Text = (string)value;
                }
                else if (type == typeof(System.Windows.Forms.CheckBox))
                {
                    // One-character values are compared against resource 5050, the form
                    // ReadControlText writes. Longer values are parsed by Convert.ToBoolean, which
                    // accepts "True" or "False" in any case.
                    if (((string)value).Length == 1)
                    {
                        (control as System.Windows.Forms.CheckBox).Checked = ((string)value) == GetResourceString(5050);
                    }
                    else
                    {
                        (control as System.Windows.Forms.CheckBox).Checked = Convert.ToBoolean((string)value);
                    }
                }
                else if (type == typeof(System.Windows.Forms.RadioButton))
                {
                    // Follows the same rule as the CheckBox branch.
                    if (((string)value).Length == 1)
                    {
                        (control as System.Windows.Forms.RadioButton).Checked = ((string)value) == GetResourceString(5050);
                    }
                    else
                    {
                        (control as System.Windows.Forms.RadioButton).Checked = Convert.ToBoolean((string)value);
                    }
                }
                else if (type == typeof(System.Windows.Forms.Button))
                {
                    (control as System.Windows.Forms.Button).Text = (string)value;
                }
                else if (type == typeof(System.Windows.Forms.Label))
                {
                    (control as System.Windows.Forms.Label).Text = (string)value;
                }
                else if (type == typeof(System.Windows.Forms.ComboBox))
                {
                    // A value missing from the list is added first, so the combo box has an item
                    // matching the text; Contains compares the value as an object.
                    System.Windows.Forms.ComboBox comboBox = (System.Windows.Forms.ComboBox)control;

                    if (!comboBox.Items.Contains(value))
                    {
                        comboBox.Items.Add(value);
                    }

                    comboBox.Text = (string)value;

                    if (comboBox.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
                    {
                        comboBox.SelectedText = (string)value;
                    }
                }
                else if (type == typeof(System.Windows.Forms.ToolStripComboBox))
                {
                    (control as System.Windows.Forms.ToolStripComboBox).Text = (string)value;
                }
                else if (type == typeof(System.Windows.Forms.ToolStripTextBox))
                {
                    (control as System.Windows.Forms.ToolStripTextBox).Text = (string)value;
                } 
                else if (type == typeof(System.Windows.Forms.ToolStripMenuItem))
                {
                    (control as System.Windows.Forms.ToolStripMenuItem).Checked = Convert.ToBoolean((string)value);
                }
                else if (type == typeof(System.Windows.Forms.NumericUpDown))
                {
                    (control as System.Windows.Forms.NumericUpDown).Value = Convert.ToDecimal((string)value);
                }
                else if (type == typeof(System.Windows.Forms.TabControl))
                {
                    (control as System.Windows.Forms.TabControl).SelectedIndex = Math.Min(Convert.ToInt16((string)value), (control as System.Windows.Forms.TabControl).TabCount - 1);
                }
                else if (type == typeof(System.Windows.Forms.LinkLabel))
                {
                    (control as System.Windows.Forms.LinkLabel).Text = (string)value;
                }
            }
            catch (System.Exception ex)
            {
                ReportError(GetResourceString(6898) + (ex.Message));
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves a ComboBox's items as one setting, calling ToString on each item and joining them
        /// with the resource 112 separator. Returns false without storing when IsDisabled is true.
        /// </summary>
        internal static bool StoreComboItems(object comboBox, object key) 
        {
            if (IsDisabled())
            {
                return false;
            }

            string text = "";

            System.Windows.Forms.ComboBox.ObjectCollection items = ((System.Windows.Forms.ComboBox)comboBox).Items;

            for (int index = 0; index < items.Count; index++)
            {
                text = text + items[index].ToString();

                // The last item gets no separator after it.
                if (index == items.Count - 1)
                {
                    continue;
                }

                text = text + GetResourceString(112);
            }

            return StoreValue(key, text, true);
        }

        /// <summary>
        /// Fills a ComboBox from a '∴'-separated setting and returns how many items were added.
        /// With clear false, the parts are appended to the existing list, so duplicates can appear.
        /// An absent or empty value adds nothing and returns 0.
        /// </summary>
        internal static int LoadComboItems(object comboBox, object key, bool clear)
        {
            int count = 0;

            if (clear)
            {
                ((System.Windows.Forms.ComboBox)comboBox).Items.Clear();
            }

            string value = FormatValue(key);

            if (value.Length > 0)
            {
                string[] parts = value.Split(new char[] { '∴' });

                ((System.Windows.Forms.ComboBox)comboBox).Items.AddRange(parts);
                count = parts.Length;
            }

            return count;
        }

        /// <summary>
        /// Does the same as StoreComboItems, but for a ListBox.
        /// </summary>
        internal static bool StoreListItems(object listBox, object key)
        {
            if (IsDisabled()) 
            {
                return false;
            }

            string text = "";

            System.Windows.Forms.ListBox.ObjectCollection items = ((System.Windows.Forms.ListBox)listBox).Items;

            for (int index = 0; index < items.Count; index++)
            {
                text = text + items[index].ToString();

                if (index == items.Count - 1)
                {
                    continue;
                }

                text = text + GetResourceString(112);
            }

            return StoreValue(key, text, true);
        }
        
        /// <summary>
        /// Does the same as LoadComboItems, but for a ListBox. The count is the number of items
        /// added, not the final size of the list.
        /// </summary>
        internal static int LoadListItems(object listBox, object key, bool clear)
        {
            int count = 0;

            if (clear)
            {
                ((System.Windows.Forms.ListBox)listBox).Items.Clear();
            }

            string value = FormatValue(key);

            if (value.Length > 0)
            {
                string[] parts = value.Split(new char[] { '∴' });

                ((System.Windows.Forms.ListBox)listBox).Items.AddRange(parts);
                count = parts.Length;
            }

            return count;
        }

        /// <summary>
        /// Moves, and when the setting also holds a size resizes, a form from a setting under the
        /// resource 6950 prefix. The setting is "left,top" or "left,top,width,height", with either
        /// ASCII or fullwidth commas between fields.
        /// </summary>
        internal static void ApplyFormLocation(object form, object key)
        {
            key = GetResourceString(6950) + (string)key;

            try
            {
                string value = FormatValue(key);

                string[] parts = value.Split(new char[] { ',', '，' });

                // Fewer than two fields, including an absent setting, leaves the form untouched.
                if (parts.Length < 2)
                {
                    return;
                }

                int left = Convert.ToInt32(parts[0]);

                int top = Convert.ToInt32(parts[1]);

                // Bounds come from the primary screen's working area only, whatever screen the
                // form was on.
                System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

                int screenWidth = workingArea.Width;

                int screenHeight = workingArea.Height;

                // Keeps the top-left corner at least 80 pixels from the right edge and 50 from the
                // bottom, and never negative. With a 1920 by 1040 working area, a stored left of
                // 1900 becomes 1840 and a top of -10 becomes 0.
                if (left > screenWidth - 80)
                {
                    left = screenWidth - 80;
                }

                if (top > screenHeight - 50)
                {
                    top = screenHeight - 50;
                }

                if (left < 0)
                {
                    left = 0;
                }

                if (top < 0)
                {
                    top = 0;
                }

                ((System.Windows.Forms.Form)form).Location = new System.Drawing.Point(left, top);

                // The location has already been applied, so a malformed width or height below
                // throws into the empty catch after the form has moved.
                if (parts.Length < 4)
                {
                    return;
                }

                int width = Convert.ToInt32(parts[2]);

                int height = Convert.ToInt32(parts[3]);

                // Zero or negative sizes are ignored. Other sizes are clamped to between 40 and
                // the screen width and between 20 and the screen height, so a stored 30 by 5000
                // becomes 40 by 1040 on that screen.
                if (width > 0 && height > 0)
                {
                    width = Math.Max(width, 40);

                    width = Math.Min(width, screenWidth);

                    height = Math.Max(height, 20);

                    height = Math.Min(height, screenHeight);

                    ((System.Windows.Forms.Form)form).Size = new System.Drawing.Size(width, height);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves Left, Top, Width and Height under the prefixed key, with resource 550 between each
        /// pair. Minimised or maximised forms store nothing, so the last normal bounds are kept.
        /// </summary>
        internal static void StoreFormBounds(object form, object key, bool save)
        {
            key = GetResourceString(6950) + (string)key;

            if (((System.Windows.Forms.Form)form).WindowState != FormWindowState.Normal)
            {
                return;
            }

            System.Windows.Forms.Form window = (System.Windows.Forms.Form)form;

            // Seven slots hold four numbers with a separator between each.
            string[] parts = new string[7];

            parts[0] = window.Left.ToString();
            
            parts[1] = GetResourceString(550);
            
            parts[2] = window.Top.ToString();
            
            parts[3] = GetResourceString(550);

            parts[4] = window.Width.ToString();

            parts[5] = GetResourceString(550);

            parts[6] = window.Height.ToString();

            StoreValue(key, string.Concat(parts), save);
        }

        /// <summary>
        /// Applies only the position part of a stored setting, with the same clamping as
        /// ApplyFormLocation. Extra fields are ignored, and a missing second field throws into the
        /// empty catch.
        /// </summary>
        internal static void RestoreFormLocation(object form, object key)
        {
            key = GetResourceString(6950) + (string)key;

            try
            {
                string value = FormatValue(key);

                string[] parts = value.Split(new char[] { ',', '，' });

                int left = Convert.ToInt32(parts[0]);

                int top = Convert.ToInt32(parts[1]);

                int maxLeft = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 80;

                if (left > maxLeft) 
                {
                    left = maxLeft;
                }

                int maxTop = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 50;
                
                if (top > maxTop) 
                {
                    top = maxTop;
                }
                
                if (left < 0) 
                {
                    left = 0 ;
                }
                
                if (top < 0) 
                {
                    top = 0;
                }
                
                ((System.Windows.Forms.Form)form).Location = new System.Drawing.Point(left, top);
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Stores only Left and Top, and does so only when the form is in the normal state.
        /// </summary>
        internal static void StoreFormState(object form, object key, bool save)
        {
            key = GetResourceString(6950) + (string)key;

            if (((System.Windows.Forms.Form)form).WindowState != FormWindowState.Normal)
            {
                return;
            }

            int left = ((System.Windows.Forms.Control)form).Left;

            string text = left.ToString() + GetResourceString(550) + ((System.Windows.Forms.Control)form).Top.ToString();

            StoreValue(key, text, save);
        }

        /// <summary>
        /// Resizes a form from a "width,height" setting under the prefixed key, clamping each
        /// dimension to between 20 pixels and the primary working area.
        /// </summary>
        internal static void ApplyFormSize(object form, object key)
        {
            key = GetResourceString(6950) + (string)key;

            string value = FormatValue(key);

            // Values of three characters or fewer are skipped, so "1,2" never reaches the parser.
            if (value.Length <= 3)
            {
                return;
            }
            
            try
            {
                string[] parts = value.Split(new char[] { ',', '，' });
                
                int width = Convert.ToInt32(parts[0]);
                
                int height = Convert.ToInt32(parts[1]); 
                
                width = Math.Max(width, 20);

                width = Math.Min(width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width);

                height = Math.Max(height, 20);

                height = Math.Min(height, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);

                // The null check on the form comes only here, after the key and value have been
                // read.
                if (form != null)
                {
                    ((System.Windows.Forms.Form)form).Size = new System.Drawing.Size(width, height);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores Width and Height with the resource 550 separator, and only when the form is in
        /// the normal state.
        /// </summary>
        internal static void StoreFormSize(object form, object key, bool save)
        {
            key = GetResourceString(6950) + (string)key;

            if (((System.Windows.Forms.Form)form).WindowState != FormWindowState.Normal)
            {
                return;
            }

            int width = ((System.Windows.Forms.Control)form).Width;
            
            string text = width.ToString() + GetResourceString(550) + ((System.Windows.Forms.Control)form).Height.ToString();

            StoreValue(key, text, save);
        }

        /// <summary>
        /// The file path is fetched again on every use rather than cached.
        /// </summary>
        internal static string GetSettingsPath()
        {
            return SettingsStore.AppSettingsHelper.GetSettingsFilePath();
        }

        /// <summary>
        /// All resource text used above, such as section paths, key prefixes and separators, comes
        /// through here.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return ResourceLookup.StringResources.GetString(id);
        }

        internal static bool GetDebugEnabled()
        {
            return SettingsStore.AppSettingsHelper.GetDebugEnabled();
        }

        /// <summary>
        /// When this is true, StoreControlValue, StoreComboItems and StoreListItems return false
        /// without storing.
        /// </summary>
        internal static bool IsDisabled()
        {
            return SettingsStore.AppSettingsHelper.GetBoolSettingThree();
        }

        /// <summary>
        /// ReportError and LogError both pass the message to the same logger call.
        /// </summary>
        internal static void ReportError(object message)
        {
            ErrorReporter.Logger.Error(message);
        }

        internal static void LogError(object message)
        {
            ErrorReporter.Logger.Error(message);
        }
    }
}

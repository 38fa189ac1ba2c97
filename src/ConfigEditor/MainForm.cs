/*
 * A dialog for choosing a tool, by name from a list or by typing a numeric id, that saves the
 * chosen id as text in a config file. On load it reads a UTF-8 text file from the application
 * directory and fills both the combo box and a name-to-id table from its lines. Confirming
 * resolves the entry to an id, writes it under a key built from the form's id, and closes the
 * form. Window location is restored on load and stored on closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ConfigEditor
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// Appended to a fixed prefix in SettingKey, so each form id gets its own config entry.
        /// </summary>
        private int formId;

        /// <summary>
        /// Maps a tool name to its boxed int id; filled only in MainForm_Load and read in
        /// ConfirmButton_Click.
        /// </summary>
        private Hashtable toolIds;

        private IContainer components;

        private Label titleLabel;

        private ComboBox toolComboBox;

        private Button confirmButton;

        internal MainForm(int id)
        {
            InvokeStartupHook();
            // formId is 1 while InitializeComponent runs and takes the caller's id only after the
            // controls exist.
            this.formId = 1;
            this.InitializeComponent();
            this.formId = id;
        }

        private string SettingKey
        {
            get
            {
                // With formId 7, the key is the looked-up prefix followed by "7".
                return LookupString(2364) + this.formId.ToString();
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            string listPath = SettingsStore.AppSettingsHelper.GetAppDirectory() + LookupString(2374);
            List<string> lines = TextUtilities.TextHelpers.ReadLines(listPath, Encoding.UTF8, false);
            this.toolIds = new Hashtable();
            foreach (string line in lines)
            {
                if (line.IndexOf('=') == -1)
                {
                    continue;
                }
                if (line.StartsWith(LookupString(2412)))
                {
                    continue;
                }
                // A line such as "a=5=Drill" gives id field "5" and name "Drill"; fields after the
                // third are ignored.
                string[] parts = line.Split(new char[] { '=' });
                if (parts.Length < 3)
                {
                    continue;
                }
                // A line whose id field is not a number is skipped.
                int toolId;
                if (!int.TryParse(parts[1].Trim(), out toolId))
                {
                    continue;
                }
                string toolName = parts[2].Trim();
                // Ids of 200 and above are left out, while negative ids pass.
                if (toolId >= 200)
                {
                    continue;
                }
                // The first line with a given name wins, so the combo box lists each name once.
                if (this.toolIds.ContainsKey(toolName))
                {
                    continue;
                }
                this.toolIds.Add(toolName, toolId);
                this.toolComboBox.Items.Add(toolName);
            }
            ConfigPersistence.SettingsStore2.RestoreFormLocation(this.FindForm(), LookupString(2420));
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ConfigPersistence.SettingsStore2.StoreFormState(this.FindForm(), LookupString(2420), true);
        }

        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            // -2 marks an entry that resolved to no id.
            int toolId = -2;
            string selection = this.toolComboBox.Text.Trim();
            // Typed digits are taken as the id directly, with no check against the listed tools or
            // the 200 limit applied on load; digits that make no int stay unresolved.
            if (TextUtilities.TextHelpers.IsDigitString(selection))
            {
                if (!int.TryParse(selection, out toolId))
                {
                    toolId = -2;
                }
            }
            else
            {
                // Any failure in the lookup or conversion leaves toolId at -2.
                try
                {
                    if (this.toolIds.ContainsKey(selection))
                    {
                        toolId = Convert.ToInt32(this.toolIds[selection]);
                    }
                }
                catch
                {
                }
            }
            // The message is only logged, and the save below still runs, so -2 is stored as the
            // setting.
            if (toolId == -2)
            {
                StatusLogging.StatusLogger.LogMessage(LookupString(2436));
            }
            string configPath = ConfigStore.AppSettings.GetDataDirectory() + LookupString(2462);
            ConfigStore.ConfigFile config = new ConfigStore.ConfigFile(configPath);
            // The id is stored as decimal text under this form's key.
            config.SetDefaultValue(this.SettingKey, toolId.ToString());
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes designer-owned components before the base form releases its controls.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.toolComboBox = new ComboBox();
            this.confirmButton = new Button();
            this.SuspendLayout();
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new Point(44, 36);
            this.titleLabel.Name = LookupString(1908);
            this.titleLabel.Size = new Size(185, 12);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = LookupString(2486);
            this.toolComboBox.FormattingEnabled = true;
            this.toolComboBox.Location = new Point(46, 83);
            this.toolComboBox.Name = LookupString(2522);
            this.toolComboBox.Size = new Size(287, 20);
            this.toolComboBox.TabIndex = 1;
            this.confirmButton.Location = new Point(143, 169);
            this.confirmButton.Name = LookupString(1718);
            this.confirmButton.Size = new Size(75, 23);
            this.confirmButton.TabIndex = 2;
            this.confirmButton.Text = LookupString(2536);
            this.confirmButton.UseVisualStyleBackColor = true;
            this.confirmButton.Click += new EventHandler(this.ConfirmButton_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(368, 223);
            this.Controls.Add(this.confirmButton);
            this.Controls.Add(this.toolComboBox);
            this.Controls.Add(this.titleLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = LookupString(2544);
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = LookupString(2558);
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal static void InvokeStartupHook()
        {
            // Called first in the constructor, before any control is created.
            Startup.StartupInitializer.Initialize();
        }

        private static string LookupString(int id)
        {
            // Every caption, control name, file name and key prefix in this form comes from this
            // numeric lookup.
            return ResourceLookup.StringResources.GetString(id);
        }
    }
}

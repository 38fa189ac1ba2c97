/*
 * Keeps a per-account user name for a small dialog. On load, it restores a saved setting only when
 * the setting starts with the current Windows account name plus a separator. Clicking OK writes
 * that same prefix plus the trimmed box text back and saves it. Both paths build the prefix
 * through GetUserName, which also fills the version label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ConfigStore;

namespace UserNameDialog
{
    internal partial class UserNameForm : Form
    {
        private IContainer components;
        private Button OK_Button;
        private Label UserNameLabel;
        private Label VersionLabel;
        internal TextBox UserNameBox;

        internal UserNameForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// An empty char array makes TrimStart and TrimEnd strip white space. Every call also
        /// rewrites VersionLabel as a side effect.
        /// </summary>
        internal string GetUserName()
        {
            string userName = Environment.UserName.TrimStart(new char[0]).TrimEnd(new char[0]);
            this.VersionLabel.Text = GetResourceString(3370) + userName;
            return userName;
        }

        private void UserNameForm_Load(object sender, EventArgs e)
        {
            bool debugEnabled = AppSettings.GetDebugEnabled();
            string savedUserName = ZalneVel.Properties.Settings.Default.Z_UserName;
            // A value saved under a different account fails this prefix test, so the box stays
            // empty.
            if (!savedUserName.StartsWith(this.GetUserName() + GetResourceString(782)))
            {
                return;
            }
            try
            {
                // The text after the first '=' is taken. If there is no '=', IndexOf returns -1
                // and the whole value is used.
                string text = savedUserName.Substring(savedUserName.IndexOf('=') + 1);
                this.UserNameBox.Text = text;
                if (debugEnabled)
                {
                    MessageBox.Show(GetResourceString(3388) + text);
                }
            }
            catch
            {
            }
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            string text = this.UserNameBox.Text.Trim();
            // This builds the same prefix that UserNameForm_Load checks, so the next load of this
            // account can read the value back.
            ZalneVel.Properties.Settings.Default.Z_UserName = this.GetUserName() + GetResourceString(782) + text;
            ZalneVel.Properties.Settings.Default.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.OK_Button = new Button();
            this.UserNameLabel = new Label();
            this.UserNameBox = new TextBox();
            this.VersionLabel = new Label();
            this.SuspendLayout();
            this.OK_Button.DialogResult = DialogResult.OK;
            this.OK_Button.Location = new Point(132, 146);
            this.OK_Button.Name = GetResourceString(3416);
            this.OK_Button.Size = new Size(75, 23);
            this.OK_Button.TabIndex = 0;
            this.OK_Button.Text = GetResourceString(976);
            this.OK_Button.UseVisualStyleBackColor = true;
            this.OK_Button.Click += new EventHandler(this.OK_Button_Click);
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new Point(22, 55);
            this.UserNameLabel.Name = GetResourceString(896);
            this.UserNameLabel.Size = new Size(137, 12);
            this.UserNameLabel.TabIndex = 1;
            this.UserNameLabel.Text = GetResourceString(3434);
            this.UserNameBox.Font = new Font(GetResourceString(3460), 11f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.UserNameBox.Location = new Point(24, 85);
            this.UserNameBox.Name = GetResourceString(3468);
            this.UserNameBox.Size = new Size(304, 24);
            this.UserNameBox.TabIndex = 2;
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Location = new Point(22, 20);
            this.VersionLabel.Name = GetResourceString(3488);
            this.VersionLabel.Size = new Size(41, 12);
            this.VersionLabel.TabIndex = 3;
            this.VersionLabel.Text = GetResourceString(3502);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(357, 194);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.UserNameBox);
            this.Controls.Add(this.UserNameLabel);
            this.Controls.Add(this.OK_Button);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = GetResourceString(3518);
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = GetResourceString(3546);
            this.Load += new EventHandler(this.UserNameForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static string GetResourceString(int id)
        {
            return ResourceLookup.StringResources.GetString(id);
        }
    }
}

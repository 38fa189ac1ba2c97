/*
 * A Windows Forms dialog with four answer buttons and two links. Each button closes the dialog
 * through its DialogResult and also stores its own numeric code in
 * DocumentPropertyUpdater.SaveAsAnswer for callers to read afterwards. The links switch the
 * auto-save-as-drawing setting and confirm with a message box. Every displayed string is looked up
 * by numeric id.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DocumentProperties;
using ConfigStore;

namespace ConfirmationDialogs
{
	partial class ConfirmDialog: Form
	{
		IContainer components;
		Button okButton;
		Button cancelButton;
		Label messageLabel;
		Button yesButton;
		Button noButton;
		LinkLabel enableLinkLabel;
		LinkLabel disableLinkLabel;
		Label detailLabel;
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			okButton = new Button();
			cancelButton = new Button();
			messageLabel = new Label();
			yesButton = new Button();
			noButton = new Button();
			enableLinkLabel = new LinkLabel();
			disableLinkLabel = new LinkLabel();
			detailLabel = new Label();
			this.SuspendLayout();
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.BackColor = Color.FromArgb(180, 250, 180);
			okButton.DialogResult = DialogResult.OK;
			okButton.FlatStyle = FlatStyle.Flat;
			okButton.Location = new Point(29, 97);
			okButton.Name = GetLocalizedText(962);
			okButton.Size = new Size(74, 22);
			okButton.TabIndex = 17;
			okButton.Text = GetLocalizedText(1944);
			okButton.UseVisualStyleBackColor = false;
			okButton.Click += OkButton_Click;
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.BackColor = Color.FromArgb(192, 192, 255);
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.FlatStyle = FlatStyle.Flat;
			cancelButton.Location = new Point(109, 97);
			cancelButton.Name = GetLocalizedText(1950);
			cancelButton.Size = new Size(74, 22);
			cancelButton.TabIndex = 16;
			cancelButton.Text = GetLocalizedText(1972);
			cancelButton.UseVisualStyleBackColor = false;
			cancelButton.Click += CancelButton_Click;
			messageLabel.AutoSize = true;
			messageLabel.Font = new Font(GetLocalizedText(1978), 10f, FontStyle.Regular, GraphicsUnit.Point, 134);
			messageLabel.Location = new Point(23, 17);
			messageLabel.Name = GetLocalizedText(1990);
			messageLabel.Size = new Size(184, 20);
			messageLabel.TabIndex = 14;
			messageLabel.Text = GetLocalizedText(2002);
			yesButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			yesButton.BackColor = Color.FromArgb(180, 250, 180);
			yesButton.DialogResult = DialogResult.Yes;
			yesButton.FlatStyle = FlatStyle.Flat;
			yesButton.Location = new Point(189, 97);
			yesButton.Name = GetLocalizedText(2032);
			yesButton.Size = new Size(74, 22);
			yesButton.TabIndex = 13;
			yesButton.Text = GetLocalizedText(2048);
			yesButton.UseVisualStyleBackColor = false;
			yesButton.Click += YesButton_Click;
			noButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			noButton.BackColor = Color.FromArgb(192, 192, 255);
			noButton.DialogResult = DialogResult.No;
			noButton.FlatStyle = FlatStyle.Flat;
			noButton.Location = new Point(269, 97);
			noButton.Name = GetLocalizedText(2058);
			noButton.Size = new Size(74, 22);
			noButton.TabIndex = 18;
			noButton.Text = GetLocalizedText(2072);
			noButton.UseVisualStyleBackColor = false;
			noButton.Click += NoButton_Click;
			enableLinkLabel.AutoSize = true;
			enableLinkLabel.Location = new Point(332, 17);
			enableLinkLabel.Name = GetLocalizedText(2082);
			enableLinkLabel.Size = new Size(29, 12);
			enableLinkLabel.TabIndex = 19;
			enableLinkLabel.TabStop = true;
			enableLinkLabel.Text = GetLocalizedText(2102);
			enableLinkLabel.LinkClicked += EnableLinkLabel_LinkClicked;
			disableLinkLabel.AutoSize = true;
			disableLinkLabel.Location = new Point(332, 40);
			disableLinkLabel.Name = GetLocalizedText(2110);
			disableLinkLabel.Size = new Size(29, 12);
			disableLinkLabel.TabIndex = 20;
			disableLinkLabel.TabStop = true;
			disableLinkLabel.Text = GetLocalizedText(2132);
			disableLinkLabel.LinkClicked += DisableLinkLabel_LinkClicked;
			detailLabel.AutoSize = true;
			detailLabel.Font = new Font(GetLocalizedText(1978), 10f, FontStyle.Regular, GraphicsUnit.Point, 134);
			detailLabel.Location = new Point(25, 54);
			detailLabel.Name = GetLocalizedText(896);
			detailLabel.Size = new Size(79, 20);
			detailLabel.TabIndex = 21;
			detailLabel.Text = GetLocalizedText(2140);
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(240, 249, 255);
			this.ClientSize = new Size(373, 139);
			this.Controls.Add(detailLabel);
			this.Controls.Add(disableLinkLabel);
			this.Controls.Add(enableLinkLabel);
			this.Controls.Add(noButton);
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.Controls.Add(messageLabel);
			this.Controls.Add(yesButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = GetLocalizedText(2154);
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = GetLocalizedText(2182);
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		void OkButton_Click(object sender, EventArgs e)
		{
			// The codes are OK 1, Cancel 2, Yes 3, No 4.
			DocumentPropertyUpdater.SaveAsAnswer = 1;
		}

		void CancelButton_Click(object sender, EventArgs e)
		{
			DocumentPropertyUpdater.SaveAsAnswer = 2;
		}

		void YesButton_Click(object sender, EventArgs e)
		{
			DocumentPropertyUpdater.SaveAsAnswer = 3;
		}

		void NoButton_Click(object sender, EventArgs e)
		{
			DocumentPropertyUpdater.SaveAsAnswer = 4;
		}

		void EnableLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			AppSettings.SetAutoSaveAsDrawing(true);
			// TopMost is lifted while the message box is open so the box can appear above this
			// dialog, then restored.
			this.TopMost = false;
			MessageBox.Show(GetLocalizedText(2208));
			this.TopMost = true;
		}

		void DisableLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			AppSettings.SetAutoSaveAsDrawing(false);
			this.TopMost = false;
			MessageBox.Show(GetLocalizedText(2230));
			this.TopMost = true;
		}

		internal ConfirmDialog()
		{
			// The startup hook runs before InitializeComponent, so it precedes every resource
			// lookup made while building the controls.
			InvokeStartupHook();
			InitializeComponent();
		}

		static string GetLocalizedText(int id)
		{
			return ResourceLookup.StringResources.GetString(id);
		}

		static void InvokeStartupHook()
		{
			Startup.StartupInitializer.Initialize();
		}
	}
}

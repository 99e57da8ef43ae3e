/*
 * Shows an introduction help page, embedded as an MHT resource, in a browser control and can offer
 * a checkbox that turns off showing it at startup. The constructor writes the resource bytes to a
 * fresh temporary .mht file and navigates there. Closing the form writes the checkbox state back
 * into the ShowHelp user setting.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigurationManager
{
	class HelpDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.WebBrowser webBrowser;
		private CheckBox chkDontShow;
		private System.ComponentModel.IContainer components = null;
		private string helpFileName;

		public HelpDialog(bool ShowCheck)
		{
			InitializeComponent();
			chkDontShow.Visible = ShowCheck;
			// The checkbox holds the inverse of ShowHelp, so checked means the page is not shown
			// at startup.
			chkDontShow.Checked = !ConfigurationManager.Properties.Settings.Default.ShowHelp;

			// Without the checkbox, the browser fills the whole client area instead of leaving the
			// bottom strip for it.
			if (!ShowCheck)
			{
				webBrowser.Dock = DockStyle.Fill;
			}

			this.Text = string.Format(ConfigurationManager.Properties.Resources.IDS_HELP_CAPTION, Application.ProductName);

			string tempName = System.IO.Path.GetTempFileName();
			System.IO.File.Delete(tempName);
			System.IO.FileStream fs;

			// The .mht extension lets the browser recognize the content. CreateNew throws if a
			// file with this name already exists.
			tempName = System.IO.Path.ChangeExtension(tempName, ".mht");

			fs = new System.IO.FileStream(tempName, System.IO.FileMode.CreateNew);
			fs.Write(ConfigurationManager.Properties.Resources.Genesis_configuration_manager_introduction, 0, ConfigurationManager.Properties.Resources.Genesis_configuration_manager_introduction.Length);
			fs.Close();
			helpFileName = tempName;

			webBrowser.Navigate(tempName);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// The setting is saved on every close. When the checkbox was hidden it is unchanged,
			// so ShowHelp keeps its loaded value.
			ConfigurationManager.Properties.Settings.Default.ShowHelp = !chkDontShow.Checked;
			ConfigurationManager.Properties.Settings.Default.Save();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			if (helpFileName != null)
			{
				try
				{
					System.IO.File.Delete(helpFileName);
					helpFileName = null;
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.chkDontShow = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.AllowWebBrowserDrop = false;
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Top;
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(784, 529);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.WebBrowserShortcutsEnabled = false;
			// 
			// chkDontShow
			// 
			this.chkDontShow.AutoSize = true;
			this.chkDontShow.Location = new System.Drawing.Point(13, 535);
			this.chkDontShow.Name = "chkDontShow";
			this.chkDontShow.Size = new System.Drawing.Size(151, 17);
			this.chkDontShow.TabIndex = 1;
			this.chkDontShow.Text = "&Don\'t show Help at startup";
			this.chkDontShow.UseVisualStyleBackColor = true;
			// 
			// HelpDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 564);
			this.Controls.Add(this.chkDontShow);
			this.Controls.Add(this.webBrowser);
			this.MinimizeBox = false;
			this.Name = "HelpDialog";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Help";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}

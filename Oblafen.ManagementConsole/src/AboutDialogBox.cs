/*
 * Builds the About dialog in code: a label with the console name and assembly version, and one OK
 * button. The OK button is both AcceptButton and CancelButton, so Enter, Esc and a click all close
 * the dialog with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace Oblafen.ManagementConsole
{
	/// <summary>
	/// Modal dialog showing the console's name and version, closed with OK.
	/// </summary>
	public class AboutDialogBox : System.Windows.Forms.Form
	{
		const string PRODUCT_NAME = "Oblafen Management Console";

		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Button btnOK;

		public AboutDialogBox()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			// Layout is suspended while controls are sized and added. ResumeLayout(false) resumes
			// it without forcing an immediate layout pass.
			this.SuspendLayout();

			this.lblProduct.Location = new System.Drawing.Point(16, 16);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(280, 48);
			// GetType() returns the runtime type, so a subclass declared in another assembly would
			// show that assembly's version.
			this.lblProduct.Text = PRODUCT_NAME + Environment.NewLine + "Version " + GetType().Assembly.GetName().Version;

			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(112, 76);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 26);
			this.btnOK.Text = "OK";

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(312, 116);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialogBox";
			this.ShowInTaskbar = false;
			// The dialog is centred on its owner only when it is shown modally with a parent.
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About " + PRODUCT_NAME;
			this.ResumeLayout(false);
		}
	}
}

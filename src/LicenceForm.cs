namespace CyveDex
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.Win32;

	///<summary>Asks for a licence key and stores it in the registry, where the licence providers read it</summary>
	public class LicenceForm : Form
	{
		private string typeName;
		private TextBox keyBox;
		private Button okButton;
		private Button cancelButton;

		///<summary>Creates the form for the licence of the named type</summary>
		///<param name="TypeName">The full name of the licensed type</param>
		public LicenceForm(string TypeName)
		{
			this.typeName = TypeName;
			InitializeComponent();
		}

		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor </summary>
		private void InitializeComponent()
		{
			this.keyBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();

			this.keyBox.Bounds = new Rectangle(12, 12, 268, 20);

			this.okButton.Text = "OK";
			this.okButton.Bounds = new Rectangle(124, 44, 75, 23);
			this.okButton.Click += new EventHandler(this.OnOkClick);

			this.cancelButton.Text = "Cancel";
			this.cancelButton.Bounds = new Rectangle(205, 44, 75, 23);
			this.cancelButton.DialogResult = DialogResult.Cancel;

			this.Text = "Licence key for " + this.typeName;
			this.ClientSize = new Size(292, 79);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.keyBox, this.okButton, this.cancelButton});
		}

		///<summary>Stores the entered key as the value RegKey of the type's registry key</summary>
		private void OnOkClick(object sender, EventArgs e)
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\EllaRel\\" + this.typeName);
			key.SetValue("RegKey", this.keyBox.Text);
			key.Close();
			this.DialogResult = DialogResult.OK;
		}
	}
}

using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror.ui.registrationcontrols
{
	/// <summary>
	/// Dialog for the prefix used when saving registered series; OK and Cancel only set
	/// DialogResult, and the caller reads the prefix through getPrefix.
	/// </summary>
	public class RegistrationSaveDialogCLR : Form
	{
		private Label prefixLabel;

		private TextBox prefixTextBox;

		private Button button1;

		private Button button2;

		private IContainer components;

		public RegistrationSaveDialogCLR()
		{
			RegistrationSaveDialogCLR registrationSaveDialogCLR = this;
			registrationSaveDialogCLR.InitializeComponent();
			LocaleResourceManager localeResourceManager = null;
			// InitializeComponent must run first, because prefixTextBox is created there and this
			// lookup fills it with the localized default prefix.
			localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			string stringResource = localeResourceManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "RegisteredSeriesPrefix");
			prefixTextBox.Text = stringResource;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			RegistrationSaveDialogCLR registrationSaveDialogCLR = this;
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationSaveDialogCLR));
			registrationSaveDialogCLR.prefixLabel = new Label();
			registrationSaveDialogCLR.prefixTextBox = new TextBox();
			registrationSaveDialogCLR.button1 = new Button();
			registrationSaveDialogCLR.button2 = new Button();
			registrationSaveDialogCLR.SuspendLayout();
			componentResourceManager.ApplyResources(registrationSaveDialogCLR.prefixLabel, "prefixLabel");
			registrationSaveDialogCLR.prefixLabel.ForeColor = Color.White;
			registrationSaveDialogCLR.prefixLabel.Name = "prefixLabel";
			componentResourceManager.ApplyResources(registrationSaveDialogCLR.prefixTextBox, "prefixTextBox");
			registrationSaveDialogCLR.prefixTextBox.Name = "prefixTextBox";
			registrationSaveDialogCLR.button1.BackColor = Color.Transparent;
			registrationSaveDialogCLR.button1.BackgroundImage = Properties.Resources.blackButton;
			componentResourceManager.ApplyResources(registrationSaveDialogCLR.button1, "button1");
			registrationSaveDialogCLR.button1.DialogResult = DialogResult.OK;
			registrationSaveDialogCLR.button1.ForeColor = Color.White;
			registrationSaveDialogCLR.button1.Name = "button1";
			registrationSaveDialogCLR.button1.UseVisualStyleBackColor = false;
			registrationSaveDialogCLR.button2.BackColor = Color.Transparent;
			registrationSaveDialogCLR.button2.BackgroundImage = Properties.Resources.blackButton;
			componentResourceManager.ApplyResources(registrationSaveDialogCLR.button2, "button2");
			registrationSaveDialogCLR.button2.DialogResult = DialogResult.Cancel;
			registrationSaveDialogCLR.button2.ForeColor = Color.White;
			registrationSaveDialogCLR.button2.Name = "button2";
			registrationSaveDialogCLR.button2.UseVisualStyleBackColor = false;
			componentResourceManager.ApplyResources(registrationSaveDialogCLR, "$this");
			registrationSaveDialogCLR.AutoScaleMode = AutoScaleMode.Font;
			registrationSaveDialogCLR.BackColor = Color.Black;
			registrationSaveDialogCLR.Controls.Add(registrationSaveDialogCLR.button2);
			registrationSaveDialogCLR.Controls.Add(registrationSaveDialogCLR.button1);
			registrationSaveDialogCLR.Controls.Add(registrationSaveDialogCLR.prefixTextBox);
			registrationSaveDialogCLR.Controls.Add(registrationSaveDialogCLR.prefixLabel);
			registrationSaveDialogCLR.FormBorderStyle = FormBorderStyle.FixedDialog;
			registrationSaveDialogCLR.Name = "RegistrationSaveDialogCLR";
			registrationSaveDialogCLR.ResumeLayout(false);
			registrationSaveDialogCLR.PerformLayout();
		}

		/// <summary>
		/// Returns whatever the user left in the box, which may be empty.
		/// </summary>
		public virtual string getPrefix()
		{
			return prefixTextBox.Text;
		}
	}
}

/*
 * Asks the user for the prefix used when saving registered series. The constructor builds the
 * controls and then fills the text box with the localized default, so the box starts with that
 * text. When the form is shown modally, each button closes it with its DialogResult, and the
 * caller then reads the box.
 */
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
			this.InitializeComponent();
			LocaleResourceManager localeResourceManager = null;
			// InitializeComponent must run first, because prefixTextBox is created there and this
			// lookup fills it with the localized default prefix.
			localeResourceManager = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			string stringResource = localeResourceManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.registrationcontrols.resources.UIregistrationcontrolsRes", "RegisteredSeriesPrefix");
			prefixTextBox.Text = stringResource;
		}

		/// <summary>
		/// Releases the component container only on an explicit Dispose, not on the finalizer path,
		/// then lets Form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the label, the box and two buttons. Text, size and position come from the
		/// resources under the keys passed to ApplyResources, while colours and the black button
		/// image are set here. SuspendLayout holds off layout until ResumeLayout.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationSaveDialogCLR));
			this.prefixLabel = new Label();
			this.prefixTextBox = new TextBox();
			this.button1 = new Button();
			this.button2 = new Button();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.prefixLabel, "prefixLabel");
			this.prefixLabel.ForeColor = Color.White;
			this.prefixLabel.Name = "prefixLabel";
			componentResourceManager.ApplyResources(this.prefixTextBox, "prefixTextBox");
			this.prefixTextBox.Name = "prefixTextBox";
			this.button1.BackColor = Color.Transparent;
			this.button1.BackgroundImage = Properties.Resources.blackButton;
			componentResourceManager.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = DialogResult.OK;
			this.button1.ForeColor = Color.White;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = false;
			this.button2.BackColor = Color.Transparent;
			this.button2.BackgroundImage = Properties.Resources.blackButton;
			componentResourceManager.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = DialogResult.Cancel;
			this.button2.ForeColor = Color.White;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = false;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Black;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.prefixTextBox);
			this.Controls.Add(this.prefixLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "RegistrationSaveDialogCLR";
			this.ResumeLayout(false);
			this.PerformLayout();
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

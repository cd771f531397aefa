/*
 * Builds the keep-or-delete prompt shown while the database is uninstalled. It is a control with
 * yes and no buttons laid out from its resources, wrapped in an installer dialog whose title and
 * banner are localized strings. Callers show the form returned by getDialog and read Yes as keep.
 */
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
	public class KeepDatabase : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button yesButton;
		private System.Windows.Forms.Button noButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private static LocaleResourceManager lrm;
		private System.ComponentModel.Container components;
		private KeepDatabase.Dialog dialog;

		/// <summary>
		/// Binds the resource manager on first call and caches it statically, with no lock around
		/// the bind.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm == null)
			{
				lrm = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			}
			return lrm;
		}

		private static string getStringResource(string key)
		{
			string stringResource = getLrmInstance().getStringResource((object)java.lang.Class.FromType(typeof(KeepDatabase)), "lornevia.application.plugin.installer.PluginInstallerResource", key);
			return stringResource;
		}

		public KeepDatabase()
		{
			this.components = null;
			this.InitializeComponent();
			this.dialog = new KeepDatabase.Dialog(this);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public virtual System.Windows.Forms.Form getDialog()
		{
			return this.dialog;
		}
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeepDatabase));
			this.label1 = new System.Windows.Forms.Label();
			this.yesButton = new System.Windows.Forms.Button();
			this.noButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			resources.ApplyResources((object)this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources((object)this.yesButton, "yesButton");
			this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.yesButton.Name = "yesButton";
			resources.ApplyResources((object)this.noButton, "noButton");
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noButton.Name = "noButton";
			resources.ApplyResources((object)this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.Controls.Add((System.Windows.Forms.Control)this.groupBox1);
			this.Controls.Add((System.Windows.Forms.Control)this.noButton);
			this.Controls.Add((System.Windows.Forms.Control)this.yesButton);
			this.Controls.Add((System.Windows.Forms.Control)this.label1);
			resources.ApplyResources((object)this, "$this");
			this.Name = "KeepDatabase";
			this.ResumeLayout(false);
		}

		private class Dialog : InstallerDialog
		{
			public Dialog(KeepDatabase owner) : base(KeepDatabase.getStringResource("KeepDatabaseTitle"), KeepDatabase.getStringResource("KeepDatabaseBanner"), owner)
			{
				// Enter presses the yes button, so the default answer keeps the database.
				this.AcceptButton = owner.yesButton;
			}
		}
	}
}

/*
 * Dialog that adds or edits one DICOM node in the tables held by DicomNodeEditorCore, all of which
 * are keyed by the node's title. Given a title, the constructor fills the boxes from those tables;
 * given an empty title, it starts a new node. Leaving the title box cleans the title and may
 * prefill the host. OK writes the boxes back under the new title, drops the old entries and asks
 * the core to refresh its nodes.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using com.ms.vjsharp.lang;

using lornevia.util;

namespace lornevia.application.ui.dicomnodeeditor
{
	public class NewDicomNode : Form
	{
		public NewDicomNode(DicomNodeEditorCore core, String title)
		{
			klass = ObjectImpl.getClass(this);
			InitializeComponent();
			
			this.core = core;

			// An empty title means a new node; otherwise every box is loaded from the core's
			// tables under that title, and the title is kept in originalTitle so OK can remove the
			// old entries.
			if (! ObjectImpl.equals(title,""))
			{
				originalTitle = title;
				textBoxTitle.Text       = title;
				textBoxAlias.Text       = (string)core.getAliases().get(title);
				textBoxDesc.Text        = (string)core.getDescriptions().get(title);
				textBoxPort.Text        = (string)core.getPorts().get(title);
				textBoxHost.Text        = (string)core.getHosts().get(title);
				// The host box is locked when the edited node is the local AE title.
				if (ObjectImpl.equals(title, core.getLocalAETitle()))
				{
					textBoxHost.Enabled = false;
				}
			}
			else
			{
				textBoxPort.Text        = "4444";
			}
		}


		/// <summary>
		/// One-slot array shared by all dialogs, filled on first use; the array object also serves
		/// as the lock.
		/// </summary>
		static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private java.lang.Class klass;

		private string fileBase = "lornevia.application.ui.dicomnodeeditor.DicomNodeEditorResource";
		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lock: the outer test avoids locking once the manager is bound, and
			// the inner test stops two threads from both binding it.
			if (lrm[0] == null) lock(lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			return lrm[0];
		}
		private string getStringResource(string key)
		{
			// Looks up the key in the resource base named by fileBase, relative to this dialog's
			// class.
			return getLrmInstance().getStringResource(klass,fileBase,key);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDicomNode));
			this.labelTitle = new System.Windows.Forms.Label();
			this.textBoxTitle = new System.Windows.Forms.TextBox();
			this.textBoxAlias = new System.Windows.Forms.TextBox();
			this.labelAlias = new System.Windows.Forms.Label();
			this.textBoxDesc = new System.Windows.Forms.TextBox();
			this.labelDesc = new System.Windows.Forms.Label();
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.labelHost = new System.Windows.Forms.Label();
			this.textBoxPort = new System.Windows.Forms.TextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.AccessibleDescription = null;
			this.labelTitle.AccessibleName = null;
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Font = null;
			this.labelTitle.Name = "labelTitle";
			// 
			// textBoxTitle
			// 
			this.textBoxTitle.AccessibleDescription = null;
			this.textBoxTitle.AccessibleName = null;
			resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
			this.textBoxTitle.BackgroundImage = null;
			this.textBoxTitle.Font = null;
			this.textBoxTitle.Name = "textBoxTitle";
			this.textBoxTitle.LostFocus += new System.EventHandler(this.textBoxTitle_LostFocus);
			// 
			// textBoxAlias
			// 
			this.textBoxAlias.AccessibleDescription = null;
			this.textBoxAlias.AccessibleName = null;
			resources.ApplyResources(this.textBoxAlias, "textBoxAlias");
			this.textBoxAlias.BackgroundImage = null;
			this.textBoxAlias.Font = null;
			this.textBoxAlias.Name = "textBoxAlias";
			// 
			// labelAlias
			// 
			this.labelAlias.AccessibleDescription = null;
			this.labelAlias.AccessibleName = null;
			resources.ApplyResources(this.labelAlias, "labelAlias");
			this.labelAlias.Font = null;
			this.labelAlias.Name = "labelAlias";
			// 
			// textBoxDesc
			// 
			this.textBoxDesc.AccessibleDescription = null;
			this.textBoxDesc.AccessibleName = null;
			resources.ApplyResources(this.textBoxDesc, "textBoxDesc");
			this.textBoxDesc.BackgroundImage = null;
			this.textBoxDesc.Font = null;
			this.textBoxDesc.Name = "textBoxDesc";
			// 
			// labelDesc
			// 
			this.labelDesc.AccessibleDescription = null;
			this.labelDesc.AccessibleName = null;
			resources.ApplyResources(this.labelDesc, "labelDesc");
			this.labelDesc.Font = null;
			this.labelDesc.Name = "labelDesc";
			// 
			// textBoxHost
			// 
			this.textBoxHost.AccessibleDescription = null;
			this.textBoxHost.AccessibleName = null;
			resources.ApplyResources(this.textBoxHost, "textBoxHost");
			this.textBoxHost.BackgroundImage = null;
			this.textBoxHost.Font = null;
			this.textBoxHost.Name = "textBoxHost";
			// 
			// labelHost
			// 
			this.labelHost.AccessibleDescription = null;
			this.labelHost.AccessibleName = null;
			resources.ApplyResources(this.labelHost, "labelHost");
			this.labelHost.Font = null;
			this.labelHost.Name = "labelHost";
			// 
			// textBoxPort
			// 
			this.textBoxPort.AccessibleDescription = null;
			this.textBoxPort.AccessibleName = null;
			resources.ApplyResources(this.textBoxPort, "textBoxPort");
			this.textBoxPort.BackgroundImage = null;
			this.textBoxPort.Font = null;
			this.textBoxPort.Name = "textBoxPort";
			// 
			// labelPort
			// 
			this.labelPort.AccessibleDescription = null;
			this.labelPort.AccessibleName = null;
			resources.ApplyResources(this.labelPort, "labelPort");
			this.labelPort.Font = null;
			this.labelPort.Name = "labelPort";
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// NewDicomNode
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBoxPort);
			this.Controls.Add(this.textBoxHost);
			this.Controls.Add(this.textBoxDesc);
			this.Controls.Add(this.textBoxAlias);
			this.Controls.Add(this.textBoxTitle);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.labelHost);
			this.Controls.Add(this.labelDesc);
			this.Controls.Add(this.labelAlias);
			this.Controls.Add(this.labelTitle);
			this.Font = null;
			this.Icon = null;
			this.Name = "NewDicomNode";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.TextBox textBoxAlias;
		private System.Windows.Forms.Label labelAlias;
		private System.Windows.Forms.TextBox textBoxDesc;
		private System.Windows.Forms.Label labelDesc;
		private System.Windows.Forms.TextBox textBoxHost;
		private System.Windows.Forms.Label labelHost;
		private System.Windows.Forms.TextBox textBoxPort;
		private System.Windows.Forms.Label labelPort;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private readonly DicomNodeEditorCore core;
		/// <summary>
		/// Stays empty for a new node; OK and the title box both test it against the empty string.
		/// </summary>
		private string originalTitle = "";
		private bool   uiChangeOnly = false;

		// The following values should be returned in resource.
		private static string DEFAULT_LEVEL      = "1"; // STUDY, as the node's Level line reads it (a number)

		/// <summary>
		/// Validates the boxes, then replaces the node's entries in the core's tables and marks the
		/// core as modified.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// If no box was edited, the dialog closes and leaves the core untouched.
			if (! this.textBoxTitle.Modified &&
				! this.textBoxAlias.Modified &&
				! this.textBoxDesc.Modified &&
				! this.textBoxHost.Modified &&
				! this.textBoxPort.Modified)
			{
				this.Close();
				return;
			}
			string title = textBoxTitle.Text;
			// Title, host and port must be filled; alias and description may stay empty. On
			// failure the dialog stays open.
			if (ObjectImpl.equals(title,"")    ||
				ObjectImpl.equals(textBoxHost.Text,"") ||
				ObjectImpl.equals(textBoxPort.Text,""))
			{
				MessageBox.Show(getStringResource("EmptyValuesWarning"));
				return;
			}

			// When editing, every table entry under the old title is removed first, so a rename
			// leaves no stale rows behind.
			if (! ObjectImpl.equals (originalTitle,""))
			{
				core.getTitles ().remove       (originalTitle);
				core.getAliases ().remove      (originalTitle);
				core.getDescriptions ().remove (originalTitle);
				core.getPorts ().remove        (originalTitle);
				core.getHosts ().remove        (originalTitle);
				core.getLevels ().remove       (originalTitle);

				// Renaming the local node also moves the local AE title to the new name.
				if (ObjectImpl.equals(originalTitle, core.getLocalAETitle()) && 
					! ObjectImpl.equals(originalTitle, title))
				{
					core.setLocalAETitle(title);
				}
			}
			core.getTitles().add(title);
			core.getAliases().put(title, textBoxAlias.Text);
			core.getDescriptions().put(title, textBoxDesc.Text);
			core.getPorts().put(title, textBoxPort.Text);
			core.getHosts().put(title, textBoxHost.Text);
			// The level is not shown in the dialog. It is always reset from the preference, or
			// STUDY (1) if unset, so an edit replaces any earlier level.
			core.getLevels().put(title, lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.ui.dicomnodeeditor.NewDicomNode)), "DcConfig.NewDicomNode.Level", DEFAULT_LEVEL));
		
			// Runs only after all tables hold the new entries.
			core.updateDicomNodes(false);
			core.set_Modified(true);
			this.Close ();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Replaces spaces in the title with underscores after a warning; for example "CT SCAN"
		/// becomes "CT_SCAN".
		/// </summary>
		private void textBoxTitle_LostFocus(object sender, System.EventArgs e)
		{
			String title = textBoxTitle.Text;
			if (title.Length > 0)
			{
				if (title.IndexOf(" ") >= 0)
				{
					MessageBox.Show(getStringResource("SpaceAreNotAllowed"));
				}
				title = title.Replace(' ','_');
				textBoxTitle.Text = title;
				// The host is prefilled with the lower-cased title ("ct_scan") only when it is
				// empty, a local AE title exists, and the node being edited is not the local one.
				if (ObjectImpl.equals(textBoxHost.Text,"") &&
					core.getLocalAETitle() != null && 
					! ObjectImpl.equals(core.getLocalAETitle(), originalTitle))
				{
					textBoxHost.Text = title.ToLower();
				}
			}
		}
	}
}

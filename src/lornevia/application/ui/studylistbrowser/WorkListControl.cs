/*
 * A user control whose layout is built entirely in InitializeComponent: a beige, 3D-bordered panel
 * holding a close button and a second 3D-bordered panel holding a full-row-select tree view. Text,
 * sizes and docking for each part come from the control's resource file through
 * ComponentResourceManager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using com.ms.vjsharp;
using java;
using java.lang;
using java.util;


namespace lornevia.application.ui.studylistbrowser
{
	///<summary>
	/// Summary description for WorkList.
	///</summary>
	
	public class WorkListControl : System.Windows.Forms.UserControl
	{
		///<summary>
		/// Required designer variable.
		///</summary>
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TreeView m_TreeView;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button m_CloseBtn;

		public WorkListControl()
		{
			//
			// Required for Windows Form Designer support
			//
			this.components = null;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is only released when it was actually set; the null check
			// keeps Dispose from throwing when it stays null.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		///<summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkListControl));
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.panel2 = new System.Windows.Forms.Panel();
			this.m_TreeView = new System.Windows.Forms.TreeView();
			this.panel1 = new System.Windows.Forms.Panel();
			this.m_CloseBtn = new System.Windows.Forms.Button();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// contextMenu
			//
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
															this.menuItem1});
			//
			// menuItem1
			//
			this.menuItem1.Index = 0;
			resources.ApplyResources(this.menuItem1, "menuItem1");
			//
			// panel2
			//
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.m_TreeView);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			//
			// m_TreeView
			//
			this.m_TreeView.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.m_TreeView, "m_TreeView");
			this.m_TreeView.FullRowSelect = true;
			this.m_TreeView.ItemHeight = 20;
			this.m_TreeView.Name = "m_TreeView";
			//
			// panel1
			//
			this.panel1.BackColor = System.Drawing.Color.Beige;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.m_CloseBtn);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			//
			// m_CloseBtn
			//
			resources.ApplyResources(this.m_CloseBtn, "m_CloseBtn");
			this.m_CloseBtn.Name = "m_CloseBtn";
			//
			// WorkListControl
			//
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Name = "WorkListControl";
			resources.ApplyResources(this, "$this");
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs ObjectImpl.clone on this first, then returns base.MemberwiseClone, which is a
		/// shallow copy, so child controls are shared with the original.
		/// </summary>
		public new virtual System.Object MemberwiseClone()
		{
			global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}

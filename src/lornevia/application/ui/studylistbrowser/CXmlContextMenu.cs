using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.CompilerServices;
using com.ms.vjsharp;
using java;
using java.lang;
using java.util;


namespace lornevia.application.ui.studylistbrowser
{
	///<summary>
	/// Summary description for XmlContextMenu.
	///</summary>
	
	public class CXmlContextMenu : System.Windows.Forms.ContextMenu
	{
		private System.ComponentModel.Container components;

		public CXmlContextMenu(XmlNode XmlNodeMenu)
			: 
			base()
		{
			this.components = null;
			// Only direct MenuItem children are taken; deeper items are left for each CMenuItem to
			// build.
			XmlNodeList XmlSubMenus = XmlNodeMenu.SelectNodes("MenuItem");
			for (int i = 0; i < XmlSubMenus.Count; i++)
			{
				XmlNode XmlActMenu = XmlSubMenus.Item(i);
				CMenuItem menuItem = new CMenuItem(XmlActMenu);
				// Inserting at index i keeps menu order equal to document order.
				this.MenuItems.Add(i, menuItem);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				// Components is normally null since InitializeComponent is never called, so this
				// usually only runs base disposal.
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		///<summary>
		/// Initializes all components of the current control
		/// except the parent menu.
		///</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		public new virtual System.Object MemberwiseClone()
		{
			global::com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}

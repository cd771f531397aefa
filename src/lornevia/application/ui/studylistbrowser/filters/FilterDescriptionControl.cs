/*
 * Shows a filter's description as read-only text in a rich text box next to a label.
 * UpdateDescription clears the box, splits the description on carriage returns, turns tabs into
 * four spaces, drops line feeds, and adds each piece as its own line.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.ui.studylistbrowser.filters
{
	public class FilterDescriptionControl : System.Windows.Forms.UserControl
	{

		private System.Windows.Forms.Label m_SummaryFilterLabel;
		private System.Windows.Forms.RichTextBox m_Description;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public FilterDescriptionControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public virtual void UpdateDescription(Filter filter)
		{
			m_Description.Clear();
			// With a null filter or description, the box is left empty.
			if (filter == null || filter.getDescription() == null)
			{
				return ;
			}
			String[] allDescriptions;
			System.Char splitter = '\r';
			String timeStr = filter.getDescription();
			// For example, "a\r\n\tb" splits into "a" and "\n\tb", which are written as "a" and "
			// b", one per line.
			allDescriptions = timeStr.Split(new char[]{splitter});
			System.Char replaceChar;    
			System.Char replaceChar_Enter;

			for (int i = allDescriptions.Length, j = 0; j < i; j++)
			{
				replaceChar = '\t';
				replaceChar_Enter = '\n';
				String strReplace = (allDescriptions[j].Replace(new System.String(replaceChar, 1), "    "));
				// Strips the line feed that follows each carriage return in CRLF text.
				strReplace = strReplace.Replace(new System.String(replaceChar_Enter, 1), "");
				strReplace = new System.Text.StringBuilder().Append(strReplace).Append("\n").ToString();
				// Assigning SelectedText inserts at the caret, which stays after the last insert,
				// so the pieces appear in order.
				this.m_Description.SelectedText = strReplace;

			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterDescriptionControl));
			this.m_SummaryFilterLabel = new System.Windows.Forms.Label();
			this.m_Description = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// m_SummaryFilterLabel
			// 
			resources.ApplyResources(this.m_SummaryFilterLabel, "m_SummaryFilterLabel");
			this.m_SummaryFilterLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_SummaryFilterLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_SummaryFilterLabel.Name = "m_SummaryFilterLabel";
			// 
			// m_Description
			// 
			resources.ApplyResources(this.m_Description, "m_Description");
			this.m_Description.BackColor = System.Drawing.SystemColors.Info;
			this.m_Description.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_Description.Name = "m_Description";
			this.m_Description.ReadOnly = true;
			// 
			// FilterDescriptionControl
			// 
			this.Controls.Add(this.m_SummaryFilterLabel);
			this.Controls.Add(this.m_Description);
			this.Name = "FilterDescriptionControl";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion
	} // class FilterDescriptionControl

}

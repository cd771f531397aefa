/*
 * Shows a small borderless wait form with a read-only message and a wait cursor, while a
 * caller-supplied runnable does its work. When the form loads, it posts a RunAndCloseTask to the
 * Postmaster found through ContextBroker. That task runs the runnable and then closes the form in
 * a finally block, so the form closes even when the runnable throws. The form has no control box,
 * so closing depends on this task.
 */
using System;
using System.Drawing;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.toolkit;

using System.ComponentModel;
namespace lornevia.util
{
    public class ServerCodeSearch:System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		/// Required designer variable.
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The work to perform while the form is shown, run once by RunAndCloseTask.
		/// </summary>
		private java.lang.Runnable runnable;

		public ServerCodeSearch(java.lang.Runnable runnable)
		{
			this.InitializeComponent();
			this.runnable = runnable;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[JavaFlags(4)]
		protected override void  Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Required method for Designer support - do not modify</summary>
		/// the contents of this method with the code editor.
		private void  InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.textBox1.Anchor =( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(- 3, 12);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(324, 20);
			this.textBox1.TabIndex = 0;
			this.textBox1.TabStop = false;
			this.textBox1.Text = "Please wait while available server codes are retrieved...";
			this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBox1.UseWaitCursor = true;
            this.AutoScaleDimensions=new System.Drawing.SizeF(6f,13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(322, 46);
			this.ControlBox = false;
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerCodeSearch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Server Code Search";
			this.UseWaitCursor = true;
			this.Load += new System.EventHandler(this.ServerCodeSearch_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Posting from the Load event means the work is queued only after the form exists, so the
		/// task has a live form to close.
		/// </summary>
		private void  ServerCodeSearch_Load(Object sender, System.EventArgs e)
		{
			((Postmaster) ContextBroker.bindToObject("#Postmaster")).post(new ServerCodeSearch.RunAndCloseTask(this));
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		virtual public Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}


		[InnerAttribute()]
		[JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		public class RunAndCloseTask:java.lang.Runnable
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ServerCodeSearch form;

			/// <summary>
			/// The form closes however the runnable ends (a failed search, e.g. where WMI is not
			/// there, leaves no adapters); the Postmaster logs an exception.
			/// </summary>
			virtual public void  run()
			{
				try
				{
					// Any exception here still propagates after the finally block has closed the
					// form.
					this.form.runnable.run();
				}
				finally
				{
					this.form.Close();
				}
			}

			public RunAndCloseTask(ServerCodeSearch form)
			{
				this.form = form;
				if (form == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(form);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			virtual public Object MemberwiseClone()
			{
                com.ms.vjsharp.lang.ObjectImpl.clone( this );
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString( this );
			}
		}
	}
}

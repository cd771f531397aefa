namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Status bar that paints its own panels and sizing grip instead of relying on the native
	/// control's drawing.
	/// </summary>
	public class NetStatusBar : System.Windows.Forms.StatusBar
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public NetStatusBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Turn on the styles that we need to paint ourselves.
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint |
				System.Windows.Forms.ControlStyles.AllPaintingInWmPaint |
				System.Windows.Forms.ControlStyles.DoubleBuffer, true);
		}

		#region Designer Created Code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		protected override void OnDrawItem(System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
		{
			 base.OnDrawItem(sbdevent);
		}

		/// <summary>
		/// Panels are laid out left to right, each starting where the previous one ended; the grip
		/// is drawn into a fixed 16 by 16 square at the bottom right corner.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			bool sg = true; 

			System.Collections.IEnumerator theEnumerator = this.Panels.GetEnumerator();
			int x = 0;

			while (theEnumerator.MoveNext())
			{
				// Each panel rectangle is two pixels narrower than the panel and starts two pixels
				// down, so adjacent panels keep a visible gap.
				OnDrawItem(new System.Windows.Forms.StatusBarDrawItemEventArgs(e.Graphics, this.Font, 
					new System.Drawing.Rectangle(x, 2, ((System.Windows.Forms.StatusBarPanel)(theEnumerator.Current)).Width - 2, this.Height -1),
					0, System.Windows.Forms.DrawItemState.Default, 
					((System.Windows.Forms.StatusBarPanel)(theEnumerator.Current))));

				x += ((System.Windows.Forms.StatusBarPanel)(theEnumerator.Current)).Width;
			}

			if (this.SizingGrip == sg)
			{
				System.Windows.Forms.ControlPaint.DrawSizeGrip(e.Graphics, 
					System.Drawing.SystemColors.Control,new System.Drawing.Rectangle( this.Width - 17,this.Height- 17,16,16));	
			}

			// Called after the custom drawing, so anything the base class paints lands on top of
			// the panels.
			base.OnPaint(e);
		}
		#endregion
	}
}

using System.Windows.Forms;
namespace lornevia.application.mirror.imaging.utilities
{
	public class ApplicationBusy
	{
		public int numWaits = 0;
		public Cursor lastCursor = null;
		public Cursor busyCursor = null;

		private UserControl control = null;

		public ApplicationBusy(
			IResponseProduct product)
		{
			// By default a WAIT cursor is used.
			busyCursor = Cursors.WaitCursor;

			if (product is System.Windows.Forms.UserControl)
				this.control = (System.Windows.Forms.UserControl)product;
		}

		public virtual void setCursor(
			System.Windows.Forms.Cursor cursor)
		{
			// Set the busy cursor
			this.busyCursor = cursor;

			// Immediately switch to it if we are in busy mode
			if ((this.numWaits > 0) && (control != null))
				control.Cursor = cursor;
		}

		public virtual void push()
		{
			++numWaits;
			if (this.control != null)
			{
				// Only the outermost wait remembers the cursor to restore
				if (numWaits == 1)
					this.lastCursor = this.control.Cursor;
				this.control.Cursor = this.busyCursor;
			}
		}

		public virtual void pop()
		{
			// More pops than pushes drive the count negative, and every such pop still restores
			// lastCursor.
			--numWaits;

			// If everybody ready?
			if (numWaits > 0)
				return;

			// Reset cursor if nobody is waiting anymore
			if (this.control != null)
			{
				this.control.Cursor = this.lastCursor;
				this.lastCursor = null;
			}
		}
	}
}

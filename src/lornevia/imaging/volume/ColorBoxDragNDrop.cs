using System;

namespace lornevia.imaging.volume
{
	using Point = System.Drawing.Point;
	using Color = System.Drawing.Color;
	using Control = System.Windows.Forms.Control;
	using DataFormats = System.Windows.Forms.DataFormats;
	using DragAction = System.Windows.Forms.DragAction;
	using DragDropEffects = System.Windows.Forms.DragDropEffects;
	using DragEventArgs = System.Windows.Forms.DragEventArgs;
	using DragEventHandler = System.Windows.Forms.DragEventHandler;
	using Form = System.Windows.Forms.Form;
	using MouseButtons = System.Windows.Forms.MouseButtons;
	using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
	using MouseEventHandler = System.Windows.Forms.MouseEventHandler;
	
        /// <summary>Implements drag and drop functionality for the colour dot</summary>
	public class ColorBoxDragNDrop : System.Windows.Forms.Label
	{
		
		/// <summary>Variable to store the offset of the working area origin from screen origin </summary>
		private static Point screenOffset;
		
		/// <summary>Variable to store the reference to the colour dot from which drag is initiated</summary>
		private static ColorBoxDragNDrop Source;
		
		private bool dragging;
		
		/// <summary>Creates a new colour dot </summary>
		public ColorBoxDragNDrop() : base()
		{
			// dragging stops MouseMove from starting a second drag while the button stays down
			// after the first drag ends.
			dragging = false;
			this.AllowDrop = true;
			this.DragEnter += new DragEventHandler(this.colorBox_DragEnter);
			this.DragDrop += new DragEventHandler(this.colorBox_DragDrop);
			this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.colorBox_QueryContinueDrag);
			this.DragOver += new DragEventHandler(this.colorBox_DragOver);
			this.MouseMove += new MouseEventHandler(this.colorBox_MouseMove);
			this.MouseDown += new MouseEventHandler(this.colorBox_MouseDown);
			this.Name = "ColorBoxDragNDrop";
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
		}
		
		/// <summary> Event handler for when mouse button is pressed on the color dot</summary>
		private void  colorBox_MouseDown(System.Object sender, MouseEventArgs e)
		{
			Control ctrl = (Control) sender;
			
			// A right click opens a colour picker; the colour is changed only when the user
			// confirms with OK.
			if (e.Button.Equals((System.Windows.Forms.MouseButtons.Right)))
			{
				System.Windows.Forms.ColorDialog colorPicker = new System.Windows.Forms.ColorDialog();
				colorPicker.Color = ctrl.BackColor;
				colorPicker.AllowFullOpen = true;
				colorPicker.ShowHelp = true;
				
				if (colorPicker.ShowDialog().Equals((System.Windows.Forms.DialogResult.OK)))
				{
					System.Drawing.Color selectedColor = colorPicker.Color;
					ctrl.BackColor = selectedColor;
				}
			}
			else if (e.Button.Equals((System.Windows.Forms.MouseButtons.Left)))
			{
				// Source is static, so only one swatch at a time can be the drag origin, shared
				// across every instance.
				Source = (ColorBoxDragNDrop) ctrl;
				dragging = false;
			}
		}
		
		/// <summary> Event handler for when mouse button is moved over the color dot</summary>
		private void  colorBox_MouseMove(System.Object sender, MouseEventArgs e)
		{
			Control ctrl = (Control) sender;
			
			if (e.Button.Equals((System.Windows.Forms.MouseButtons.Left)) && (!dragging))
			{
				// The working-area origin is recorded so QueryContinueDrag can convert the cursor
				// position to desktop coordinates.
				screenOffset = System.Windows.Forms.SystemInformation.WorkingArea.Location;
				System.Drawing.Color selectedColor = ctrl.BackColor;
				// The colour is carried as "R G B" decimal text, which DragDrop splits on spaces.
				System.String colour = selectedColor.R.ToString() + " " + selectedColor.G.ToString() + " " + selectedColor.B.ToString();
				// Drop is turned off on the source during the blocking DoDragDrop call, so a
				// swatch cannot be dropped onto itself.
				Source.AllowDrop = false;
				Source.DoDragDrop(colour, DragDropEffects.All);
				Source.AllowDrop = true;
				dragging = true;
			}
		}
		
		/// <summary> Event handler for when the dragged color enters the space of another colour dot</summary> 
		private void  colorBox_DragEnter(System.Object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		
		/// <summary> Event handler for dragging and dropping color from one colour dot onto another</summary>
		private void  colorBox_DragDrop(System.Object sender, DragEventArgs e)
		{
			Control ctrl = (Control) sender;
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				System.Object data = e.Data.GetData(DataFormats.StringFormat);
				if (e.Effect.Equals((System.Windows.Forms.DragDropEffects.Copy)))
				{
					System.String colorData = data.ToString();
					System.String[] rgb = colorData.Split(' ');
					// The alpha channel is not carried, so the dropped colour is always opaque.
					Color selectedColor = Color.FromArgb(System.Int32.Parse(rgb[0]), System.Int32.Parse(rgb[1]), System.Int32.Parse(rgb[2]));
					ctrl.BackColor = selectedColor;
				}
			}
		}
		
		/// <summary> Event handler for when the dragged color goes over another colour dot</summary> 
		private void  colorBox_DragOver(System.Object sender, DragEventArgs e)
		{
			// A KeyState of 1 means only the left mouse button is held, with no modifier keys;
			// other states keep the effect set earlier.
			if (e.Data.GetDataPresent(DataFormats.StringFormat) && e.KeyState == 1)
			{
				e.Effect = DragDropEffects.Copy;
			}
		}
		
		/// <summary> Event handler for when the dragged color goes over a place on the form where color drop is not allowed</summary>
		private void  colorBox_QueryContinueDrag(System.Object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			Control ctrl = (Control) sender;
			Form form = ctrl.FindForm();
			
			//Add screen origin offset (0,0) with the working area origin
			System.Drawing.Point absCursorPosition = Control.MousePosition;
			
			// The drag is cancelled once the cursor, offset by the working-area origin, leaves the
			// bounds of the owning form.
			if (absCursorPosition.X - screenOffset.X < form.DesktopBounds.Left || absCursorPosition.X - screenOffset.X > form.DesktopBounds.Right || Control.MousePosition.Y - screenOffset.Y < form.DesktopBounds.Top || Control.MousePosition.Y - screenOffset.Y > form.DesktopBounds.Bottom)
			{
				e.Action = DragAction.Cancel;
			}
		}
	}
}

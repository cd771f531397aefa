using System;

using java.lang;
using Cell = lornevia.imaging.viewer.Viewer.Cell;

namespace lornevia.imaging.viewer.events
{
    /// <summary> The MouseEvent class encapsulates all information associated with a
    /// mouse event. Some fields are machine dependent and are set only for 
    /// tracking purposes. These have been clearly indicated.
    /// <p>
    /// MouseEvents are reported to the Viewer.Cell object on which the event occurred.
    /// </p>
    /// <p>
    /// Development Status:
    /// Changes: - functionalities supported in Portable version 
    /// 		 - several lesser used fields removed. X specific bits removed.
    /// 		 - fields which could be problematic in different platforms removed
    /// Version: 990511
    /// </p>
    /// 
    /// </summary>
    /// <version>	1.4, 12 May 1999 </version>
    public class MouseEvent:Event
	{
		/// <summary>
		/// Type codes 1..10 are ordinary mouse events. Drag and drop starts at 21, which leaves a
		/// gap for more mouse types.
		/// </summary>
		public const int MOUSE_DRAGGED     =  1;
        public const int MOUSE_ENTERED     =  2;
        public const int MOUSE_EXITED      =  3;
		public const int MOUSE_MOVED       =  4;
		public const int MOUSE_PRESSED     =  5;
		public const int MOUSE_RELEASED    =  6;
		public const int MOUSE_HOVERED	   =  7; // added to be in sync with awtMouseEvent.MOUSE_HOVERED
		public const int MOUSE_WHEEL_UP	   =  8;
		public const int MOUSE_WHEEL_DOWN  =  9;
		public const int MOUSE_DOUBLE_CLICK = 10;
		
		// drag and drop event types
		public const int DRAG_ENTER = 21;
		public const int DRAG_EXIT  = 22;
		public const int DRAG_DROP  = 23;

        // constants for button
        public const int BUTTON1   =   1;
        public const int BUTTON2   =   2;
        public const int BUTTON3   =   3;

		/// <summary> Holds value of property type.</summary>
		private int type;
		
		/// <summary> Holds value of property button.</summary>
		private int button;
		
		/// <summary> Holds value of property cell_x.</summary>
		private int cell_x;
		
		/// <summary> Holds value of property cell_y.</summary>
		private int cell_y;
		
		/// <summary> Holds value of property modifiers.</summary>
		private int modifiers;

		public MouseEvent(int type, int button, int cell_x, int cell_y, int modifiers, Cell cell, System.Object nativeEvent):base(cell, nativeEvent)
		{
			{
				this.type = type;
				this.button = button;
				this.cell_x = cell_x;
				this.cell_y = cell_y;
				this.modifiers = modifiers;
			}
		}
		
		/// <summary> </summary>
		/// <pre> true </pre>
		virtual public void  reallocate(int type, int button, int cell_x, int cell_y, int modifiers, Cell cell, System.Object nativeEvent)
		{
			// The base part is reset first, matching KeyEvent.reallocate, so pooled mouse and
			// border events get the new cell before the other fields.
			base.reallocate(cell, nativeEvent);
			this.type = type;
			this.button = button;
			this.cell_x = cell_x;
			this.cell_y = cell_y;
			this.modifiers = modifiers;
		}
		
		/// <summary> </summary>
		/// <pre> true </pre>
		override public void  release()
		{
			// Every field goes back to zero, and zero matches no type or button constant, so a
			// released event prints with no names.
			type = 0;
			button = 0;
			cell_x = 0;
			cell_y = 0;
			modifiers = 0;
			base.release();
		}
		
		//---------------------------------------------------	
		// operations
		//---------------------------------------------------
		
		/// <summary> Access method for the type property.
		/// 
		/// </summary>
		/// <returns> the current value of the type property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		virtual public int getType()
		{
			return type;
		}
		virtual public int Type
		{
			get
			{
				return getType();
			}
			
		}
		/// <summary> Access method for the button property.
		/// 
		/// </summary>
		/// <returns> the current value of the button property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		virtual public int getButton()
		{
			return button;
		}
		virtual public int Button
		{
			get
			{
				return getButton();
			}
			
		}
		/// <summary> Method to get global x-position in cell coordinates.
		/// 
		/// </summary>
		/// <returns> the current value of the cell_x property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		virtual public int getCellX()
		{
			// This is in the cell's coordinates, not the screen's.
			return cell_x;
		}
		virtual public int CellX
		{
			get
			{
				return getCellX();
			}
			
		}
		/// <summary> Method to get global y-position in cell coordinates.
		/// 
		/// </summary>
		/// <returns> the current value of the cell_y property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		virtual public int getCellY()
		{
			return cell_y;
		}
		virtual public int CellY
		{
			get
			{
				return getCellY();
			}
			
		}
		/// <summary> Access method for the modifiers property.
		/// 
		/// </summary>
		/// <returns> the current value of the modifiers property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		
		virtual public int getModifiers()
		{
			return modifiers;
		}
		virtual public int Modifiers
		{
			get
			{
				return getModifiers();
			}
			
		}
		//---------------------------------------------------
		// control
		//---------------------------------------------------
		public override System.String ToString()
		{
			java.lang.StringBuffer result = base.toStringBuffer();
			result.append(" [type="); result.append(java.lang.Integer.toString(getType()));
			// A type with no matching case prints only its number with no brace name, and the same
			// holds for buttons below.
			switch (getType())
			{
				case MOUSE_DRAGGED: result.append("{MOUSE_DRAGGED}"); break;

				case MOUSE_ENTERED: result.append("{MOUSE_ENTERED}"); break;

				case MOUSE_EXITED: result.append("{MOUSE_EXITED}"); break;

				case MOUSE_MOVED: result.append("{MOUSE_MOVED}"); break;

				case MOUSE_PRESSED: result.append("{MOUSE_PRESSED}"); break;

				case MOUSE_RELEASED: result.append("{MOUSE_RELEASED}"); break;

				case MOUSE_HOVERED: result.append("{MOUSE_HOVERED}"); break;
				
				case MOUSE_WHEEL_UP: result.append("{MOUSE_WHEEL_UP}"); break;

      			case MOUSE_WHEEL_DOWN: result.append("{MOUSE_WHEEL_DOWN}"); break;
      			
      			case MOUSE_DOUBLE_CLICK: result.append("{MOUSE_DOUBLE_CLICK}"); break;

      			case DRAG_ENTER: result.append("{DRAG_ENTER}"); break;
      			case DRAG_EXIT: result.append("{DRAG_EXIT}"); break;
				case DRAG_DROP: result.append("{DRAG_DROP}"); break;
			}
			result.append(",button="); 
			result.append(java.lang.Integer.toString(getButton()));
			// 0, as after a release, prints as button=0 with no name.
			switch (getButton())
			{
				case BUTTON1: result.append("{BUTTON1}"); break;

				case BUTTON2: result.append("{BUTTON2}"); break;

				case BUTTON3: result.append("{BUTTON3}"); break;
			}
			result.append(",x="); result.append(java.lang.Integer.toString(getCellX()));
			result.append(",y="); result.append(java.lang.Integer.toString(getCellY()));
			result.append(",modifiers=");
			result.append(java.lang.Integer.toString(getModifiers()));
			// The modifier text can name button bits as well as keys, because it shares the one
			// bit layout.
			result.append((System.Object) modifiersToString(getModifiers()));
			result.append("]");
			return result.ToString();
		}
	}
}

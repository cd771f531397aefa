using System;

using java.util;

using Cell = lornevia.imaging.viewer.Viewer.Cell;

namespace lornevia.imaging.viewer.events
{
    /// <summary>
    /// Event abstract base class. Base class for Interaction events.
    /// </summary>
    /// <version>	1.0, 01 Jan 1999 </version>
    public abstract class Event : java.util.EventObject
    {
		///Event class definitions (to avoid Strings)
		//non-printable control charachters
		/// <summary>
		/// Action type of the event that tells the interactor manager an interactor is gone; the
		/// native event is that interactor. It follows the ActionEvent types.
		/// </summary>
		public const int KILLED = 7;
		
		public const char BS = (char)0x8;
		/// <summary>
		/// Control characters are given as raw code points so key handling can compare against a
		/// char constant rather than a string.
		/// </summary>
		public const char CR = (char)0xD;
		public const char DEL = (char)0x7F;
		public const char ESC = (char)0x1B;
		public const char LF = (char)0xA;
		public const char TAB = (char)0x9;
		public const char SPACE = (char)0x20;

		// standard modifiers
		public const System.Int32 ALT	= 1 << 16;
		/// <summary>
		/// Modifier bits start at bit 16, above the three mouse button bits 0..2, so key modifiers
		/// and buttons can share one int. Example: SHIFT plus BUTTON1 is 131073.
		/// </summary>
		public const System.Int32 SHIFT	= 1 << 17;
		public const System.Int32 CTRL	= 1 << 18;
		/// <summary>
		/// CONTROL is an alias of CTRL with the same bit, so testing either name matches the same
		/// events.
		/// </summary>
		public const System.Int32 CONTROL = 1 << 18;
		public const System.Int32 COMMAND = 1 << 22;

		/// <summary>
		///  Enum for key symbols
		/// 
		/// </summary>
		/// <remarks>There are two design issues:
		/// 1) need to employ existing awt.keyEvent enum as much as possible:
		/// a) simply exploit/employ keyEvent enums. Portable?
		/// b) make awt.keyEvent.KEY_BIT accessible
		/// c) copy all awt.keyEvent enums
		/// 
		/// 2) Does not support non-keyboard events:
		/// a) use default key symbols (based on awt.keyEvent)
		/// b) make awt.keyEvent symbols take over all possible modes
		/// 
		/// ISSUE 1c) has been chosen because it avoid to make changes to awt.keyEvent
		/// This is still preliminary though and will be improved/changed when better
		/// understood later. 
		/// 
		/// ISSUE 2a) was chosen as the most pragmatic. In the long term we should decide 
		/// whether all KEY_BIT symbols should continue to exist as part of the 
		/// Viewer.Event class or whether it makes more sense to use the symbols defined 
		/// by awt.keyEvent. This is NOT a trivial decision.
		/// </remarks>
		/// <seealso> java.awt.events.keyEvent
		/// </seealso>
		//------------------------------------------------------------------------
		//	awt.keyEvent equivalent symbols     (see awt.keyEvent added values for keyCode and keyChar)
		//------------------------------------------------------------------------		
		public const System.Int32 KEYCODE_BIT = 16777216;
		/// <summary>
		/// Arrow, page, home, end, insert and function keys all sit above KEYCODE_BIT (2^24), so
		/// they never collide with a plain character value below 2^24. Example: ARROW_UP is
		/// 16777217 and F12 is 16777237.
		/// </summary>
		public const System.Int32 ARROW_UP    = (KEYCODE_BIT + 0x1);
		public const System.Int32 ARROW_DOWN  = (KEYCODE_BIT + 0x2);
		public const System.Int32 ARROW_LEFT  = (KEYCODE_BIT + 0x3);
		public const System.Int32 ARROW_RIGHT = (KEYCODE_BIT + 0x4);
		public const System.Int32 PAGE_UP     = (KEYCODE_BIT + 0x5);
		public const System.Int32 PAGE_DOWN   = (KEYCODE_BIT + 0x6);
		public const System.Int32 HOME        = (KEYCODE_BIT + 0x7);
		public const System.Int32 END         = (KEYCODE_BIT + 0x8);
		public const System.Int32 INSERT      = (KEYCODE_BIT + 0x9);
		public const System.Int32 F1          = (KEYCODE_BIT + 0xa);
		public const System.Int32 F2          = (KEYCODE_BIT + 0xb);
		public const System.Int32 F3          = (KEYCODE_BIT + 0xc);
		public const System.Int32 F4          = (KEYCODE_BIT + 0xd);
		public const System.Int32 F5          = (KEYCODE_BIT + 0xe);
		public const System.Int32 F6          = (KEYCODE_BIT + 0xf);
		public const System.Int32 F7          = (KEYCODE_BIT + 0x10);
		public const System.Int32 F8          = (KEYCODE_BIT + 0x11);
		public const System.Int32 F9          = (KEYCODE_BIT + 0x12);
		public const System.Int32 F10         = (KEYCODE_BIT + 0x13);
		public const System.Int32 F11         = (KEYCODE_BIT + 0x14);
		public const System.Int32 F12         = (KEYCODE_BIT + 0x15);

		/// <summary>Class definitions (to avoid Strings) </summary>
		public const System.Int32 ALT_MODIFIER = 1 << 16;
		/// <summary>
		/// These repeat the ALT..COMMAND values bit for bit; changing one set without the other
		/// would split the meaning of a modifier mask.
		/// </summary>
		public const System.Int32 SHIFT_MODIFIER = 1 << 17;
		public const System.Int32 CTRL_MODIFIER = 1 << 18;
		public const System.Int32 CONTROL_MODIFIER = 1 << 18;
		public const System.Int32 COMMAND_MODIFIER = 1 << 22;
		
		// mouse button modifiers 
		/// <summary>Button1 modifier
		/// 
		/// </summary>
		public const System.Int32 BUTTON1_MODIFIER = 1 << 0;
		/// <summary>Button2 modifier
		/// 
		/// </summary>
		public const System.Int32 BUTTON2_MODIFIER = 1 << 1;
		/// <summary>Button3 modifier
		/// 
		/// </summary>
		public const System.Int32 BUTTON3_MODIFIER = 1 << 2;
		/// <summary>Button symbols mask
		/// 
		/// </summary>
		public const System.Int32 BUTTON_MASK = 7; // XX Hack
		/// <summary>Key modifiers mask
		/// 
		/// </summary>
		public const System.Int32 KEY_MASK = ALT | SHIFT | CTRL | COMMAND;
		
		virtual public Viewer.Cell Cell
		{
			get
			{
				return cell();
			}
			
		}
		virtual public System.Object NativeEvent
		{
			get
			{
				return getNativeEvent();
			}
			
		}
		
		/// <summary> Holds value of property nativeEvent.</summary>
		private System.Object nativeEvent;
		
		/// <summary>
		/// Builds a text form of the key modifiers and the button bits, in a fixed order. Example:
		/// ALT|BUTTON1 gives "{ALT+BUTTON1}". When no known bit is set, the result is "}" alone,
		/// because the opening brace is only written with the first name.
		/// </summary>
		public static java.lang.StringBuffer modifiersToString(System.Int32 modifiers)
		{
			java.lang.StringBuffer s = new java.lang.StringBuffer("");
			System.String separator = "{";
			if ((modifiers & ALT) != 0)
			{
				s.append(separator).append("ALT");
				separator = "+";
			}
			if ((modifiers & SHIFT) != 0)
			{
				s.append(separator).append("SHIFT");
				separator = "+";
			}
			if ((modifiers & CTRL) != 0)
			{
				s.append(separator).append("CTRL");
				separator = "+";
			}
			if ((modifiers & COMMAND) != 0)
			{
				s.append(separator).append("COMMAND");
				separator = "+";
			}
			if ((modifiers & BUTTON1_MODIFIER) != 0)
			{
				s.append(separator).append("BUTTON1");
				separator = "+";
			}
			if ((modifiers & BUTTON2_MODIFIER) != 0)
			{
				s.append(separator).append("BUTTON2");
				separator = "+";
			}
			if ((modifiers & BUTTON3_MODIFIER) != 0)
			{
				s.append(separator).append("BUTTON3");
				separator = "+";
			}
			// The closing brace is appended even when nothing else was written.
			return s.append("}");
        }
		
		/// <summary>
		/// The cell becomes the EventObject source, and cell() returns it through a cast.
		/// </summary>
		public Event(Viewer.Cell cell, System.Object nativeEvent):base((System.Object) cell)
		{
			{
				this.nativeEvent = nativeEvent;
			}
		}
		
		/// <summary>
		/// Lets a pooled event be pointed at a new cell and native event without building a new
		/// object.
		/// </summary>
		public virtual void reallocate(Viewer.Cell cell, System.Object nativeEvent)
		{
			this.source = cell;
			this.nativeEvent = nativeEvent;
		}
		
		public virtual void release()
		{
			// Clearing the source and native event stops a pooled event from keeping the old cell
			// and platform event alive. After this, cell() returns null.
			this.source = null;
			this.nativeEvent = null;
		}
		
		//---------------------------------------------------	
		// operations
		//---------------------------------------------------
		
		/// <summary> Access method for the source property.
		/// 
		/// </summary>
		/// <returns> the current value of the source property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		public virtual Viewer.Cell cell()
		{
			return (Viewer.Cell) this.source;
        }
		
		/// <summary> Access method for the nativeEvent property.
		/// 
		/// </summary>
		/// <returns> the current value of the nativeEvent property.
		/// 	
		/// </returns>
		/// <pre> true </pre>
		public virtual System.Object getNativeEvent()
		{
			return this.nativeEvent;
        }
		
		public virtual java.lang.StringBuffer toStringBuffer()
		{
			java.lang.StringBuffer s = new java.lang.StringBuffer(base.ToString());
			// nativeEvent is dereferenced here, so calling this on a released event, or one built
			// with a null native event, throws.
			s.append(" [nativeEvent="); s.append(this.nativeEvent.ToString()); s.append("]");
			return s;
		}
        public override System.String ToString()
        {
            return toStringBuffer().ToString();
        }
    }
}

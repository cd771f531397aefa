/*
 * Keeps one static pool per event kind (mouse, key, action and border) so the interaction code can
 * recycle event objects instead of allocating one per input. Each pool is a list of every object
 * it has created, plus a count of how many are lent out. The list is kept ordered so that slots
 * [0, used) hold lent events and [used, size) hold released ones ready for reuse. A getNew call
 * either appends a fresh event when none is free or refills the first free slot through
 * reallocate. A releaseEvent call clears the event and moves it back behind the lent ones, so the
 * object may be handed out again with new data.
 */
using System;

using java.util;

namespace lornevia.imaging.viewer.events
{
    /// <summary> The EventCache class handles recycling of all event objects used
    /// in the multilevel toolkit's Interaction class. 
    /// 
    /// </summary>
    /// <version> Prototype 0, 23 Sep 2003 </version>
    public class EventCache
    {
		///static variables
		private static java.util.ArrayList mouseEventList = new java.util.ArrayList();
		/// <summary>
		/// Number of mouse events lent out, which is also the index of the next free slot in
		/// mouseEventList; the key, action and border fields below pair up the same way.
		/// </summary>
		private static System.Int32 mouseEventUsed;
		
		private static java.util.ArrayList keyEventList = new java.util.ArrayList();
		private static System.Int32 keyEventUsed;
		
		private static java.util.ArrayList actionEventList = new java.util.ArrayList();
		private static System.Int32 actionEventUsed;
		
		private static java.util.ArrayList borderEventList = new java.util.ArrayList();
		private static System.Int32 borderEventUsed;
		
		//methods that help monitor the cache
		public static System.Int32 getMouseEventListSize()
		{
			// List size counts every mouse event ever created and never shrinks, because release
			// only reorders the list; size minus used is the number of idle objects.
			return mouseEventList.size();
        }
		public static System.Int32 getMouseEventUsed()
		{
			return mouseEventUsed;
        }
		public static System.Int32 getKeyEventListSize()
		{
			return keyEventList.size();
        }
		public static System.Int32 getKeyEventUsed()
		{
			return keyEventUsed;
        }
		public static System.Int32 getActionEventListSize()
		{
			return actionEventList.size();
        }
		public static System.Int32 getActionEventUsed()
		{
			return actionEventUsed;
        }
		public static System.Int32 getBorderEventListSize()
		{
			return borderEventList.size();
        }
		public static System.Int32 getBorderEventUsed()
		{
			return borderEventUsed;
        }
		
		/// <summary> Operations which can be performed on EventCache</summary>
		public static MouseEvent getNewMouseEvent(System.Int32 type, System.Int32 button, System.Int32 cell_x, System.Int32 cell_y, System.Int32 modifiers, Viewer.Cell cell, System.Object nativeEvent)
		{
			//try inline replacement
			MouseEvent pooled;
			// When used equals size, every pooled event is lent out, so a new one is created;
			// adding it lands at index used, the same slot a reuse would have taken.
			if (mouseEventUsed == mouseEventList.size())
			{
				//allocate + add
				pooled = new MouseEvent(type, button, cell_x, cell_y, modifiers, cell, nativeEvent);
				mouseEventList.add(pooled);
			}
			else
			{
				//objects available in the cache
				pooled = (MouseEvent) mouseEventList.get(mouseEventUsed);
				// Reuse overwrites every field of the idle event, including cell and native event,
				// through the MouseEvent overload that first calls Event.reallocate.
				pooled.reallocate(type, button, cell_x, cell_y, modifiers, cell, nativeEvent);
			}
			// Incrementing after either branch marks the slot at the old used index as lent. For
			// example, with size 3 and used 1, list[1] is returned and used becomes 2.
			mouseEventUsed++;
			return pooled;
		}
		public static void  releaseEvent(MouseEvent event_Renamed)
		{
			mouseEventUsed = releaseEvent(event_Renamed, mouseEventList, mouseEventUsed);
		}
			
		public static KeyEvent getNewKeyEvent(System.Int32 keyCode, System.Int32 character, System.Int32 modifiers, bool isDown, Viewer.Cell cell, System.Object nativeEvent)
		{
			//try inline replacement
			KeyEvent pooled;
			if (keyEventUsed == keyEventList.size())
			{
				//allocate + add
				pooled = new KeyEvent(keyCode, character, modifiers, isDown, cell, nativeEvent);
				keyEventList.add(pooled);
			}
			else
			{
				//objects available in the cache
				pooled = (KeyEvent) keyEventList.get(keyEventUsed);
				pooled.reallocate(keyCode, character, modifiers, isDown, cell, nativeEvent);
			}
			keyEventUsed++;
			return pooled;
		}
		public static void  releaseEvent(KeyEvent event_Renamed)
		{
			keyEventUsed = releaseEvent(event_Renamed, keyEventList, keyEventUsed);
		}
	
		public static ActionEvent getNewActionEvent(System.Int32 keyCode, Viewer.Cell cell, System.Object nativeEvent)
		{
			//try inline replacement
			ActionEvent pooled;
			if (actionEventUsed == actionEventList.size())
			{
				//allocate + add
				pooled = new ActionEvent(keyCode, cell, nativeEvent);
				actionEventList.add(pooled);
			}
			else
			{
				//objects available in the cache
				pooled = (ActionEvent) actionEventList.get(actionEventUsed);
				pooled.reallocate(keyCode, cell, nativeEvent);
			}
			actionEventUsed++;
			return pooled;
		}
		public static void  releaseEvent(ActionEvent event_Renamed)
		{
			actionEventUsed = releaseEvent(event_Renamed, actionEventList, actionEventUsed);
		}
		
		public static BorderEvent getNewBorderEvent(System.Int32 type, System.Int32 button, System.Int32 cell_x, System.Int32 cell_y, System.Int32 modifiers, Viewer.Cell cell, System.Object nativeEvent)
		{
			//try inline replacement
			BorderEvent pooled;
			if (borderEventUsed == borderEventList.size())
			{
				//allocate + add
				pooled = new BorderEvent(type, button, cell_x, cell_y, modifiers, cell, nativeEvent);
				borderEventList.add(pooled);
			}
			else
			{
				//objects available in the cache
				pooled = (BorderEvent) borderEventList.get(borderEventUsed);
				pooled.reallocate(type, button, cell_x, cell_y, modifiers, cell, nativeEvent);
			}
			borderEventUsed++;
			return pooled;
		}
		
		public static void releaseEvent(BorderEvent event_Renamed)
		{
			borderEventUsed = releaseEvent(event_Renamed, borderEventList, borderEventUsed);
		}
		
		/// <summary>
		/// Shared by the four public overloads: it clears the event, swaps it with the last lent
		/// slot so free events stay at the tail, and returns the new count for the caller to store.
		/// </summary>
		private static System.Int32 releaseEvent(Event event_Renamed, java.util.ArrayList list, System.Int32 used)
		{
			// release runs first, so a caller still holding this reference no longer sees its old
			// cell or native event.
			event_Renamed.release();
			System.Int32 index = list.indexOf(event_Renamed);
			
			// For example, with used 3 and the event at index 0, used becomes 2, list[0] takes the
			// event from index 2, and the released event moves to index 2, the next slot getNew
			// will refill.
			used--;
			// If the event already sits in the last lent slot, decrementing alone frees it and no
			// swap is needed.
			if (index != used)
			{
				//exchange the objects
				list.set(index, list.get(used));
				list.set(used, event_Renamed);
			}
			
			return used;
		}

    }
}

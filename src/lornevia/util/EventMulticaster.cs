using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;

namespace lornevia.util
{
	/// <summary> Implements a listener collection for an event source. The
	/// collection is created on demand and released again once it holds no
	/// listeners.
	/// 
	/// @version 1.0
	/// 
	/// </summary>
	public sealed class EventMulticaster
	{
		/// <summary>
		/// Empty array used for list conversion purposes
		/// </summary>
		///
		private static readonly EventListener[] empty = new EventListener[0];

		/// <summary>
		/// Listeners of this event source
		/// </summary>
		///
		private List list;

		/// <summary>
		/// Add a listener to this event source
		/// 
		/// @param listener to add
		/// </summary>
		public void add(EventListener listener)
		{
			// Null is ignored. Duplicates are kept, so a listener added twice is stored twice. No
			// method here takes a lock.
			if (listener == null)
				return ;
			if (list == null)
				list = new java.util.ArrayList(2);
			list.add(listener);
		}

		/// <summary>
		/// Remove a listener from this event source
		/// 
		/// @param listener to remove
		/// </summary>
		public void remove(EventListener listener)
		{
            if (list == null) return;
			// Matching uses equals, so a deputy compares by its handler.
			int index = list.indexOf(listener);
			if (index >= 0)
			{
				// Removes only the first matching entry. The list goes back to null when empty,
				// and isEmpty relies on that.
				list.remove(index);
				if (list.size() == 0)
					list = null;
			}
		}

		/// <summary>
		/// Clear all listeners in this event source
		/// 
		/// </summary>
		public void clear()
		{
            if (list == null) return;
			list.clear();
			list = null;
		}

		/// <summary>
		/// Retrieve all listeners in this event source
		/// 
		/// @return collection of listeners
		/// </summary>
		public EventListener[] invocations()
		{
			EventListener[] result;
			if (list != null)
				result = (EventListener[]) list.toArray(empty);
			else
				result = empty;
			return result;
		}

		/// <summary>
		/// Retrieves whether this multicast has any listeners registered.
		/// 
		/// @return true if this object holds no listeners
		/// </summary>
		public bool isEmpty()
		{
            // Relies on list being null exactly when no listeners remain.
            int i = ((list != null)?0:1);
            return i != 0;
		}

		/// <summary>
		/// Whether the specified listener is in this event source
		/// 
		/// @param listener to check
		/// @return contained or not
		/// </summary>
		///
		public bool contains(EventListener listener)
		{
			return (list != null && list.contains(listener));
		}
        
		public object MemberwiseClone()
		{
			object o = this;
			com.ms.vjsharp.lang.ObjectImpl.clone( o );
			return base.MemberwiseClone();
		}


		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}

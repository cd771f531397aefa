using System;
using System.Windows.Forms;
using java.util;

namespace lornevia.application.ui.utilities
{
	/**
	 * Utility class that allows components to wait for actions that might occur within
	 * their ancestry. <BR>
	 * <BR>
	 * Instances are created once, then ancestry listeners are added/removed as needed,
	 * passing in the framework component. The parent handlers are automatically refreshed
	 * at the end of each event, so it's not necessary to keep track of the hierarchy changing.
	 */
	public class AncestorWatcher
	{
		public interface Listener
		{
			void changed();
		}
		
		
		
		private Control control;
		
		/// <summary>
		/// Listeners are kept without duplicates and notified in the order they were added.
		/// </summary>
		private List listeners;
		
		/// <summary>
		/// Keeps the exact delegate attached to each control so that it can be detached again.
		/// </summary>
		private Map parentHandlers;		// Control -> EventHandler
		
		
		
		public AncestorWatcher(Control control)
		{
			this.control = control;
			listeners = new ArrayList();
			parentHandlers = new HashMap();
			
			updateParentHandlers();
		}
		
		
		public virtual void addListener(Listener listener)
		{
			if (!listeners.contains(listener))
				listeners.add(listener);
		}
		
		public virtual void removeListener(Listener listener)
		{
			if (listeners.contains(listener))
				listeners.remove(listener);
		}
		
		private void updateParentHandlers()
		{
			clearParentHandlers();
			
			// Hooks ParentChanged on the control and on every ancestor, so a re-parent anywhere in
			// the chain is reported.
			for (Control current = control; current != null; current = current.Parent)
			{
				EventHandler handler = new EventHandler(this.parentChanged);
				
				current.ParentChanged += handler;
				parentHandlers.put(current, handler);
			}
		}
		
		private void clearParentHandlers()
		{
			Iterator it = parentHandlers.entrySet().iterator();
			while (it.hasNext())
			{
				Map.Entry entry = (Map.Entry) it.next();
				((Control) entry.getKey()).ParentChanged -= (EventHandler) entry.getValue();
			}
			
			parentHandlers.clear();
		}
		
		private void parentChanged(object source, System.EventArgs e)
		{
			Iterator it = listeners.iterator();
			while (it.hasNext())
			{
				Listener listener = (Listener) it.next();
				listener.changed();
			}
			
			// Rehooks after notifying, because the chain of ancestors may have changed. Old
			// handlers are removed first, so no control is hooked twice.
			updateParentHandlers();
		}
	}
}

using System;
namespace lornevia.util{
	/// <summary>An <code>EventMulticaster</code> that doesn't prevent event
	/// listeners from being garbage collected. When a listener is garbage
	/// collected, it will automatically be removed from those chained
	/// together by this multicaster. This is primarily useful for
	/// preventing lapsed listener memory leaks.
	/// 
	/// @see java.awt.AWTEventMulticaster </summary>
	sealed public class WeakEventMulticaster
	{
		/// <summary>An empty event listener array. Useful if the multicaster is empty and clients
		/// want to avoid null-checking. This value is returned in the various invocation() methods.
		/// </summary>
		static readonly java.util.EventListener[] empty = new java.util.EventListener[0];

		/// <summary>An empty weak reference array. Useful if the multicaster is empty and
		/// clients want to avoid null-checking. This value is returned in the various
		/// reference() methods.
		/// </summary>
		static readonly java.lang.@ref.WeakReference[] noref = new java.lang.@ref.WeakReference[0];

		/// <summary>{@linkplain java.lang.ref.WeakReference WeakReference} subclass that handles the
		/// doubly-linked list requirements of the weak event multicaster.
		/// </summary>
		sealed class Reference:java.lang.@ref.WeakReference
		{
			/// <summary>
			/// Starts each node unlinked; add() links it after the last live node.
			/// </summary>
			void InitBlock()
			{
				next = null;
			}

			/// <summary>The next reference in the list </summary>
			internal Reference next;
			
			/// <summary>Create a new <code>Reference</code> to the argument </summary>
			/// <param name="referent">the referenced object
			/// </param>
			public Reference(java.util.EventListener referent):base(referent)
			{
				InitBlock();
			}
		}


		/// <summary>The head of the linked list </summary>
		Reference head;

		/// <summary>The number of objects in the linked list </summary>
		int size;

		/// <summary>Remove the argument <code>Reference</code>.
		/// </summary>
		/// <param name="ref">
		/// </param>
		/// <param name="prev">
		/// </param>
		[com.ms.vjsharp.cor.JavaFlags(18)]
		void  remove(Reference entry, Reference prev)
		{
			// The caller passes the live predecessor of entry, or null when it is the head.
			// Its own next link is left intact so a walk in progress can still step past it.
			if (prev == null)
				head = entry.next;
			else
				prev.next = entry.next;
			size--;
		}

		/// <summary>Registers an event listener. If the argument is <code>null</code> or already registered, this method
		/// does nothing.
		/// </summary>
		/// <param name="listener">the <code>EventListener</code> to add
		/// </param>
		public void  add(java.util.EventListener listener)
		{
			WeakEventMulticaster _this = this;
			
			if (listener == null)
				return ;
			
			Reference entry;
			Reference prev = null;
			
			// retrieve, save the next reference in the previous one, and clear dead entries
			for (entry = head; entry != null; entry = entry.next)
			{
				// Each visit unlinks nodes whose listener was collected. prev is not advanced past
				// an unlinked node, so it always names the last live node seen.
				java.util.EventListener l = (java.util.EventListener) entry.get();
				
				// Duplicates are found by reference identity, so an equal but distinct listener is
				// added again.
				if (l == null)
					_this.remove(entry, prev);
				else if (l == listener)
					return ;
				else
					prev = entry;
			}
			
			// add new entry at end of list
			entry = new Reference(listener);
			
			// After the walk, prev is the last live node, or null when none survived, so the new
			// node always goes at the tail.
			if (prev == null)
				head = entry;
			else
				prev.next = entry;
			size++;
		}
		
		/// <summary>Remove an event listener. If the argument is <code>null</code> or not registered, this method
		/// does nothing.
		/// </summary>
		/// <param name="listener">the <code>EventListener</code> to remove
		/// </param>
		public void  remove(java.util.EventListener listener)
		{
			WeakEventMulticaster _this = this;
			
			if (listener == null)
				return ;
			
			Reference prev = null;
			
			for (Reference entry = head; entry != null; entry = entry.next)
			{
				java.util.EventListener l = (java.util.EventListener) entry.get();
				
				// Matching here uses Equals, and only the first match is unlinked. Dead nodes
				// before it are pruned on the way; those after it are not.
				if (l == null)
					_this.remove(entry, prev);
				else if (l.Equals(listener))
				{
					_this.remove(entry, prev);
					break;
				}
				else
					prev = entry;
			}
		}
		
		/// <summary>Clear this multicaster, and free its resources </summary>
		public void  clear()
		{
			// Dropping the head releases every node at once; the listeners themselves were never
			// strongly held.
			head = null;
			size = 0;
		}
		
		/// <summary>Return a valid invocations array. May return the same array
		/// (emptied) if there are no entries in the multicaster.
		/// </summary>
		/// <seealso cref="#noref()">
		/// @since 1.4</seealso>
		public java.util.EventListener[] invocations()
		{
			WeakEventMulticaster _this = this;

			// The same shared zero-length array is returned on every call while the count is zero.
			if (size == 0)
				return empty;

			int i = 0;
			Reference prev = null;
			java.util.EventListener[] eventListeners = new java.util.EventListener[size];

			for (Reference entry = head; entry != null; entry = entry.next)
			{
				java.util.EventListener l = (java.util.EventListener) entry.get();

				if (l == null)
					_this.remove(entry, prev);
				else
				{
					eventListeners[i++] = l;
					prev = entry;
				}
			}

			if (i < eventListeners.Length)
				Array.Resize(ref eventListeners, i);

			return eventListeners;
		}
		

		/// <summary>Return a valid reference array. May return the same array
		/// (emptied) if there are no entries in the multicaster.
		/// </summary>
		/// <seealso cref="#empty()">
		/// @since 1.4</seealso>
		public java.lang.@ref.WeakReference[] references()
		{
			WeakEventMulticaster _this = this;

			if (size == 0)
				return noref;

			int i = 0;
			Reference prev = null;
			java.lang.@ref.WeakReference[] references = new java.lang.@ref.WeakReference[size];

			for (Reference entry = head; entry != null; entry = entry.next)
			{
				java.util.EventListener l = (java.util.EventListener) entry.get();

				if (l == null)
					_this.remove(entry, prev);
				else
				{
					// The Reference nodes themselves are handed out; holding one keeps the node
					// alive but not its listener.
					references[i++] = entry;
					prev = entry;
				}
			}

			if (i < references.Length)
				Array.Resize(ref references, i);

			return references;
		}
		

		/// <summary>Returns <code>true</code> if this multicaster has no listeners, <code>false</code>
		/// otherwise.
		/// 
		/// </summary>
		/// <since> 1.4
		/// </since>
		public bool isEmpty()
		{
			// size still counts nodes whose listener was collected but not yet pruned, so this can
			// return false when no live listener remains.
			return size == 0;
		}
	}
}

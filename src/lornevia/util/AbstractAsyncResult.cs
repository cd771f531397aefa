using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;

using com.ms.vjsharp.lang;

namespace lornevia.util
{
	/// <summary>
	/// An asynchronous attempt that can be invoked later to determine if the action
	/// was completed successfully, or by registering a listener which is notified
	/// when the action completes.
	/// 
	/// @version 1.0
	/// 
	/// @since Version 2.0
	/// 
	/// </summary>
	public abstract partial class AbstractAsyncResult : AsyncResult
	{
		/// <summary>
		/// Whether the asynchronous invocation has completed.
		/// </summary>
		private volatile bool completed;
		/// <summary>
		/// An optional multicast of all listeners
		/// @since Version 4.0
		/// </summary>
		public volatile AsyncResult.Listener listener;

		public static readonly AbstractAsyncResult Null = new NullAsyncResult();

		public abstract object identity();
		public abstract object state();

		/// <summary>
		///  Answers with the result that is locked on and handed to listeners.
		/// </summary>
		///
		public virtual AsyncResult owner()
		{
			// Subclasses may return another object. notify and complete both lock on it and hand
			// it to listeners, so it must stay the same object for the life of this result.
			return this;
		}

		/// <summary>
		///  Answers with whether the asynchronous invocation has completed.
		/// </summary>
		///
		public virtual bool isCompleted()
		{
			return completed;
		}


		/// <summary>
		/// Registers a listener to run on completion. If this result is already completed, the
		/// listener runs at once on the calling thread. A null listener is ignored. Adding the same
		/// listener twice runs it twice.
		/// </summary>
		public virtual void notify(AsyncResult.Listener listener)
		{
			// Examine and mutate under lock
			bool invoke = false;
			object o = owner();
			lock (o)
			{
				if (listener == null)
					return ;
				else
				{
					// Checking the completed flag and storing the listener under the same lock as
					// complete() means the listener is never missed. Either complete's snapshot
					// captures it, or this check sees completed as true.
					if (isCompleted())
						invoke = true;
					else
						this.listener = AbstractAsyncResult.Multicaster.add(this.listener, listener);
				}
			}
			// Runs outside the lock, so the callback never holds the owner's monitor.
			if (invoke)
				listener.completed(owner());
		}

		/// <summary>
		///  Mark as completed
		/// </summary>
		///
		public virtual void  complete()
		{
			AsyncResult.Listener invocation;
			object o = owner();
			lock (o)
			{
				// Set before the snapshot, so a notify that gets the lock afterwards invokes its
				// listener directly instead of storing it.
				completed = true;
				// Wakes any threads waiting on the owner's monitor.
				com.ms.vjsharp.lang.ObjectImpl.notifyAll(owner());
				invocation = listener;
				// Cleared so each stored listener is handed over only once and is not kept alive
				// by this result.
				listener = null;
			}
			// Runs outside the lock, like the direct path in notify.
			invokeNotify(invocation);
		}
        
		/// <summary>
		/// Hands the completion to the listeners taken from this result (a Multicaster when there
		/// are several); none is a no-op.
		/// </summary>
		private void invokeNotify(AsyncResult.Listener invocation)
		{
			if (invocation != null)
				invocation.completed(owner());
		}

		/// <summary>
		/// The returned group completes once every member has completed. An empty set completes
		/// during construction.
		/// </summary>
		public static AsyncResult wrap(object identity, AsyncResult[] set)
		{
			return new AbstractAsyncResult.Aggregate(identity, set);
		}

		/// <summary>
		///  Use wrap methods
		/// </summary>
		///
		public AbstractAsyncResult()
		{
			completed = false;
		}

		public virtual System.Object MemberwiseClone()
		{
			object o = this;
			com.ms.vjsharp.lang.ObjectImpl.clone( o );
			return base.MemberwiseClone();
		}


		public override System.String ToString()
		{
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		/// <summary>
		/// A listener that delegates to possibly multiple other listeners.
		/// 
		/// @since Version 4.0
		/// </summary>
		private class Multicaster : AsyncResult.Listener
		{
			private AsyncResult.Listener first;
			private AsyncResult.Listener second;

			public Multicaster(AsyncResult.Listener first, AsyncResult.Listener second)
			{
				this.first = first;
				this.second = second;
			}

			/// <summary>
			/// A null on either side returns the other, so a single listener is stored unwrapped.
			/// Chains nest as (earlier, later), so listeners fire in the order they were added.
			/// </summary>
			public static AsyncResult.Listener add(AsyncResult.Listener first, AsyncResult.Listener second)
			{
				AsyncResult.Listener result;
				if (first == null)
					result = second;
				else
				{
					if (second == null)
						result = first;
					else
						result = new AbstractAsyncResult.Multicaster(first, second);
				}
				return result;
			}

			public virtual void  completed(AsyncResult sender)
			{
				if (first != null)
					first.completed(sender);
				if (second != null)
					second.completed(sender);
			}

			public virtual System.Object MemberwiseClone()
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

		/// <summary>
		/// A AsyncResult instance that has many likeminded inner results used to form an
		/// aggregation
		/// 
		/// @version 1.0
		/// 
		/// @since Version 4.0
		/// </summary>
		private class Aggregate : AbstractAsyncResult
		{
			private readonly AsyncResult[] inner;
			private readonly object _identity;
			private readonly AsyncResult.Listener tally;
        
			/// <summary> Create an aggregate that completes once all of the given
			/// inner results have completed.
			/// 
			/// </summary>
			public Aggregate(System.Object identity, AsyncResult[] inner)
			{
				// Created before subscribing, because members that are already complete call it
				// inside the loop below.
				tally = new AbstractAsyncResult.Aggregate.TallyListener(this);
				_identity = identity;
				int size = inner.Length;
				if (size >= 0)
				{
                }
				else
				{
					throw new java.lang.NegativeArraySizeException();
				}
				this.inner = new AsyncResult[size];
				// Copies the array, so later changes to the caller's array leave the members
				// unchanged. The results themselves are shared.
				System.Array.Copy(inner, 0, this.inner, 0, inner.Length);
				// Every entry must be non-null.
				for (int i = 0; i < inner.Length; i++)
					inner[i].notify(tally);
				// Needed when the set is empty, or when every member finished before subscribing.
				// In both cases no member will call the tally later.
				tally.completed(null);
			}
        
			public override System.Object identity()
			{
				return _identity;
			}

			public override System.Object state()
			{
				// A read-only view over the private copy.
				return java.util.Collections.unmodifiableList(java.util.Arrays.asList(inner));
			}

			/// <summary>
			/// One listener created for all aggregates
			/// </summary>
			public class TallyListener : AsyncResult.Listener
			{
				[EditorBrowsable(EditorBrowsableState.Never)]
				private Aggregate aggregate;
                
				public virtual void  completed(AsyncResult result)
				{
					if (aggregate.isCompleted())
						return ;
					int counter;
					lock (aggregate.inner)
					{
						// Counts the members still running. For example, with 3 members of which 2
						// are done, counter is 1 and the aggregate keeps waiting.
						counter = aggregate.inner.Length;
						for (int i = 0; i < aggregate.inner.Length; i++)
						{
							if (aggregate.inner[i].isCompleted())
								counter--;
						}
						if (counter > 0)
							return ;
					}
					aggregate.complete();
				}
                
				public  TallyListener(Aggregate aggregate)
				{
					this.aggregate = aggregate;
					if (aggregate == null)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(aggregate);
					}
				}

				public virtual System.Object MemberwiseClone()
				{
					object o=this;
                    com.ms.vjsharp.lang.ObjectImpl.clone(o);
					return base.MemberwiseClone();
				}


				public override System.String ToString()
				{
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				}
			} // AbstractAsyncResult.Aggregate.TallyListener

		}

		/// <summary>
		/// No-op, unusable dummy result instance
		/// 
		/// @version 1.0
		/// 
		/// @since Version 3.2
		/// </summary>
		public class NullAsyncResult : AbstractAsyncResult
		{
			/// <summary>
			/// Always completed
			/// </summary>
			///
			public  override bool isCompleted()
			{
				// Because this is always true, notify runs each listener immediately and never
				// stores it.
				const bool result = true;
				return result;
			}
            
			public  override System.Object identity()
			{
				return null;
			}

			public  override System.Object state()
			{
				return null;
			}
		}
	}
}

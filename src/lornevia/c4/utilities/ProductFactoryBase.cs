#pragma warning disable 1591

using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.c4.utilities
{
	/// <summary> 
	/// Base class for factories that create and destroy products asynchronously.
	/// </summary>
	/// <seealso cref="ProductFactory">
	/// </seealso>
	public abstract partial class ProductFactoryBase : System.Object
	{
		
		/// <summary> 
		/// The policies under which a product can be created.
		/// </summary>
		[JavaFlags(57)]
		public sealed class CreatePolicy : System.Object
		{
			
			/// <summary> 
			/// </summary>
			public const System.String Internal = "internal";
			
			/// <summary> 
			/// </summary>
			public const System.String Protected = "protected";
			
			/// <summary> 
			/// </summary>
			public const System.String External = "external";
		}
		
		/// <summary> 
		/// The priorities that can be suggested for a product.
		/// </summary>
		[JavaFlags(57)]
		public sealed class Priority : System.Object
		{
			public const int Lowest = 0;
			public const int Low = 1;
			public const int Normal = 2;
			public const int High = 3;
			public const int Highest = 4;
		}
		
		/// <summary> 
		/// A utility class for creating products asynchronously.  An asynchronous product is
		/// created using a conversation.  This class implements the AsyncResult interface
		/// and can be returned from the createProduct() method on this class (or subclasses).
		/// </summary>
		[JavaFlags(33)]
		public partial class CreateResult : AsyncResultBase
		{
			// private instance members
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProductFactoryBase factory;
			private System.String guid = null;
			private System.Object parent = null;
			private bool initialize;
			private Host host = null;
			private Product product = null;
			private System.String error = null;
			private AsyncResult result = null;
			
			public CreateResult(ProductFactoryBase factory, System.String guid, System.Object parent, bool initialize, Host host)
			{
				this.factory = factory;
				this.guid = guid;
				this.parent = parent;
				this.initialize = initialize;
				this.host = host;
				this.product = null;
				this.error = null;
				this.result = null;

			}
			
			/// <summary> 
			/// Completes this result.
			/// </summary>
			[JavaFlags(2)]
			public virtual void  complete(Product product)
			{
				complete(product, null);
			}
			
			/// <summary> 
			/// Completes this result.
			/// </summary>
			[JavaFlags(2)]
			public virtual void  complete(System.String error)
			{
				complete((Product) null, error);
			}

			
			/// <summary> 
			/// Returns the GUID of the product being created.  This can be used with
			/// 'lornevia.c4.utilities.Hub' in implementations of
			/// 'lornevia.c4.utilities.Hub.Listener' to determine when an product is registered
			/// and unregistered.
			/// </summary>
			public virtual System.String getGuid()
			{
				return guid;
			}
			
			/// <summary> 
			/// Gets the parent object.
			/// </summary>
			public virtual System.Object getParent()
			{
				return parent;
			}
			
			/// <summary> 
			/// Returns 'null' or a message indicating why the creation of the product failed.
			/// </summary>
			public virtual System.String getError()
			{
				return error;
			}
			
			/// <seealso cref="AsyncResult.getIdentity()">
			/// </seealso>
			public override System.Object getIdentity()
			{
				// The identity of a create result is the factory that issued it.
				return (ProductFactoryBase) factory;
			}
			
			/// <seealso cref="AsyncResult.getState()">
			/// </seealso>
			public override System.Object getState()
			{
				return product;
			}

			
			/// <summary> 
			/// Listens for a result on behalf of a create result.
			/// </summary>
			[JavaInterfaces("1;lornevia/c4/AsyncResult+Listener;")]
			[JavaFlags(32)]
			public partial class ProductListener : AsyncResult.Listener
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[JavaFlags(32770)]
				private CreateResult owner;
				
				public ProductListener(CreateResult owner)
				{
					this.owner = owner;
				}
			}
			
			/// <summary> 
			/// Completes the owning create result when notified.
			/// </summary>
			[JavaInterfaces("1;lornevia/c4/AsyncResult+Listener;")]
			[JavaFlags(32)]
			public class CompletionListener : AsyncResult.Listener
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[JavaFlags(32770)]
				private CreateResult owner;

				public virtual void  complete(AsyncResult r)
				{
					owner.complete();
				}
				
				public CompletionListener(CreateResult owner)
				{
					this.owner = owner;
				}
			}
		}
		
		/// <summary> 
		/// A utility class for destroying products asynchronously.  An asynchronous product is
		/// destroyed using a conversation.  This class implements the AsyncResult interface
		/// and can be returned from the destroyProduct() method on this class (or subclasses).
		/// </summary>
		[JavaFlags(33)]
		public class DestroyResult : AsyncResultBase
		{
			// private instance members
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProductFactoryBase factory;
			private AsyncResult.Listener listener;
			private java.lang.Runnable runnable;
			
			
			private System.String guid = null;
			private Product product = null;
			private System.String error = null;
			private System.Object state = null;
			private int timeout;
			private AsyncResult inner = null;
			
			public DestroyResult(ProductFactoryBase factory, System.String guid, Product product):this(factory, guid, product, 0)
			{
			}

			public DestroyResult(ProductFactoryBase factory, System.String guid, Product product, int timeout)
			{
				this.factory = factory;
				// The listener and timer task are built once per result and hold it as their
				// owner, so start() can hand them out without creating new objects.
				this.listener = new UninitializeListener(this);
				this.runnable = new TimeoutTask(this);
				this.guid = guid;
				this.product = product;
				this.error = null;
				this.state = null;
				this.timeout = timeout;
				this.inner = null;
			}
			
			/// <summary> 
			/// Starts this destroy result by invoking the product's
			/// lornevia.c4.utilities.ProductBase#uninitialize() method.  If the timeout for this
			/// instance was set to a valid value greater than zero, a timer will be scheduled
			/// to ensure that if this conversation is not complete at the end of the specified
			/// amount of time that the result will be complete with an error.
			/// </summary>
			[JavaFlags(2)]
			public virtual void  start()
			{
				if (inner != null)
				{
					throw new java.lang.IllegalStateException("Cannot start when already started.");
				}
				if (isComplete())
				{
					throw new java.lang.IllegalStateException("Cannot start when already completed.");
				}
				// inner is assigned before the listener is attached, so a second start() is
				// refused by the check above even if the listener fires at once.
				inner = product.uninitialize();
				inner.notify(listener);
				if (timeout > 0)
				{
					// The timer is armed only for a positive timeout, so the default of 0 means
					// the result waits for uninitialize with no limit.
					factory.postmaster.post(runnable, timeout);
				}
			}
			
			/// <summary> 
			/// Completes this result, unregistering the product.
			/// </summary>
			[JavaFlags(2)]
			public virtual void  complete(System.String error)
			{
				// Both the uninitialize listener and the timeout task end here. Only the first
				// call has any effect; later calls, such as a timer firing after a normal finish,
				// are ignored.
				if (!isComplete())
				{
					Hub.getInstance().unregister(guid);
					this.error = error;
					// The state is Boolean true when no error was given and false otherwise, for
					// example false after the timeout message.
					this.state = new java.lang.Boolean(this.error == null);
					base.complete();
				}
			}
			
			/// <summary> 
			/// Returns the GUID of the product being destroyed.
			/// </summary>
			public virtual System.String getGuid()
			{
				return guid;
			}
			
			/// <summary> 
			/// Returns the product being destroyed.
			/// </summary>
			public virtual Product getProduct()
			{
				return product;
			}
			
			/// <summary> 
			/// Returns the timeout.
			/// </summary>
			public virtual int getTimeout()
			{
				return timeout;
			}
			
			/// <summary> 
			/// Returns 'null' or a message indicating why the destruction of the product failed.
			/// </summary>
			public virtual System.String getError()
			{
				return error;
			}
			
			/// <seealso cref="AsyncResult.getIdentity()">
			/// </seealso>
			public override System.Object getIdentity()
			{
				// The identity of a destroy result is the factory that issued it.
				return (ProductFactoryBase) factory;
			}
			
			/// <seealso cref="AsyncResult.getState()">
			/// </seealso>
			public override System.Object getState()
			{
				return state;
			}

			
			/// <summary> 
			/// Completes the owning destroy result once the product has uninitialized.
			/// </summary>
			[JavaInterfaces("1;lornevia/c4/AsyncResult+Listener;")]
			[JavaFlags(32)]
			public class UninitializeListener : AsyncResult.Listener
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[JavaFlags(32770)]
				private DestroyResult owner;

				public virtual void  complete(AsyncResult result)
				{
					owner.complete(null);
				}
				
				public UninitializeListener(DestroyResult owner)
				{
					this.owner = owner;
				}
			}
			
			/// <summary> 
			/// Completes the owning destroy result with an error when the timeout expires.
			/// </summary>
			[JavaInterfaces("1;java/lang/Runnable;")]
			[JavaFlags(32)]
			public class TimeoutTask : java.lang.Runnable
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				[JavaFlags(32770)]
				private DestroyResult owner;

				public virtual void  run()
				{
					owner.complete("Product destruction timed out.");
				}
				
				public TimeoutTask(DestroyResult owner)
				{
					this.owner = owner;
				}
			}
		}
		
		/// <summary> 
		/// Accepts file names ending in ".xml".
		/// </summary>
		[JavaInterfaces("1;java/io/FilenameFilter;")]
		[JavaFlags(32)]
		public class XmlFileFilter : java.io.FilenameFilter
		{
			public virtual bool accept(java.io.File dir, System.String name)
			{
				// The name must be longer than four characters, so a bare ".xml" is rejected. The
				// comparison ignores case, so "A.XML" is accepted.
				return name != null && name.Length > 4 && System.String.Equals(name.Substring(name.Length - 4), ".xml", System.StringComparison.OrdinalIgnoreCase);
			}
			public XmlFileFilter()
			{
			}
		}
		
		/// <summary> 
		/// Forwards hub registration events to the factory.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/utilities/Hub+Listener;")]
		[JavaFlags(32)]
		public class HubListener : lornevia.c4.utilities.Hub.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ProductFactoryBase factory;

			public virtual void  entityRegistered(Hub hub, System.String guid)
			{
				factory.entityRegistered(guid);
			}
			
			public virtual void  entityUnregistered(Hub hub, System.String guid)
			{
				factory.entityUnregistered(guid);
			}
			
			public virtual void  conversationStarted(Hub hub, System.String name)
			{
			}
			
			public virtual void  conversationEnded(Hub hub, System.String name)
			{
			}
			
			public HubListener(ProductFactoryBase factory)
			{
				this.factory = factory;
			}
		}

		private static java.io.FilenameFilter xmlFilter;
		
		private Hub.Listener hubListener;
		
		[JavaFlags(4)]
		public Logger logger;
		
		[JavaFlags(4)]
		public Postmaster postmaster;
		
		[JavaFlags(4)]
		public java.util.Map creating;
		
		[JavaFlags(4)]
		public java.util.Map created;
		
		[JavaFlags(4)]
		public java.util.Map destroying;

        [JavaFlags(4)]
		public ProductFactoryBase()
		{
			// The hub listener is registered last, after the logger and maps exist, because
			// registration events call entityRegistered and entityUnregistered, which use them.
			hubListener = new HubListener(this);
			logger = new Logger(ObjectImpl.getClass(this).getName());
			creating = new java.util.HashMap();
			created = new java.util.HashMap();
			destroying = new java.util.HashMap();
			postmaster = new Postmaster();
			Hub.getInstance().addListener(hubListener);
		}


		/// <summary> 
		/// Creates a product under the internal policy.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void createProductInternal(System.String identifier, System.String location, System.String assemblyName, System.String className, System.Object parent, System.String guid, System.String arguments);

		/// <summary> 
		/// Creates a product under the protected policy.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void createProductProtected(System.String identifier, System.String location, System.String assemblyName, System.String className, System.Object parent, System.String guid, System.String arguments);

		/// <summary> 
		/// Creates a product under the external policy.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void createProductExternal(System.String identifier, System.String location, System.String assemblyName, System.String className, System.Object parent, System.String guid, System.String arguments);

		/// <summary> 
		/// Suggests a priority for the product with the given GUID.
		/// </summary>
		[JavaFlags(1028)]
		public abstract void suggestPriority(System.String guid, int priority);

		/// <summary> 
		/// Creates a product with the given identifier under the protected policy.
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier)
		{
			return createProduct(identifier, null, "protected", null, true, null);
		}
		
		/// <summary> 
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier, System.Object parent)
		{
			return createProduct(identifier, parent, "protected", null, true, null);
		}
		
		/// <summary> 
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier, System.Object parent, System.String policy)
		{
			return createProduct(identifier, parent, policy, null, true, null);
		}
		
		/// <summary> 
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier, System.Object parent, System.String policy, System.String guid)
		{
			return createProduct(identifier, parent, policy, guid, true, null);
		}
		
		/// <summary> 
		/// </summary>
		public virtual AsyncResult createProduct(System.String identifier, System.Object parent, System.String policy, System.String guid, bool initialize)
		{
			return createProduct(identifier, parent, policy, guid, initialize, null);
		}
		
		/// <summary> 
		/// </summary>
		public virtual AsyncResult destroyProduct(Product product)
		{
			return destroyProduct(product, 0);
		}
		
		/// <summary> 
		/// Suggests a priority for the given product, if product priorities are adjustable.
		/// </summary>
		public virtual void  suggestPriority(Product product, int priority)
		{
			// The range is checked before the property, so an out-of-range value throws even when
			// priority adjustment is turned off.
			if (priority < Priority.Lowest || priority > Priority.Highest)
			{
				throw new java.lang.IllegalArgumentException("Priority must be between [" + Priority.Lowest + "and" + Priority.Highest + "].");
			}
			// Adjustment happens only when the c4.productPriorityAdjustable system property equals
			// "true", ignoring case. When the property is absent, it defaults to "false".
			if (System.String.Equals(java.lang.System.getProperty("c4.productPriorityAdjustable", "false"), "true", System.StringComparison.OrdinalIgnoreCase))
			{
				System.String guid = getGuid(product);
				// A product not found in the hub has no GUID, and the suggestion is silently
				// dropped.
				if (guid != null)
				{
					suggestPriority(guid, priority);
				}
			}
		}
		
		/// <summary> 
		/// Invoked when a product has ended.
		/// </summary>
		/// <param name="guid">The GUID of the product whose result has completed.
		/// </param>
		/// <param name="message">A message describing how the product ended.
		/// </param> 
		[JavaFlags(4)]
		public virtual void  productEnded(System.String guid, System.String message)
		{
			CreateResult result = null;
			lock (creating)
			{
				// The entry is read but not removed, so the result stays in creating after it
				// completes with the message.
				if (creating.containsKey(guid))
				{
					result = (CreateResult) creating.get(guid);
				}
			}
			
			if (result != null)
			{
				result.complete(message);
			}
		}
		
		/// <summary> 
		/// Called when a product has registered with the hub, completing its pending
		/// create result and recording it as created.
		/// </summary>
		[JavaFlags(4)]
		public virtual void  entityRegistered(System.String guid)
		{
			logger.log("debug", "ProductFactoryBase.entityRegistered() with guid " + guid);
			CreateResult result = null;
			lock (creating)
			{
				if (creating.containsKey(guid))
				{
					// The entry is removed under the lock and completed outside it, so listeners
					// run without holding creating, and a repeated registration finds nothing to
					// complete.
					result = (CreateResult) creating.remove(guid);
				}
			}
			
			if (result != null)
			{
				logger.log("debug", "ProductFactoryBase.entityRegistered() completing result.");
				result.complete((Product) Hub.getInstance().getEntity(guid));
				lock (created)
				{
					// The product is recorded as created only after its result has completed. It
					// then gets Normal as its starting priority.
					created.put(guid, result);
				}
				suggestPriority(guid, Priority.Normal);
			}
		}
		
		/// <summary> 
		/// Called when a product has unregistered from the hub, clearing it from the
		/// created products or starting the next pending destruction.
		/// </summary>
		[JavaFlags(4)]
		public virtual void  entityUnregistered(System.String guid)
		{
			DestroyResult result = null;
			DestroyResult next = null;
			lock (destroying)
			{
				if (destroying.containsKey(guid))
				{
					result = (DestroyResult) destroying.remove(guid);
					if (destroying.size() > 0)
					{
						// HashMap iteration order is unspecified, so the next destruction started
						// is an arbitrary pending one, not the oldest.
						next = (DestroyResult) destroying.values().iterator().next();
					}
				}
			}
			
			// An unregistration not tied to a pending destruction is treated as the product going
			// away, and its entry is removed from created.
			if (result == null)
			{
				lock (created)
				{
					if (created.containsKey(guid))
					{
						created.remove(guid);
					}
				}
			}
			else
			{
				if (next != null)
				{
					next.start();
				}
			}
		}
		
		/// <summary> 
		/// Gets the GUID for a given product by checking each product available in the hub
		/// against the product being queried.
		/// </summary>
		[JavaFlags(4)]
		public virtual System.String getGuid(Product product)
		{
            System.String retvalue = null;
			Hub hub = Hub.getInstance();
			foreach (System.String guid in hub.getEntities())
			{
				System.Object each = hub.getEntity(guid);
				// This is a reference comparison, so only the same instance matches. The result is
				// null when no entity matches.
				if (each == (System.Object) product)
				{
					retvalue = guid;
					break;
				}
			}
			
			return retvalue;
		}
	}
}

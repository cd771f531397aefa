/*
 * Wraps a MainMenuService and serializes add and remove requests for each item name. While an add
 * or remove is in flight, the item sits in the pending map, and repeated add and remove calls for
 * it reuse one ItemResult. That ItemResult runs one inner call at a time and, when the call
 * finishes, either completes or starts the opposite call if the latest request changed. Property
 * writes made during a pending add are held and sent once the add completes. getItems rewrites
 * child names to full dotted paths, and removeChildren uses that result.
 */
using System;

using lornevia.c4;
using lornevia.c4.services;

using lornevia.application.core.interfaces;

namespace lornevia.application.mirror
{
	/// <summary>
	/// Mirror implementation of a <code>MainMenuService</code>.
	/// </summary>
	public class C4MainMenuService : GenericMenuService
    {
        private Logger logger = null;
        private MainMenuService mainMenuService = null;
		
		/// <summary>
		/// Item name to ItemResult for every item whose add or remove has not completed;
		/// ItemResult.complete removes the entry, so a later call for the same name starts a fresh
		/// ItemResult.
		/// </summary>
		private java.util.Map pending = null;
		
		
		/// <summary>
		/// Creates a new C4MainMenuService.
		/// </summary>
		public C4MainMenuService(MainMenuService mms, Logger logger)
		{
			mainMenuService = mms;
            this.logger = logger;
			
			pending = new java.util.HashMap();
		}
		
		/// <summary>
		/// Reuses the item's pending ItemResult if one exists, so two quick addItem calls for
		/// "File.Open" return the same result object and start only one inner add.
		/// </summary>
		public override AsyncResult addItem(string item)
		{
			ItemResult itemResult;
			
			if (!pending.containsKey(item))
			{
				pending.put(item, new ItemResult(this, item));
			}
			itemResult = (ItemResult)pending.get(item);
			itemResult.doAdd();
			
			return itemResult;
		}
		
		/// <summary>
		/// Works like addItem but records a remove request; calling it while an add is in flight
		/// does not cancel that add, it makes addComplete start a remove afterwards.
		/// </summary>
		public override AsyncResult removeItem(string item)
		{
			ItemResult itemResult;
			
			if (!pending.containsKey(item))
			{
				pending.put(item, new ItemResult(this, item));
			}
			itemResult = (ItemResult)pending.get(item);
			itemResult.doRemove();
			
			return itemResult;
		}
		
		/// <summary>
		/// Each call issues a fresh inner getItems; results are not cached.
		/// </summary>
		public override AsyncResult getItems(string parent)
		{
			return new GetItemsResult(this, parent);
		}
		
		/// <summary>
		/// A write for an item with an add or remove in flight goes to its ItemResult, which holds
		/// it until the add completes or drops it if the latest request is a remove; other writes
		/// go directly to the wrapped service.
		/// </summary>
		public override AsyncResult setItemProperty(string item, string property, string value)
		{
			AsyncResult result = null;
			ItemResult itemResult;
			
			if (pending.containsKey(item))
			{
				itemResult  = (ItemResult)pending.get(item);
				result = itemResult.setProperty(property, value);
			}
			else
			{
				result = mainMenuService.setItemProperty(item, property, value);
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads do not consult the pending map, so a value still held for a pending item is not
		/// visible here until it has been sent.
		/// </summary>
		public override AsyncResult getItemProperty(string item, string property)
		{
			return mainMenuService.getItemProperty(item, property);
		}
		
		public override AsyncResult addListener(MainMenuService.Listener listener)
		{
			return mainMenuService.addListener(listener);
		}
		
		public override AsyncResult removeListener(MainMenuService.Listener listener)
		{
			return mainMenuService.removeListener(listener);
		}
		
		public override AsyncResult getName()
		{
			return mainMenuService.getName();
		}
		
		public override AsyncResult setHost(lornevia.c4.Host host)
		{
			return mainMenuService.setHost(host);
		}
		
		public override AsyncResult getHost()
		{
			return mainMenuService.getHost();
		}
		
		public override AsyncResult setContext(Context context)
		{
			return mainMenuService.setContext(context);
		}
		
		public override AsyncResult getContext()
		{
			return mainMenuService.getContext();
		}
		
		public override void  beginUpdate()
		{
		}
		
		public override void  endUpdate()
		{
		}
		
		/// <summary>
		/// Asks for the children with full dotted names, then removes each one on the wrapped
		/// service directly, bypassing the pending map; the per-child remove results are not
		/// observed, and this method returns before any removal finishes.
		/// </summary>
		public override void  removeChildren(string parent)
		{
			getItems(parent).notify(new RemoveChildrenListener(this));
		}
		
		/// <summary>
		/// The parent argument is not used; the item is added and keyed by itemName alone.
		/// </summary>
		public override void  addItem(string parent, string itemName)
		{
			addItem(itemName);
		}
		
		/// <summary>
		/// Tracks one item's requests: adding and removing record the caller's latest request,
		/// inner is non-null only while a wrapped-service call is in flight, and properties holds
		/// one PropertyResult per property name written during a pending add.
		/// </summary>
		private class ItemResult : lornevia.c4.utilities.AsyncResultBase
		{
			private void  InitBlock(C4MainMenuService enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public C4MainMenuService Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}

			private string item;
			private java.util.Map properties;
			private AsyncResult inner;

			private bool adding;
			private bool removing;

			private C4MainMenuService enclosingInstance;

			public ItemResult(C4MainMenuService enclosingInstance, string item)
			{
				InitBlock(enclosingInstance);
				this.item = item;
				this.properties = new java.util.HashMap();
				
				inner = null;
				
				adding = false;
				removing = false;
			}
			
			public virtual void  doAdd()
			{
				adding = true;
				removing = false;
				
				// Only one inner call runs at a time; if a remove is still in flight,
				// removeComplete starts this add later.
				if (inner == null)
				{
					inner = Enclosing_Instance.mainMenuService.addItem(item);
					inner.notify(new AddCompleteListener(this));
				}
			}
			
			public virtual void  doRemove()
			{
				adding = false;
				removing = true;
				
				if (inner == null)
				{
					inner = Enclosing_Instance.mainMenuService.removeItem(item);
					inner.notify(new RemoveCompleteListener(this));
				}
			}
			
			/// <summary>
			/// While adding, a second write to the same property replaces the held value in the
			/// same PropertyResult, so only the last value is sent; otherwise the value is dropped
			/// and an already-completed result is returned.
			/// </summary>
			public virtual AsyncResult setProperty(string name, string value)
			{
				AsyncResult result;
				PropertyResult propertyResult;
				
				if (adding)
				{
					if (!properties.containsKey(name))
					{
						properties.put(name, new PropertyResult(this, name));
					}
					
					propertyResult = (PropertyResult)properties.get(name);
					propertyResult.setValue(value);
					
					result = propertyResult;
				}
				else
				{
					result = new lornevia.c4.utilities.CompletedResult(this, null);
				}
				
				return result;
			}
			
			/// <summary>
			/// Runs when the inner add finishes. complete runs first and takes the item out of the
			/// pending map, so later writes go straight to the wrapped service; then held values
			/// are sent. If the request became a remove during the add, the remove starts instead
			/// and the result stays pending.
			/// </summary>
			public virtual void  addComplete()
			{
				java.util.Iterator iter;
				PropertyResult propertyResult;
				
				inner = null;
				
				if (adding)
				{
					complete();
					
					iter = properties.values().iterator();
					while (iter.hasNext())
					{
						propertyResult = (PropertyResult)iter.next();
						propertyResult.set();
					}
				}
				else
				{
					doRemove();
				}
			}
			
			/// <summary>
			/// Mirrors addComplete: if an add was requested while the remove was in flight, the add
			/// starts now and the result stays pending.
			/// </summary>
			public virtual void  removeComplete()
			{
				inner = null;
				
				if (removing)
				{
					complete();
				}
				else
				{
					doAdd();
				}
			}
			
			/// <summary>
			/// Removing the entry before notifying listeners means a listener that calls addItem
			/// again gets a new ItemResult rather than this finished one.
			/// </summary>
			protected internal override void  complete()
			{
				enclosingInstance.pending.remove(item);
				
				base.complete();
			}

			public override System.Object getState() 
			{
				return null;
			}
			
			public override System.Object getIdentity() 
			{
				return enclosingInstance;
			}
			
			/// <summary>
			/// Holds the latest value for one property of a pending item and sends it after the
			/// item's add has completed.
			/// </summary>
			private class PropertyResult : lornevia.c4.utilities.AsyncResultBase
			{
				private void  InitBlock(ItemResult enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				public ItemResult Enclosing_Instance
				{
					get
					{
						return enclosingInstance;
					}
					
				}

                private string name;
                private string value;
				private AsyncResult inner;

				private ItemResult enclosingInstance;

				public PropertyResult(ItemResult enclosingInstance, string name)
				{
					InitBlock(enclosingInstance);
					this.name = name;
					this.value = null;
				}
				
				public virtual void  setValue(string value)
				{
					this.value = value;
				}
				
				/// <summary>
				/// The value is cleared before the send so setComplete can tell whether a new value
				/// arrived while the call was in flight; if inner is already set, the value stays
				/// held until setComplete.
				/// </summary>
				public virtual void  set()
				{
					if (inner == null)
					{
						inner = Enclosing_Instance.Enclosing_Instance.mainMenuService.setItemProperty(Enclosing_Instance.item, name, value);
						value = null;
						inner.notify(new SetCompleteListener(this));
					}
				}
				
				/// <summary>
				/// Resends if a value was stored after the previous send began; otherwise
				/// completes, which removes this object from the item's properties map.
				/// </summary>
				private void  setComplete()
				{
					inner = null;
					
					if (this.value != null)
					{
						set();
					}
					else
					{
						complete();
					}
				}
				
				protected internal override void  complete()
				{
					Enclosing_Instance.properties.remove(name);
					
					base.complete();
				}

				public override System.Object getState() 
				{
					return null;
				}
				
				public override System.Object getIdentity() 
				{
					return Enclosing_Instance.Enclosing_Instance;
				}
				
				public class SetCompleteListener : AsyncResult.Listener
				{
					public virtual void  complete(AsyncResult result)
					{
						Enclosing_Instance.setComplete();
					}
					private PropertyResult enclosingInstance;
					public PropertyResult Enclosing_Instance
					{
						get
						{
							return enclosingInstance;
						}
						
					}
					public SetCompleteListener(PropertyResult enclosingInstance)
					{
						this.enclosingInstance = enclosingInstance;
					}
				}
			}
			
			public class AddCompleteListener : AsyncResult.Listener
			{
				public virtual void  complete(AsyncResult result)
				{
					Enclosing_Instance.addComplete();
				}
				private ItemResult enclosingInstance;
				public ItemResult Enclosing_Instance
				{
					get
					{
						return enclosingInstance;
					}
					
				}
				public AddCompleteListener(ItemResult enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
			}
			public class RemoveCompleteListener : AsyncResult.Listener
			{
				public virtual void  complete(AsyncResult result)
				{
					Enclosing_Instance.removeComplete();
				}
				private ItemResult enclosingInstance;
				public ItemResult Enclosing_Instance
				{
					get
					{
						return enclosingInstance;
					}
					
				}
				public RemoveCompleteListener(ItemResult enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
			}
		}
		
		/// <summary>
		/// Wraps an inner getItems call for parent; its state is the array of child names with
		/// "parent." prepended, filled in only on completion.
		/// </summary>
		private class GetItemsResult : lornevia.c4.utilities.AsyncResultBase
		{
			private void  InitBlock(C4MainMenuService enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public C4MainMenuService Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			
			public string parent;
            public string[] childNames;

			private C4MainMenuService enclosingInstance;

			public GetItemsResult(C4MainMenuService enclosingInstance, string parent)
			{
				InitBlock(enclosingInstance);
				this.parent = parent;
				
				enclosingInstance.mainMenuService.getItems(parent).notify(new GetItemsListener(this));
			}

			public override System.Object getIdentity() 
			{
				return enclosingInstance;
			}
			
			public override System.Object getState() 
			{
				return childNames;
			}
			
			public class GetItemsListener : AsyncResult.Listener
			{
				public virtual void  complete(AsyncResult result)
				{
					System.Object state = result.getState();
					
					// A null or non-array state is treated as no children, so the result still
					// completes, with an empty array.
					if (state != null && state is string[])
					{
						Enclosing_Instance.childNames = (string[])state;
					}
					else
					{
						Enclosing_Instance.childNames = new string[0];
					}
					
					if (Enclosing_Instance.childNames != null)
					{
						// Example: parent "File" with children {"Open","Save"} yields
						// {"File.Open","File.Save"}; the array taken from the inner state is
						// rewritten in place.
						for (int i = 0; i < Enclosing_Instance.childNames.Length; i++)
						{
							Enclosing_Instance.childNames[i] = (new java.lang.StringBuffer()).append(Enclosing_Instance.parent).append(".").append(Enclosing_Instance.childNames[i]).ToString();
						}
					}
					
					Enclosing_Instance.complete();
				}
				private GetItemsResult enclosingInstance;
				public GetItemsResult Enclosing_Instance
				{
					get
					{
						return enclosingInstance;
					}
					
				}
				public GetItemsListener(GetItemsResult enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
			}
		}
		
		
		/// <summary>
		/// Receives a GetItemsResult whose state holds full dotted child names; a null or non-array
		/// state removes nothing.
		/// </summary>
		public class RemoveChildrenListener : AsyncResult.Listener
		{
			public virtual void  complete(AsyncResult result)
			{
				System.Object state = result.getState();
				
				if (state != null && state is string[])
				{
					string[] childNames = (string[])state;
					for (int i = 0; i < childNames.Length; i++)
					{
						Enclosing_Instance.mainMenuService.removeItem(childNames[i]);
					}
				}
			}
			private C4MainMenuService enclosingInstance;
			public C4MainMenuService Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}

			}
			public RemoveChildrenListener(C4MainMenuService enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}
	}
}

/*
 * Abstract aspect that keeps registered Proxy objects in step with the attributes of its host
 * DataSet. Subclasses name the attribute tags to watch and supply updateAspect, which this class
 * calls with a tag and the proxies to update. A StateMonitor added to the sentry at construction
 * sends non-recurrent change events to update. reflect and addProxy replay every watched attribute
 * present on the host through reflectAttributes. A serial copied from host().mutation() after each
 * pass lets reflect skip work when the host has not changed since.
 */
namespace lornevia.imaging
{
	using Proxy = lornevia.toolkit.Proxy;
	using DataSet = lornevia.data.model.DataSet;
	using DataAttribute = lornevia.data.model.DataAttribute;
	using StateChange = lornevia.data.model.StateChange;
	using AspectStateChange = lornevia.data.model.AspectStateChange;
	using AttributeStateChange = lornevia.data.model.AttributeStateChange;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	using StringImpl = com.ms.vjsharp.lang.StringImpl;
	using Class = java.lang.Class;
	
	using com.ms.vjsharp.cor;
	[JavaFlags(0x420)]
	public abstract class ReflectionTrafo : ImagingAspect
	{
		/// <summary>
		/// Registered proxies, and also the lock held by addProxy, removeProxy and getProxies.
		/// </summary>
		[JavaFlags(0)]
		public ArrayList proxies;
		
		/// <summary>
		/// Host mutation count recorded after the last pass, starting at the count seen at
		/// construction, so reflect does nothing until the host mutates.
		/// </summary>
		private int _serial;
		
		[JavaFlags(0x404)]
		public abstract Class transformer();
		/// <summary>
		/// Key passed to ImagingAspect.get; toolkit expects a Proxy stored under it and getIterator
		/// expects a List.
		/// </summary>
		[JavaFlags(0x404)]
		public abstract int self();
		[JavaFlags(0x404)]
		public abstract int[] attributeTags();
		public ReflectionTrafo(DataSet host, ContextAspectFactory factory):base(host, factory)
		{
			proxies = new ArrayList();
			_serial = host.mutation();
			sentry().addListener(new ReflectionTrafo.StateMonitor(this));
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy toolkit(ImagingAspect ps)
		{
			return (Proxy) ps.get(self());
		}
		
		/// <summary>
		/// Handles the event's changes in order. Attribute changes always go to updateAspect by
		/// tag. Aspect changes go only when their context is this aspect's own factory, compared by
		/// reference. The serial is refreshed once, after all changes.
		/// </summary>
		[JavaFlags(0x4)]
		public virtual void  update(StateChangeEvent @event, Proxy[] pxs)
		{
			for (int i = 0; i < @event.size(); i++)
			{
				StateChange change = @event.get(i);
				if (change is AttributeStateChange)
				{
					AttributeStateChange attributeChange = (AttributeStateChange) ((AttributeStateChange) change);
					// Changes are read from the sentry's origin data set, whereas
					// reflectAttributes reads from host().
					updateAspect(sentry().origin(), attributeChange.tag(), pxs);
				}
				else if (change is AspectStateChange)
				{
					AspectStateChange aspectChange = (AspectStateChange) ((AspectStateChange) change);
					if (aspectChange.context() != factory())
						continue;
					updateAspect(sentry().origin(), aspectChange.tag(), pxs);
				}
			}
			updated();
		}
		
		[JavaFlags(0x4)]
		public virtual void  updated()
		{
			_serial = host().mutation();
		}
		[JavaFlags(0x4)]
		public virtual void  reflect()
		{
			// Example: serial 5 with host mutation 5 returns at once; with mutation 6, every
			// watched tag present on the host goes to all current proxies.
			if (_serial == host().mutation())
				return ;
			reflectAttributes(getProxies());
		}
		[JavaFlags(0x4)]
		public override void  parentAdded(ImagingAspect parent)
		{
		}
		[JavaFlags(0x4)]
		public override void  parentRemoved(ImagingAspect parent)
		{
			// resetAll takes an array, so the single removed parent is wrapped in a one-element
			// array.
			ImagingAspect[] removed = new ImagingAspect[1];
			removed[0] = parent;
			resetAll(removed);
		}
		
		[JavaFlags(0x4)]
		public virtual void  updateAspect(DataSet origin, int tag, Proxy[] pxs)
		{
		}
		
		[JavaFlags(0x4)]
		public virtual void  resetAll(ImagingAspect[] pss)
		{
		}
		[JavaFlags(0x4)]
		public virtual void  reflectAttributes(Proxy[] pxs)
		{
			int[] grads = attributeTags();
			for (int i = 0; i < grads.Length; i++)
			{
				// Watched tags the host lacks are skipped, not passed on as removals.
				if (host().contains(grads[i]))
				{
					updateAspect(host(), grads[i], pxs);
				}
			}
			updated();
		}
		[JavaFlags(0x4)]
		public virtual Iterator getIterator(ImagingAspect ps)
		{
			return ((List) ps.get(self())).iterator();
		}
		[JavaFlags(0x4)]
		public virtual void  addProxy(Proxy p)
		{
			lock (proxies)
			{
				// Null and already registered proxies are ignored. A new proxy gets every present
				// watched attribute while the lock is still held.
				if (p == null || proxies.contains(p))
					return ;
				proxies.add(p);
				Proxy[] added = new Proxy[1];
				added[0] = p;
				reflectAttributes(added);
			} // End lock
		}
		[JavaFlags(0x4)]
		public virtual void  removeProxy(Proxy p)
		{
			lock (proxies)
			{
				if (p == null)
					return ;
				proxies.remove(p);
			} // End lock
		}
		[JavaFlags(0x4)]
		public virtual Proxy[] getProxies()
		{
			lock (proxies)
			{
				// Returns a new array, so callers can iterate it while proxies are added or
				// removed.
				return (Proxy[]) proxies.toArray(new Proxy[0]);
			} // End lock
		}
		[JavaFlags(0x20)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[Inner()]
		public class StateMonitor : StateChangeListener
		{
			[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(0x8002)]
			private ReflectionTrafo outer_this;
			public virtual void  occurred(System.Object sender, StateChangeEvent @event)
			{
				Proxy[] proxies = outer_this.getProxies();
				// The snapshot is taken before recurrent events are dropped.
				if (@event.isRecurrent())
					return ;
				outer_this.update(@event, proxies);
			}
			public StateMonitor(ReflectionTrafo paramouter_this)
			{
				outer_this = paramouter_this;
			}
		}
	}
}

/*
 * Actor that copies wiring from one attached portal to the others. Pins whose port belongs to a
 * Portal actor are stored in hive under the name that portal's model gives, and detaching removes
 * them. The repeater's own model names a source portal and lists port roles as content. When the
 * Absorber runs, it makes the source portal root. For each pin on root's content-role ports, it
 * connects a pin of the same name to the same wire on each hive portal's port of that role that
 * lacks one. The Sentry rebuilds content on every model change and charges the absorber when the
 * source's portal differs from root.
 */
namespace lornevia.imaging.protocol
{
	using System;
	using Actor = lornevia.core.Actor;
	using Attachable = lornevia.core.Attachable;
	using Pin = lornevia.core.Pin;
	using Port = lornevia.core.Port;
	using Portal = lornevia.core.Portal;
	using DataSet = lornevia.data.model.DataSet;
	using DataSentry = lornevia.data.model.DataSentry;
	using HashSet = java.util.HashSet;
	using Iterator = java.util.Iterator;
	using Arrays = java.util.Arrays;
	using Map = java.util.Map;
	using Set = java.util.Set;
	using HashMap = java.util.HashMap;
	using StringImpl = com.ms.vjsharp.lang.StringImpl;
	using DataAttribute = lornevia.data.model.DataAttribute;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using com.ms.vjsharp.cor;
	[JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Attachable;")]
	public class Repeater : Actor, Attachable
	{
		public Repeater()
		{
			hive = new HashMap();
			sentry = new DataSentry();
			content = new HashSet();
			absorber = new ComposerImpl.Absorber(new Repeater.Absorber(this));
			sentry.addListener(new Repeater.Sentry(this));
		}
		
		private Portal root;
		
		/// <summary>
		/// Portal name to portal actor; a later attachment under an existing name replaces the
		/// earlier one.
		/// </summary>
		private readonly HashMap hive;
		
		private DataSentry sentry;
		
		/// <summary>
		/// Port roles relayed from the source portal; when empty, the Absorber connects nothing.
		/// </summary>
		private HashSet content;
		
		private ComposerImpl.Absorber absorber;
		
		private static int _name;
		private static int _source;
		private static int _content;
		
		static Repeater()
		{
			// Portals are known by the name of their protocol component; the repeater's own
			// component names the source portal and lists the port roles relayed as content.
			_name = PresentationEngine.Model.Component.name;
			_source = PresentationEngine.Model.Attachment.source;
			_content = PresentationEngine.Model.Composite.content;
		}
		
		public virtual void  attached(Pin pin)
		{
			System.Object actor = pin.port().actor;
			// Only actors that are both Portal and Actor are kept; a portal whose model gives no
			// name at index 0 is ignored and does not charge the absorber.
			if (actor is Portal && actor is Actor)
			{
				System.String name = ((Actor)actor).getModel().getStringAt(_name, 0, null);
				if (name != null)
				{
					hive.put(name, actor);
					absorber.charge();
				}
			}
		}
		
		public virtual void  detached(Pin pin)
		{
			System.Object actor = pin.port().actor;
			// Matches the actor by reference and removes only the first matching entry, through
			// the iterator so the map can change during the walk.
			for (Iterator iterator = hive.entrySet().iterator(); iterator.hasNext(); )
			{
				Map.Entry entry = (Map.Entry) iterator.next();
				
				if (entry.getValue() == actor)
				{
					iterator.remove();
					break;
				}
			}
		}
		public virtual DataSet getModel()
		{
			return sentry.getDataSet();
		}
		public virtual void  setModel(DataSet model)
		{
			if (model == getModel())
				return ;
			// With root cleared, the next Sentry comparison treats any portal found for the source
			// as new.
			root = null;
			sentry.setDataSet(model);
		}
		[JavaFlags(0x20)]
		[JavaInterfaces("1;java/lang/Runnable;")]
		[Inner]
		public class Absorber : java.lang.Runnable
		{
			[JavaFlags(0x8002)]
			[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
			private Repeater outer_this;
			public virtual void  run()
			{
				System.String source = outer_this.getModel().getStringAt(_source, 0, null);
				
				Portal next = (Portal) outer_this.hive.get(source);
				
				// root is set even when no portal matches the source, so it becomes null and later
				// Sentry checks compare against null.
				outer_this.root = next;
				if (next == null || outer_this.content.size() == 0)
					return ;
				
				Iterator ports = next.ports();
				while (ports.hasNext())
				{
					Port port = (Port) ports.next();
					if (!outer_this.content.contains(port.role()))
						continue;
					Iterator pins = port.pins().iterator();
					while (pins.hasNext())
					{
						Pin pin = (Pin) pins.next();
						Iterator portals = outer_this.hive.values().iterator();
						while (portals.hasNext())
						{
							Portal portal = (Portal) portals.next();
							// Example: source pin "a" on role "r" gives every hive portal whose
							// "r" port lacks a pin "a" a new pin "a" on the same wire. The source
							// portal is itself in hive, so its own pin is found and skipped.
							Port p = portal.port(port.role());
							Pin p_pin = p.pin(pin.name());
							if (p_pin != null)
								continue;
							p.connect(pin.name(), pin.wire());
						}
					}
				}
			}
			public Absorber(Repeater paramouter_this)
			{
				outer_this = paramouter_this;
			}
		}
		[JavaFlags(0x20)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[Inner]
		public class Sentry : StateChangeListener
		{
			[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(0x8002)]
			private Repeater outer_this;
			public virtual void  occurred(System.Object source, StateChangeEvent @event)
			{
				
				// content is rebuilt from scratch, so roles removed from the model stop being
				// relayed.
				outer_this.content.clear();
				
				DataAttribute attribute = outer_this.getModel().get(_content);
				if (attribute != null)
				{
					System.String[] values = (System.String[]) attribute.toArray(new System.String[attribute.size()]);
					
					outer_this.content.addAll(Arrays.asList(values));
				}
				
				System.String sourceLabel = outer_this.getModel().getStringAt(_source, 0, null);
				// Charges only when the portal now named as source differs from root, for example
				// after setModel cleared root or the source label changed. A change to content
				// alone, with the same source portal, does not charge.
				if (outer_this.hive.get(sourceLabel) != outer_this.root)
					outer_this.absorber.charge();
			}
			public Sentry(Repeater paramouter_this)
			{
				outer_this = paramouter_this;
			}
		}
	}
}

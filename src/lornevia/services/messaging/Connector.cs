/*
 * Keeps a registry of bus connectors keyed by URI and serves as the abstract base for transports.
 * connect resolves an address to a connector through register and asks it for a new Connection.
 * register(URI) builds a config naming the URI and the class mapped to its scheme;
 * register(DataSet) returns the connector stored for that URI or constructs and stores one. All
 * registry access locks the shared connectors map, and each connector separately keeps a chain of
 * close listeners that raiseClosedEvent notifies.
 */
using System;
using java.lang;
using java.net;
using java.util;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using com.ms.vjsharp;
using lornevia;
namespace lornevia.services.messaging
{
	
	public abstract partial class Connector:Bus
	{
		/// <summary>
		/// Maps an address scheme to a connector class name; filled in the static constructor.
		/// </summary>
		private static java.util.HashMap knownConnectors = new java.util.HashMap();
		
		/// <summary>
		/// Maps a URI to its live connector; every access locks this map.
		/// </summary>
		private static java.util.Map connectors = new java.util.HashMap();

		static Connector()
		{
			// The connector class serving each address scheme.
			knownConnectors.put("local", typeof(lornevia.services.messaging.transport.LocalConnector).FullName);
			knownConnectors.put("iap", typeof(lornevia.services.messaging.transport.IapConnector).FullName);
		}
		
		private java.net.URI location;
		
		/// <summary>
		/// Guards the listener chain across add, remove and raiseClosedEvent.
		/// </summary>
		private readonly System.Object muxSync = new System.Object();
		
		private Connector.Listener multicaster;
		
		public abstract Connection newConnection(Bus.Address address);
		
		public abstract void  close();
		
		public static Connection connect(System.String uri)
		{
			Bus.Address bd = new Bus.Address(uri);
			return Connector.register(uri).newConnection(bd);
		}
		
		public static Connection connect(Bus.Address address)
		{
			return Connector.register(address.uri()).newConnection(address);
		}
		
		public static Connector register(System.String address)
		{
			return Connector.register(new Bus.Address(address).uri());
		}
		
		public static Connector register(java.net.URI uri)
		{
			// The nested register calls lock the same map again, which a C# lock allows on the
			// same thread.
			lock (connectors)
			{
				DataSet cds = Bus.infoset.createDataSet("Set");
				cds.add(Connector.Model.name, uri.ToString());
				cds.add(Connector.Model.klass, knownConnectors.@get(uri.getScheme()));
				return Connector.register(cds);
			}
		}
		
		/// <summary>
		/// The connector for the configured address, made from the configured class (which
		/// takes the configuration) when none is registered for it yet.
		/// </summary>
		public static Connector register(DataSet config)
		{
			// The lookup and the store happen while the lock is held once, so other threads cannot
			// register between them.
			lock (connectors)
			{
				System.String name = config.getStringAt(Connector.Model.name, 0);
				Connector c = (Connector) connectors.@get(new Bus.Address(name).uri());
				if (c == null)
				{
					// Read with a null default; a config with no class fails with
					// IllegalArgumentException naming the address.
					System.String klass = config.getStringAt(Connector.Model.klass, 0, null);
					if (klass == null)
					{
						throw new java.lang.IllegalArgumentException("no connector for " + name);
					}
					// The new connector is stored under its own uri(), not under the lookup key.
					c = Connector.register((Connector) lornevia.core.ContextBroker.construct(klass, new System.Object[]{config}));
				}
				return c;
			}
		}
		
		/// <summary>
		/// Replaces any connector already stored under the same URI.
		/// </summary>
		public static Connector register(Connector connector)
		{
			lock (connectors)
			{
				connectors.put(connector.uri(), connector);
				return connector;
			}
		}
		
		/// <summary>
		/// Removes the connector and closes it while the lock is held.
		/// </summary>
		public static void  revoke(Connector connector)
		{
			lock (connectors)
			{
				connectors.remove(connector.uri());
				connector.close();
			}
		}
		
		/// <summary>
		/// Returns null when nothing is registered and never constructs a connector.
		/// </summary>
		public static Connector instance(java.net.URI url)
		{
			lock (connectors)
			{
				return (Connector) connectors.@get(url);
			}
		}
		
		public virtual java.net.URI uri()
		{
			return location;
		}
		
		[JavaFlags(4)]
		public Connector(java.net.URI uri)
		{
			location = uri;
		}
		
		public virtual void  addListener(Connector.Listener listener)
		{
			lock (muxSync)
			{
				multicaster = Connector.Multicaster.add(multicaster, listener);
			}
		}
		
		public virtual void  removeListener(Connector.Listener listener)
		{
			lock (muxSync)
			{
				multicaster = Connector.Multicaster.remove(multicaster, listener);
			}
		}
		
		/// <summary>
		/// Listeners run while muxSync is held, so adds and removes from other threads wait until
		/// the notification ends.
		/// </summary>
		[JavaFlags(4)]
		public virtual void  raiseClosedEvent()
		{
			lock (muxSync)
			{
				if (multicaster != null)
				{
					multicaster.closed(this);
				}
			}
		}
		
		public override System.String ToString()
		{
			return uri().ToString();
		} 
		
		/// <summary>
		/// Immutable pair of listeners forming a binary tree: add and remove build new chains
		/// instead of changing one, so a notification already under way walks an unchanged chain.
		/// Example: add(null, x) is x, add(x, y) is M(x, y), and add(M(x, y), z) is M(M(x, y), z).
		/// </summary>
		[JavaFlags(58)]
		[JavaInterfaces("1;lornevia/services/messaging/Connector+Listener;")]
		private sealed class Multicaster:Connector.Listener
		{
			private readonly java.util.EventListener a;
			private readonly java.util.EventListener b;
			private Multicaster(java.util.EventListener a, java.util.EventListener b)
			{
				this.a = a;
				this.b = b;
			}
			
			public static Connector.Listener add(Connector.Listener a, Connector.Listener b)
			{
				return (Connector.Listener) addInternal(a, b);
			}
			
			public static Connector.Listener remove(Connector.Listener l, Connector.Listener oldl)
			{
				return (Connector.Listener) removeInternal(l, oldl);
			}
			
			public  void closed(Connector sender)
			{
				if (a != null)
				{
					((Connector.Listener) a).closed(sender);
				}
				if (b != null)
				{
					((Connector.Listener) b).closed(sender);
				}
			}
			
			[JavaFlags(4)]
			public java.util.EventListener remove(java.util.EventListener oldl)
			{
				java.util.EventListener v;
				if (oldl == a)
				{
					v = b;
				}
				else if (oldl == b)
				{
					v = a;
				}
				else
				{
					java.util.EventListener a2 = removeInternal(a, oldl);
					java.util.EventListener b2 = removeInternal(b, oldl);
					
					if (a2 == a && b2 == b)
					{
						v = this;
					}
					else
					{
						v = addInternal(a2, b2);
					}
				}
				return v;
			}
			
			[JavaFlags(12)]
			public static java.util.EventListener addInternal(java.util.EventListener a, java.util.EventListener b)
			{
				java.util.EventListener v;
				if (a == null)
				{
					v = b;
				}
				else if (b == null)
				{
					v = a;
				}
				else
				{
					v = new Multicaster(a, b);
				}
				return v;
			}
			
			[JavaFlags(12)]
			public static java.util.EventListener removeInternal(java.util.EventListener l, java.util.EventListener oldl)
			{
				java.util.EventListener v;
				if (l == oldl || l == null)
				{
					v = null;
				}
				else if (l is Multicaster)
				{
					v = ((Multicaster) l).remove(oldl);
				}
				else
				{
					v = l;
				}
				return v;
			}
		}
		/// <summary>
		/// Field tags for connector config sets: name holds the address and klass the class name.
		/// </summary>
		[JavaFlags(41)]
		public class Model
		{
			public static readonly int name = Bus.tag("name");
			public static readonly int klass = Bus.tag("klass");
            public Model()
            {
            }
		}
		[JavaFlags(1545)]
		[JavaInterfaces("1;java/util/EventListener;")]
		[JavaInterface()]
        public interface Listener : java.util.EventListener
        {
            void closed(Connector sender);
		}
	}
}

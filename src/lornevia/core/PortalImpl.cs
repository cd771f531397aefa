using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.util;
using java.lang;
using java.util;
namespace lornevia.core
{
	/// <summary> A basic implementation of the Portal interface. An association is created
	/// between the external <code>owner</code> object and this instance
	/// through the constructor; a <code>null</code> owner stands for this instance. By
	/// default, an instance of this class relativizes all contained ports
	/// relative to itself, so all events delegate to this class by default.
	/// </summary>
	/// <*** requirements>
	/// requirement 4.1
	/// 
	/// </*****/
	/// <seealso cref="Portal">
	///
	/// </seealso>
	public class PortalImpl : PortalImplBase, Portal, Iterable, System.Collections.IEnumerable
	{
		/// <summary>
		/// A single Relay is shared by all ports of the portal. It forwards each port's events to
		/// the portal's own listeners.
		/// </summary>
		private class Relay:Portal.Listener
		{
			private PortalImpl owner;
			
			/// <summary> Notifies all listeners of a recent connection made somewhere within
			/// the portal hierarchy of this portal.
			/// </summary>
			/// <seealso cref="Portal.Listener#connected">
			/// 
			/// </seealso>
			public virtual void  connected(Pin connection)
			{
				EventListener[] invocations;
				// The listener array is copied under the portal's lock and then called outside it,
				// so listener callbacks cannot deadlock on the portal's listener list.
				lock (this.owner.multi)
				{
					invocations = owner.multi.invocations();
				}
				for (int i = 0; i < invocations.Length; i++)
					((Portal.Listener) invocations[i]).connected(connection);
			}
			
			/// <summary> Notifies all listeners of a recent disconnection (somewhere within
			/// the portal hierarchy of this portal).
			/// </summary>
			/// <seealso cref="Portal.Listener#disconnected">
			/// 
			/// </seealso>
			public virtual void  disconnected(Pin connection)
			{
				EventListener[] invocations;
				lock (this.owner.multi)
				{
					invocations = owner.multi.invocations();
				}
				for (int i = 0; i < invocations.Length; i++)
					((Portal.Listener) invocations[i]).disconnected(connection);
			}
			
			public Relay(PortalImpl owner):base()
			{
				this.owner = owner;
			}
		}
		private readonly java.util.List portList;
		private readonly EventMulticaster multi = new EventMulticaster();
		private PortalImpl.Relay relay = null;
		private lornevia.data.model.DataSet model = null;
		
		/// <summary> Returns the model data-set of this portal; subclasses that wire their
		/// model through a port override this pair.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			return model;
		}
		
		/// <summary> Replaces the model data-set of this portal.</summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			this.model = model;
		}
		
		/// <summary> Same as {@link #ports}.</summary>
		public virtual java.util.Iterator iterator()
		{
			return ports();
		}
		
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return new Enumerator(iterator());
		}
		
		/// <memory> A connection (physical or virtual) is always made between
		/// instances of <code>PortalImpl</code>.  This means that the heavy
		/// machinery involved with establishing a connection (such as
		/// operating system serial port resources or sockets and network
		/// buffers, etc.) is allocated in two places: within a host file
		/// container for this portal, and in the peer portal to which it
		/// connects.  As such, generally speaking, it is wasteful (in terms
		/// of both memory and performance resources) to use multiple
		/// specialized PortalImpl instances for connections to the same peer.
		/// While on architectures such as UNIX it is possible to maintain
		/// distinctions between connection endpoints, for other platforms
		/// (such as Windows) this is not generally the case. Accordingly, if,
		/// say, two client-server instances create a 1st PortalImpl instance
		/// labeled DATA with a port named "DATA" and another instance labeled
		/// CTRL with a correspondingly named port "CTRL", they will have
		/// created two pairs of communication endpoints - one for each port.
		/// For this reason, portals should be abstracted, rather than the
		/// ports; the "correct" way to implement a DATA/CTRL "portal" is to
		/// create a single PortalImpl object and two ports, both managed by
		/// this one portal.  This way, the overhead for establishing basic
		/// communications is paid for only once and the subsequent heavy
		/// bookkeeping, conversion, and other (heap) storage overhead can come
		/// from a place of reasonable expectation regarding the amount of data
		/// that is streamed, whereas on a per-port endpoint level the data may
		/// be completely variable and may exceed the heap space available
		/// immediately - not a desirable scenario.
		///
		/// </memory>
		/// <param name="owner">the external component that defines/extends this
		/// implementation. If a dereferencing cycle is possible, then the
		/// owner object may be the 'this' or the instance of this class
		/// itself may not be publicly available.
		///</param>
		/// <param name="ports">an array of port definitions, which may be neither
		/// <code>null</code> nor of zero-length
		/// </param>
		public PortalImpl(Portal owner, Port.Definition[] ports):base()
		{
			
            // create a port instance for each definition
            if (ports == null || ports.Length == 0)
				throw new IllegalArgumentException("port definitions must be specified");
			// A null owner makes the portal itself the actor of every port it creates.
			if (owner == null)
				owner = this;
			portList = new java.util.ArrayList(ports.Length);
			for (int i = 0; i < ports.Length; i++)
				portList.add(new Port(owner, ports[i]));
		}
		
		/// <summary> Convenience constructor creating an instance with the owner/creator
		/// set to <code>this</code>. Similarly to the other constructor, but using the
		/// <code>null</code> owner.
		/// </summary>
		/// <param name="ports">list of one or more port definitions to create
		///
		/// </param>
		public PortalImpl(Port.Definition[] ports):this(null, ports)
		{
		}
		
		/// <summary> Creates a port as part of portal expansion.
		/// </summary>
		/// <seealso cref="Portal#addPort">
		/// </seealso>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  addPort(Port.Definition defn)
		{
			{
				for (int i = 0; i < portList.size(); i++)
				{
					Port test = (Port) portList.get(i);
					if (StringImpl.equals(defn.role, test.role()))
						throw new IllegalArgumentException(new StringBuffer().append("duplicate role: <").append(defn.role).append(">").ToString());
				}
				// New ports reuse the actor of the first port. This requires portList to be
				// non-empty, which the constructor guarantees.
				Port actor = (Port) portList.get(0);
				Port p = new Port(actor.actor, defn);
				portList.add(p);
				// The relay is attached even when the portal has no listeners, so ports added
				// later always forward events.
				subscribe(p);
			}
		}
		
		/// <seealso cref="Portal#containsPort">
		/// </seealso>
		public virtual bool  containsPort(System.String role)
		{
			return port(role) != null;
		}
		
		/// <returns> an iterator over the ports in the portal
		///
		/// </returns>
		public virtual java.util.Iterator ports()
		{
			{
				return portList.iterator();
			}
		}
		
		/// <summary> Returns the port instance with the associated name or
		/// <code>null</code> if no port existis by that name.
		/// </summary>
		/// <seealso cref="Portal#port">
		/// </seealso>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual Port port(System.String name)
		{
			Port temp = null;
			{
				
				java.util.Iterator it = portList.iterator();
				while (it.hasNext())
				{
					Port p = (Port) it.next();
					if (StringImpl.equals(p.role(), name))
					{
						temp = p;
						break;
					}
				}
				return temp;
			}
		}
		/// <param name="name">of the the role/key to retrieve
		/// </param>
		/// <returns> reference to port instance associated with provided key or
		/// <code>null</code> if not found
		///
		/// </returns>
		[IndexerName("at")]
		public Port this[string name]
		{
			get
			{
				return port(name);
			}
			
		}

        /// <seealso cref="Portal#clear">
        /// </seealso>
        [MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  clear()
		{
			java.util.Iterator it = portList.iterator();
			while (it.hasNext())
			{
				Port p = (Port) it.next();
				// Privileged ports are skipped because clearing them would need their key.
				if (!p.privileged())
					p.clear();
			}
		}
		
		/// <summary> Adds the given listener to handle portal port events previously
		/// unhandled via inheritance for a derived implementation
		/// </summary>
		/// <seealso cref="#addListener">
		///
		/// </seealso>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  addListener(Portal.Listener listener)
		{
			if (listener == null)
				throw new NullPointerException();
			bool noListeners;
			lock (this.multi)
			{
				// Ports are subscribed only when the listener count goes from zero to one.
				noListeners = multi.isEmpty();
				multi.add(listener);
			}
			if (noListeners)
				subscribe();
		}
		
		/// <summary> Removes the given listener from the list of routines that respond to
		/// port events. When there are no listeners depending on port events,
		/// we relax this level of control
		/// </summary>
		/// <seealso cref="#removeListener">
		///
		/// </seealso>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  removeListener(Portal.Listener listener)
		{
			if (listener == null)
				throw new NullPointerException();
			bool noListeners;
			lock (this.multi)
			{
				multi.remove(listener);
				noListeners = multi.isEmpty();
			}
			// When the last listener leaves, the relay is detached from every port, including
			// ports added through addPort.
			if (noListeners)
				unsubscribe();
		}
		
		/// <summary> Subscribes to the package's raising of events.  This routine's
		/// behavior suggests that it is to be used when the number of listeners
		/// for the raise-able event is identifiable, can be calculated, or at
		/// least exists.  Sink-bound event actuators need not subscribe.
		///
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void subscribe()
		{
			
			java.util.Iterator it = portList.iterator();
			while (it.hasNext())
			{
				Port p = (Port) it.next();
				subscribe(p);
			}
		}
		
		/// <summary> Unsubscribes from the events of all managed ports.
		///
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void unsubscribe()
		{
			
			java.util.Iterator it = portList.iterator();
			while (it.hasNext())
			{
				Port p = (Port) it.next();
				unsubscribe(p);
			}
		}
		
		private void  subscribe(Port p)
		{
			// Created lazily once and then reused, so unsubscribe removes the same instance that
			// subscribe added.
			if (relay == null)
				relay = new PortalImpl.Relay(this);
			p.addListener(relay);
		}
		
		/// <param name="p">the port whose listener is going to be removed
		///
		/// </param>
		private void  unsubscribe(Port p)
		{
			p.removeListener(relay);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual int count()
		{
            return portList.size();
		}

        /// <returns> an ASCII string representing the overall port container's contents
        /// and beginning with the object's instance hash code
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
		public override System.String ToString()
		{
            StringBuffer strinfDesc = new StringBuffer(ObjectImpl.jloToString(this));
			for (int i = 0; i < portList.size(); i++)
				strinfDesc.append("\n\t").append(((Port) portList.get(i)).ToString());
			return strinfDesc.ToString();
		}
	}
}

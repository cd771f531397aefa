/*
 * Acts as a client endpoint on a message bus. Each bus operation builds a DataSet packet, stamps
 * it with this connection's name as its source and hands it to the abstract transact, which
 * subclasses implement. send, complete, suspend and resume send command packets, while next,
 * pending, suspended and the serial lookup go through query, which unpacks the response by which
 * field it carries. Adding the first listener reads the serial and schedules the poll task on the
 * Postmaster at the current pace, and removing the last listener cancels it. Most operations throw
 * IllegalStateException when no connector is set.
 */
using System;
using System.Runtime.CompilerServices;
using java.lang;
using java.util;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using com.ms.vjsharp;
using java;
namespace lornevia.services.messaging
{
	
    public abstract partial class Connection
    {
        /// <summary>
        /// Taken from the address's "name" property and written as the source of every outgoing
        /// packet.
        /// </summary>
        private string connectionName;
        private Connector owner;
		/// <summary>
		/// Handle of the poll task scheduled on the Postmaster, or null when no poll is running;
		/// pollPace checks it to decide whether to reschedule.
		/// </summary>
		private java.util.TimerTask watcher;
		private Postmaster postOffice;
		/// <summary>
		/// Passed to Postmaster.post as both the initial delay and the period, starting from
		/// defaultPollPace.
		/// </summary>
		[JavaFlags(4)]
		public int pace = Connection.defaultPollPace;
        /// <summary>
        /// Result of query("dsb:serial()"), stored when polling starts for the first listener.
        /// </summary>
        private string serial;
		private Bus.Address busAddress;
		/// <summary>
		/// Chain of registered listeners; null means none, and the moves between null and non-null
		/// start and stop polling.
		/// </summary>
		private Bus.Listener multicaster;
		/// <summary>
		/// Forwards pending notifications to the listener chain, giving this connection as the
		/// sender.
		/// </summary>
		private Bus.Listener relay;
		/// <summary>
		/// The runnable handed to the Postmaster each time polling is scheduled.
		/// </summary>
		private Runnable pacer;


		private const System.String POLL_PACE = "poll.pace";
		/// <summary>
		/// Read once, when the class is initialised, from the "poll.pace" preference for this
		/// class, with 1000 passed as the default.
		/// </summary>
		private static readonly int defaultPollPace = lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(Connection)), POLL_PACE, 1000);
		
		/// <summary>
		/// Subclasses deliver the packet and return the response packet; query reads Respond fields
		/// from that return value.
		/// </summary>
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public abstract  DataSet transact(DataSet input);
		
		/// <summary>
		/// The name comes from the address property "name", and the Postmaster is looked up by name
		/// through ContextBroker; postmaster(Postmaster) can replace it later.
		/// </summary>
		[JavaFlags(4)]
		public Connection(Connector connector, Bus.Address address)
		{
			relay = new RelayListener(this);
			pacer = new PollTask(this);
			owner = connector;
			busAddress = address;
			connectionName = address.property("name");
			postOffice = (Postmaster) ContextBroker.bindToObject("#Postmaster");
		}
		
		public virtual System.String name()
		{
			return connectionName;
		}
		
		public virtual Bus.Address address()
		{
			return busAddress;
		}
		
		public virtual Connector connector()
		{
			return owner;
		}
		
		/// <summary>
		/// Rejects data sets whose definition does not derive from Message, then stamps a fresh
		/// Bus.newUID id, the source and the target, replacing any values the caller set. The
		/// response from transact is dropped; the returned id is what complete, suspend and resume
		/// take.
		/// </summary>
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual System.String send(System.String target, DataSet message)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			if (!message.definition().isDerivedFrom(Message.def))
			{
				throw new IllegalArgumentException("illegal data set");
			}
			
			System.String id = Bus.newUID();
			message.set(Message.msgid, id);
			message.set(Packet.source, name());
			message.set(Message.target, target);
			transact(message);
			
			return id;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual DataSet next()
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			// A set response comes back from query as a List; its first element is the next
			// message, or null when the list is empty.
			java.util.List resultSet = (java.util.List) query("dsb:next()");

            DataSet next = resultSet.size() <= 0 ? null : (DataSet) resultSet.get(0);
			
			return next;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual java.util.Iterator pending()
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
            // The first element of the set response is a SequenceAttribute whose iterator is
            // returned; an empty response gives an empty iterator rather than null.
            java.util.List resultSet = (java.util.List) query("dsb:pending()");

			java.util.Iterator pending;
			if (resultSet.size() > 0)
			{
                SequenceAttribute value = (SequenceAttribute) resultSet.get(0);
                pending = value.iterator();
			}
			else
			{
				pending = java.util.Collections.EMPTY_LIST.iterator();
			}
			
			return pending;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual java.util.Iterator suspended()
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			// Unpacked the same way as pending().
			java.util.List resultSet = (java.util.List) query("dsb:suspended()");
			
			java.util.Iterator suspended;
			if (resultSet.size() > 0)
			{
                SequenceAttribute value = (SequenceAttribute) resultSet.get(0);
                suspended = value.iterator();
			}
			else
			{
				suspended = java.util.Collections.EMPTY_LIST.iterator();
			}
			
			return suspended;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  complete(System.String msgid)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			// The Complete packet names the finished message only through refid.
			DataSet message = Bus.infoset.createDataSet(Packet.Complete.def);
			message.set(Packet.source, name());
			message.set(Packet.Complete.refid, msgid);
			transact(message);
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  complete(DataSet message)
		{
			// Takes the first msgid value, which is the id stamped by send.
			complete(message.getStringAt(Message.msgid, 0));
		}
		
		/// <summary>
		/// Sends a Query packet and unpacks the response by checking the Respond fields in the
		/// order text, set, number, bool; the first one present decides the result, and if none is
		/// present the result is null.
		/// </summary>
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual System.Object query(System.String query)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			DataSet message = Bus.infoset.createDataSet(Packet.Query.def);
			message.set(Packet.source, name());
			message.set(Packet.Query.query, query);
			
			DataSet parse = transact(message);
			DataAttribute da;
			
			System.Object response;
			
			da = parse.@get(Packet.Respond.text);
			if (da != null)
			{
				// text and number both yield their first value, or null when the field is present
				// but empty.
				response = da.size()  <= 0 ? null : da.getAt(0);
			}
			else
			{
				da = parse.@get(Packet.Respond.set);
				
				if (da != null)
				{
					// Entries wrapped in a Respond.Set data set are unwrapped to their first value
					// and empty wrappers are dropped, while any other data set is kept whole; for
					// example [Set(x), Set(), m] becomes [x, m].
					java.util.List temp = new java.util.ArrayList(da.size());

					for (System.Int32 i = 0; i < da.size(); i++)
					{
						DataSet value = (DataSet) da.getAt(i);
						if ((System.Object) value.definition() != (System.Object) Packet.Respond.Set.def)
						{
							temp.add(value);
						}
						else if (value.size() > 0)
						{
							temp.add(value.getAt(0));
						}
					}

					response = temp;
				}
				else
				{
					da = parse.@get(Packet.Respond.number);
					
					if (da != null)
					{
						response = da.size() <= 0 ? null : da.getAt(0);
					}
					else
					{
						da = parse.@get(Packet.Respond.@bool);
						if (da != null)
						{
                            // The bool field holds an Integer: nonzero gives TRUE, 0 gives FALSE
                            // and an empty field gives null.
                            java.lang.Boolean bVal = da.size() > 0 ? new java.lang.Boolean(((java.lang.Integer) da.getAt(0)).intValue() != 0) : null;
							response = bVal;
							
						}
						else
						{
							response = null;
						}
					}
				}
			}
			
			return response;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  suspend(System.String msgid, System.Int32 msec)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			DataSet message = Bus.infoset.createDataSet(Packet.Suspend.def);
			message.set(Packet.source, name());
			message.set(Packet.Suspend.refid, msgid);
			// The delay goes in at index 0 of the delay field.
			message.setAt(Packet.Suspend.delay, 0, msec);
			transact(message);
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  suspend(DataSet message, System.Int32 msec)
		{
			suspend(message.getStringAt(Message.msgid, 0), msec);
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  resume(System.String msgid)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			DataSet message = Bus.infoset.createDataSet(Packet.Resume.def);
			message.set(Packet.source, name());
			message.set(Packet.Suspend.refid, msgid);
			transact(message);
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void  resume(DataSet message)
		{
			resume(message.getStringAt(Message.msgid, 0));
		}
		
		/// <summary>
		/// Synchronized on the instance. The relay starts only when the chain goes from empty to
		/// one listener, with update true so the serial is refreshed. Because addRelay runs first,
		/// a failing query or post leaves the listener unadded.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void addListener(Bus.Listener listener)
		{
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			if (multicaster == null)
			{
				addRelay(relay, true);
			}
			multicaster = Multicaster.add(multicaster, listener);
		}

		
		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void removeListener(Bus.Listener listener)
		{
			// Removal happens before the owner check, so the listener is dropped even when
			// IllegalStateException is then thrown.
			multicaster = Multicaster.remove(multicaster, listener);
			if (owner == null)
			{
				throw new IllegalStateException();
			}
			
			if (multicaster == null)
			{
				removeRelay(relay);
			}
		}
		
		public virtual Postmaster postmaster()
		{
			return postOffice;
		}
		
		/// <summary>
		/// Rejects null. A task that is already scheduled keeps its handle from the old Postmaster,
		/// and the new one is used from the next addRelay on.
		/// </summary>
		public virtual void postmaster(Postmaster postmaster)
		{
			if (postmaster == null)
			{
				throw new IllegalArgumentException();
			}
			postOffice = postmaster;
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		[JavaFlags(4)]
		public virtual void addRelay(Bus.Listener relay, bool update)
		{
			if (update)
			{
				serial = (System.String) query("dsb:serial()");
			}
			
            watcher = postOffice.post(pacer, pace, pace);
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		[JavaFlags(4)]
		public virtual void removeRelay(Bus.Listener relay)
		{
            if (watcher != null)
			{
                watcher.cancel();
                watcher = null;
			}
		}
		
		[JavaThrownExceptions("1;java/rmi/RemoteException;")]
		public virtual void pollPace(int pace)
		{
			if (this.pace == pace || pace < 0)
			{
				return ;
			}
			this.pace = pace;
			
			lock (this)
			{
                if (watcher != null)
				{
					removeRelay(relay);
					addRelay(relay, false);
				}
			}
		}
		
		public virtual int pollPace()
		{
			return this.pace;
		}

		[JavaInterfaces("1;lornevia/services/messaging/Bus+Listener;")]
		[JavaFlags(32)]
		[InnerAttribute()]
		public class RelayListener : Bus.Listener
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			Connection outer;
			public virtual void  pending(System.Object sender)
			{
				// Reads the chain at call time so later adds and removes are seen, and uses a
				// local copy so that a removal nulling the field between the check and the call
				// does no harm.
				Bus.Listener listener = outer.multicaster;
				if (listener != null)
				{
					listener.pending(outer);
				}
			}

            public RelayListener(Connection enclosingInst)
            {
                InitBlock(enclosingInst);
            }

			private void  InitBlock(Connection enclosingInst)
			{
				outer = enclosingInst;
			}
		}
		[JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		[InnerAttribute()]
		public partial class PollTask : Runnable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			Connection outer;
            /// <summary>
            /// Holds only the enclosing connection; instances are what addRelay posts to the
            /// Postmaster.
            /// </summary>
            public PollTask(Connection enclosingInst)
            {
                InitBlock(enclosingInst);
            }
			private void  InitBlock(Connection enclosingInst)
			{
				outer = enclosingInst;
			}
		}
    }
}

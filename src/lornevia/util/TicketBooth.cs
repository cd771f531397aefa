/*
 * Schedules TicketHolder patrons through a fixed number of concurrent slots: purchase issues a
 * numbered Ticket, and dispense admits idle tickets while fewer than capacity are pending. When
 * the booth is full, dispense first ejects pending tickets whose duration has run out. remit
 * returns a ticket early and refills its slot. The pending and returned counters are kept by hand
 * beside the ticket states, and returned tickets stay in the set until cleanup runs at the end of
 * the outermost dispense.
 */
using System;
using ms = System;

namespace lornevia.util
{
	using System;
	using System.Collections;
	
	public partial class TicketBooth:TicketVendor
	{
		private partial class Ticket
		{
			public partial class State:IntEnum
			{
				/// <summary>
				/// Idle waits for a slot, Pending holds one, Returned is finished and due for
				/// removal by cleanup.
				/// </summary>
				private State(System.String name, int value) : base(name, value)
				{
				}
				public static readonly State Idle = new State("Idle", 0);
				public static readonly State Pending = new State("Pending", 1);
				public static readonly State Returned = new State("Returned", 2);
			}
			
			public Ticket(TicketHolder patron, int stub, int duration, System.Object data)
			{
				this.patron = patron;
				this.state = State.Idle;
				this.stub = stub;
				this.data = data;
				this.duration = duration;
			}
			
			public virtual void  dispose()
			{
				state = State.Returned;
				patron = null;
				data = null;
			}
			
			public virtual bool admit(TicketVendor vendor)
			{
				bool admitted = false;
				// Only an idle ticket is admitted, so the patron is told once and a repeat call
				// returns false.
				if (state == State.Idle)
				{
					state = State.Pending;
					// Forever leaves until null, so such a ticket never expires and holds its slot
					// until remitted.
					if (duration != System.Int32.MaxValue)
					{
						until = java.util.Calendar.getInstance();
						until.add(java.util.Calendar.MILLISECOND, duration);
					}
					patron.admit(vendor, stub, data);
					admitted = true;
				}
				return admitted;
			}
			
			public virtual void  eject(TicketVendor vendor)
			{
				// The patron is told before dispose clears patron and data.
				if (state == State.Pending)
				{
					state = State.Returned;
					patron.eject(vendor, stub, data);
					dispose();
				}
			}
			
			public virtual bool isExpired(java.util.Calendar now)
			{
				bool expired;
				if (state != State.Pending)
				{
					expired = false;
				}
				else if (duration == System.Int32.MaxValue)
				{
					expired = false;
				}
				else
				{
					// For example, a ticket admitted with duration 500 expires once now is more
					// than 500 ms past admission.
					expired = now.after(until);
				}
				return expired;
			}
			
			public override System.String ToString()
			{
				System.String str = "Ticket " + "[#" + stub + "] <" + state.ToString() + "> @" + ((until != null)?until.ToString():"null") + "\n\t{" + patron.ToString() + "::\n\t\t" + ((data != null)?data.ToString():".nil.") + "\n}";
				return str;
			}
			
			public TicketHolder patron;
			
			public readonly int stub;
			
			private System.Object data;
			
			private readonly int duration;
			
			public State state;
			
			private java.util.Calendar until;
		}
		
		public const int InvalidTicket = System.Int32.MinValue;
		public const int Forever = System.Int32.MaxValue;
		
		public const int DEFAULT_CAPACITY = 10;
		
		/// <summary>
		/// Holds Ticket objects; its monitor is the lock for every scan of the set.
		/// </summary>
		public java.util.HashSet patrons;
		public int capacity;
		/// <summary>
		/// Depth of active dispense calls; if a patron callback re-enters purchase or remit, the
		/// nested dispense skips cleanup and the outermost one performs it.
		/// </summary>
		public int nest;
		
		/// <summary>
		/// Pending tickets, kept by admit, expiry and remit and compared with capacity by dispense.
		/// </summary>
		public int pending;
		/// <summary>
		/// Returned tickets not yet removed; a positive value is what makes cleanup scan the set.
		/// </summary>
		public int returned;
		
		private const int minTicket = System.Int32.MinValue;
		private const int maxTicket = System.Int32.MaxValue;
		
		/// <summary>
		/// nextStub pre-increments this, so the first stub is MinValue + 1 and no stub equals
		/// InvalidTicket.
		/// </summary>
		private int spool;
		
		public TicketBooth(int capacity)
		{
			patrons = new java.util.HashSet();
			nest = 0;
			pending = 0;
			returned = 0;
			spool = System.Int32.MinValue;
			this.capacity = capacity;
		}
		public TicketBooth() : this(DEFAULT_CAPACITY)
		{
		}
		
		/// <summary>
		/// Linear scan; null for an unknown stub, while a returned ticket is still found until
		/// cleanup removes it.
		/// </summary>
		private Ticket seek(int stub)
		{
			Ticket aTicket = null;
			java.util.Iterator iter;
			Ticket ticket;
			
			object tempLock = patrons;
			lock (tempLock)
			{
				iter = patrons.iterator();
				while (iter.hasNext())
				{
					ticket = (Ticket) iter.next();
					if (ticket.stub == stub)
					{
						aTicket = ticket;
						break;
					}
				}
			}
			return aTicket;
		}
		
		private int tally(Ticket.State which)
		{
			int n = 0;
			java.util.Iterator iter;
			
			object tempLock = patrons;
			lock (tempLock)
			{
				iter = patrons.iterator();
				while (iter.hasNext())
				{
					Ticket ticket = (Ticket) iter.next();
					if (ticket.state == which)
					{
						n++;
					}
				}
			}
			return n;
		} // tally()

		public virtual int getCount()
		{
			int count;
			object tempLock = patrons;
			lock (tempLock)
			{
				count = patrons.size();
			}
			return count;
		}

		public virtual int getPending()
		{
			return tally(Ticket.State.Pending);
		}
		
		public virtual int getWaiting()
		{
			return tally(Ticket.State.Idle);
		}
		
		public virtual int purchase(TicketHolder patron, int duration, System.Object ticketData)
		{
			// The ticket joins the set before dispense, so its patron may already be admitted when
			// the stub is returned.
			Ticket ticket = new Ticket(patron, nextStub(), duration, ticketData);
			
			patrons.add(ticket);
			
			dispense();
			
			return ticket.stub;
		}
		
		public virtual TicketHolder getPatron(int stub)
		{
			Ticket ticket = seek(stub);
			return (ticket != null)?ticket.patron:null;
		}
		
		public virtual void  setCapacity(int value)
		{
			// Lowering capacity ejects no pending ticket, since dispense ejects only expired ones,
			// so pending can stay above capacity for a while.
			if (capacity != value)
			{
				capacity = value;
				dispense();
			}
		}
		
		public virtual int getCapacity()
		{
			return capacity;
		}
		
		public virtual void  remit(int stub)
		{
			Ticket ticket = seek(stub);
			if (ticket != null)
			{
				Ticket.State oldState = ticket.state;
				ticket.dispose();
				returned++;
				// Only a pending ticket held a slot, so only then is pending decremented and
				// dispense called to fill it; an idle ticket is just marked returned and dropped
				// at a later cleanup.
				if (oldState == Ticket.State.Pending)
				{
					if (pending == 0)
					{
						throw new java.lang.IllegalStateException("unexpected pending state");
					}
					pending--;
					dispense();
				}
			}
		}
		
		public virtual int dispense()
		{
			int ordered = 0;
			
			nest++;
			
			// Expiry is checked only when every slot is taken; expired tickets are gathered under
			// the lock and ejected outside it, so patron callbacks run without holding the set.
			if (pending >= capacity)
			{
				System.Collections.ArrayList expired = new System.Collections.ArrayList();
				java.util.Calendar now = java.util.Calendar.getInstance();
				
				object tempLock = patrons;
				lock (tempLock)
				{
					java.util.Iterator iter = patrons.iterator();
					while (iter.hasNext())
					{
						Ticket ticket = (Ticket) iter.next();
						if (ticket.isExpired(now))
						{
							expired.Add(ticket);
						}
					}
				}
				
				for (int i = 0; i < expired.Count; i++)
				{
					returned++;
					Ticket ticket = (Ticket) expired[i];
					if (ticket.state == Ticket.State.Pending)
					{
						pending--;
					}
					ticket.eject(this);
				}
			}
			
			if (pending < capacity)
			{
				// For example, capacity 10 with 7 pending collects at most 3 idle tickets, chosen
				// in HashSet iteration order, not purchase order.
				System.Collections.ArrayList waiting = new System.Collections.ArrayList(capacity - pending + 1);
				
				object tempLock = patrons;
				lock (tempLock)
				{
					java.util.Iterator iter = patrons.iterator();
					while (iter.hasNext())
					{
						Ticket ticket = (Ticket) iter.next();
						if (ticket.state == Ticket.State.Idle)
						{
							waiting.Add(ticket);
							if (waiting.Count + pending == capacity)
							{
								break;
							}
						}
					}
				}
				
				for (int j = 0; j < waiting.Count; j++)
				{
					ordered++;
					pending++;
					Ticket ticket = (Ticket) waiting[j];
					// admit fails if the ticket left Idle after being collected, and its slot is
					// given back; ordered still counts the attempt.
					if (!ticket.admit(this))
					{
						pending--;
					}
				}
			}
			
			nest--;
			if (nest == 0)
			{
				cleanup();
			}
			
			return ordered;
		}

		public virtual void  cleanup()
		{
			if (returned > 0)
			{
				System.Collections.ArrayList remitted;
				java.util.Iterator iter;
				
				object tempLock = patrons;
				lock (tempLock)
				{
					remitted = new System.Collections.ArrayList(returned);
					
					//Copy all of the returned tickets into {remitted}.
					iter = patrons.iterator();
					while (iter.hasNext())
					{
						Ticket ticket = (Ticket) iter.next();
						if (ticket.state == Ticket.State.Returned)
						{
							remitted.Add(ticket);
						}
					}
					
					//Remove all of the tickets in {remitted} from the set. (Note that we cannot loop
					//through the set and remove as we go, since that would invalidate the iterator.)
					for (int i = 0; i < remitted.Count; i++)
					{
						patrons.remove(remitted[i]);
					}
				}
				
				returned = 0;
			}
		} // cleanup()

		private int nextStub()
		{
			/*
			* If we've returned all our tickets, then wrap back
			* to the minimum ticket value.
			*/
			if (getCount() == 0)
			{
				spool = System.Int32.MinValue;
			}
			// Stubs reset only when the set is empty, returned-but-uncleaned tickets included;
			// once spool reaches MaxValue, issuing throws until then.
			if (spool == System.Int32.MaxValue)
			{
				throw new java.lang.IllegalStateException("out of tickets");
			}
			return ++spool;
		}
		
		public  override System.String ToString()
		{
			System.Text.StringBuilder dump = new System.Text.StringBuilder(GetType().FullName + "@" + java.lang.Integer.toHexString(GetHashCode()));
			
			object tempLock = patrons;
			lock (tempLock)
			{
				dump.Append("\n\t Total: ").Append(patrons.size()).Append("...\n");
				java.util.Iterator iter = patrons.iterator();
				int i = 0;
				// Lists at most DEFAULT_CAPACITY tickets, then an ellipsis line if more remain.
				while (i < DEFAULT_CAPACITY && iter.hasNext())
				{
					dump.Append("\t").Append(i).Append(": ").Append(iter.next().ToString()).Append("\n");
					i++;
				}
				if (iter.hasNext())
				{
					dump.Append("\t...\n");
				}
			}
			return dump.ToString();
		}
	}
}

/*
 * A client-side proxy for a remote multiplexor that steps through named states. Each setter or
 * command builds one message with the nested Specific builder, tags it with a type code from the
 * constants below, and sends it. Total, end policy, period and direction are also cached locally,
 * so their getters answer without a round trip. Replies, events and errors coming back pass
 * through the three construct overrides and become the nested reply, event and error classes.
 * Every state name is written by packName as an int 1 followed by the name, and the readers skip
 * that leading int.
 */
namespace lornevia.toolkit.imaging
{
	using Specific = lornevia.toolkit.Proxy.Specific;
	using Ordinal = lornevia.toolkit.utility.Ordinal;
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using AsyncReply = lornevia.toolkit.utility.AsyncReply;
	using Class = java.lang.Class;
	using Vector = java.util.Vector;
	using Preference = lornevia.util.Preference;

	/// <summary>
	/// Holds no state beyond the cached fields in the Data region. Everything else lives on the
	/// remote side and is reached only through messages.
	/// </summary>
	public sealed class Multiplexor : Proxy, Topology.SyncExporter
	{
        public static Multiplexor newInstance(ImagingConnection connection) 
		{
            return new Multiplexor(connection);
        }

		#region Multiplexor.Types interface
        /// <summary>
        /// Message type codes passed to Specific. MX_RPOSITION is matched in constructReply and
        /// PRE_MX_NEWSTATE in constructEvent instead.
        /// </summary>
        private const int MX_DIMENSION          = 650;
        private const int MX_END                = 651;
        private const int MX_TIME               = 652;
        private const int MX_STATE              = 653;
        private const int MX_SET_GATED          = 654;
        private const int MX_CONNECT            = 656;
        private const int MX_ENABLE             = 658;
        private const int MX_CINE               = 659;
        private const int MX_POSITION           = 660;
        private const int MX_QPOSITION          = 662;
        private const int MX_RPOSITION          = 154;
        private const int PRE_MX_NEWSTATE       =  22;
        private const int MX_STEP               = 661;
        private const int MX_CLEAR              = 664;
        private const int MX_CINE_DIRECTION     = 665;
		#endregion // Multiplexor.Types interface

		#region Data
		/// <summary>
		/// These fields are public, so a direct write changes only the local cache. No message goes
		/// out, and the getters then report a value the remote side never received.
		/// </summary>
		public Topology.SyncExporter master;
		public int total;
		public EndPolicy end;
		public int period;
		public CineDirection direction;
		#endregion // Data

		#region Constructors
		/// <summary>
		/// The defaults are local assumptions and are never sent. On a fresh instance,
		/// setTotalStates(0) sends nothing because the cached total is already 0.
		/// </summary>
		public Multiplexor(Connection connection) : base(connection, 122)
		{
			this.total = 0;
			this.end = EndPolicy.Yoyo;
			this.period = 500;
			this.direction = CineDirection.Forward;
		}
		#endregion // Constructors

		#region Configuration
		public static void configure(Configurator cfg)
		{
			// Falls back to "CineCompletion" when no preference is stored under this key for this
			// class.
			string policyName = Preference.getString(Class.FromType(typeof(Multiplexor)), "Multiplexor.Policy", "CineCompletion");
			// MXEX_CINE_POLICY is 200, so the keys become "Multiplexor.200.Name" and
			// "Multiplexor.200.Path".
			cfg.putItem("Multiplexor." + MXEX_CINE_POLICY + ".Name", policyName);
			cfg.putItem("Multiplexor." + MXEX_CINE_POLICY + ".Path", "PixelMarshaller");
		}
		#endregion // Configuration

		#region Methods (Topology.SyncExporter)
		public void setMaster(Topology.SyncExporter master)
		{
			// setInput receives both the old and the new master, along with the code 15. Its
			// return value, cast back, becomes the stored master.
			this.master = (Topology.SyncExporter
						   )setInput((Proxy)this.master, (Proxy)
							master, 15);
		}
		public Topology.SyncExporter getMaster()
		{
			return this.master;
		}
		#endregion // Methods (Topology.SyncExporter)
		
		#region Message construction methods
		
		#region ... no-op, name only
		/// <summary>
		/// Mirrors packName on the way in: skips the leading int that precedes every name, then
		/// returns the name itself.
		/// </summary>
		private static int getName(ReadBuffer message)
		{
			message.skipInt(); /* no-op */
	
			return message.getInt();
		}
		#endregion // ... no-op, name only
		
		#region Messages
		public void setTotalStates(int total)
		{
			// Skips the message when the value is unchanged. For example, calling with 8 twice
			// sends one MX_DIMENSION message. The payload is the int 1 followed by the total.
			if (this.total != total)
			{
				this.total = total;
				new Specific(this, MX_DIMENSION).pack(1).pack(total).send();
			}
		}
		public int getTotalStates()
		{
			return this.total;
		}
		public void setEndPolicy(EndPolicy policy)
		{
			// Unlike setTotalStates, this sends even when the policy equals the cached one.
			this.end = policy;
			new Specific(this, MX_END).pack(policy.value).send();
		}
		public EndPolicy getEndPolicy()
		{
			return this.end;
		}
		public void setTime(int period)
		{
			// Zero and negative periods are rejected before the cache or the remote side is
			// touched, so both keep the previous value.
			if (period <= 0)
			{
				throw new java.lang.IllegalArgumentException("period must be positive");
			}
			this.period = period;
			new Specific(this, MX_TIME).pack(period).send();
		}
		public int getTime()
		{
			return this.period;
		}
		public void addState(int name, bool enable)
		{
			// Payload is a short 1, a short enable flag (1 or 0), then the name. removeState
			// reuses the same type code with both shorts 0.
			new Specific(this, MX_STATE).packShort(1).packShort(enable ? 1 : 0).packName(name).send();
		}
		public void removeState(int name)
		{
			new Specific(this, MX_STATE).packShort(0).packShort(0).packName(name).send();
		}
		public void setGated(int name, int milliseconds)
		{
			new Specific(this, MX_SET_GATED).pack(milliseconds).packName(name).send();
		}
		public void defineState(int name, Proxy upstream, Proxy downstream, int type)
		{
			// The first short is the connection count, here one. The second is 1 to define;
			// undefineState sends 0 with the same layout.
			new Specific(this, MX_CONNECT).packShort(1).packShort(1).packName(name).pack(upstream, downstream, type).send();
		}
		public void undefineState(int name, Proxy upstream, Proxy downstream, int type)
		{
			new Specific(this, MX_CONNECT).packShort(1).packShort(0).packName(name).pack(upstream, downstream, type).send();
		}
		public void defineState(int name, Links links)
		{
			// links.size() is evaluated before pack(links), which empties the container after
			// writing it. The count therefore matches the links sent, but the same Links object
			// cannot be reused for a second call.
			new Specific(this, MX_CONNECT).packShort(links.size()).packShort(1).packName(name).pack(links).send();
		}
		public void enableAll()
		{
			// Every MX_ENABLE payload has the policy value, a 0, and a name count. AllOn and
			// AllOff send count 0 with no names; enable and disable send count 1 and one name.
			new Specific(this, MX_ENABLE).pack(Multiplexor.EnablePolicy.AllOn.value).pack(0).pack(0).send();
		}
		public void enable(int name)
		{
			new Specific(this, MX_ENABLE).pack(Multiplexor.EnablePolicy.ListAddOn.value).pack(0).pack(1).packName(name).send();
		}
		public void disableAll()
		{
			new Specific(this, MX_ENABLE).pack(Multiplexor.EnablePolicy.AllOff.value).pack(0).pack(0).send();
		}
		public void disable(int name)
		{
			new Specific(this, MX_ENABLE).pack(Multiplexor.EnablePolicy.ListAddOff.value).pack(0).pack(1).packName(name).send();
		}
		public void cine(CineMode mode, int repeat)
		{
			// Zero is accepted; only negative repeat counts are rejected.
			if (repeat < 0)
			{
				throw new java.lang.IllegalArgumentException("repeat must be positive or zero");
			}
			new Specific(this, MX_CINE).pack(mode.value).pack(repeat).send();
		}
		public void setPosition(int name)
		{
			new Specific(this, MX_POSITION).packName(name).send();
		}
		public void queryPosition(Proxy.Listener listener, object token)
		{
			// The listener and token are registered first. The int returned by addListener is the
			// request's only payload.
			new Specific(this, MX_QPOSITION).pack(addListener(listener, token)).send();
		}
		public lornevia.util.AsyncResult queryPosition(object token)
		{
			// The AsyncReply acts as the listener and is also handed back as the AsyncResult the
			// caller waits on.
			AsyncReply response = new AsyncReply(this);
			queryPosition(response, token);
			return response;
		}
		public void addPositionListener(Proxy.Listener listener)
		{
			// Listeners registered here receive PositionEvent objects built by constructEvent for
			// event type PRE_MX_NEWSTATE.
			addEventListener(PRE_MX_NEWSTATE, listener);
		}
		public void removePositionListener(Proxy.Listener listener)
		{
			removeEventListener(PRE_MX_NEWSTATE, listener);
		}
		public void setStep(int step)
		{
			new Specific(this, MX_STEP).pack(step).send();
		}
		public void clear()
		{
			// The clear message carries a single int 0.
			new Specific(this, MX_CLEAR).pack(0).send();
		}
		public void setCineDirection(CineDirection direction)
		{
			this.direction = direction;
			new Specific(this, MX_CINE_DIRECTION).pack(direction.value).send();
		}
		public CineDirection getCineDirection()
		{
			return this.direction;
		}
		#endregion // ... Messages
		#endregion // Message construction methods

		#region Message construction methods (extended)
		#region ... Multiplexor.Options (empty)
		/// <summary>
		/// A single shared instance, created on first use by emptyOptions. Anything added to it
		/// would be sent with every later setCompletionPolicy and setDefaultCompletionPolicy call.
		/// </summary>
		private static Multiplexor.Options empty;
		public static Multiplexor.Options emptyOptions()
		{
			if (empty == null)
			{
				empty = new Multiplexor.Options();
			}
			Options options = empty;
			return options;
		}
		#endregion // ... Multiplexor.Options (empty)
		
		#region ... messages
		/// <summary>
		/// Worked values: MXEX_DEFAULT_CINE_POLICY is 101 and MXEX_CINE_POLICY is 200.
		/// Completion.cine also resolves to 200.
		/// </summary>
		public const int MXEX_POLICY_BASE       = 100;
		private const int MXEX_DEFAULT_CINE_POLICY = MXEX_POLICY_BASE+1;
		private const int MXEX_CINE_POLICY      = MXEX_POLICY_BASE+100;
		private const int MXEX_INIT             = 0x4D58496E; // 'MXIn'
		private const int MXEX_SETUP            = 0x4D585374; // 'MXSt'
		
		public void exInitialise(int policy, bool add, Multiplexor.Options options)
		{
			// Payload is the add flag, the policy, the option count and a 0. The options body
			// follows only when the count is above zero, because Specific.pack(Options) skips
			// empty containers.
			new Specific(this, MXEX_INIT).pack(add ? 1 : 0).pack(policy).pack(options.size()).pack(0).pack(options).send();
		}
		public void setCompletionPolicy(bool enable)
		{
			// Both completion-policy setters go through exInitialise with the shared empty
			// options, so only the flag and policy code differ.
			exInitialise(MXEX_CINE_POLICY, enable, emptyOptions());
		}
		public void setDefaultCompletionPolicy(bool enable)
		{
			exInitialise(MXEX_DEFAULT_CINE_POLICY, enable, emptyOptions());
		}

		public void exSetup(int name, Multiplexor.Options options)
		{
			// Payload is the option count, the packed name, then the options body when non-empty.
			new Specific(this, MXEX_SETUP).pack(options.size()).packName(name).pack(options).send();
		}		
		public void setCompletionConditions(int name, Multiplexor.Options options)
		{
			exSetup(name, options);
		}
		
		/// <summary>
		/// Message type code for setStickPoint. The state is sent as a bare int, not through
		/// packName.
		/// </summary>
		private const int MX_CINE_STICK_POINT   = 10000;
		public void setStickPoint(int state)
		{
			new Specific(this, MX_CINE_STICK_POINT).pack(state).send();
		}
		#endregion // ... messages
		#endregion // Message construction methods (extended)

		#region Event construction methods
        /// <summary>
        /// Event type matched in constructEvent to build an InputEvent.
        /// </summary>
        private const int PRE_MXINPUT           =  21;
		public void addInputListener(Proxy.Listener listener)
		{
			addEventListener(PRE_MXINPUT, listener);
		}
		public void removeInputListener(Proxy.Listener listener)
		{
			removeEventListener(PRE_MXINPUT, listener);
		}

		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			Event ev;
			// Any type other than the two registered here yields null, as in constructReply.
			switch (type)
			{
			  case PRE_MX_NEWSTATE:
				ev = new PositionEvent(this, message);
				break;
			  case PRE_MXINPUT:
				ev = new InputEvent(this, message);
				break;
			  default:
				ev = null;
				break;
			}
			return ev;
		}
		#endregion // Event construction methods

		#region Error construction methods
		public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			Proxy.Error error;
			// The major codes from Multiplexor.BaseError, 201 to 206, are handled here. The first
			// three get dedicated subclasses, the connection-related three share the plain
			// BaseError, and anything else is passed to the base implementation.
			switch (major)
			{
			  case BaseError.StateUnknown:
				error = new StateUnknownWarning(this, message);
				break;
			  case BaseError.DuplicateState:
				error = new DuplicateStateWarning(this, message);
				break;
			  case BaseError.UnknownObject:
				error = new UnknownObjectError(this, message);
				break;
			  case BaseError.BadConnect:
			  case BaseError.DuplicateConnection:
			  case BaseError.MissingConnection:
				error = new BaseError(this, message);
				break;
			  default:
				error = base.constructError(major, minor, message);
				break;
			}
			return error;
		}
		#endregion // Error construction methods

		#region Reply construction methods (no-op, no-op+name)
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Reply reply;
			switch (type)
			{
			  // Only reply type 154 is recognised. Every other reply type produces null.
			  case MX_RPOSITION:
				reply = new PositionReply(this, message);
				break;
			  default:
				reply = null;
				break;
			}
			return reply;
		}
		#endregion // Reply construction methods (no-op, no-op+name)

		#region Member classes

		#region Multiplexor.EnablePolicy class (enumeration)
		/// <summary>
		/// Each enumeration class passes its own static ordinals Vector to Ordinal. The value read
		/// from an instance is what the message builders send.
		/// </summary>
		public class EnablePolicy : Ordinal
		{
			/// <summary>
			/// Must stay declared above the instances. C# runs static initialisers in textual
			/// order, so moving it below would hand a null Vector to each constructor.
			/// </summary>
			private static Vector ordinals = new java.util.Vector();
			
			#region Declarations
			public static readonly EnablePolicy AllOn = new EnablePolicy("AllOn");
			public static readonly EnablePolicy AllOff = new EnablePolicy("AllOff");
			public static readonly EnablePolicy ListOnlyOn = new EnablePolicy("ListOnlyOn");
			public static readonly EnablePolicy ListOnlyOff = new EnablePolicy("ListOnlyOff");
			public static readonly EnablePolicy ListAddOn = new EnablePolicy("ListAddOn");
			public static readonly EnablePolicy ListAddOff = new EnablePolicy("ListAddOff");
			#endregion // Declarations
			
			private EnablePolicy(string name) : base(name, ordinals)
			{
			}
		}
		#endregion // Multiplexor.EnablePolicy class (enumeration)

		#region Multiplexor.EndPolicy class (enumeration)
		/// <summary>
		/// End policy sent by setEndPolicy. Yoyo is the constructor default.
		/// </summary>
		public class EndPolicy : Ordinal
		{
			private static Vector ordinals = new java.util.Vector();
			
			#region Declarations
			public static readonly EndPolicy Wrap = new EndPolicy("Wrap");
			public static readonly EndPolicy Yoyo = new EndPolicy("Yoyo");
			public static readonly EndPolicy Stick = new EndPolicy("Stick");
			#endregion // Declarations
			
			private EndPolicy(string name) : base(name, ordinals)
			{
			}
		}
		#endregion // Multiplexor.EndPolicy class (enumeration)

		#region Multiplexor.CineMode class (enumeration)
		/// <summary>
		/// Mode passed to cine together with the repeat count.
		/// </summary>
		public class CineMode : Ordinal
		{
			private static Vector ordinals = new java.util.Vector();
			
			#region Declarations
			public static readonly CineMode Manual = new CineMode("Manual");
			public static readonly CineMode EqualStep = new CineMode("EqualStep");
			public static readonly CineMode Gated = new CineMode("Gated");
			#endregion // Declarations
			
			private CineMode(string name) : base(name, ordinals)
			{
			}
		}
		#endregion // Multiplexor.CineMode class (enumeration)

		#region Multiplexor.CineDirection class (enumeration)
		/// <summary>
		/// Direction sent by setCineDirection. Forward is the constructor default.
		/// </summary>
		public class CineDirection : Ordinal
		{
			private static Vector ordinals = new java.util.Vector();
			
			#region Declarations
			public static readonly CineDirection Forward = new CineDirection("Forward");
			public static readonly CineDirection Reverse = new CineDirection("Reverse");
			#endregion // Declarations
			
			private CineDirection(string name) : base(name, ordinals)
			{
			}
		}
		#endregion // Multiplexor.CineDirection class (enumeration)

		#region Multiplexor.Completion class (enumeration-array)
		/// <summary>
		/// Unlike the other enumerations, this one takes explicit values instead of an ordinals
		/// list.
		/// </summary>
		public class Completion : Ordinal
		{
			#region Constructors
			private Completion(string name, int value) : base(name, value)
			{
			}
			#endregion // Constructors

			#region Data
			private const int MXEX_POLICY_BASE      = Multiplexor.MXEX_POLICY_BASE;
			private const int MXEX_CINE_OPTION_BASE = Multiplexor.Options.MXEX_CINE_OPTION_BASE;
			#endregion // Data
			#region Declarations
			/// <summary>
			/// 100 + 100 = 200, the same code as MXEX_CINE_POLICY.
			/// </summary>
			public static readonly Completion cine = new Completion("cine", MXEX_POLICY_BASE+100);
			#endregion // Declarations
			
			#region Enumeration-array classes
			public class Cine : Ordinal
			{
				#region Constructors
				private Cine(string name, int value) : base(name, value)
				{
				}
				#endregion // Constructors

				#region Declarations
				/// <summary>
				/// Values 51 to 55 match the private option codes in Multiplexor.Options.
				/// </summary>
				public static readonly Cine redrawReason = new Cine("redrawReason", MXEX_CINE_OPTION_BASE+1);
				public static readonly Cine numberToSynchronise = new Cine("numberToSynchronise", MXEX_CINE_OPTION_BASE+2);
				public static readonly Cine screenWindow = new Cine("screenWindow", MXEX_CINE_OPTION_BASE+3);
				public static readonly Cine eventType = new Cine("eventType", MXEX_CINE_OPTION_BASE+4);
				public static readonly Cine alias = new Cine("alias", MXEX_CINE_OPTION_BASE+5);
				#endregion // Declarations
			}
			#endregion // Enumeration-array classes
		}
		#endregion // Multiplexor.Completion class (enumeration-array)

		#region Multiplexor.Specific class (message builder)
		/// <summary>
		/// Chaining wrapper over Proxy.Specific created for owner.me(). Each pack returns this so
		/// calls can chain, and nothing is transmitted until send().
		/// </summary>
		private class Specific
		{
			#region Data
			private readonly Proxy.Specific inner;
			#endregion // Data

			#region Constructors
			public Specific(Multiplexor owner, int type)
			{
				inner = new Proxy.Specific(owner.me(), type);
			}
			#endregion // Constructors

			#region Methods
			public virtual void send()
			{
				inner.send();
			}
			public virtual Specific pack(int value)
			{
				inner.pack(value);
				return this;
			}
			public virtual Specific packShort(int value)
			{
				inner.packShort(value);
				return this;
			}
			public virtual Specific pack(Multiplexor.Options options)
			{
				// An empty container writes nothing. Callers that need a count write it themselves
				// beforehand, as exInitialise and exSetup do.
				if (options.size() > 0)
				{
					inner.pack(options);
				}
				return this;
			}
			public virtual Specific pack(float value)
			{
				inner.pack(value);
				return this;
			}
			public virtual Specific packName(int name)
			{
				// Writes two ints: 1, then the name. getName and the event readers skip that
				// leading 1.
				return pack(1).pack(name);
			}
			public virtual Specific pack(Proxy up, Proxy down, int connection)
			{
				// Writes the upstream handle, the downstream handle, then the connection type:
				// three ints per connection.
				return pack(up.handle).pack(down.handle).pack(connection);
			}
			public virtual Specific pack(Links links)
			{
				Iterator iterator = links.iterator();
				while (iterator.hasNext())
				{
					Link link = (Link)iterator.next();
					pack(link.up, link.dn, link.ty);
				}
				// Clears the container once written, so the caller's Links object is empty
				// afterwards.
				links.dispose();
				return this;
			}
			#endregion // Methods
		}
		#endregion // Multiplexor.Specific class (message builder)

		#region Multiplexor.Link class
		/// <summary>
		/// One upstream, downstream and type triple held by Links until packed.
		/// </summary>
		private class Link
		{
			public readonly Proxy up;
			public readonly Proxy dn;
			public readonly int ty;

			public Link(Proxy up, Proxy dn, int ty)
			{
				this.up = up;
				this.dn = dn;
				this.ty = ty;
			}
		}
		#endregion // Multiplexor.Link class

		#region Multiplexor.Links class (container)
		/// <summary>
		/// Collects connections for defineState(int, Links). Each connection becomes three ints in
		/// the message.
		/// </summary>
		public class Links
		{
			#region Data
			private readonly ArrayList cns;
			/// <summary>
			/// Connection type used by the two-argument append.
			/// </summary>
			private readonly int dflt;
			#endregion // Data

			#region Constructors
			public Links(int dflt)
			{
				this.cns = new ArrayList();
				this.dflt = dflt;
			}
			#endregion // Constructors

			#region Methods
			public virtual Links append(Proxy up, Proxy down, int type)
			{
				cns.add(new Link(up, down, type));
				return this;
			}
			public virtual Links append(Proxy up, Proxy down)
			{
				return append(up, down, dflt);
			}
			public virtual void dispose()
			{
				cns.clear();
			}
			public virtual Iterator iterator()
			{
				return cns.iterator();
			}
			public virtual int size()
			{
				return cns.size();
			}
			#endregion // Methods
		}
		#endregion // Multiplexor.Links class (container)

		#region Multiplexor.Options class (container)
		/// <summary>
		/// Option container for the extended messages. Only the screen-window and alias codes have
		/// adders here.
		/// </summary>
		public class Options : lornevia.toolkit.utility.Options
		{
			public const int MXEX_CINE_OPTION_BASE  = 50;
			private const int MXEX_CINE_REDRAW_REASON = MXEX_CINE_OPTION_BASE+1;
			private const int MXEX_CINE_NUM_SYNC    = MXEX_CINE_OPTION_BASE+2;
			private const int MXEX_CINE_SCRWIN      = MXEX_CINE_OPTION_BASE+3;
			private const int MXEX_CINE_EVENT_TYPE  = MXEX_CINE_OPTION_BASE+4;
			private const int MXEX_CINE_ALIAS       = MXEX_CINE_OPTION_BASE+5;
			
			#region Constructors
			public Options() : base(false)
			{
			}
			#endregion // Constructors
			
			#region Methods
			public virtual void addScreenWindow(Proxy screenWindow)
			{
				// Stores the window's handle, not the proxy, under code 53.
				add(MXEX_CINE_SCRWIN, screenWindow.handle);
			}
			public virtual void addAlias(int name)
			{
				add(MXEX_CINE_ALIAS, name);
			}
			#endregion // Methods
		}
		#endregion // Multiplexor.Options class (container)

		#region Multiplexor.PositionReply class (source Reply)
		public class PositionReply : Proxy.Reply
		{
			#region Constructors
			public PositionReply(Proxy source, ReadBuffer message) : base(source, message)
			{
				// Two leading ints are skipped before the name: one here and one inside getName.
				message.skipInt(); /* no-op */
				this.name = Multiplexor.getName(message);
			}
			#endregion // Constructors
			
			#region Data
			public readonly int name;
			#endregion // Data
		}
		#endregion // Multiplexor.PositionReply class (source Reply)

		#region Multiplexor.PositionEvent class (source Event)
		public class PositionEvent : Proxy.Event
		{
			#region Constructors
			public PositionEvent(Proxy source, ReadBuffer message) : base(source, message)
			{
				// Each state is read as the skipped leading int followed by the name, the same
				// layout packName writes. The previous state comes first.
				message.skipInt(); /* no-op */
				this.previous = message.getInt();
				message.skipInt(); /* no-op */
				this.current = message.getInt();
			}
			#endregion // Constructors

			#region Data
			public const int Tag = PRE_MX_NEWSTATE;
			public readonly int previous;
			public readonly int current;
			#endregion // Data
		}
		#endregion // Multiplexor.PositionEvent class (source Event)

		#region Multiplexor.InputEvent class (source Event)
		public class InputEvent : Proxy.Event
		{
			#region Constructors
			public InputEvent(Proxy source, ReadBuffer message) : base(source, message)
			{
				// Three ints, read strictly in this order.
				this.src_ext_han = message.getInt();
				this.add = message.getInt();
				this.ctype = message.getInt();
			}
			#endregion // Constructors

			#region Data
			public readonly int src_ext_han;
			public readonly int add;
			public readonly int ctype;
			#endregion // Data
		}
		#endregion // Multiplexor.InputEvent class (source Event)

		#region Multiplexor.BaseError class (source BaseError)
		public class BaseError : Proxy.BaseError
		{
			#region Constructors
			public BaseError(Multiplexor owner, ReadBuffer message) : base(owner, message)
			{
			}
			#endregion // Constructors
			
			#region Data
			/// <summary>
			/// The codes below are 201 to 206. constructError switches on them as the major code.
			/// </summary>
			private const int PR_ERR_MX             = 200;
			public const int StateUnknown           = PR_ERR_MX + 1;
			public const int DuplicateState         = PR_ERR_MX + 2;
			public const int UnknownObject          = PR_ERR_MX + 3;
			public const int BadConnect             = PR_ERR_MX + 4;
			public const int DuplicateConnection    = PR_ERR_MX + 5;
			public const int MissingConnection      = PR_ERR_MX + 6;
			#endregion // Data
		}
		#endregion // Multiplexor.BaseError class (source BaseError)

		#region Multiplexor.StateUnknownWarning class (source Multiplexor.BaseError)
		public class StateUnknownWarning : Multiplexor.BaseError
		{
			#region Constructors
			public StateUnknownWarning(Multiplexor owner, ReadBuffer message) : base(owner, message)
			{
			}
			#endregion // Constructors
			
			#region Methods (specific)
			/// <summary>
			/// The minor code carries the state that triggered the warning, and is embedded in the
			/// text.
			/// </summary>
			public override string specific()
			{
				return "... unknown state <" + getMinor() + ">";
			}
			#endregion // Methods (specific)
		}
		#endregion // Multiplexor.StateUnknownWarning class (source Multiplexor.BaseError)

		#region Multiplexor.DuplicateStateWarning class (source Multiplexor.BaseError)
		public class DuplicateStateWarning : Multiplexor.BaseError
		{
			#region Constructors
			public DuplicateStateWarning(Multiplexor owner, ReadBuffer message) : base(owner, message)
			{
			}
			#endregion // Constructors
			
			#region Methods (specific)
			public override string specific()
			{
				return "... duplicate state <" + getMinor() + ">";
			}
			#endregion // Methods (specific)
		}
		#endregion // Multiplexor.DuplicateStateWarning class (source Multiplexor.BaseError)

		#region Multiplexor.UnknownObjectError class (source Multiplexor.BaseError)
		public class UnknownObjectError : Multiplexor.BaseError
		{
			#region Constructors
			public UnknownObjectError(Multiplexor owner, ReadBuffer message) : base(owner, message)
			{
			}
			#endregion // Constructors
			
			#region Methods (specific)
			public override string specific()
			{
				return "... unknown object <" + getMinor() + ">";
			}
			#endregion // Methods (specific)
		}
		#endregion // Multiplexor.UnknownObjectError class (source Multiplexor.BaseError)
		#endregion // Member classes
	}
}

/*
 * Keeps one display proxy per connection that hands out sixteen shared pseudo-colour scheme slots,
 * plus helpers that set or remove graphics properties on it. getInstance stores the display in the
 * connection's association table, and InstanceFactory builds it and calls init to create the
 * slots. addScheme reuses a slot whose colours and stop fractions already match, else takes a free
 * slot, else reclaims slots held by clients that are no longer connected, and falls back to
 * Greyscale. A chosen slot is uploaded with an SW_SET_COLFRACS message. mark and unmark
 * reference-count slot use, and when sync is on each slot's owner is mirrored in a per-scheme lock
 * property that other clients can read.
 */
using System;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;
using lornevia.util;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using System.ComponentModel;
using java.lang;
using java.util;
using Vector = java.util.Vector;

namespace lornevia.toolkit.imaging
{
	public sealed class ScreenDisplay : Single
	{
		[InnerAttribute][JavaFlags(32)][JavaInterfaces("1;lornevia/toolkit/Association+Factory;")]
		public class InstanceFactory : Association.Factory
		{
			public virtual object newInstance(string key, object arg)
			{
				Connection connection=(Connection) arg;
				// Lock atom names are preloaded only when sync is set; otherwise no atoms are
				// fetched here.
				if (ScreenDisplay.sync)
				{
					Atoms atoms=new Atoms(connection);
					atoms.preload(new string[]
						{
							ScreenDisplay.Scheme.Pseudo1.@lock(),
							ScreenDisplay.Scheme.Pseudo2.@lock(),
							ScreenDisplay.Scheme.Pseudo3.@lock(),
							ScreenDisplay.Scheme.Pseudo4.@lock(),
							ScreenDisplay.Scheme.Pseudo5.@lock(),
							ScreenDisplay.Scheme.Pseudo6.@lock(),
							ScreenDisplay.Scheme.Pseudo7.@lock(),
							ScreenDisplay.Scheme.Pseudo8.@lock(),
							ScreenDisplay.Scheme.Pseudo9.@lock(),
							ScreenDisplay.Scheme.Pseudo10.@lock(),
							ScreenDisplay.Scheme.Pseudo11.@lock(),
							ScreenDisplay.Scheme.Pseudo12.@lock(),
							ScreenDisplay.Scheme.Pseudo13.@lock(),
							ScreenDisplay.Scheme.Pseudo14.@lock(),
							ScreenDisplay.Scheme.Pseudo15.@lock(),
							ScreenDisplay.Scheme.Pseudo16.@lock()
						});
				}
				ScreenDisplay display=new ScreenDisplay(connection);
				// init fills the sixteen slots, so the association table only ever hands out a
				// display whose slots exist.
				return display.init();
			}
		}

		[InnerAttribute][JavaFlags(34)]
		private class Specific : Proxy.Specific
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(32770)]
			private ScreenDisplay display;

			[JavaFlags(0)]
			public Specific(ScreenDisplay a, int type) : base(((Single) a).me(), type)
			{
				this.display=a;
				if (a==null)
				{
					ObjectImpl.getClass(a);
				}
			}

			[JavaFlags(0)]
			public Specific(ScreenDisplay a, ScreenDisplay.ColorScheme s) : base(((Single) a).me(), 710)
			{
				this.display=a;
				if (a==null)
				{
					ObjectImpl.getClass(a);
				}
				this.pack(s.id.value);
				this.pack(s.colors.Length);
				this.pack(s.fracs);
				for (int color=0; color < s.colors.Length; color++)
				{
					this.pack(s.colors[color]);
				}
			}
		}

		[InnerAttribute][JavaFlags(34)]
		private class ColorScheme
		{
			/// <summary>
			/// Atom of this scheme's lock property when sync is on, otherwise 0.
			/// </summary>
			private readonly int LOCK;

			/// <summary>
			/// Property listener that marks the cached owner stale when the lock property changes.
			/// </summary>
			private Proxy.Listener spoiler;

			/// <summary>
			/// True when owner may be out of date; it starts true so the first available() call
			/// reads the property.
			/// </summary>
			private bool dirty;

			/// <summary>
			/// Client handle holding this slot's lock, or 0 when free; compared against display.me.
			/// </summary>
			[JavaFlags(2)]
			public int owner;

			public readonly Scheme id;

			[JavaFlags(2)]
			public string[] colors;

			[JavaFlags(2)]
			public float[] fracs;

			/// <summary>
			/// Local reference count maintained by mark and unmark.
			/// </summary>
			private int users;

			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(32770)]
			private ScreenDisplay display;

			[InnerAttribute][JavaFlags(32)][JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
			public class LockListener : Proxy.Listener
			{
				[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(32770)]
				private ScreenDisplay.ColorScheme scheme;

				public virtual void occurred(Proxy.Message message)
				{
					Proxy.PropertyEvent pe=(Proxy.PropertyEvent) message;
					// Compares the changed property's atom with this scheme's lock atom; changes
					// to other properties leave dirty untouched.
					if (pe.name == this.scheme.LOCK)
					{
						this.scheme.dirty=true;
					}
				}

				public LockListener(ScreenDisplay.ColorScheme a)
				{
					this.scheme=a;
					if (a==null)
					{
						ObjectImpl.getClass(a);
					}
				}

				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
				public virtual object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}

				[JavaFlags(4227073)]
				public override string ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}

			public ColorScheme(ScreenDisplay a, Scheme scheme)
			{
				this.display=a;
				if (a==null)
				{
					ObjectImpl.getClass(a);
				}
				this.spoiler=new ScreenDisplay.ColorScheme.LockListener(this);
				this.dirty=true;
				this.id=scheme;
				this.users=0;
				this.colors=ScreenDisplay.EMPTY;
				this.fracs=ScreenDisplay.NIL;
				// With sync on, the listener is registered and the lock atom resolved; with it
				// off, no listener is added and LOCK is 0.
				if (ScreenDisplay.sync)
				{
					a.addPropertyListener(this.spoiler);
					Atoms atoms=new Atoms(a.connection);
					this.LOCK=atoms.@get(scheme.@lock());
				}
				else
				{
					this.LOCK=0;
				}
			}

			private void release()
			{
				// Only the current holder clears the lock, by writing a single int 0 to the lock
				// property.
				if (ScreenDisplay.sync && this.owner == this.display.me)
				{
					this.owner=0;
					ScreenDisplay display=this.display;
					int type=this.LOCK;
					int flags=0;
					int[] data=new int[]
						{
							this.owner
						};
					display.setProperty(type, flags, data);
				}
			}

			private void acquire()
			{
				// Writes this client's handle to the lock property without checking who holds it
				// now.
				if (ScreenDisplay.sync)
				{
					this.owner=this.display.me;
					ScreenDisplay display=this.display;
					int type=this.LOCK;
					int flags=0;
					int[] data=new int[]
						{
							this.owner
						};
					display.setProperty(type, flags, data);
				}
			}

			private bool available()
			{
				// The lock is re-read only when stale, waiting up to 2000, the same figure as
				// FAILSAFE. If the reply has not completed, owner and dirty stay as they were, so
				// the next call tries again.
				if (ScreenDisplay.sync && this.dirty)
				{
					AsyncResult result=this.display.queryProperty(this.LOCK, 0, null);
					this.display.connection.wait(result, 2000, true);
					if (result.isCompleted())
					{
						Proxy.PropertyReply reply=(Proxy.PropertyReply) result.state();
						java.nio.ByteBuffer data=reply.getByteBuffer();
						// An empty property means no owner; otherwise its first int is the owner
						// handle.
						this.owner=(((java.nio.@Buffer) data).capacity() <= 0)?0:data.getInt();
						this.dirty=false;
					}
				}
				
				// The slot is usable when nobody or this client holds the lock.
				return this.owner == 0 || this.owner == this.display.me;
			}

			public virtual void initialise(string[] colors, float[] fracs)
			{
				int i;
				// Colours are stored trimmed and the fractions cloned, so later edits to the
				// caller's arrays leave the slot unchanged; the scheme is then pushed to the
				// server.
				this.colors=new string[colors.Length];
				for (i=0; i < colors.Length; i++)
				{
					this.colors[i]=StringImpl.trim(colors[i]);
				}
				this.fracs=(float[]) fracs.Clone();
				new ScreenDisplay.Specific(this.display, this).send();
			}

			public virtual bool isAvailable()
			{
				// A slot can be reused only when no local user holds it and no other client owns
				// its lock.
				return this.users == 0 && this.available();
			}

			public virtual bool isMatch(string[] colors, float[] fracs)
			{
				// Matching considers only slots this client may use, so a slot locked by another
				// client is never shared even with identical colours.
				if (!this.available())
				{
					return false;
				}
				if (this.colors == null || colors == null)
				{
					return false;
				}
				// Only the colour lengths are compared; fracs is indexed by the same i, so the two
				// arrays must be the same length, as addScheme enforces.
				if (colors.Length != this.colors.Length)
				{
					return false;
				}
				for (int i=0; i < colors.Length; i++)
				{
					if (this.fracs[i] != fracs[i])
					{
						return false;
					}
					// Incoming colours are trimmed before comparing, to match how initialise
					// stores them; for example " red " matches a stored "red".
					if (StringImpl.compareTo(this.colors[i], StringImpl.trim(colors[i])) != 0)
					{
						return false;
					}
				}
				return true;
			}

			public virtual void mark()
			{
				// The first user takes the lock; later marks only raise the count.
				if (this.users == 0)
				{
					this.acquire();
				}
				this.users++;
			}

			public virtual void unmark()
			{
				// Unmarks at a count of zero are ignored. When the count drops to zero the slot is
				// emptied so isMatch cannot reuse its old colours, and the lock is released.
				if (this.users > 0)
				{
					this.users--;
					if (this.users == 0)
					{
						this.colors=ScreenDisplay.EMPTY;
						this.fracs=ScreenDisplay.NIL;
						this.release();
					}
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(41)]
		public class Scheme : Ordinal
		{
			private static Vector ordinals = new java.util.Vector();

			public static readonly Scheme Greyscale = new Scheme("Greyscale", 0);

			public static readonly Scheme Pseudo1 = new Scheme("Pseudo1", 1);

			public static readonly Scheme Pseudo2 = new Scheme("Pseudo2", 2);

			public static readonly Scheme Pseudo3 = new Scheme("Pseudo3", 3);

			public static readonly Scheme Pseudo4 = new Scheme("Pseudo4", 4);

			public static readonly Scheme TrueColor = new Scheme("TrueColor", 5);

			public static readonly Scheme Pseudo5 = new Scheme("Pseudo5", 6);

			public static readonly Scheme Pseudo6 = new Scheme("Pseudo6", 7);

			public static readonly Scheme Pseudo7 = new Scheme("Pseudo7", 8);

			public static readonly Scheme Pseudo8 = new Scheme("Pseudo8", 9);

			public static readonly Scheme Pseudo9 = new Scheme("Pseudo9", 10);

			public static readonly Scheme Pseudo10 = new Scheme("Pseudo10", 11);

			public static readonly Scheme Pseudo11 = new Scheme("Pseudo11", 12);

			public static readonly Scheme Pseudo12 = new Scheme("Pseudo12", 13);

			public static readonly Scheme Pseudo13 = new Scheme("Pseudo13", 14);

			public static readonly Scheme Pseudo14 = new Scheme("Pseudo14", 15);

			public static readonly Scheme Pseudo15 = new Scheme("Pseudo15", 16);

			public static readonly Scheme Pseudo16 = new Scheme("Pseudo16", 17);

			private Scheme(string name, int value) : base(name, value, ScreenDisplay.Scheme.ordinals)
			{
			}

			[JavaFlags(8)]
			public static Scheme lookup(int value)
			{
				return (Scheme) Ordinal.lookup(value, ScreenDisplay.Scheme.ordinals);
			}

			[JavaFlags(0)]
			public virtual string @lock()
			{
				// Lock property name for this scheme, built from its name and a fixed suffix.
				string r=this.ToString() + "..oereserved.ScreenDisplay.Scheme.Lock";
				return r;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		/// <summary>
		/// Constant false, so lock properties, atom preloads and owner queries are all skipped and
		/// slot choice rests on the users and owner values held in this process.
		/// </summary>
		private static readonly bool sync = false;

		private const string INSTANCE = "..oereserved.lornevia.toolkit.imaging.ScreenDisplay@instance";

		private static readonly Association.Factory FACTORY = new InstanceFactory();

		private const int SW_SET_COLFRACS = 710;

		/// <summary>
		/// One slot per PseudoN scheme; the array object also serves as the monitor for addScheme.
		/// </summary>
		private readonly ScreenDisplay.ColorScheme[] schemes;

		private const int SWD_PROP_BASE = 4000;

		private const int SWD_PROP_SET_META = 4001;

		private const int FAILSAFE = 2000;

		private static readonly string[] EMPTY = new string[0];

		private static readonly float[] NIL = new float[0];

		/// <summary>
		/// This connection's client handle, compared with slot owners and written into lock
		/// properties.
		/// </summary>
		private readonly int me;

		public static ScreenDisplay getInstance(Connection connection)
		{
			// The association table returns the existing display for this connection, or creates
			// one through FACTORY.
			return (ScreenDisplay) connection.getAssociation().get("..oereserved.lornevia.toolkit.imaging.ScreenDisplay@instance", ScreenDisplay.FACTORY, connection);
		}

		[JavaFlags(0)]
		public ScreenDisplay(Connection connection) : base(connection, 149, 1017)
		{
			this.schemes=new ScreenDisplay.ColorScheme[16];
			this.me=Client.newInstance(connection).handle;
		}

		private ScreenDisplay init()
		{
			this.schemes[0]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo1);
			this.schemes[1]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo2);
			this.schemes[2]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo3);
			this.schemes[3]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo4);
			this.schemes[4]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo5);
			this.schemes[5]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo6);
			this.schemes[6]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo7);
			this.schemes[7]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo8);
			this.schemes[8]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo9);
			this.schemes[9]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo10);
			this.schemes[10]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo11);
			this.schemes[11]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo12);
			this.schemes[12]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo13);
			this.schemes[13]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo14);
			this.schemes[14]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo15);
			this.schemes[15]=new ScreenDisplay.ColorScheme(this, ScreenDisplay.Scheme.Pseudo16);
			return this;
		}

		public ScreenDisplay.Scheme addScheme(string[] colors)
		{
			if (colors == null)
			{
				throw new NullPointerException();
			}
			
			if (colors.Length <= 1)
			{
				throw new IllegalArgumentException();
			}
			
			float[] fracs=new float[colors.Length];
			// Evenly spaced stops from 0 to 1: for three colours step is 2, giving 0, 0.5 and 1.
			float step=colors.Length - 1;
			for (int i=0; i < colors.Length; i++)
			{
				fracs[i]=i / step;
			}
			return this.addScheme(colors, fracs);
		}

		public ScreenDisplay.Scheme addScheme(string[] colors, float[] fracs)
		{
			if (colors == null || fracs == null)
			{
				throw new NullPointerException();
			}
			
			if (colors.Length <= 1)
			{
				throw new IllegalArgumentException();
			}
			
			if (colors.Length != fracs.Length)
			{
				throw new IllegalArgumentException();
			}
			
			// All slot selection runs under the schemes array's monitor so that two threads cannot
			// claim the same slot.
			object LOCK=this.schemes;
			System.Threading.Monitor.Enter(LOCK);
			try
			{
				int i;
				// The first pass reuses an identical scheme that is already set up; the second
				// pass takes the first free slot and uploads the colours.
				for (i=0; i < this.schemes.Length; i++)
				{
					if (this.schemes[i].isMatch(colors, fracs))
					{
						return this.schemes[i].id;
					}
				}
				for (i=0; i < this.schemes.Length; i++)
				{
					if (this.schemes[i].isAvailable())
					{
						this.schemes[i].initialise(colors, fracs);
						return this.schemes[i].id;
					}
				}
				// With every slot busy, the server is asked for the connected users so that locks
				// held by departed clients can be reclaimed; if the reply does not complete within
				// the wait, the method falls through to Greyscale.
				AsyncResult reply=Administrator.getInstance(this.connection).queryUserInfo(null);
				this.connection.wait(reply, 2000, true);
				if (reply.isCompleted())
				{
					Administrator.UserInfoReply info=(Administrator.UserInfoReply) reply.state();
					int free=-1;
					// If this is the only connected user, every lock is stale, so all slots are
					// cleared and the first slot not in local use is reused.
					if (info.users.Length == 1)
					{
						for (int j=0; j < this.schemes.Length; j++)
						{
							this.schemes[j].owner=0;
							if (free < 0 && this.schemes[j].isAvailable())
							{
								free=j;
							}
						}
					}
					else
					{
						for (int k=0; k < this.schemes.Length; k++)
						{
							bool owned=false;
							for (i=0; i < info.users.Length; i++)
							{
								if (this.schemes[k].owner == info.users[i].handle)
								{
									owned=true;
									break;
								}
							}
							if (!owned)
							{
								this.schemes[k].owner=0;
								// If several slots are reclaimed, the last one not in local use wins.
								if (this.schemes[k].isAvailable())
								{
									free=k;
								}
							}
						}
					}
					// free is still -1 when every reclaimed slot is still in local use.
					if (free >= 0)
					{
						this.schemes[free].initialise(colors, fracs);
						return this.schemes[free].id;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(LOCK);
			}
			// Greyscale is not among the sixteen slots, so mark and unmark on the returned value
			// change nothing.
			return ScreenDisplay.Scheme.Greyscale;
		}

		public void mark(ScreenDisplay.Scheme scheme)
		{
			// Only the slot whose id equals the given scheme is counted; schemes without a slot,
			// such as Greyscale or TrueColor, match nothing.
			if (this.schemes == null)
			{
				return;
			}
			
			for (int i=0; i != this.schemes.Length; i++)
			{
				if (this.schemes[i].id == scheme)
				{
					this.schemes[i].mark();
					break;
				}
			}
		}

		public void unmark(ScreenDisplay.Scheme scheme)
		{
			if (this.schemes == null)
			{
				return;
			}
			
			for (int i=0; i != this.schemes.Length; i++)
			{
				if (this.schemes[i].id == scheme)
				{
					this.schemes[i].unmark();
					break;
				}
			}
		}

		public static void setGraphics(Connection connection, int id, sbyte[] data)
		{
			ScreenDisplay.getInstance(connection).setGraphics(id, data);
		}

		public void setGraphics(int id, sbyte[] data)
		{
			// A zero id or empty data is ignored.
			if (id != 0 && data.Length != 0)
			{
				// & binds tighter than |, so only the low 16 bits of id are ORed into 262209536;
				// for example id 0x10005 sets the same property as id 5.
				this.setProperty(262209536 | id & 65535, 0, data);
			}
		}

		public static void unsetGraphics(Connection connection, int id)
		{
			ScreenDisplay.getInstance(connection).unsetGraphics(id);
		}

		public void unsetGraphics(int id)
		{
			if (id != 0)
			{
				// Uses the same id mapping as setGraphics, so this removes the property that
				// setGraphics set for that id.
				this.removeProperty(262209536 | id & 65535);
			}
		}
	}
}

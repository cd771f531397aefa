using System;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using lornevia.util;
using static lornevia.util.Platform;


namespace lornevia.toolkit
{
	
	/// <summary> Proxy represents an object created and managed by the server,
	/// associated with a connection.
	/// <p>Requests by the client (methods to do things in the Proxy class and
	/// subclasses) are sent through the connection. Replies, events and errors
	/// are received asynchronously and dispatched to the listeners and error
	/// handlers registered with the proxy.</p>
	/// <p>The semantic for a finished request (either a reply or error)
	/// is for the Association to remove the corresponding Listener. To
	/// automatically keep track of lists of listeners, one should use
	/// addEventListener.</p>
	/// </summary>
	[JavaInterfaces("1;java/lang/Comparable;")]
	public abstract partial class Proxy : Disposable, java.lang.Comparable
	{
		private static readonly Decoder replyDecoder = new ReplyDecoder();
		private static readonly Decoder eventDecoder = new EventDecoder();
		private static readonly Decoder errorDecoder = new ErrorDecoder();
		private static readonly Decoder propertyDecoder = new PropertyDecoder();
		
		public readonly int handle;
		private readonly int type;
		private static HashMap decoders;
		
		public readonly Connection connection;
		[JavaFlags(0x14)]
		public readonly int connectionId;
		
		private Association association;
		
		//	each type gets a number, which is suffixed to
		//	a prefix to create a unique key. this avoids clashing
		//	with tokens and other kinds of listeners.
		//
		private const string prefixListener = "..oereserved.listener.";
		private const string prefixListenerToken = "..oereserved.listener.token.";
		[JavaFlags(0x1C)]
		public const string prefixEventListener = "..oereserved.event.listener.";	//	needs to be accessible within the same module
		
		//	error handling
		private ErrorHandler err;
		private bool disposed = false;
		
		
		//	------------------------	event/reply dispatch
		
		
		//	dispatch mechanism
		private const int IAP_PROPERTY = 1;
		
		
		//	event/reply parameters/constants
		private const int ORDINAL_MASK = 0x3FFFF;
		private PostOffice cl = null;
		
		
		
		[JavaFlags(0x29)]
		public class BaseError
			: Proxy.Error
		{
			public const int UnknownObject = 1;
			public const int SelectError = 2;
			public const int ConnectError = 3;
			public const int MemoryError = 4;
			public const int UnknownClass = 5;
			public const int LicenseLost = 6;
			public const int Shutdown = 7;
			public const int PermissionError = 8;
			public const int DuplicateError = 9;
			public const int LicenseError = 10;
			public const int RunFailure = 11;
			public const int MemoryCorruption = 12;
			
			[JavaFlags(0x4)]
			public BaseError(Proxy owner, ReadBuffer message)
				: base(owner, message)
			{
			}
			
			
			/// <summary>
			/// Produces the source, then the base text in braces, then the subclass-specific
			/// suffix.
			/// </summary>
			public override System.String ToString()
			{
				return new System.Text.StringBuilder(this.source.ToString()).Append("{").Append(base.ToString()).Append("}").Append(specific()).ToString();
			}

			/// <summary>
			/// Subclasses override this to add detail. The base form adds nothing.
			/// </summary>
			[JavaFlags(0x4)]
			public virtual System.String specific()
			{
				System.String meta = "";
				return meta;
			}
			
			[JavaFlags(8)]
			public static Proxy.BaseError construct(Proxy owner, int major, ReadBuffer message)
			{
				// Chooses an error subclass by major code. MemoryError, Shutdown and LicenseError
				// get detailed text; every other major code becomes a plain BaseError.
				Proxy.BaseError instance;
				if (major == Proxy.BaseError.MemoryError)
				{
					instance = new Proxy.MemoryError(owner, message);
				}
				else
					if (major == Proxy.BaseError.Shutdown)
				{
					instance = new Proxy.ShutdownWarning(owner, message);
				}
				else
					if (major == Proxy.BaseError.LicenseError)
				{
					instance = new Proxy.LicenseError(owner, message);
				}
				else
				{
					instance = new Proxy.BaseError(owner, message);
				}
				return instance;
			}
		}
		
		[JavaFlags(0x29)]
		public class MemoryError
			: Proxy.BaseError
		{
			[JavaFlags(0)]
			public MemoryError(Proxy owner, ReadBuffer message)
				: base(owner, message)
			{
			}
			
			
			/// <summary>
			/// Reads the minor code as unsigned. For example, minor -1 becomes 4294967295 bytes
			/// instead of a negative count.
			/// </summary>
			private static long cast(int value)
			{
				return 0xffffffffL & value;
			}

			[JavaFlags(0x4)]
			public override System.String specific()
			{
				return new System.Text.StringBuilder().Append("... allocation failure of ").Append(cast(minor)).Append(" bytes.").ToString();
			}
		}
		
		[JavaFlags(0x29)]
		public class ShutdownWarning
			: Proxy.BaseError
		{
			[JavaFlags(0)]
			public ShutdownWarning(Proxy owner, ReadBuffer message)
				: base(owner, message)
			{
			}

			[JavaFlags(0x4)]
			public override System.String specific()
			{
				return new System.Text.StringBuilder().Append("... server <").Append(proxy).ToString() != null ? new System.Text.StringBuilder().Append(proxy.connection.ToString()).Append("> shutting down in ").Append(minor).Append(" seconds").ToString() : "???";
			}
		}
		
		//	resolves atom names, waiting for the server if the
		//	connection does not know the atom yet
		[JavaFlags(0x2A)]
		private class AtomLookup
		{
			[JavaFlags(0x18)]
			public static readonly java.util.ArrayList pending = new java.util.ArrayList();
			private readonly int atom;
			private readonly AsyncResult ar;
			
			/// <summary>
			/// Resolves an atom's name. Callers asking for the same unknown atom share one pending
			/// query instead of each sending their own.
			/// </summary>
			public static System.String name(Connection connection, int atom)
			{
				Proxy.AtomLookup lookup = null;
				Connection.Atom found = connection.hasAtom(atom);
				if (found == null)
				{
					// The shared query is found or created under the pending lock. The wait on the
					// server also happens while that lock is held, so other lookups queue behind
					// it.
					lock (pending)
					{
						for (int i = 0; i < pending.size(); i++)
						{
							Proxy.AtomLookup candidate = (Proxy.AtomLookup) pending.get(i);
							if (candidate.atom == atom)
							{
								lookup = candidate;
								break;
							}
						}
						if (lookup == null)
						{
							lookup = new Proxy.AtomLookup(connection, atom);
							pending.add(lookup);
						}
						// Waits up to 5000 ms for the server to answer the atom query. The result
						// is whatever state the query holds after that wait.
						found = lookup.sync(connection);
					}
				}
				// Only callers that had to query remove the entry afterwards. trimToSize keeps the
				// static list from holding capacity once lookups are finished.
				if (lookup != null)
				{
					lock (pending)
					{
						pending.remove((System.Object) lookup);
						pending.trimToSize();
					}
				}
				// found is either the connection's known atom or the queried one. It is expected
				// to be non-null here.
				return found.name;
			}
			
			private AtomLookup(Connection connection, int atom)
			{
				this.atom = atom;
				ar = connection.queryAtom(atom);
			}
			
			private Connection.Atom sync(Connection connection)
			{
				if (!ar.isCompleted())
				{
					connection.wait(ar, 5000, false);
				}
				return (Connection.Atom) ar.state();
			}
		}
		
		[JavaFlags(0x29)]
		public class LicenseError
			: Proxy.BaseError
		{
			private readonly int atom;
			private readonly Connection connection;
			
			[JavaFlags(0)]
			public LicenseError(Proxy owner, ReadBuffer message)
				: base(owner, message)
			{
				// For license errors, the minor code carries an atom. Its name is resolved only
				// when the text is built.
				atom = getMinor();
				connection = owner.connection;
			}

			[JavaFlags(0x4)]
			public override System.String specific()
			{
				// Building this text can block on the server for up to 5000 ms while the atom name
				// is resolved.
				System.String meta = new System.Text.StringBuilder().Append("... license error for feature: <").Append(AtomLookup.name(connection, atom)).Append(">").ToString();
				return meta;
			}
		}
		
		
		/// <summary> Specific message to a proxy.</summary>
		
		[JavaFlags(0x2C)]
		public class Specific
			: Core.Specific
		{
			private readonly int type;
			[JavaFlags(0x14)]
			public readonly Proxy target;
			
			public Specific(Proxy target, int type)
				: base(target.handle, type)
			{
				this.target = target;
				this.type = type;
			}

			/// <summary> Send off this message and dispose of it. </summary>
			
			public virtual void  send()
			{
				// After sending, this message is disposed and must not be packed or sent again.
				target.connection.send(this);
				dispose();
			}
			
			/// <summary> Post this buffer; losing previous messages with the same tag.</summary>
			///
			public virtual void  post(int tag)
			{
				// The message goes to the proxy's post office. A later post with the same tag
				// replaces this one if it has not gone out yet.
				target.poster().post(tag, this);
			}
			
			/// <summary> Post this buffer, tagged by its type.</summary>
			///
			public virtual void  post()
			{
				// When no tag is given, the message type is used as the tag, so only the newest
				// message of each type is kept.
				post(type);
			}
			
			/// <summary>
			/// Add a boolean value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putByte">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(bool value)
			{
				// Booleans go out as a full int, 0 or 1, not as a single byte.
				putInt(value == false ? 0 : 1);
				return this;
			}
			
			/// <summary>
			/// Add a byte value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putByte">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(sbyte value)
			{
				putByte(value);
				return this;
			}
			
			/// <summary>
			/// Pack an array of bytes </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the array.</exception>
			/// <seealso cref="Core.Specific#putByte">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(sbyte[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			/// <summary>
			/// Pack an integer </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putInt">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(int value)
			{
				putInt(value);
				return this;
			}
			
			/// <summary>
			/// Pack an array of integer values </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the array.</exception>
			/// <seealso cref="Core.Specific#putInt">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(int[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			/// <summary>
			/// Pack a short </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putShort">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(short value)
			{
				putShort(value);
				return this;
			}
			
			/// <summary>
			/// Pack an array of short values </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the array.</exception>
			/// <seealso cref="Core.Specific#putShort">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(short[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			/// <summary>
			/// Pack an integer as a short </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putShort">Core.Specific</seealso>
			
			public virtual Proxy.Specific packShort(int value)
			{
				// Only the low 16 bits are kept. For example, 70000 packs as 4464.
				return pack((short) (value));
			}
			
			/// <summary>
			/// Pack a floating point value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putFloat">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(float value)
			{
				putFloat(value);
				return this;
			}
			
			/// <summary>
			/// Pack an array of floating point values </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the array.</exception>
			/// <seealso cref="Core.Specific#putFloat">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(float[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			/// <summary>
			/// Pack a double precision floating value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putDouble">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(double value)
			{
				putDouble(value);
				return this;
			}
			
			/// <summary>
			/// Pack an array of double values </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the array.</exception>
			/// <seealso cref="Core.Specific#putDouble">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(double[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			/// <summary>
			/// Pack option data </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Options.pack">Options.pack</seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Options options)
			{
				options.pack(this);
				return this;
			}
			
			/// <summary>
			/// Pack a string value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putLatin1String">Core.Specific</seealso>
			
			public virtual Proxy.Specific pack(System.String value)
			{
				putLatin1String(value);
				return this;
			}
			
			/// <summary>
			/// Pack a string value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putWideString">Core.Specific</seealso>
			
			public virtual Proxy.Specific packWideString(System.String value)
			{
				putWideString(value);
				return this;
			}
			
			/// <summary>
			/// Pack a latin1 string value </summary>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the append</exception>
			/// <seealso cref="Core.Specific#putLatin1String">Core.Specific</seealso>
			
			public virtual Proxy.Specific packLatin1String(System.String value)
			{
				putLatin1String(value);
				return this;
			}
			
			/// <summary>
			/// Pack a vector </summary>
			/// <seealso cref="Vector.pack"> </seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Vector value)
			{
				value.pack(this);
				return this;
			}
			
			/// <summary>
			/// Pack multiple vectors in order </summary>
			/// <seealso cref="Vector.pack"> </seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Vector[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					value[i].pack(this);
				}
				return this;
			}
			
			/// <summary>
			/// Pack a matrix </summary>
			/// <seealso cref="Matrix.pack"> </seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Matrix value)
			{
				value.pack(this);
				return this;
			}
			
			/// <summary>
			/// Pack a coordinate </summary>
			/// <seealso cref="Coordinate.pack"> </seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Coordinate value)
			{
				value.pack(this);
				return this;
			}
			
			/// <summary>
			/// Pack multiple coordinates in order </summary>
			/// <seealso cref="Coordinate.pack"> </seealso>
			
			public virtual Proxy.Specific pack(lornevia.toolkit.utility.Coordinate[] value)
			{
				for (int i = 0; i < value.Length; i++)
				{
					value[i].pack(this);
				}
				return this;
			}
			
			/// <summary>
			/// Write padding up to the given boundary.
			/// </summary>
			/// <postcondition>length % boundary == 0</postcondition>
			/// <exception cref="java.lang.ArrayIndexOutOfBoundsException"> if the message cannot grow
			/// smaller than 60 kilobytes, and the current message buffer
			/// cannot satisfy the last append</exception>
			/// <seealso cref="Core.Specific#align">Core.Specific</seealso>
			
			public virtual Proxy.Specific pad(int boundary)
			{
				align(boundary);
				return this;
			}
			
			/// <summary> Poke a value by absolute stream position.</summary>
			///
			public virtual Proxy.Specific poke(int ofs, int value)
			{
				// Overwrites an int at an absolute offset. This is used to fill in a field after
				// the data following it has been packed.
				putInt(ofs, value);
				return this;
			}
			
			/// <summary>
			/// This is the payload room left after the fixed message header. For example, a
			/// capacity of 65536 with a header length of 16 leaves 65520.
			/// </summary>
			public static int capacity(Connection connection)
			{
				return connection.getCapacity() - Core.Specific.length;
			}
			
			public static int capacity(Proxy proxy)
			{
				int capacity = Proxy.Specific.capacity(proxy.connection);
				return capacity;
			}
			
			public virtual int capacity()
			{
				return Proxy.Specific.capacity(target);
			}
			
			/// <summary>
			/// Unlike capacity, this subtracts the bytes already written to this message.
			/// </summary>
			public virtual int available()
			{
				return target.connection.getCapacity() - length();
			}
			
			public virtual Proxy.Specific pack(Profile pwl)
			{
				pwl.pack(this);
				return this;
			}
		}
		
		/// <summary>Core.Reply with Proxy object. Note: construction may have occurred
		/// elsewhere. This differs from event handling in that there is
		/// (resolvable) knowledge of the local object involved.
		/// </summary>
		
		[JavaFlags(0x429)]
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Message;")]
		public abstract class Reply
			: Core.Reply, Proxy.Message
		{
			[JavaFlags(0x14)]
			public readonly int key;
			public readonly System.Object token;
			public readonly Proxy proxy;
			
			//	source object is proxy
			[JavaFlags(0x4)]
			public Reply(Proxy source, ReadBuffer message)
				: this(source, source, message)
			{
			}
			
			//	source object is not proxy
			[JavaFlags(0x4)]
			public Reply(System.Object source, Proxy proxy, ReadBuffer message)
				: base(source, message)
			{
				this.proxy = proxy;
				// The key and token are taken in the constructor, so the token entry is removed as
				// soon as the reply is built, before it is dispatched.
				key = readKey(message);
				token = removeToken(key);
			}
			
			//	indicate delegation possibility
			[JavaFlags(0x4)]
			public virtual int getKeyOffset()
			{
				return 0;
			}
			
			[JavaFlags(0x4)]
			public virtual int readKey(ReadBuffer message)
			{
				// The reply key sits 16 bytes into the message, plus the subclass offset. For
				// example, the offset 0 used here reads at byte 16.
				return message.peekInt(16 + getKeyOffset());
			}
			
			//	remove and return an appropriate token for a given key
			[JavaFlags(0x4)]
			public virtual System.Object removeToken(int key)
			{
				return proxy.removeListenerToken(key);
			}
			
			//	look up and return an appropriate token
			//	for a given key
			[JavaFlags(0x4)]
			public virtual System.Object getToken(int key)
			{
				return proxy.getListenerToken(key);
			}
			
			public override void  dispatch()
			{
				// Finishing a reply removes its listener, so each listener receives at most one
				// reply for its key. A reply with no registered listener is dropped.
				Proxy.Listener listener = proxy.removeListener(key);
				if (listener != null)
				{
					listener.occurred(this);
				}
			}
			
			[JavaFlags(0x4)]
			public virtual void  invoke()
			{
				// Unlike dispatch, invoke leaves the listener registered. It expects a listener to
				// exist for the key.
				proxy.getListener(key).occurred(this);
			}
			
			
			[JavaFlags(0xC)]
			public static int peekInt(ReadBuffer message, int ofs)
			{
				return message.peekInt(16 + ofs);
			}
		}
		
		[JavaFlags(0x29)]
		public class ReplyOOB
			: Proxy.Reply
		{
			[JavaFlags(0x4)]
			public ReplyOOB(Proxy source, ReadBuffer message)
				: base(source, message)
			{
			}
			
			[JavaFlags(0x4)]
			public virtual void  raise()
			{
				// Out-of-band replies are delivered only when raise is called. This removes the
				// listener, which must be present.
				Proxy.Listener listener = ((Proxy) this.source).removeListener(key);
				listener.occurred(this);
			}
			
			//	out-of-band; do nothing
			public override void  dispatch()
			{
			}
		}
		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
		[JavaFlags(0x2A)]
		private class ProxyMulticaster
			: Proxy.Listener
		{
			private readonly java.util.EventListener a;
			private readonly java.util.EventListener b;
			
			/// <summary>
			/// Calls both halves in order. Null halves are skipped.
			/// </summary>
			public virtual void  occurred(Proxy.Message e)
			{
				if (a != null)
					((Proxy.Listener) a).occurred(e);
				if (b != null)
					((Proxy.Listener) b).occurred(e);
			}
			
			private ProxyMulticaster(java.util.EventListener a, java.util.EventListener b)
			{
				this.a = a;
				this.b = b;
			}
			
			public static Proxy.Listener add(Proxy.Listener a, Proxy.Listener b)
			{
				Proxy.Listener listener = (Proxy.Listener) Proxy.ProxyMulticaster.addInternal(a, b);
				return listener;
			}
			
			public static Proxy.Listener remove(Proxy.Listener l, Proxy.Listener oldl)
			{
				Proxy.Listener listener = (Proxy.Listener) Proxy.ProxyMulticaster.removeInternal(l, oldl);
				return listener;
			}
			
			/// <summary>
			/// Removal returns the surviving half when the target is a direct child. Otherwise it
			/// rebuilds the chain, and returns this unchanged if nothing matched.
			/// </summary>
			[JavaFlags(0x4)]
			public virtual java.util.EventListener remove(java.util.EventListener oldl)
			{
				if (oldl == a)
					return b;
				if (oldl == b)
					return a;
				java.util.EventListener a2 = Proxy.ProxyMulticaster.removeInternal(this.a, oldl);
				java.util.EventListener b2 = Proxy.ProxyMulticaster.removeInternal(this.b, oldl);
				if (a2 == this.a && b2 == this.b)
				{
					return this;
				}
				return Proxy.ProxyMulticaster.addInternal(a2, b2);
			}
			
			//	support routines
			[JavaFlags(0xC)]
			public static java.util.EventListener addInternal(java.util.EventListener a, java.util.EventListener b)
			{
				// A null side is not wrapped, so a single listener is stored as itself rather than
				// inside a multicaster.
				if (a == null)
					return b;
				if (b == null)
					return a;
				return new Proxy.ProxyMulticaster(a, b);
			}
			
			[JavaFlags(0xC)]
			public static java.util.EventListener removeInternal(java.util.EventListener l, java.util.EventListener oldl)
			{
				// Removing the last listener, or removing from an empty chain, yields null.
				// Callers treat null as "no listeners left".
				if ((l == oldl) || (l == null))
				{
					return null;
				}
				else
					if (l is Proxy.ProxyMulticaster)
				{
					return ((Proxy.ProxyMulticaster) l).remove(oldl);
				}
				else
				{
					return l;
				}
			}
		}
		
		/// <summary> Core.Event with Proxy object.</summary>
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Message;")]
		[JavaFlags(0x429)]
		public abstract class Event
			: Core.Event, Proxy.Message
		{
			/// <summary>Proxy that message originated from.</summary>
			public readonly System.Object source;
			/// <summary>Target proxy object to which event applies.</summary>
			public readonly Proxy proxy;
			[JavaFlags(0x1C)]
			public new const int length = 16;
			
			/// <summary> The source object is a proxy.</summary>
			[JavaFlags(0x4)]
			public Event(Proxy source, ReadBuffer message)
				: this(source, source, message)
			{
			}
			
			/// <summary> The source object is not a proxy.</summary>
			[JavaFlags(0x4)]
			public Event(System.Object source, Proxy proxy, ReadBuffer message)
				: base(source, message)
			{
				this.proxy = proxy;
				this.source = source;
			}
			
			public override void  dispatch()
			{
				lornevia.toolkit.Association association = proxy.getAssociation();
				// Events reach listeners by event type under the prefixEventListener key. A type
				// with no listener is ignored.
				System.String key = association.createKey(Proxy.prefixEventListener, type);
				Proxy.Listener listener = (Proxy.Listener) association.get(key);
				if (listener != null)
				{
					listener.occurred(this);
				}
			}
		}
		
		[JavaFlags(0x29)]
		public class EventMessage
			: Proxy.Event
		{
			public readonly int type;
			public readonly ReadBuffer message;
			
			[JavaFlags(0x4)]
			public EventMessage(Proxy source, int type, ReadBuffer message)
				: base(source, message)
			{
				this.type = type;
				this.message = message;
			}
		}
		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+ErrorHandler;")]
		[JavaFlags(0x2A)]
		private class ErrorMulticaster
			: Proxy.ErrorHandler
		{
			private readonly java.util.EventListener a;
			private readonly java.util.EventListener b;
			
			public virtual bool handled(Proxy.Error e)
			{
				// Both handlers are always asked, even if the first one already handled the error.
				// The error counts as handled if either handler reports it.
				bool x = ((a != null) && ((Proxy.ErrorHandler) a).handled(e));
				bool y = ((b != null) && ((Proxy.ErrorHandler) b).handled(e));
				return x || y;
			}
			
			private ErrorMulticaster(java.util.EventListener a, java.util.EventListener b)
			{
				this.a = a;
				this.b = b;
			}
			
			public static Proxy.ErrorHandler add(Proxy.ErrorHandler a, Proxy.ErrorHandler b)
			{
				Proxy.ErrorHandler listener = (Proxy.ErrorHandler) Proxy.ErrorMulticaster.addInternal(a, b);
				return listener;
			}
			
			public static Proxy.ErrorHandler remove(Proxy.ErrorHandler l, Proxy.ErrorHandler oldl)
			{
				Proxy.ErrorHandler listener = (Proxy.ErrorHandler) Proxy.ErrorMulticaster.removeInternal(l, oldl);
				return listener;
			}
			
			[JavaFlags(0x4)]
			public virtual java.util.EventListener remove(java.util.EventListener oldl)
			{
				if (oldl == a)
					return b;
				if (oldl == b)
					return a;
				java.util.EventListener a2 = Proxy.ErrorMulticaster.removeInternal(a, oldl);
				java.util.EventListener b2 = Proxy.ErrorMulticaster.removeInternal(b, oldl);
				if (a2 == a && b2 == b)
				{
					return this;
				}
				return Proxy.ErrorMulticaster.addInternal(a2, b2);
			}
			
			//	support routines
			[JavaFlags(0xC)]
			public static java.util.EventListener addInternal(java.util.EventListener a, java.util.EventListener b)
			{
				if (a == null)
					return b;
				if (b == null)
					return a;
				return new Proxy.ErrorMulticaster(a, b);
			}
			
			[JavaFlags(0xC)]
			public static java.util.EventListener removeInternal(java.util.EventListener l, java.util.EventListener oldl)
			{
				if ((l == oldl) || (l == null))
				{
					return null;
				}
				else
					if (l is Proxy.ErrorMulticaster)
				{
					return ((Proxy.ErrorMulticaster) l).remove(oldl);
				}
				else
				{
					return l;
				}
			}
		}
		
		/// <summary> Core.Error with Proxy object</summary>
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Message;")]
		[JavaFlags(0x429)]
		public abstract class Error
			: Core.Error, Proxy.Message
		{
			[JavaFlags(0x4)]
			public Proxy proxy;
			
			/// <summary> The source object is a proxy.</summary>
			[JavaFlags(0x4)]
			public Error(Proxy source, ReadBuffer message)
				: this(source, source, message)
			{
			}
			
			/// <summary> The source object is not a proxy.</summary>
			[JavaFlags(0x4)]
			public Error(System.Object source, Proxy proxy, ReadBuffer message)
				: base(source, message)
			{
				this.proxy = proxy;
			}
			
			//	place reaction code in handleError, not dispatch
			
			public override void  dispatch()
			{
				// Errors go to the proxy's error handlers, which fall back to a connection report
				// when nothing handles them.
				proxy.handleError(this);
			}
			
			public virtual int getMajor()
			{
				return major;
			}
			
			public virtual int getMinor()
			{
				return minor;
			}
			
			public override System.String ToString()
			{
				return base.ToString();
			}
		}

		/// <summary> Core.PropertySet with Proxy object.</summary>
		[JavaFlags(0x24)]
		[Inner]
		public partial class Properties
			: Core.PropertySet
		{
			private readonly int name;
			private Proxy owner;
		
			public Properties(Proxy owner, int name, int type, bool ansi, System.String[] values, int ofs, int count)
				: base(owner.handle, name, type, !ansi ? Core.Format.Bits16 : Core.Format.Bits8, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}

            public Properties(Proxy owner, int name, int type, bool ansi, System.String[] values)
                : base(owner.handle, name, type, !ansi ? Core.Format.Bits16 : Core.Format.Bits8, values)
			{
				this.owner = owner;
				this.name = name;
			}
            
			/// <summary>
			/// A single string goes as an 8-bit string list of one, NUL terminated.
			/// </summary>
			public Properties(Proxy owner, int name, int type, System.String value)
				: this(owner, name, type, true, new System.String[] { value })
			{
			}
            
			public Properties(Proxy owner, int name, int type, sbyte[] values, int ofs, int count)
				: base(owner.handle, name, type, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}
            
			public Properties(Proxy owner, int name, int type, sbyte[] values)
				: base(owner.handle, name, type, values)
			{
				this.owner = owner;
				this.name = name;
			}
            
			public Properties(Proxy owner, int name, int type, short[] values, int ofs, int count)
				: base(owner.handle, name, type, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}
			
			/// <summary>
			/// This chains to the offset form with the whole array, which also sets name.
			/// </summary>
			public Properties(Proxy owner, int name, int type, short[] values)
				: this(owner, name, type, values, 0, values.Length)
			{
				this.owner = owner;
			}
            
			public Properties(Proxy owner, int name, int type, int[] values, int ofs, int count)
				: base(owner.handle, name, type, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}
            
			public Properties(Proxy owner, int name, int type, int[] values)
				: this(owner, name, type, values, 0, values.Length)
			{
				this.owner = owner;
			}
            
			public Properties(Proxy owner, int name, int type, float[] values, int ofs, int count)
				: base(owner.handle, name, type, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}
            
			public Properties(Proxy owner, int name, int type, float[] values)
				: this(owner, name, type, values, 0, values.Length)
			{
				this.owner = owner;
			}
            
			public Properties(Proxy owner, int name, int type, double[] values, int ofs, int count)
				: base(owner.handle, name, type, values, ofs, count)
			{
				this.owner = owner;
				this.name = name;
			}
            
			public Properties(Proxy owner, int name, int type, double[] values)
				: this(owner, name, type, values, 0, values.Length)
			{
				this.owner = owner;
			}
			
			public virtual void  send()
			{
				owner.connection.send(this);
			}
			
			public virtual void  post()
			{
				// The property name is the post tag, so only the latest pending value per property
				// is sent.
				owner.poster().post(name, this);
			}
		}
		
		/// <summary> Specific event message to a proxy.</summary>
		[JavaFlags(0x39)]
		public sealed class PropertyEvent
			: Proxy.Event
		{
			[JavaFlags(0x38)]
			public sealed class Decoder
				: Proxy.EventDecoder
			{
				[JavaFlags(0x18)]
				public static readonly Proxy.PropertyEvent.Decoder instance = new Proxy.PropertyEvent.Decoder();
				
				public override java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
				{
					sb = base.decode(message, sb);
					sb.append(": ").append(java.lang.Class.FromType(typeof(Proxy.PropertyEvent)).getName()).append(" ... ");
					// The name and deleted fields are read in order after the base decode,
					// matching the PropertyEvent constructor.
					sb.append("name: ").append(message.getInt()).append(", ");
					sb.append("deleted: ").append(message.getInt() != 0 ? "true" : "false");
					return sb;
				}
				
				[JavaFlags(0)]
				public Decoder()
				{
				}
			}
			
			
			public readonly int name;
			public readonly bool deleted;

			[JavaFlags(0)]
			public PropertyEvent(Proxy source, ReadBuffer message)
				: base(source, message)
			{
				// The name is read before the deleted flag, which is non-zero when the property
				// was removed.
				name = message.getInt();
				deleted = message.getInt() != 0;
			}
		}
		
		/* ------------------- connection links ------------------- */

        /// <summary> A link map maintains a relationship between input (upstream) or output
        /// (downstream) proxies with a connection's processing graph. Removing a
        /// proxy from the map removes its link.
        /// </summary>
        [JavaFlags(0x34)]
        [Inner]
        public sealed class LinkMap : lornevia.toolkit.utility.WeakSortedMap
        {
            private readonly int type;
            private readonly bool input;
            private Proxy owner;

            public LinkMap(Proxy owner, int type, bool input)
            {
                this.owner = owner;
                this.type = type;
                this.input = input;
            }

            public LinkMap(Proxy owner, int type)
                : this(owner, type, true)
            {
                this.owner = owner;
            }

            //	@description	Allows map to remove links to all values that are proxy objects
            [JavaFlags(0x4)]
            public override void preRemove(java.util.Map.Entry entry)
            {
                // When an entry leaves the map, its link in the processing graph is dropped too.
                LinkMap linkmap = this;
                Proxy p = (Proxy)entry.getKey();

                if (p != null)
                {
                    linkmap.link(p, false);
                }
            }

            //	@method {Proxy} key	a proxy of either upstream or downstream type
            //	@method {int}
            public int getHandle(System.Object key)
            {
                // A key missing from the map gives handle 0.
                if (key == null)
                {
                    throw new java.lang.NullPointerException("key cannot be null");
                }
                Proxy p = (Proxy)get(key);
                int handle = (p != null) ? p.handle : 0;
                return handle;
            }

            //	@method {Proxy} key a proxy of either upstream or downstream type
            //	@method {Proxy} value a proxy of either upstream or downstream type
            public override System.Object put(System.Object key, System.Object value)
            {
                LinkMap linkmap = this;
                if (key == null)
                {
                    throw new java.lang.NullPointerException("key cannot be null");
                }
                if (!((key) is Proxy))
                {
                    throw new java.lang.ClassCastException("key is not a Proxy");
                }
                // The link is made only the first time a proxy is added, so putting the same key
                // again updates the value without relinking.
                if (!this.containsKey(key))
                {
                    linkmap.link((Proxy)key, true);
                }
                return base.put(key, value);
            }
            public override System.Object put(System.Object key)
            {
                return this.put(key, null);
            }
            private void link(Proxy key, bool add)
            {
                if (key == null)
                {
                }
                else if (this.input)
                {
                    // For an input map, the owner links the key as its upstream. For an output
                    // map, the owner becomes the upstream of the key.
                    this.owner.me().link(key, this.type, add);
                }
                else
                {
                    this.owner.me().connection.link(this.owner.me(), key, this.type, add);
                }
            }
        }


        /* ------------------- Post office ------------------- */

        [JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(0x3C)]
		public sealed class PostOffice
			: java.lang.Runnable
		{
			private bool posting = true;
			private bool initializing = true;
			private readonly java.util.ArrayList pending;
			private readonly Connection connection;
			private readonly object mutex = new object();
			
			//	@param {Connection} connection the connection to send messages from
			//	@description	A post office buffers tagged messages for a given connection.
			public PostOffice(Connection connection)
			{
				this.connection = connection;
				pending = new java.util.ArrayList(7);
				
				// The office first schedules itself with the postmaster. Until that run happens,
				// it is still initializing.
				connection.postmaster.post(this);
			}

			//	@method	{int}	tag		message id tag
			//	@method	{WriteBuffer}	message
			//	@description	Posts an arbitrary message, and
			//	replaces pending ones with the same tag.
			public void post(int tag, WriteBuffer message)
			{
				lock (mutex)
				{
					//	if we are still initializing, then no
					//	new messages should be posted. just
					//	send the message off. this is a slight
					//	consistency problem but should only be temporary.
					if (initializing)
					{
						connection.send(message);
						connection.remoteflush();
					}
					else
					{
						//	overwrite old messages
						//

						int m;
						// A pending envelope with the same tag takes the new message, and its old
						// message is disposed. The queue keeps its original position.
						for (m = 0; m < pending.size(); m++)
						{
							Envelope it = (Envelope) pending.get(m);
							if (it.tag == tag)
							{
								it.replace(message);
								break;
							}
						}
						
						//	add onto end if all else fails
						if (m == pending.size())
						{
							pending.add(new Envelope(tag, message));
						}
						
						

						// Schedules a single run at a time. posting stays true until purge sends
						// the batch.
						if (!posting)
						{
							connection.postmaster.post(this);
							posting = true;
						}
					}
				}
			}
			
			//	@method
			//	@param {int}	tag
			//	@return
			public void revoke(int tag)
			{
				// Drops the first pending message with this tag and disposes it. An unknown tag
				// does nothing.
				lock (mutex)
				{
					for (int i = 0; i < pending.size(); i++)
					{
						Envelope e = (Envelope) pending.get(i);
						if (e.tag == tag)
						{
							e.revoke();
							pending.remove(i);
							break;
						}
					}
				}
			}
			
			//	@method
			//	@implementation	java.lang.Runnable
			public void run()
			{
				// The first run ends the immediate-send phase, so later posts are batched.
				initializing = false;
				purge();
			}

			//	@method
			//	@return
			public void purge()
			{
				lock (mutex)
				{
					// Clearing posting before sending means the next post schedules a new run.
					this.posting = false;
					for (int i = 0; i < pending.size(); i++)
					{
						Envelope e = (Envelope) pending.get(i);
						// Envelopes go out in the order they were queued. Each message belongs to
						// the connection after sending and is not disposed here.
						e.send(connection);
					}
					pending.clear();
				}
			}
			
			//	@description	Envelope is a wrapper class to hold a tagged message.
			//
			[JavaFlags(0x2A)]
			private class Envelope
			{
				[JavaFlags(0x14)]
				public readonly int tag;
				private WriteBuffer message;
				
				[JavaFlags(0x4)]
				public Envelope(int tag, WriteBuffer message)
				{
					this.message = message;
					this.tag = tag;
				}
				
				//	@method 	{WriteBuffer)	message	new message to replace the old message
				//	@method
				public virtual void  replace(WriteBuffer message)
				{
					// A replaced message is disposed, so it must not be reused by its poster.
					this.message.dispose();
					this.message = message;
				}

				public virtual void send(Connection connection)
				{
					connection.send(message);
					//	the message cannot be used again.
					message = null;
				}

				/// <summary>
				/// Revoking assumes the message has not already been sent. After sending, message
				/// is null.
				/// </summary>
				public virtual void revoke()
				{
					message.dispose();
					message = null;
				}
			}
		}

		/* ---------------------------------------------- */
		/* -------------------------- Proxy Object ------------*/
		/* ---------------------------------------------- */

		/// <summary> Constructs a proxy on the given connection with a unique handle.</summary>
		/// <param name="connection">established connection</param>
		/// <param name="type">to send in a core create message.</param>
		
		[JavaFlags(0x4)]
		public Proxy(Connection connection, int type)
			: this(connection, type, connection.getNextHandle(), true)
		{
		}
		
		/// <summary> Constructs a proxy on the given connection
		/// for a server side object with a given handle.
		/// </summary>
		/// <param name="connection">a connection to a speak server proxy
		/// to a speak server's addressable object space.
		/// </param>
		/// <param name="handle">a unique identifier for the speak node
		/// object this proxy will represent.
		/// </param>
		/// <param name="type">a valid protocol type name.
		/// </param>
		[JavaFlags(0x4)]
		public Proxy(Connection connection, int type, int handle)
			: this(connection, type, handle, false)
		{
		}
		
		/// <summary>
		/// Both public constructors end here. The create flag decides whether the server is asked
		/// to build a new object or to watch one that already exists under the given handle.
		/// Registration with the connection always happens last, after that request has been sent.
		/// </summary>
		private Proxy(Connection connection, int type, int handle, bool create)
		{
			this.handle = handle;
			this.type = type;
			this.connection = connection;
			this.connectionId = connection.id;
			
			// The handle-only constructor passes a handle it took from connection.getNextHandle(),
			// so that object does not exist on the server yet and must be created. A
			// caller-supplied handle names an existing server object, so it is only watched.
			if (create)
			{
				this.create();
			}
			else
			{
				watch();
			}
			
			// Registration comes after the create or watch request. Replies for this handle
			// therefore find the proxy through the connection.
			connection.register(this);
		}
		
		//	send creation request tailored by class
		[JavaFlags(0x4)]
		public virtual void watch()
		{
			connection.send(new Core.Watch(this.handle, true));
		}
		
		[JavaFlags(0x4)]
		public virtual void create()
		{
			connection.send(new Core.Create(this.handle, this.type));
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaFlags(0x24)]
		public virtual void destroy()
		{
			// Repeated destroy or dispose calls return here, so Destroy is sent and the handle
			// unregistered at most once per proxy. The method is synchronized, so concurrent
			// callers cannot both pass this check.
			if (!disposed)
			{
				disposed = true;
			}
			else
			{
				return;
			}

			// The connection is looked up again by its id instead of using the stored field. If
			// that lookup finds no connection, no Destroy message is sent, but the proxy is still
			// marked disposed.
			Connection instance = Connection.getInstance(connectionId);
			if(null!=instance) {
				instance.send(new Core.Destroy(handle));
				instance.unregister(handle);
			}
		}

		public override void dispose()
		{
			destroy();
		}
		
		//	@methods {Proxy}
		//	field accessors
		
		/// <summary> Get the type of this proxy.</summary>
		/// <returns> the type of this proxy.
		/// </returns>
		
		public virtual int getType()
		{
			return type;
		}

		[JavaFlags(0x4)]
		public virtual long getConnectionPeer()
		{
			return connection.getPeer();
		}
		
		/// <summary> Get the ordinal part of this proxy's handle</summary>
		/// <returns> ordinal part of the handle of this proxy.
		/// </returns>
		public virtual int getOrdinal()
		{
			// Only the low 18 bits of the handle form the ordinal. For example, handle 0x40005
			// gives ordinal 5.
			return handle & ORDINAL_MASK;
		}
		
		public override System.String ToString()
		{
			return new System.Text.StringBuilder(ObjectImpl.jloToString(this)).Append("::[").Append(type).Append("] (#").Append(getOrdinal()).Append(", ").Append(handle).Append(") ").ToString();
		}
		
		
		
		
		
		public virtual int compareTo(System.Object o)
		{
			// Proxies order by handle. This matches Equals and GetHashCode, which also use the
			// handle alone.
			return handle - ((Proxy) o).handle;
		}
		
		/// <summary>
		/// Two proxies for the same handle are equal even if they are different instances.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			return (obj != null && (obj is Proxy) && handle == ((Proxy) obj).handle);
		}
		
		public override int GetHashCode()
		{
			return handle;
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			// The base form returns null. Subclasses build the reply types they know.
			return null;
		}
		
		[JavaFlags(0x0)]
		public virtual AbstractEvent translateReply(ReadBuffer message)
		{
			return constructReply(Core.Reply.readType(message), message);
		}
		
		[JavaFlags(0xC)]
        public static void registerDecoder(int server, int subclass, int type, Decoder decoder)
        {
            // Decoders are kept in one static map, guarded by Proxy's class lock for both
            // registration and lookup.
            Monitor.Enter((java.lang.Class.FromType(typeof(Proxy))));
            try
            {
                if (decoders == null)
                {
                    decoders = new HashMap();
                }
                // Registering a second decoder for the same server, subclass and type replaces the
                // first.
                decoders.put(new DecoderKey(server, subclass, type), decoder);
            }
            finally
            {
                Monitor.Exit((java.lang.Class.FromType(typeof(Proxy))));
            }
        }
		
		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Decoder;")]
		[JavaFlags(0x2C)]
		public class ReplyDecoder
			: Proxy.Decoder
		{
			public virtual java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
			{
				return Core.Reply.decode(message, sb);
			}

            [JavaFlags(0x4)]
            public ReplyDecoder()
            {
            }
		}
		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Decoder;")]
		[JavaFlags(0x2C)]
		public class EventDecoder
			: Proxy.Decoder
		{
            public virtual java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
            {
                return Core.Event.decode(message, sb);
            }
            [JavaFlags(0x4)]
            public EventDecoder()
            {
            }
		}
		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Decoder;")]
		[JavaFlags(0x2C)]
		public class ErrorDecoder
			: Proxy.Decoder
		{
            public virtual java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
            {
                return Core.Error.decode(message, sb);
            }
            [JavaFlags(0x4)]
            public ErrorDecoder()
            {
            }
		}
		

		
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Decoder;")]
		[JavaFlags(0x2C)]
		public class PropertyDecoder
			: Proxy.Decoder
		{
			public virtual java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb)
			{
				return Core.PropertyReply.decode(message, sb);
			}

            [JavaFlags(0x4)]
            public PropertyDecoder()
            {
            }
		}

        [JavaInterface]
        [JavaFlags(0x60C)]
        public interface Decoder
        {
            java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb);
        }

        [JavaFlags(0x2A)]
        private class DecoderKey
        {
            private readonly int server;
            private readonly int type;
            private readonly int subclass;

            public DecoderKey(int server, int subclass, int type)
            {
                this.server = server;
                this.subclass = subclass;
                this.type = type;
            }

            private bool equals(DecoderKey key)
            {
                return key.type == type && key.subclass == subclass && key.server == server;
            }

            public override bool Equals(System.Object o)
            {
                DecoderKey key = this;
                return (o != null && (o is DecoderKey) && key.equals((DecoderKey)o));
            }

            public override int GetHashCode()
            {
                return (server * 31 + subclass) * 31 + type;
            }
        }

        [JavaFlags(0xC)]
        public static void registerReplyDecoder(int server, int type, Proxy.Decoder decoder)
        {
            // Subclass 12 is the reply table, 4 is events, 3 is errors and 11 is properties. These
            // match the defaults in getDecoder.
            Proxy.registerDecoder(server, 12, type, decoder);
        }

        [JavaFlags(0xC)]
        public static string decodeReply(Connection connection, ReadBuffer message)
        {
            Decoder decoder = getDecoder(connection.getType(), 12, Core.Reply.readType(message));
            // The result is read as text. The buffer passed in is null, so the decoder supplies
            // its own.
            System.String decoded = decoder.decode(message, null).ToString();
            return decoded;
        }
        //get decoder based on server type and key

        private static Decoder getDecoder(int server, int subclass, int type)
        {
            Decoder decoder = null;
            Monitor.Enter((java.lang.Class.FromType(typeof(Proxy))));
            try
            {
                DecoderKey key;
                if (decoders != null && decoders.containsKey(key = new DecoderKey(server, subclass, type)))
                {
                    //lookup key in decoder map
                    decoder = (Decoder)decoders.get(key);
                }
            }
            finally
            {
                Monitor.Exit((java.lang.Class.FromType(typeof(Proxy))));
            }
            // When no decoder is registered, the default for the subclass is used. Event type
            // IAP_PROPERTY gets the property event decoder. Any other subclass leaves this null.
            if (decoder == null)
            {
                //decoder not found in decoders so use default decoder
                if (subclass == 3)
                {
                    decoder = errorDecoder;
                }
                else if (subclass == 12)
                {
                    decoder = replyDecoder;
                }
                else if (subclass == 4)
                {
                    // Property events have their own fields, so they need the property decoder
                    // rather than the plain event decoder.
                    decoder = (type != IAP_PROPERTY) ? eventDecoder : Proxy.PropertyEvent.Decoder.instance;
                }
                else if (subclass == 11)
                {
                    decoder = propertyDecoder;
                }
            }
            return decoder;
        }
		
		[JavaFlags(0x4)]
		public virtual Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			return new Proxy.EventMessage(this, type, message);
		}
		
		[JavaFlags(0x0)]
		public virtual AbstractEvent translateEvent(ReadBuffer message)
		{
			int type = Core.Event.readType(message);
			// Property events are always built here. Other types go through constructEvent, which
			// subclasses may override.
			return (type == IAP_PROPERTY) ? new PropertyEvent(this, message) : constructEvent(type, message);
		}
		
		//	@description	Register an event decoder, with 4 for event and 12 for reply
		[JavaFlags(0xC)]
		public static void registerEventDecoder(int server, int type, Proxy.Decoder decoder)
		{
			Proxy.registerDecoder(server, 4, type, decoder);
		}
		
		[JavaFlags(0xC)]
		public static string decodeEvent(Connection connection, ReadBuffer message)
		{
			Proxy.Decoder decoder = getDecoder(connection.getType(), 4, Core.Event.readType(message));
			System.String decoded = decoder.decode(message, null).ToString();
			return decoded;
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy.Error constructError(int major, int minor, ReadBuffer message)
		{
			return Proxy.BaseError.construct(this, major, message);
		}
		
		[JavaFlags(0x0)]
		public virtual AbstractEvent translateError(ReadBuffer message)
		{
			return constructError(Core.Error.readMajor(message), Core.Error.readMinor(message), message);
		}
		
		[JavaFlags(0xC)]
		public static void registerErrorDecoder(int server, int type, Proxy.Decoder decoder)
		{
			Proxy.registerDecoder(server, 3, type, decoder);
		}
		
		[JavaFlags(0xC)]
		public static String decodeError(Connection connection, ReadBuffer message)
		{
			Decoder decoder = getDecoder(connection.getType(), 3, Core.Error.readMajor(message));
			System.String decoded = decoder.decode(message, null).ToString();
			return decoded;
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy me()
		{
			return this;
		}

		//	return association for storing properties about a proxy
		public virtual Association getAssociation()
		{
			// The association is created on first use and is not locked.
			if (association == null)
			{
				association = new Association();
			}

			return association;
		}
		
		[JavaFlags(0x4)]
		public virtual int addListener(Proxy.Listener listener, System.Object token)
		{
			// Keys come from the association's id counter. Mixing this with caller-chosen ids in
			// the overload below can collide.
			return addListener(listener, token, getAssociation().getNextId());
		}
		
		//	low level key control (don't mix and match)
		[JavaFlags(0x4)]
		public virtual int addListener(Proxy.Listener listener, System.Object token, int id)
		{
			// The listener and its optional token are stored under separate prefixes for the same
			// id, so keys do not clash.
			getAssociation().put(association.createKey(prefixListener, id), listener);
			if (token != null)
			{
				association.put(association.createKey(prefixListenerToken, id), token);
			}
			return id;
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy.Listener removeListener(int key)
		{
			return (Proxy.Listener) getAssociation().remove(association.createKey(prefixListener, key));
		}
		
		[JavaFlags(0x4)]
		public virtual Proxy.Listener getListener(int key)
		{
			return (Proxy.Listener) getAssociation().get(association.createKey(prefixListener, key));
		}
		
		private Proxy.Listener removePropertyListener(int key)
		{
			return (Proxy.Listener) getAssociation().remove(association.createKey(prefixListener, key));
		}
		
		//	@method	{int}	key
		//	@method	{object}
		private System.Object removeListenerToken(int key)
		{
			return getAssociation().remove(association.createKey(prefixListenerToken, key));
		}
		
		private System.Object getListenerToken(int key)
		{
			return getAssociation().get(association.createKey(prefixListenerToken, key));
		}
		
		//	@method	{int}			type
		//	@method	{Proxy.Listener}	listener	event listener associated with proxy type(event type). the same listener should not be added more once.
		//	@description	Add an event listener to receive events through the proxy
		public virtual void addEventListener(int type, Proxy.Listener listener)
		{
			System.String key = getAssociation().createKey(prefixEventListener, type);
			Proxy.Listener list = (Proxy.Listener) association.get(key);
			
			// Only the first listener for a type sends a Select to subscribe on the server.
			if (list == null)
			{
				connection.send(new Core.Select(handle, true, type));
			}
			
			list = Proxy.ProxyMulticaster.add(list, listener);
			association.put(key, list);
		}
		
		public virtual void removeEventListener(int type, Proxy.Listener listener)
		{
			System.String key = getAssociation().createKey(prefixEventListener, type);
			Proxy.Listener list = (Proxy.Listener) association.get(key);
			
			list = Proxy.ProxyMulticaster.remove(list, listener);
			
			// When the last listener for a type is removed, the server is told to stop sending
			// that type and the key is dropped.
			if (list == null)
			{
				connection.send(new Core.Select(handle, false, type));
				association.remove(key);
			}
			else
			{
				association.put(key, list);
			}
		}
		
		//	@description	To register a new error handler with a proxy.
		public virtual void addErrorHandler(Proxy.ErrorHandler handler)
		{
			err = Proxy.ErrorMulticaster.add(err, handler);
		}
		
		public virtual void removeErrorHandler(Proxy.ErrorHandler handler)
		{
			err = Proxy.ErrorMulticaster.remove(err, handler);
		}
		
		//	@description	If the error (Proxy.Error) is not handled by the error handler,
		//	a Connection.Report instance reports it.
		private void handleError(Proxy.Error e)
		{
			// With no handler installed, or when no handler claims the error, the error is
			// reported through the connection.
			bool r = true;
			
			if (err != null)
			{
				r = !err.handled(e);
			}
			
			if (r)
			{
				new Connection.Report(connection, this, e).report();
			}
		}
        //	---------------	proxy properties	---------------

        //	@method	{int}	name	string identifier
        //	@method	{int}	type	atom identifier
        //	@method	{float}	values	
        //	@method	{void}	
        public virtual void setProperty(int name, int type, float[] values)
        {
            setProperty(name, type, values, 0, values.Length);
        }
        
        public virtual void setProperty(int name, int type, float[] values, int ofs, int count)
        {
            new Proxy.Properties(this, name, type, values, ofs, count).send();
        }

        //	@method	{int}	name	string identifier
        //	@method	{int}	type	atom identifier
        //	@method	{double}values	
        //	@method	{void}	
        public virtual void setProperty(int name, int type, double[] values)
        {
            setProperty(name, type, values, 0, values.Length);
        }

        //	@method	{int}	name	string identifier
        //	@method	{int}	type	atom identifier
        //	@method	{double}values	
        //	@method	{int}	ofs	offset into array
        //	@method	{int}	count	number of element values from ofs inclusive to use
        //	@method	{void}	
        public virtual void setProperty(int name, int type, double[] values, int ofs, int count)
        {
            new Proxy.Properties(this, name, type, values, ofs, count).send();
        }

        //	@method	{int}	name	string identifier
        //	@method	{int}	type	atom identifier
        //	@method	{int[]}	values
        //	@method	{void}
        public virtual void setProperty(int name, int type, int[] values)
        {
            setProperty(name, type, values, 0, values.Length);
        }
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{int[]}	values
		//	@method	{int}	ofs	offset into int[]
		//	@method	{int}	count	count of integral elements after offset inclusive
		//	@method	{void}
		public virtual void setProperty(int name, int type, int[] values, int ofs, int count)
		{
			new Proxy.Properties(this, name, type, values, ofs, count).send();
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{short[]}	values
		//	@method	{void}
		public virtual void setProperty(int name, int type, short[] values)
		{
			setProperty(name, type, values, 0, values.Length);
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{short[]}	values
		//	@method	{int}	ofs	offset into short[]
		//	@method	{int}	count	count of integral elements after offset inclusive
		//	@method	{void}
		public virtual void setProperty(int name, int type, short[] values, int ofs, int count)
		{
			new Proxy.Properties(this, name, type, values, ofs, count).send();
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{byte}	values
		//	@method	{void}
		public virtual void setProperty(int name, int type, sbyte[] values)
		{
			new Proxy.Properties(this, name, type, values).send();
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{String}	value
		//	@method	{void}
		public virtual void setProperty(int name, int type, System.String value)
		{
			new Proxy.Properties(this, name, type, value).send();
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{boolean}	isUTF8	string format flag
		//	@method	{String[]}	values	array of strings
		//	@method	{void}
		public virtual void setProperty(int name, int type, bool isUTF8, System.String[] values)
		{
			// A true isUTF8 is passed as the ansi flag, which selects the 8-bit format.
			setProperty(name, type, isUTF8, values, 0, values.Length);
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{int}	type	atom identifier
		//	@method	{boolean}	isUTF8	string format flag
		//	@method	{String[]}	values	array of strings
		//	@method	{int}	ofs	offset in array index
		//	@method	{int}	len	length from array offset inclusive to write
		//	@method	{void}
		public virtual void setProperty(int name, int type, bool isUTF8, System.String[] values, int ofs, int len)
		{
			new Proxy.Properties(this, name, type, isUTF8, values, ofs, len).send();
		}
		
		//	@method	{int}	name	string identifier
		//	@method	{void}	
		//	@description	Call the DELETE method of a property of this proxy's node
		public virtual void removeProperty(int name)
		{
			new Proxy.PropertyDelete(this, name).send();
		}
		
		[JavaFlags(0x24)]
		[Inner]
		public class PropertyDelete
			: Core.PropertyDelete
		{
			private readonly int name;
			private Proxy owner;
		
			public PropertyDelete(Proxy owner, int name)
				: base(owner.handle, name)
			{
				this.owner = owner;
				this.name = name;
			}
			
			public virtual void  send()
			{
				owner.connection.send(this);
			}
			
			public virtual void  post()
			{
				owner.poster().post(name, this);
			}
		}
		
		//	---------------------
		//	property access
		//	---------------------
		//
		[JavaFlags(0xC)]
		public static void registerPropertyDecoder(int server, int type, Decoder decoder)
		{
			registerDecoder(server, 11, type, decoder);
		}
		
		[JavaFlags(0xC)]
        public static System.String decodeProperty(Connection connection, ReadBuffer message)
        {
            Decoder decoder = getDecoder(connection.getType(), 11, Core.PropertyReply.readName(message));
            return decoder.decode(message, null).ToString();
        }
		
        public virtual void queryProperty(int name, int type, Listener listener, System.Object token)
        {
            // The token and listener are stored before the query is sent, so the reply can find
            // them by key.
            int key = getAssociation().getNextId();
            if (token != null)
            {
                association.put(association.createKey(prefixListenerToken, key), token);
            }
            association.put(association.createKey(prefixListener, key), listener);
            connection.send(new Core.PropertyQuery(handle, name, type, key));
        }
		
		//	synch version (use getCompleted to extract completed value)
        public virtual AsyncResult queryProperty(int name, int type, System.Object token)
        {
            // The same AsyncReply acts as the listener and as the result the caller waits on.
            AsyncReply reply = new AsyncReply(this);
            queryProperty(name, type, reply, token);
            return reply;
        }

		[JavaFlags(0x24)]
		[Inner]
		public class AsyncReplyOOB
			: AsyncReply
		{
			private Proxy owner;
		
			public AsyncReplyOOB(Proxy owner)
				: base(owner)
			{
				this.owner = owner;
			}
			
			public virtual void  sync(int failsafe)
			{
				System.Object monitor = this;
				Monitor.Enter(monitor);
				try
				{
					// Returns at once if the reply has already arrived. Otherwise it waits at most
					// failsafe ms. An interrupt ends the wait silently.
					if (isCompleted())
					{
						return ;
					}
					try
					{
						ObjectImpl.wait(this, (long) failsafe);
					}
					catch (java.lang.InterruptedException)
					{
					}
				}
				finally
				{
					Monitor.Exit(monitor);
				}
			}
		}
		
        [JavaFlags(0x0)]
        public virtual AbstractEvent translateProperty(ReadBuffer message)
        {
            return new PropertyReply(this, message);
        }

		
		[JavaFlags(0x4)]
        public virtual AsyncResult queryPropertyOOB(int name, int type, System.Object token)
        {
            // The out-of-band reply is completed while the reply message is being built, not at
            // dispatch.
            AsyncReply reply = new AsyncReplyOOB(this);
            queryProperty(name, type, reply, token);
            return reply;
        }
        
        public virtual void addPropertyListener(Listener listener)
        {
            addEventListener(IAP_PROPERTY, listener);
        }
        
        public virtual void removePropertyListener(Listener listener)
        {
            this.removeEventListener(IAP_PROPERTY, listener);
        }

		[JavaFlags(0x29)]
		[JavaInterfaces("1;lornevia/toolkit/Proxy+Message;")]
		public class PropertyReply
			: Core.PropertyReply, Proxy.Message
		{
			public readonly int key;
			public readonly System.Object token;
			private Proxy.Listener listener;
			
			[JavaFlags(0x4)]
			public PropertyReply(Proxy source, ReadBuffer message)
				: this(source, source, message)
			{
			}
			
			[JavaFlags(0x4)]
			public PropertyReply(System.Object source, Proxy proxy, ReadBuffer message)
				: base(source, message)
			{
				// The token and listener are removed as soon as the reply is parsed, so a second
				// reply with the same key finds neither.
				key = Core.PropertyReply.readKey(message);
                token = proxy.removeListenerToken(key);
                listener = proxy.removePropertyListener(key);
				// Out-of-band listeners get the reply right away on the constructing thread.
				// Clearing the field keeps dispatch from delivering it a second time.
				if (listener is AsyncReplyOOB)
				{
					listener.occurred(this);
					listener = null;
				}
			}
			
			public override void  dispatch()
			{
				if (listener != null)
				{
					listener.occurred(this);
				}
			}
		}
		

		[JavaFlags(0x4)]
		public virtual void link(Proxy upstream, int type, bool add)
		{
			connection.link(upstream, this, type, add);
		}

		
		[JavaFlags(0x4)]
		public virtual Proxy setInput(Proxy current, Proxy next, int type)
		{
			// If the input is unchanged, nothing is sent. Otherwise the old link is dropped before
			// the new one is made.
			if (current == next)
				return current;
			if (current != null)
				link(current, type, false);
			if (next != null)
				link(next, type, true);
			return next;
		}
		
		//	return the object with a particular handle, else null
		[JavaFlags(0x4)]
		public virtual Proxy fromHandle(int handle)
		{
			return connection.getProxyInstance(handle);
		}
		
		//	handle-based version
		//
		[JavaFlags(0x4)]
		public virtual int setInput(int current, Proxy next, int type)
		{
			next = setInput(fromHandle(current), next, type);
			// Returns 0 when there is no next input.
			return next != null ? next.handle : 0;
		}
		
		//	poster for object messages -- lazily instantiated
		[JavaFlags(0x4)]
        public virtual PostOffice poster()
        {
            // Only one post office is ever created per proxy, even with concurrent callers.
            Monitor.Enter(this);
            try
            {
                if (cl == null)
                {
                    cl = new PostOffice(connection);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
            return cl;
        }
		
		//	use this to undo "posting" -- should be harmless
		//	if already purged and no posting is defined.
        public virtual void purge()
        {
            // Does nothing if nothing was ever posted, because no office exists.
            if (cl != null)
            {
                cl.purge();
            }
        }
		
		[JavaInterface]
		[JavaFlags(0x609)]
		[JavaInterfaces("1;java/util/EventListener;")]
		public interface ErrorHandler : java.util.EventListener
		{
			bool handled(Proxy.Error e);
		}
		
		[JavaInterface]
		[JavaFlags(0x609)]
		[JavaInterfaces("1;java/util/EventListener;")]
		public interface Listener : java.util.EventListener
		{
			void occurred(Proxy.Message message);
		}

		/// <summary> A reply, event, error or property reply as handed to a Listener. </summary>
		[JavaInterface]
		[JavaFlags(0x609)]
		public interface Message
		{
		}
    }
}

/*
 * Runs one channel to an external toolkit service process through native calls. The constructor
 * registers the instance in a process-wide weak list and bootstraps a native peer, either by
 * connecting to a provider that is already running or by launching one and retrying creation. It
 * then attaches the peer to a shared selector. Outgoing messages are sealed and sent, then tickled
 * so that a posted Flusher pushes them out. Incoming data reaches the static available(peer)
 * callback, which drains whole messages and translates each one into a reply, event, error report
 * or atom completion that is posted to the postmaster. dispose sends a shutdown, frees the native
 * handles and unregisters, and a process shutdown hook disposes any instances still reachable.
 */
namespace lornevia.toolkit{
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;

    using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;

	using java.lang;
	using System = global::System;
	using java.util;
    using lornevia.util;
    using lornevia.toolkit.licensing;
    using lornevia.toolkit.utility;

/**
 * A platform connection.
 */
public abstract partial class Connection : lornevia.util.Platform.Disposable
{

	/// <summary>
	/// Read from the "bootstrap.fastconnection" preference, defaulting to false; when true,
	/// bootstrap asks for shared-memory mode instead of TCP/IP.
	/// </summary>
	[JavaFlags(20)]
	public readonly bool fast;
	
	/// <summary>
	/// Holds weak proxy references keyed by registryKey plus handle, and pending AtomResult objects
	/// keyed by ATOM_PREFIX plus a fresh id, so the two kinds of entry share one map without their
	/// keys colliding.
	/// </summary>
	private readonly Association association;
	private const String registryKey = "..oereserved.registry.";
	/// <summary>
	/// Atoms already resolved on this connection. Every read and add locks on the list itself.
	/// </summary>
	private readonly ArrayList atoms;
	private const String ATOM_PREFIX = "..oereserved.lornevia.toolkit.Atom.";
    
	/// <summary>
	/// Report.report walks these handlers in order until one returns true. shutdownHandlers replace
	/// them only for reports whose description is Report.shutdown.
	/// </summary>
	[JavaFlags(0)]
    public util.EventMulticaster errorHandlers;
	[JavaFlags(0)]      
	public util.EventMulticaster shutdownHandlers;

	/// <summary>
	/// autoshutdown and grace become the arguments of the Core.Shutdown message sent by shutdown().
	/// The constructor sets them to true and 10.
	/// </summary>
	[JavaFlags(4)]
	public bool autoshutdown;
	[JavaFlags(4)]
	public int grace;

	/// <summary>
	/// Registered once by the static constructor so that it runs at process exit.
	/// </summary>
	private static Runnable shutdownHook;
	private bool disposed;
	/// <summary>
	/// The native channel handle. 0 means there is none, so send and shutdown do nothing. FOREIGN
	/// (-1) marks a one-way channel that is never attached to the selector or destroyed.
	/// </summary>
	[JavaFlags(4)]
	public long peer;
	/// <summary>
	/// Cleared on bootstrap failure, on an error reply whose major code is 7, or on a failed native
	/// flush. Once false, the receive loop stops and flush no longer touches the peer.
	/// </summary>
	private bool alive;

	/// <summary>
	/// Sequence number handed out by register(), starting at 1; getInstance finds the connection by
	/// it.
	/// </summary>
	[JavaFlags(20)]
	
	public readonly int id;
	[JavaFlags(20)]
	public readonly String name;
	
	[JavaFlags(28)]
	
	public const long FOREIGN = -1;   // special one-way event channel

	/// <summary>
	/// Every translated message, report and flusher run is posted through it, and bootstrap waits
	/// on it between create retries.
	/// </summary>
	public readonly Postmaster postmaster;
	/// <summary>
	/// Shared by every connection: native peers attach to its peer handle, and getPeerThread
	/// returns it.
	/// </summary>
	private static readonly Selector selector = Selector.instance();
	private static readonly int retries;
	private static readonly int quiescent;
	/// <summary>
	/// Chosen in bootstrap through getMode; isPeer compares it against Mode.Peer.
	/// </summary>
	private Connection.Mode _mode = Mode.None;
	/// <summary>
	/// Native handle returned when this connection launched the provider. getExitCode reads launch
	/// status from it, and dispose closes it.
	/// </summary>
	private long jconnection;
	private static String tkpath;
	/// <summary>
	/// Process-wide listener set through notify(listener); lastChanceOptions hands it the provider
	/// options before a launch.
	/// </summary>
	private static InvokeListener invokee;

	/// <summary>
	/// Posted to the postmaster at most once per tickle cycle. Locking on it also serialises tickle
	/// against flush.
	/// </summary>
	[JavaFlags(20)]
	public readonly Runnable flusher;
	[JavaFlags(4)]
	public bool tickled;
	
	private readonly SafeTracer tracer;

	/// <summary>
	/// Incremented only while holding the connections lock, so ids are unique across threads.
	/// </summary>
	private static int counter;
	/// <summary>
	/// Weak references, so that being listed here never keeps a connection alive.
	/// </summary>
	private static readonly ArrayList connections;
	/// <summary>
	/// A WeakReference to null. The lookups return it when nothing matches, so callers can call
	/// get() without a null check, and unregister can tell "not found" apart by identity.
	/// </summary>
	private static readonly java.lang.@ref.WeakReference nilReference;
	/// <summary>
	/// Set by the first connection for which native pester returns true, and never reset.
	/// </summary>
	private static TimerTask pesterTask;

	/**
	 * The connection list, the create retries after a launch (40 tries 250 ms apart) and the
	 * toolkit path are set up once; the shutdown hook disposes every live connection on exit.
	 */
	static Connection()
	{
		retries = 40;
		quiescent = 250;
		connections = new ArrayList();
		nilReference = new java.lang.@ref.WeakReference(null);
		// Resolved once natively. A "toolkit.path" preference can override it for invoke and for
		// license paths.
		tkpath = getToolkitPath();
		shutdownHook = new ShutdownHook();
		Platform.addShutdownHook(shutdownHook);
	}

	[JavaFlags(1028)]
	public abstract int getType();

	/**
	 * Returns the resolved toolkit path.
	 */ 
	public static String getPath()
	{
		return tkpath;
	}

	/// <summary>
	/// Empty: calling it is enough to run the static constructor, which resolves the toolkit path
	/// and registers the shutdown hook.
	/// </summary>
	public static void init()
	{
	}

	/**
	 * Returns the connection registered under the specified id, or null.
	 */
	[JavaFlags(8)]
	public static Connection getInstance(int id)
	{
		// Returns null when no live connection has this id, which includes connections that were
		// disposed or collected.
		return seekId(id);
	}

	/**
	 * Returns the name of the toolkit service provider.
	 */
	[JavaFlags(1028)]
    public abstract String getProvider();

	/**
	 * Returns toolkit's advertised alias of this service.
	 */
	[JavaFlags(1028)]
    public abstract String getAlias();

	/**
	 * Returns the command line options of the toolkit service provider.
	 */
	[JavaFlags(1028)]
    public abstract String getProviderOptions(Object[] args);

    /// <summary>
    /// Launches the provider process. The returned handle is kept in jconnection, and its exit code
    /// tells whether the launch worked.
    /// </summary>
    [DllImport("ixtevio.dll", CharSet=CharSet.Unicode, EntryPoint="Connection_invoke")]
    [JavaFlags(266)]
    static extern long invoke(int port, String location, String provider, String extra, int debug);
    
    /// <summary>
    /// Marshals the service name as ANSI, unlike the other string imports. Returns 0 when no
    /// channel could be created, and bootstrap retries on that.
    /// </summary>
    [DllImport("ixtevio.dll", CharSet=CharSet.Ansi, EntryPoint="Connection_create")]
    [JavaFlags(266)]
    static extern long create(String service, int major, int minor, int connection_type);

    [DllImport("ixtevio.dll", EntryPoint="Connection_destroy")]
    [JavaFlags(268)]
    public static extern void destroy(long peer);
    
    [DllImport("ixtevio.dll", EntryPoint="Connection_close")]
    [JavaFlags(268)]
    public static extern void close(long peer);

	[DllImport("ixtevio.dll", CharSet=CharSet.Unicode, EntryPoint="Connection_nigetToolkitPath")]
    [JavaFlags(268)]
    public static extern String getToolkitPath();

	/**
	 * Returns the JVM temporary path as a forward slash delimited
	 * platform native string.
	 */
	public static String getTempPath()
	{
		// Backslashes become forward slashes and one trailing slash is dropped; for example
		// "C:\Temp\" becomes "C:/Temp".
		String tempPath =        nigetTempPath();
		char[] chars =      StringImpl.toCharArray(tempPath);
		for (int c=0;       c < chars.Length;   c++) if (chars[c] == '\\') chars[c] = '/';
		return ((chars[chars.Length-1] == '/') ? StringImpl.createString(chars,0,chars.Length-1) :
												 StringImpl.createString(chars));
	}

	[DllImport("ixtevio.dll", CharSet=CharSet.Unicode, EntryPoint="Connection_getTempPath")]
    [JavaFlags(268)]
    public static extern String nigetTempPath();

	/**
	 * Enable or disable the automatic shutdown on close feature of
	 * the connection.  This is enabled by default and you should disable it if
	 * you disconnecting and reconnecting frequently (for up to 10 secs by default).
	 */
	public virtual void setAutoshutdown(bool enable, int grace)        
	{ autoshutdown = enable; this.grace = grace; }

	/// <summary>
	/// Sends only when there is a live peer and autoshutdown is set. The explicit flush pushes the
	/// message out at once rather than waiting for a posted flusher, because dispose destroys the
	/// peer right afterwards.
	/// </summary>
	[JavaFlags(4)]
	public virtual void shutdown()
	{	if (peer != 0 && autoshutdown)
			{ send(new Core.Shutdown(grace,true)); flush(); }
	}

	/// <summary>
	/// The disposed flag makes repeated calls do nothing after the first.
	/// </summary>
	public override void dispose()
	{
		if (!disposed) { disposed = true;
			shutdown();
			// FOREIGN peers are not destroyed. The reset to 0 sits outside the if, so peer becomes
			// 0 whichever branch runs, and later sends and shutdowns do nothing.
			if (peer != -1) destroy(peer); peer = 0;
			// Same pattern for the launch handle: it is closed only if set, and is always left at
			// 0.
			if (jconnection != 0) close(jconnection); jconnection = 0;
			unregister();
		}
	}

	public Connection(String service, int major, int minor, Postmaster postmaster, Object[] args)
	{
		// Defaults are assigned before the postmaster check, so they are set even when the
		// constructor throws.
		autoshutdown = true;
		grace = 10;
		fast = Preference.getBoolean(ObjectImpl.getClass(this), "bootstrap.fastconnection", false);
		association = new Association();
		atoms = new ArrayList(7);
		errorHandlers = new util.EventMulticaster();
		shutdownHandlers = new util.EventMulticaster();
		alive = true;
		flusher = new Flusher(this);
		tracer = new SafeTracer();

		if (postmaster == null)
			throw new IllegalArgumentException("A postmaster must be specified.");

		// name is still null at this point, so getName resolves it from the service argument, then
		// the alias, then "localhost:5102".
		name = getName(service);
		this.postmaster = postmaster;
		enableCounters(postmaster);
		// Assigns the id and adds a weak entry to the process-wide list before any native work
		// starts.
		id = register();

		// bootstrap returns 0 when neither a direct create nor a launch followed by retries
		// produced a channel.
		peer = bootstrap(service, major, minor, args);
		if (peer == 0)
		{
			alive = false;
			// The exception type depends on the launch exit code; see getInvocationException.
			IllegalStateException failure = getInvocationException(new StringBuffer().append(service).append(" .. bootstrap failed.").ToString());
			getLogger().fatal(failure.ToString());
			throw failure;
		}
		// A FOREIGN channel is never attached, so the selector does not deliver incoming messages
		// for it.
		if (peer != -1) attach(peer, selector.peer());
	}
    
    [DllImport("ixtevio.dll", EntryPoint="Connection_send")]
    [JavaFlags(266)]
    private static extern void send(long peer, sbyte[] msg, int ofs, int len);


    [DllImport("ixtevio.dll", EntryPoint="Connection_sendDirect")]
    [JavaFlags(266)]
    private static extern void sendDirect(long peer, long address, int len);

    [DllImport("ixtevio.dll", EntryPoint="Connection_attach")]
    [JavaFlags(266)]
    private static extern void attach(long peer, long selector);

    [DllImport("ixtevio.dll", EntryPoint="Connection_flush")]
    [JavaFlags(266)]
    private static extern bool flush(long peer);

    /// <summary>
    /// Called with a null buffer and size 0, it returns the length of the next pending message; see
    /// the two-step wrapper below.
    /// </summary>
    [DllImport("ixtevio.dll", EntryPoint="Connection_receive")]
    [JavaFlags(266)]
    private static extern int receive(long peer, [Out] sbyte[] msg, int size);

    // The next whole message, or null; Mono has no SAFEARRAY return, so its length comes first.
    private static sbyte[] receive(long peer)
    {
        int length = receive(peer, null, 0);
        // A length of 0 means no message is pending, which ends the loop in available().
        if (length == 0) return null;
        sbyte[] msg = new sbyte[length];
        receive(peer, msg, length);
        return msg;
    }
    
    [DllImport("ixtevio.dll", EntryPoint="Connection_getNextHandle")]
    [JavaFlags(266)]
    private static extern int getNextHandle(long peer);

    [DllImport("ixtevio.dll", EntryPoint = "Connection_getCapacity")]

    [JavaFlags(266)]
    private static extern int getCapacity(long peer);

    [DllImport("ixtevio.dll", EntryPoint = "Connection_getClientHandle")]
    [JavaFlags(266)]
    private static extern int getClientHandle(long peer);

    [DllImport("ixtevio.dll", CharSet=CharSet.Unicode, EntryPoint = "Connection_isProcessRunning")]
    [JavaFlags(266)]
    private static extern bool isProcessRunning(String provider);

	/**
	 * Returns the next available handle from the connection.
	 */ 
	[JavaFlags(4)]
	public virtual int getNextHandle()
	{
int handle = getNextHandle(peer); return handle;
	}

	/**
	 * The maximum length (bytes) available for this connection.
	 */
	[JavaFlags(4)]
	public virtual int getCapacity()
	{
		int capacity=getCapacity(peer); return capacity;
	}

	/**
	 * Prepare the specified msg for sending.
	 */ 
	[JavaFlags(4)]
	public virtual void seal(WriteBuffer msg)
	{	msg.align(8).putInt(4,msg.length()/4);
	}

	// this includes send() and flush()
	public virtual void send(WriteBuffer msg)
	{
		// With no peer, the message is dropped without error and the buffer is not disposed.
		if (peer == 0) return;
		seal(msg);
		// Array-backed buffers are traced and sent by copy. Other buffers are sent from their
		// native address and are not traced.
		if (msg.hasArray())
		{
			tracer.trace(msg.array(), msg.arrayOffset(), msg.length(), true);
			send(peer, msg.array(), msg.arrayOffset(), msg.length());
		}
		else {
			sendDirect(peer, msg.address(), msg.length());
		}
		// Sending only queues the message; tickle posts the flusher that later calls flush.
		tickle();
		// The buffer is disposed here, so callers must not reuse it after send.
		msg.dispose();
	}

	[JavaFlags(4)]  
	public virtual int getClientHandle()
	{
		return getClientHandle(peer);
	}
	[JavaFlags(4)]    
	public virtual long getPeer()
	{
		return (peer);
	}

	/**
	 * @param type             Type of connection
	 * @param source
	 * @param sink
	 * @param add              true to add, false to remove
	 */
	public virtual void link(Proxy source, Proxy sink, int type, bool add)
	{	send(new Core.Connect(type, source.handle, sink.handle, add));
	}
	/// <summary>
	/// The overloads differ only in the label array type, which ConnectWithLabel carries with the
	/// label name and type.
	/// </summary>
	public virtual void link(Proxy source, Proxy sink, int type, bool add, int labelName, int labelType, int[]    label)
	{	send(new Core.ConnectWithLabel(type, source.handle, sink.handle, add, labelName, labelType, label));
	}
	public virtual void link(Proxy source, Proxy sink, int type, bool add, int labelName, int labelType, float[]  label)
	{	send(new Core.ConnectWithLabel(type, source.handle, sink.handle, add, labelName, labelType, label));
	}
	public virtual void link(Proxy source, Proxy sink, int type, bool add, int labelName, int labelType, short[]  label)
	{	send(new Core.ConnectWithLabel(type, source.handle, sink.handle, add, labelName, labelType, label));
	}
	public virtual void link(Proxy source, Proxy sink, int type, bool add, int labelName, int labelType, sbyte[]  label)
	{	send(new Core.ConnectWithLabel(type, source.handle, sink.handle, add, labelName, labelType, label));
	}
	public virtual void link(Proxy source, Proxy sink, int type, bool add, int labelName, int labelType, String label)
	{	send(new Core.ConnectWithLabel(type, source.handle, sink.handle, add, labelName, labelType, label));
	}

	public virtual Association getAssociation()
	{
		return association;
	}
	/// <summary>
	/// Asks the remote side to flush by sending a Core.Flush message; unlike flush(), it does not
	/// touch the local native buffer.
	/// </summary>
	public virtual void remoteflush()
	{
		send(new Core.Flush());
	}
    
	public virtual void wait(lornevia.util.AsyncResult result, int msec, bool blockUI)
	{
		// Flushing first makes sure queued requests reach the provider before the caller blocks
		// waiting for their results.
		flush();
		postmaster.wait(result, msec, blockUI);
	}
	
	public virtual void wait(int msec, bool blockUI)
	{
		flush();
		postmaster.wait(msec, blockUI);
	}
    
    [DllImport("ixtevio.dll", EntryPoint = "Connection_pester")]
    [JavaFlags(266)]
	static extern bool pester();
    
    [DllImport("ixtevio.dll", EntryPoint = "Connection_getExitCode")]
    [JavaFlags(266)]
    private static extern int getExitCode(long peer);

    
    /// <summary>
    /// Only a weak reference is stored, so registration does not keep the proxy alive. A second
    /// registration with the same handle replaces the first.
    /// </summary>
    [JavaFlags(4)]
	public virtual Proxy register(Proxy proxy)
	{
		String key = association.createKey(registryKey, proxy.handle);

		association.put(key, new java.lang.@ref.WeakReference(proxy));
        
        return proxy;
	}
    
    [JavaFlags(4)]
    public virtual void unregister(int handle)
    {
    	String key = association.createKey(registryKey, handle);
    	
        association.remove(key);
    }
    
	public virtual Proxy getProxyInstance(int handle)
	{
		// Handle 0 never maps to a proxy.
		if (handle == 0)
			return null;

		String key = association.createKey(registryKey, handle);
		
		java.lang.@ref.WeakReference weak = (java.lang.@ref.WeakReference) association.get(key);

		if (weak == null)
			return null;
		else
		{
			// don't keep a strong reference (stops finaliztion of weak associations)
			Proxy proxy = (Proxy) weak.get();

			// An entry whose proxy has been collected is removed now, on the next lookup.
			if (proxy == null)
			{
				association.remove(key);
			}

			return proxy;
		}
	}

	/// <summary>
	/// Linear scan under the list lock. It returns only atoms already known locally and never
	/// queries the provider.
	/// </summary>
	public virtual Atom lookupAtom(String name)
	{
		lock (atoms) {

		Iterator i=atoms.iterator();
		while (i.hasNext())
		{
			Atom atom = (Atom)i.next();
			if (atom.name.Equals(name)) return atom;
		}
		}
		return null;
	}
	public virtual bool hasAtom(String name)
	{
		Atom atom = lookupAtom(name);
		return (atom != null);
	}
	public virtual int getAtom(String name)
	{
		Atom atom = lookupAtom(name);
		// 0 means the name is not known locally, not that the atom is invalid.
		return ((atom != null) ? atom.atom : 0);
	}

	[JavaFlags(0)]
	public virtual Atom hasAtom(int atom)
	{
	
		lock (atoms) {
		
		Iterator i=atoms.iterator();
		while (i.hasNext())
		{
			Atom aatom = (Atom)i.next();
			if (aatom.atom == (atom)) return aatom;
		}
		}
		return null;
	}
	/// <summary>
	/// Returns the known atom with this number, or adds a new one with the given name;
	/// AtomResult.complete uses it to cache replies.
	/// </summary>
	private Atom getAtom(int atom, String name) 
	{
		Atom at= hasAtom(atom);
		if (at==null) lock (atoms) { atoms.add(at = new Atom(atom, name));   }
		return at;
	}

	public virtual lornevia.util.AsyncResult queryAtom(String name, bool create)
	{
		Atom atom = lookupAtom(name);

		// A local hit yields a result that is already complete. A miss sends an AtomQuery, and the
		// result completes once the matching reply is translated. create is passed through to the
		// query.
		return((atom == null) ? (lornevia.util.AsyncResult) new AtomResult(this, name, create) : 
								new LocalAtom(this, atom));
	}
    
	public virtual lornevia.util.AsyncResult queryAtom(int atom)
	{
		Atom at = hasAtom(atom);

		return ((at == null) ? (lornevia.util.AsyncResult) new AtomResult(this, atom) : 
								new LocalAtom(this, at));
	}
    [JavaFlags(57)]
	public sealed class Atom
	{
		public readonly int atom;
		public readonly String name;
		
		[JavaFlags(0)]
		public Atom(int atom, String name)
		{
			this.atom=atom;  this.name=name;
		}
	}

	/**
	 * An atom result scoped internally..
	 */
	[JavaFlags(34)]
	[InnerAttribute]
	private class LocalAtom : lornevia.util.AbstractAsyncResult
	{
		private readonly Atom _atom;
		private readonly Connection _connection;
		
		public LocalAtom(Connection connection, Atom atom)
		
		{
			_connection = connection;
			_atom = atom;
		}
		public override Object state()
		{
			return _atom;
		}

		public override Object identity()
		{
			return _connection;
		}

		public override bool isCompleted()
		{
			return true;
		}
		}  // LocalAtom

	/**
	 * Relay the link-local atom query reply back to initiator of the AtomResult query
	 */ 
	// THREAD: dispatch thread
	[JavaFlags(34)]
	[InnerAttribute]
	private class AtomReplyRelay : lornevia.toolkit.Core.AtomReply
	{
		private readonly AtomResult ar;

		[JavaFlags(0)]
		public AtomReplyRelay(Connection connection, ReadBuffer message) : base(connection, message)
			
		{

			String k = connection.association.createKey(ATOM_PREFIX, key);

			ar= (AtomResult) connection.association.remove(k);
			ar.complete(atom);
		}
		public override void dispatch()
		{
		}
	}
    
	[JavaFlags(34)]
	[InnerAttribute]
	private class AtomNameReplyRelay : lornevia.toolkit.Core.AtomNameReply
	{
		private readonly AtomResult ar;

		[JavaFlags(0)]
		public AtomNameReplyRelay(Connection connection, ReadBuffer message) : base(connection, message)
			
		{
			String k= connection.association.createKey(ATOM_PREFIX, key);

			ar= (AtomResult) connection.association.remove(k);
			ar.complete(name);
		}
		public override void dispatch()
		{
		}
	}

	/**
	 * Asynchronous Atom resolution, based on remote query reply.
	 */
	// THREAD: Any thread
	[JavaFlags(34)]
	[InnerAttribute]
	private class AtomResult : lornevia.util.AbstractAsyncResult
	{
		private int atom;
		private String name;
		private readonly int key;
		private Atom _atom;
		private readonly Connection _connection;
		
		/// <summary>
		/// Registers itself in the association under a fresh id before either public constructor
		/// sends its query, so the reply always finds a pending entry.
		/// </summary>
		private AtomResult(Connection connection, String name, int atom)
			
		{
			_connection = connection;
			key = connection.association.getNextId();
			connection.association.put(connection.association.createKey(ATOM_PREFIX, key), this);
			this.atom = atom;
			this.name = name;
		}

		[JavaFlags(4)]
		public AtomResult(Connection connection, String name, bool create) : this(connection, name, 0)
		{
			connection.send(new Core.AtomQuery(create, key, name));
		}
		// THREAD: Sending thread
		[JavaFlags(4)]
		public AtomResult(Connection connection, int atom) : this(connection, null, atom)
		{
			connection.send(new Core.AtomNameQuery(atom, key));
		}

		[JavaFlags(0)]
		public virtual void complete(int atom)
        
		{
			this.atom = atom;
            complete();
		}
		[JavaFlags(0)]
		public virtual void complete(String name)
        
		{
			this.name = name;
            complete();
		}
        
		public override void complete()
		{
			// Caches the resolved pair as a local Atom, so later lookups of this name or number
			// need no round trip; then marks the result complete.
			_atom = _connection.getAtom(atom, name);
			base.complete();
		}
		public override Object state()
		{
			return _atom;
		}
		public override Object identity()
		{
			return _connection;
		}
    }  // AtomResult

	[System.Obsolete]
	public virtual void addErrorListener(lornevia.toolkit.utility.ErrorReport.Listener listener)
	{
		// The old Listener form is wrapped in a Handler whose handled() returns false, so these
		// listeners never stop later handlers from running.
		errorHandlers.add(new Handler(listener));
	}
    
	[System.Obsolete]
    public virtual void addShutdownListener(lornevia.toolkit.utility.ErrorReport.Listener listener)
	{
		shutdownHandlers.add(new Handler(listener));
	}
    
	public virtual void addErrorHandler(lornevia.toolkit.utility.ErrorReport.Handler handler)
	{
		errorHandlers.add(handler);
	}
    
    public virtual void addShutdownHandler(lornevia.toolkit.utility.ErrorReport.Handler handler)
	{
		shutdownHandlers.add(handler);
	}
    
	[System.Obsolete]
	public virtual void removeErrorListener(lornevia.toolkit.utility.ErrorReport.Listener listener)
	{
		errorHandlers.remove(listener);
	}
    
	[System.Obsolete]
    public virtual void removeShutdownListener(lornevia.toolkit.utility.ErrorReport.Listener listener)
	{
		shutdownHandlers.remove(listener);
	}
    
	public virtual void removeErrorHandler(lornevia.toolkit.utility.ErrorReport.Handler handler)
	{
		errorHandlers.remove(handler);
	}
    
    public virtual void removeShutdownHandler(lornevia.toolkit.utility.ErrorReport.Handler handler)
	{
		shutdownHandlers.remove(handler);
	}
    
	[JavaFlags(42)]
	[JavaInterfaces("1;lornevia/toolkit/utility/ErrorReport+Handler;")]
	private class Handler : lornevia.toolkit.utility.ErrorReport.Handler
	{
		private readonly ErrorReport.Listener _listener;
		[JavaFlags(0)]
		public Handler(ErrorReport.Listener listener)
		{
			_listener = listener;
		}
		/// <summary>
		/// A Listener argument is compared with the wrapped listener, so a wrapper can compare
		/// equal to the listener passed to the remove methods.
		/// </summary>
		public override bool Equals(Object other)
		{
			return ((other is ErrorReport.Listener) ?
				 _listener.Equals(other) : base.Equals(other));
		}
		public virtual bool handled(lornevia.toolkit.utility.ErrorReport report)
		{
			_listener.occurred(report);
			return false;
		}
	}

    [JavaFlags(33)]
	[InnerAttribute]
	public class Report : lornevia.toolkit.utility.ErrorReport
	{
		/// <summary>
		/// Description strings. Report.report and translate compare against them; shutdown in
		/// particular routes a report to shutdownHandlers.
		/// </summary>
		public const String stale = "message destination is extinct object";
		public const String noTranslation = "no message translation found";
		public const String objectError = "unhandled object error";
		public const String shutdown = "connection closed due to shutdown";
		public const String channelFailure = "connection channel failure";
		public const String unknownClass = "unknown object type";

		private readonly Connection _connection;

		[JavaFlags(4)]
		public Report(Connection connection, Object source, Object cause, String description) : base(source, cause, description)
		{
			_connection = connection;
		}
		
		[JavaFlags(0)]
		public Report(Connection connection, Object source, Object cause) : this(connection, source, cause, objectError)
		{}
		
		public override void dispatch()
		{
			report();
		}
		[JavaFlags(4)]
		public virtual void report()
		{
			bool handled = false;
			// Reports described as shutdown go to shutdownHandlers; every other report goes to
			// errorHandlers.
			java.util.EventListener[] handlers = ((description != shutdown) ? _connection.errorHandlers : _connection.shutdownHandlers).
													invocations();
			// Stops at the first handler that returns true.
			for (int idx = 0; idx < handlers.Length && !handled; idx++)
				handled = ((lornevia.toolkit.utility.ErrorReport.Handler)handlers[idx]).handled(this);
			// A report that no handler claims is logged as a warning.
			if (!handled) getLogger().warn(this);
		}
	}

	/**
	 * Translate a message into parts, dependent upon type, and dispatch
	 */
	public virtual void translate(ReadBuffer message)
	{
		AbstractEvent cast = null;
		Proxy proxy = null;

		// Each reply kind with a target handle is routed to the registered proxy. When the proxy
		// is unknown or collected, the decoded content is posted as a stale Report instead.
		switch (CoreToClient.getType(message))
		{
			case 3:		// error reply
			{
				proxy = getProxyInstance(Core.Error.readTarget(message));

				if (proxy == null)
				{
					String reason=Report.stale;
					Object o = Proxy.decodeError(this, message);
					int major = Core.Error.readMajor(message);
					// Marks the connection dead, which ends the receive loop and stops further
					// native flushes; the report is then routed to shutdownHandlers.
					if (major == 7) { 
						// a close has been received (or about to be) for this channel
						reason=Report.shutdown; alive = false;
					}
					// An error with major code 5 is reported as unknownClass instead of stale.
					if (major == 5)
					{ reason=Report.unknownClass;
					}
					
					cast = new Report(this, this, o, reason);
				}
				else
					cast = proxy.translateError(message);
				break;
			}

			case 12:	// reply
			{
				proxy = getProxyInstance(Core.Reply.readTarget(message));
				
				if (proxy == null)
					cast = new Report(this, this, Proxy.decodeReply(this, message), Report.stale);
				else
					cast = proxy.translateReply(message);
				break;
			}

			case 4:		// event
			{
				proxy = getProxyInstance(Core.Event.readTarget(message));
				
				if (proxy == null)
					cast = new Report(this, this, Proxy.decodeEvent(this, message), Report.stale);
				else
					cast = proxy.translateEvent(message);
				break;
			}

			case 11:	// property reply
			{
				proxy = getProxyInstance(Core.PropertyReply.readTarget(message));
				
				if (proxy == null)
					cast = new Report(this, this, Proxy.decodeProperty(this, message), Report.stale);
				else
					cast = proxy.translateProperty(message);
				break;
			}

			case 21:	// atom reply
			{
				cast = new AtomReplyRelay(this, message);
				break;
			}

			case 22:	// atom name reply
			{
				cast = new AtomNameReplyRelay(this, message);
				break;
			}

			case 31:	// peer reply
			{
				// Peer replies are handed straight to Ping, and nothing is posted.
				Ping.dequeue(this, message);
				break;
			}

			// Unrecognised types leave both proxy and cast null, so the message is dropped without
			// a report.
			default:
			{
				break;
			}
		}

		// A proxy that exists but returns no translation produces a noTranslation report carrying
		// the message text.
		if (proxy != null && cast == null)
			cast = new Report(this, this, message.ToString(), Report.noTranslation);

		if (cast != null) postmaster.post(cast);
	}

	/**
	 * Consult the install configuration with a particular compute node represented
	 * by this Connection.
	 */
	[JavaFlags(4)]
	public virtual void consultPreferences(Configurator config, Class klass)
	{
		// Every string preference of klass is copied into the configurator, key for key.
		Map prop =      Preference.getStrings(klass);   // of Class.getName()/String
		Iterator keys =   prop.entrySet().iterator();
		while (keys.hasNext()) {
			Map.Entry ent=    (Map.Entry) keys.next();
			config.putItem((String)ent.getKey(), (String)ent.getValue());
		}
	}

	[JavaFlags(17)]
	public bool isPeer()
	{
		bool peer = (_mode == Mode.Peer); return peer;
	}
    
	[JavaFlags(4)]
	public virtual Mode getMode(Mode current)
	{
		return current;
	}

	/**
	 * Connect with specified bootstrapping argument set
	 */
	[JavaFlags(4)]
	public virtual long bootstrap(String service, int major, int minor, Object[] args)
	{
		// Returns the existing peer unchanged if one is already set.
		if (peer != 0) return peer;
		
		long boot = 0;
		
		_mode = getMode(fast ? Mode.SharedMemory : Mode.Tcpip);

		// Peer mode never tries to reach a running provider; it goes straight to launching one.
		if (Mode.Peer != _mode && isProcessRunning(getProvider())) 
			boot = create(name, major, minor, _mode.intValue());
		
		if (boot == 0)
		{
			// After a successful launch, create is tried up to 40 times with 250 ms postmaster
			// waits that do not block the UI, about 10 seconds in all. If invoke fails, 0 is
			// returned.
			if (invoke(args))
				for (int retry = 0; boot == 0 && retry < retries; retry++)
				{
					boot = create(name, major, minor, _mode.intValue());
					if (boot == 0) postmaster.wait(quiescent, false);
				}
		}
		return boot;
	}
    
	[JavaFlags(4)]
	public virtual IllegalStateException getInvocationException(String message)
	{
		// No launch handle means no exit code can be read, so the failure is reported as
		// in-process.
		if (jconnection == 0) return new InProcessFailureException(this, message);
		
		int failure = getExitCode(jconnection);
		switch (failure)
		{
			case -1:     return new ForkFailureException(this, message);
			case -2:     return new CommunicationsException(this, message);
			case -3:	 return new UnlicensedException(this, message);
			// Exit codes -1, -2 and -3 map to specific exceptions; any other code is carried in
			// UnexpectedFailureException.
			default:     return new UnexpectedFailureException(this, message, failure);
		}
	}

	[JavaFlags(4)]
	public virtual StringBuffer appendLicenseOptions(String[] names, StringBuffer sb)
	{
		// Each value is looked up as this connection's preference, then the Provider class
		// default, then the literal default, and is then trimmed.
		String timeout = this.getPreference("lic.timeout", 
			   Preference.getString(Class.FromType(typeof(Provider)), "Lic.ELM.Timeout", "5")).Trim();

		String retries = this.getPreference("lic.retries", 
			   Preference.getString(Class.FromType(typeof(Provider)), "Lic.ELM.Retries", "2")).Trim();

		String host = this.getPreference("lic.host", 
			   Preference.getString(Class.FromType(typeof(Provider)), "Lic.ELM.Host", "")).Trim();
	
		// Empty values are omitted. With the defaults, this appends " -default Lic.ELM.Retries:2
		// -default Lic.ELM.Timeout:5" and no host option.
		if (retries.Length > 0) sb.append(" -default Lic.ELM.Retries:").append(retries);
		if (timeout.Length > 0) sb.append(" -default Lic.ELM.Timeout:").append(timeout);
		if (host.Length > 0) sb.append(" -default Lic.ELM.Host:").append(host);

		// process configured license path's ...........................
		String lpath =      Preference.getString(Class.FromType(typeof(Provider)), "Lic.LicensePath", this.getPreference("toolkit.path", getPath()));
		String path =       this.getPreference("licensePath", this.getPreference("lic.path", lpath));
		String dpath =      this.getPreference("libraryPath", this.getPreference("lic.library.path", lpath));
		// Both license paths are always appended, each in quotes.
		sb.append(" -default Lic.LicensePath:\""+path+"\"" +
				    " -default Lic.LibraryPath:\""+dpath+"\" ");
				    
		if (names!=null) {
			for (int c=0; c < names.Length; c++)
				if ((path = this.getPreference(names[c],null)) != null) sb.append("-lickey \"").append(path).append("\" ");
		}
		return sb;
	}

	[JavaFlags(4)]
	public virtual String lastChanceOptions(StringBuffer options)
	{
		// The listener's return value becomes the extra options string passed to the native
		// launch; DefaultInvokeListener returns the options unchanged.
		String extra= (invokee).notify(this, options);
		return extra;
	}

	public static void notify(InvokeListener listener)
	{
		invokee = listener;
	}

	[JavaFlags(4)]
	public virtual bool invoke(Object[] args)
	{
		String debug = this.getPreference("debug", "0");
		String path = this.getPreference("toolkit.path", getPath());
		StringBuffer providerOptions = (new StringBuffer(getProviderOptions(args)));
		
		// debug must parse as an integer; a non-numeric preference makes parseInt throw before any
		// launch.
		jconnection = invoke(getPort(), path, getProvider(), lastChanceOptions(providerOptions), Integer.parseInt(debug));

		// The launch counts as successful only when its exit code reads 0.
		bool complete = (getExitCode(jconnection) == 0); return complete;
	}

	/**
	 * The port of the service name, e.g. 5102 of "localhost:5102"; 0 when it names none.
	 */
	[JavaFlags(4)]
	public virtual int getPort()
	{
		int colon = name.LastIndexOf(':');
		// Uses the last colon; a non-numeric suffix makes parseInt throw.
		return (colon < 0) ? 0 : Integer.parseInt(name.Substring(colon + 1));
	}

	[JavaFlags(4)]
	public virtual String getPreference(String key, String def)
	{
		// A key set for the concrete subclass wins, then the same key for Connection, then def.
		return getPreference(ObjectImpl.getClass(this), key, getPreference(Class.FromType(typeof(Connection)), key, def));
	}

	public static Logger getLogger()
	{
		return Logger.getLogger(Class.FromType(typeof(Connection)));
	}

	public static String getPreference(Class klass, String key, String def)
	{
		String value= Preference.getString(klass, key, def);
		return(value);
	}
	
	private String getName(String service)
	{
		// Example: with service "" and getAlias() returning null, the result is "localhost:5102".
		// A non-empty service is used as it is.
		return ((name == null) ? ((service == null || StringImpl.length(service) == 0) ? ((service= getAlias()) == null) ?
				"localhost:5102" : service : service) : name);
	}

	[JavaFlags(4)]
	public virtual void tickle()
	{
		// The tickled flag keeps at most one flusher pending. Later sends before that flush only
		// add to the buffer.
		lock (flusher) { if (tickled) return; tickled = true; postmaster.post(flusher); }
	}
	public virtual void flush() // signal availability of message buffer
	{
		// tickled is cleared first, so any send after this point posts a fresh flusher.
		lock (flusher) { tickled = false;
			// A failed native flush marks the channel dead once and posts a shutdown-described
			// report, so shutdownHandlers see it. Later flushes skip the peer.
			if (alive && !flush(peer))
			{
				alive = false;
				ErrorReport report= new Report(this,this,"connection channel failure", Report.shutdown);
				getLogger().error(report);
				postmaster.post(report);
			}
		}
	}

	public virtual void setTraceListener(TraceListener listener)
	{
		tracer.setListener(listener);
	}

	[JavaFlags(4)]
	public virtual Thread getPeerThread()
	{
		return selector;
	}

	private int register() 
	{
		lock (connections) {
			connections.add(new java.lang.@ref.WeakReference(this));
			// The pre-increment makes the first id 1, so 0 never names a connection.
			return ++counter;
			}
	}

	// find weak reference..
	private static java.lang.@ref.WeakReference weak(long peer)
	{
		// Returns the first live connection whose peer matches, and skips entries that were
		// collected.
		lock (connections) {
			for (int c = 0; c < connections.size(); c++) {
				java.lang.@ref.WeakReference w = (java.lang.@ref.WeakReference) connections.get(c);
				Connection th = (Connection) w.get();
				if (th != null && th.peer == peer) return w;
			}
		}
		return nilReference;
	}

	// seek equivalent via peer .. or null
	private static Connection seek(long peer)
	{
		return (Connection) weak(peer).get();
	}

	// remove connection if found
	private void unregister() 
	{
		java.lang.@ref.WeakReference weak = Connection.weak(peer);
		if (weak != nilReference)
			lock(connections) { connections.remove(weak); }
	}

	// find associated class and invoke available()
	[JavaFlags(8)]
	public static void available(long peer) 
	{
		Connection conn= seek(peer);
		
		// may happen due to early close prior to thread running down ....
		if (conn != null)
			conn.available();
	}

	private void available()
	{
		sbyte[] arr;
		
		// Drains every pending message, and stops early if a translated error clears alive.
		while (alive && (arr = receive(peer)) != null) 
		{
			tracer.trace(arr, 0, arr.Length, false);
			// Tracing happens before translation, so a listener sees each message even if
			// translating it throws.
			translate(new ReadBuffer(arr));
		}
	}

	// retrace weak reference by id
	private static java.lang.@ref.WeakReference weakId(int id)
	{
		lock (connections) {
			for (int c = 0; c < connections.size(); c++) {
				java.lang.@ref.WeakReference w = (java.lang.@ref.WeakReference) connections.get(c);
				Connection th = (Connection) w.get();
				if (th != null && th.id == id) return w;
			}
		}
		return nilReference;
	}

	// lookup connection by id
	private static Connection seekId(int handle)
	{
		return (Connection) weakId(handle).get();
	}


	/**
	 * Begin one shot timer to be fired in one second
	 */
	[MethodImpl(MethodImplOptions.Synchronized)]
	private void enableCounters(Postmaster postmaster)
	{
		// The lock is on this instance, so the check-and-set on the static task is serialised only
		// within one connection.
		if (pesterTask == null && pester())
			pesterTask = postmaster.post(new PesterTask(), 1000, 1000);
	}
    
	/**
	 * Stays true until connection is closed
	 */
	public virtual bool isAlive() 
	{
		return alive;
	}
    
	[JavaFlags(32)]
	[InnerAttribute]
	public class ShutdownHook : Runnable
	{
		public virtual void run()
		{
			// A snapshot array is taken so that dispose, which removes entries from the list, does
			// not disturb the loop.
			java.lang.@ref.WeakReference[] weak= (java.lang.@ref.WeakReference[]) connections.toArray(new java.lang.@ref.WeakReference[connections.size()]);
			for (int c=0; c < weak.Length;c++)
				try     {
					Connection th= (Connection) weak[c].get();   // strong reference..
					if (th != null)
						th.dispose();
				}
				catch (System.Exception) { }
			try  { Connection.selector.dispose(); }
			catch (System.Exception) { }
		}
	}  // ShutdownHook

	/**
	 * Note upon close, but do not wait for completion to handle restarting condition.
	 */
	[JavaFlags(32)]
	[InnerAttribute]
	public class Flusher : Runnable
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		public Flusher(Connection outer)
		{
			this._outer = outer;
		}
		public virtual void run()
		{
			// Runs on the postmaster after tickle, so sends coming from many calls are flushed in
			// one native call.
			_outer.flush();
		}
	}

	[JavaFlags(32)]
	[InnerAttribute]
	public class DefaultInvokeListener : Connection.InvokeListener
	{
		public virtual String notify(Connection connection, StringBuffer options)
		{
			return options.ToString();
		}
	}

	
	/**
	 * BootstrapException for failure in the invoke method
	 */
	[JavaFlags(1057)]
	[InnerAttribute]
	public abstract class BootstrapException : IllegalStateException
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		[JavaFlags(1028)]
		public abstract String extra();
		[JavaFlags(0)]
		public BootstrapException(Connection parent, String reason) : base(reason)
		{
			this._outer = parent;
		}
		public override String ToString()
		{
			return (base.ToString() + "\n" + extra());
		}
	}
	[JavaFlags(32)]
	[InnerAttribute]
	public class InProcessFailureException : BootstrapException
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		public override String extra()
		{
			return "Unexpected in-process failure";
		}
		public InProcessFailureException(Connection parent, String reason) : base(parent, reason)
		{
			this._outer = parent;
		}
	}
	[JavaFlags(32)]
	[InnerAttribute]
	public class ForkFailureException : BootstrapException
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		public override String extra()
		{
			return "Unable to fork";
		}
		public ForkFailureException(Connection parent, String reason) : base(parent, reason)
		{
			this._outer = parent;
		}
	}
	[JavaFlags(32)]
	[InnerAttribute]
	public class CommunicationsException : BootstrapException
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		public override String extra()
		{
			return "Communications setup error";
		}
		public CommunicationsException(Connection parent, String reason) : base(parent, reason)
		{
			this._outer = parent;
		}
	}
    [JavaFlags(49)]
	[InnerAttribute]
	[JavaInterfaces("1;lornevia/toolkit/licensing/License+Invalid;")]
	public sealed class UnlicensedException : BootstrapException, lornevia.toolkit.licensing.License.Invalid
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		[JavaFlags(0)]
		public UnlicensedException(Connection parent, String reason) : base(parent, reason)
		{
			this._outer = parent;
		}
		[JavaFlags(4)]
		public override String extra()
		{
			return "\nA license is required to operate this software.\nPlease contact Talvetro Software Corp. to obtain a license.\n";
		}
	}
	[JavaFlags(32)]
	[InnerAttribute]
	public class UnexpectedFailureException : BootstrapException
	{
		[JavaFlags(32772)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private readonly Connection _outer;
		/// <summary>
		/// The launch exit code that did not match -1, -2 or -3.
		/// </summary>
		[JavaFlags(16)]
		public readonly int failure;
		public override String extra()
		{
			return ("Unexpected failure = " + failure);
		}
		public UnexpectedFailureException(Connection parent, String reason, int failure) : base(parent, reason)
		{
			this._outer = parent;
			this.failure = failure;
		}
	}

		[JavaFlags(60)]
		public sealed class Mode : IntEnum
		{
			public static readonly lornevia.toolkit.Connection.Mode None = new Mode("None", 0);
			public static readonly lornevia.toolkit.Connection.Mode Tcpip = new Mode("TCP/IP", 1);
			public static readonly lornevia.toolkit.Connection.Mode SharedMemory = new Mode("Shared Memory", 2);
			public static readonly lornevia.toolkit.Connection.Mode Peer = new Mode("Peer", 3);
			private Mode(String name, int value) : base(name, value)
			{

			}
		}
			[JavaFlags(42)]
			[JavaInterfaces("1;lornevia/toolkit/Connection+TraceListener;")]
			private class SafeTracer : lornevia.toolkit.Connection.TraceListener
			{
				private lornevia.toolkit.Connection.TraceListener listener;
				private readonly Object guard;
				public virtual void setListener(lornevia.toolkit.Connection.TraceListener listener)
				{
					lock (guard) this.listener= listener;
				}
				public virtual void trace(sbyte[] message, int ofs, int len, bool outgoing)
				{
					lock (guard) { if (listener==null) return; listener.trace(message, ofs, len, outgoing); }
				}
				[JavaFlags(2)]
				public SafeTracer()
				{
					this.guard = new Object();
				}
			}
				[JavaFlags(42)]
				[JavaInterfaces("1;java/lang/Runnable;")]
				private class PesterTask : Runnable
				{
					public virtual void run()
					{
						Connection.pester();
					}
					[JavaFlags(2)]
					public PesterTask()
					{
					}
				}

		[JavaInterface]
		[JavaFlags(1545)]
		[JavaInterfaces("1;java/util/EventListener;")]
		
		public interface InvokeListener : java.util.EventListener 
		{
			String notify(Connection connection, StringBuffer options);
		}
		[JavaFlags(1548)]
		[JavaInterface]
		public interface TraceListener
		{
			void trace(sbyte[] message, int ofs, int len, bool outgoing);
		}
	}
}

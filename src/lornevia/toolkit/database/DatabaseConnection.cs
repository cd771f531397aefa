/*
 * Connects the toolkit to a database server process and exposes the server's services as proxies.
 * The constructors resolve a Postmaster through ContextBroker and an Infoset (the dicom infoset,
 * optionally extended from a Reader), then hand both to the four-argument constructor. Status
 * turns numeric server error codes into named constants, kept in a static list in declaration
 * order and searchable by code or by name. Lock queries go out through the Session proxy held in
 * sn, whose constructReply parses the answers into LockCountReply or LockStatisticsReply for the
 * AsyncReply passed as listener. FileSystem is a proxy fetched per connection from the
 * connection's association store.
 */
namespace lornevia.toolkit.database
{
	using lornevia.data.model;
	using lornevia.util;
	using java.io;
	using java.lang;
	using System = global::System;
	using java.util;
	using lornevia.core;
	using lornevia.toolkit;
	using lornevia.toolkit.utility;

	public partial class DatabaseConnection : Connection
	{
		public const string DEFAULT_PREFIX = "dbs";

		/// <summary>
		/// Session proxy through which queryLockCount and queryLockStatistics send their requests;
		/// Session.getInstance returns this same field rather than building a new session.
		/// </summary>
		private readonly Session sn;
		public readonly Schema schema;
		/// <summary>
		/// Encoding name chosen by setTextEncoding; null stands for the default, and the value is
		/// stored without checking it against the names the setter's summary lists.
		/// </summary>
		private string textEncoding;

		////////////////////////////////////////////////////////////////
		/// Static Attributes                                        ///
		////////////////////////////////////////////////////////////////

		private static readonly string [] LICENSES = new string [] {
			"-license LICENSE_KEY_PLACEHOLDER_1",
			"-license LICENSE_KEY_PLACEHOLDER_2",
			"-license LICENSE_KEY_PLACEHOLDER_3",
			"-license LICENSE_KEY_PLACEHOLDER_4"
		};

		private readonly string root;

		//
		// database error codes (see odberror.h)
		//
		// base codes that all integer %Status values should derive
		//
		private static int DB_ERR_BASE = 0;
		/// <summary>
		/// Each facility's error block starts 256 above the previous one, and a status code is its
		/// block base plus a small offset, so ATOM_UNAVAIL is 512 + 1 = 513 and VSPACE_RECLEN is
		/// 3584 + 2 = 3586.
		/// </summary>
		private static int DB_ERR_BASE_GENERAL = 256;
		private static int DB_ERR_BASE_ATOM = 512;            // atom facility
		private static int DB_ERR_BASE_ATTR = 768;            // attribute manager
		private static int DB_ERR_BASE_BULK = 1024;           // bulk storage
		private static int DB_ERR_BASE_FOLDER = 1280;         // folder manager
		private static int DB_ERR_BASE_INDEX = 1536;          // index container
		private static int DB_ERR_BASE_INDEXMAN = 1792;       // index manager
		private static int DB_ERR_BASE_QUAL = 2048;           // expression qualifier
		private static int DB_ERR_BASE_RECMAN = 2304;         // record manager
		private static int DB_ERR_BASE_RECORD = 2560;         // record management
		private static int DB_ERR_BASE_SESSION = 2816;        // session management
		private static int DB_ERR_BASE_TABLE = 3072;          // table management
		private static int DB_ERR_BASE_TRANSACT = 3328;       // transaction management
		private static int DB_ERR_BASE_VSPACE = 3584;         // virtual storage (Vspace())
		private static int DB_ERR_BASE_MEM = 3840;          // local memory mapping


		/// <summary>
		/// DatabaseConnection messages.
		/// </summary>
		public sealed class Status
		{
			/// <summary>
			/// Every status built by the named constructor is appended here, in declaration order.
			/// Static initializers run in textual order, so this field must stay above the
			/// constants; below them, hive would still be null when their constructors call add.
			/// </summary>
			private static readonly ArrayList hive = new ArrayList(113);
			public readonly string name;
			public readonly int code;

			/// <summary>
			/// Generic codes sit directly on base 0, so SUCCESS is 0 and SETUP is 14.
			/// </summary>
			public static readonly Status SUCCESS      = new Status("SUCCESS"     , DB_ERR_BASE+0);
			public static readonly Status UNKNOWN      = new Status("UNKNOWN"     , DB_ERR_BASE+1);
			public static readonly Status INTERNAL     = new Status("INTERNAL"    , DB_ERR_BASE+2);
			public static readonly Status LOGIC        = new Status("LOGIC"       , DB_ERR_BASE+3);
			public static readonly Status DATATYPE     = new Status("DATATYPE"    , DB_ERR_BASE+4);
			public static readonly Status DATAOBJ      = new Status("DATAOBJ"     , DB_ERR_BASE+5);
			public static readonly Status EVENT        = new Status("EVENT"       , DB_ERR_BASE+6);
			public static readonly Status FILE         = new Status("FILE"        , DB_ERR_BASE+7);
			public static readonly Status LOCK         = new Status("LOCK"        , DB_ERR_BASE+8);
			public static readonly Status MESSAGE      = new Status("MESSAGE"     , DB_ERR_BASE+9);
			public static readonly Status NSTRUCTS     = new Status("NSTRUCTS"    , DB_ERR_BASE+10);
			public static readonly Status PARAM        = new Status("PARAM"       , DB_ERR_BASE+11);
			public static readonly Status PRVTDATA     = new Status("PRVTDATA"    , DB_ERR_BASE+12);
			public static readonly Status SCHEME       = new Status("SCHEME"      , DB_ERR_BASE+13);
			public static readonly Status SETUP        = new Status("SETUP"       , DB_ERR_BASE+14);
			public static readonly Status ATOM_INVALID = new Status("ATOM_INVALID", DB_ERR_BASE_ATOM+0);
			public static readonly Status ATOM_UNAVAIL = new Status("ATOM_UNAVAIL", DB_ERR_BASE_ATOM+1);
			public static readonly Status ATTR_DATATYPE = new Status("ATTR_DATATYPE", DB_ERR_BASE_ATTR+0);
			public static readonly Status ATTR_DOMAIN  = new Status("ATTR_DOMAIN" , DB_ERR_BASE_ATTR+1);
			public static readonly Status ATTR_DUPLICATE = new Status("ATTR_DUPLICATE", DB_ERR_BASE_ATTR+2);
			public static readonly Status ATTR_INCOMPAT = new Status("ATTR_INCOMPAT", DB_ERR_BASE_ATTR+3);
			public static readonly Status ATTR_INVALID = new Status("ATTR_INVALID", DB_ERR_BASE_ATTR+4);
			public static readonly Status ATTR_NBYTES  = new Status("ATTR_NBYTES" , DB_ERR_BASE_ATTR+5);
			public static readonly Status ATTR_REFERENCE = new Status("ATTR_REFERENCE", DB_ERR_BASE_ATTR+6);
			public static readonly Status ATTR_SUBCOMP = new Status("ATTR_SUBCOMP", DB_ERR_BASE_ATTR+7);
			public static readonly Status ATTR_UNINDEXED = new Status("ATTR_UNINDEXED", DB_ERR_BASE_ATTR+8);
			public static readonly Status BULK_CLOSE   = new Status("BULK_CLOSE"  , DB_ERR_BASE_BULK+0);
			public static readonly Status BULK_DELETE  = new Status("BULK_DELETE" , DB_ERR_BASE_BULK+1);
			public static readonly Status BULK_NULL    = new Status("BULK_NULL"   , DB_ERR_BASE_BULK+2);
			public static readonly Status BULK_OPEN    = new Status("BULK_OPEN"   , DB_ERR_BASE_BULK+3);
			public static readonly Status BULK_READ    = new Status("BULK_READ"   , DB_ERR_BASE_BULK+4);
			public static readonly Status BULK_SEEK    = new Status("BULK_SEEK"   , DB_ERR_BASE_BULK+5);
			public static readonly Status BULK_UNAVAIL = new Status("BULK_UNAVAIL", DB_ERR_BASE_BULK+6);
			public static readonly Status BULK_WRITE   = new Status("BULK_WRITE"  , DB_ERR_BASE_BULK+7);
			public static readonly Status FOLDER_INDEX = new Status("FOLDER_INDEX", DB_ERR_BASE_FOLDER+0);
			public static readonly Status FOLDER_REBIND = new Status("FOLDER_REBIND", DB_ERR_BASE_FOLDER+1);
			public static readonly Status FOLDER_USAGE = new Status("FOLDER_USAGE", DB_ERR_BASE_FOLDER+2);
			public static readonly Status INDEX_ADD    = new Status("INDEX_ADD"   , DB_ERR_BASE_INDEX+0);
			public static readonly Status INDEX_REMOVE = new Status("INDEX_REMOVE", DB_ERR_BASE_INDEX+1);
			public static readonly Status INDEX_USAGE  = new Status("INDEX_USAGE" , DB_ERR_BASE_INDEX+2);
			public static readonly Status INDEXMAN_ADD = new Status("INDEXMAN_ADD", DB_ERR_BASE_INDEXMAN+0);
			public static readonly Status INDEXMAN_FIND = new Status("INDEXMAN_FIND", DB_ERR_BASE_INDEXMAN+1);
			public static readonly Status INDEXMAN_FLUSH = new Status("INDEXMAN_FLUSH", DB_ERR_BASE_INDEXMAN+2);
			public static readonly Status INDEXMAN_HANDLE = new Status("INDEXMAN_HANDLE", DB_ERR_BASE_INDEXMAN+3);
			public static readonly Status INDEXMAN_INSERT = new Status("INDEXMAN_INSERT", DB_ERR_BASE_INDEXMAN+4);
			public static readonly Status INDEXMAN_NEXT = new Status("INDEXMAN_NEXT", DB_ERR_BASE_INDEXMAN+5);
			public static readonly Status INDEXMAN_OPEN = new Status("INDEXMAN_OPEN", DB_ERR_BASE_INDEXMAN+6);
			public static readonly Status INDEXMAN_USAGE = new Status("INDEXMAN_USAGE", DB_ERR_BASE_INDEXMAN+7);
			public static readonly Status MEM_FILE     = new Status("MEM_FILE"    , DB_ERR_BASE_MEM+0);
			public static readonly Status MEM_PERMS    = new Status("MEM_PERMS"   , DB_ERR_BASE_MEM+1);
			public static readonly Status MEM_OFFSET   = new Status("MEM_OFFSET"  , DB_ERR_BASE_MEM+2);
			public static readonly Status MEM_SIZE     = new Status("MEM_SIZE"    , DB_ERR_BASE_MEM+3);
			public static readonly Status MEM_NONBULK  = new Status("MEM_NONBULK" , DB_ERR_BASE_MEM+4);
			public static readonly Status MEM_MAP      = new Status("MEM_MAP"     , DB_ERR_BASE_MEM+5);
			public static readonly Status MEM_UNSUP    = new Status("MEM_UNSUP"   , DB_ERR_BASE_MEM+6);
			public static readonly Status QUAL_END     = new Status("QUAL_END"    , DB_ERR_BASE_QUAL+0);
			public static readonly Status QUAL_GLOB    = new Status("QUAL_GLOB"   , DB_ERR_BASE_QUAL+1);
			public static readonly Status QUAL_MATCH   = new Status("QUAL_MATCH"  , DB_ERR_BASE_QUAL+2);
			public static readonly Status QUAL_NULL    = new Status("QUAL_NULL"   , DB_ERR_BASE_QUAL+3);
			public static readonly Status QUAL_POLYMORPHIC = new Status("QUAL_POLYMORPHIC", DB_ERR_BASE_QUAL+4);
			public static readonly Status QUAL_SYNTAX  = new Status("QUAL_SYNTAX" , DB_ERR_BASE_QUAL+5);
			public static readonly Status QUAL_TOKEN   = new Status("QUAL_TOKEN"  , DB_ERR_BASE_QUAL+6);
			public static readonly Status QUAL_YACC    = new Status("QUAL_YACC"   , DB_ERR_BASE_QUAL+7);
			public static readonly Status RECMAN_DELETE = new Status("RECMAN_DELETE", DB_ERR_BASE_RECMAN+0);
			public static readonly Status RECMAN_HANDLE = new Status("RECMAN_HANDLE", DB_ERR_BASE_RECMAN+1);
			public static readonly Status RECMAN_OPEN  = new Status("RECMAN_OPEN" , DB_ERR_BASE_RECMAN+2);
			public static readonly Status RECMAN_READ  = new Status("RECMAN_READ" , DB_ERR_BASE_RECMAN+3);
			public static readonly Status RECMAN_STORE = new Status("RECMAN_STORE", DB_ERR_BASE_RECMAN+4);
			public static readonly Status RECMAN_SYSIO = new Status("RECMAN_SYSIO", DB_ERR_BASE_RECMAN+5);
			public static readonly Status RECMAN_USAGE = new Status("RECMAN_USAGE", DB_ERR_BASE_RECMAN+6);
			public static readonly Status RECMAN_WRITE = new Status("RECMAN_WRITE", DB_ERR_BASE_RECMAN+7);
			public static readonly Status RECORD_CREATE = new Status("RECORD_CREATE", DB_ERR_BASE_RECORD+0);
			public static readonly Status RECORD_DELETE = new Status("RECORD_DELETE", DB_ERR_BASE_RECORD+1);
			public static readonly Status RECORD_DEREF = new Status("RECORD_DEREF", DB_ERR_BASE_RECORD+2);
			public static readonly Status RECORD_REGISTER = new Status("RECORD_REGISTER", DB_ERR_BASE_RECORD+3);
			public static readonly Status RECORD_UNAVAIL = new Status("RECORD_UNAVAIL", DB_ERR_BASE_RECORD+4);
			public static readonly Status RECORD_UNBOUND = new Status("RECORD_UNBOUND", DB_ERR_BASE_RECORD+5);
			public static readonly Status RECORD_UNLOCKED = new Status("RECORD_UNLOCKED", DB_ERR_BASE_RECORD+6);
			public static readonly Status RECORD_UPDATE = new Status("RECORD_UPDATE", DB_ERR_BASE_RECORD+7);
			public static readonly Status SESSION_CLIENT = new Status("SESSION_CLIENT", DB_ERR_BASE_SESSION+0);
			public static readonly Status SESSION_LOCKSET = new Status("SESSION_LOCKSET", DB_ERR_BASE_SESSION+1);
			public static readonly Status TABLE_MATCHES = new Status("TABLE_MATCHES", DB_ERR_BASE_TABLE+1);
			public static readonly Status TABLE_NONUNIQUE = new Status("TABLE_NONUNIQUE", DB_ERR_BASE_TABLE+5);
			public static readonly Status TABLE_PERMANENT = new Status("TABLE_PERMANENT", DB_ERR_BASE_TABLE+0);
			public static readonly Status TABLE_QUERY  = new Status("TABLE_QUERY" , DB_ERR_BASE_TABLE+2);
			public static readonly Status TABLE_REBIND = new Status("TABLE_REBIND", DB_ERR_BASE_TABLE+3);
			public static readonly Status TABLE_UID    = new Status("TABLE_UID"   , DB_ERR_BASE_TABLE+4);
			public static readonly Status TABLE_UNBOUND = new Status("TABLE_UNBOUND", DB_ERR_BASE_TABLE+5);
			public static readonly Status TABLE_UNKNOWN = new Status("TABLE_UNKNOWN", DB_ERR_BASE_TABLE+6);
			public static readonly Status TRANSACT_CLIENT = new Status("TRANSACT_CLIENT", DB_ERR_BASE_TRANSACT+0);
			public static readonly Status TRANSACT_CREATE = new Status("TRANSACT_CREATE", DB_ERR_BASE_TRANSACT+1);
			public static readonly Status TRANSACT_REGISTER = new Status("TRANSACT_REGISTER", DB_ERR_BASE_TRANSACT+2);
			public static readonly Status TRANSACT_STATE = new Status("TRANSACT_STATE", DB_ERR_BASE_TRANSACT+3);
			public static readonly Status TRANSACT_TIMEOUT = new Status("TRANSACT_TIMEOUT", DB_ERR_BASE_TRANSACT+4);
			public static readonly Status TRANSACT_TYPE = new Status("TRANSACT_TYPE", DB_ERR_BASE_TRANSACT+5);
			public static readonly Status TRANSACT_UNLOCK = new Status("TRANSACT_UNLOCK", DB_ERR_BASE_TRANSACT+6);
			public static readonly Status TRANSACT_UPDATE = new Status("TRANSACT_UPDATE", DB_ERR_BASE_TRANSACT+7);
			public static readonly Status VSPACE_INFO  = new Status("VSPACE_INFO" , DB_ERR_BASE_VSPACE+0);
			public static readonly Status VSPACE_LIMIT = new Status("VSPACE_LIMIT", DB_ERR_BASE_VSPACE+1);
			public static readonly Status VSPACE_RECLEN = new Status("VSPACE_RECLEN", DB_ERR_BASE_VSPACE+2);
			public static readonly Status VSPACE_VSREF = new Status("VSPACE_VSREF", DB_ERR_BASE_VSPACE+3);
			public static readonly Status VSPACE_DEFINE = new Status("VSPACE_DEFINE", DB_ERR_BASE_VSPACE+4);
			public static readonly Status VSPACE_EXTEND = new Status("VSPACE_EXTEND", DB_ERR_BASE_VSPACE+5);
			public static readonly Status VSPACE_REMOVE = new Status("VSPACE_REMOVE", DB_ERR_BASE_VSPACE+6);
			public static readonly Status VSPACE_MONITOR = new Status("VSPACE_MONITOR", DB_ERR_BASE_VSPACE+7);
			public static readonly Status VSPACE_UNMONITOR = new Status("VSPACE_UNMONITOR", DB_ERR_BASE_VSPACE+8);


			/// <summary>
			/// Only this constructor registers the instance in hive, so fromString and fromCode can
			/// return only the named constants declared above.
			/// </summary>
			private Status(string name, int code)
			{
				this.name = name;
				this.code = code;
				hive.add(this);
			}

			/// <summary>
			/// Unregistered, nameless instance used as the search key in fromCode, so probing for a
			/// code never adds to hive.
			/// </summary>
			private Status(int code)
			{
				this.name = null;
				this.code = code;
			}

			private static Comparator comparator = new StatusComparator();

			public class StatusComparator : Comparator
			{
				public virtual int compare(object o1, object o2)
				{
					// Orders by code with a plain subtraction; the codes here run from 0 to 3592,
					// so the difference cannot overflow.
					return ((Status) o1).code - ((Status) o2).code;
				}
			}

			/// <summary>
			/// Returns the named status with the given code, or null when none matches:
			/// fromCode(3329) finds TRANSACT_CREATE (3328 + 1), while fromCode(514) returns null
			/// because the atom block holds only 512 and 513.
			/// </summary>
			public static Status fromCode(int code)
			{
				// binarySearch needs a list sorted by code. Statuses are added to hive in
				// declaration order, and the MEM block (3840..3846) sits before QUAL (2048..) and
				// RECMAN, so that order is not ascending by code. A sorted copy is searched instead,
				// leaving hive in declaration order for fromString.
				ArrayList sorted = new ArrayList(hive);
				Collections.sort(sorted, comparator);
				// A negative index from binarySearch means the code is absent; a non-negative one
				// indexes the sorted copy, whose elements are references to the registered
				// constants.
				int index = Collections.binarySearch(sorted, new Status(code), comparator);
				return (index < 0) ? null : (Status) sorted.get(index);
			}

			/// <summary>
			/// Linear scan in declaration order with an ordinal, case-insensitive comparison, so
			/// fromString("bulk_read") returns BULK_READ; the first match wins, and a name that
			/// matches nothing, including null, yields null.
			/// </summary>
			public static Status fromString(string name)
			{
				for (Iterator i = hive.iterator(); i.hasNext(); ) {
					Status status = (Status)i.next();
					if (string.Equals(status.name, name, System.StringComparison.OrdinalIgnoreCase)) return status;
				}

				return null;
			}

			public override string ToString()
			{
				// Returns the constant's name as declared, e.g. "LOCK" for code 8.
				return name;
			}
		}


		/// <summary>
		/// Failure carrying the database status that caused it.
		/// </summary>
		public class Exception : IllegalStateException
		{
			private Status status;

			/// <summary>
			/// Inside DatabaseConnection the simple name Exception refers to this nested type
			/// rather than System.Exception, and because it derives from IllegalStateException, a
			/// handler for that type also catches it.
			/// </summary>
			public Exception(string s, Status status)
				: base(s)
			{
				this.status = status;
			}

			public virtual Status getStatus()
			{
				return status;
			}
		}


		/// <summary>
		/// Uses the supplied Postmaster directly and builds the infoset from the reader before
		/// chaining; a null reader leaves the dicom infoset as found.
		/// </summary>
		public DatabaseConnection(string service, Postmaster postmaster, string root, Reader rdr)
			: this(service, postmaster, root, readInfoset(rdr))
		{
		}

		/// <summary>
		/// The infoset the database columns are defined in: the "dicom" infoset of the current
		/// infospace, extended by the definitions the reader (if any) supplies.
		/// </summary>
		private static Infoset readInfoset(Reader rdr)
		{
			// The infoset is fetched from the infospace current in ContextBroker at call time, and
			// the reader's definitions are applied to that returned object before it is handed
			// back.
			Infoset infoset = ContextBroker.infospace().getInfosetByPrefix("dicom");
			if (rdr != null)
			{
				InfosetReader.read(infoset, rdr);
			}
			return infoset;
		}

		/// <summary>
		///  Makes a database connection using a infoset specific to the root.
		///  If the infoset is null, one is provisioned.
		/// </summary>
		/// <remarks>
		/// Preferences: int bootstrap.daemon 1 if dbserver is to stay resident
		///			: int bootstrap.msgsize net messaging
		///			: int bootstrap.queuesize net buffering
		///			: int bootstrap.quiescent hibernate idle time
		///			: int bootstrap.fastconnection 1 if fastconnect is to be used
		/// </remarks>
		public DatabaseConnection(string service, string root, Infoset infoset)
			: this(service, (Postmaster) ContextBroker.bindToObject("#Postmaster"), root, (infoset == null) ? readInfoset(null) : infoset)
		{
		}

		/// <summary>
		/// Same as the Reader overload with a null reader: the Postmaster comes from the
		/// "#Postmaster" binding and the infoset is the unextended dicom one.
		/// </summary>
		public DatabaseConnection(string service, string root)
			: this(service, (Postmaster) ContextBroker.bindToObject("#Postmaster"), root, readInfoset(null))
		{
		}

		/// <summary>
		/// Resolves the Postmaster from the "#Postmaster" binding and extends the dicom infoset
		/// from rdr when rdr is non-null.
		/// </summary>
		public DatabaseConnection(string service, string root, Reader rdr)
			: this(service, (Postmaster) ContextBroker.bindToObject("#Postmaster"), root, readInfoset(rdr))
		{
		}



		/// <summary>
		/// Sets the text encoding to be used (see relvent Transaction methods).
		/// Arguments can be "UTF_8", "UTF_16_BIG", "UTF_16_LITTLE", or null for
		/// Java inferred default. Setting is per DatabaseConnection.
		/// </summary>
		public virtual void setTextEncoding(string encoding)
		{
			// Stored as given, without validation; the value is read back through getTextEncoding.
			this.textEncoding = encoding;
		}

		/// <summary>
		/// Gets the current text encoding.
		/// </summary>
		public virtual string getTextEncoding()
		{
			return this.textEncoding;
		}

		/// <summary>
		/// Register a proxy to be discarded if connection goes down.
		/// </summary>
		public override Proxy register(Proxy proxy)
		{
			// Record proxies bypass the base registry and are returned unchanged; getProxyInstance
			// finds them through the records cache instead. Every other proxy goes to
			// base.register.
			return (proxy is Record) ? proxy : base.register(proxy);
		}

		/// <summary>
		/// Proxy lookup over entire domain handled by connection.
		/// </summary>
		public override Proxy getProxyInstance(int handle)
		{
			// The record cache is consulted first, so a handle held by a Record resolves there;
			// only a miss falls back to the proxies kept by the base class.
			Proxy proxy = records.get(handle);
			if (proxy == null) proxy = base.getProxyInstance(handle);
			return proxy;
		}


		public override int getType()
		{
			return 3;
		}

		public override string getProvider()
		{
			return "dbserver.exe";
		}

		public override string getAlias()
		{
			// The lookup is keyed by the runtime class, so a subclass reads its own "server"
			// preference; without one, the shown default is used.
			return getPreference(java.lang.Class.FromType(this.GetType()), "server", "localhost:5204");
		}

		//
		// Bootstrap support
		//

		public override string getProviderOptions(object [] args)
		{
			// Builds the server command line from preferences: with defaults and args[0] = "/db"
			// the text is "-daemon no -root /db -msgsize 65536 -queuesize 1048576 -fastconnection
			// 0 -quiescent 120 -nosync ", which appendLicenseOptions combines with LICENSES before
			// bootstrap.extra is appended. -nosync appears only when bootstrap.sync equals "no"
			// ignoring case, which is also its default. args needs at least one element, or
			// args[0] throws.
			return appendLicenseOptions(LICENSES, new StringBuffer()
				.append("-daemon ").append(getPreference("bootstrap.daemon", "no")).append(' ')
				.append("-root ").append(args[0]).append(' ')
				.append("-msgsize ").append(getPreference("bootstrap.msgsize", "65536")).append(' ')
				.append("-queuesize ").append(getPreference("bootstrap.queuesize", "1048576")).append(' ')
				.append("-fastconnection ").append(getPreference("bootstrap.fastconnection", "0")).append(' ')
				.append("-quiescent ").append(getPreference("bootstrap.quiescent", "120")).append(' ')
				.append(string.Equals("no", getPreference("bootstrap.sync", "no"), System.StringComparison.OrdinalIgnoreCase) ? "-nosync " : "")
			).append(getPreference("bootstrap.extra", "")).ToString();
		}

		public override int getCapacity()
		{
			return base.getCapacity();
		}

		public virtual string getRoot()
		{
			return this.root;
		}


		//
		// Transaction related functions.
		//

		/// <summary>
		/// Begin transaction
		/// </summary>
		public virtual Transaction beginTransaction(Transaction.Type type)
		{
			// Hands this connection and the type to the Transaction constructor; the new
			// Transaction is returned without being stored by the connection.
			return new Transaction(this, type);
		}

		/// <summary>
		/// Begin transaction
		/// </summary>
		public virtual Transaction beginTransaction(Transaction.Type type, int timeout)
		{
			// Same as the one-argument overload, with timeout passed through unchanged to
			// Transaction.
			return new Transaction(this, type, timeout);
		}

		/// <summary>
		/// Returns number of locks placed on lockable objects.
		/// </summary>
		public virtual AsyncResult queryLockCount(object token)
		{
			// The reply object is both the caller's result and the listener handed to the session
			// with token, so the LockCountReply built by Session.constructReply is routed to it.
			AsyncReply reply = new AsyncReply(this.sn);
			sn.queryLockCount(reply, token);
			return reply;
		}

		/// <summary>
		/// Returns the lock status of locks placed on lockable objects.
		/// </summary>
		public virtual AsyncReply queryLockStatistics(object token)
		{
			// Same pattern as queryLockCount, but the session answers with a LockStatisticsReply;
			// this overload exposes the concrete AsyncReply type.
			AsyncReply reply = new AsyncReply(this.sn);
			sn.queryLockStatistics(reply, token);
			return reply;
		}


		////////////////////////////////////////////////////////////////////
		// 	Cache of all record proxies for rapid resolution   	      //
		////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Caches all live Record objects by their (internal) handle.
		/// Used to speed lookup.
		/// </summary>
		private readonly Record.Cache records;

		/// <summary>
		/// Exposes the live cache itself, the same object getProxyInstance searches.
		/// </summary>
		public virtual Record.Cache recordCache()
		{
			return records;
		}


		/// <summary>
		/// getInstance fetches the instance stored under INSTANCE in the connection's association
		/// store, using FACTORY to build it; the public constructor creates further instances
		/// outside that store.
		/// </summary>
		private sealed class FileSystem : Single
		{
			////////////////////////////////////////////////////////////////////
			// 	Multiton (singleton per Connection ...		      //
			////////////////////////////////////////////////////////////////////

			private const string INSTANCE = "..oereserved.lornevia.toolkit.database.FileSystem@instance";

			/// <summary>
			/// Factory handed to the association store; newInstance receives the connection passed
			/// to getInstance as arg.
			/// </summary>
			private static readonly Association.Factory FACTORY = new InstanceFactory();

			public class InstanceFactory : Association.Factory
			{
				public virtual object newInstance(string key, object arg)
				{
					// arg is the connection from getInstance, so the new FileSystem is bound to
					// the connection that asked for it.
					return new FileSystem((Connection) arg);
				}
			}

			public static FileSystem getInstance(Connection connection)
			{
				return (FileSystem) connection.getAssociation().get(INSTANCE, FACTORY, connection);
			}


			////////////////////////////////////////////////////////////////////
			// 	Proxy embodiment...                                       //
			////////////////////////////////////////////////////////////////////

			public FileSystem(Connection connection)
				: base(connection, 1008, 1015)
			{
			}


			/// <summary>
			/// Reply types are the request type plus 1000: 1001 is answered by 2001, and Session
			/// follows the same rule with 1601 and 2601.
			/// </summary>
			private const int DBFS_CHECKDIR = 1001;
			private const int DBFS_CHECKDIR_REPLY = 2001;

			public AsyncReply checkDir(object token, string name)
			{
				AsyncReply reply = new AsyncReply(this);
				// Request layout: listener key from addListener, name length in UTF-16 characters,
				// then the name itself. A null name throws at name.Length before anything is sent.
				new FileSystem.Specific(this, DBFS_CHECKDIR).pack(addListener(reply, token)).pack(name.Length).pack(name).send();
				return reply;
			}


			private class Specific : Proxy.Specific
			{
				public Specific(FileSystem owner, int type)
					: base(owner, type)
				{
				}
			}


			public override Proxy.Reply constructReply(int type, ReadBuffer message)
			{
				switch(type) {
					// Only the checkdir reply is recognised; any other type yields null.
					case DBFS_CHECKDIR_REPLY: return new CheckDirReply(this, message);
					default: break;
				}
				return null;
			}


			public class CheckDirReply : Proxy.Reply
			{
				public readonly CheckDirReply.Status status;

				public CheckDirReply(Proxy proxy, ReadBuffer message)
					: base(proxy, message)
				{
					// One int is skipped after the base reply has read its part; the next int is
					// the result code that lookup maps to a Status.
					message.skipInt();
					this.status = CheckDirReply.Status.lookup(message.getInt());
				}


				public class Status : Ordinal
				{
					private const int FILESYS_OK = 0;
					private const int FILESYS_CANNOT_ACCESS = 1;
					private const int FILESYS_INVALID_FTYPE = 2;
					private const int FILESYS_CANNOT_READ = 3;
					private const int FILESYS_CANNOT_WRITE = 4;
					/// <summary>
					/// Filled by the Status constructor through Ordinal, and declared above the
					/// constants for the same textual-order reason as hive; lookup resolves values
					/// 0 to 4 against it.
					/// </summary>
					private static java.util.Vector ordinals = new java.util.Vector(5);
					public static readonly CheckDirReply.Status Okay = new Status("OK", FILESYS_OK);
					public static readonly CheckDirReply.Status CannotAccess = new Status("CANNOT_ACCESS", FILESYS_CANNOT_ACCESS);
					public static readonly CheckDirReply.Status InvalidType = new Status("INVALID_FTYPE", FILESYS_INVALID_FTYPE);
					public static readonly CheckDirReply.Status CannotRead = new Status("CANNOT_READ", FILESYS_CANNOT_READ);
					public static readonly CheckDirReply.Status CannotWrite = new Status("CANNOT_WRITE", FILESYS_CANNOT_WRITE);

					private Status(string name, int value)
						: base(name, value, ordinals)
					{
					}

					public static Status lookup(int format)
					{
						return (Status) Ordinal.lookup(format, ordinals);
					}
				}
			}
		}

		/// <summary>
		/// A connection's session is the one kept in sn; getInstance reads that field instead of
		/// using an association store as FileSystem does.
		/// </summary>
		private sealed class Session : Proxy
		{
			////////////////////////////////////////////////////////////////////
			// 	Static Methods                                  	      //
			////////////////////////////////////////////////////////////////////

			public static Session getInstance(DatabaseConnection connection)
			{
				return connection.sn;
			}


			////////////////////////////////////////////////////////////////////
			// 	Proxy embodiment...                                       //
			////////////////////////////////////////////////////////////////////

			public Session(Connection connection)
				: base(connection, 1011)
			{
			}

			private class Specific : Proxy.Specific
			{
				public Specific(Session owner, int type)
					: base(owner, type)
				{
				}
			}

			/// <summary>
			/// Request codes 1601 and 1602 are answered by 2601 and 2602, each the request code
			/// plus 1000.
			/// </summary>
			private const int DBSN_LOCKCOUNT = 1601;
			private const int DBSN_LOCKCOUNT_REPLY = 2601;
			private const int DBSN_LOCKSTATS = 1602;
			private const int DBSN_LOCKSTATS_REPLY = 2602;

			public override Proxy.Reply constructReply(int type, ReadBuffer message)
			{
				switch(type) {
					// Lock-count and lock-statistics answers are parsed here; any other reply type
					// yields null.
					case DBSN_LOCKCOUNT_REPLY: return new LockCountReply(this, message);
					case DBSN_LOCKSTATS_REPLY: return new LockStatisticsReply(this, message);
					default: break;
				}
				return null;
			}

			public void queryLockCount(Proxy.Listener listener, object token)
			{
				// The request carries only the listener key returned by addListener, which ties
				// the answer back to the caller's listener and token.
				new Session.Specific(this, DBSN_LOCKCOUNT).pack(addListener(listener, token)).send();
			}

			public void queryLockStatistics(Proxy.Listener listener, object token)
			{
				new Session.Specific(this, DBSN_LOCKSTATS).pack(addListener(listener, token)).send();
			}
		}


		////////////////////////////////////////////////////////////////////
		//  Notification Objects                                          //
		////////////////////////////////////////////////////////////////////

		public class LockCountReply : Proxy.Reply
		{
			public readonly int @explicit;
			public readonly int @implicit;

			public LockCountReply(Proxy source, ReadBuffer message)
				: base(source, message)
			{
				// After one skipped int, two counts follow in wire order: the explicit count
				// first, then the implicit one.
				message.skipInt();
				this.@explicit = message.getInt();
				this.@implicit = message.getInt();
			}
		}

		public class LockStatisticsReply : Proxy.Reply
		{
			public readonly Record.LockStatus [] status;

			public LockStatisticsReply(Proxy source, ReadBuffer message)
				: base(source, message)
			{
				message.skipInt();
				int count = message.getInt();
				// A negative count is rejected before allocation; zero gives an empty array, and a
				// count of 3 reads three more ints, each mapped through Record.LockStatus.lookup.
				if (count < 0) throw new NegativeArraySizeException();
				this.status = new Record.LockStatus[count];
				for (int i = 0; i < status.Length; ++i)
				{
					status[i] = Record.LockStatus.lookup(message.getInt());
				}
			}
		}
	}
}

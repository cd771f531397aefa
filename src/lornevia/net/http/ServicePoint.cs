/*
 * Pools native HTTP connections to one host, port and user, and runs queued requestors on them
 * with a bounded number at once. request queues a Worker. schedule moves it to the active set with
 * an idle or newly opened connection and hands it to the executor. The worker's run calls the
 * requestor's proceed with itself as the Relay, then parks the connection. park keeps the
 * connection idle, stamped with the time, or disposes it, and may start the next worker. Queue,
 * active and idle change only under mutex, and purge drops idle connections past the idle timeout.
 */
using System;
using System.Runtime.InteropServices;
namespace lornevia.net.http
{
	using java.util;
	using java.io;
	using java.net;
	using java.nio;
	using java.util.concurrent;
	using lornevia.util;
	
	public partial class ServicePoint
	{
		private partial class Worker : Relay, java.lang.Runnable
		{
			public virtual System.Object state()
			{
				return userState;
			}
			public virtual ServicePoint servicePoint()
			{
				return enclosingInstance;
			}
			/// <exception cref="java.io.IOException">Thrown
			/// </exception>
			public virtual int partialRead(System.String path, int offset, int length, ByteBuffer dst, int[] total)
			{
				// A worker whose connection failed to open in schedule still runs, and its stored
				// failure is thrown on the first read.
				if (connection == null)
				{
					throw failure;
				}
				// Each read opens its own native request handle on the connection, and the finally
				// below disposes it whatever the outcome.
				long request = lornevia.net.http.ServicePoint.nirequest(connection.handle, path);
				if (request == 0)
				{
					throw new java.io.IOException(lornevia.net.http.ServicePoint.nierror());
				}
				try
				{
					// A false return from send, or a status of zero or below, is reported with the
					// native error text.
					if (lornevia.net.http.ServicePoint.nisend(request, offset, length))
					{
						int num = lornevia.net.http.ServicePoint.nistatus(request);
						if (num == HTTP_STATUS_OK || num == HTTP_STATUS_PARTIAL_CONTENT)
						{
							System.String text = lornevia.net.http.ServicePoint.nirange(request);
							// A range value such as "bytes 0-99/1000" splits into four pieces, and
							// the last one, 1000, is the total length. Any other count means the
							// reply had no usable range.
							System.String[] range = lornevia.util.Platform.split(text, new char[]{'-', '/', ' ', '\t'}, true);
							if (range.Length == 4)
							{
								if (total != null)
									total[0] = java.lang.Integer.parseInt(range[3]);
								// The whole requested length must fit before anything is received,
								// so a short buffer fails without a partial copy.
								if (dst.remaining() < length)
									throw new java.io.IOException("sink overflow");
								int num2;
								if (dst.hasArray())
								{
									// A heap buffer is pinned so the native side can write at
									// array address plus array offset plus position, and the pin
									// is released even if receive throws. A direct buffer uses its
									// own address.
									Platform.PinnedArray pinnedArray = lornevia.util.Platform.Unsafe.pin(dst.array());
									try
									{
										num2 = lornevia.net.http.ServicePoint.nireceive(request, pinnedArray.address() + dst.arrayOffset() + dst.position(), length);
									}
									finally
									{
										pinnedArray.unpin();
									}
								}
								else
									num2 = lornevia.net.http.ServicePoint.nireceive(request, lornevia.util.Platform.Nio.address(dst) + dst.position(), length);
								// The position advances by the byte count actually received, which
								// is also the return value.
								dst.position(dst.position() + num2);
								return num2;
							}
							else
								throw new java.io.IOException("host does not support range requests");
						}
						else if (num > 0)
							throw new java.io.IOException("HTTP status code " + num);
						else
							throw new java.io.IOException(lornevia.net.http.ServicePoint.nierror());
					}
					else
						throw new java.io.IOException(lornevia.net.http.ServicePoint.nierror());
				}
				finally
				{
					lornevia.net.http.ServicePoint.nidispose(request);
				}
			}
			/// <summary>
			/// Hands the connection to the requestor, then returns it to the service point, which
			/// keeps it for reuse or closes it and starts the next queued worker.
			/// </summary>
			public virtual void run()
			{
				try
				{
					requestor.proceed(this);
				}
				catch (System.Exception e)
				{
					// An exception from the requestor is logged and not rethrown, so park always
					// runs.
					lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(ServicePoint))).error(com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e));
				}
				finally
				{
					enclosingInstance.park(this);
				}
			}
			public virtual java.io.IOException error()
			{
				return failure;
			}
			public Worker(ServicePoint enclosingInstance, ServicePoint.Requestor requestor, System.Object state)
			{
				InitBlock(enclosingInstance);
				this.userState = state;
				this.requestor = requestor;
			}
			public readonly ServicePoint.Requestor requestor;
			public readonly System.Object userState;
			/// <summary>
			/// Set by schedule to a reused idle connection or a new one. It is null when opening
			/// failed, and failure then holds the reason.
			/// </summary>
			public ServicePoint.Connection connection;
			public java.io.IOException failure;
			private void  InitBlock(ServicePoint enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private ServicePoint enclosingInstance;
		}
		/// <summary>
		/// The calls that return handles report failure as 0, and nierror gives the text for the
		/// last failure.
		/// </summary>
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_niopen")]
		public static extern long niopen();
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nidispose")]
		public static extern void  nidispose(long handle);
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_niconnect", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long niconnect(long handle, System.String server, int port, System.String usr, System.String pwd);
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nirequest", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public static extern long nirequest(long hconnect, System.String path);
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nisend")]
		public static extern bool nisend(long hrequest, int offset, int length);
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nistatus")]
		public static extern int nistatus(long hrequest);
		/// <summary>
		/// The strings come back as BSTRs, which the marshaller converts to managed strings and
		/// frees.
		/// </summary>
		[return : MarshalAs(UnmanagedType.BStr)]
        [DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nirange")]
		public static extern System.String nirange(long hrequest);
		[DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nireceive")]
		public static extern int nireceive(long hrequest, long buffer, int length);
		[return : MarshalAs(UnmanagedType.BStr)]
        [DllImport("ixtevio.dll", EntryPoint = "ServicePoint_nierror")]
		public static extern System.String nierror();
		public const int HTTP_STATUS_OK = 200;
		public const int HTTP_STATUS_PARTIAL_CONTENT = 206;
		private long session;
		private ServicePoint.Context context;
		private java.util.concurrent.Executor executor;
		/// <summary>
		/// When the cache creates a point, it replaces these defaults through limit and
		/// idleTimeout.
		/// </summary>
		private int connectionLimit = 3;
		private int timeout = 30000;
		/// <summary>
		/// active holds running workers and queue holds workers waiting for a slot. idle holds
		/// parked connections, oldest first, because they are added at the end and taken from the
		/// front.
		/// </summary>
		private HashSet active = new HashSet();
		private System.Collections.ArrayList idle = new System.Collections.ArrayList(10);
		private System.Collections.ArrayList queue = new System.Collections.ArrayList();
		private object mutex = new object();
		public ServicePoint(long session, ServicePoint.Context context, java.util.concurrent.Executor executor)
		{
			this.session = session;
			this.context = context;
			this.executor = executor;
		}
		public virtual int limit()
		{
			return connectionLimit;
		}
		public virtual void  limit(int value)
		{
			ServicePoint servicePoint = this;
			lock (this.mutex)
			{
				// Clamped to 1..64, so 0 becomes 1 and 100 becomes 64. The oldest idle connections
				// are closed until idle plus active fit the limit. Active ones are never cut, so
				// the total can stay above the limit until they park.
				connectionLimit = System.Math.Min(System.Math.Max(1, value), 64);
				while (idle.Count > 0 && idle.Count + active.size() > connectionLimit)
				{
					ServicePoint.Connection c = (ServicePoint.Connection) idle[0];
					idle.RemoveAt(0);
					c.dispose();
				}
				// A raised limit can free slots, so queued workers may start at once.
				servicePoint.schedule();
			}
		}
		public virtual int idleTimeout()
		{
			return timeout;
		}
		public virtual void  idleTimeout(int msec)
		{
			// Values under 3000 ms are raised to 3000.
			timeout = System.Math.Max(3000, msec);
		}
		public virtual void request(ServicePoint.Requestor requestor, System.Object state)
		{
			ServicePoint sp = this;
			lock (this.mutex)
			{
				queue.Add(new ServicePoint.Worker(this, requestor, state));
				// The worker starts now only if a slot is free; otherwise it waits in the queue.
				sp.schedule();
			}
		}
		public virtual void  purge()
		{
			lock (mutex)
			{
                for (var index = 0; index < idle.Count; ++index)
                {
                    var connection = (ServicePoint.Connection) idle[index];
                    // A connection survives while its park time plus timeout is at or after now.
                    // With a timeout of 30000, one parked at t is closed by the first purge after
                    // t + 30000.
                    if (connection.timestamp + timeout >= java.lang.System.currentTimeMillis())
                        continue;
                    idle.RemoveAt(index);
                    // RemoveAt shifts later entries left, so the index steps back to avoid
                    // skipping one.
                    --index;
                    connection.dispose();
                }
            }
		}
		/// <summary>
		/// Disposes the idle connections; an active one is disposed when its worker returns it.
		/// </summary>
		public virtual void  close()
		{
			lock (mutex)
			{
				// A zero session also makes park dispose connections returned later instead of
				// keeping them.
				session = 0;
				foreach (ServicePoint.Connection connection in idle)
					connection.dispose();
				idle.Clear();
			}
		}
		private void schedule()
		{
			// C# locks are reentrant, so this works when limit, request or park call in while
			// already holding mutex.
			lock (mutex)
			{
				// Each call starts at most one worker; more start on later park calls.
				if (queue.Count == 0 || active.size() >= connectionLimit)
					return ;
				ServicePoint.Worker worker = (ServicePoint.Worker) queue[0];
				queue.RemoveAt(0);
				active.add(worker);
				if (idle.Count == 0)
				{
					try
					{
						// The native connect runs while mutex is held, so other callers wait for
						// it.
						worker.connection = new ServicePoint.Connection(session, context);
					}
					catch (java.io.IOException e)
					{
						// The worker is still executed with a null connection, so its requestor
						// sees the failure through error or partialRead, and its park frees the
						// slot.
						worker.failure = e;
						lornevia.util.Logger.getLogger(java.lang.Class.FromType(this.GetType())).error(e);
					}
				}
				else
				{
					worker.connection = (ServicePoint.Connection) idle[0];
                    idle.RemoveAt(0);
                }
				executor.execute(worker);
			}
		}
		private void  park(ServicePoint.Worker worker)
		{
			ServicePoint sp = this;
			lock (this.mutex)
			{
				active.remove(worker);
				ServicePoint.Connection connection = worker.connection;
				// The connection is kept only while active plus idle stays under the limit and the
				// point is open, and it is stamped so purge can time it out. Otherwise it is closed.
				if (active.size() + idle.Count < limit())
				{
					if (connection != null && session == 0)
						connection.dispose();
					else if (connection != null)
					{
          				connection.timestamp = java.lang.System.currentTimeMillis();
						idle.Add(connection);
					}
					// The next queued worker is started only in this branch.
					sp.schedule();
				}
				else if (connection != null)
					connection.dispose();
			}
		}
		public class Connection
		{
			public long handle;
			public long timestamp;
			/// <exception cref="java.io.IOException">Thrown
			/// </exception>
			public Connection(long session, ServicePoint.Context context)
			{
				// context.user is split on spaces into name and password, and a missing part
				// becomes empty. A single word gives that word and an empty password.
				System.String[] user = lornevia.util.Platform.split(context.user, new char[]{' '}, true);
				if (user.Length == 0)
					user = new System.String[]{"", ""};
				else if (user.Length == 1)
					user = new System.String[]{user[0], ""};
				handle = lornevia.net.http.ServicePoint.niconnect(session, context.host, context.port, user[0], user[1]);
				if (handle == 0)
				{
					throw new java.io.IOException(lornevia.net.http.ServicePoint.nierror());
				}
			}
			public virtual void  dispose()
			{
				// Zeroing the handle makes a second dispose do nothing.
				if (handle != 0)
				{
					lornevia.net.http.ServicePoint.nidispose(handle);
					handle = 0;
				}
			}
		}
		/// <summary>
		/// Key for service points in the cache, so URLs with the same host, port and user info
		/// share one pool.
		/// </summary>
		public class Context
		{
			public readonly System.String host;
			public readonly int port;
			public readonly System.String user;
			private int hash;
			public Context(URL url)
			{
				host = url.getHost();
				port = url.getPort();
				user = lornevia.util.Platform.Net.getUserInfo(url);
				if (user == null)
					user = "";
				// The hash combines host, port and user with multiplier 37. Equals checks it first
				// as a quick reject, then compares port, host and user.
				hash = ((629 + System.Convert.ToInt32(host.GetHashCode())) * 37 + port) * 37 + (user == null?0:System.Convert.ToInt32(user.GetHashCode()));
			}
			public override int GetHashCode()
			{
				return hash;
			}
			public override bool Equals(System.Object obj)
			{
				return obj is ServicePoint.Context && hash == ((ServicePoint.Context) obj).GetHashCode() && port == ((ServicePoint.Context) obj).port && System.Convert.ToInt32(object.ReferenceEquals(host, ((ServicePoint.Context) obj).host)?1:(host == null?0:((object)host).Equals(((ServicePoint.Context) obj).host)?1:0)) != 0 && System.Convert.ToInt32(object.ReferenceEquals(user, ((ServicePoint.Context) obj).user)?1:(user == null?0:((object)user).Equals(((ServicePoint.Context) obj).user)?1:0)) != 0;
			}
		}
		/// <summary>
		/// What a worker offers its requestor: the owning point, the state passed to request, any
		/// connection failure, and ranged reads on the worker's connection.
		/// </summary>
		public interface Relay
		{
			ServicePoint servicePoint();
			System.Object state();
			java.io.IOException error();
			/// <exception cref="java.io.IOException">Thrown
			/// </exception>
			int partialRead(System.String path, int offset, int length, ByteBuffer dst, int[] total);
		}
		public interface Requestor
		{
			/// <summary>
			/// Runs on an executor thread, and the relay's connection goes back to the pool when
			/// proceed returns or throws.
			/// </summary>
			void  proceed(Relay relay);
		}
	}
}

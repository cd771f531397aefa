/*
 * Keeps one ServicePoint per host, port and user context, and all of them share a single native
 * session opened in the constructor. Points are created lazily under the map lock, using the
 * cache's current limit and idle timeout. A purger posted to the Postmaster regularly asks every
 * point to drop its expired idle connections. close cancels that task, runs a last purge, closes
 * each point and disposes the session, and servicePoint then throws.
 */
using System;
namespace lornevia.net.http
{
	using lornevia.util;
	using lornevia.core;
	using lornevia.toolkit;
	using java.util;
	using java.util.concurrent;
	using java.net;
	
	public class ServicePointCache
	{
		public class Purger : java.lang.Runnable
		{
			public virtual void  run()
			{
				// The map lock is held for the whole sweep, so no point is added while purging.
				lock (enclosingInstance.context2point)
				{
					java.util.Iterator iterator = enclosingInstance.context2point.values().iterator();
					while (iterator.hasNext())
					{
						((ServicePoint) iterator.next()).purge();
					}
				}
			}
			public Purger(ServicePointCache enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(ServicePointCache enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private ServicePointCache enclosingInstance;
		}
		private long session;
		private readonly HashMap context2point = new HashMap();
		private java.util.concurrent.Executor taskExecutor;
		/// <summary>
		/// Delay and period, in milliseconds, passed to the Postmaster for the purge task.
		/// </summary>
		private int pace = 5000;
		private TimerTask task;
		private readonly java.lang.Runnable purger;
		private int connectionLimit = 2;
		private int timeout = 30000;
		/// <exception cref="java.io.IOException">Thrown
		/// </exception>
		public ServicePointCache(Executor executor)
		{
			{
				purger = new Purger(this);
			}
			// A null executor falls back to Platform.executor().
			this.taskExecutor = (executor == null)?Platform.executor():executor;
			session = ServicePoint.niopen();
			// A zero handle means the native session could not be opened, and the purge task is
			// then never posted.
			if (session == 0)
			{
				throw new java.io.IOException(ServicePoint.nierror());
			}
			Postmaster postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
			task = postmaster.post(purger, pace, pace);
		}
		public virtual ServicePoint servicePoint(URL url)
		{
			return servicePoint(new ServicePoint.Context(url));
		}
		public virtual ServicePoint servicePoint(ServicePoint.Context context)
		{
			ServicePoint point;
			lock (context2point)
			{
				if (session == 0)
					throw new java.lang.IllegalStateException("session is closed");
				point = (ServicePoint) context2point.get(context);
				if (point == null)
				{
					point = new ServicePoint(session, context, taskExecutor);
					// Settings are copied only when a point is created, so later limit or
					// idleTimeout calls on the cache affect new points only.
					point.limit(connectionLimit);
					point.idleTimeout(timeout);
					context2point.put(context, point);
				}
			}
			return point;
		}
		public virtual Executor executor()
		{
			return taskExecutor;
		}
		public virtual void  close()
		{
			lock (context2point)
			{
				// A second close finds session 0 and does nothing.
				if (session != 0)
				{
					// The timer is cancelled and a final purge runs before the session is
					// disposed, so no scheduled purge runs against a dead session; every
					// service point then closes its connections.
					task.cancel();
					purger.run();
					java.util.Iterator iterator = context2point.values().iterator();
					while (iterator.hasNext())
						((ServicePoint) iterator.next()).close();
					ServicePoint.nidispose(session);
					session = 0;
				}
			}
		}
		public virtual int limit()
		{
			return connectionLimit;
		}
		public virtual void  limit(int value)
		{
			// Not clamped here; ServicePoint.limit clamps the value to 1..64 when it is applied.
			connectionLimit = value;
		}
		public virtual int idleTimeout()
		{
			return timeout;
		}
		public virtual void  idleTimeout(int msec)
		{
			timeout = System.Math.Max(3000, msec);
		}
	}
}

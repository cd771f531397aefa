/*
 * Runs a background loader that reads image bulks one at a time from two queues: a fast queue
 * filled by express, taken first in arrival order, and a slow queue filled by queue inside a
 * beginUpdate/endUpdate bracket and sorted by the current Order when the last bracket closes. The
 * loader thread picks a node, reads its bulk, and posts merging to the postmaster; merging binds
 * the bulk, and either parks at once or waits for a transfer call that runs a worker on the loader
 * thread before parking. Parking clears the running bulk, wakes the loader for the next node and
 * tells every listener which host finished. The mutex guards the queues, the update count, the
 * pending action and the running bulk.
 */
namespace lornevia.data
{
	
	using java.util;
	using java.lang;
	using System = global::System;
	using lornevia.data.model;
	using imaging = lornevia.imaging;
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.cor;
	using System;
	using System.Runtime.CompilerServices;
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AtomicUpdateable;")]
	public abstract class AbstractLoadMaster:lornevia.util.AtomicUpdateable
	{
		/// <summary>
		/// Read from preferences in the constructor, default false; AbstractBulk.shouldImport
		/// reports true only when this is set and shouldStream is not.
		/// </summary>
		[JavaFlags(4)]
		public bool shouldImport;
		
		/// <summary>
		/// Preference-backed, default true; while it stays true, AbstractBulk.shouldImport is false
		/// whatever shouldImport holds.
		/// </summary>
		[JavaFlags(4)]
		public bool shouldStream;
		
		[JavaFlags(20)]
		public readonly lornevia.data.model.DataSetDefinition defFrame;
		
		[JavaFlags(20)]
		public readonly DataTransformer cluster;
		
		[JavaFlags(20)]
		public readonly lornevia.imaging.ImagingContext context;
		
		/// <summary>
		/// Nodes given through queue; re-sorted with the current Order only when the outermost
		/// update ends, and the loader takes them from index 0.
		/// </summary>
		[JavaFlags(20)]
		public readonly ArrayList slowQueue;
		
		/// <summary>
		/// Nodes given through express; the loader drains this queue from the front before it
		/// touches the slow queue.
		/// </summary>
		[JavaFlags(20)]
		public readonly LinkedList fastQueue;
		
		/// <summary>
		/// Current sort order for the slow queue; null leaves the slow queue in insertion order.
		/// </summary>
		private Order de;
		
		/// <summary>
		/// Lock and wait/notify monitor shared by the loader thread and every caller that changes
		/// the queues, the update count, action or running.
		/// </summary>
		[JavaFlags(20)]
		public readonly System.Object mutex;
		
		/// <summary>
		/// Next task for the loader thread (reading or transfering); each task clears it as its
		/// first step, so a new action set during the task is not lost.
		/// </summary>
		[JavaFlags(66)]
		private volatile Runnable action;
		
		/// <summary>
		/// Bulk being read, merged or transferred; while it is non-null the loader starts no other
		/// read, and only ParkingTask sets it back to null.
		/// </summary>
		[JavaFlags(66)]
		private volatile AbstractBulk running;
		
		private readonly ArrayList listeners;
		
		private Thread thread;
		
		/// <summary>
		/// Nesting depth of open updates; queue requires it above zero and the loader stays idle
		/// while it is above zero.
		/// </summary>
		[JavaFlags(66)]
		private volatile int updating;
		
		private readonly Runnable runner;
		
		private readonly Runnable reading;
		
		private readonly Runnable merging;
		
		/// <summary>
		/// Worker handed to transfer for the running bulk, run once by TransferringTask and then
		/// cleared.
		/// </summary>
		private Runnable transferee;
		
		private readonly Runnable transfering;
		
		private readonly Runnable parking;
		
		[JavaFlags(20)]
		public readonly lornevia.toolkit.Postmaster postmaster;
		
		[JavaFlags(4)]
		public TransferSynchronizer proxy;
		
		public AbstractLoadMaster(DataTransformer cluster):this(cluster, null)
		{
		}
		
		public abstract DeferredBulk newBulk(DataNode host);
		
		public AbstractLoadMaster(DataTransformer cluster, lornevia.imaging.ImagingContext context)
		{
			// Both flags are read once per instance, so a later preference change does not reach a
			// loader already built.
			shouldImport = lornevia.util.Preference.getBoolean(Class.FromType(typeof(AbstractLoadMaster)), "LoadMaster.import", false);
			shouldStream = lornevia.util.Preference.getBoolean(Class.FromType(typeof(AbstractLoadMaster)), "LoadMaster.stream", true);
			defFrame = lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);
			listeners = new ArrayList();
			runner = new RunnerTask(this);
			reading = new ReadingTask(this);
			merging = new MergingTask(this);
			transfering = new TransferringTask(this);
			parking = new ParkingTask(this);
			postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");
			proxy = new ProxySynchronizer(this);
			this.cluster = cluster;
			// A null context falls back to the one bound under "#ImagingContext".
			this.context = context == null?(lornevia.imaging.ImagingContext) lornevia.core.ContextBroker.bindToObject("#ImagingContext"):context;
			this.context.get("#Toolkit");
			slowQueue = new ArrayList();
			fastQueue = new LinkedList();
			mutex = new System.Object();
		}
		
		/// <summary>
		/// Synchronized so two callers cannot both see no live thread and start two loaders; a
		/// thread that has died is replaced.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  start(int priority)
		{
			if (thread == null || !thread.isAlive())
			{
				thread = new Thread(runner, ObjectImpl.getClass(this).getName());
				// Daemon, so the loader does not keep the process alive by itself.
				thread.setDaemon(true);
				thread.setPriority(priority);
				thread.start();
			}
		}
		
		public virtual void  beginUpdate()
		{
			lock (mutex)
			{
				updating++;
			}
		}
		
		/// <summary>
		/// Throws when no update is open; only the call that brings the count back to zero sorts
		/// and wakes the loader, so nested updates are sorted once.
		/// </summary>
		public virtual void  endUpdate()
		{
			lock (mutex)
			{
				if (updating == 0)
				{
					throw new IllegalStateException();
				}
				if ((updating = updating - 1) == 0)
				{
					if (de != null)
					{
						Collections.sort(slowQueue, de);
					}
					ObjectImpl.notify(mutex);
				}
			}
		}
		
		/// <summary>
		/// Setting the same instance again does nothing; a new order is applied inside an update so
		/// the slow queue is re-sorted at once, or when an enclosing update ends.
		/// </summary>
		public virtual void  order(Order order)
		{
			if (de == order)
			{
				return ;
			}
			beginUpdate();
			de = order;
			endUpdate();
		}
		
		public virtual Order order()
		{
			return de;
		}
		
		/// <summary>
		/// Must be called inside beginUpdate/endUpdate, else IllegalStateException; a sequence that
		/// is also a Listener is registered before its members are queued.
		/// </summary>
		public virtual void  queue(ImageSequence sequence)
		{
			lock (mutex)
			{
				if (updating == 0)
				{
					throw new IllegalStateException();
				}
				if (sequence is Listener)
				{
					addListener((Listener) sequence);
				}
				slowQueue.addAll(sequence.members());
			}
		}
		
		/// <summary>
		/// Wakes the loader without needing an open update, but the loader still waits while an
		/// update is open or another bulk is running.
		/// </summary>
		public virtual void  express(DataNode node)
		{
			lock (mutex)
			{
				fastQueue.add(node);
				ObjectImpl.notify(mutex);
			}
		}

		/// <summary>
		/// Null listeners are ignored; a listener added twice is stored twice and notified twice.
		/// </summary>
		public virtual void addListener(Listener listener)
		{
			if (listener != null)
			{
				listeners.add(listener);
			}
		}
		
		public virtual void  removeListener(Listener listener)
		{
			listeners.remove(listener);
		}
		
		/// <summary>
		/// Passes each listener the bulk's host, or null when the bulk is null.
		/// </summary>
		private void  notify(AbstractBulk bulk)
		{
			for (int i = 0; i < listeners.size(); i++)
			{
				Listener listener = (Listener) listeners.get(i);
				listener.loaded(bulk == null?null:bulk.host);
			}
		}
		
		/// <summary>
		/// Prefers the bulk at the tag held in pixelBulk and falls back to the second tag; returns
		/// null when the node has neither, which makes the loader skip the node.
		/// </summary>
		private AbstractBulk bulk(DataNode node)
		{
			DataSet ds = node;
			lornevia.data.model.Bulk pixelBulk = ds.getBulkAt(0x7FE00010, 0, null);
			return (AbstractBulk)(pixelBulk == null ? ds.getBulkAt(0x2001107D, 0, null) : pixelBulk);
		}
		
		/// <summary>
		/// For the running bulk, a null worker parks straight away on the caller's thread, and a
		/// non-null worker is handed to the loader thread, which parks after running it; for any
		/// other bulk the worker runs inline on the caller's thread after an error is logged.
		/// </summary>
		[JavaFlags(4)]
		public virtual void  transfer(DeferredBulk bulk, Runnable worker)
		{
			if (bulk == running)
			{
				transferee = worker;
				if (worker == null)
				{
					parking.run();
				}
				else
				{
					lock (mutex)
					{
						action = transfering;
						ObjectImpl.notify(mutex);
					}
				}
			}
			else
			{
				lornevia.util.Logger.getLogger(ObjectImpl.getClass(this)).error(System.Convert.ToString("spurious transfer"));
				if (worker != null)
				{
					worker.run();
				}
			}
		}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
		
		[JavaInterface]
		[JavaFlags(1545)]
		public interface Listener
		{
			void  loaded(DataNode image);
		}
		
		[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		public class RunnerTask : Runnable
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// The loader thread: runs each action set for it (a read, a transfer) and, when no bulk
			/// is running and no update is open, starts reading the next unread bulk, the fast queue
			/// before the (sorted) slow queue.
			/// </summary>
			public virtual void  run()
			{
				while (true)
				{
					Runnable job;
					lock (enclInstance.mutex)
					{
						// Sleeps until an action is pending, or until nothing is running, no
						// update is open and a queue holds a node; a pending action is run even
						// while a bulk is running or an update is open.
						while (enclInstance.action == null && (enclInstance.running != null || enclInstance.updating > 0 || (enclInstance.fastQueue.isEmpty() && enclInstance.slowQueue.isEmpty())))
						{
							ObjectImpl.wait(enclInstance.mutex);
						}
						if (enclInstance.action == null)
						{
							DataNode node = (DataNode) (enclInstance.fastQueue.isEmpty()?enclInstance.slowQueue.remove(0):enclInstance.fastQueue.removeFirst());
							AbstractBulk next = enclInstance.bulk(node);
							// Nodes with no bulk, or whose bulk is already read, are dropped
							// without leaving the idle state, so the loop moves on to the next
							// node.
							if (next == null || next.isReadDone())
							{
								continue;
							}
							enclInstance.running = next;
							enclInstance.action = enclInstance.reading;
						}
						job = enclInstance.action;
					}
					// Runs outside the lock so callers of queue, express and transfer are not
					// blocked while a bulk is read or a worker runs.
					job.run();
				}
			}
			public RunnerTask(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		public class ReadingTask : Runnable
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// Reads the running bulk on the loader thread; merging follows on the dispatch thread.
			/// A failed read is logged and the bulk is merged as it stands.
			/// </summary>
			public virtual void  run()
			{
				enclInstance.action = null;
				try
				{
					enclInstance.running.read();
				}
				catch (System.Exception e)
				{
					lornevia.util.Logger.getLogger(ObjectImpl.getClass(enclInstance)).error("cannot read " + enclInstance.running.getFileName() + " (" + ThrowableWrapper.wrapThrowable(e) + ")");
				}
				enclInstance.postmaster.post(enclInstance.merging);
			}
			public ReadingTask(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		public class MergingTask : Runnable
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// Runs where ReadingTask posted it; applies recorded proxy changes, completes the bulk
			/// if needed, then binds it, and parks when bind starts no load.
			/// </summary>
			public virtual void  run()
			{
				enclInstance.running.merge();
				if (!enclInstance.running.isCompleted())
				{
					enclInstance.running.complete();
				}
				// When bind returns true a load has begun and the bulk stays running; parking is
				// then left to a later transfer call.
				if (!enclInstance.running.bind())
				{
					enclInstance.parking.run();
				}
			}
			public MergingTask(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		[InnerAttribute][JavaFlags(32)]
		public class ProxySynchronizer : TransferSynchronizer
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// Does nothing, so completing the shared proxy has no effect of its own.
			/// </summary>
			[JavaFlags(4)]
			public override void  complete()
			{
			}
			public ProxySynchronizer(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Comparator for the slow queue that reads a rank stored on each node as an aspect;
		/// subclasses set ranks through assign.
		/// </summary>
		[JavaInterfaces("2;lornevia/data/model/Context;java/util/Comparator;")]
		[JavaFlags(1065)]
		public abstract class Order : lornevia.data.model.Context, java.util.Comparator
		{
			[JavaFlags(8)]
			public static int Rank;
			
			/// <summary>
			/// Key under which ranks are stored; the no-argument constructor uses the order itself,
			/// and the other shares the ranks of the order it is given.
			/// </summary>
			[JavaFlags(20)]
			public readonly Order outer;
			
			public abstract void  assign(ImageSequence sequence);
			
			[JavaFlags(4)]
			public Order()
			{
				outer = this;
			}
			
			[JavaFlags(4)]
			public Order(Order outer)
			{
				this.outer = outer;
			}

			/// <summary>
			/// Higher rank sorts first: ranks 5 and 2 give 2 - 5 = -3, so the rank-5 node comes
			/// before the rank-2 node.
			/// </summary>
			public virtual int compare(System.Object o1, System.Object o2)
			{
				return rank(o2) - rank(o1);
			}
			
			/// <summary>
			/// A node with no stored rank counts as 0, so it sorts after positive ranks and before
			/// negative ones.
			/// </summary>
			public virtual int rank(System.Object o)
			{
				DataNode node = (DataNode) o;
				System.Object value = node.getAspect(outer, Rank);
				return value == null?0:((Integer) value).intValue();
			}
			
			[JavaFlags(17)]
			public void  assign(DataNode node, int rank)
			{
                node.setAspect(outer, Rank, new Integer(rank));
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>
		/// Deferred bulk of one host node, read by the loader and then handed to an imaging owner;
		/// completion and waiting come from AbstractAsyncResult.
		/// </summary>
		[InnerAttribute][JavaInterfaces("2;lornevia/data/DeferredBulk;lornevia/imaging/BulkEngager;")]
		[JavaFlags(1060)]
		public abstract class AbstractBulk:lornevia.util.AbstractAsyncResult, DeferredBulk, lornevia.imaging.BulkEngager
		{
			[JavaFlags(2)]
			public DataNode host;
			
			/// <summary>
			/// Owner set by engage and cleared by disengage; bind reconfigures it and loads it.
			/// </summary>
			[JavaFlags(66)]
			private volatile MemoryBulk aspect;
			
			/// <summary>
			/// Set by the first bind after an engage so later binds do no second reconfigure or
			/// load; disengage resets it.
			/// </summary>
			[JavaFlags(66)]
			private volatile bool transferred;
			
			[JavaFlags(66)]
			public volatile bool active;
			
			/// <summary>
			/// Result of the read; non-null means the read is done and is what state returns once
			/// completed.
			/// </summary>
			[JavaFlags(68)]
			public volatile EncodedBulk inner;

			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			
			[JavaThrownExceptions("1;java/io/IOException;")]
			[JavaFlags(1028)]
			public abstract void  read();
			
			[JavaFlags(1028)]
			public abstract bool isFastP10();
			
			public AbstractBulk(AbstractLoadMaster enclInstance, DataNode host)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
				this.host = host;
				this.active = true;
			}
			
			[JavaFlags(4)]
			public virtual DataNode getHost()
			{
				return host;
			}
			
			/// <summary>
			/// Uses the reference stored on the host when there is one: a file path for
			/// APPLICATION_DICOM references, the referenced data URI otherwise; with no reference,
			/// a host named as the frame type reads the path from its parent, any other host from
			/// itself, and the default is an empty string.
			/// </summary>
			public virtual System.String getFileName()
			{
				System.String uri = host.getStringAt(0x20075082, 0, null);
				System.String filePath;
				if (uri != null)
				{
					DataReference reference = DataReference.parse(uri);
					if (reference.getType() == DataReference.Type.APPLICATION_DICOM)
					{
						filePath = reference.getFilePath();
					}
					else
					{
						filePath = reference.getReferencedDataUri();
					}
				}
				else
				{
					DataNode node = (!StringImpl.equals(lornevia.data.dicom.Dicom.Frame, host.name()))? host : this.host.getParent();
					filePath = node.getStringAt(0x65092002, 0, "");
				}
				return filePath;
			}
			
			public virtual System.String getTransferSyntax()
			{
				// Returns a fixed placeholder string until a read has set inner.
				return (inner == null)?"0.0.0.0.0.0.0":inner.getTransferSyntax();
			}
			
			public virtual bool isReadDone()
			{
				return inner != null;
			}
			
			public virtual bool shouldImport()
			{
				return enclInstance.shouldImport && !enclInstance.shouldStream ;
			}
			
			public virtual bool shouldStream()
			{
				return enclInstance.shouldStream;
			}
			
			public override System.Object identity()
			{
				return host;
			}
			
			/// <summary>
			/// Returns true only when this call started a load, and false when a load was already
			/// done, the owner already loaded, or the bulk already transferred since the last
			/// engage.
			/// </summary>
			public virtual bool bind()
			{
				if (aspect == null)
				{
					enclInstance.context.bind(host);
				}
				bool result;
				if (transferred)
				{
					result = false;
				}
				else
				{
					transferred = true;
					((lornevia.imaging.BulkEngager.Reconfigurable) aspect).reconfigure();
					if (aspect.isLoaded())
					{
						result = false;
					}
					else
					{
						aspect.load();
						result = true;
					}
				}
				return result;
			}
			
			/// <summary>
			/// Stores the owner and asks for the bulk, which queues the host for an express read
			/// when it is not read yet.
			/// </summary>
			public virtual void  engage(lornevia.imaging.BulkEngager.Reconfigurable owner)
			{
				this.aspect = (MemoryBulk) owner;
				provide();
			}
			
			/// <summary>
			/// Express requests always reach the load master from the dispatch thread: directly
			/// when already on it, else through a posted ExpressTask; returns this whether or not a
			/// read was requested.
			/// </summary>
			public virtual lornevia.util.AsyncResult provide()
			{
				if (!isReadDone())
				{
					if (enclInstance.postmaster.isDispatchThread())
					{
						enclInstance.express(host);
					}
					else
					{
						enclInstance.postmaster.post(new ExpressTask(this));
					}
				}
				return this;
			}
			
			[JavaFlags(4)]
			public override void  complete()
			{
				base.complete();
			}
			
			/// <summary>
			/// Clearing both fields lets the next engage and bind reconfigure and load again.
			/// </summary>
			public virtual void  disengage()
			{
				aspect = null;
				transferred = false;
			}
			
			public virtual void  transfer(Runnable job)
			{
				enclInstance.transfer(this, job);
			}
			
			public virtual bool isActive()
			{
				return active;
			}
			
			/// <summary>
			/// Plays recorded proxy changes back onto the cluster and resets the proxy, but only
			/// for bulks that are not fast P10 and only when the proxy holds anything.
			/// </summary>
			public virtual void  merge()
			{
				if (!isFastP10() && !enclInstance.proxy.isEmpty())
				{
					enclInstance.proxy.playback(enclInstance.cluster);
					enclInstance.proxy.reset();
				}
			}
			
			/// <summary>
			/// Null until the bulk is completed, then the read result.
			/// </summary>
			public override System.Object state()
			{
				return !isCompleted()?null:inner;
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			
			[JavaFlags(32)]
			[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")]
			public class ExpressTask : Runnable
			{
				[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private AbstractBulk enclInstance;
				/// <summary>
				/// Runs on the dispatch thread as posted by provide.
				/// </summary>
				public virtual void  run()
				{
					enclInstance.enclInstance.express(enclInstance.host);
				}
				public ExpressTask(AbstractBulk enclInstance)
				{
					this.enclInstance = enclInstance;
					if (enclInstance == null)
					{
						ObjectImpl.getClass(enclInstance);
					}
				}
				[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
				[JavaFlags(4227077)]
				public virtual System.Object MemberwiseClone()
				{
					ObjectImpl.clone(this);
					return base.MemberwiseClone();
				}
				[JavaFlags(4227073)]
				public override System.String ToString()
				{
					return ObjectImpl.jloToString(this);
				}
			}
		}

		[JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class TransferringTask : Runnable
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// Runs the stored worker on the loader thread, then posts parking so that running is
			/// cleared and listeners are told on the postmaster's thread.
			/// </summary>
			public virtual void  run()
			{
				enclInstance.action = null;
				enclInstance.transferee.run();
				enclInstance.transferee = null;
				enclInstance.postmaster.post(enclInstance.parking);
			}
			public TransferringTask(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[JavaInterfaces("1;java/lang/Runnable;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class ParkingTask : Runnable
		{
			[JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private AbstractLoadMaster enclInstance;
			/// <summary>
			/// Copies running before clearing it so listeners can still be told about the finished
			/// bulk; the clear and notify happen under the lock so the waiting loader can start the
			/// next node.
			/// </summary>
			public virtual void  run()
			{
				AbstractBulk running = enclInstance.running;
				lock (enclInstance.mutex)
				{
					enclInstance.running = null;
					ObjectImpl.notify(enclInstance.mutex);
				}
				if (running != null)
				{
					// Marks the bulk inactive and notifies listeners outside the lock, so a
					// listener that queues or expresses more nodes does not run while the lock is
					// held.
					running.active = false;
					enclInstance.notify(running);
				}
			}
			public ParkingTask(AbstractLoadMaster enclInstance)
			{
				this.enclInstance = enclInstance;
				if (enclInstance == null)
				{
					ObjectImpl.getClass(enclInstance);
				}
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}

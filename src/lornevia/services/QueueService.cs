/*
 * Runs message workers through a bounded first-in, first-out queue whose head entries are the ones
 * already posted to the service context. charge appends a worker, and runNext posts waiting
 * entries until capacity() of them are out. discharge removes a worker and, if it was in the
 * running head, frees its slot for the next one. A Worker answers its request through its own
 * Service.Sender and then leaves the queue, and its Disposer drops the cache entry once the sender
 * has run. postpone takes a worker off the queue, and its Charger appends it again after the
 * worker's delay.
 */
using System;
using java.lang;
using java.util;
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.util;

namespace lornevia.services
{
	public abstract class QueueService : Service
    {
        [com.ms.vjsharp.cor.JavaFlags(20)]
		 public readonly Hashtable cache = new Hashtable();

		 /// <summary>
		 /// Pending workers in arrival order: the first running entries have been posted to the
		 /// context, and the rest wait. Every read and change happens under a lock on this list.
		 /// </summary>
		 private readonly LinkedList queue = new LinkedList();
		 /// <summary>
		 /// Number of head entries posted and not yet discharged. It never exceeds the queue size,
		 /// because runNext stops at queue.size() and discharge decrements only when the removed
		 /// index lay below it.
		 /// </summary>
		 private int running = 0;

		 [com.ms.vjsharp.cor.JavaFlags(1028)]
		public abstract QueueService.Worker newWorker(
			Bus.Address address, DataSet message);

		public QueueService(ServiceContext context, DataSet config) :
		    base(context, config)
		{
		}

		 /// <summary>
		 /// Reads the capacity property, passing 3 as the default; a value of zero or less means
		 /// runNext posts nothing.
		 /// </summary>
		 public virtual int capacity()
         {
             int count = this.config.property(Model.capacity, 3);

             return count;
         }


		 [com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void charge(
			QueueService.Worker worker)
         {
           // The duplicate check, the append and the scheduling all run under one queue lock, and
           // runNext re-enters the same lock.
           lock (queue) {
               // contains compares by the workers' own equality, so an equal worker that is
               // already waiting or running makes this call do nothing.
               if (queue.contains(worker)) {
                   // Ignore duplicate workers
                   return;
               }

               // Add the workitem to the queue tail
		       queue.addLast(worker);

               // Workitem may be scheduled to run
               this.runNext();
           }
         }
		 [com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void discharge(
			QueueService.Worker worker)
         {
             // QueueWorkers are not necessarily dequeued
           lock (queue) {
               // Example with capacity 3, queue [A,B,C,D] and running 3: discharging B (index 1)
               // leaves [A,C,D] with running 2, and runNext then posts D at index 2 and brings
               // running back to 3. Discharging D (index 3) would only shorten the waiting tail.
               int index = queue.indexOf(worker);

               // A worker that was already discharged, or never charged, is ignored, so repeated
               // calls do nothing.
               if (index < 0) {
                   // Not found on queue
                   return;
               }

               // Remove worker from the queue
               queue.remove(index);

               if (index < running) {
                  // Worker was running when discharged
                  this.running--;
                  this.runNext();
               }
           }
         }

		 [com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void runNext()
         {
             QueueService.Worker worker;

           lock (queue) {
               // Check to see if capacity was exceeded
               while (this.running < this.capacity() &&
                      this.running < queue.size())
               {
                   // Schedule the next worker item to run
		           worker = (QueueService.Worker)queue.get(this.running);
                   // Posting always starts at index running, so each waiting worker is posted once
                   // and in arrival order; the loop stops at whichever of capacity or queue length
                   // is reached first.
                   context.post(worker);
                   this.running++;
               }
           }
         }
		 /// <summary>
		 /// Takes the worker off the queue, which does nothing if it is already gone, and then
		 /// removes its cache entry; returns the removed value, or null when nothing was stored
		 /// under its refid.
		 /// </summary>
		 [com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual QueueService.Worker dispose(QueueService.Worker worker)
         {
             // Remove the worker from the current queue
             this.discharge(worker);

             // Remove the cached reference
             QueueService.Worker previous =
                        (QueueService.Worker)this.cache.remove(worker.refid());

             // Return the previous reference
             return previous;
         }
		///<summary>
		///A queued worker.
		///<para>
		///The system requires that messages are not duplicated in a queue.
		///Thus the subclasses must provide suitable equivalence comparison
		///methods.
		///</para>
		///</summary>
		 [com.ms.vjsharp.cor.JavaInterfaces(
			"2;java/lang/Runnable;lornevia/services/Disposable;")]
		 [com.ms.vjsharp.cor.JavaFlags(1065)]
		public abstract class Worker: Runnable, Disposable
          {
             /// <summary>
             /// Backoff bounds in milliseconds for pause: a 5 s start and a 30 min ceiling.
             /// </summary>
             public const int minDelay = 5000;
             public const int maxDelay = 1800000;

             [com.ms.vjsharp.cor.JavaFlags(20)]
		       public readonly QueueService owner;
             [com.ms.vjsharp.cor.JavaFlags(20)]
		       public readonly Bus.Address address;
             [com.ms.vjsharp.cor.JavaFlags(20)]
		       public readonly DataSet message;
             [com.ms.vjsharp.cor.JavaFlags(20)]
		       public readonly Service.Sender sender;

             /// <summary>
             /// Delay in milliseconds used by postpone. It starts at 0 and changes only through
             /// delay(int) and prolong.
             /// </summary>
             int pause = 0;
             /// <summary>
             /// disposer is anchored to the sender by complete, and charger is posted by postpone;
             /// both hold only this worker.
             /// </summary>
             public Runnable disposer, charger;

             ///<summary>
             ///Constructs the queued worker.
             ///</summary>
             [com.ms.vjsharp.cor.JavaFlags(4)]
		     public Worker(QueueService service,
                 Bus.Address address, DataSet message)
             {
                 disposer = new Worker.Disposer(this);
                 charger = new Worker.Charger(this);

                 this.owner = service;
                 this.address = address;
                 this.message = message;

                 // Each worker owns one Sender bound to its service and to the request's address;
                 // complete queues the reply on it.
                 this.sender = new Service.Sender(service, address);
             }

             public abstract void run();

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual ServiceContext context()
             {
                 ServiceContext context = this.owner.context;

                 return context;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual QueueService service()
             {
                 QueueService service = this.owner;

                 return service;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual Connection connection()
             {
                 Connection connection = this.context().connection(this.address);

                 return connection;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual int delay()
             {
                 int delay = this.pause;

                 return delay;
             }

             /// <summary>
             /// Only negative values fall back to minDelay; 0 and positive values are stored as
             /// given.
             /// </summary>
             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual void delay(int delay)
             {
                 // Set a new delay in milli-seconds or fall back to the minimum
                 this.pause = delay >= 0 ? delay : minDelay;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual void prolong()
             {
                 // Trace from 0: the first call sets 5000, and later calls give 7500, 11250, 16875
                 // and so on, with integer division dropping fractions, until the value is held at
                 // 1800000.
                 if (this.pause < minDelay) {
                     // Start of after a suitable duration
                     this.pause = minDelay;
                 } else {
                     // Adjust the delay by a factor of 1.5
                     this.pause = (3 * this.pause) / 2;

                     if (this.pause > maxDelay) {
                         this.pause = maxDelay;
                     }
                 }
             }

             /// <summary>
             /// The request's msgid serves both as the cache key and as the refid stamped on the
             /// reply.
             /// </summary>
             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual string refid()
             {
                 string refid = this.message.getStringAt(Message.msgid, 0);

                 return refid;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual string source()
             {
                 string source = this.message.getStringAt(Message.target, 0);

                 return source;
             }

             /// <summary>
             /// source() and target() read the request crosswise: target() returns the request's
             /// source, and complete addresses the reply to it.
             /// </summary>
             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual string target()
             {
                 string target = this.message.getStringAt(Packet.source, 0);

                 return target;
             }

             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual void complete(DataSet result )
             {
                 // Holding the sender's mutex means a concurrent Sender.run cannot flush the
                 // packet list or read the relay until the reply, the Complete packet and the
                 // disposer are all in place.
                 lock (this.sender.getMutex()) {
                     result.set(Message.refid, this.refid());

                     // Packets are queued in order: first the result addressed back to the
                     // requester, then a Complete packet that refers to the request's msgid.
                     this.sender.send(this.target(), result);
                     this.sender.complete(this.message);
                     // The disposer runs only after the sender has delivered both packets, and
                     // only then is the cache entry removed; the queue slot is freed at once by
                     // the discharge that follows.
                     this.sender.anchor(this.disposer);

                     // Remove this worker from the queue
                     this.owner.discharge(this);

                     // Disposer will be run after sender
                     this.context().post(this.sender);
                 }
             }

             public virtual void dispose()
             {
                 this.owner.dispose(this);
             }

             /// <summary>
             /// The worker leaves the queue and frees its slot, and the charger appends it again at
             /// the tail after delay() ms. Without an earlier prolong or delay(int) call, that
             /// delay is 0.
             /// </summary>
             [com.ms.vjsharp.cor.JavaFlags(4)]
             public virtual void postpone()
             {
                 // Remove item from the queue during the pause
                 this.owner.discharge(this);

                 // The charger will schedule the worker to resume later
                 this.context().post(this.charger, this.delay());
             }

             // Disposer after sending a response
             [com.ms.vjsharp.cor.InnerAttribute]
             [com.ms.vjsharp.cor.JavaFlags(32)]
             [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
             public class Disposer:Runnable
             {
                 [com.ms.vjsharp.cor.JavaFlags(32770)]
                 [System.ComponentModel.EditorBrowsable(
                      System.ComponentModel.EditorBrowsableState.Never)]
                 private Worker worker;
                public virtual  void  run()
                {
                    worker.dispose();
                }

                public Disposer(Worker worker)
                {
                    this.worker = worker;
                    if (((System.Object) worker) == null)
                        com.ms.vjsharp.lang.ObjectImpl.getClass(((System.Object) worker));
                }
            }

             // Resume a postponed service
             [com.ms.vjsharp.cor.JavaFlags(32)]
             [com.ms.vjsharp.cor.InnerAttribute]
             [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
             public class Charger:Runnable
             {
                 [com.ms.vjsharp.cor.JavaFlags(32770)]
                 [System.ComponentModel.EditorBrowsable(
                      System.ComponentModel.EditorBrowsableState.Never)]
                 private Worker worker;
                public virtual  void  run()
                {
                    // Re-adds the worker at the queue tail; charge ignores it if an equal worker
                    // is already queued.
                    worker.owner.charge(worker);
                }

                public Charger(Worker worker)
                {
                    this.worker = worker;
                    if (((System.Object) worker) == null)
                        com.ms.vjsharp.lang.ObjectImpl.getClass(((System.Object) worker));
                }
             }
         }
     }
}

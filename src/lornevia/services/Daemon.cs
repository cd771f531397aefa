using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.net;
using java.util;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.services.messaging;
using lornevia.services.utility;
using lornevia.util;

namespace lornevia.services
{
 /// <summary>
 /// A Service Container.
 /// </summary>
 public partial class Daemon:ServiceRunner, ServiceContext, Context
 {
       //--- Public entities -----------------------------------------
	   // Defaults for service management
	   public readonly int tagName;
       public readonly int tagClass;
       public readonly int tagPort;
       public readonly int tagService;

       // Foundation entities
       public readonly Logger logger;

       // The service repository
	   public DataSet config;

 //--- Private entities ----------------------------------------
	   // Connection management
	   ConnectionCache monitor = null;

       // Thread pool management
       SyncThreadPool threadPool = null;


 //--- Public methods ------------------------------------------
	   /// <summary>
	   /// Instantiate a non service mode Daemon.
	   /// </summary>
	   /// <param name="reader">
	   /// A file reader object pointing to the daemon configuration file, which
	   /// minimally should include a description of the other services handled
	   /// by this daemon object.</param>
	   /// <exception cref = "Exception">
	   /// if the configuration dataset cannot be read from the input file</exception>
	   public Daemon(Reader reader):this(reader, null)
		{
		}

	   /// <summary>
	   /// Instantiate a Daemon.
	   /// </summary>
	   /// <param name="reader">
	   /// A file reader object pointing to the daemon configuration file,which
	   /// minimally should include a description of the other services handled
	   /// by this daemon object.</param>
	   /// <param name="infospace">
	   /// the target infospace object representing the Daemon&#39;s infospace
	   /// view.</param>
	   /// <exception cref = "Exception">
	   /// if the configuration dataset cannot be read from the input file</exception>
	   public Daemon(Reader reader, Infospace infospace)
	   {
		   // The logger is keyed on the runtime class, so subclasses of Daemon log under their own
		   // class name.
		   logger = Logger.getLogger(ObjectImpl.getClass(this));

		   // Register the services context
		   ContextBroker.supersede("#Postmaster", this);

		   // With no infospace given, this Daemon builds and registers its own infospace and loads
		   // the DICOM dictionary into it. With one given, the infospace already registered with
		   // ContextBroker is used as it is. Either way, the configuration read below is parsed
		   // against ContextBroker.infospace().
		   if (infospace == null) {
			   // Setup the core context infospace
			   ContextBroker.supersede("#Dicom.Infospace",
						   new SynchronizedInfospace());

			   // Load the DICOM data dictionary
			   DcmInfoset.load(ContextBroker.infospace());
		   }

		   // Initialize the DICOM support layer
		   DicomAssociation.init();

		   // Load the configuration
		   config = DatasetReader.read(reader, ContextBroker.infospace());

		   // Initialize the default thread pool and a connection cache
		   threadPool = new SyncThreadPool(10, 5, this);
		   // The pool and the cache both take this Daemon as their context, so schedule() and
		   // subscribe()/connection() rely on them existing before post() runs at the end of the
		   // constructor.
		   monitor = new ConnectionCache(this);

		   // Configure the tag references
		   tagName = Bus.infoset.getAttributeDefinition("name").getTag();
		   // Tags are looked up by attribute name in the Bus infoset. These four names must stay
		   // in step with the names used in the configuration file.
		   tagClass = Bus.infoset.getAttributeDefinition("klass").getTag();
		   tagPort = Bus.infoset.getAttributeDefinition("port").getTag();
		   // configureServices, getService and removeService all find the service list under this
		   // tag. If the configuration has no attribute with it, they report nothing configured.
		   tagService = Bus.infoset.getAttributeDefinition("service")
						   .getTag();

		   // Like all services the Daemon continues its configuration at
		   // the first opportunity after the constructor returns.
		   post(new Configurer(this));
	   }

       ///<summary>
	   /// Complete the service setup and configure its dependent services
       ///</summary>
       public virtual void  setup()
      {
          // Runs on the thread that executes the queued Configurer, not inside the constructor.
          configureServices();
      }

	       ///<summary>
		   /// Update the facility state with respect to the configuration.
	       ///</summary>
		   /// <returns>true if state changed; false otherwise</returns>
	   public virtual bool configureServices()
	      {
		   SequenceAttribute serviceSeq;
		   DataSet dataSet;
		   Iterator seq;

		   // A configuration with no service sequence is treated as unchanged.
		   if ((serviceSeq = (SequenceAttribute)config.get(this.tagService))
				   == null) {
			   return false;
		   }

		   // Loop through each dataset and try to create a service
		   seq = serviceSeq.iterator();
		   // Entries are removed through the iterator while it walks the list. This keeps the walk
		   // valid and drops null entries as well as any dataset that addService rejects.
		   while (seq.hasNext()) {
			   dataSet = (DataSet)seq.next();
			   if (dataSet != null && addService(dataSet))
				   continue;

			   // Unable to add a service remove it from the configuration
			   seq.remove();
		   }

		   // True only when at least one service survived. For example, three entries with one
		   // rejected return true with two left. If all are rejected, the result is false and the
		   // sequence is left empty.
		   return (serviceSeq.size() > 0);
	      }


	       /// <summary>
	       /// Get a service reference.
	       /// </summary>
	       /// <param name="name">service name</param>
		   /// <returns>
		   /// Returns the reference or Null if this service does not exist.
		   /// The returned reference will be null it does not exist
	       /// </returns>
		   public virtual Service getService(string name)
	       {
	         SequenceAttribute serviceSeq;
	         DataSet  dataSet;
		     Iterator seq;

	         // Lookups and removals both hold the config lock, so a removal cannot change the
	         // sequence while it is being searched.
	         lock (this.config) {
				 // Enumerate the ports
				 if ((serviceSeq =
					   (SequenceAttribute) this.config.get(
					   this.tagService)) == null) {
					 return null;
				 }

				 // Loop through each dataset looking for a matching name
				 seq = serviceSeq.iterator();
				 while (seq.hasNext()) {
					 dataSet = (DataSet) seq.next();
					 // A dataset without a name yields null here and never matches. A null name
					 // argument throws at this call and is not treated as "not found".
					 if (!name.Equals(
							 dataSet.getStringAt(this.tagName, 0, null))) {
						 // Name does not match
						 continue;
					 }

					 // Return the live Service
					 return (Service) dataSet.aspects(this).get(1074221059);
				 }
	         }

             // Service not found
             return null;
	      }

	       /// <summary>
	       /// Unload (detach) the service, removing it from the state.
	       /// <para>
	       /// This method is a system level operation only and should never be
	       /// used through a virtual service context.
	       /// </para>
	       /// </summary>
	       /// <param name="name">
	       /// Service name.</param>
		   /// <returns>
		   /// Returns the DataSet associated with the object deleted or
		   /// Null if this service does not exist.
	       /// </returns>
		   public virtual DataSet removeService(string name)
	       {
		     SequenceAttribute serviceSeq;
			 DataSet dataSet;
			 Iterator seq;

	         // Holds the same lock as getService, so the service is detached and taken out of the
	         // sequence as one step for other readers.
	         lock (this.config) {
				 if ((serviceSeq =
					   (SequenceAttribute) this.config.get(
					   this.tagService)) == null) {
					 return null;
				 }

				 // Loop through each dataset looking for a matching name
				 seq = serviceSeq.iterator();
				 // Only the first dataset with a matching name is removed. Any later duplicates
				 // stay configured.
				 while (seq.hasNext()) {
					 dataSet = (DataSet) seq.next();
					 if (!name.Equals(
							 dataSet.getStringAt(this.tagName, 0, null))) {
						 // Name does not match
						 continue;
					 }

					 // Remove aspect entry
					 this.removeService(dataSet);

					 // Remove dataset from configuration
					 seq.remove();

					 // Return detached DataSet
					 return dataSet;
				 }
		     }

		     // Service does not exist
		     return null;
	       }

       //--------- Postable interface
       ///<summary>
       ///Return an overriding domain for the code service context.
       ///</summary>
       ///<returns>null when no override exists.</returns>
	   public virtual URI domain()
	   {
		   // Always null, so callers see no overriding domain from a Daemon.
		   URI uri = null;

		   return uri;
	   }

       /// <summary>
       /// Adds a workitem to the queue for immediate processing, returns
       /// immediately.
       /// </summary>
	   /// <param name="worker">workitem to add to the queue</param>
	   public virtual void schedule(Runnable worker)
	   {
		   // Returns at once. Queueing, ordering and concurrency are left to the SyncThreadPool
		   // built with (10, 5).
		   threadPool.queueWorkItem(worker);
	   }

       /// <summary>
       /// Adds a workitem to the queue to be run after a delay, returns
       /// immediately.
       /// </summary>
       /// <param name="worker">
       /// the worker item to add to the queue to run after a delay</param>
       /// <param name="delay">time in milli-seconds to delay the processing of
       /// the worker item</param>
	   public virtual void schedule(Runnable worker, int delay)
	   {
		   // The delay is in milliseconds and is passed to the pool unchanged.
		   threadPool.queueWorkItem(worker, delay);
	   }

       //--------- Bus interface
	   /// <summary>
	   /// Subscribes a listening service to a destination.
	   /// </summary>
	   /// <param name="address">address identifying the target service</param>
	   /// <param name="listener">
	   /// call back that will receive a possibly delayed notice when a
	   /// connection is available.</param>
	   public virtual void subscribe(Bus.Address address, Bus.Listener listener)
	   {
		   // The listener may be notified later, once the connection cache has a connection for
		   // the address.
		   monitor.subscribe(address, listener);
	   }

       /// <summary>
       /// Locates an appropriate connection object representing the address
       /// handle.
       /// </summary>
       /// <param name="address">address handle of the service</param>
	   /// <returns>connection object</returns>
	   public virtual Connection connection(Bus.Address address)
	   {
		   Connection connection = monitor.connection(address);

		   return (connection);
	   }


       //--- Local entities ------------------------------------------
       //--- Context configuration class
       public class Configurer:Runnable
       {
           public virtual  void  run()
           {
               // Finishes setup after the constructor has returned, so overrides of setup() see a
               // fully built Daemon.
               daemon.setup();
           }

           public Configurer(Daemon daemon)
           {
               InitBlock(daemon);
           }

           private void  InitBlock(Daemon daemon)
           {
               this.daemon = daemon;
           }

           private Daemon daemon;
       }
 }
}

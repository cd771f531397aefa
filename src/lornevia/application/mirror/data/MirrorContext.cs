/*
 * Tracks the studies and series a mirroring review has received and orders their images for
 * display. Data arrives two ways: the active data source's change listener collects series from
 * new content, partitions their studies, orders the load master and starts loading, while the
 * data-broker listener adds named clusters' series straight to the partitioner. Load-master
 * callbacks count loaded images against a running total and publish progress events, with 0/0
 * meaning idle or finished. Sorting is kept as a rebuildable list of mode-keyed comparators pushed
 * into every partition. Static state set by setRunMode decides plugin or standalone behaviour and
 * whether a loading cluster is used.
 */
namespace lornevia.application.mirror.data
{
	
	
	/// <summary> 
	/// <para>This class encapsulates the data needed foe a Mirroring UI process to run.
	/// The Mirroring UI process will use this object to encapsulate all its data structures.</para>
	/// 
	/// @see lornevia.data.DataContext
	/// @see lornevia.application.data.DataContext
	/// </summary>
	/// <seealso cref="lornevia.application.data.DataContext">
	/// </seealso>
	
	using CdmContext = lornevia.application.data.CdmContext;
	using C4XmlContext = lornevia.application.data.C4XmlContext;
	using DataBroker = lornevia.application.data.DataBroker;
	using DataContext = lornevia.application.data.DataContext;
	using DataMatcherPET = lornevia.application.data.matchers.DataMatcherPET;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using Log = lornevia.application.core.utilities.Log;
	using SuvMgr = lornevia.application.services.suvmgr.SuvMgr;
	using ComparatorPosition = lornevia.application.mirror.data.comparators.ComparatorPosition;
	using ComparatorInstance = lornevia.application.mirror.data.comparators.ComparatorInstance;
	using DatabaseUtils = lornevia.application.mirror.data.utilities.DatabaseUtils;
	using AbstractLoadMaster = lornevia.data.AbstractLoadMaster;
	using CdmReader = lornevia.data.CdmReader;
	using C4XmlReader = lornevia.data.C4XmlReader;
	using DataCluster = lornevia.data.DataCluster;
	using DataReference = lornevia.data.DataReference;
	using DataSource = lornevia.data.DataSource;
	using LoadingCluster = lornevia.data.LoadingCluster;
	using LoadMaster = lornevia.data.LoadMaster;
	using DataNode = lornevia.data.model.DataNode;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSetDefinition = lornevia.data.model.DataSetDefinition;
	using Infospace = lornevia.data.model.Infospace;
	using ContextBroker = lornevia.core.ContextBroker;
	using EventMulticaster = lornevia.util.EventMulticaster;
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	using Preference = lornevia.util.Preference;
	using java.text;
	using java.util;
	using com.ms.vjsharp.lang;
	using Logger = lornevia.application.core.interfaces.Logger;
	using Class = java.lang.Class;
	using Assembly = System.Reflection.Assembly;

	/// <summary>
	/// Context for one mirroring session; the constructor wires every listener and resolver, so an
	/// instance reacts to source and broker changes as soon as it exists.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/Context;")]
	public class MirrorContext : DataContext, lornevia.data.model.Context
	{
		/// <summary>
		/// String constants that runMode is compared against with StringImpl.equals.
		/// </summary>
		sealed public class RunMode
		{
			public const string Unknown = "Unknown";
			public const string Plugin = "Plugin";
			public const string Standalone = "Standalone";
		}
		/// <summary>
		/// Values loaderType can hold; only LoadMaster makes newDataCluster return a
		/// LoadingCluster.
		/// </summary>
		sealed public class LoaderType
		{
			public const string Unknown = "Unknown";
			public const string Default = "Default";
			public const string LoadMaster = "LoadMaster";
		}
		sealed public class UserContext
		{
			public const string ROLE = "User.Role";
			public const string TRIALS_RULE = "User.TrialsRule";
		}

		/// <summary>
		/// Resolved once from the infospace when the type is first initialised.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public static readonly DataSetDefinition defSeries;
		[com.ms.vjsharp.cor.JavaFlags(28)]
		public static readonly DataSetDefinition defImage;
		
		private static string runMode;
		private static bool enableLoadMaster;
		private static bool enableLoadMasterFast;
		private static string loaderType;
		
		internal static readonly ReviewOrder reviewOrder;
		
		/// <summary>
		/// The shared reviewOrder is configured here once and handed to the load master's order
		/// call each time the active source gains content.
		/// </summary>
		static MirrorContext()
		{
			defSeries = ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Series);
			defImage = ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Image);
			reviewOrder = new ReviewOrder();
			reviewOrder.useFirstIfNewItem(false);
			reviewOrder.useLastIfNewItem(false);
			reviewOrder.useMetricAsDefinedOrder();
			reviewOrder.useInstanceDifference();
			reviewOrder.useLoadIndex();
		}
		
		/// <summary>
		/// These modes are both lookup keys for getComparator and resource keys for the localized
		/// descriptions.
		/// </summary>
		public const string sliceLocationComparator = "SliceLocationMsg";
		public const string instanceNumberComparator = "InstanceNumberMsg";
		/// <summary> Aspect of a series node, in this context, holding its link relation (Integer). </summary>
		public const int IS_SERIES_LINKED = Series.Aspects.link;
		
		/// <summary>
		/// Rebuilt by updateComparators with exactly two entries, slice location first, then
		/// instance number.
		/// </summary>
		private java.util.ArrayList sortComparatorList;
		private string sortComparator;
		/// <summary>
		/// True means descending; every comparator in the list is built with this flag.
		/// </summary>
		private bool reverse;
		private Logger logger;
		/// <summary>
		/// Non-null only when newDataCluster made a LoadingCluster; both reader resolvers
		/// dereference it, so they must only be installed while it is set.
		/// </summary>
		private LoadingCluster sourceCluster;
		private string remoteAE;
		private string remoteAddress;
		private string localAE;
		private string localAddress;
		private string dicomSearchFilter;
		private string sessionTime;
		
		/// <summary>
		/// loadedSeries accumulates series found in the active source; allSeries also receives
		/// series added through the data broker, and neither holds duplicates.
		/// </summary>
		private readonly ArrayList loadedSeries;
		private readonly ArrayList allSeries;
		/// <summary>
		/// Clusters registered with SuvMgr by addSeries, kept so clear can hand each one back.
		/// </summary>
		private readonly ArrayList suvMgrSources;
		private Partitioner partitioner;
		
		/// <summary>
		/// started guards start and stop against repeats; imageCount and imageTotal drive progress
		/// and inProgress and are reset together by stop.
		/// </summary>
		private LoadMaster master;
		private bool started;
		private int imageTotal;
		private int imageCount;

		/// <summary> List of registered event listeners. </summary>
		private EventMulticaster multicaster;
		
		/// <summary> MiraMatchers for viewer </summary>
		private DataMatcherPET petMatcher;
		
		// DataBroker listener
		private readonly DataBroker.Listener dataBrokerSink;
		/// <summary>
		/// Installed into the CdmContext and C4XmlContext singletons so reader resolution is
		/// forwarded to sourceCluster.
		/// </summary>
		private CdmReader.Resolver cdmReaderResolver;
		private C4XmlReader.Resolver c4XmlReaderResolver;
		private readonly AbstractLoadMaster.Listener loadSink;
		private DataSource.ChangeListener activeDataSink;
		
		public MirrorContext()
		{
			MirrorContext enclosingInstance = this;
			// Left null so getPartitioner creates the default partitioner on first use.
			partitioner = null;
			multicaster = new EventMulticaster();
			dataBrokerSink = new DataBrokerListener(this);

			// CdmReader resolver
			cdmReaderResolver = new CdmReaderResolver(this);

			// C4XmlReader resolver
			c4XmlReaderResolver =
				new C4XmlReaderResolver(this);

			// AbstractLoadMaster listener
			loadSink = new LoadMasterListener(this);

			// DataSource listener
			activeDataSink =
				new ActiveDataListener(this);

			logger = Log.getLogger(this);

			loadedSeries = new ArrayList();
			allSeries = new ArrayList();
			suvMgrSources = new ArrayList();
			
			// Create a sort comparator list with default capacity 2.
			sortComparatorList = new java.util.ArrayList(2);
			// Initialise the sort comparator and ascending/descending
			sortComparator = sliceLocationComparator;
			// updateComparators needs the list and current mode set first, since it finishes by
			// calling setSortComparator with that mode.
			reverse = false;
			enclosingInstance.updateComparators();

			// Initialise the session time
			getSessionTime();
			
			// Listeners are registered last, after every field their callbacks read has been
			// initialised.
			getSource().addListener(activeDataSink);
			addListener(dataBrokerSink);
		}
		
		/// <summary>
		/// Tells whether data was handed to the context before its workflow started (by the host,
		/// through the data broker), so that review can open at once.
		/// </summary>
		public virtual bool preloadDicomData()
		{
			return getSource().content().size() > 0;
		}

		public virtual DataMatcherPET getPetMatcher()
		{
			// Created on first request and reused for the life of the context.
			if (petMatcher == null)
			{
				petMatcher = new DataMatcherPET();
			}
			return petMatcher;
		}

		public virtual bool getDataPartitioningEnabled()
		{
			return false;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual Partitioner getPartitioner()
		{
			// Created lazily; clear, setLoadMaster and every study lookup go through here, so any
			// of them may create it.
			if (partitioner == null)
			{
				partitioner = new DefaultPartitioner(this);
			}
			return partitioner;
		}
		
		// Public static methods (utilities)
		public static void  setRunMode(bool isPlugin)
		{
			// Both preferences default to false when absent.
			enableLoadMaster = Preference.getBoolean(Class.FromType(typeof(LoadMaster)), "LoadMaster.enabled", false);
			enableLoadMasterFast = Preference.getBoolean(Class.FromType(typeof(LoadMaster)), "LoadMaster.fast", false);

			runMode = isPlugin?RunMode.Plugin:RunMode.Standalone;
			// The load master is used only in standalone mode with LoadMaster.enabled set; a
			// plugin always gets the default loader.
			loaderType = isPlugin || !enableLoadMaster?LoaderType.Default:LoaderType.LoadMaster;
			// Passes true for standalone, false for plugin.
			DatabaseUtils.initialize(isPlugin?false:true);
		}
		
		public static bool getRunMode()
		{
			// Returns true only when setRunMode was last called with isPlugin true; before any
			// call runMode is null and this is false.
			return StringImpl.equals(RunMode.Plugin, runMode);
		}
		
		public virtual string getRemoteAE()
		{
			// The address getters return an empty string rather than null when unset.
			return remoteAE == null?"":remoteAE;
		}

		public virtual string getRemoteAddress()
		{
			return remoteAddress == null?"":remoteAddress;
		}

		public virtual string getLocalAE()
		{
			return localAE == null?"":localAE;
		}
		
		public virtual string getLocalAddress()
		{
			return localAddress == null?"":localAddress;
		}

		public virtual string getDicomSearchFilter()
		{
			// Unset filter reads as the text "no filter".
			return dicomSearchFilter == null?"no filter":dicomSearchFilter;
		}

		private static bool isLocal(string path)
		{
			return(StringImpl.length(path) > 7 && (StringImpl.startsWith(path, "https:") || StringImpl.startsWith(path, "http:")) || StringImpl.startsWith(path, "\\")?0:1) != 0;
		}

		private static bool isDicom(string path)
		{
			// Reads the file's header through DcmIO and DcmFileInfo and reports DcmFileInfo's
			// verdict.
			lornevia.data.dicom.DcmIO dcmIO = new lornevia.data.dicom.DcmIO(path, true, false);
			lornevia.data.dicom.DcmFileInfo dcmFileInfo = new lornevia.data.dicom.DcmFileInfo(dcmIO);
			bool isDicom = dcmFileInfo.isDicom();

			return isDicom;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override DataCluster newDataCluster(Infospace infospace)
		{
			// In load-master mode a fresh LoadingCluster is made only when loading has not
			// started; otherwise the base cluster is used.
			if (StringImpl.equals(LoaderType.LoadMaster, loaderType))
			{
				if (isStarted())
				{
					// sourceCluster keeps its previous value here, so the running load is left
					// untouched.
					Log.getLogger(this).error("load master already in progress.");
					return base.newDataCluster(infospace);
				}
				else
				{
					// The resolvers are installed together with the new cluster so reads resolve
					// through its resolver.
					sourceCluster = new LoadingCluster();
					CdmContext.getInstance().setResolver(cdmReaderResolver);
					C4XmlContext.getInstance().setResolver(c4XmlReaderResolver);
					return sourceCluster;
				}
			}

			// Clearing sourceCluster makes the active-data listener skip load-master setup.
			sourceCluster = null;
			return base.newDataCluster(infospace);
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual bool isStarted()
		{
			return started;
		}
		
		public override void clearData()
		{
			// Local state is cleared before the base data, then a garbage collection is requested
			// to release image memory.
			clear();
			base.clearData();
			java.lang.System.gc();
		}

		/// <summary> Clears all data from the generic context. </summary>
		public virtual void clear()
		{
			// Stopping first detaches the load-master listener so no load callback touches the
			// lists being cleared.
			stop();
			loadedSeries.clear();
			allSeries.clear();
			getPartitioner().clear();

			// The flag is set to false while each remembered source is passed to SuvMgr with
			// false, then restored to true.
			ContextBroker.supersede("SUVMgrIsValid", "false");
			for (int i = 0; i < suvMgrSources.size(); i++)
			{
				DataSource source = (DataSource) suvMgrSources.get(i);
				((SuvMgr)SuvMgr.getInstance()).addOtherSource(source, false);
			}
			suvMgrSources.clear();
			ContextBroker.supersede("SUVMgrIsValid", "true");
		}
		
		private void order(AbstractLoadMaster.Order order)
		{
			// Without a load master the order is dropped.
			if (master != null)
			{
				((AbstractLoadMaster)master).order(order);
			}
		}
		
		/// <summary> Sets the sort comparator which must be one of the sort comparator
		/// constants or an element from the <CODE> getSortComparators </CODE>
		/// array. If the specified sort comparator is not found then there
		/// is no change. The default is the SliceLocationComparator.
		/// </summary>
		public virtual void setSortComparator(string sortComparator)
		{
			// An unknown mode yields null, leaving both the stored mode and the partitions
			// unchanged.
			Comparator newComparator = getComparator(sortComparator);
			if (newComparator != null)
			{
				this.sortComparator = sortComparator;
				setComparator(newComparator);
			}
		}
		
		/// <summary> Gets the sort order.
		/// 
		/// </summary>
		/// <returns> false if sorting descending.
		/// </returns>
		public virtual bool getSortOrder()
		{
			// True means ascending, the inverse of reverse.
			return(!reverse?1:0) != 0;
		}
		
		/// <summary> Sets the sort order.
		/// 
		/// </summary>
		/// <param name="ascending">when false sorting is descending. The
		/// default is true - ascending.
		/// </param>
		public virtual void setSortOrder(bool ascending)
		{
			// Comparators are rebuilt only when the direction actually changes, which also
			// reapplies them to all partitions.
			bool _ascending = !ascending;
			if (reverse != _ascending)
			{
				reverse = _ascending;
				updateComparators();
			}
		}
		
		/// <summary> Gets the array of sort comparator descriptions. These are short
		/// descriptions which can be displayed to the user providing they
		/// have been internationalised because they are keys into the sortable
		/// resource bundle.
		/// </summary>
		public virtual string[] getSortComparators()
		{
			// Returns the modes in list order, so the array has two entries after construction.
			string[] comparators = new string[sortComparatorList.size()];
			for (int i = 0; i < comparators.Length; i++)
			{
				ImageComparator ic = (ImageComparator) sortComparatorList.get(i);
				comparators[i] = ic.getComparatorMode();
			}
			return comparators;
		}

		/// <summary> Gets the description corresponding to a sort comparator mode.
		/// The description may be locale dependent so it is looked up in
		/// the sortable resource bundle. If no comparator is found it returns the
		/// empty string.
		/// </summary>
		/// <param name="comparatorMode">a mode always returned by <CODE>setSortComparator</CODE>
		/// </param>
		/// <returns>
		/// the corresponding description from the sortable resource bundle.
		/// </returns>
		public virtual string getComparatorDescription(string comparatorMode)
		{
			// Linear search by mode; no match returns the empty string.
			for (int i = 0; i < sortComparatorList.size(); i++)
			{
				ImageComparator ic = (ImageComparator) sortComparatorList.get(i);
				if (StringImpl.equals(comparatorMode, ic.getComparatorMode()))
				{
					return ic.getDescription();
				}
			}
			return "";
		}
		
		/// <summary> Gets the current sort comparator mode.
		/// 
		/// </summary>
		/// <returns> current sort comparator mode returned by <CODE>getSortComparators</CODE>
		/// </returns>
		public virtual string getCurrentSortComparator()
		{
			return sortComparator;
		}
		
		/// <summary> Gets the comparator corresponding to teh requested sort comparator
		/// mode. If none is found null is returned.
		/// </summary>
		/// <param name="sortComparator">the sort comparator mode one of
		/// <CODE>getSortComparators</CODE>
		/// </param>
		/// <returns> sort comparator
		/// </returns>
		public virtual Comparator getComparator(string sortComparator)
		{
			// Returns null for an unknown mode, which setSortComparator treats as no change.
			for (int i = 0; i < sortComparatorList.size(); i++)
			{
				ImageComparator ic = (ImageComparator) sortComparatorList.get(i);
				if (StringImpl.equals(sortComparator, ic.getComparatorMode()))
				{
					return ic.getComparator();
				}
			}
			return null;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void setComparator(Comparator comparator)
		{
			// Applies the comparator to every partition of every study the partitioner currently
			// holds.
			for (Iterator si = studies().iterator(); si.hasNext(); )
			{
				Study study = (Study) si.next();
				for (Iterator pi = study.partitions().iterator(); pi.hasNext(); )
				{
					Partition partition = (Partition) pi.next();
					partition.setComparator(comparator);
				}
			}
		}

		/// <summary>
		/// Gets the study data load date/time
		/// </summary>
		/// <returns>
		/// Study data load date/time
		/// </returns>
		public virtual string getSessionTime()
		{
			// Formatted once and cached, so every later call returns the time of the first call.
			if (sessionTime == null)
			{
				java.util.Calendar calendar = java.util.Calendar.getInstance();
				java.util.Date now = calendar.getTime();
				// Abbreviated month, two-digit day, four-digit year, then 24-hour hours and
				// minutes separated by a dot, in the default locale.
				sessionTime = new SimpleDateFormat("MMM dd, yyyy: HH.mm").format(now);
			}
			return sessionTime;
		}
		
		private void updateComparators()
		{
			// Both comparators are recreated with the current reverse flag, since the direction is
			// fixed when each is built.
			sortComparatorList.clear();
			
			ImageComparator ic = new ImageComparator(this, sliceLocationComparator, new ComparatorPosition(reverse));
			sortComparatorList.add(ic);

			ic = new ImageComparator(this, instanceNumberComparator, new ComparatorInstance(reverse));
			sortComparatorList.add(ic);

			// Reapplies the current mode so partitions pick up the newly built comparator.
			setSortComparator(sortComparator);
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void start()
		{
			// A second call while running does nothing, so repeated source changes do not restart
			// loading.
			if (started)
			{
				return ;
			}
			// The listener is attached before loading begins so no loaded callback is missed.
			if (master != null)
			{
				((AbstractLoadMaster)master).addListener(loadSink);
				((AbstractLoadMaster)master).start(4);
			}

			// The 0/0 event is raised before started is set, so listeners still see inProgress as
			// false.
			raiseProgressEvent(new ProgressEvent(this, this, 0, 0));
			started = true;
		}

		public virtual bool inProgress()
		{
			// True only while started with fewer images counted than expected; for example 3 of 10
			// is in progress, 10 of 10 is not.
			return(!started || imageCount >= imageTotal?0:1) != 0;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void stop()
		{
			// Does nothing unless start ran, so clear can call it unconditionally.
			if (!started)
			{
				return ;
			}
			
			if (master != null)
			{
				((AbstractLoadMaster)master).removeListener(loadSink);
				master.stop();
				// Going through setLoadMaster also clears the partitioner's reference to the
				// stopped master.
				setLoadMaster(null);
			}

			raiseProgressEvent(new ProgressEvent(this, this, 0, 0));
			// Counters are reset so the next reconfigure accumulates a fresh total.
			imageTotal = 0;
			imageCount = 0;
			started = false;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual LoadMaster getLoadMaster()
		{
			return master;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void setLoadMaster(LoadMaster master)
		{
			// The partitioner is kept in step with the context's master.
			this.master = master;
			getPartitioner().setLoadMaster(master);
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void raiseProgressEvent(ProgressEvent e)
		{
			// Each registered listener is called with this context as sender.
			foreach (EventListener listener in multicaster.invocations())
			{
				((ProgressListener) listener).occurred(this, e);
			}
		}

		public virtual void addListener(ProgressListener listener)
		{
			// Null and already-registered listeners are ignored, so each listener is notified once
			// per event.
			if (listener != null && !multicaster.contains(listener))
			{
				multicaster.add(listener);
			}
		}

		public virtual void removeListener(ProgressListener listener)
		{
			if (listener != null && multicaster.contains(listener))
			{
				multicaster.remove(listener);
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		[com.ms.vjsharp.cor.JavaInterface]
		public interface ProgressListener:EventListener
		{
			/// <summary>
			/// Called with count and total, or 0/0 when loading is idle or complete.
			/// </summary>
			void occurred(object sender, ProgressEvent e);
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(33)]
		public class ProgressEvent:EventObject
		{
			/// <summary>
			/// count is images loaded so far and total the expected number; both are 0 for idle or
			/// finished.
			/// </summary>
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public int countValue;
			[com.ms.vjsharp.cor.JavaFlags(4)]
			public int totalValue;
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;

			public ProgressEvent(MirrorContext a, object source, int count, int total):base(source)
			{
				this.outer = a;

				countValue = count;
				totalValue = total;
			}
			
			public virtual int count()
			{
				return countValue;
			}

			public virtual int total()
			{
				return totalValue;
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public override object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class ImageComparator
		{
			private string comparatorMode;
			private string description;
			private Comparator comparator;

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;

			internal ImageComparator(MirrorContext a, string comparatorMode, Comparator comparator)
			{
				this.outer = a;

				// The resource manager is looked up from ContextBroker on every construction.
				LocaleResourceManager localeResource =
					(LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

				this.comparatorMode = comparatorMode;
				// The mode string is the key into the DataRes resource bundle of this assembly.
				description = localeResource.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.data.resources.DataRes", comparatorMode);
				this.comparator = comparator;
			}
			
			internal virtual string getComparatorMode()
			{
				return comparatorMode;
			}

			internal virtual string getDescription()
			{
				return description;
			}
			
			internal virtual Comparator getComparator()
			{
				return comparator;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/data/DataBroker+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class DataBrokerListener:DataBroker.Listener
		{
			public virtual void  modelAdded(string name, DataEntity entity)
			{
			}

			public virtual void  modelRemoved(string name, DataEntity entity)
			{
			}

			public virtual void  dataAdded(string name, object data)
			{
				// Only additions are acted on; model changes and removals are ignored.
				outer.addSeries(name, data);
			}

			public virtual void  dataRemoved(string name, object data)
			{
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;
			public DataBrokerListener(MirrorContext a)
			{
				this.outer = a;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class CdmReaderResolver : CdmReader.Resolver
        {

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;
			public CdmReaderResolver(MirrorContext a)
			{
				this.outer = a;
			}
			public override void  resolve(DataCluster cluster, DataNode node)
			{
				// Delegates to the loading cluster's resolver, so this must only run while
				// sourceCluster is set.
				outer.sourceCluster.resolver().resolve(cluster, node);
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class C4XmlReaderResolver:C4XmlReader.Resolver
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;

			public override void  addReference(DataCluster cluster, int tag, DataReference @ref)
			{
				// SHM or FILE references of type APPLICATION_DICOM under either of these two tags
				// are dropped.
				if ((@ref.getScheme() == DataReference.Scheme.SHM || @ref.getScheme() == DataReference.Scheme.FILE) && @ref.getType() == DataReference.Type.APPLICATION_DICOM && (tag == 0x7FE00010 || tag == 0x20075082))
				{
					return ;
				}
				else if ((@ref.getScheme() == DataReference.Scheme.HTTP || @ref.getScheme() == DataReference.Scheme.HTTPS))
				{
					// Every HTTP or HTTPS reference is dropped regardless of type or tag.
					return ;
				}
				
				// Any other reference goes through the base behaviour.
				base.addReference(cluster, tag, @ref);
			}

			public override void  resolve(DataCluster cluster, DataNode node)
			{
				// Same forwarding as the CDM resolver, with the same need for a live
				// sourceCluster.
				outer.sourceCluster.resolver().resolve(cluster, node);
			}
			public C4XmlReaderResolver(MirrorContext a)
			{
				this.outer = a;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/AbstractLoadMaster+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class LoadMasterListener:AbstractLoadMaster.Listener
		{
			public virtual void loaded(DataNode node)
			{
				// A null node is taken as the end of loading and jumps the count to the total.
				if (node != null)
				{
					++outer.imageCount;
				}
				else
				{
					outer.imageCount = outer.imageTotal;
				}
				// While short of the total listeners get count/total; reaching it sends 0/0. For a
				// total of 3, loads report 1/3, 2/3, then 0/0; with a total of 0 every call sends
				// 0/0.
				if (outer.imageCount < outer.imageTotal)
				{
					outer.raiseProgressEvent(new ProgressEvent(outer, this, outer.imageCount, outer.imageTotal));
				}
				else
				{
					outer.raiseProgressEvent(new ProgressEvent(outer, this, 0, 0));
				}
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;
			public LoadMasterListener(MirrorContext a)
			{
				this.outer = a;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ActiveDataListener:DataSource.ChangeListener
		{
			public virtual void occurred(DataSource source, DataSource.ChangeEvent e)
			{
				// Empty content is a clear-out; non-empty content triggers collection,
				// partitioning and loading.
				if (source.content().size() > 0)
				{
					// Only in load-master mode: the resolvers are reinstalled and the cluster's
					// loader becomes the master before ordering and start.
					if (outer.sourceCluster != null)
					{
						CdmContext.getInstance().setResolver(outer.cdmReaderResolver);
						C4XmlContext.getInstance().setResolver(outer.c4XmlReaderResolver);
						outer.setLoadMaster(outer.sourceCluster.loader());
					}
					
					java.util.ArrayList result01;
					// collectSeries returns loadedSeries itself, so the loop below copies every
					// series loaded so far that allSeries still lacks.
					result01 = outer.collectSeries(source, outer.loadedSeries);

					// all series from the data source are added to the arraylist
					// containing a list of all existing series:
					for (int i = 0; i < result01.size(); i++)
					{
						if (!outer.allSeries.contains(result01.get(i)))
						{
							outer.allSeries.add(result01.get(i));
						}
					}
					// Partitioning must precede ordering and start so the load master sees the new
					// studies and imageTotal is updated.
					outer.reconfigure(outer.loadedSeries);
					outer.order(reviewOrder);
					outer.start();
				}
				else if (StringImpl.equals(runMode, RunMode.Plugin))
				{
					// In standalone mode emptied content leaves the loaded data in place.
					outer.clear();
				}
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MirrorContext outer;
			public ActiveDataListener(MirrorContext a)
			{
				this.outer = a;
			}

			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		private java.util.ArrayList collectSeries(DataSource dataSource, java.util.ArrayList seriesList)
		{
			// Each content node is mapped to its series, which is appended to the caller's list
			// only when not already present; the list is modified in place.
			Iterator itr = dataSource.content().iterator();
			while (itr.hasNext())
			{
				DataNode node = (DataNode) itr.next();
				DataNode series = DataModelUtil.getSeriesFromImage(node);
				
				if (!seriesList.contains(series))
				{
					seriesList.add(series);
				}
			}
			// Returns the same list it was given, not a copy.
			return seriesList;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void reconfigure(java.util.ArrayList seriesSet)
		{
			// beginUpdate and endUpdate bracket the changes, with endUpdate in finally so it runs
			// even if partitioning throws.
			if (master != null)
			{
				((AbstractLoadMaster) master).beginUpdate();
			}
			
			try
			{
				Comparator comparator = getComparator(sortComparator);
				// New studies are partitioned with the comparator of the current mode.
				getPartitioner().setImageComparator(comparator);
				
				for (Iterator itr = seriesSet.iterator(); itr.hasNext(); )
				{
					DataNode series = (DataNode) itr.next();
					DataNode study = series.getParent();
					Study temp = getPartitioner().getStudy(study);
					
					// Only studies new to the partitioner add their image count, so two series of
					// one study count it once.
					if (temp == null)
					{
						temp = getPartitioner().addStudy(study);
						imageTotal += temp.getImageCount();
					}
				}
			}
			finally
			{
				if (master != null)
				{
					((AbstractLoadMaster) master).endUpdate();
				}
			}
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void setImageTotal(int total)
		{
			// Overrides the total that reconfigure accumulates; inProgress and the load listener
			// compare against it.
			imageTotal = total;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual int getImageTotal()
		{
			return imageTotal;
		}

		public virtual List seriesList()
		{
			// Read-only view of allSeries; it changes as series are added or cleared.
			return Collections.unmodifiableList(allSeries);
		}

		public virtual List loadedSeriesList()
		{
			return Collections.unmodifiableList(loadedSeries);
		}

		public virtual List studyList()
		{
			// Study nodes as reported by the partitioner at call time, wrapped read-only.
			List list = Arrays.asList(getPartitioner().getStudyNodes());
			return Collections.unmodifiableList(list);
		}

		public virtual Collection studies()
		{
			List list = Arrays.asList(getPartitioner().getStudies());
			return Collections.unmodifiableCollection(list);
		}

		public virtual Study getStudy(DataNode node)
		{
			return getPartitioner().getStudy(node);
		}

		public virtual Partition getPartition(DataNode node)
		{
			// Series lookup is the partition lookup.
			return getSeries(node);
		}

		public virtual Series getSeries(DataNode node)
		{
			// Scans studies in order and returns the first series found, or null when no study
			// holds the node.
			for (Iterator itr = studies().iterator(); itr.hasNext(); )
			{
				Study study = (Study) itr.next();
				Series series = study.getSeries(node);
				if (series != null)
				{
					return series;
				}
			}
			return null;
		}

		private void addSeries(string name, object data)
		{
			MirrorContext enclosingInstance = this;
			// Broker entries named with the "rate_" or "data_" prefix are ignored.
			if (StringImpl.startsWith(name, "rate_") || StringImpl.startsWith(name, "data_"))
			{
				return ;
			}

			DataCluster cluster = getDataCluster(name);

			((SuvMgr)SuvMgr.getInstance()).addOtherSource(cluster, true);
			suvMgrSources.add(cluster);

			ArrayList list = new ArrayList();
			enclosingInstance.collectSeries(cluster, list);

			Partitioner seriesPartitioner = getPartitioner();
			for (int i = 0; i < list.size(); i++)
			{
				DataNode seriesNode = (DataNode) list.get(i);

				// Series already known are skipped; new ones go to allSeries and the partitioner
				// but not to loadedSeries or imageTotal.
				if (!allSeries.contains(seriesNode))
				{
					allSeries.add(seriesNode);
					seriesPartitioner.addSeries(seriesNode);
				}
			}
		}

		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString()
		{
			// Uses the runtime's Java-style object string rather than any session details.
			return ObjectImpl.jloToString(this);
		}
	}
}

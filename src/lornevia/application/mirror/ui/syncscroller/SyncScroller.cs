/*
 * Keeps scrolling and geometric alignment in step across a set of image viewers, grouping the
 * series they show into link groups and moving every linked viewer when one of them scrolls. Five
 * ports drive it: MODEL carries the settings data set, VIEWER collects the viewers, INPUT gives
 * the data source whose changes rebuild the series and group lists, and the product port supplies
 * the MirrorContext that maps images to series partitions. Listener objects created in the
 * constructor react to port, model, data-view, indexer and series-aspect changes. Each reaction
 * finds or computes an Xform for each viewer relative to its group's reference viewer, links the
 * viewer and scrolls it. Under the registration policy, a missing transform is computed by a
 * queued Registration job that reports back through RegistrationListener and relinks the affected
 * viewers.
 */
using System;
using System.ComponentModel;
using System.Collections;
using java.awt.geom;
using lornevia.core;
using lornevia.data;
using lornevia.toolkit.utility;
using com.ms.vjsharp.cor;
using lornevia.application.data.utilities;
using lornevia.application.mirror.data;
using lornevia.application.core.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.syncscroller;
using lornevia.imaging.viewer;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.util;

namespace lornevia.application.mirror.ui.syncscroller
{
	/// <summary>
	/// syncscroller actor of the LorneVia MVP model
	/// </summary>

	[JavaInterfaces("3;lornevia/core/Portal;lornevia/core/Actor;lornevia/data/model/Context;")]
	public partial class SyncScroller : Portal, 
		Actor, 
		Context
	{
		/// <summary>
		/// Orders viewerList by the name of the VIEWER pin each viewer is wired to; it is used to
		/// re-sort the list every time a viewer connects.
		/// </summary>
		private java.util.Comparator viewerComparator = null;
		/// <summary>
		/// Portal Name: Model
		/// 
		/// role: ...
		/// type: DataSet
		/// </summary>
		public const System.String MODEL = "#ModelPort";

		/// <summary>
		/// Portal Name: Viewer
		/// 
		/// role: ...
		/// type: Viewer
		/// </summary>
		public const System.String VIEWER = "#ViewerPort";

		/// <summary>
		/// Portal Name: Input
		/// 
		/// role: ...
		/// type: DataSource
		/// </summary>
		public const System.String INPUT = "#InputPort";

		/// <summary>
		/// Portal Name: Persistence
		/// 
		/// role: ...
		/// type: VeoPersistenceManager
		/// </summary>
		public const System.String PERSISTENCE = "#PersistencePort";

		/// <summary>
		/// Five ports: MODEL, INPUT, PERSISTENCE and "#ProductPort" accept a single wire each,
		/// while VIEWER is COLLECTIVE and accepts any number of viewers. The product port has no
		/// name constant and is referred to by its literal string elsewhere in this class.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[]{new Port.Definition(SyncScroller.MODEL, typeof(lornevia.data.model.DataSet), Port.SINGULAR, 0), new Port.Definition(SyncScroller.VIEWER, typeof(lornevia.imaging.viewer.Viewer), Port.COLLECTIVE, 0), new Port.Definition(SyncScroller.INPUT, typeof(lornevia.data.DataSource), Port.SINGULAR, 0), new Port.Definition(SyncScroller.PERSISTENCE, "VeoPersistenceManager", Port.SINGULAR, 0), new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0)}
		;

		/// <summary>
		/// Implementation of predefined ports
		/// </summary>
		private readonly PortalImpl portal;

		private lornevia.application.core.interfaces.Logger logger;

		/// <summary>
		/// AbstractList of viewer objects
		/// </summary>
		private java.util.ArrayList viewerList = null;

		/// <summary>
		/// Input data source
		/// </summary>
		private DataSource inputDataSource = null;

		/// <summary>
		/// mapping from a viewer to an indexer
		/// </summary>
		[JavaFlags(4)]
		public java.util.HashMap viewerIndexerMap = null;

		/// <summary>
		/// link scroll
		/// </summary>
		private bool linkScroll = false;
		/// <summary>
		/// All series nodes from the current input, each with seriesSink attached; inputChanged
		/// rebuilds it and registrationFinished checks membership in it before applying a result.
		/// </summary>
		private java.util.ArrayList seriesList = null;
		/// <summary>
		/// The current LinkGroup objects; a series is looked up by scanning this list in order, so
		/// the first group that contains it wins.
		/// </summary>
		private java.util.ArrayList linkGroupList = null;
		/// <summary>
		/// Static, so it is shared by every SyncScroller instance; set while updateSeriesLinkIcon
		/// writes the linked aspect so SeriesChangeListener ignores that self-made change.
		/// </summary>
		private static bool updatingLink = false;
		/// <summary>
		/// Supplied by the product port and cleared when it disconnects; getSeries, isLinked and
		/// inputChanged all read through it.
		/// </summary>
		private MirrorContext mirrorContext = null;
		private DataSet progressDataSet = null;
		/// <summary>
		/// Created on first use in getRegistrationTransformation, only when a registration actually
		/// has to be queued.
		/// </summary>
		private lornevia.util.SyncThreadPool registrationPool = null;
		/// <summary>
		/// Index given to the next group created by SeriesChangeListener; inputChanged resets it to
		/// the group count, and it is incremented before use, so with 3 groups the next new group
		/// gets index 4.
		/// </summary>
		private int newGroupIndex = 0;

		/// <summary>
		/// SyncScroller Data Model
		/// </summary>
		private readonly DataSentry model;
		/// <summary>
		/// Port listeners react to wiring changes; the listeners below react to changes in the data
		/// that is wired.
		/// </summary>
		private Portal.Listener modelPortSink;
		private Portal.Listener productPortSink;
		private Portal.Listener viewerPortSink;
		private Portal.Listener viewerDataPortSink;
		private Portal.Listener inputPortSink;
		private readonly StateChangeListener modelSink;
		private DataSource.ChangeListener dataViewChanged;
		private DataSource.ChangeListener inputSourceChanged;
		/// <summary>
		/// Attached to a viewer's DataIndexer only by scrollViewer, so scroll propagation starts
		/// for a viewer once it has been linked and scrolled there.
		/// </summary>
		private readonly DataIndexer.ChangeListener dataIndexerChanged;
		private readonly StateChangeListener seriesSink;
		private RegistrationListener registrationListener;

		/// <summary>
		/// The listener fields are filled before the PortalImpl is built and the port listeners are
		/// added, so no port callback can meet a null sink.
		/// </summary>
		public SyncScroller()
		{
			viewerComparator = new ViewerComparator(this);
			linkScroll = false;
			model = new DataDomainSentry(new ModelQualifier(this));
			modelPortSink = new ModelPortListener(this);
			productPortSink = new ProductPortListener(this);
			viewerPortSink = new ViewerPortListener(this);
			viewerDataPortSink = new ViewerDataPortListener(this);
			inputPortSink = new InputPortListener(this);
			modelSink = new ModelChangeListener(this);
			dataViewChanged = new DataViewChangeListener(this);
			inputSourceChanged = new InputChangeListener(this);
			dataIndexerChanged = new DataIndexerChangeListener(this);
			seriesSink = new SeriesChangeListener(this);
			registrationListener = new RegistrationProgressListener(this);
			logger = Log.getLogger(this);
			
			// Ports exist only after this line; MODEL, VIEWER, the product port and INPUT get
			// listeners, PERSISTENCE does not.
			portal = new PortalImpl(this, PORT_DEFINITIONS);
			portal.port(MODEL).addListener(modelPortSink);
			portal.port(VIEWER).addListener(viewerPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port(INPUT).addListener(inputPortSink);
			
			// Changes to the model data set reach ModelChangeListener through the sentry, which
			// receives the data set when the MODEL port connects.
			model.addListener(modelSink);
			
			// The collections are created empty here and are never replaced afterwards, only
			// cleared and refilled.
			viewerList = new java.util.ArrayList();
			seriesList = new java.util.ArrayList();
			linkGroupList = new java.util.ArrayList();
			viewerIndexerMap = new java.util.HashMap();
			
			mirrorContext = null;
		}
		/// <summary>
		/// This class defines the link policy names.
		/// </summary>
		[JavaFlags(57)]
		public sealed class LinkPolicy
		{
			/// <summary>
			/// These values are the ones stored in the model's policy attribute; the class compares
			/// against the literals 0 (registration) and 2 (viewer) directly, and 2 is also the
			/// fallback when the attribute is missing.
			/// </summary>
			public const int registration = 0;
			public const int imagePosition = 1;
			public const int viewer = 2;
			public LinkPolicy()
			{
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}


		[JavaFlags(57)]
		public sealed class Infoset
		{
			/// <summary>
			/// Loaded once when the Infoset class is first used; every tag lookup below goes
			/// through this instance.
			/// </summary>
			private static lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "SyncScrollerInfoset.xml");

			public static System.String prefix()
			{
				System.String @string = "syncscroller";
				return @string;
			}

			/// <summary>
			/// Resolves an attribute name from the loaded infoset into its integer tag, which the
			/// Model fields use to address attributes of the settings data set.
			/// </summary>
			public static int tag(System.String name)
			{
				int num = Infoset.instance.getAttributeDefinition(name).getTag();
				return num;
			}

			public static java.lang.Class klass()
			{
				java.lang.Class @class = java.lang.Class.FromType(typeof(Infoset));
				return @class;
			}

			public static void init()
			{
			}

			public Infoset()
			{
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}


		[JavaFlags(57)]
		public sealed class Model
		{
			/// <summary>
			/// Each tag is looked up by name when Model is first touched, which also triggers
			/// loading of the infoset above.
			/// </summary>
			public static readonly int enabled = SyncScroller.Infoset.tag("enabled");
			public static readonly int link = SyncScroller.Infoset.tag("link");
			public static readonly int policy = SyncScroller.Infoset.tag("policy");
			public static readonly int defaultPolicy = SyncScroller.Infoset.tag("defaultPolicy");
			public static readonly int outOfSync = SyncScroller.Infoset.tag("outOfSync");
			public static readonly int performRegistration = SyncScroller.Infoset.tag("performRegistration");
			public static readonly int autoLink = SyncScroller.Infoset.tag("autoLink");
			/// <summary>
			/// A one-element array used both as the lazily filled template holder and as the lock
			/// object for template().
			/// </summary>
			private static readonly DataSet[] _template = new DataSet[1];
			/// <summary>
			/// Loads the settings template on first call from the preference files, then hands out
			/// a copy each time, so callers can change their data set without altering the shared
			/// template.
			/// </summary>
			[JavaFlags(25)]
			public static DataSet template()
			{
				object obj = Model._template;
				System.Object obj2_SynchronizeLockObject = obj;
				// The check and the load happen under the lock, so concurrent first calls load the
				// template only once.
				System.Threading.Monitor.Enter(obj2_SynchronizeLockObject);
				try
				{
					if (Model._template[0] == null)
					{
						Model._template[0] = Preference.getTemplate(SyncScroller.Infoset.klass(), "SyncScroller.template", "SyncScroller.graft", "syncscroller.xml");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(obj2_SynchronizeLockObject);
				}
				return (DataSet)Model._template[0].copy();
			}

			public Model()
			{
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

		}

		/// <summary>
		/// The Portal members from here through removeListener delegate directly to the PortalImpl
		/// built in the constructor.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			java.util.Iterator r = portal.ports();
			return r;
		}

		public virtual Port port(System.String name)
		{
			return portal.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}

		public virtual void clear()
		{
			portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		/// <summary>
		/// Returns the data set wired to the MODEL port, or null when nothing is wired; many
		/// methods call getModel().setAt or getIntAt without a null check and so rely on a model
		/// being connected.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port port = this.port(MODEL);
			return (port.count() <= 0) ? null : ((DataSet)port.pin(0).wire());
		}

		/// <summary>
		/// Does nothing when the same data set is passed again; otherwise it disconnects the old
		/// one before connecting the new one, so the MODEL port never holds two pins.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet dataSet = this.getModel();
			if (dataSet == model)
			{
				return ;
			}
			if (dataSet != null)
			{
				this.port(MODEL).disconnect(dataSet);
			}
			if (model != null)
			{
				this.port(MODEL).connect(model);
			}
		}

		/// <summary>
		/// create or retrieve the indexer for this viewer
		/// </summary>
		/// <param name="viewer"></param>
		/// <returns></returns>
		[JavaFlags(4)]
		public virtual DataIndexer createIndexer(Viewer viewer)
		{
			DataIndexer result;
			// One indexer per viewer: the first call creates and stores it, and later calls return
			// the same object, which lets listeners be added and removed on a stable instance and
			// lets identity comparisons against an indexer work.
			if (viewerIndexerMap.containsKey(viewer))
			{
				result = (DataIndexer)viewerIndexerMap.get(viewer);
			}
			else
			{
				DataIndexer indexer = new DataIndexer(viewer);
				viewerIndexerMap.put(viewer, indexer);
				result = indexer;
			}
			return result;
		}

		/// <summary>
		/// Linear scan of the VIEWER pins; a viewer that is not wired yields an empty name, which
		/// the comparator sorts ahead of any named pin.
		/// </summary>
		private System.String getViewerPin(Viewer viewer)
		{
			for (int i = 0; i < this.portal.port(VIEWER).count(); i++)
			{
				Pin pin = this.portal.port(VIEWER).pin(i);
				if (pin.wire() == viewer)
				{
					return pin.name();
				}
			}
			return "";
		}

		/// <summary>
		/// return the series node this viewer wires to.  Null if no series.
		/// </summary>
		/// <param name="viewer">
		/// 
		/// </param>
		/// <returns>
		/// 
		/// </returns>
		[JavaFlags(0)]
		public virtual DataNode getSeries(Viewer viewer)
		{
			DataNode result;
			// Maps the viewer's first data view to a series with ImageUtils and then to that
			// series' partition in the mirror context, returning the partition's own node so it
			// matches the entries in seriesList; a series without a partition gives null.
			if (viewer == null)
			{
				result = null;
			}
			else
			{
				DataView dataView = this.getDataView(viewer);
				DataNode dataNode = lornevia.application.mirror.imaging.utilities.ImageUtils.getSeries(dataView);
				// getPartition is called twice here: once to test for a partition and once to read
				// its node.
				if ((dataNode != null) && (this.mirrorContext.getPartition(dataNode) != null))
				{
					result = this.mirrorContext.getPartition(dataNode).node();
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// scroll the viewer to the given location
		/// </summary>
		/// <param name="viewer"></param>
		/// <param name="location"></param>
		private void scrollToLocation(Viewer viewer, System.Double location)
		{
			// Converts a position from the reference viewer into an image offset for this viewer
			// using the LinkInfo stored on the series; without LinkInfo the viewer is not moved.
			int num = -1;
			DataNode series = this.getSeries(viewer);
			// The LinkInfo aspect is keyed by this scroller and slot 6, the same key getLocation
			// reads.
			LinkInfo linkInfo = (LinkInfo)series.getAspect(this, 6);
			if (linkInfo != null)
			{
				num = linkInfo.getImageOffset(viewer, location);
				// A negative offset from getImageOffset is clamped to the first image: for
				// example, -3 becomes 0.
				num = java.lang.Math.max(num, 0);
				// linkScroll stays true only around the programmatic scroll, so
				// DataIndexerChangeListener ignores the indexer change it causes and does not send
				// the scroll on again.
				this.linkScroll = true;
				this.scrollToOffset(viewer, num);
				this.linkScroll = false;
			}
		}

		/// <summary>
		/// scroll to image offset
		/// </summary>
		/// <param name="viewer"></param>
		/// <param name="offset"></param>
		[JavaFlags(4)]
		public virtual void scrollToOffset(Viewer viewer, int offset)
		{
			lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(viewer, offset);
		}

		/// <summary>
		/// link or unlink all series
		/// </summary>
		/// <param name="link"></param>
		private void linkAllSeries(bool link)
		{
			// Sets the linked flag on every known series first, so that linkAllViewers, which only
			// links series flagged as linked, sees the new state; after that every group is either
			// relinked or fully unlinked.
			for (int i = 0; i < this.seriesList.size(); i++)
			{
				DataNode series = (DataNode)this.seriesList.get(i);
				this.updateSeriesLinkIcon(series, link);
			}
			if (link)
			{
				for (int j = 0; j < this.linkGroupList.size(); j++)
				{
					LinkGroup linkGroup = (LinkGroup)this.linkGroupList.get(j);
					this.linkAllViewers(linkGroup);
				}
			}
			else
			{
				for (int k = 0; k < this.linkGroupList.size(); k++)
				{
					LinkGroup linkGroup2 = (LinkGroup)this.linkGroupList.get(k);
					linkGroup2.unlinkAllViewers();
				}
			}
		}

		/// <summary>
		/// link or unlink this series
		/// </summary>
		/// <param name="series"></param>
		/// <param name="link"></param>
		private void linkSeries(DataNode series, bool link)
		{
			// Reacts to one series being switched on or off; a series that belongs to no group,
			// for example one that canBeLinked rejected, is ignored.
			LinkGroup linkGroup = this.getLinkGroup(series);
			if (linkGroup == null)
			{
				return ;
			}
			int linkPolicy = this.getLinkPolicy();
			if (link)
			{
				Xform xform = null;
				// The Xform is computed from the first viewer that shows the series and then
				// reused for every other viewer of the same series.
				for (int i = 0; i < this.viewerList.size(); i++)
				{
					Viewer viewer = (Viewer)this.viewerList.get(i);
					DataNode series2 = this.getSeries(viewer);
					if (series2 == series)
					{
						Viewer referenceViewer = linkGroup.getReferenceViewer();
						if (xform == null)
						{
							xform = this.getXform(referenceViewer, viewer);
						}
						linkGroup.linkViewer(viewer, series, xform);
						this.scrollViewer(viewer);
					}
				}
			}
			else
			{
				// If the series being unlinked is the one shown by the reference viewer, the whole
				// group is rebuilt, which relinks only the series still flagged as linked;
				// otherwise just this series' viewers leave the group.
				Viewer referenceViewer2 = linkGroup.getReferenceViewer();
				DataNode series3 = this.getSeries(referenceViewer2);
				if (series3 == series)
				{
					this.linkAllViewers(linkGroup);
				}
				else
				{
					for (int j = 0; j < this.viewerList.size(); j++)
					{
						Viewer viewer2 = (Viewer)this.viewerList.get(j);
						DataNode series4 = this.getSeries(viewer2);
						if (series4 == series)
						{
							linkGroup.unlinkViewer(viewer2);
						}
					}
				}
			}
			// After any manual link or unlink the policy attribute is set to 2 (LinkPolicy.viewer)
			// unless it already has that value.
			if (linkPolicy != 2)
			{
				this.getModel().setAt(SyncScroller.Model.policy, 0, 2);
			}
		}

		/// <summary>
		/// retrieves the current data view of this viewer
		/// </summary>
		/// <param name="viewer"></param>
		/// <returns></returns>
		[JavaFlags(4)]
		public virtual DataView getDataView(Viewer viewer)
		{
			DataView firstDataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
			return firstDataView;
		}

		/// <summary>
		/// remove notLinked text
		/// </summary>
		/// <param name="viewer"></param>
		[JavaFlags(4)]
		public virtual void removeNotLinkedText(Viewer viewer)
		{
		}

		/// <summary>
		/// test whether this series is flagged as LINKED
		/// </summary>
		/// <param name="series"></param>
		/// <returns></returns>
		private bool isLinked(DataNode series)
		{
			// The flag is aspect 0 of the series in the mirror context; only the Integer value 1
			// counts as linked, and a missing aspect counts as not linked.
			java.lang.Integer num = (java.lang.Integer)series.getAspect(this.mirrorContext, 0);
			bool result;
			if (num != null)
			{
				result = (num.intValue() == 1);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// return the xform between these two viewers.
		/// this is derived from the registration policy
		/// and the corresponding stack center differences
		/// </summary>
		/// <param name="referenceViewer"></param>
		/// <param name="viewer"></param>
		/// <returns></returns>
		private Xform getXform(Viewer referenceViewer, Viewer viewer)
		{
			Xform result;
			// A viewer compared with itself, or with no reference viewer, gets a default Xform.
			if ((viewer == referenceViewer) || (referenceViewer == null))
			{
				result = new Xform();
				return result;
			}
			int linkPolicy = this.getLinkPolicy();
			Xform xform = null;
			// Policy 0 (registration): the reference viewer's series is passed as the first
			// argument to getRegistrationTransformation.
			if (linkPolicy == 0)
			{
				DataNode referenceSeries = this.getSeries(viewer);
				DataNode series = this.getSeries(referenceViewer);
				xform = this.getRegistrationTransformation(series, referenceSeries);
				// A null result means registration is switched off or has only been queued; until
				// registrationFinished relinks the viewer, the geometric xform is used with its
				// scale reset to 1 on all three axes.
				if (xform == null)
				{
					xform = this.getCurrentXform(referenceViewer, viewer, false);
					double[] array = new double[3];
					array[0] = 1.0;
					array[1] = 1.0;
					array[2] = 1.0;
					xform.setScaleXYZ(array);
				}
			}
			else
			{
				// Other policies use the geometry of the current view, and only policy 2 (viewer)
				// also carries the slice-location difference into the Z translation.
				xform = this.getCurrentXform(referenceViewer, viewer, linkPolicy == 2);
			}
			result = xform;
			return result;
		}

		/// <summary>
		/// registration and xform
		/// </summary>
		/// <param name="referenceSeries"></param>
		/// <param name="series"></param>
		/// <returns></returns>
		private Xform getRegistrationTransformation(DataNode referenceSeries, DataNode series)
		{
			Xform result = null;
			// A series paired with itself, or any series whose partition is not registerable, gets
			// a default Xform and never triggers a registration.
			if ((referenceSeries == series) || !this.isRegisterable(this.mirrorContext.getPartition(series)) || !this.isRegisterable(this.mirrorContext.getPartition(referenceSeries)))
			{
				result = new Xform();
				return result;
			}
			LinkGroup linkGroup = this.getLinkGroup(series);
			// A transform already saved in the series' link group is reused, so registration runs
			// at most until a result has been stored.
			result = linkGroup.getLastSavedXform(referenceSeries, series);
			if (result == null)
			{
				// performRegistration defaults to 1 when absent. When on, the job is queued and
				// null is returned at once; the result arrives later through registrationListener.
				if (this.getModel().getIntAt(SyncScroller.Model.performRegistration, 0, 1) == 1)
				{
					Partition referencePartition = this.mirrorContext.getPartition(referenceSeries);
					Partition comparePartition = this.mirrorContext.getPartition(series);
					Registration runnable = new Registration(this, referencePartition, comparePartition, this.registrationListener);
					// The pool is created on first need and then kept for later registrations.
					if (this.registrationPool == null)
					{
						this.registrationPool = new lornevia.util.SyncThreadPool();
					}
					this.registrationPool.queueWorkItem(runnable);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// calculate xform from current center location
		/// </summary>
		/// <param name="referenceViewer"></param>
		/// <param name="viewer"></param>
		/// <param name="calculateZDelta"></param>
		/// <returns></returns>
		private Xform getCurrentXform(Viewer referenceViewer, Viewer viewer, bool calculateZDelta)
		{
			// Builds a translation and uniform scale that map the viewer's visible centre onto the
			// reference viewer's, using the image shown at each viewer's current indexer offset.
			DataView referenceView = this.getDataView(referenceViewer);
			DataIndexer dataIndexer = this.createIndexer(referenceViewer);
			int referenceOffset = dataIndexer.getOffset();
			DataNode referenceImage = referenceView.image(new DataPoint(referenceOffset));
			DataNode referencePresentation = referenceView.presentation(referenceImage);
			DataNode referenceSource = DataModelUtil.getImageFromImage(referenceImage);
			DataView dataView = this.getDataView(viewer);
			dataIndexer = this.createIndexer(viewer);
			int offset = dataIndexer.getOffset();
			DataNode image = dataView.image(new DataPoint(offset));
			DataNode presentation = dataView.presentation(image);
			DataNode source = DataModelUtil.getImageFromImage(image);
			Xform xform = new Xform();

			// reference viewer: visible area and its offset from the image center
			DataSet referenceArea = referencePresentation.getDataSetAt(7340122, 0);
			// The visible area comes from the presentation's data set and is described by its
			// top-left and bottom-right corners; width and height are their differences.
			Point2D referenceTopLeft = GeomTrafo.getTLHC(referenceArea);
			Point2D referenceBottomRight = GeomTrafo.getBRHC(referenceArea);
			double referenceWidth = referenceBottomRight.getX() - referenceTopLeft.getX();
			double referenceHeight = referenceBottomRight.getY() - referenceTopLeft.getY();
			double[] referenceSpacing = ImagingUtility.getPixelSpacing(referenceImage, new double[] { 1.0, 1.0 });
			// The visible centre is taken from the top-left corner minus 1 plus half the size: a
			// top-left of 1 and a width of 512 give 1 - 1 + 256 = 256.
			Vector referenceCenter = new Vector(referenceTopLeft.getX() - 1.0 + referenceWidth / 2.0, referenceTopLeft.getY() - 1.0 + referenceHeight / 2.0, 0.0);
			Vector referenceStackCenter = this.getStackCenter(referenceView);
			int referenceColumns = referenceSource.getIntAt(2621457, 0, 0) - 1;
			int referenceRows = referenceSource.getIntAt(2621456, 0, 0) - 1;
			// The centre of the image is half of the read value minus 1: for a value of 512 it is
			// 511 / 2 = 255.5, so the visible centre above is shifted by 0.5 from the image
			// centre.
			Vector referenceImageCenter = new Vector(referenceColumns / 2.0, referenceRows / 2.0, 0.0);
			Vector referenceShift = referenceCenter.subtract(referenceImageCenter);
			double referenceSliceLocation = lornevia.application.mirror.imaging.utilities.ImageUtils.getSliceLocation(referenceImage);

			// linked viewer: visible area and its offset from the image center
			DataSet area = presentation.getDataSetAt(7340122, 0);
			Point2D topLeft = GeomTrafo.getTLHC(area);
			Point2D bottomRight = GeomTrafo.getBRHC(area);
			double width = bottomRight.getX() - topLeft.getX();
			double height = bottomRight.getY() - topLeft.getY();
			double centerX = topLeft.getX() - 1.0 + width / 2.0;
			double centerY = topLeft.getY() - 1.0 + height / 2.0;
			double[] spacing = ImagingUtility.getPixelSpacing(image, new double[] { 1.0, 1.0 });
			Vector center = new Vector(centerX, centerY, 0.0);
			int columns = source.getIntAt(2621457, 0, 0) - 1;
			int rows = source.getIntAt(2621456, 0, 0) - 1;
			Vector imageCenter = new Vector(columns / 2.0, rows / 2.0, 0.0);
			Vector shift = center.subtract(imageCenter);
			// The viewer's own pan shift is turned into patient coordinates and added to its stack
			// centre.
			Vector patientShift = ImageTransform.imageToPatient(image, shift, false);
			// The reference shift is rescaled by the ratio of pixel spacings before use: with
			// spacings 0.8 and 0.4 a 10-pixel reference shift becomes 20 pixels of this image, and
			// it is then converted with this viewer's image.
			referenceShift = referenceShift.scale(referenceSpacing[0] / spacing[0]);
			Vector referencePatientShift = ImageTransform.imageToPatient(image, referenceShift, false);
			Vector stackCenter = this.getStackCenter(dataView);
			stackCenter = stackCenter.add(patientShift);
			stackCenter = stackCenter.subtract(referencePatientShift);
			// delta is the distance from the adjusted stack centre to the reference stack centre
			// in patient coordinates.
			Vector delta = referenceStackCenter.subtract(stackCenter);
			double sliceLocation = lornevia.application.mirror.imaging.utilities.ImageUtils.getSliceLocation(image);
			Matrix matrix = ImageTransform.patientToImageMatrix(image);
			// delta is moved into image coordinates so its Z part can be replaced: with
			// calculateZDelta and slice locations 40 (reference) and 25 the Z part becomes 15,
			// otherwise 0; it is then moved back to patient coordinates.
			delta = Vector.multiply(matrix, delta);
			delta.set(2, calculateZDelta ? (referenceSliceLocation - sliceLocation) : 0.0);
			matrix = ImageTransform.imageToPatientMatrix(image);
			delta = Vector.multiply(matrix, delta);
			// The scale compares the two visible widths in physical units: a reference width of
			// 256 at 0.8 against a width of 512 at 0.4 gives 204.8 / 204.8 = 1, while a reference
			// field half as wide gives 0.5.
			double scale = referenceWidth * referenceSpacing[0] / (width * spacing[0]);
			xform.setTranslation(new double[] { delta.x(), delta.y(), delta.z() });
			xform.setScaleXYZ(new double[] { scale, scale, scale });
			return xform;
		}

		/// <summary>
		/// update seriesLinkStatus
		/// </summary>
		/// <param name="series"></param>
		/// <param name="check"></param>
		private void updateSeriesLinkIcon(DataNode series, bool check)
		{
			// Writes the aspect only when its value differs; updatingLink is raised around the
			// write so SeriesChangeListener skips the resulting event and does not call linkSeries
			// again.
			SyncScroller.updatingLink = true;
			if (this.isLinked(series) != check)
			{
				series.setAspect(this.mirrorContext, 0, new java.lang.Integer(check ? 1 : 0));
			}
			SyncScroller.updatingLink = false;
		}

		/// <summary>
		/// scroll this viewer to the correct offset
		/// </summary>
		/// <param name="viewer"></param>
		private void scrollViewer(Viewer viewer)
		{
			// Viewers outside every link group are left alone.
			LinkGroup linkGroup = this.getLinkGroup(viewer);
			if (linkGroup == null)
			{
				return ;
			}
			DataIndexer dataIndexer = this.createIndexer(viewer);
			// The scroller's listener is taken off the indexer while this viewer is moved, so the
			// move is not propagated back, and it is attached again at the end.
			dataIndexer.removeListener();
			Viewer referenceViewer = linkGroup.getReferenceViewer();
			if (viewer != referenceViewer)
			{
				// The reference viewer itself is never moved; it only receives the listener.
				double location = this.getLocation(referenceViewer);
				this.scrollToLocation(viewer, location);
			}
			// This is the point where the viewer's indexer starts reporting user scrolling to
			// DataIndexerChangeListener.
			dataIndexer.addListener(this.dataIndexerChanged);
		}

		/// <summary>
		/// return the link group containing this viewer
		/// </summary>
		/// <param name="viewer"></param>
		/// <returns></returns>
		private LinkGroup getLinkGroup(Viewer viewer)
		{
			// Returns the first group, in list order, whose viewer set contains the viewer, or
			// null.
			for (int i = 0; i < this.linkGroupList.size(); i++)
			{
				LinkGroup linkGroup = (LinkGroup)this.linkGroupList.get(i);
				if (linkGroup.containsViewer(viewer))
				{
					return linkGroup;
				}
			}
			return null;
		}

		/// <summary>
		/// return the link group containing this series
		/// </summary>
		/// <param name="series"></param>
		/// <returns></returns>
		private LinkGroup getLinkGroup(DataNode series)
		{
			// Returns the first group, in list order, that contains the series, or null when the
			// series was never grouped.
			for (int i = 0; i < this.linkGroupList.size(); i++)
			{
				LinkGroup linkGroup = (LinkGroup)this.linkGroupList.get(i);
				if (linkGroup.containsSeries(series))
				{
					return linkGroup;
				}
			}
			return null;
		}

		/// <summary>
		/// return the location of this viewer
		/// </summary>
		/// <param name="viewer"></param>
		/// <returns></returns>
		private double getLocation(Viewer viewer)
		{
			// Reads the location of the image at the viewer's current indexer offset from the
			// LinkInfo of that image's source series; scrollToLocation converts this value back
			// into an offset for other viewers.
			DataView dataView = this.getDataView(viewer);
			DataIndexer dataIndexer = this.createIndexer(viewer);
			int offset = dataIndexer.getOffset();
			DataNode dataNode = dataView.image(new DataPoint(offset));
			DataNode sourceSeriesFromImage = DataModelUtil.getSourceSeriesFromImage(dataNode);
			LinkInfo linkInfo = (LinkInfo)sourceSeriesFromImage.getAspect(this, 6);
			double imageLocation = linkInfo.getImageLocation(dataNode);
			return imageLocation;
		}

		/// <summary>
		/// Takes this panel's progress data set from the progress hub (see ProgressHub).
		/// </summary>
		private void createProgressDataSet()
		{
			// The hub hands out the progress data set registered under "SyncScroller", which may
			// be null.
			progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("SyncScroller");
		}

		private void updateProgress(int total, int count)
		{
			// The progress data set is fetched again on every call, and nothing happens when the
			// hub returns none.
			this.createProgressDataSet();
			if (this.progressDataSet == null)
			{
				return ;
			}
			// A finished run (count equal to total) resets both values to 0, for example (100,
			// 100) becomes 0 and 0, while (100, 50) writes 100 and 50; each pair is written inside
			// beginUpdate/endUpdate.
			if (count == total)
			{
				this.progressDataSet.beginUpdate();
				this.progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, 0);
				this.progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, 0);
				this.progressDataSet.endUpdate();
			}
			else
			{
				this.progressDataSet.beginUpdate();
				this.progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, total);
				this.progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, count);
				this.progressDataSet.endUpdate();
			}
		}

		/// <summary>
		/// update the current series list and current link group list
		/// </summary>
		private void inputChanged()
		{
			// Called whenever the input port connects, disconnects or its source changes. With no
			// source or an empty one, every series is detached and marked unlinked, every group is
			// unlinked and dropped, link is switched off and policy returns to defaultPolicy,
			// which falls back to 2.
			if (this.inputDataSource == null || this.inputDataSource.content().size() == 0)
			{
				for (int i = 0; i < this.seriesList.size(); i++)
				{
					DataNode dataNode = (DataNode)this.seriesList.get(i);
					dataNode.removeListener(this.seriesSink);
					this.updateSeriesLinkIcon(dataNode, false);
				}
				this.seriesList.clear();
				for (int j = 0; j < this.linkGroupList.size(); j++)
				{
					LinkGroup linkGroup = (LinkGroup)this.linkGroupList.get(j);
					linkGroup.unlinkAllViewers();
				}
				this.linkGroupList.clear();
				this.getModel().setAt(SyncScroller.Model.link, 0, 0);
				int intAt = this.getModel().getIntAt(SyncScroller.Model.defaultPolicy, 0, 2);
				this.getModel().setAt(SyncScroller.Model.policy, 0, intAt);
				return ;
			}
			// drop series and groups from the previous input before adding the current ones
			for (int p = 0; p < this.seriesList.size(); p++)
			{
				((DataNode)this.seriesList.get(p)).removeListener(this.seriesSink);
			}
			// Unlike the empty-input branch above, the series keep their linked flag here, so
			// linkAllViewers can relink them after the rebuild.
			this.seriesList.clear();
			for (int q = 0; q < this.linkGroupList.size(); q++)
			{
				((LinkGroup)this.linkGroupList.get(q)).unlinkAllViewers();
			}
			this.linkGroupList.clear();
			// add series from input
			java.util.Iterator iterator = this.mirrorContext.studies().iterator();
			while (iterator.hasNext())
			{
				Study study = (Study)iterator.next();
				java.util.Iterator iterator2 = study.partitions().iterator();
				while (iterator2.hasNext())
				{
					Partition partition = (Partition)iterator2.next();
					DataNode dataNode2 = partition.node();
					this.seriesList.add(dataNode2);
					dataNode2.addListener(this.seriesSink);
					bool flag = false;
					// Only series whose view passes canBeLinked are grouped; each goes into the
					// first existing group that accepts it or into a new group indexed by the
					// current group count (0, 1, 2, …).
					if (this.canBeLinked(partition.review()))
					{
						for (int k = 0; k < this.linkGroupList.size(); k++)
						{
							LinkGroup linkGroup2 = (LinkGroup)this.linkGroupList.get(k);
							if (linkGroup2.belongs(dataNode2))
							{
								linkGroup2.addSeries(dataNode2);
								flag = true;
								break;
							}
						}
						if (!flag)
						{
							LinkGroup newLinkGroup = new LinkGroup(this, this.mirrorContext, this.linkGroupList.size());
							newLinkGroup.addSeries(dataNode2);
							this.linkGroupList.add(newLinkGroup);
						}
					}
				}
			}
			// Keeps later groups made by SeriesChangeListener from reusing an index given out
			// above.
			this.newGroupIndex = this.linkGroupList.size();
			DataSet model = this.getModel();
			// While link is already on, the rebuilt groups are relinked here.
			if (model.getIntAt(SyncScroller.Model.link, 0, 0) == 1)
			{
				for (int n = 0; n < this.linkGroupList.size(); n++)
				{
					this.linkAllViewers((LinkGroup)this.linkGroupList.get(n));
				}
			}
			// autoLink defaults to 0; when set, link is switched on, and a change of that
			// attribute is handled by ModelChangeListener.
			int autoLinkValue = model.getIntAt(SyncScroller.Model.autoLink, 0, 0);
			if (autoLinkValue == 1)
			{
				model.setAt(SyncScroller.Model.link, 0, 1);
			}
		}

		private int getLinkPolicy()
		{
			// Reads the policy attribute, defaulting to 2 (LinkPolicy.viewer) when it is missing.
			int intAt = this.getModel().getIntAt(SyncScroller.Model.policy, 0, 2);
			return intAt;
		}

		public virtual bool isRegisterable(Partition partition)
		{
			// A partition with no child nodes cannot be registered.
			if (partition.node().children().size() == 0)
			{
				return false;
			}
			DataNode dataNode = (DataNode)partition.node().children().get(0);
			// When the first child has children of its own, it must contain spatial slices to be
			// registerable.
			if (dataNode.children().size() > 0 && !lornevia.application.mirror.imaging.utilities.ImageUtils.hasSpatialSlices(dataNode))
			{
				return false;
			}
			// The partition is also rejected when image validation reports series info for either
			// code 4 or code 7.
			SeriesInfo seriesInfo = ImageValidation.getInstance().getSeriesInfo(partition.node(), 4);
			SeriesInfo seriesInfo2 = ImageValidation.getInstance().getSeriesInfo(partition.node(), 7);
			return seriesInfo == null && seriesInfo2 == null;
		}

		private void linkAllViewers(LinkGroup linkGroup)
		{
			// Starts from an empty group and relinks in viewerList order, which is sorted by pin
			// name; only viewers whose series is in the group and flagged as linked are added,
			// each scrolled to the reference position.
			linkGroup.unlinkAllViewers();
			for (int i = 0; i < this.viewerList.size(); i++)
			{
				Viewer viewer = (Viewer)this.viewerList.get(i);
				DataNode series = this.getSeries(viewer);
				if (linkGroup.containsSeries(series) && this.isLinked(series))
				{
					Viewer referenceViewer = linkGroup.getReferenceViewer();
					Xform xform = this.getXform(referenceViewer, viewer);
					linkGroup.linkViewer(viewer, series, xform);
					this.scrollViewer(viewer);
				}
			}
		}

		private bool canBeLinked(DataView dataView)
		{
			// Views with fewer than two images are never linkable. For a frame, its parent must
			// have spatial slices; otherwise the first image must have exactly 3 values under one
			// tag and 6 under the other.
			if (dataView.length(0) > 1)
			{
				DataNode dataNode = dataView.image(new DataPoint(0));
				if (lornevia.application.mirror.imaging.utilities.ImageUtils.isFrame(dataNode))
				{
					dataNode = dataNode.getParent();
					if (lornevia.application.mirror.imaging.utilities.ImageUtils.hasSpatialSlices(dataNode))
					{
						return true;
					}
				}
				else if (dataNode.sizeOf(2097202, 0) == 3 && dataNode.sizeOf(2097207, 0) == 6)
				{
					return true;
				}
			}
			return false;
		}

		[JavaFlags(4227077)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[InnerAttribute]
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			/// <summary>
			/// Accepts every candidate, so the sentry tracks the whole model data set.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public ModelQualifier(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// MODEL portal listener
		/// </summary>
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class ModelPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void connected(Pin pin)
			{
				// A pin without a wire is ignored; otherwise missing attributes are filled from
				// the template copy before the sentry starts watching the data set.
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet == null)
				{
					return ;
				}
				dataSet.complete(SyncScroller.Model.template());
				scroller.model.setDataSet(dataSet);
			}

			public virtual void disconnected(Pin pin)
			{
				// Detaches the sentry so model changes stop reaching ModelChangeListener.
				scroller.model.setDataSet(null);
			}

			public ModelPortListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class ProductPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void connected(Pin pin)
			{
				// The mirror context comes from the product and stays in use until this port
				// disconnects.
				IResponseProduct product = (IResponseProduct)pin.wire();
				scroller.mirrorContext = product.getMirrorContext();
			}

			public virtual void disconnected(Pin pin)
			{
				scroller.mirrorContext = null;
			}

			public ProductPortListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class ViewerPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void connected(Pin pin)
			{
				// The new viewer is added and the whole list re-sorted by pin name, which fixes
				// the order that linking and scroll propagation walk through.
				Viewer viewer = (Viewer)pin.wire();
				scroller.viewerList.add(viewer);
				java.util.Collections.sort(scroller.viewerList, scroller.viewerComparator);
				// Listening on the viewer's data port catches data views wired later; the view
				// already present, if any, is subscribed directly below.
				viewer.port("#DataPort").addListener(scroller.viewerDataPortSink);
				DataView dataView = scroller.getDataView(viewer);
				if (dataView != null)
				{
					dataView.addListener(scroller.dataViewChanged);
				}
			}

			public virtual void disconnected(Pin pin)
			{
				Viewer viewer = (Viewer)pin.wire();
				// Removal does not touch link groups or the indexer map; only this scroller's
				// listeners are taken off the viewer.
				scroller.viewerList.remove(viewer);
				viewer.port("#DataPort").removeListener(scroller.viewerDataPortSink);
				DataView dataView = scroller.getDataView(viewer);
				if (dataView != null)
				{
					dataView.removeListener(scroller.dataViewChanged);
				}
			}

			public ViewerPortListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// DATAPORT portal listener
		/// </summary>
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class ViewerDataPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void connected(Pin pin)
			{
				// Each data view wired to a watched viewer reports its changes to
				// DataViewChangeListener, which links or unlinks that viewer.
				DataView dataView = (DataView)pin.wire();
				dataView.addListener(scroller.dataViewChanged);
			}

			public virtual void disconnected(Pin pin)
			{
				DataView dataView = (DataView)pin.wire();
				dataView.removeListener(scroller.dataViewChanged);
			}

			public ViewerDataPortListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute]
		public class InputPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void connected(Pin pin)
			{
				// The source is stored and subscribed before inputChanged runs, because
				// inputChanged tests inputDataSource for null and emptiness.
				scroller.inputDataSource = (DataSource)pin.wire();
				scroller.inputDataSource.addListener(scroller.inputSourceChanged);
				scroller.inputChanged();
			}

			public virtual void disconnected(Pin pin)
			{
				// The field is cleared before inputChanged runs, so it takes its empty-input
				// branch and drops all series and groups.
				scroller.inputDataSource.removeListener(scroller.inputSourceChanged);
				scroller.inputDataSource = null;
				scroller.inputChanged();
			}

			public InputPortListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute]
		public class ModelChangeListener : StateChangeListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				// Looks at every attribute change in the event. A change of link relinks or
				// unlinks everything using the stored value. A change of policy relinks only while
				// link is 1, because every xform depends on the policy.
				DataSet model = scroller.getModel();
				bool relink = false;
				bool linked = false;
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange)e.get(i);
						if (attributeStateChange.tag() == SyncScroller.Model.link)
						{
							int linkValue = model.getIntAt(SyncScroller.Model.link, 0, 0);
							relink = true;
							linked = (linkValue == 1);
						}
						else if (attributeStateChange.tag() == SyncScroller.Model.policy)
						{
							int linkValue = model.getIntAt(SyncScroller.Model.link, 0, 0);
							if (linkValue == 1)
							{
								relink = true;
								linked = true;
							}
						}
					}
				}
				// linkAllSeries runs at most once per event, however many matching changes the
				// event holds.
				if (relink)
				{
					scroller.linkAllSeries(linked);
				}
			}

			public ModelChangeListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

		}

		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		public class DataViewChangeListener : DataSource.ChangeListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
			{
				// Fires when a viewer's data view changes. A non-empty view may need its viewer
				// added to a group; an empty one removes the viewer from its group.
				DataView dataView = (DataView)sender;
				if (dataView.length(0) > 0)
				{
					for (int i = 0; i < this.scroller.viewerList.size(); i++)
					{
						Viewer viewer = (Viewer)this.scroller.viewerList.get(i);
						DataView dataView2 = this.scroller.getDataView(viewer);
						if (dataView2 == dataView)
						{
							DataNode series = this.scroller.getSeries(viewer);
							if (series != null && this.scroller.isLinked(series))
							{
		 						for (int j = 0; j < this.scroller.linkGroupList.size(); j++)
								{
									LinkGroup linkGroup = (LinkGroup)this.scroller.linkGroupList.get(j);
									if (linkGroup.containsSeries(series))
									{
										// Only a viewer not yet in the group is linked, so
										// repeated view changes for an already linked viewer do
										// nothing.
										if (!linkGroup.containsViewer(viewer))
										{
											Viewer referenceViewer = linkGroup.getReferenceViewer();
											DataNode referenceSeries = this.scroller.getSeries(referenceViewer);
											Xform xform = null;
											// A saved xform between the reference series and this
											// series is preferred.
											if (referenceSeries != null)
											{
												xform = linkGroup.getLastSavedXform(referenceSeries, series);
											}
											if (xform == null)
											{
												if (referenceViewer == null)
												{
													xform = new Xform();
												}
												else
												{
													// The computed xform loses its Z translation: it is
													// taken into the image coordinates of the view's
													// first image, Z is set to 0 and it is converted
													// back to patient coordinates.
													DataNode dataNode = dataView.image(new DataPoint(0));
													xform = this.scroller.getXform(referenceViewer, viewer);
													double[] array = xform.getTranslation();
													Vector vector = new Vector(array);
													Matrix matrix = ImageTransform.patientToImageMatrix(dataNode);
													vector = Vector.multiply(matrix, vector);
													vector.set(2, 0.0);
													matrix = ImageTransform.imageToPatientMatrix(dataNode);
													vector = Vector.multiply(matrix, vector);
													xform.setTranslation(vector.toArray());
												}
											}
											linkGroup.linkViewer(viewer, series, xform);
											this.scroller.scrollViewer(viewer);
										}
										// Only the first group containing the series is
										// considered, and the loop over viewers stops at the first
										// viewer showing this view.
										break;
									}
								}
							}
							break;
						}
					}
					return ;
				}
				// dataView is cleared out.
				for (int k = 0; k < this.scroller.viewerList.size(); k++)
				{
					Viewer viewer2 = (Viewer)this.scroller.viewerList.get(k);
					DataView dataView3 = this.scroller.getDataView(viewer2);
					if (dataView3 == dataView)
					{
						for (int l = 0; l < this.scroller.linkGroupList.size(); l++)
						{
							LinkGroup linkGroup2 = (LinkGroup)this.scroller.linkGroupList.get(l);
							if (linkGroup2.containsViewer(viewer2))
							{
								Viewer referenceViewer2 = linkGroup2.getReferenceViewer();
								// Losing the reference viewer's view forces a full relink of the
								// group; any other viewer simply leaves it.
								if (viewer2 == referenceViewer2)
								{
									this.scroller.linkAllViewers(linkGroup2);
								}
								else
								{
									linkGroup2.unlinkViewer(viewer2);
								}
								break;
							}
						}
						break;
					}
				}
			}
			public DataViewChangeListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[InnerAttribute]
		public class InputChangeListener : DataSource.ChangeListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
			{
				// reinitialize the link list if source data has changed.
				scroller.inputChanged();
			}

			public InputChangeListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/imaging/utilities/DataIndexer+ChangeListener;")]
		[InnerAttribute]
		public class DataIndexerChangeListener : DataIndexer.ChangeListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void changed(DataIndexer source)
			{
				// Scrolls caused by scrollToLocation are ignored, so a propagated scroll does not
				// start another round.
				if (this.scroller.linkScroll)
				{
					return ;
				}
				for (int i = 0; i < this.scroller.viewerList.size(); i++)
				{
					Viewer viewer = (Viewer)this.scroller.viewerList.get(i);
					// createIndexer returns the stored indexer for each viewer, so the identity
					// test finds the viewer whose indexer fired.
					DataIndexer dataIndexer = this.scroller.createIndexer(viewer);
					if (dataIndexer == source)
					{
						DataView dataView = this.scroller.getDataView(viewer);
						if (dataView.length(0) > 0)
						{
							LinkGroup linkGroup = this.scroller.getLinkGroup(viewer);
							if (linkGroup != null)
							{
								// The location is read from the scrolling viewer, and every other
								// viewer in the same group is moved to it; viewers in other groups
								// are unaffected.
								double location = this.scroller.getLocation(viewer);
								for (int j = 0; j < this.scroller.viewerList.size(); j++)
								{
									Viewer viewer2 = (Viewer)this.scroller.viewerList.get(j);
									if (viewer2 != viewer && linkGroup.containsViewer(viewer2))
									{
										this.scroller.scrollToLocation(viewer2, location);
									}
								}
							}
						}
						break;
					}
				}
			}

			public DataIndexerChangeListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[InnerAttribute]
		public class SeriesChangeListener : StateChangeListener
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private SyncScroller scroller;
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				// Skips events raised by updateSeriesLinkIcon, and handles only aspect changes
				// made in the current mirror context.
				if (SyncScroller.updatingLink)
				{
					return ;
				}
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AspectStateChange)
					{
						AspectStateChange aspectStateChange = (AspectStateChange)e.get(i);
						if (aspectStateChange.context() == this.scroller.mirrorContext)
						{
							DataNode dataNode = (DataNode)source;
							// Aspect 0 is the linked flag: the series is linked or unlinked to
							// match its new value.
							if (aspectStateChange.tag() == 0)
							{
								this.scroller.linkSeries(dataNode, this.scroller.isLinked(dataNode));
							}
							if (aspectStateChange.tag() == 1)
							{
								bool flag = false;
								for (int j = 0; j < this.scroller.linkGroupList.size(); j++)
								{
									LinkGroup linkGroup = (LinkGroup)this.scroller.linkGroupList.get(j);
									// For aspect 1, a series is taken out of its group when it is
									// the group's only member or no longer belongs to it; a series
									// found in no group is not regrouped.
									if (linkGroup.containsSeries(dataNode) && (linkGroup.getSeriesList().size() == 1 || !linkGroup.belongs(dataNode)))
									{
										flag = true;
										if (this.scroller.isLinked(dataNode))
										{
											for (int k = 0; k < this.scroller.viewerList.size(); k++)
											{
												Viewer viewer = (Viewer)this.scroller.viewerList.get(k);
												DataNode series = this.scroller.getSeries(viewer);
												if (series == dataNode)
												{
													linkGroup.unlinkViewer(viewer);
												}
											}
										}
										linkGroup.removeSeries(dataNode);
										// A group left without series is removed from the list.
										if (linkGroup.getSeriesList().size() == 0)
										{
											this.scroller.linkGroupList.remove(linkGroup);
										}
										break;
									}
								}
								if (flag)
								{
									// The series then joins the first group that accepts it, or a
									// new group when none does.
									bool found = false;
									LinkGroup linkGroup2 = null;
									for (int l = 0; l < this.scroller.linkGroupList.size(); l++)
									{
										linkGroup2 = (LinkGroup)this.scroller.linkGroupList.get(l);
										if (linkGroup2.belongs(dataNode))
										{
											found = true;
											linkGroup2.addSeries(dataNode);
											break;
										}
									}
									if (!found)
									{
										this.scroller.newGroupIndex = this.scroller.newGroupIndex + 1;
										linkGroup2 = new LinkGroup(this.scroller, this.scroller.mirrorContext, this.scroller.newGroupIndex);
										linkGroup2.addSeries(dataNode);
										this.scroller.linkGroupList.add(linkGroup2);
									}
									if (this.scroller.isLinked(dataNode))
									{
										// If the series is flagged as linked, its viewers are
										// linked to the new group with one xform computed from the
										// first matching viewer and then scrolled.
										Xform xform = null;
										for (int m = 0; m < this.scroller.viewerList.size(); m++)
										{
											Viewer viewer2 = (Viewer)this.scroller.viewerList.get(m);
											DataNode series2 = this.scroller.getSeries(viewer2);
											if (series2 == dataNode)
											{
												Viewer referenceViewer = linkGroup2.getReferenceViewer();
												if (xform == null)
												{
													xform = this.scroller.getXform(referenceViewer, viewer2);
												}
												linkGroup2.linkViewer(viewer2, dataNode, xform);
												this.scroller.scrollViewer(viewer2);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			public SeriesChangeListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(33)]
		[InnerAttribute]
		[JavaInterfaces("1;java/lang/Runnable;")]
		public class Registration : java.lang.Runnable
		{
			private RegistrationListener listener = null;
			private lornevia.application.imaging.utilities.RegistrationManager registrationManager;
			private Partition referencePartition;
			private Partition comparePartition;
			[EditorBrowsable(EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private SyncScroller scroller;
			public Registration(SyncScroller scroller, Partition referencePartition, Partition comparePartition, RegistrationListener listener)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
				this.listener = listener;
				this.referencePartition = referencePartition;
				this.comparePartition = comparePartition;
			}

			public virtual void run()
			{
				// Runs the registration of the compare partition against the reference partition
				// and always reports a default Xform unless a valid result is found. Progress is
				// reported at 50 and 80 out of 100 around the work, and always at 100 at the end.
				this.registrationManager = new lornevia.application.imaging.utilities.RegistrationManager();
				Xform xform = new Xform();
				// When the reference view cannot be assigned, no registration happens and the
				// default Xform is reported as the result.
				if (this.registrationManager.assignReferenceDataView(this.referencePartition.review(), "autoAdjust.par"))
				{
					if (this.listener != null)
					{
						this.listener.registrationProgress(100, 50);
					}
					if (this.registrationManager.doRegistrationSynchronous(this.comparePartition.review()))
					{
						double[] angles = this.registrationManager.getAngles();
						// The result is accepted only when the first two angles are each less than
						// 30 from zero, for example 29.9 passes and 30 fails; otherwise the
						// default Xform is kept.
						if (this.closeEnough(angles[0], 0.0, 30.0) && this.closeEnough(angles[1], 0.0, 30.0))
						{
							double[] translation = this.registrationManager.getTranslation();
							double[] rotation = this.registrationManager.getRotation();
							double[] array = new double[3];
							array[0] = 1.0;
							array[1] = 1.0;
							array[2] = 1.0;
							xform = this.calculateDataRegistrationXform(translation, rotation, array);
						}
					}
					if (this.listener != null)
					{
						this.listener.registrationProgress(100, 80);
					}
					// The reference view is released once registration has finished, whatever its
					// outcome.
					this.registrationManager.assignReferenceDataView(null, null);
				}
				// registrationFinished is called from this job, so it runs where the pool runs the
				// job.
				if (this.listener != null)
				{
					this.listener.registrationProgress(100, 100);
					this.listener.registrationFinished(this.referencePartition.node(), this.comparePartition.node(), xform);
				}
			}

			private bool closeEnough(double d1, double d2, double accuracy)
			{
				// Strict comparison: a difference exactly equal to accuracy is not close enough.
				return (java.lang.Math.abs(d1 - d2) < accuracy) ? true : false;
			}

			private Xform calculateDataRegistrationXform(double[] stackTranslation, double[] stackRotation, double[] stackScale)
			{
				// The nine rotation values are read row by row into a 3×3 matrix, so index i * 3 +
				// j is row i, column j.
				Vector translation = new Vector(stackTranslation[0], stackTranslation[1], stackTranslation[2]);
				Matrix matrix = new Matrix();
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						matrix.set(i, j, stackRotation[i * 3 + j]);
					}
				}
				DataNode dataNode = this.referencePartition.review().image(new DataPoint(0));
				Matrix matrix2 = ImageTransform.patientToImageMatrix(dataNode);
				DataNode dataNode2 = this.comparePartition.review().image(new DataPoint(0));
				Matrix matrix3 = ImageTransform.patientToImageMatrix(dataNode2);
				// The rotation is re-expressed between the two series' orientations: the reference
				// patient-to-image matrix transposed, times the rotation, times the compare
				// patient-to-image matrix.
				matrix = Matrix.multiply(matrix2.transpose(), Matrix.multiply(matrix, matrix3));
				// The translation is negated and mapped through the new rotation times the inverse
				// of the compare patient-to-image matrix.
				translation = Vector.multiply(Matrix.multiply(matrix, matrix3.invert()), translation.scale(-1.0));
				double[] array = new double[9];
				double[] array2 = new double[3];
				array2[0] = translation.x();
				array2[1] = translation.y();
				array2[2] = translation.z();
				for (int k = 0; k < 3; k++)
				{
					for (int l = 0; l < 3; l++)
					{
						array[k * 3 + l] = matrix.get(k, l);
					}
				}
				// The rotation is flattened back row by row into nine values, with the scale
				// passed through unchanged (1 on each axis as called from run).
				Xform xform = new Xform(array, array2, stackScale);
				return xform;
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}

		}

		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/mirror/ui/syncscroller/SyncScroller+RegistrationListener;")]
		[InnerAttribute]
		public class RegistrationProgressListener : RegistrationListener
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;
			public virtual void registrationProgress(int total, int count)
			{
				// Forwards progress to updateProgress, which clears the bar when count reaches
				// total.
				this.scroller.updateProgress(total, count);
			}

			public virtual void registrationFinished(DataNode referenceSeries, DataNode series, Xform xform)
			{
				// A result is applied only while the series is still tracked and the policy is
				// still 0 (registration), and only if the group's reference viewer still shows the
				// reference series used for the registration.
				if (this.scroller.seriesList.contains(series) && this.scroller.getLinkPolicy() == 0)
				{
					LinkGroup linkGroup = this.scroller.getLinkGroup(series);
					Viewer referenceViewer = linkGroup.getReferenceViewer();
					DataNode series2 = this.scroller.getSeries(referenceViewer);
					if (series2 == referenceSeries)
					{
						for (int i = 0; i < this.scroller.viewerList.size(); i++)
						{
							Viewer viewer = (Viewer)this.scroller.viewerList.get(i);
							DataNode series3 = this.scroller.getSeries(viewer);
							if (series3 == series)
							{
								// All viewers of the series are first unlinked and then linked
								// again with the registered xform and scrolled, so the group picks
								// up the new transform.
								linkGroup.unlinkViewer(viewer);
							}
						}
						for (int j = 0; j < this.scroller.viewerList.size(); j++)
						{
							Viewer viewer2 = (Viewer)this.scroller.viewerList.get(j);
							DataNode series4 = this.scroller.getSeries(viewer2);
							if (series4 == series)
							{
								linkGroup.linkViewer(viewer2, series, xform);
								this.scroller.scrollViewer(viewer2);
							}
						}
					}
				}
			}
			public RegistrationProgressListener(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		[JavaInterfaces("1;java/util/EventListener;")]
		[JavaInterface]
		[JavaFlags(1545)]
		public interface RegistrationListener : java.util.EventListener
		{
			/// <summary>
			/// Progress
			/// </summary>
			/// <param name="total"></param>
			/// <param name="count"></param>
			void registrationProgress(int total, int count);

			/// <summary>
			/// Finished registration
			/// </summary>
			/// <param name="referenceSeries"></param>
			/// <param name="series"></param>
			/// <param name="xform"></param>
			void registrationFinished(DataNode referenceSeries, DataNode series, Xform xform);
		}

		[InnerAttribute]
		[JavaInterfaces("1;java/util/Comparator;")]
		[JavaFlags(32)]
		public class ViewerComparator : java.util.Comparator
		{
			[JavaFlags(32770)]
			[EditorBrowsable(EditorBrowsableState.Never)]
			private SyncScroller scroller;

			/// <summary>
			/// Compares the pin names of two viewers ordinally; a viewer not found on the VIEWER
			/// port has an empty name and sorts first.
			/// </summary>
			public virtual int compare(System.Object o1, System.Object o2)
			{
				Viewer viewer = (Viewer)o1;
				System.String viewerPin = this.scroller.getViewerPin(viewer);
				Viewer viewer2 = (Viewer)o2;
				System.String viewerPin2 = this.scroller.getViewerPin(viewer2);
				return System.String.CompareOrdinal(viewerPin, viewerPin2);
			}

			public ViewerComparator(SyncScroller scroller)
			{
				this.scroller = scroller;
				if (scroller == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(scroller);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}

/*
 * Assembles a hot-spot review page from parts that arrive one by one through named ports: a
 * control model, a viewer, an optional data registration, a hotspot object, a 3D renderer and any
 * number of data inputs. Each port callback first tears the page down with destroy() and then
 * calls build(). build() only runs once isReadyToBuild() passes. It then creates one output view
 * per hotspot and per view, and wires those views into the renderer, registration, hotspot, value
 * and cross-reference objects; destroy() undoes these steps in reverse order. Paging moves offset
 * and connects the images of newly visible hotspots. Listeners learn of changes through ready,
 * page and SUV events.
 */
using System;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.ui.hotspot.events;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using lornevia.util;
using lornevia.data.dicom;
namespace lornevia.application.ui.hotspot
{
	public partial class HotSpotReviewCore : lornevia.core.PortalImpl, HotSpotReview
	{
		 private const int UNLIMITED = 2147483647;
		 /// <summary>
		 /// isReadyToBuild and buildRegistration compare the source count against this value, so
		 /// more than one source needs a registration. isReadyToBuild also uses it as the minimum
		 /// number of hotspot names.
		 /// </summary>
		 private const int DEFAULT_MIN_SOURCES = 1;
		 private const int DEFAULT_MAX_SOURCES = 2;
		 private const int DEFAULT_ROWS = 4;
		 private const int DEFAULT_COLS = 2;
		 /// <summary>
		 /// Value of current whenever the page is not built.
		 /// </summary>
		 private const int NO_SELECTION = -1;
		 /// <summary>
		 /// Port added to the viewer on demand and the pin name under which the cross-reference
		 /// object is connected to it.
		 /// </summary>
		 private const string XREFPORT = "#XRefPort";
		 private const string XREFPIN = "xref";

		 // data model tags
		 private const int CONFIG_NAME_TAG = 1074221056;
		 private const int CONFIG_VALUE_TAG = 1074221060;
		 private const int CONFIG_IMAGES_TAG = 1074221062;
		 private const int CONFIG_PIN_TAG = 1074221066;
		 private const int CONFIG_POINT_TAG = 1074221067;
		 private const int CURRENCY_VALUE_TAG = 1074221068;
		 private const int ACTIVATIONS_TAG = 1074221088;
		 private const int XREF_INTERSECTION_TYPE_TAG = 1074221840;
		 private const int XREF_INTERSECTIONS_TAG = 1074221841;
		 private const int INSTANCE_INDEX_TAG = 2097171;
		 private const int SERIES_INSTANCE_TAG = 537350471;
		 private const int TEXT_FONT_TAG = 536940653;
		 private const int TEXT_COLOR_TAG = 536940707;
		 private const int TEXT_OBJECTS_TAG = 7340040;
		 private const int TEXT_BOUNDS_TAG = 7340052;
		 private const int VOLUME_ORIGIN_ASPECT = 5;
		 private const int MIN_SOURCES_TAG = 1695093032;
		 private const int MAX_SOURCES_TAG = 1695093033;
		 private const int REQUIRED_PINS_TAG = 1695093034;
		 private const int ALWAYS_ACTIVE_TAG = 1695093035;
		 private const int HOTSPOT_NAMES_TAG = 1695093045;
		 private const int HOTSPOT_ACTIVATIONS_TAG = 1695093046;
		 private const int HOTSPOT_VIEW_TAG = 1695093047;
		 private const int HOTSPOT_REGISTERED_TAG = 1695093052;
		 private const int HOTSPOT_PIN_TAG = 1695093053;
		 private const int HOTSPOT_POINT_TAG = 1695093054;
		 private const int HOTSPOT_ACTIVATION_NAME_TAG = 1695093055;
		 private const int ROWS_TAG = 1695093066;
		 private const int COLUMNS_TAG = 1695093067;
		 private const int PIN_PRIORITY_TAG = 1695093068;
		 private const int REGISTRATION_SELECTOR_TAG = 1695093069;
		 private const int PIN_ACTIVATIONS_TAG = 1695093070;
		 private const int GROUP_PREFIXES_TAG = 1695093071;
		 private const int REGISTRATIONS_TAG = 1695093140;
		 private const int IDENTIFIER_TAG = 1695093141;
		 private const int REGISTRATION_GROUPS_TAG = 1695093146;
		 private const int REGISTRATION_MEMBERS_TAG = 1695093150;
		 private const int MEMBER_SOURCE_TAG = 1695093151;
		 private const int MEMBER_OFFSET_TAG = 1695093152;
		 private const int MEMBER_ACTIVATION_TAG = 1695093153;
		 private const int EDITABLE_TAG = 1695093155;
		 private const int VALUE_REGISTERED_TAG = 1695093312;
		 private const int VALUE_GROUPS_TAG = 1695093313;
		 private const int VALUE_KEY_TAG = 1695093314;
		 private const int VALUE_TEXTS_TAG = 1695093315;
		 private const int VALUE_SOURCE_TAG = 1695093316;
		 private const int VALUE_INDEX_TAG = 1695093317;
		 private const int VALUE_VALUE_TAG = 1695093318;
		 private const int VALUE_STYLE_TAG = 1695093319;
		 private const int VALUE_DISPLAY_TAG = 1695093320;
		 private const int VALUE_ITALIC_TAG = 1695093321;
		 private const int VALUE_OVERWRITE_TAG = 1695093324;
		 private const int VALUE_REPORTING_TAG = 1695093325;
		 private const int VALUE_MODALITY_TAG = 1695093326;

		 /// <summary>
		 /// Default data point, used to reach the first image and presentation of a data view.
		 /// </summary>
		 private static readonly lornevia.data.DataPoint FIRST = new lornevia.data.DataPoint();

		 /// <summary>
		 /// Ordering handed to every Source's combined output viewlet.
		 /// </summary>
		 private static readonly java.util.Comparator instanceComparator = new InstanceIndexComparator();

		 private static lornevia.data.model.DataSet outputTemplate = null;
		 private static lornevia.data.model.DataSet hsvgTemplate = null;
		 private static lornevia.data.model.DataSet xrefTemplate = null;

		 private static readonly lornevia.core.ContextAspectFactory volumeContext = new VolumeContext();

		 private Portal.Listener modelPortSink;
		 private Portal.Listener viewerPortSink;
		 private Portal.Listener registrationPortSink;
		 private Portal.Listener dataPortSink;
		 private Portal.Listener hotspotPortSink;
		 private Portal.Listener renderer3dPortSink;
		 /// <summary>
		 /// Holds the control model. ModelQualifier accepts every candidate dataset, and modelSink
		 /// rebuilds the page on any attribute change.
		 /// </summary>
		 private readonly DataSentry model;
		 private readonly StateChangeListener modelSink;

		 private Portal.Listener hotspotModelPortSink;
		 private readonly StateChangeListener hotspotModelSink;

		 private readonly DataIndexer.ChangeListener indexerSink;

		 private readonly StateChangeListener currencySink;

		 /// <summary>
		 /// Re-entry guard for BaseplaneChangeListener. Its own edit of a hotspot activation could
		 /// otherwise raise further base-plane events while it is still running.
		 /// </summary>
		 private bool ignoreBasePlaneChanges = false;
		 private readonly StateChangeListener baseplaneSink;

		 private DataSource.ChangeListener sourceChangeSink;

		 private readonly StateChangeListener hotspotValueGroupSink;

		 /// <summary>
		 /// The port names here must match the strings passed to port() elsewhere. The constructor
		 /// attaches listeners to six of these ports but not to #ControlPort.
		 /// </summary>
		 private static Port.Definition[] portDefinitions = new Port.Definition[] {new Port.Definition("#ControlPort"), new Port.Definition("#ModelPort"), new Port.Definition("#ViewerPort"), new Port.Definition("#RegistrationPort"), new Port.Definition("#DataPort"), new Port.Definition("#HotSpotPort"), new Port.Definition("#Renderer3DPort")};



		 private lornevia.application.core.interfaces.Logger logger = null;

		 private EventMulticaster multicaster = null;

		 private bool built = false;
		 private Viewer viewer = null;
		 private DataRegistration registration = null;
		 /// <summary>
		 /// One Source per data pin connected so far, in connection order. availableSources is the
		 /// subset that updateAvailableSources picks. activeSources is the snapshot of that subset
		 /// taken by buildOutputs, so teardown works on the set that was actually built.
		 /// </summary>
		 private java.util.List sources = new java.util.ArrayList();
		 private HotSpot hotspot = null;
		 private HotSpotValue hotspotValue = null;
		 private java.util.List hotspotValueGroups = new java.util.ArrayList();
		 private Renderer3D renderer3d = null;
		 private DataIndexer indexer = null;
		 private DataRegistrationBundle registrationBundle = null;
		 private java.util.List availableSources = new java.util.ArrayList();
		 private java.util.List activeSources = new java.util.ArrayList();
		 /// <summary>
		 /// Per-image views already wired on pages shown so far. Connections accumulate here until
		 /// destroy clears the list.
		 /// </summary>
		 private java.util.List activeImages = new java.util.ArrayList();
		 private CrossReference xref = null;
		 private DataSentry hotspotModel = new DataSentry();
		 private java.util.List baseplaneSentries = new java.util.ArrayList();

		 /// <summary>
		 /// Index of the first hotspot on the visible page. It counts hotspots, not images.
		 /// </summary>
		 private int offset = 0;

		 /// <summary>
		 /// Hotspot under the viewer's currency: offset plus the currency value divided by
		 /// Views.COUNT.
		 /// </summary>
		 private int current = NO_SELECTION;

		 /// <summary>
		 /// Total hotspot names, fixed when build runs.
		 /// </summary>
		 private int count = 0;

		 private bool pageSelected = false;

		 private bool showSUV = false;

		 /// <summary>
		 /// All listener objects are created before any is attached, so the port callbacks that
		 /// later call setControlModel, setViewer and the other setters always find their helper
		 /// listeners in place.
		 /// </summary>
		 public HotSpotReviewCore(Portal owner) : base(owner, portDefinitions)
		 {
			modelPortSink = new ModelPortListener(this);
			viewerPortSink = new ViewerPortListener(this);
			registrationPortSink = new RegistrationPortListener(this);
			dataPortSink = new DataPortListener(this);
			hotspotPortSink = new HotSpotPortListener(this);
			renderer3dPortSink = new Renderer3DPortListener(this);
			model = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelChangeListener(this);
			hotspotModelPortSink = new HotSpotModelPortListener(this);
			hotspotModelSink = new HotSpotModelChangeListener(this);
			indexerSink = new IndexerChangeListener(this);
			currencySink = new CurrencyChangeListener(this);
			baseplaneSink = new BaseplaneChangeListener(this);
			sourceChangeSink = new SourceChangeListener(this);
			hotspotValueGroupSink = new HotSpotValueGroupChangeListener(this);

			logger = Log.getLogger(this);
			logger.info("HotSpotReviewCore instantiation started.");

			port("#ModelPort").addListener(modelPortSink);
			port("#ViewerPort").addListener(viewerPortSink);
			port("#RegistrationPort").addListener(registrationPortSink);
			port("#DataPort").addListener(dataPortSink);
			port("#HotSpotPort").addListener(hotspotPortSink);
			port("#Renderer3DPort").addListener(renderer3dPortSink);
			model.addListener(modelSink);
			hotspotModel.addListener(hotspotModelSink);
		 }

		 //-------------------------------------------------------------------------
		 // Localization


		 private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		 /// <summary>
		 /// Lazily binds the shared resource manager once per process. The null check is repeated
		 /// inside the lock on the lrm array, so concurrent first callers bind it only once.
		 /// </summary>
		 private static LocaleResourceManager LrmInstance
		 {
			 get
			 {
				 if (lrm[0] == null)
				 {
					 lock(lrm)
					  {
						 if (lrm[0] == null)
						 {
							 lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
						 }
					 }
				 }
				 return lrm[0];
			 }

		 }
		 private static java.lang.Class klass = java.lang.Class.FromType(typeof(HotSpotReviewCore));
		 private static string fileBase = "lornevia.application.ui.HotSpotReviewCore.properties.HotSpotReviewCore";

		 /// <summary>
		 /// Looks up a localized string for this class from the fileBase resource bundle through
		 /// the shared manager.
		 /// </summary>
		 public static string getStringResource(string key)
		 {
			 return LrmInstance.getStringResource(klass, fileBase, key);
		 }

		 /// <summary>
		 /// A null listener is ignored. The multicaster is created on the first add.
		 /// </summary>
		 public virtual void addListener(HotSpotReviewListener listener)
		 {
			  if (listener == null)
			  {
					return;
			  }
			  if (multicaster == null)
			  {
					multicaster = new EventMulticaster();
			  }
			  multicaster.add(listener);
		 }

		 /// <summary>
		 /// The multicaster is dropped once empty, so raiseEvent does nothing until another
		 /// listener is added.
		 /// </summary>
		 public virtual void removeListener(HotSpotReviewListener listener)
		 {
			  if (listener == null || multicaster == null)
			  {
					return;
			  }
			  multicaster.remove(listener);
			  if (multicaster.isEmpty())
			  {
					multicaster = null;
			  }
		 }

		 public virtual bool isReady()
		 {
			  return built;
		 }

		 public virtual int getOffset()
		 {
			  return offset;
		 }

		 /// <summary>
		 /// The offset must lie in [0, count) and the page must be built. The indexer is positioned
		 /// in images, not hotspots: offset 2 with Views.COUNT of 3 gives indexer offset 6.
		 /// calcCurrent then re-derives the current hotspot, and updateActiveImages wires any
		 /// images on the new page that were not connected before.
		 /// </summary>
		 public virtual void setOffset(int offset)
		 {
			if (isReady() && indexer != null && offset >= 0 && offset < count)
			{
				 logger.debug("UI has asked to change first hotspot to [" + offset + "].");
				 this.offset = offset;
				 indexer.setOffset(offset * Views.COUNT);
				 this.calcCurrent();
				 this.updateActiveImages();
			}
			else
			{
				 logger.warning("UI has requested a change in offset at an inappropriate time, ignoring...");
			}
		 }

		 public virtual int getCurrent()
		 {
			  return current;
		 }

		 public virtual int getCount()
		 {
			  return count;
		 }

		 public virtual bool showSUVonReviewBar()
		 {
			  return showSUV;
		 }

		 /// <summary>
		 /// The page size is rows times columns from the control model, for example 4 rows by 2
		 /// columns gives 8 hotspots per page. It is 0 when the model or either value is missing,
		 /// in which case updateActiveImages connects nothing.
		 /// </summary>
		 public virtual int getPageSize()
		 {
			  return this.Rows * this.Cols;
		 }

		 /// <summary>
		 /// Unknown or out-of-range hotspots give an empty string instead of null.
		 /// </summary>
		 public virtual string getName(int index)
		 {
			 string name = this.getHotSpotName(index);
			 return name != null ? name : "";
		 }

		 /// <summary>
		 /// Finds the first active source whose first input dataset has the modality "PT", ignoring
		 /// case. The value-group key is the hotspot name followed by that source's pin name, so
		 /// hotspot "A" on pin "PET" looks for "AHotSpotReview.PET". Among the groups with that key
		 /// and an empty style, the last one read wins. Without a match the value stays -1 and an
		 /// empty string is returned.
		 /// </summary>
		 public virtual string getSUV(int hotspotIndex)
		 {
			 double value = -1;
			 Source pet = null;
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 if (MeasureUtils.getModality((DataSet)source.getOutput().content().iterator().next()).Equals("PT", StringComparison.OrdinalIgnoreCase))
				 {
					 pet = source;
					 break;
				 }
			 }
			 if (pet != null && hotspotValue.getModel() != null && hotspotValue.getModel().contains(VALUE_GROUPS_TAG))
			 {
				 string key = this.getHotSpotName(hotspotIndex) + this.buildPinName(pet);
				 SequenceAttribute values = (SequenceAttribute)hotspotValue.getModel().get(VALUE_GROUPS_TAG);
				 if (values != null)
				 {
					 java.util.Iterator valueIterator = values.iterator();
					 while (valueIterator.hasNext())
					 {
						DataSet item = (DataSet)valueIterator.next();
						 if (item != null && item.getStringAt(VALUE_KEY_TAG, 0, "").Equals(key) && item.getStringAt(VALUE_STYLE_TAG, 0, "").Equals(""))
						 {
							 value = item.getDoubleAt(VALUE_VALUE_TAG, 0, -1);
						 } 
					 }
				 }
			 }
			 // The label combines the short name of the current SUV mode with the formatted value.
			 // It is only produced for a value of zero or more.
			 return value >= 0 ? SuvUtils.suvModeShortLabel(SuvUtils.getCurrentSuvType()) + ": " + SuvUtils.suvToString(value) : "";
		 }

		 //-------------------------------------------------------------------------

		 private void setControlModel(DataSet controlModel)
		 {
			 // Acts only when a different dataset arrives. A non-null model is first completed
			 // from the hotspotreview.xml template. showSUV is then read from the
			 // #showSUVonReviewBar config property, and only "Y" in any case turns it on. With a
			 // null model, or with no such property, showSUV keeps its previous value.
			 if (controlModel != model.getDataSet())
			 {
				 this.destroy();
				 if (controlModel != null)
				 {
					 controlModel.complete(HotSpotUI.Model.template("hotspotreview.xml"));
				 }
				 model.setDataSet(controlModel);
				 DataEntity[] elements = controlModel != null ? controlModel.select(".//config:Property[" + "config:name" + "='" + "#showSUVonReviewBar" + "']") : null;
				 if (elements != null && elements.Length > 0)
				 {
					 DataSet propertyDataSet = (DataSet)elements[0];
					 showSUV = propertyDataSet.getStringAt(CONFIG_VALUE_TAG, 0, "N")
							.Equals("Y", StringComparison.OrdinalIgnoreCase);
				 }


				 this.build();
			 }
		 }

		 /// <summary>
		 /// Swapping the viewer rebuilds everything, because the viewer's ports and currency hold
		 /// per-build connections.
		 /// </summary>
		 private void setViewer(Viewer viewer)
		 {
			 if (this.viewer != viewer)
			 {
				 this.destroy();
				 this.viewer = viewer;
				 this.build();
			 }
		 }

		 /// <summary>
		 /// Appends the Source and then looks it up by name. With a duplicate pin name, getSource
		 /// returns the earlier entry, and only that entry gets the input change listener. The page
		 /// rebuilds only if the chosen set of available sources changes.
		 /// </summary>
		 private void addSource(string pinName)
		 {
			 if (pinName == null)
			 {
				 throw new AppIllegalArgumentException("Cannot specify null pin name to addSource( ).");
			 }
			 sources.add(new Source(this, pinName));
			 Source source = this.getSource(pinName);
			 if (source != null)
			 {
                source.getInput().addListener(sourceChangeSink);
				 if (this.updateAvailableSources())
				 {
					 this.destroy();
					 this.build();
				 }
			 }
			 else
			 {
				 logger.error("Could not retrieve source that was just added.");
			 }
		 }

		 /// <summary>
		 /// sources.remove matches through Source.Equals, that is by pin name. The input change
		 /// listener is detached before the available set is recomputed.
		 /// </summary>
		 private void removeSource(string pinName)
		 {
			 if (pinName == null)
			 {
				 throw new AppIllegalArgumentException("Cannot specify null pin name to addSource( ).");
			 }
			 Source source = this.getSource(pinName);
			 if (source != null)
			 {
				 sources.remove(source);
                source.getInput().removeListener(sourceChangeSink);
				 if (this.updateAvailableSources())
				 {
					 this.destroy();
					 this.build();
				 }
			 }
			 else
			 {
				 logger.error("Could not retrieve source that is being removed.");
			 }
		 }

		 /// <summary>
		 /// Always rebuilds, even for the same hotspot. The model-port listener moves from the old
		 /// hotspot to the new one, and hotspotModel is pointed at the new hotspot's model so name
		 /// changes trigger rebuilds.
		 /// </summary>
		 private void setHotSpot(HotSpot hotspot)
		 {
			 this.destroy();
			 if (this.hotspot != null)
			 {
				 hotspotModel.setDataSet(null);
                this.hotspot.port("#ModelPort").removeListener(hotspotModelPortSink);
			 }
			 this.hotspot = hotspot;
			 if (this.hotspot != null)
			 {
                this.hotspot.port("#ModelPort").addListener(hotspotModelPortSink);
				 hotspotModel.setDataSet(this.hotspot.getModel());
			 }
			 this.build();
		 }

		 /// <summary>
		 /// A null registration is allowed, but isReadyToBuild then refuses to build while more
		 /// than one source is available.
		 /// </summary>
		 private void setDataRegistration(DataRegistration registration)
		 {
			 this.destroy();
			 this.registration = registration;
			 this.build();
		 }

		 private void setRenderer3D(Renderer3D renderer3d)
		 {
			 this.destroy();
			 this.renderer3d = renderer3d;
			 this.build();
		 }

		 /// <summary>
		 /// Every part must be present: control model, page selection (unless always active),
		 /// viewer, at least one available source, a registration when more than one source is
		 /// available, a hotspot with a model and at least one name, and a 3D renderer. For
		 /// example, two available sources with no registration return false.
		 /// </summary>
		 private bool isReadyToBuild()
		 {
			 if (model.getDataSet() == null)
			 {
				 return false;
			 }
			 if (!this.alwaysActive() && !pageSelected)
			 {
				 return false;
			 }
			 if (viewer == null)
			 {
				 return false;
			 }
			 if (availableSources.size() == 0)
			 {
				 return false;
			 }
			 if (availableSources.size() > DEFAULT_MIN_SOURCES && registration == null)
			 {
				 return false;
			 }
			 if (hotspot == null || hotspot.getModel() == null || this.getTotalHotSpots() < DEFAULT_MIN_SOURCES)
			 {
				 return false;
			 }
			 if (renderer3d == null)
			 {
				 return false;
			 }
			 return true;
		 }

		 /// <summary>
		 /// Sources are picked in the pin-priority order first, then the remaining ones in
		 /// connection order, skipping empty inputs and stopping at maxSources. With priority [CT,
		 /// PT], a maximum of 2 and non-empty inputs PT, CT and MR, the result is [CT, PT]. If any
		 /// required pin is missing, or fewer than minSources remain, the set is emptied. Returns
		 /// true only when the set differs from the previous one as a set; order is ignored.
		 /// </summary>
		 private bool updateAvailableSources()
		 {
			 if (getModel() == null)
			 {
				 return false;
			 }
			 int minSources = getModel().getIntAt(MIN_SOURCES_TAG, 0, DEFAULT_MIN_SOURCES);
			 int maxSources = getModel().getIntAt(MAX_SOURCES_TAG, 0, DEFAULT_MAX_SOURCES);
			 java.util.List available = new java.util.ArrayList();


			 // PinsRequired builds a fresh list on each call, so removing matched pins below does
			 // not touch the model.
			 java.util.List required = this.PinsRequired;
			 java.util.List priority = this.PinPriority;
			 for (java.util.Iterator iter = priority.iterator(); iter.hasNext() && available.size() < maxSources;)
			 {
				 string pinName = (string)iter.next();
				 Source source = this.getSource(pinName);
				 if (source != null && source.getInput().content().size() > 0)
				 {
					 available.add(source);
				 }
			 }


			 for (java.util.Iterator iter = sources.iterator(); iter.hasNext() && available.size() < maxSources;)
			 {


				 Source source = (Source)iter.next();
				 if (!priority.contains(source.getPinName()) && source.getInput().content().size() > 0)
				 {
					 available.add(source);
				 }
			 }


			 java.util.Iterator it = available.iterator();
			 while (it.hasNext())
			 {
				 Source source = (Source)it.next();
				 if (required.contains(source.getPinName()))
				 {
					 required.remove(source.getPinName());
				 }
			 }

			 if (required.size() > 0)
			 {
				 available.clear();
			 }
			 if (available.size() < minSources)
			 {
				 available.clear();
			 }

			 // Both directions are checked: a source that was dropped or a source that was added
			 // each counts as a change.
			 for (java.util.Iterator iter = availableSources.iterator(); iter.hasNext();)
			 {
				Source source = (Source)iter.next();
				if (!available.contains(source))
				{
					availableSources = available;
					return true;
				}
			 }

			 for (java.util.Iterator iter = available.iterator(); iter.hasNext();)
			 {
				Source source = (Source)iter.next();
				if (!availableSources.contains(source))
				{
					availableSources = available;
					return true;
				}
			 }
			 return false;
		 }

		 /// <summary>
		 /// count is set first because createOutput and the later steps loop over getCount().
		 /// Outputs are created before the viewer, renderer, registration, hotspot, value and
		 /// cross-reference steps, since each of those reads the per-image outputs. calcCurrent
		 /// runs after the viewer step because it reads the viewer's currency.
		 /// </summary>
		 private void build()
		 {
			 if (!built && this.isReadyToBuild())
			 {
				 logger.debug("Building HotSpotReview page.");
				 offset = 0;
				 current = NO_SELECTION;
				 count = this.getTotalHotSpots();
				 this.buildOutputs();
				 this.buildViewer();
				 this.buildRenderer3D();
				 this.buildRegistration();
				 this.buildHotSpot();
				 this.buildHotSpotValue();
				 this.buildCrossReference();
				 this.buildActiveImages();
				 this.calcCurrent();
				 built = true;
				 this.raiseEvent(new HotSpotReviewReadyEvent(this));
			 }
		 }

		 /// <summary>
		 /// built is cleared first, so isReady() reports false while teardown runs. The steps
		 /// mirror build in reverse order. The ready event is raised again so listeners can see
		 /// that the page is no longer ready.
		 /// </summary>
		 private void destroy()
		 {
			 if (built)
			 {
				 logger.debug("Destroying HotSpotReview page.");
				 built = false;
				 this.destroyActiveImages();
				 this.destroyCrossReference();
				 this.destroyHotSpotValue();
				 this.destroyHotSpot();
				 this.destroyRegistration();
				 this.destroyRenderer3D();
				 this.destroyViewer();
				 this.destroyOutputs();
				 count = 0;
				 current = NO_SELECTION;
				 offset = 0;
				 this.raiseEvent(new HotSpotReviewReadyEvent(this));
			 }
		 }

		 // - pin building utilities -----
		 private string buildPinName(Source source)
		 {
			 // Value-group keys combine this prefix with the hotspot name, and hotspot-value text
			 // keys append the image index directly, with no dot.
			 return "HotSpotReview." + source.getPinName();
		 }

		 /// <summary>
		 /// Per-image pin name, where the index is hotspot × Views.COUNT + view. Hotspot 2,
		 /// sagittal view (2) on pin CT gives "HotSpotReview.CT.8".
		 /// </summary>
		 private string buildPinName(Source source, int index)
		 {
			 return "HotSpotReview." + source.getPinName() + "." + index;
		 }


		 //-------------------------------------------------------------------------
		 // BUILDING METHODS
		 //-------------------------------------------------------------------------

		 private void buildOutputs()
		 {
			 // Takes a snapshot of availableSources so later changes to that list do not alter
			 // what destroy tears down.
			 activeSources.addAll(availableSources);
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 source.createOutput();
			 }
		 }

		 private void destroyOutputs()
		 {
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 source.clearOutput();
			 }
			 activeSources.clear();
		 }

		 /// <summary>
		 /// Disconnects each source's combined output from the viewer's data port and stops
		 /// watching the viewer currency.
		 /// </summary>
		 private void destroyViewer()
		 {
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 viewer.port("#DataPort").disconnect(source.getOutput());
			 }
			 ((DataSet)viewer.getModel().select(".//viewer:Currency")[0]).removeListener(currencySink);
			 indexer.setListener(null);
			 indexer = null;
		 }

		 /// <summary>
		 /// Adds one renderer activation per output image, at point 0, inside a single begin/end
		 /// update batch. The render-port connections themselves are only made later, page by page,
		 /// in updateActiveImages.
		 /// </summary>
		 private void buildRenderer3D()
		 {
			 DataSet rendererModel = renderer3d.getModel();
			 rendererModel.beginUpdate();

			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 for (int j = 0; j < source.getOutputs().size(); j++)
				 {
					 string pinName = this.buildPinName(source, j);
					 DataSet activation = ContextBroker.infospace()
							.createDataSet(Config.Activation);
					 activation.setAt(CONFIG_PIN_TAG, 0, pinName);
					 activation.setAt(CONFIG_POINT_TAG, 0, 0);
					 rendererModel.add(ACTIVATIONS_TAG, activation);
				 }
			 }


			 rendererModel.endUpdate();
		 }

		 /// <summary>
		 /// Each activation is found again by pin name and point 0. The render port is only
		 /// disconnected where a connection exists, because images on pages never visited were not
		 /// connected.
		 /// </summary>
		 private void destroyRenderer3D()
		 {
			 DataSet rendererModel = renderer3d.getModel();
			 rendererModel.beginUpdate();

			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 for (int j = 0; j < source.getOutputs().size(); j++)
				 {
					 string pinName = this.buildPinName(source, j);
					 DataEntity[] activations = rendererModel.select("./config:Activation[config:pin='" + pinName + "' and config:point=0]");
					 if (activations.Length > 0)
					 {
						 rendererModel.remove(ACTIVATIONS_TAG, activations[0]);
					 }
					 if (renderer3d.port("#RenderPort").contains(pinName))
					 {
                        renderer3d.port("#RenderPort").disconnect(pinName);
					 }
				 }
			 }


			 rendererModel.endUpdate();
		 }

		 private void buildActiveImages()
		 {
			 this.updateActiveImages();
		 }

		 private void destroyActiveImages()
		 {
			 activeImages.clear();
		 }

		 /// <summary>
		 /// Covers hotspots from offset up to min(offset + page size, count). With offset 8, page
		 /// size 8 and count 10, hotspots 8 and 9 are covered, that is image indices 24 to 29 for
		 /// each source. Views already in activeImages are skipped, so revisiting a page makes no
		 /// new connections.
		 /// </summary>
		 private void updateActiveImages()
		 {
			 int start = getOffset();
			 int end = java.lang.Math.min(start + getPageSize(), getCount());
			 for (int i = start; i < end; i++)
			 {
				 for (int j = 0; j < activeSources.size(); j++)
				 {
					 Source source = (Source)activeSources.get(j);
					 for (int k = 0; k < Views.COUNT; k++)
					 {
						 int index = i * Views.COUNT + k;
						 // pin name
						 string pinName = this.buildPinName(source, index);

						 // install activations in 3D renderer and data registration
						 DataView view = source.getOutput(index);
						 if (!activeImages.contains(view))
						 {
                            renderer3d.port("#RenderPort").connect(pinName, source.getOutput(index));
							 if (registration != null)
							 {
                                registration.port("#DataPort").connect(pinName, source.getOutput(index));
							 }
							 DataSet volume = Render3dModel.getSeries(view.image(FIRST));
							 double[] origin = (double[])volume.aspects(volumeContext).get(VOLUME_ORIGIN_ASPECT);
							 volume.aspects(volumeContext).set(VOLUME_ORIGIN_ASPECT, origin);
							 // The base plane is watched for the first active source, or for every
							 // source when there is no registration, and only those images are
							 // connected to the hotspot's data port.
							 if (source == (Source)activeSources.get(0) || registration == null)
							 {
								 // listen for changes to base plane
								 DataSet plane = Render3dModel.getBasePlane(view.image(FIRST));
								 BaseplaneSentry sentry = new BaseplaneSentry(this, source, index);
                                hotspot.port("#DataPort").connect(pinName, view);
								 sentry.setDataSet(plane);
								 sentry.addListener(baseplaneSink);
								 baseplaneSentries.add(sentry);
							 }
							 // install xref input
							 if (source == (Source)activeSources.get(0))
							 {
                                xref.port("#InputPort").connect(pinName, view);
							 }
							 activeImages.add(view);
						 }
					 }
				 }
			 }
		 }

		 /// <summary>
		 /// Creates activations for every hotspot and view, not just the visible page. With a
		 /// registration, only the first active source gets activations, because the loop breaks
		 /// after it. The view label comes from the group prefix at the view's index.
		 /// </summary>
		 private void buildHotSpot()
		 {
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 for (int i = 0; i < getCount(); i++)
				 {
					 string name = this.getHotSpotName(i);
					 for (int j = 0; j < Views.COUNT; j++)
					 {
						 // pin name
						 string pinName = this.buildPinName(source, i * Views.COUNT + j);

						 // install activation in hotspot object
						 DataSet activation = ContextBroker.infospace()
								.createDataSet("hotspot:Activation");
						 hotspotModel.getDataSet().add(HOTSPOT_ACTIVATIONS_TAG, activation);
						 activation.beginUpdate();
						 activation.setAt(HOTSPOT_VIEW_TAG, 0, this.getView(j));
						 activation.setAt(HOTSPOT_REGISTERED_TAG, 0, "true");
						 activation.setAt(HOTSPOT_PIN_TAG, 0, pinName);
						 activation.setAt(HOTSPOT_POINT_TAG, 0, 0);
						 activation.setAt(HOTSPOT_ACTIVATION_NAME_TAG, 0, name);
						 activation.endUpdate();
					 }
				 }
				 if (registration != null)
				 {
					 break;
				 }
			 }
		 }

		 /// <summary>
		 /// Mirrors buildHotSpot, including the break after the first source when a registration is
		 /// present, and then detaches and clears all base-plane sentries.
		 /// </summary>
		 private void destroyHotSpot()
		 {
			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 for (int i = 0; i < getCount(); i++)
				 {
					 for (int j = 0; j < Views.COUNT; j++)
					 {
						 string pinName = this.buildPinName(source, i * Views.COUNT + j);

						 DataEntity[] activations = hotspotModel.getDataSet().select("//hotspot:Activation[hotspot:pin='" + pinName + "' and hotspot:point=0]");
						 if (activations.Length > 0)
						 {
							 hotspotModel.getDataSet().remove(HOTSPOT_ACTIVATIONS_TAG, activations[0]);
						 }
						 if (hotspot.port("#DataPort").contains(pinName))
						 {
                            hotspot.port("#DataPort").disconnect(pinName);
						 }
					 }
				 }
				 if (registration != null)
				 {
					 break;
				 }
			 }
			 iter = baseplaneSentries.iterator();
			 while (iter.hasNext())
			 {
				 BaseplaneSentry sentry = (BaseplaneSentry)iter.next();
				 sentry.removeListener(baseplaneSink);
				 sentry.setDataSet(null);
			 }
			 baseplaneSentries.clear();
		 }

		 /// <summary>
		 /// The first required pin is treated as the input and gets no value groups. The configured
		 /// value model is copied and stripped of its groups and texts, then given defaults.
		 /// Overwrite is set to 1 when registered is "y" or showSUV is on. Then one group and one
		 /// text object are added per non-input source and hotspot. The finished model is pushed
		 /// once, and only after that are the data ports connected.
		 /// </summary>
		 private void buildHotSpotValue()
		 {
			 string inputPinName = getModel().getStringAt(REQUIRED_PINS_TAG, 0, "");
			 hotspotValue = new HotSpotValue();
			 DataEntity[] elements;
			 elements = getModel().select(".//hotspotvalue:Model");
			 DataSet valueModel = elements.Length > 0 ? (DataSet)elements[0].copy() : ContextBroker.infospace().createDataSet(HotSpotValue.Model.Name);
			 elements = valueModel.select(".//hotspotvalue:Group");
			 DataSet valueTemplate = elements.Length > 0 ? (DataSet)elements[0].copy() : ContextBroker.infospace().createDataSet(HotSpotValue.Model.Group.Name);
			 elements = valueModel.select(".//dicom:Text");
			 DataSet textTemplate = elements.Length > 0 ? (DataSet)elements[0].copy() : ContextBroker.infospace().createDataSet(Dicom.Text);
			 if (valueModel.contains(VALUE_GROUPS_TAG))
			 {
				 valueModel.remove(VALUE_GROUPS_TAG);
			 }
			 if (valueModel.contains(TEXT_OBJECTS_TAG))
			 {
				 valueModel.remove(TEXT_OBJECTS_TAG);
			 }
			 DataSet m = (DataSet)valueModel.copy();
			 if (!m.contains(VALUE_REGISTERED_TAG))
			 {
				 m.setAt(VALUE_REGISTERED_TAG, 0, "y");
			 }
			 // The registered flag has just been defaulted to "y" when absent, so overwrite comes
			 // out as 0 only when the model explicitly holds another value and showSUV is off.
			 m.setAt(VALUE_OVERWRITE_TAG, 0, (m.getStringAt(VALUE_REGISTERED_TAG, 0, "y").Equals("y", StringComparison.OrdinalIgnoreCase) || showSUV) ? 1 : 0);
			 if (!m.contains(VALUE_DISPLAY_TAG))
			 {
				 m.setAt(VALUE_DISPLAY_TAG, 0, "max");
			 }
			 if (!m.contains(VALUE_ITALIC_TAG))
			 {
				 m.setAt(VALUE_ITALIC_TAG, 0, "n");
			 }
			 if (!m.contains(VALUE_MODALITY_TAG))
			 {
				 m.setAt(VALUE_MODALITY_TAG, 0, 1);
			 }

			 java.util.Iterator iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 if (source.getPinName().Equals(inputPinName))
				 {
					 // skip input pin
					 continue;
				 }

				 for (int i = 0; i < this.getCount(); i++)
				 {
					 string hotspotName = this.getHotSpotName(i);
					 string groupName = hotspotName + this.buildPinName(source);
					 DataSet valueGroup = this.getHotSpotValueGroupTemplate();
					 valueGroup.setAt(VALUE_KEY_TAG, 0, groupName);
					 // texts holds the per-view texts of the configured group, if any. Their
					 // reporting flag is copied by position; otherwise only the first (axial) view
					 // reports.
					 SequenceAttribute texts = !valueTemplate.contains(VALUE_TEXTS_TAG) ? null : (SequenceAttribute)valueTemplate.get(VALUE_TEXTS_TAG);
					 SequenceAttribute texts2 = (SequenceAttribute)valueGroup.get(VALUE_TEXTS_TAG);
					 for (int j = 0; j < Views.COUNT; j++)
					 {
						 int index = i * Views.COUNT + j;
						 DataSet text = texts2.get(j);
						 // Text keys use the prefix plus the index with no dot: pin PT, hotspot 1,
						 // view 2 gives index 5 and "HotSpotReview.PT5". These are the pin names
						 // connected on the value object's data port below.
						 text.setAt(VALUE_KEY_TAG, 0, this.buildPinName(source) + Convert.ToString(index));
						 text.setAt(VALUE_SOURCE_TAG, 0, this.buildPinName(source) + Convert.ToString(index));
						 text.setAt(VALUE_INDEX_TAG, 0, index);
						 if (texts != null && j < texts.size())
						 {
							 DataSet original = texts.get(j);
							 text.setAt(VALUE_REPORTING_TAG, 0, original.getStringAt(VALUE_REPORTING_TAG, 0, "y"));
						 }
						 else
						 {
							 text.setAt(VALUE_REPORTING_TAG, 0, j == 0 ? "y" : "n");
						 }
					 }
					 // Each group is observed so that value or style edits raise an SUV event.
					 DataSentry obs = new DataSentry(valueGroup);
					 obs.addListener(hotspotValueGroupSink);
					 hotspotValueGroups.add(obs);
					 m.add(VALUE_GROUPS_TAG, valueGroup);
					 DataSet tmp = (DataSet)textTemplate.copy();
					 tmp.setAt(CONFIG_NAME_TAG, 0, groupName);
					 if (!tmp.contains(TEXT_FONT_TAG))
					 {
						 tmp.setAt(TEXT_FONT_TAG, 0, getStringResource("ArialFont_Reg_14"));
					 }
					 if (!tmp.contains(TEXT_COLOR_TAG))
					 {
						 tmp.setAt(TEXT_COLOR_TAG, 0, lornevia.imaging.ImagingUtility.dicomRGB(255, 255, 255));
					 }
					 if (!tmp.contains(TEXT_BOUNDS_TAG))
					 {
						 tmp.set(TEXT_BOUNDS_TAG, new float[] {0f, 0.99f});
					 }
					 m.add(TEXT_OBJECTS_TAG, tmp);
				 }
			 }

			 // push fully updated model
			 hotspotValue.setModel(m);

			 // connect data ports
			 iter = activeSources.iterator();
			 while (iter.hasNext())
			 {
				 Source source = (Source)iter.next();
				 if (source.getPinName().Equals(inputPinName))
				 {
					 // skip input pin
					 continue;
				 }

				 for (int i = 0; i < this.getCount(); i++)
				 {
					 for (int j = 0; j < Views.COUNT; j++)
					 {
						 int index = i * Views.COUNT + j;
						 string pinName = this.buildPinName(source) + Convert.ToString(index);
                        // Every per-image pin on the value object receives the source's combined
                        // output, not the individual image view.
                        hotspotValue.port("#DataPort").connect(pinName, source.getOutput());
					 }
				 }
			 }
		 }

		 /// <summary>
		 /// Clears the value ports and the group observers before dropping the model and the
		 /// object.
		 /// </summary>
		 private void destroyHotSpotValue()
		 {
            hotspotValue.port("#DataPort").clear();
			 java.util.Iterator iter = hotspotValueGroups.iterator();
			 while (iter.hasNext())
			 {
				 DataSentry sentry = (DataSentry)iter.next();
				 sentry.removeListener(hotspotValueGroupSink);
				 sentry.setDataSet(null);
			 }
			 hotspotValueGroups.clear();
			 hotspotValue.setModel(null);
			 hotspotValue = null;
		 }

		 /// <summary>
		 /// Uses only the first active source. For image i, the activation's point is i and its
		 /// intersection lines come from the other two views of the same hotspot. i=3 uses images 4
		 /// and 5, i=4 uses 3 and 5, and i=5 uses 4 and 3. The viewer gets the cross-reference port
		 /// the first time it is needed.
		 /// </summary>
		 private void buildCrossReference()
		 {
			 DataSet xrefTemplate = this.getCrossReferenceTemplate();
			 xref = new CrossReference();
			 Source source = (Source)activeSources.get(0);
			 java.util.List output = source.getOutputs();
			 string ofstName = this.buildPinName(source);
			 for (int i = 0; i < output.size(); i++)
			 {
				 DataSet activation = ContextBroker.infospace().createDataSet(Config.Activation);
				 activation.setAt(CONFIG_PIN_TAG, 0, ofstName);
				 activation.setAt(CONFIG_POINT_TAG, 0, i);
				 activation.setAt(XREF_INTERSECTION_TYPE_TAG, 0, CrossReference.Model.Activation.IntersectionType.LINE);
				 string[] pins;
				 if (i % Views.COUNT == 0)
				 {
					 pins = new string[] {this.buildPinName(source, i + 1), this.buildPinName(source, i + 2)};
				 }
				 else if (i % Views.COUNT == 1)
				 {
					 pins = new string[] {this.buildPinName(source, i - 1), this.buildPinName(source, i + 1)};
				 }
				 else
				 {
					 pins = new string[] {this.buildPinName(source, i - 1), this.buildPinName(source, i - 2)};
				 }
				 activation.set(XREF_INTERSECTIONS_TAG, pins);
				 xrefTemplate.add(ACTIVATIONS_TAG, activation);
			 }
			 xref.setModel(xrefTemplate);
			 if (!viewer.containsPort(XREFPORT))
			 {
				 viewer.addPort(new Port.Definition(XREFPORT));
			 }
			 viewer.port(XREFPORT).connect(XREFPIN, xref);
		 }

		 private void destroyCrossReference()
		 {
			 viewer.port(XREFPORT).disconnect(xref);
            xref.port("#InputPort").clear();
			 xref.setModel(null);
		 }

		 //-------------------------------------------------------------------------

		 private string getHotSpotName(int index)
		 {
			 // A name is read from the entry at that position in the names sequence. null comes
			 // back when there is no hotspot model, no names, or the index is past the end.
			 if (hotspot != null && hotspot.getModel() != null && hotspotModel.getDataSet().contains(HOTSPOT_NAMES_TAG))
			 {
				 SequenceAttribute names = (SequenceAttribute)hotspotModel.getDataSet().get(HOTSPOT_NAMES_TAG);
				 if (index < names.size())
				 {
					 return names.get(index).getStringAt(HOTSPOT_VIEW_TAG, 0, null);
				 }
			 }
			 return null;
		 }

		 /// <summary>
		 /// The viewer currency is an image index within the page. Dividing by Views.COUNT gives
		 /// the hotspot, and adding offset gives its overall number: offset 8 and currency 5 give
		 /// 9. The page event is raised only when this changes.
		 /// </summary>
		 private void calcCurrent()
		 {
			 int cv = ((DataSet)viewer.getModel().select(".//viewer:Currency")[0]).getIntAt(CURRENCY_VALUE_TAG, 0, 0);
			 int ch = getOffset() + (cv / Views.COUNT);
			 if (ch != current)
			 {
				 current = ch;
				 this.raiseEvent(new HotSpotReviewPageEvent(this));
			 }
		 }

		 //-------------------------------------------------------------------------

		 private int Rows
		 {
			 get
			 {
				 return getModel() != null ? getModel().getIntAt(ROWS_TAG, 0, 0) : 0;
			 }
		 }

		 private int Cols
		 {
			 get
			 {
				 return getModel() != null ? getModel().getIntAt(COLUMNS_TAG, 0, 0) : 0;
			 }
		 }

		 /// <summary>
		 /// Counts the names in the hotspot model, or returns 0 when the hotspot or its model is
		 /// missing.
		 /// </summary>
		 private int getTotalHotSpots()
		 {
			 if (hotspot != null && hotspot.getModel() != null && hotspotModel.getDataSet().contains(HOTSPOT_NAMES_TAG))
			 {
				 SequenceAttribute names = (SequenceAttribute)hotspotModel.getDataSet().get(HOTSPOT_NAMES_TAG);
				 return names.size();
			 }
			 return 0;
		 }

		 /// <summary>
		 /// A fresh list in model order each call, so callers may change it.
		 /// </summary>
		 private java.util.List PinPriority
		 {
			 get
			 {
				 java.util.List priority = new java.util.ArrayList();
				 if (getModel() != null && getModel().contains(PIN_PRIORITY_TAG))
				 {
					 string[] pins = (string[])getModel().get(PIN_PRIORITY_TAG).toArray();
					 for (int i = 0; i < pins.Length; i++)
					 {
						 priority.add(pins[i]);
					 }
				 }
				 return priority;
			 }
		 }

		 private java.util.List PinsRequired
		 {
			 get
			 {
				 java.util.List pins = new java.util.ArrayList();
				 if (getModel() != null && getModel().contains(REQUIRED_PINS_TAG))
				 {
					 string[] names = (string[])getModel().get(REQUIRED_PINS_TAG).toArray();
					 for (int i = 0; i < names.Length; i++)
					 {
						 pins.add(names[i]);
					 }
				 }
				 return pins;
			 }
		 }

		 /// <summary>
		 /// Only the text "true", in any case, counts.
		 /// </summary>
		 private bool alwaysActive()
		 {
			 return getModel() != null ? getModel().getStringAt(ALWAYS_ACTIVE_TAG, 0, "false").Equals("true", StringComparison.OrdinalIgnoreCase) : false;
		 }

		 /// <summary>
		 /// A linear search that returns the first source with an equal pin name.
		 /// </summary>
		 private Source getSource(string pinName)
		 {
			 for (int i = 0; i < sources.size(); i++)
			 {
				 Source source = (Source)sources.get(i);
				 if (source.getPinName().Equals(pinName))
				 {
					 return source;
				 }
			 }
			 return null;
		 }

		 /// <summary>
		 /// Registration groups are only made when a registration exists and more than one source
		 /// is active.
		 /// </summary>
		 private void buildRegistration()
		 {
			 if (registration != null && activeSources.size() > DEFAULT_MIN_SOURCES)
			 {
				 registrationBundle = new DataRegistrationBundle(this);
				 registrationBundle.build();
			 }
		 }

		 private void destroyRegistration()
		 {
			 if (registrationBundle != null)
			 {
				 registrationBundle.destroy();
				 registrationBundle = null;
			 }
		 }

		 /// <summary>
		 /// View index to group prefix. Indexes past the end of the prefix array give "".
		 /// </summary>
		 private string getView(int index)
		 {
			 string[] prefixes = (string[])getModel().get(GROUP_PREFIXES_TAG).toArray();
			 return prefixes != null && index < prefixes.Length ? prefixes[index] : "";
		 }

		 /// <summary>
		 /// The pin name on the renderer input port whose wire is this very view is used as the
		 /// series instance. Throws if no such pin exists.
		 /// </summary>
		 private string getSeriesInstance(DataView dv)
		 {
			 java.util.Iterator iter = renderer3d.port("#InputPort").pins().iterator();
			 while (iter.hasNext())
			 {
				Pin pin = (Pin)iter.next();
				if (pin.wire() == dv)
				{
					return pin.name();
				}
			 }
			 // should not happen
			 throw new AppIllegalStateException("Could not find specified input data view on renderer3d.");
		 }

		 private void raiseEvent(HotSpotReviewEvent e)
		 {
			 if (multicaster != null)
			 {
				 foreach (java.util.EventListener listener in multicaster.invocations())
				 {
					 ((HotSpotReviewListener)listener).occurred(e);
				 }
			 }
		 }

		 /// <summary>
		 /// The control model is whatever is wired to the first pin of the model port, or null when
		 /// nothing is connected.
		 /// </summary>
		 public virtual DataSet getModel()
		 {
			 Port modelPort = port("#ModelPort");
			 return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
		 }

		 /// <summary>
		 /// Works through the model port by disconnecting the old dataset and connecting the new
		 /// one. Setting the same dataset does nothing.
		 /// </summary>
		 public virtual void setModel(DataSet model)
		 {
			 DataSet previous = getModel();
			 if (previous == model)
			 {
				 return;
			 }
			 if (previous != null)
			 {
				 port("#ModelPort").disconnect(previous);
			 }
			 if (model != null)
			 {
				 port("#ModelPort").connect(model);
			 }
		 }

		 /// <summary>
		 /// Ignored when the page is always active. Otherwise a change of selection rebuilds, and
		 /// build then succeeds only while selected.
		 /// </summary>
		 public virtual void selected(bool selected)
		 {
			 if (!this.alwaysActive() && selected != pageSelected)
			 {
				 this.destroy();
				 pageSelected = selected;
				 this.build();
			 }
		 }

		 //-------------------------------------------------------------------------
		 // List of inner classes

		 private class Views
		 {
			 public const int AXIAL = 0;

			 public const int CORONAL = 1;

			 public const int SAGITTAL = 2;

			 /// <summary>
			 /// Views per hotspot. Image index = hotspot × COUNT + view across this class.
			 /// </summary>
			 public const int COUNT = 3;

			 private HotSpotReviewCore outer;

			 private Views(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 private class Source
		 {
			 private string pinName;
			 /// <summary>
			 /// output gathers every image keyed by its first image. outputs keeps the per-image
			 /// views in index order.
			 /// </summary>
			 private DataViewlet output = null;
			 private java.util.List outputs = null;
			 private HotSpotReviewCore outer;

			 public Source(HotSpotReviewCore outer, string pinName)
			 {
				this.outer = outer;
				this.pinName = pinName;
				output = new DataViewlet(instanceComparator);
				outputs = new java.util.ArrayList();
			 }

			 public virtual string getPinName()
			 {
				 return pinName;
			 }

			 /// <summary>
			 /// The input is whatever is wired to this source's pin on the outer data port.
			 /// </summary>
			 public virtual DataView getInput()
			 {
				 return (DataView)outer.port("#DataPort").pin(pinName).wire();
			 }

			 /// <summary>
			 /// Runs one pass per hotspot over the output template. The series instance from the
			 /// renderer is stamped on its series and volume elements, and each template image
			 /// becomes a view named "pin.index". index is the running count of outputs, so a
			 /// 3-image template with 2 hotspots yields 0 to 5. Other methods address images as
			 /// hotspot × Views.COUNT + view, so the template has to yield Views.COUNT images.
			 /// </summary>
			 public virtual void createOutput()
			 {
				 for (int i = 0; i < outer.getCount(); i++)
				 {
					 DataSet ot = outer.getOutputTemplate();
					 string seriesInstance = outer.getSeriesInstance(getInput());
					 DataEntity[] elements;
					 elements = ot.select(".//volume:Series");
					 foreach (DataEntity element in elements)
					 {
						 ((DataSet)element).setAt(SERIES_INSTANCE_TAG, 0, seriesInstance);
					 }
					 elements = ot.select(".//volume:Volume");
					 foreach (DataEntity element in elements)
					 {
						 ((DataSet)element).setAt(SERIES_INSTANCE_TAG, 0, seriesInstance);
					 }
					 SequenceAttribute images = (SequenceAttribute)ot.get(CONFIG_IMAGES_TAG);
					 for (int j = 0; j < images.size(); j++)
					 {

						 DataSet tempModel = images.get(j);
						 TransientDataView dv = new TransientDataView();
						 DataSet model = ContextBroker.infospace().createDataSet(Config.Element);
						 int index = getOutputs().size();
						 tempModel.setAt(INSTANCE_INDEX_TAG, 0, index);
						 tempModel.setAt(CONFIG_PIN_TAG, 0, getPinName());
						 model.setAt(CONFIG_NAME_TAG, 0, getPinName() + "." + index);
						 model.add(CONFIG_IMAGES_TAG, tempModel);
						 dv.setModel(model);
						 output.put(dv.image(FIRST), dv.presentation(FIRST));
						 outputs.add(dv);
					 }
				 }
			 }

			 public virtual void clearOutput()
			 {
				 output.clear();
				 outputs.clear();
			 }

			 /// <summary>
			 /// Read-only view, so callers cannot change the list that clearOutput owns.
			 /// </summary>
			 public virtual java.util.List getOutputs()
			 {
				 return java.util.Collections.unmodifiableList(outputs);
			 }

			 public virtual DataView getOutput()
			 {
				 return output;
			 }

			 public virtual DataView getOutput(int index)
			 {
				 return (DataView)outputs.get(index);
			 }

			 /// <summary>
			 /// Two sources are equal when their pin names hash alike, which list remove and
			 /// contains depend on.
			 /// </summary>
			 public override bool Equals(object o)
			 {
				 if (!(o is Source))
				 {
					 return false;
				 }
				 return GetHashCode() == o.GetHashCode();
			 }

			 public override int GetHashCode()
			 {
				 return pinName.GetHashCode();
			 }
		 }

		 /// <summary>
		 /// Adds to the chosen registration entry one group per hotspot and view, with one member
		 /// per active source. It keeps the groups and views so it can remove them again.
		 /// </summary>
		 private class DataRegistrationBundle
		 {
			 private DataSet registration = null;
			 private java.util.List groups = null;
			 private java.util.List dataViews = null;
			 private bool built = false;
			 private HotSpotReviewCore outer;

			 public DataRegistrationBundle(HotSpotReviewCore outer)
			 {
				this.outer = outer;
				this.registration = null;
				groups = new java.util.ArrayList();
				dataViews = new java.util.ArrayList();
				built = false;
			 }

			 /// <summary>
			 /// Picks the first registration entry whose identifier matches the selector, or simply
			 /// the first entry when the selector is empty. Groups are named by groupName, and each
			 /// member's source is the per-image pin for i × 3 + j. The literal 3 matches
			 /// Views.COUNT. A pin without an activation gets "" and an error log, but the member
			 /// is still added.
			 /// </summary>
			 public virtual void build()
			 {
				 if (built)
				 {
					 outer.logger.warning("Unexpected DataRegistrationBundle.set() call.");
					 return;
				 }
				 if (outer.registration == null || outer.registration.getModel() == null)
				 {
					 outer.logger.warning("DataRegistrationBundle does not have a DataRegistration to work with.");
					 return;
				 }
				 string selector = outer.getModel().getStringAt(REGISTRATION_SELECTOR_TAG, 0, "");
				 SequenceAttribute registrations = (SequenceAttribute)outer.registration.getModel().get(REGISTRATIONS_TAG);
				 java.util.Iterator iter = registrations.iterator();
				 while (iter.hasNext())
				 {
					 DataSet temp = (DataSet)iter.next();
					 if (selector.Equals("") || temp.getStringAt(IDENTIFIER_TAG, 0, "").Equals(selector))
					 {
						 registration = temp;
						 break;
					 }
				 }
				 if (registration == null)
				 {
					 outer.logger.warning("DataRegistrationBundle could not find an appropriate registration.");
					 return;
				 }
				 for (int i = 0; i < outer.getCount(); i++)
				 {
					 for (int j = 0; j < 3; j++)
					 {
						 string name = this.groupName(i, j);
						 DataSet group = ContextBroker.infospace().createDataSet("dataregistration:Group");
						 group.setAt(IDENTIFIER_TAG, 0, name);
						 if (outer.getModel().contains(EDITABLE_TAG))
						 {
							 string value = outer.getModel().getStringAt(EDITABLE_TAG, 0, "false");
							 group.setAt(EDITABLE_TAG, 0, value);
						 }
						 java.util.Iterator iter2;
						 for (iter2 = outer.activeSources.iterator(); iter2.hasNext();)
						 {
							 Source source = (Source)iter2.next();
							 DataSet dsrc = ContextBroker.infospace().createDataSet("dataregistration:Member");
							 string memberName = name + "." + source.getPinName();
							 string activation = this.getActivationForPin(source.getPinName());
							 if (activation.Equals(""))
							 {
								 outer.logger.error("Could not find corresponding activation for pin [" + source.getPinName() + "].");
							 }
							 dsrc.setAt(IDENTIFIER_TAG, 0, memberName);
							 dsrc.setAt(MEMBER_SOURCE_TAG, 0, outer.buildPinName(source, i * 3 + j));
							 dsrc.setAt(MEMBER_OFFSET_TAG, 0, 0);
							 dsrc.setAt(MEMBER_ACTIVATION_TAG, 0, activation);
							 group.add(REGISTRATION_MEMBERS_TAG, dsrc);
						 }
        
						 groups.add(group);
						 registration.add(REGISTRATION_GROUPS_TAG, group);
					 }
				 }
				 iter = outer.activeSources.iterator();
				 while (iter.hasNext())
				 {
					 Source source = (Source)iter.next();
					 java.util.List output = source.getOutputs();
					 for (int j = 0; j < output.size(); j++)
					 {
						 DataView dataView = (DataView)output.get(j);
						 dataViews.add(dataView);
					 }
				 }
				 built = true;
			 }

			 /// <summary>
			 /// Disconnects the recorded views from the registration's data port and removes the
			 /// groups it added. It does nothing unless build completed.
			 /// </summary>
			 public virtual void destroy()
			 {
				 if (!built)
				 {
					 return;
				 }
				 java.util.Iterator iter = dataViews.iterator();
				 while (iter.hasNext())
				 {
					 DataView dataView = (DataView)iter.next();
                    outer.registration.port("#DataPort").disconnect(dataView);
				 }
				 dataViews.clear();
				 iter = groups.iterator();
				 while (iter.hasNext())
				 {
					 DataSet group = (DataSet)iter.next();
					 this.registration.remove(REGISTRATION_GROUPS_TAG, group);
				 }
				 groups.clear();
				 built = false;
			 }

			 /// <summary>
			 /// Hotspot 2, view 1 gives "HotSpot#2.Coronal". A view index outside 0 to 2 leaves
			 /// only "HotSpot#2.".
			 /// </summary>
			 private string groupName(int hotspotIndex, int viewIndex)
			 {
				 string groupName = "HotSpot#" + hotspotIndex + ".";
				 if (viewIndex == 0)
				 {
					 groupName = groupName + "Axial";
				 }
				 if (viewIndex == 1)
				 {
					 groupName = groupName + "Coronal";
				 }
				 if (viewIndex == 2)
				 {
					 groupName = groupName + "Sagittal";
				 }
				 return groupName;
			 }

			 /// <summary>
			 /// The priority and activation lists are parallel: the position of the pin in the
			 /// priority list picks its activation. A pin that is missing, or lies beyond the
			 /// activations list, gives "".
			 /// </summary>
			 private string getActivationForPin(string pinName)
			 {
				 string[] required = (string[])outer.getModel().get(PIN_PRIORITY_TAG).toArray();
				 string[] activations = (string[])outer.getModel().get(PIN_ACTIVATIONS_TAG).toArray();
				 for (int i = 0; i < required.Length; i++)
				 {
					 if (required[i].Equals(pinName))
					 {
						 if (i < activations.Length)
						 {
							 return activations[i];
						 }
						 break;
					 }
				 }
				 return "";
			 }
		 }

		 /// <summary>
		 /// Remembers which source and image index a watched base plane belongs to, so the listener
		 /// can rebuild the pin name.
		 /// </summary>
		 private class BaseplaneSentry : DataSentry
		 {
			 private Source source = null;
			 private int index = 0;
			 private HotSpotReviewCore outer;

			 public BaseplaneSentry(HotSpotReviewCore outer, Source source, int index)
			 {
				this.outer = outer;
				this.source = source;
				this.index = index;
			 }

			 public virtual Source getSource()
			 {
				 return source;
			 }

			 public virtual int getIndex()
			 {
				 return index;
			 }
		 }

		 public class ModelPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("Control model connected.");
				 // Connecting a control model goes through setControlModel, which rebuilds only
				 // when the dataset really changed.
				 outer.setControlModel((DataSet)pin.wire());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.setControlModel(null);
				 outer.logger.info("Control model disconnected.");
			 }
			  
			 public ModelPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }
		  
		 public class ViewerPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("Viewer connected.");
				 outer.setViewer((Viewer)pin.wire());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.setViewer(null);
				 outer.logger.info("Viewer disconnected.");
			 }
			  
			 public ViewerPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class RegistrationPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("DataRegistration connected.");
				 outer.setDataRegistration((DataRegistration)pin.wire());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.setDataRegistration(null);
				 outer.logger.info("DataRegistration disconnected.");
			 }
			  
			 public RegistrationPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class DataPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 // The logged length is the first dimension of the view, or 0 when it has no
				 // dimensions.
				 DataView view = (DataView)pin.wire();
				 int length = view.rank() > 0 ? view.length(0) : 0;
				 outer.logger.info("DataView connected on pin [" + pin.name() + "], with length [" + length + "].");
				 outer.addSource(pin.name());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.removeSource(pin.name());
				 outer.logger.info("DataView disconnected from pin [" + pin.name() + "].");
			 }
			  
			 public DataPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class HotSpotPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("HotSpot connected.");
				 outer.setHotSpot((HotSpot)pin.wire());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.setHotSpot(null);
				 outer.logger.info("HotSpot disconnected.");
			 }

			 public HotSpotPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class Renderer3DPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("Renderer3D connected.");
				 outer.setRenderer3D((Renderer3D)pin.wire());
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.setRenderer3D(null);
				 outer.logger.info("Renderer3D disconnected.");
			 }

			 public Renderer3DPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class ModelQualifier : DataDomainSentry.Qualifier
		 {
			 private HotSpotReviewCore outer;

			 public ModelQualifier(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }

			 /// <summary>
			 /// Every dataset is accepted, so changes anywhere under the control model reach
			 /// modelSink.
			 /// </summary>
			 public virtual bool belongs(DataSet candidate, DataSet parent)
			 {
				 return true;
			 }
		 }

		 public class ModelChangeListener : StateChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 /// <summary>
			 /// Any attribute change rebuilds the page once per event; the break stops repeated
			 /// rebuilds for the same event.
			 /// </summary>
			 public virtual void occurred(object source, StateChangeEvent e)
			 {
				 for (int i = 0; i < e.size(); i++)
				 {
					 if (e.get(i) is AttributeStateChange)
					 {
						 outer.destroy();
						 outer.build();
						 break;
					 }
				 }
			 }

			 public ModelChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class HotSpotModelPortListener : Portal.Listener
		 {
			 private HotSpotReviewCore outer;
        
			 /// <summary>
			 /// The hotspot swapped its own model, so the watched dataset is moved and the page
			 /// rebuilt.
			 /// </summary>
			 public virtual void connected(Pin pin)
			 {
				 outer.logger.info("Model connected to HotSpot.");
				 outer.destroy();
				 outer.hotspotModel.setDataSet(outer.hotspot.getModel());
				 outer.build();
			 }

			 public virtual void disconnected(Pin pin)
			 {
				 outer.destroy();
				 outer.hotspotModel.setDataSet(null);
				 outer.build();
				 outer.logger.info("Model disconnected from HotSpot.");
			 }
			  
			 public HotSpotModelPortListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class HotSpotModelChangeListener : StateChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void occurred(object source, StateChangeEvent e)
			 {
				 for (int i = 0; i < e.size(); i++)
				 {
					 if (e.get(i) is AttributeStateChange)
					 {
						 AttributeStateChange attribute = (AttributeStateChange)e.get(i);
						 // Only changes to the names sequence rebuild; activation edits, including
						 // the base-plane listener's, do not.
						 if (attribute.tag() == HOTSPOT_NAMES_TAG)
						 {
							 outer.destroy();
							 outer.build();
							 break;
						 }
					 }
				 }
			 }

			 public HotSpotModelChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class IndexerChangeListener : DataIndexer.ChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void changed(DataIndexer source)
			 {
				 outer.raiseEvent(new HotSpotReviewPageEvent(outer));
			 }
		 
			 public IndexerChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class CurrencyChangeListener : StateChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void occurred(object source, StateChangeEvent e)
			 {
				 for (int i = 0; i < e.size(); i++)
				 {
					 if (e.get(i) is AttributeStateChange)
					 {
						 AttributeStateChange attribute = (AttributeStateChange)e.get(i);
						 // Only the currency value changes the current hotspot.
						 if (attribute.tag() == CURRENCY_VALUE_TAG)
						 {
							 outer.calcCurrent();
						 }
					 }
				 }
			 }

			 public CurrencyChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class BaseplaneChangeListener : StateChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 /// <summary>
			 /// Renames the hotspot activation of the image whose base plane changed to the hotspot
			 /// at index / 3, for example image 7 maps to hotspot 2. The flag stops this edit from
			 /// re-entering the listener.
			 /// </summary>
			 public virtual void occurred(object source, StateChangeEvent e)
			 {
				 if (outer.ignoreBasePlaneChanges)
				 {
					 return;
				 }
				 outer.ignoreBasePlaneChanges = true;
				 for (int i = 0; i < e.size(); i++)
				 {
					 if (e.get(i) is AttributeStateChange)
					 {
						 BaseplaneSentry sentry = (BaseplaneSentry)source;
						 string pinName = outer.buildPinName(sentry.getSource(), sentry.getIndex());

						 DataEntity[] activations = outer.hotspotModel.getDataSet().select("//hotspot:Activation[hotspot:pin='" + pinName + "' and hotspot:point=0]");
						 if (activations.Length > 0)
						 {
							 DataSet activation = (DataSet)activations[0];
							 activation.setAt(HOTSPOT_ACTIVATION_NAME_TAG, 0, outer.getHotSpotName(sentry.getIndex() / 3));
						 }
					 }
				 }
				 outer.ignoreBasePlaneChanges = false;
			 }

			 public BaseplaneChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class SourceChangeListener : DataSource.ChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
			 {
				 // A change in an input's content can add or drop an available source, for example
				 // when an empty input fills. The page rebuilds only then.
				 if (outer.updateAvailableSources())
				 {
					 outer.destroy();
					 outer.build();
				 }
			 }
		 
			 public SourceChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }

		 public class HotSpotValueGroupChangeListener : StateChangeListener
		 {
			 private HotSpotReviewCore outer;
        
			 public virtual void occurred(object source, StateChangeEvent e)
			 {
				 for (int i = 0; i < e.size(); i++)
				 {
					 if (e.get(i) is AttributeStateChange)
					 {
						 int tag = ((AttributeStateChange)e.get(i)).tag();
						 // Only value or style edits affect what getSUV returns, so only those
						 // raise the SUV event.
						 if (tag == VALUE_VALUE_TAG || tag == VALUE_STYLE_TAG)
						 {
							 outer.raiseEvent(new HotSpotReviewSUVEvent(outer));
						 }
					 }
				 }
			 }

			 public HotSpotValueGroupChangeListener(HotSpotReviewCore outer)
			 {
				this.outer = outer;
			 }
		 }
	}

}

/*
 * Builds a bar of thumbnails from the mirror context. Each thumbnail is one series partition, and
 * thumbnails are grouped by study and ordered by a comparator. Whichever thumbnail a user or an
 * initial policy picks is routed onto output pins described in a model DataSet. The constructor
 * wires listeners to the model, product, input, thumbnail and selector ports, and input changes
 * and model edits post deferred work through the shared postmaster, so bursts of changes collapse
 * into one rebuild. Thumbnails sit on the thumbnail port under pins "t1", "t2" and so on, and an
 * output model points at a thumbnail only by storing that pin name in its thumbnailPin attribute.
 * Selection flags, output port wiring and per-thumbnail model entries are all derived from those
 * pin names.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {


	using java.util;
	using DataDictionary = lornevia.application.data.DataDictionary;
	using DataDistributor = lornevia.application.data.DataDistributor;
	using DataMatcherCTAll = lornevia.application.data.matchers.DataMatcherCTAll;
	using DataMatcherMR = lornevia.application.data.matchers.DataMatcherMR;
	using DataMatcherNM = lornevia.application.data.matchers.DataMatcherNM;
	using DataMatcherPETA = lornevia.application.data.matchers.DataMatcherPETA;
	using DataMatcherPETU = lornevia.application.data.matchers.DataMatcherPETU;
	using Log = lornevia.application.core.utilities.Log;
	using ComparatorSeriesDateTime = lornevia.application.data.comparators.ComparatorSeriesDateTime;
	using DataSetUtil = lornevia.application.data.utilities.DataSetUtil;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using UiUtils = lornevia.application.mirror.imaging.utilities.UiUtils;
	using IResponseProduct = lornevia.application.mirror.imaging.utilities.IResponseProduct;
	using MirrorContext = lornevia.application.mirror.data.MirrorContext;
	using Partition = lornevia.application.mirror.data.Partition;
	using Study = lornevia.application.mirror.data.Study;
	using ThumbnailBarContentsEvent = lornevia.application.mirror.ui.thumbnailbar.events.ThumbnailBarContentsEvent;
	using ThumbnailBarEvent = lornevia.application.mirror.ui.thumbnailbar.events.ThumbnailBarEvent;
	using ThumbnailBarListener = lornevia.application.mirror.ui.thumbnailbar.events.ThumbnailBarListener;
	using lornevia.core;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using ContextBroker = lornevia.core.ContextBroker;
	using Pin = lornevia.core.Pin;
	using Port = lornevia.core.Port;
	using PortalImpl = lornevia.core.PortalImpl;
	using lornevia.data;
	using DataSource = lornevia.data.DataSource;
	using Context = lornevia.data.model.Context;
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataNode = lornevia.data.model.DataNode;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using StringAttribute = lornevia.data.model.StringAttribute;
	using DataBroker = lornevia.application.data.DataBroker;

	/// <summary>
	/// The ThumbnailBar displays a set of thumbnails grouped by its contents.
	/// </summary>
	public partial class ThumbnailBarCore : PortalImpl, ThumbnailBar {

		/// <summary>
		/// Preference key read in ModelPortSink.connected to find the folder that getIconImage
		/// loads icon images from; the next constant is the fallback location.
		/// </summary>
		private const string IMAGES_DIR_PREFERENCE = "ImagesDir";
		private const string IMAGES_DIR_DEFAULT = "urn:lornevia.application.mirror.IResponse/resources/images/";

		/// <summary>
		/// Six port definitions. The model and product ports are declared singular and the input,
		/// output, thumbnail and selector ports collective; the rest of the class looks these ports
		/// up by literal names such as "#ModelPort".
		/// </summary>
		private static Port.Definition[] portDefinitions = new Port.Definition[] {
		  new Port.Definition(ThumbnailBar.Ports.MODEL, typeof(DataSet), Port.SINGULAR, 0),
		  new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0),
		  new Port.Definition(ThumbnailBar.Ports.INPUT, typeof(DataSource), Port.COLLECTIVE, 0),
		  new Port.Definition(ThumbnailBar.Ports.OUTPUT, typeof(DataSource), Port.COLLECTIVE, 0),
		  new Port.Definition(ThumbnailBar.Ports.THUMBNAIL, typeof(DataSource), Port.COLLECTIVE, 0),
		  new Port.Definition(ThumbnailBar.Ports.SELECTOR, typeof(CustomSelect), Port.COLLECTIVE, 0) };
		private Portal.Listener modelPortSink;
		private readonly DataBroker.Listener dataBrokerSink;
		private Portal.Listener productPortSink;
		private Portal.Listener inputPortSink;
		private readonly DataSource.ChangeListener inputSink;
		private Portal.Listener thumbnailPortSink;
		/// <summary>
		/// Sentry over the connected model DataSet. ModelSink listens to it, and ModelQualifier
		/// accepts every candidate data set into its domain.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener selectorPortSink;
		/// <summary>
		/// Static, and overwritten by every constructor; the static getDicomTag reads it, so tag
		/// lookups need at least one instance to have been built.
		/// </summary>
		private static lornevia.data.model.Infospace infospace;
		/// <summary>
		/// Queue for deferred work: ReconcileAbsorber and ContentsEventTask are posted here so that
		/// reconciles and contents events run later instead of inside the listener that triggered
		/// them.
		/// </summary>
		private readonly lornevia.toolkit.Postmaster postmaster;
		/// <summary>
		/// Null until a product is connected on the product port. createThumbnails and
		/// createNewThumbnails read series and studies from it once an input pin exists.
		/// </summary>
		private MirrorContext mirrorContext;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly lornevia.util.EventMulticaster multicaster;
		private readonly Context context;
		/// <summary>
		/// Ordered list of ThumbnailGroup; a group's position here is the group index used by the
		/// UI-facing methods and written into thumbnail models as groupNumber.
		/// </summary>
		private List thumbnailGroups;
		private List selectors;
		/// <summary>
		/// True while a ContentsEventTask is queued; raiseEvent uses it to drop further contents
		/// events until that task has run.
		/// </summary>
		private bool updatePosted;
		private bool reconciling;
		private bool reconcilePending;
		/// <summary>
		/// Flat list of every current thumbnail in creation order; the same objects are also held
		/// inside the groups in thumbnailGroups.
		/// </summary>
		private ArrayList thumbnails;
		private ThumbnailBar ui;
		/// <summary>
		/// Cache of loaded icon images keyed by the name first requested; getIconImage matches keys
		/// ignoring case.
		/// </summary>
		private HashMap iconImageMap;
		private string imagesDir;
		/// <summary>
		/// Copied into each new thumbnail through setPartitioningEnabled before its partition
		/// attribute is set.
		/// </summary>
		private bool partitioningEnabled;
		/// <summary>
		/// Matchers shared by all instances and created lazily the first time a model lists
		/// sopTypes; getSopType relies on them already existing.
		/// </summary>
		private static DataMatcherCTAll ctMatcher;
		private static DataMatcherMR mrMatcher;
		private static DataMatcherPETU petuMatcher;
		private static DataMatcherPETA petaMatcher;
		private static DataMatcherNM nmMatcher;
		/// <summary>
		/// Default ordering for groups and thumbnails, shared by all instances.
		/// </summary>
		private static readonly Comparator thumbnailDateTimeComparator = new ThumbnailComparator();
		/// <summary>
		/// Used for sorting groups and for candidate thumbnails in the selection policies;
		/// ModelSink calls setComparator when the model's comparatorClass attribute changes.
		/// </summary>
		private Comparator comparator;
		private ReconcileAbsorber reconcileAbsorber;

		/// <summary>
		/// Sink objects are created before they are registered, and the model sentry listener is
		/// added last, after all collections exist. The postmaster and the context are both taken
		/// from the "#ImagingContext" binding.
		/// </summary>
		public ThumbnailBarCore(ThumbnailBar ui) : base(ui, portDefinitions) {
		  modelPortSink = new ModelPortSink(this);
		  dataBrokerSink = new DataBrokerSink(this);
		  productPortSink = new ProductPortSink(this);
		  inputPortSink = new InputPortSink(this);
		  inputSink = new InputSink(this);
		  thumbnailPortSink = new ThumbnailPortSink(this);
		  model = new DataDomainSentry(new ModelQualifier(this));
		  modelSink = new ModelSink(this);
		  selectorPortSink = new SelectorPortSink(this);
		  partitioningEnabled = false;
		  reconcileAbsorber = new ReconcileAbsorber(this);
		  comparator = thumbnailDateTimeComparator;
		  this.ui = ui;
		  logger = Log.getLogger(this);
		  logger.debug("ThumbnailBarCore instantiation started.");
		  infospace = ContextBroker.infospace();
		  postmaster = (lornevia.toolkit.Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
		  mirrorContext = null;
		  multicaster = new lornevia.util.EventMulticaster();
		  context = (Context)ContextBroker.bindToObject("#ImagingContext");
		  port("#ModelPort").addListener(modelPortSink);
		  port("#ProductPort").addListener(productPortSink);
		  port("#InputPort").addListener(inputPortSink);
		  port("#ThumbnailPort").addListener(thumbnailPortSink);
		  thumbnailGroups = new ArrayList();
		  selectors = new ArrayList();
		  updatePosted = false;
		  reconciling = false;
		  reconcilePending = false;
		  thumbnails = new ArrayList();
		  iconImageMap = new HashMap();
		  port("#CustomSelectorPort").addListener(selectorPortSink);
		  model.addListener(modelSink);
		  logger.debug("ThumbnailBarCore instantiation completed.");
		}

		/// <summary>
		/// Contents events are coalesced by raiseEvent, so calling this several times before the
		/// posted task runs still produces one event to listeners.
		/// </summary>
		private void reconcileDisplay() {
		  raiseEvent(new ThumbnailBarContentsEvent(this));
		}

		/// <summary>
		/// Goes through the absorber, so repeated requests before the posted run lead to a single
		/// doReconcileThumbnails call.
		/// </summary>
		private void reconcileThumbnails() {
		  reconcileAbsorber.postpone();
		}

		/// <summary>
		/// Full rebuild: drops all thumbnails and groups, then creates one group per visible study
		/// and one thumbnail per partition of that study. Pins are renumbered from t1 and the
		/// groups are sorted at the end.
		/// </summary>
		private void createThumbnails() {
		  // Purge old thumbnails.
		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			// Each old thumbnail clears the attribute it set on its partition before the list is
			// emptied, so no partition keeps a stale marker.
			thumbnail.clearPartitionAttribute();
		  }
		  thumbnails.clear();
		  thumbnailGroups.clear();

		  // Each disconnection reaches ThumbnailPortSink.disconnected, which calls
		  // removeReference, so every output model pointing at an old pin has its thumbnailPin
		  // cleared here.
		  port("#ThumbnailPort").clear(); // Automatically disconnects.
		  // The thumbnail sequence is removed so attachThumbnail starts a fresh one and no entry
		  // for an old pin survives.
		  if (getModel().contains(ThumbnailBar.Model.thumbnail)) {
			getModel().remove(ThumbnailBar.Model.thumbnail);
		  }

		  // Can't do anything when input is detached.
		  if (port("#InputPort").count() == 0) {
			// Returning here leaves the bar empty but consistent: no thumbnails, no groups and no
			// thumbnail models.
			return;
		  }

		  // Gathering now-visible series nodes.
		  ArrayList parents = new ArrayList();
		  // Collects the distinct parent nodes of the currently listed series. A study receives a
		  // group below only if its node is one of these parents.
		  List series = mirrorContext.seriesList();
		  for (int i = 0; i < series.size(); i++) {
			DataNode cur = (DataNode)series.get(i);
			DataNode parent = cur.getParent();
			if (!parents.contains(parent)) {
			  parents.add(parent);
			}
		  }
		  // 1. Create visible thumbnails.

		  // Sort thumbnails need sort thumbnail groups.
		  // Sort thumbnail groups need
		  // 1. Determining groups.
		  // 2. Organizing thumbnails into thumbnail groups.

		  // Determine groups...
		  string[] sopTypes;
		  // When the model lists any sopTypes, each thumbnail gets a single input pin name derived
		  // from its series by getSopType; the matchers that method needs are created here on
		  // first use.
		  if (getModel().sizeOf(ThumbnailBar.Model.sopTypes, 0) > 0) {
			sopTypes = (string[])getModel().get(ThumbnailBar.Model.sopTypes).toArray();
			if (ctMatcher == null) {
			  ctMatcher = new DataMatcherCTAll();
			  mrMatcher = new DataMatcherMR();
			  petuMatcher = new DataMatcherPETU();
			  petaMatcher = new DataMatcherPETA();
			  nmMatcher = new DataMatcherNM();
			}
		  } else {
			// An empty array selects the other branch below, where every input port pin name is
			// used for each thumbnail.
			sopTypes = new string[0];
		  }
		  // Counts across all studies, so with two studies of two and three partitions the pins
		  // are t1 and t2, then t3, t4 and t5.
		  int partitionIndex = 0;
		  for (Iterator studyIterator = mirrorContext.studies().iterator(); studyIterator.hasNext();) {
			Study study = (Study)studyIterator.next();
			if (parents.contains(study.node())) {
			  Collection partitions = study.partitions();
			  // Only the first partition's first review node feeds the group's criteria, so all
			  // partitions of a study share the criteria of that node.
			  DataNode partitionData = (DataNode)
				((Partition)partitions.iterator().next()).review().content().iterator().next();
			  // DivisionAttributes may be null, and then createCriteria returns an empty criteria
			  // set.
			  DataSet pageCriteria = createCriteria(partitionData, DivisionAttributes);
			  ThumbnailGroup group = new ThumbnailGroup(pageCriteria, getComparator());
			  thumbnailGroups.add(group);

			  // ...and bind thumbnails to groups.
			  for (Iterator partitionIterator = partitions.iterator(); partitionIterator.hasNext();) {
				Partition partition = (Partition)partitionIterator.next();
				ArrayList inputPinNames = new ArrayList();
				if (sopTypes.Length > 0) {
				  // Filtering specification given => use sop class.
				  inputPinNames.add(getSopType(partition.node()));
				} else {
				  // Otherwise, use input port pin names as SOP class.
				  List pins = port("#InputPort").pins();
				  for (int i = 0; i < pins.size(); i++) {
					Pin pin = (Pin)pins.get(i);
					inputPinNames.add(pin.name());
				  }
				}
				
				Thumbnail thumbnail = new Thumbnail(partition, inputPinNames);
				// Partitioning must be enabled or disabled before setPartitionAttribute runs,
				// matching the order used in createNewThumbnails.
				thumbnail.setPartitioningEnabled(this.partitioningEnabled);
				thumbnail.setPartitionAttribute();
				string thumbnailPin = "t" + (++partitionIndex);
				// Attaching connects the thumbnail's images to the pin and adds its thumbnail
				// model, so getThumbnailPin can find the pin from here on.
				attachThumbnail(thumbnail, thumbnailPin);
				thumbnails.add(thumbnail);
				group.addThumbnail(thumbnail);
			  }
			}
		  }
		  // Sorting also rewrites groupNumber and numberInGroup in every thumbnail model, so it
		  // runs after all thumbnails are attached.
		  sortThumbnailGroups();
		}

		/// <summary>
		/// Incremental variant, run when the data broker reports added data. Each listed series
		/// whose partition is not yet shown gets a thumbnail, placed in an existing group of the
		/// same study or in a new group.
		/// </summary>
		private void createNewThumbnails() {
		  if (port("#InputPort").count() == 0) {
			return;
		  }

		  string[] sopTypes;
		  if (getModel().sizeOf(ThumbnailBar.Model.sopTypes, 0) > 0) {
			sopTypes = (string[])getModel().get(ThumbnailBar.Model.sopTypes).toArray();
			if (ctMatcher == null) {
			  ctMatcher = new DataMatcherCTAll();
			  mrMatcher = new DataMatcherMR();
			  petuMatcher = new DataMatcherPETU();
			  petaMatcher = new DataMatcherPETA();
			  nmMatcher = new DataMatcherNM();
			}
		  } else {
			sopTypes = new string[0];
		  }
		  
		  List series = mirrorContext.seriesList();
		  // Reusing the same counter in createThumbnails above causes duplicate pin name exception
		  int thumbnailIndex = thumbnails.size() ; 
		  for (int i = 0; i < series.size(); i++) {
			DataNode cur = (DataNode)series.get(i);
			// getThumbnailGroupForPartition returns null for a partition that already has a
			// thumbnail, and that series is skipped.
			Partition partition = mirrorContext.getPartition(cur);
			ThumbnailGroup group = getThumbnailGroupForPartition(partition);
			if (group != null) {
			  ArrayList inputPinNames = new ArrayList();
			  if (sopTypes.Length > 0) {
				// Filtering specification given.  use sop class.
				inputPinNames.add(getSopType(partition.node()));
			  } else {
				// Otherwise, use input port pin names as SOP class.
				List pins = port("#InputPort").pins();
				for (int j = 0; j < pins.size(); j++) {
				  Pin pin = (Pin)pins.get(j);
				  inputPinNames.add(pin.name());
				}
			  }

			  Thumbnail thumbnail = new Thumbnail(partition, inputPinNames);
			  thumbnail.setPartitioningEnabled(this.partitioningEnabled);
			  thumbnail.setPartitionAttribute();
			  string thumbnailPin = "t" + (++thumbnailIndex);
			  this.attachThumbnail(thumbnail, thumbnailPin);
			  thumbnails.add(thumbnail);
			  group.addThumbnail(thumbnail);
			}
		  }
		  sortThumbnailGroups();
		  // The DataBrokerSink caller raises another contents event right after this one, but
		  // raiseEvent merges them while a task is pending.
		  reconcileDisplay();
		}

		/// <summary>
		/// Collections.sort is stable, so groups the comparator ranks equal keep their previous
		/// relative order. Indices in thumbnail models are refreshed afterward because positions
		/// may have changed.
		/// </summary>
		private void sortThumbnailGroups() {
		  java.util.Collections.sort(thumbnailGroups, getComparator());
		  setThumbnailsGroupInfo();
		}

		/// <summary>
		/// Builds a criteria data set holding, for each named attribute, the matching attribute
		/// read from the given image. A null image, a null attribute list or an empty one gives an
		/// empty set, and names whose attribute is not found on the image are skipped.
		/// </summary>
		public static DataSet createCriteria(DataNode image, string[] attributes) {
		  DataSet criteria = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
		  
		  if (image == null || attributes == null || attributes.Length == 0) {
			return criteria;
		  }
		  for (int i = 0; i < attributes.Length; i++) {
			string name = attributes[i];
			// getDicomTag returns -1 for a name the infospace does not define.
			int tag = getDicomTag(name);
			DataAttribute attribute = DataModelUtil.getAttributeFromImage(image, tag);
			if (attribute != null) {
			  criteria.set(attribute);
			}
		  }

		  return criteria;
		}

		/// <summary>
		/// Connects the thumbnail's image source to the given pin, then appends a thumbnail model
		/// recording the pin and the thumbnail's input pin names to the model's thumbnail sequence.
		/// The sequence is created on the first call.
		/// </summary>
		private void attachThumbnail(Thumbnail thumbnail,
										   string thumbnailPin) {
		  DataSource images = thumbnail.getImages();
		  port("#ThumbnailPort").connect(thumbnailPin, images);

		  DataSet thumbnailModel;
		  thumbnailModel = ContextBroker.infospace().createDataSet(ThumbnailBar.Model.Thumbnail.Name);
		  thumbnailModel.setAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, thumbnailPin);
		  ArrayList inputPins = thumbnail.getInputPins();
		  // All input pin names go in as one multi-valued attribute, for example a single SOP
		  // type, or every input port pin name when no sopTypes are set.
		  thumbnailModel.set(ThumbnailBar.Model.Thumbnail.inputPin, (string[])inputPins.toArray(new string[0]));

		  DataAttribute thumbnailAttribute;
		  // Checked each time because createThumbnails removes the sequence before a rebuild.
		  if (getModel().contains(ThumbnailBar.Model.thumbnail)) {
			thumbnailAttribute = getModel().get(ThumbnailBar.Model.thumbnail);
		  } else {
			thumbnailAttribute = ThumbnailBar.Infoset.instance.createDataAttribute(ThumbnailBar.Model.thumbnail);
			getModel().set(thumbnailAttribute);
		  }
		  thumbnailAttribute.add(thumbnailModel);
		}

		/*
		 * Discharge while outputs referring to a nailPin tied to an output by an
		 * invalid connection
		 **/
		private void updateOutputModels() {
		  // Clears thumbnailPin on each output model whose pin has no matching thumbnail model. An
		  // empty string is the value meaning no thumbnail is linked.
		  ArrayList outputs = (ArrayList)getOutputModels();
		  for (int i = 0; i < outputs.size(); i++) {
			DataSet output = (DataSet)outputs.get(i);
			string nailPin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!"".Equals(nailPin) && !valid(nailPin)) {
			  output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		  }
		}

		/*
		 * Releaes references from output models based on pin name.
		 **/
		private void removeReference(string thumbnailPin) {
		  // Runs from ThumbnailPortSink.disconnected. Every output model naming the disconnected
		  // pin is unlinked, so no output keeps pointing at a pin that no longer exists.
		  ArrayList outputs = (ArrayList)getOutputModels();
		  for (int i = 0; i < outputs.size(); i++) {
			DataSet output = (DataSet)outputs.get(i);
			string nailPin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (nailPin.Equals(thumbnailPin)) {
			  output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		  }
		}

		/// <summary>
		/// Reverse lookup from thumbnail to pin, matching the images DataSource by reference
		/// against each pin's wire. It returns "" when the thumbnail is not attached, and callers
		/// treat "" as no connection.
		/// </summary>
		public virtual string getThumbnailPin(Thumbnail thumbnail) {
		  DataSource images = thumbnail.getImages();
		  List pins = port("#ThumbnailPort").pins();
		  for (Iterator iterator = pins.iterator(); iterator.hasNext();) {
			Pin pin = (Pin)iterator.next();
			DataSource wire = (DataSource)pin.wire();
			if (wire == images) {
			  return pin.name();
			}
		  }
		  return "";
		}

		/// <summary>
		/// Resolves a pin name to its wired source, then to the thumbnail whose images are that
		/// same object. Returns null if the pin is unknown or no current thumbnail owns the wire.
		/// </summary>
		private Thumbnail getThumbnail(string thumbnailPin) {
		  Port thumbnailPort = port("#ThumbnailPort");
		  if (!thumbnailPort.contains(thumbnailPin)) {
			return null;
		  }

		  DataSource images = (DataSource)thumbnailPort.pin(thumbnailPin).wire();

		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			if (thumbnail.getImages() == images) {
			  return thumbnail;
			}
		  }
		  return null;
		}

		/// <summary>
		/// A thumbnail counts as referenced when at least one output model stores its pin in
		/// thumbnailPin; an unattached thumbnail is never referenced.
		/// </summary>
		private bool isReferenced(Thumbnail thumbnail) {
		  string thumbnailPin = getThumbnailPin(thumbnail);
		  if (thumbnailPin.Equals("")) {
			return false;
		  }
		  ArrayList outputs = (ArrayList)getOutputModels();
		  for (int i = 0; i < outputs.size(); i++) {
			DataSet output = (DataSet)outputs.get(i);
			string nailPin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (nailPin.Equals(thumbnailPin)) {
			  return true;
			}
		  }

		  return false;
		}

		/// <summary>
		/// Brings every thumbnail's selected flag in line with the output models. For example, if
		/// output A now names t3 and nothing names t1, then t3 becomes selected and t1 unselected.
		/// Returns whether any flag changed, and raises a contents event only in that case.
		/// </summary>
		private bool updateThumbnailsSelection() {
		  bool anyChange = false;

		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			bool referenced = isReferenced(thumbnail);
			bool selected = thumbnail.getSelected();
			if (referenced && !selected) {
			  setThumbnailSelection(thumbnail, true);
			  anyChange = true;
			}
			if (!referenced && selected) {
			  setThumbnailSelection(thumbnail, false);
			  anyChange = true;
			}
		  }
		  if (anyChange) {
			raiseEvent(new ThumbnailBarContentsEvent(this));
		  }

		  return anyChange;
		}

		/// <summary>
		/// Sets the flag on the thumbnail object and mirrors it as 1 or 0 in the thumbnail model
		/// for its pin. The model is left alone when the thumbnail is unattached.
		/// </summary>
		private void setThumbnailSelection(Thumbnail thumbnail,
													 bool select) {
		  thumbnail.setSelected(select);
		  string thumbnailPin = getThumbnailPin(thumbnail);
		  if (!thumbnailPin.Equals("")) {
			DataSet thumbnailModel = getThumbnailModel(thumbnailPin);
			if (thumbnailModel != null) {
			  thumbnailModel.setAt(ThumbnailBar.Model.Thumbnail.selected, 0, select ? 1 : 0);
			}
		  }
		}

		public virtual int groupCount() {
		  return thumbnailGroups.size();
		}

		/// <summary>
		/// Indexes at or beyond groupCount give 0 instead of failing.
		/// </summary>
		public virtual int thumbnailCount(int index) {
		  int count;
		  if (index < groupCount()) {
			count = ((ThumbnailGroup)thumbnailGroups.get(index)).getThumbnails().size();
		  } else {
			count = 0;
		  }
		  return count;
		}

		/// <summary>
		/// Reads locationInSource from the model and clamps it to 0..100, so 130 becomes 100 and -5
		/// becomes 0. The default is 50, both when the attribute is absent and when there is no
		/// model.
		/// </summary>
		public virtual int getLocationInSource() {
		  int locationInSource = 50;
		  if (getModel() != null) {
			locationInSource = getModel().getIntAt(ThumbnailBar.Model.locationInSource, 0, 50);
			if (locationInSource < 0) {
			  locationInSource = 0;
			} else if (locationInSource > 100) {
			  locationInSource = 100;
			}
		  }
		  return locationInSource;
		}

		public virtual DataSource getThumbnailSource(int groupIndex, int nailIndex) {
		  Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		  DataSource source;

		  if (thumbnail != null) {
			source = thumbnail.getImages();
		  } else {
			source = null;
		  }
		  return source;
		}

		/// <summary>
		/// Uses the model's groupTitle attribute names when present. An empty or missing title
		/// falls back to "Group" plus the index, for example "Group2".
		/// </summary>
		public virtual string getThumbnailGroupTitle(int groupIndex) {
		  ThumbnailGroup thumbnailGroup = getThumbnailGroup(groupIndex);
		  DataSource source = getThumbnail(groupIndex, 0).getImages();
		  string title = null;
		  if (thumbnailGroup != null && thumbnailGroup.getThumbnails().size() > 0 &&
			  source.content().size() > 0) {
			DataNode image = (DataNode)source.content().iterator().next();
			if (getModel().contains(ThumbnailBar.Model.groupTitle)) {
			  title = getGroupTitle(image);
			}
		  }
		  if (title == null || title.Length <= 0) {
			title = "Group" + groupIndex;
		  }
		  return title;
		}

		/// <summary>
		/// Joins the XML string values of the listed attributes found on the image with a
		/// backslash, then trims the final backslash. For names A and B it gives "a\b"; if only B
		/// is present it gives "b". Attributes that are missing or empty on the image are skipped.
		/// </summary>
		private string getGroupTitle(DataNode image) {
		  DataAttribute titleAttribute;
		  if (!getModel().contains(ThumbnailBar.Model.groupTitle)) {
			return null;
		  }
		  titleAttribute = getModel().get(ThumbnailBar.Model.groupTitle);
		  string[] names;
		  if (titleAttribute != null) {
			names = (string[])titleAttribute.toArray(new string[0]);
		  } else {
			names = null;
		  }
		  if (names == null) {
			return null;
		  }

		  string title = "";
		  for (int i = 0; i < names.Length; i++) {
			int tag = getDicomTag(names[i]);
			DataAttribute attribute = DataModelUtil.getAttributeFromImage(image, tag);
			if (attribute != null && attribute.size() > 0) {
			  title += attribute.toXmlString() + "\\";
			}
		  }
		  // cut the last "\"
		  if (title != null && title.EndsWith("\\")) {
			// Removes exactly one trailing separator; a title with no matched attributes stays ""
			// and the caller substitutes its default.
			title = title.Substring(0, (title.Length) - (1));
		  }
		  return title;
		}

		/// <summary>
		/// Only the left button reads a policy; for any other button the policy stays "", matching
		/// neither branch, so nothing happens. With no leftClickPolicy set, a left click selects
		/// the single thumbnail.
		/// </summary>
		public virtual void mouseAction(string button, int groupIndex, int nailIndex) {
		  string policy = "";
		  if ("left".Equals(button, System.StringComparison.OrdinalIgnoreCase)) {
			policy = getModel().getStringAt(ThumbnailBar.Model.leftClickPolicy, 0, "loadthumbnail");
		  }
		  if ("loadthumbnail".Equals(policy, System.StringComparison.OrdinalIgnoreCase)) {
			selectThumbnail(groupIndex, nailIndex);
		  } else if ("loadgroup".Equals(policy, System.StringComparison.OrdinalIgnoreCase)) {
			selectThumbnailGroup(groupIndex);
		  }
		}

		public virtual DataSet getThumbnailModel(int groupIndex, int nailIndex) {
		  Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		  string pin = getThumbnailPin(thumbnail);
		  DataSet thumbnailModel = getThumbnailModel(pin);

		  return thumbnailModel;
		}

		/// <summary>
		/// An absent allowGroupButton means false, whereas an absent allowPhaseChange below means
		/// true; both return false when no model is connected.
		/// </summary>
		public virtual bool allowGroupButton() {
		  if (getModel() != null) {
			return "true".Equals(getModel().getStringAt(ThumbnailBar.Model.allowGroupButton, 0, "false"), System.StringComparison.OrdinalIgnoreCase);
		  } else {
			return false;
		  }
		}

		public virtual bool allowPhaseChange() {
		  if (getModel() != null) {
			return "true".Equals(getModel().getStringAt(ThumbnailBar.Model.allowPhaseChange, 0, "true"), System.StringComparison.OrdinalIgnoreCase);
		  } else {
			return false;
		  }
		}

		/// <summary>
		/// Titles are clickable only when titlePolicy is "clickable", ignoring case. They are
		/// visible for any policy except "none", the default being "normal".
		/// </summary>
		public virtual bool areThumbnailGroupTitlesClickable() {
		  if (getModel() != null) {
			return "clickable".Equals(getModel().getStringAt(ThumbnailBar.Model.titlePolicy, 0, "normal"), System.StringComparison.OrdinalIgnoreCase);
		  } else {
			return false;
		  }
		}

		public virtual bool areThumbnailGroupTitlesVisible() {
		  if (getModel() != null) {
			bool b = true;
			return ("none".Equals(getModel().getStringAt(ThumbnailBar.Model.titlePolicy, 0, "normal"), System.StringComparison.OrdinalIgnoreCase)) ? false : b;
		  } else {
			return false;
		  }
		}

		/// <summary>
		/// Indexes out of range give a null thumbnail and the call does nothing.
		/// </summary>
		public virtual void selectThumbnail(int groupIndex, int nailIndex) {
		  Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		  if (thumbnail != null) {
			selectThumbnail(thumbnail);
		  }
		}

		public virtual void selectThumbnailGroup(int groupIndex) {
		  // An invalid index resolves to null, which the group overload ignores.
		  selectThumbnailGroup(getThumbnailGroup(groupIndex));
		}

		public virtual bool isThumbnailSelected(int groupIndex, int nailIndex) {
		  Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		  if (thumbnail != null) {
			return thumbnail.getSelected();
		  }
		  return false;
		}

		/// <summary>
		/// True only when some output model names this thumbnail's pin and also has its active flag
		/// set, as read by DataSetUtil.getBoolean with false as the default.
		/// </summary>
		public virtual bool thumbnailHasActiveOutput(int groupIndex, int nailIndex) {
		  bool isActive = false;
		  Thumbnail thumbnail = getThumbnail(groupIndex, nailIndex);
		  if (thumbnail != null) {
			string pin = getThumbnailPin(thumbnail);
			if (!pin.Equals("")) {
			  // There is a connection associated with the thumbnail.

			  ArrayList models = (ArrayList)getOutputModels();
			  for (Iterator iterator = models.iterator(); iterator.hasNext();) {
				DataSet model = (DataSet)iterator.next();
				string nailPin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				if (nailPin.Equals(pin) &&
					DataSetUtil.getBoolean(model, ThumbnailBar.Model.Output.active, false)) {
				  isActive = true;
				  break;
				}
			  }
			}
		  }
		  return isActive;
		}

		/*
		 * Disconnects output pins that have no output model.
		 */
		private void trimOutputs() {
		  Port outputPort = port("#OutputPort");
		  lock (outputPort) {
			List pins = outputPort.pins();
			for (Iterator iterator = pins.iterator(); iterator.hasNext();) {
			  string pin = ((Pin)iterator.next()).name();
			  if (getOutputModelForPin(pin) == null) {
				outputPort.disconnect(pin);
			  }
			}
		  }
		}

		/// <summary>
		/// Trimming first removes output connections that no output model names, so the per-model
		/// loop only has to deal with pins the model describes.
		/// </summary>
		private void reconcileOutputs() {
		  // Preparation: Ensure no connection remains which is not
		  // connected by any valid link (links::=pin name mapping in model).
		  trimOutputs();
					
		  // Then reconcile each output model.
		  ArrayList outputModels = (ArrayList)getOutputModels();
		  if (outputModels == null) return;

		  for (int i = 0; i < outputModels.size(); i++) {
			DataSet outputModel = (DataSet)outputModels.get(i);
			reconcileOutput(outputModel);
		  }
		}

		/// <summary>
		/// Makes one output pin's connection match its model. The wanted source is the review of
		/// the linked thumbnail's partition, or null when no valid thumbnail is linked. The pin is
		/// changed only if that source differs by reference from what is wired now. For example,
		/// "out1" wired to review A with a model naming a thumbnail whose review is B is
		/// disconnected from A and connected to B. Clearing thumbnailPin therefore leaves the pin
		/// unconnected.
		/// </summary>
		private void reconcileOutput(DataSet outputModel) {
		  // Skip outputs without a pin name.
		  string outputPin = outputModel.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "");
		  if (outputPin.Equals("")) {
			logger.warning("Invalid output pin:" + outputPin);
			return;
		  }

		  // Every model that has an output pin is marked thumbnailSelected = 1 here, whether or
		  // not a thumbnail ends up connected.
		  outputModel.setAt(ThumbnailBar.Model.Output.thumbnailSelected, 0, 1);

		  // Sewing valid thumbnail if the nail pin name is not empty.
		  // The value for absence of source is null (nothing is plugged).
		  DataSource nextSource = null;
		  string nailPin = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		  if (!nailPin.Equals("")) {
			Thumbnail thumbnail = getThumbnail(nailPin);
			if (thumbnail != null) {
			  // The output receives the partition's review source, not the thumbnail's images
			  // source that is wired on the thumbnail port.
			  nextSource = thumbnail.getPartition().review();
			}
		  }

		  // Send DataSource -- reconciliation.
		  Port outputPort = port("#OutputPort");
		  lock (outputPort) {
			DataSource currentSource;
			if (outputPort.contains(outputPin)) {
			  currentSource = (DataSource)outputPort.pin(outputPin).wire();
			} else {
			  currentSource = null;
			}
			if (nextSource != currentSource) {
			  if (currentSource != null) {
				outputPort.disconnect(outputPin);
			  }
			  if (nextSource != null) {
				outputPort.connect(outputPin, nextSource);
			  }
			}
		  }
		}

		/// <summary>
		/// Re-wires a thumbnail pin to the thumbnail's current images. Output models naming the pin
		/// are unlinked first, then relinked once the pin is reconnected. Each thumbnailPin edit
		/// reaches ModelSink, so the outputs are reconciled against the fresh source.
		/// </summary>
		public virtual void reconcileThumbnail(int group, int thumbnailIndex, string thumbnailPin) {
		  Thumbnail thumbnail = getThumbnail(group, thumbnailIndex);
		  ArrayList models = (ArrayList)getOutputModels();
		  ArrayList relatedModels = new ArrayList();
		  for (int i = 0; i < models.size(); i++) {
			DataSet model = (DataSet)models.get(i);
			string nailPin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (nailPin.Equals(thumbnailPin)) {
			  relatedModels.add(model);
			  model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		  }
		  // The models are already unlinked at this point, so the removeReference triggered by
		  // this disconnection finds nothing to clear.
		  port("#ThumbnailPort").disconnect(thumbnailPin);
		  DataSource images = thumbnail.getImages();
		  port("#ThumbnailPort").connect(thumbnailPin, images);
		  for (int i = 0; i < relatedModels.size(); i++) {
			DataSet model = (DataSet)relatedModels.get(i);
			model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, thumbnailPin);
		  }
		}

		/// <summary>
		/// Switches a thumbnail's partition to another view. Nothing is done when the view already
		/// equals phase. The new view is set while the pin is detached, and the pin is reconnected
		/// to whatever getImages returns afterwards.
		/// </summary>
		public virtual void reconcileThumbnail(int group, int thumbnailIndex, int phase) {
		  Thumbnail thumbnail = getThumbnail(group, thumbnailIndex);
		  string thumbnailPin = getThumbnailPin(thumbnail);
		  ArrayList models = (ArrayList)getOutputModels();
		  Partition partition = thumbnail.getPartition();

		  if (partition.getCurrentView() != phase) {
			ArrayList relatedModels = new ArrayList();
			for (int i = 0; i < models.size(); i++) {
			  DataSet model = (DataSet)models.get(i);
			  string nailPin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			  if (nailPin.Equals(thumbnailPin)) {
				relatedModels.add(model);
				model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			  }
			}
			port("#ThumbnailPort").disconnect(thumbnailPin);

			partition.setCurrentView(phase);
			DataSource images = thumbnail.getImages();
			port("#ThumbnailPort").connect(thumbnailPin, images);
		  
			for (int i = 0; i < relatedModels.size(); i++) {
			  DataSet model = (DataSet)relatedModels.get(i);
			  model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, thumbnailPin);
			}
		  }
		}

		/// <summary>
		/// Runs when an output's inputPin or outputPin changes. An existing link is dropped when
		/// the linked thumbnail's input pins no longer fit the output's input pins, as judged by
		/// validData.
		/// </summary>
		private void validateOutput(DataSet outputModel) {
		  string thumbnailPin = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		  if (thumbnailPin.Equals("")) return;
		  Thumbnail thumbnail = getThumbnail(thumbnailPin);
		  if (!validData(outputModel, thumbnail)) {
			// invalid
			outputModel.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		  }
		}

		/// <summary>
		/// Bounds-checked lookup; negative or too-large indexes give null.
		/// </summary>
		private ThumbnailGroup getThumbnailGroup(int groupIndex) {
		  if (groupIndex >= 0 && groupIndex < thumbnailGroups.size()) {
			return (ThumbnailGroup)thumbnailGroups.get(groupIndex);
		  }
		  return null;
		}

		private ThumbnailGroup getThumbnailGroupFromCriteria(DataSet criteria) {
		  for (Iterator iterator = thumbnailGroups.iterator(); iterator.hasNext();) {
			ThumbnailGroup group = (ThumbnailGroup)iterator.next();
			DataSet groupCriteria = group.getCriteria();
			if (DataDistributor.criteriaEqual(criteria, groupCriteria)) {
			  return group;
			}
		  }
		  return null;
		}

		public virtual Thumbnail getThumbnail(int groupIndex, int nailIndex) {
		  ThumbnailGroup group = getThumbnailGroup(groupIndex);
		  if (group != null) {
			List thumbnails = group.getThumbnails();
			if (nailIndex >= 0 && nailIndex < thumbnails.size()) {
			  return (Thumbnail)thumbnails.get(nailIndex);
			}
		  }
		  return null;
		}

		private DataSet getOutputForGrouping(DataSet groupingModel) {
		  return null;
		}

		/// <summary>
		/// Writes zero-based positions into each attached thumbnail's model: the second thumbnail
		/// of the first group gets groupNumber 0 and numberInGroup 1.
		/// </summary>
		private void setThumbnailsGroupInfo() {
		  for (int i = 0; i < thumbnailGroups.size(); i++) {
			ThumbnailGroup group = (ThumbnailGroup)thumbnailGroups.get(i);
			for (int j = 0; j < group.getThumbnails().size(); j++) {
			  Thumbnail thumbnail = (Thumbnail)group.getThumbnails().get(j);
			  string pin = getThumbnailPin(thumbnail);
			  if (!pin.Equals("")) {
				DataSet thumbnailModel = getThumbnailModel(pin);
				if (thumbnailModel != null) {
				  thumbnailModel.setAt(ThumbnailBar.Model.Thumbnail.groupNumber, 0, i);
				  thumbnailModel.setAt(ThumbnailBar.Model.Thumbnail.numberInGroup, 0, j);
				}
			  }
			}
		  }
		}

		/// <summary>
		/// Matches the source by reference against each grouped thumbnail's images and returns the
		/// first hit, or null.
		/// </summary>
		private Thumbnail getThumbnailFromSource(DataSource source) {
		  for (int i = 0; i < thumbnailGroups.size(); i++) {
			ThumbnailGroup group = (ThumbnailGroup)thumbnailGroups.get(i);
			for (int j = 0; j < group.getThumbnails().size(); j++) {
			  Thumbnail thumbnail = (Thumbnail)group.getThumbnails().get(j);
			  if (source == thumbnail.getImages()) {
				return thumbnail;
			  }
			}
		  }
		  return null;
		}

		/// <summary>
		/// Returns only the first output model naming the thumbnail's pin, although several outputs
		/// may name the same pin.
		/// </summary>
		private DataSet getOutputFromThumbnail(Thumbnail thumbnail) {
		  string thumbnailPin = getThumbnailPin(thumbnail);
		  ArrayList models = (ArrayList)getOutputModels();
		  for (int i = 0; i < models.size(); i++) {
			DataSet model = (DataSet)models.get(i);
			string nailPin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (nailPin.Equals(thumbnailPin)) {
			  return model;
			}
		  }
		  return null;
		}

		/// <summary>
		/// Copies the attribute's values into a new list; null or empty input gives an empty list,
		/// never null.
		/// </summary>
		private ArrayList getArray(StringAttribute att) {
		  ArrayList result = new ArrayList();
		  if (att == null || att.size() == 0) {
			return result;
		  }
		  for (int i = 0; i < att.size(); i++) {
			result.add(((string)att.getAt(i)));
		  }

		  return result;
		}

		/// <summary>
		/// The rule: an output with no input pins accepts any thumbnail, and a thumbnail with no
		/// input pins is rejected. Otherwise every thumbnail pin must appear among the output's
		/// pins. With output pins CT and MR, a thumbnail with CT passes, while one with CT and NM
		/// fails. Unlike getActiveOutputs, an "Any" entry gets no special treatment here.
		/// </summary>
		public virtual bool validData(DataSet outputModel, Thumbnail thumbnail) {
		  DataAttribute att = outputModel.get(ThumbnailBar.Model.Output.inputPin);
		  // get input pins of output
		  ArrayList outputInputPins = getArray((StringAttribute)att);
		  if (outputInputPins == null || outputInputPins.size() == 0) {
			return true;
		  }
		  // get input pins of thumbnail
		  ArrayList thumbnailInputPins = thumbnail.getInputPins();
		  if (thumbnailInputPins == null || thumbnailInputPins.size() == 0) {
			logger.warning("No input pins specified for the Thumbnail");
			return false;
		  }
		  // The number of thumbnail input pins should be less than of
		  // output pins, if it is not, some of thumbnail input pins do not
		  // exist in the output input pins.
		  if (thumbnailInputPins.size() > outputInputPins.size()) {
			return false;
		  }

		  for (int i = 0; i < thumbnailInputPins.size(); i++) {
			string str = (string)thumbnailInputPins.get(i);
			// the rule for validation is that the input pins of the thumbnail should be a
			// subset of the input pins of the output model otherwise it is not valid
			if (!outputInputPins.contains(str)) {
			  return false;
			}
		  }

		  return true;
		}

		/// <summary>
		/// Candidate thumbnails for an output model. Returns null when there are no thumbnails at
		/// all, an empty list when the output is already linked, and otherwise the unselected
		/// thumbnails that pass validData, in creation order.
		/// </summary>
		public virtual List getThumbnailsFromOutput(DataSet outputModel) {
		  List result;
		  if (thumbnails == null || thumbnails.size() == 0) {
			return null;
		  }

		  result = new ArrayList();
		  string pin2 = outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		  if (!pin2.Equals("")) {
			return result;
		  }
		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			if (thumbnail.getSelected()) {
			  continue;
			}
			if (!validData(outputModel, thumbnail)) {
			  continue;
			}
			result.add(thumbnail);
		  }
		  return result;
		}

		/*
		 * Update the thumbnails that each outputs selected.
		 * One thumbnail can be pinned to more than one output.
		 * @see Model.Output.thumbnailPin
		 */
		private bool updateSelectedThumbnails() {
		  if (getModel() != null) {
			string initialPolicy = getModel()
			  .getStringAt(ThumbnailBar.Model.initialPolicy, 0, "first");
			if ("bestfit".Equals(initialPolicy, System.StringComparison.OrdinalIgnoreCase)) {
			  return updateSelectedThumbnailsBestFit();
			} else if ("customfit".Equals(initialPolicy, System.StringComparison.OrdinalIgnoreCase)) {
				return updateCustomSelectedThumbnails(this);
			} else if ("predefined".Equals(initialPolicy, System.StringComparison.OrdinalIgnoreCase)) {
			  string sopInstanceUid = getModel().getStringAt(
				(ThumbnailBar.Model.sopInstanceUid), 0, null);
			  return updateSelectedThumbnails(sopInstanceUid);
			} else {
			  return updateSelectedThumbnailsFirst();
			}
		  }
		  return false;
		}

		/// <summary>
		/// Selectors are asked in the order their pins were connected, and the first one reporting
		/// a change ends the loop.
		/// </summary>
		public virtual bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar) {
		  for (Iterator iterator = selectors.iterator(); iterator.hasNext();) {
			CustomSelect customSelect = (CustomSelect) iterator.next();
			if(customSelect.updateCustomSelectedThumbnails(thumbnailbar)){
			  return true;
			}
		  }
		  return false;
		}

		/// <summary>
		/// Fills active outputs that have no linked thumbnail. Each group is scored by how many
		/// needy outputs drop out of a pending copy while its thumbnails are checked. The
		/// top-scoring groups are kept, sorted, and the last one is selected as a whole. Any
		/// outputs still unlinked afterwards each get the last valid thumbnail in comparator order.
		/// </summary>
		private bool updateSelectedThumbnailsBestFit() {
		  bool anyChange = false;

		  // Gathering needy outputs.
		  ArrayList needyOutputs = getNeedyOutputs();
		  if (needyOutputs.size() == 0) {
			return false;
		  }

		  // Gathering best groups...
		  ArrayList bestGroups = new ArrayList();
		  
		  // ...by testing groups...
		  int score = 0;
		  for (Iterator groupIterator = thumbnailGroups.iterator(); groupIterator.hasNext();) {
			ArrayList pendings = new ArrayList(needyOutputs);
			ThumbnailGroup group = (ThumbnailGroup)groupIterator.next();
			for (Iterator thumbnailIterator = group.getThumbnails().iterator(); thumbnailIterator.hasNext();) {
			  Thumbnail thumbnail = (Thumbnail)thumbnailIterator.next();
			  DataSet output = getOutputFromThumbnail(thumbnail);
			  if (pendings.contains(output)) {
				pendings.remove(output);
				if (pendings.size() == 0) {
				  break;
				}
			  }
			}
			// Number of needy outputs this group covers; a tie with the best score so far adds the
			// group to the best set instead of replacing it.
			int currentScore = needyOutputs.size() - pendings.size();
			if (currentScore > score) {
			  bestGroups.clear();
			  bestGroups.add(group);
			  score = currentScore;
			}
			else if (currentScore == score) {
			  bestGroups.add(group);
			}
		  }

		  // ...and pick up the last group when there are more than one best group.
		  if (bestGroups.size() > 0) {
			java.util.Collections.sort(bestGroups, getComparator());
			selectThumbnailGroup((ThumbnailGroup)(bestGroups.get(bestGroups.size()-1)));
			anyChange = true;
		  }

		  // Gathering outputs without connection thumbnails.
		  needyOutputs = getNeedyOutputs();
		  for (Iterator iterator = needyOutputs.iterator(); iterator.hasNext();) {
			DataSet outputModel = (DataSet) iterator.next();
			List result = getThumbnailsFromOutput(outputModel);
			if (result != null && result.size() > 0) {
			  java.util.Collections.sort(result, getComparator());
			  selectThumbnail((Thumbnail)result.get(result.size()-1));
			  anyChange = true;
			}
		  }
		  return anyChange;
		}

		/// <summary>
		/// For each needy output, selects the candidate thumbnail holding an image whose 0x00080018
		/// string equals the given UID, ignoring case. With no match, or a null UID, the first
		/// candidate in creation order is used, since this path does not sort.
		/// </summary>
		private bool updateSelectedThumbnails(string sopInstanceUid) {
		  bool anyChange = false;

		  ArrayList needyOutputs = getNeedyOutputs();
		  for (Iterator iterator = needyOutputs.iterator(); iterator.hasNext();) {
			DataSet outputModel = (DataSet) iterator.next();
			List result = getThumbnailsFromOutput(outputModel);
			if (result != null && result.size() > 0) {
			  int index = sopInstanceUid == null ?
				0 : getThumbnailIndex(result, sopInstanceUid);
			  if (index == -1) {
				index = 0;
			  }
			  selectThumbnail((Thumbnail)result.get(index));
			  anyChange = true;
			}
		  }
		  return anyChange;
		}

		/// <summary>
		/// Scans every image of every thumbnail and returns the first thumbnail index that contains
		/// the UID, or -1.
		/// </summary>
		private int getThumbnailIndex(List thumbnails, string sopInstanceUid) {
		  if (sopInstanceUid == null || thumbnails.size() == 0) {
			return -1;
		  }
		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail)thumbnails.get(i);
			DataSource source = thumbnail.getImages();
			Collection images = source.content();
			for (Iterator iterator = images.iterator(); iterator.hasNext();) {
			  DataNode image = (DataNode)iterator.next();
			  if (sopInstanceUid.Equals(image.getStringAt(0x00080018, 0, ""), System.StringComparison.OrdinalIgnoreCase)) {
				return i;
			  }
			}
		  }
		  return -1;
		}

		/// <summary>
		/// For each needy output, sorts its candidates and writes the first one's pin directly into
		/// the output model. Unlike selectThumbnail, it links only this output and does not apply
		/// the multipleOutputsPerThumbnail setting.
		/// </summary>
		private bool updateSelectedThumbnailsFirst() {
		  bool anyChange = false;

		  ArrayList needyOutputs = getNeedyOutputs();
		  for (Iterator iterator = needyOutputs.iterator(); iterator.hasNext();) {
			DataSet outputModel = (DataSet) iterator.next();
			List result = getThumbnailsFromOutput(outputModel);
			if (result == null) {
			  continue;
			}
			java.util.Collections.sort(result, getComparator());
			if (result != null && result.size() > 0) {
			  Thumbnail thumbnail = (Thumbnail)result.get(0);
			  string pin = getThumbnailPin(thumbnail);
			  if (pin.Equals("")) {
				logger.error("No connection associated with the given DataSource is found");
				continue;
			  }
			  outputModel.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, pin);
			  anyChange = true;
			}
		  }
		  return anyChange;
		}

		/// <summary>
		/// An output is needy when its active attribute is exactly "true", compared with case, and
		/// its thumbnailPin is empty.
		/// </summary>
		private ArrayList getNeedyOutputs() {
		  ArrayList result = new ArrayList();
		  ArrayList models = (ArrayList)getOutputModels();
		  for (int i = 0; i < models.size(); i++) {
			DataSet model = (DataSet)models.get(i);
			string active = model.getStringAt(ThumbnailBar.Model.Output.active, 0, "false");
			if (!active.Equals("true")) {
			  continue;
			}
			string pin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!pin.Equals("")) {
			  continue;
			}
			result.add(model);
		  }
		  return result;
		}

		/// <summary>
		/// Unlinks every output model naming the thumbnail's pin. The selected flag itself is
		/// updated afterwards, through ModelSink calling updateThumbnailsSelection for the
		/// thumbnailPin change.
		/// </summary>
		public virtual void unselectThumbnail(Thumbnail thumbnail) {
		  if (!thumbnail.getSelected()) return;

		  string thumbnailPin = getThumbnailPin(thumbnail);
		  if (thumbnailPin.Equals("")) {
			logger.error("No connection associated with the given Thumbnail is found");
			return;
		  }
		  ArrayList models = (ArrayList)getOutputModels();
		  for (int i = 0; i < models.size(); i++) {
			DataSet model = (DataSet)models.get(i);
			string nailPin = model.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (!nailPin.Equals(thumbnailPin)) {
			  continue;
			}
			model.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		  }
		}

		/**
		 * Sets ThumbnailBar.Model.Output.thumbnailPin attribute of the active
		 * outputs accepting the thumbnail to the corresponding thumbnail pin
		 * (connection pin) in the thumbnail port.
		 * @see Model.Output.thumbnailPin
		 */
		public virtual void selectThumbnail(Thumbnail thumbnail) {
		  selectThumbnail(thumbnail, true);
		}

		/// <summary>
		/// Same effect as removeReference; here it is called before re-linking when the model sets
		/// multipleOutputsPerThumbnail to "N".
		/// </summary>
		private void clearOutputModel(string thumbnailPin) {
		  ArrayList outputs = (ArrayList)getOutputModels();
		  for (int i = 0; i < outputs.size(); i++) {
			DataSet output = (DataSet)outputs.get(i);
			string nailPin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			if (nailPin.Equals(thumbnailPin)) {
			  output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
			}
		  }
		}

		/// <summary>
		/// Links the thumbnail to every active output that accepts its input pins. With referenced
		/// true, outputs already linked to another thumbnail are overwritten; with false, only
		/// empty outputs are filled. Returns whether any output model was written.
		/// </summary>
		private bool selectThumbnail(Thumbnail thumbnail, bool referenced) {
		  // If a thumbnail is not able to be accepted by any output pin, the
		  // thumbnail is not selectable.  So thumbnail models should be checked to
		  // evaluate the acceptibility.
		  bool anyChange = false;

		  string thumbnailPin = getThumbnailPin(thumbnail);
		  if (thumbnailPin.Equals("")) {
			logger.error("No connection associated with the given DataSource is found");
			return false;
		  }
		  
		  if (getModel() != null) {
			string mop = getModel().getStringAt(
			  ThumbnailBar.Model.multipleOutputsPerThumbnail, 0, "Y");
			// With "N", the thumbnail's old links are dropped first, so it ends up only in the
			// outputs linked by this call.
			if ("N".Equals(mop, System.StringComparison.OrdinalIgnoreCase)) {
			  clearOutputModel(thumbnailPin);
			}
		  }

		  // Getting active outputs.
		  ArrayList pins = thumbnail.getInputPins();
		  List outputs = getActiveOutputs(pins);
		  if (outputs == null || outputs.size() == 0) {
			return false;
		  }
				
		  // Setting the thumbnail in pinned active outputs.
		  for (int i = 0; i < outputs.size(); i++) {
			DataSet outputModel = (DataSet) outputs.get(i);
			if (!referenced && !(outputModel.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "").Equals(""))) {
			  continue;
			}
			outputModel.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, thumbnailPin);
			anyChange = true;
		  }
		  return anyChange;
		}
		
		/*
		 * @param pins list of pins *names* (connection name).
		 * @return list of models (active outputs)
		 */
		private List getActiveOutputs(ArrayList pins) {
		  ArrayList outputModels = (ArrayList)getOutputModels();
		  
		  // Skipping invalid or inactive models.
		  for (int i = outputModels.size()-1; i >= 0; --i) {
			DataSet outputModel = (DataSet)outputModels.get(i);

			// Only active models are accepted.
			string active = outputModel.getStringAt(
			  ThumbnailBar.Model.Output.active, 0, java.lang.Boolean.FALSE.ToString());
			  
			// Boolean.TRUE.ToString() is "true", so only that exact value keeps the model.
			if (!active.Equals(java.lang.Boolean.TRUE.ToString())) {
			  outputModels.remove(outputModel);
			  continue;
			}

			// If there is no restriction to which input pin should be assigned,
			// the model will be accepted.
			if (!outputModel.contains(ThumbnailBar.Model.Output.inputPin) ||
				outputModel.get(ThumbnailBar.Model.Output.inputPin).size() == 0) {
			  continue;
			}

			// Skipping model input description doesn't fit to incoming
			// thumbnail input pins.
			DataAttribute attribute = outputModel.get(ThumbnailBar.Model.Output.inputPin);
			// An output listing only "Any" still rejects a thumbnail with two input pins, because
			// 2 exceeds its single entry.
			if (pins.size() > attribute.size()) {
			  // Obliquely assigning different pins to an output model is wrong.
			  outputModels.remove(outputModel);
			  continue;
			}
			ArrayList input = getArray((StringAttribute)attribute);
			bool through = true;
			for (int j = 0; j < pins.size(); j++) {
			  string pin = ((string)pins.get(j));
			  // "Any" in the output's input pins accepts any thumbnail pin, provided the count
			  // check above passed.
			  if (!input.contains(pin) && !input.contains("Any")) {
				through = false;
				break;
			  }
			}
			if (!through) {
			  outputModels.remove(outputModel);
			}
		  }

		  // Passing rest of outputs except outputs that doesn't accept pins
		  // contained in the thumbnail.
		  return outputModels;
		}

		/*
		 * @param group thumbnail group
		 */
		public virtual void selectThumbnailGroup(ThumbnailGroup group) {
		  if (group == null) return;

		  if (DataSetUtil.getBoolean(getModel(), ThumbnailBar.Model.multipleSelection, false)) {
			for (Iterator iterator = group.getThumbnails().iterator(); iterator.hasNext();) {
			  Thumbnail thumbnail = (Thumbnail) iterator.next();
			  selectThumbnail(thumbnail, true);
			}
		  } else {
			for (int i = 0; i < thumbnailGroups.size(); i++) {
			  ThumbnailGroup candidate = (ThumbnailGroup)thumbnailGroups.get(i);
			  if (candidate == group) continue;
			  unselectThumbnailGroup(candidate);
			}

			for (Iterator iterator = group.getThumbnails().iterator(); iterator.hasNext();) {
			  Thumbnail thumbnail = (Thumbnail) iterator.next();
			  if (thumbnail.getSelected()) continue;
			  selectThumbnail(thumbnail, false);
			}
		  }
		}

		public virtual void unselectThumbnailGroup(ThumbnailGroup group) {
		  if (group == null) return;

		  List thumbnails = group.getThumbnails();
		  for (int i = 0; i < thumbnails.size(); i++) {
			Thumbnail thumbnail = (Thumbnail) thumbnails.get(i);
			unselectThumbnail(thumbnail);
		  }
		}

		/*
		 * So far grouping information is only used for criteria in
		 * ThumbnailGroup, so this method is passive version of what's
		 * written in documentation.
		 */
		private void setDataDistributorGroupingCriteria(DataSet outputModel, Thumbnail thumbnail) {
		  if (outputModel != null &&
			  outputModel.contains(DataDistributor.Model.Output.grouping) &&
			  thumbnail.getImages().content().size() > 0) {
			DataSet grouping = outputModel.getDataSetAt(DataDistributor.Model.Output.grouping, 0);
			grouping.beginUpdate();
			for (Iterator iterator = grouping.iterator(); iterator.hasNext();) {
			  DataNode image = (DataNode)thumbnail.getImages().content().iterator().next();
			  DataAttribute cur = ((DataAttribute)iterator.next());
			  DataAttribute data = DataModelUtil.getAttributeFromImage(image,cur.tag());
			  grouping.set((DataAttribute)data.copy());
			}
			grouping.endUpdate();
		  }
		}

		/// <summary>
		/// Contents events are coalesced: the first one posts a ContentsEventTask and later ones
		/// are dropped until that task has run. Any other event type goes to listeners at once.
		/// </summary>
		private void raiseEvent(ThumbnailBarEvent e) {
		  if (e is ThumbnailBarContentsEvent) {
			if (updatePosted == false) {
			  updatePosted = true;
			  postmaster.post(new ContentsEventTask(this));
			}
		  } else {
			doRaiseEvent(e);
		  }
		}

		/// <summary>
		/// Each registered listener is cast to ThumbnailBarListener, so only listeners of that type
		/// should be added to the multicaster.
		/// </summary>
		private void doRaiseEvent(ThumbnailBarEvent e) {
		  if (!multicaster.isEmpty()) {
			foreach (EventListener listener in multicaster.invocations())
			{
				((ThumbnailBarListener)listener).occurred(e);
			}
		  }
		}

		public virtual void addListener(ThumbnailBarListener listener) {
		  if (listener != null) {
			multicaster.add(listener);
		  }
		}

		public virtual void removeListener(ThumbnailBarListener listener) {
		  if (listener != null) {
			multicaster.remove(listener);
		  }
		}

		/// <summary>
		/// Returns the live list, not a copy, so callers see re-sorting and rebuilds.
		/// </summary>
		public virtual List getThumbnailGroups() {
		  return thumbnailGroups;
		}

		public virtual Comparator getComparator() {
		  return comparator;
		}

		/// <summary>
		/// The model is whatever is wired to pin 0 of the model port, or null when nothing is
		/// connected; it is read fresh on every call.
		/// </summary>
		public virtual DataSet getModel() {
		  Port modelPort = port("#ModelPort");
		  DataSet model = modelPort.count() <= 0 ? null :
			(DataSet)modelPort.pin(0).wire();
		  return model;
		}

		/// <summary>
		/// Connecting or disconnecting here triggers ModelPortSink, which rebinds the model sentry
		/// and recomputes the images folder.
		/// </summary>
		public virtual void setModel(DataSet model) {
		  DataSet currentModel = getModel();
		  if (currentModel == model) return;
		  if (currentModel != null) {
			port("#ModelPort").disconnect(currentModel);
		  }
		  if (model != null) {
			port("#ModelPort").connect(model);
		  }
		}

		// Helper method for options that has specified dicom name
		private static int getDicomTag(string name) {
		  lornevia.data.model.AttributeDefinition definition = infospace.getAttributeDefinition(name);
		  int tag = (definition == null) ? -1 : definition.getTag();
		  return tag;
		}

		/*
		 * Returns a list of output DataSets.
		 */
		private List getOutputModels() {
		  ArrayList result = new ArrayList();
		  if (getModel() == null || !getModel().contains(ThumbnailBar.Model.output)) {
			return result;
		  }
		  DataAttribute attribute = getModel().get(ThumbnailBar.Model.output);
		  if (attribute != null) {
			for (Iterator iterator = attribute.iterator(); iterator.hasNext();) {
			  DataSet model = (DataSet)iterator.next();
			  result.add(model);
			}
		  }
		  return result;
		}

		private List getThumbnailModels() {
		  ArrayList result = new ArrayList();
		  if (getModel() == null || !getModel().contains(ThumbnailBar.Model.thumbnail)) {
			return result;
		  }
		  lornevia.data.model.SequenceAttribute attribute = (lornevia.data.model.SequenceAttribute)getModel().get(ThumbnailBar.Model.thumbnail);
		  if (attribute != null) {
			for (Iterator iterator = attribute.iterator(); iterator.hasNext();) {
			  DataSet model = (DataSet)iterator.next();
			  result.add(model);
			}
		  }
		  return result;
		}

		public virtual MirrorContext getMirrorContext() {
		  return mirrorContext;
		}

		/*
		 * Finds and returns an output DataSet given a relevant output pin name.
		 * @param pin output pin name
		 */
		public virtual DataSet getOutputModelForPin(string pin) {
		  List models = getOutputModels();
		  for (int i = 0; i < models.size(); i++) {
			DataSet model = (DataSet)models.get(i);
			if (pin.Equals(model.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, ""))) {
			  return model;
			}
		  }
		  return null;
		}

		/*
		 * Tells whether the Thumbnail Bar should include the request series icon.
		 * @param series series node for which icon tag check will be performed
		 * @param tag tag number of request tag
		 */
		public virtual bool isIconChecked(DataNode series, int tag) {
		  java.lang.Integer isChecked = (java.lang.Integer)series.getAspect(getIconContext(), tag);
		  if (isChecked == null) {
			return false;
		  } else {
			return isChecked.intValue() == 1;
		  }
		}

		/**
		 * Sets or removes the request series icon.
		 * @param series series node for which icon tag check will be set or removed
		 * @param tag tag number of request tag
		 * @param check if true check the icon else remove it
		 */
		public virtual void checkIcon(DataNode series, int tag, bool check) {
		  // Writes only when the state actually changes, so repeated calls with the same value do
		  // not touch the aspect.
		  if (isIconChecked(series, tag) != check) {
			series.setAspect(getIconContext(), tag, new java.lang.Integer(check ? 1 : 0));
		  }
		}

		/**
		 * Gets the context that contains the series data set where the request icon data is stored
		 * @return the context that contains the series data set
		 */
		public virtual Context getIconContext() {
		  // This is the mirror context, which is null until a product is connected on the product
		  // port.
		  return mirrorContext;
		}

		/**
		 * Gets the icon ImageResource associated with the passed image name.
		 * @param imageName name of the file of the image
		 * @return icon image or null if the icon was not found
		 */
		public virtual object getIconImage(string imageName) {
		  if (imageName == null || "".Equals(imageName)) {
			return null;
		  }
		  // searching for the same image by name but malformed in lower/upper case
		  for (Iterator iterator = iconImageMap.keySet().iterator(); iterator.hasNext();) {
			string key = (string) iterator.next();
			if (key.Equals(imageName, System.StringComparison.OrdinalIgnoreCase)) {
			  return iconImageMap.get(key);
			}
		  }
		  string url = imagesDir + imageName;
		  object imageResource = UiUtils.getImageFromResource(url);
		  if (imageResource != null) {
			iconImageMap.put(imageName, imageResource);
		  }
		  return imageResource;
		}

		/*
		 * Gets a thumbnail DataSource from the thumbnail port.
		 */
		private DataSource getThumbnailDataSource(string pin) {
		  Port thumbnailPort = port("#ThumbnailPort");
		  if (!thumbnailPort.contains(pin)) {
			logger.warning("Invalid pin for the Thumbnail port connection: " + pin);
			return null;
		  }
		  DataSource source = (DataSource)thumbnailPort.pin(pin).wire();
		  return source;
		}

		/*
		 * Gets the thumbnail model from thumbnail pin.
		 */
		private DataSet getThumbnailModel(string pin) {
		  for (Iterator iterator = getThumbnailModels().iterator(); iterator.hasNext();) {
			DataSet model = (DataSet) iterator.next();
			if (pin.Equals(model.getStringAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, ""))) {
			  return model;
			}
		  }
		  return null;
		}

		/// <summary>
		/// Names listed under the display's group attribute, or null when the display or the
		/// attribute is absent.
		/// </summary>
		private string[] getGroupingAttributes() {
		  DataSet display = getModel().getDataSetAt(ThumbnailBar.Model.display, 0, null);
		  if (display == null || !display.contains(ThumbnailBar.Model.Display.group)) {
			return null;
		  }
		  StringAttribute groups = (StringAttribute)display.get(ThumbnailBar.Model.Display.group);
		  return (string[])groups.toArray(new string[0]);
		}

		/// <summary>
		/// Names listed under the display's division attribute; these become the criteria of new
		/// groups. Null when absent, which makes the criteria empty.
		/// </summary>
		private string[] DivisionAttributes {
			get {
			  DataSet display = getModel().getDataSetAt(ThumbnailBar.Model.display, 0, null);
			  if (display == null || !display.contains(ThumbnailBar.Model.Display.division)) {
				return null;
			  }
			  StringAttribute divs = (StringAttribute)display.get(ThumbnailBar.Model.Display.division);
			  return (string[])divs.toArray(new string[0]);
			}
		}

		/**
		 * Tells whether a thumbnailPin value's associated model is defined
		 */
		private bool valid(string thumbnailPin) {
		  return getThumbnailModel(thumbnailPin) == null ? false : true;
		}


		/*
		 * Determines the SOP type of a series node from its first image.
		 **/
		private static string getSopType(DataNode node) {
		  string type = SopType.UNKNOWN;
		  if (node.children().size() > 0) {
			DataNode imageData = (DataNode)node.children().get(0);
			type =
			  ctMatcher.isMatch(imageData) ? SopType.CT :
			  mrMatcher.isMatch(imageData) ? SopType.MR :
			  petuMatcher.isMatch(imageData) ? SopType.PTU :
			  petaMatcher.isMatch(imageData) ? SopType.PTA :
			  nmMatcher.isMatch(imageData) ? SopType.NM :
			  SopType.UNKNOWN;
		  }
		  return type;
		}

		/*
		 * Find an existing thumbnail group which may trace related to a partition, or
		 * create a thumbnail group based on the partition.
		 * --- The tracing is performed based on study-uid because division property
		 * is the toplevel of grouping.
		 * --- for finding an existing group: if partition exists in a group then return
		 * null. If the last thumbnail of a group has the same study-uid, that group
		 * is returned.
		 * --- for creating a group: create criteria of the partition based on division
		 * attributes.
		 **/
		private ThumbnailGroup getThumbnailGroupForPartition(Partition partition) {
		  string studyId = partition.node().getParent().getStringAt(0x0020000D, 0, "");
		  for (int i = 0; i < thumbnailGroups.size(); i++) {
			ThumbnailGroup group = (ThumbnailGroup)thumbnailGroups.get(i);
			List thumbnails = group.getThumbnails();
			for (int j = 0; j < thumbnails.size(); j++) {
			  Thumbnail thumbnail = (Thumbnail)thumbnails.get(j);
			  Partition listed = thumbnail.getPartition();
			  //	Split layout report shows over one partition thumbnails in the same group
			  if (listed == partition) {
				return null;
			  } else if ((j == thumbnails.size()-1) && listed.node().getParent().getStringAt(0x0020000D, 0, "").Equals(studyId)) {
				return group;
			  }
			}
		  }

		  // As in createThumbnails, the new group's criteria come from the partition's first
		  // review node.
		  DataNode partitionData = (DataNode)partition.review().content().iterator().next();
		  DataSet pageCriteria = createCriteria(partitionData, DivisionAttributes);
		  ThumbnailGroup newGroup = new ThumbnailGroup(pageCriteria, getComparator());
		  thumbnailGroups.add(newGroup);
		  return newGroup;
		}

		/// <summary>
		/// String constants used as thumbnail input pin names and compared against output input pin
		/// lists.
		/// </summary>
		public sealed class SopType {
			public const string UNKNOWN = "Unknown";
			public const string CT = "1.2.840.10008.5.1.4.1.1.2";
			public const string MR = "1.2.840.10008.5.1.4.1.1.4";
			public const string SC = "1.2.840.10008.5.1.4.1.1.7";
			public const string NM = "1.2.840.10008.5.1.4.1.1.20";
			// PET images (1.2.840.10008.5.1.4.1.1.128), attenuation corrected or not.
			public static readonly string PTA = "1.2.840.10008.5.1.4.1.1.128" + ".A";
			public static readonly string PTU = "1.2.840.10008.5.1.4.1.1.128" + ".U";
		}

		/*
		 * Collapses repeated reconcile requests into one posted reconciliation.
		 */
		private class ReconcileAbsorber : java.lang.Runnable {
			private bool busy;
			private readonly ThumbnailBarCore outerInstance;

			public ReconcileAbsorber(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			public virtual void invoke() {
				// The flag is cleared before reconciling, so a request made during
				// doReconcileThumbnails posts a fresh run instead of being lost.
				busy = false;
				outerInstance.doReconcileThumbnails();
			}

			public virtual void postpone() {
				if (busy) return;
				busy = true;
				outerInstance.postmaster.post(this);
			}

			public void run() {
				invoke();
			}
		}

		/*
		 * Orders thumbnails and thumbnail groups by the series date and time of
		 * their first image.
		 */
		public class ThumbnailDateTimeComparator : Comparator {
			private ComparatorSeriesDateTime comparatorSeriesDateTime;

			public ThumbnailDateTimeComparator() {
				comparatorSeriesDateTime = new ComparatorSeriesDateTime();
			}

			public virtual int compare(object o1, object o2) {
				if (o1 == o2) return 0;
				// Nulls, and thumbnails without images, sort after those with images; two
				// identical references compare equal.
				if (o1 == null) return 1;
				if (o2 == null) return -1;

				Thumbnail first;
				if (o1 is ThumbnailGroup) {
					first = (Thumbnail)((ThumbnailGroup)o1).getThumbnails().get(0);
				} else {
					first = (Thumbnail)o1;
				}
				Thumbnail second;
				if (o2 is ThumbnailGroup) {
					second = (Thumbnail)((ThumbnailGroup)o2).getThumbnails().get(0);
				} else {
					second = (Thumbnail)o2;
				}

				if (first.getImages() == null || first.getImages().content().size() == 0) {
					return 1;
				}
				if (second.getImages() == null || second.getImages().content().size() == 0) {
					return -1;
				}
				DataNode firstImage = (DataNode)first.getImages().content().iterator().next();
				DataNode secondImage = (DataNode)second.getImages().content().iterator().next();
				// The final order is the series date-time order of the two first images.
				return comparatorSeriesDateTime.compare(firstImage, secondImage);
			}
		}

		/// <summary>
		/// On connect, the data set is completed against the thumbnail bar template and handed to
		/// the sentry, and the images folder is resolved from preferences. On disconnect, only the
		/// sentry is cleared.
		/// </summary>
		public class ModelPortSink : Portal.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public ModelPortSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			public virtual void connected(Pin pin) {
				outerInstance.logger.debug("Model set.");
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet != null) {
					dataSet.complete(ThumbnailBar.Model.template());
					outerInstance.model.setDataSet(dataSet);
					outerInstance.model.relay((Context)null);
				}
				outerInstance.imagesDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), IMAGES_DIR_PREFERENCE, IMAGES_DIR_DEFAULT));
				// Guarantees a trailing slash so getIconImage can append a file name, turning
				// ".../images" into ".../images/".
				if (!outerInstance.imagesDir.EndsWith("/")) {
					outerInstance.imagesDir = outerInstance.imagesDir + "/";
				}
			}

			public virtual void disconnected(Pin pin) {
				outerInstance.logger.debug("Model unset.");
				outerInstance.model.setDataSet(null);
			}
		}

		/// <summary>
		/// Only dataAdded acts: it appends thumbnails for new series and requests a display
		/// refresh. The other callbacks do nothing.
		/// </summary>
		public class DataBrokerSink : DataBroker.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public DataBrokerSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			public virtual void modelAdded(string name, DataEntity entity) {
			}

			public virtual void modelRemoved(string name, DataEntity entity) {
			}

			public virtual void dataAdded(string name, object data) {
				outerInstance.createNewThumbnails();
				outerInstance.reconcileDisplay();
			}

			public virtual void dataRemoved(string name, object data) {
			}
		}

		public class ProductPortSink : Portal.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public ProductPortSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// The broker listener is moved from the previous mirror context to the new one, so
			/// only one context feeds createNewThumbnails at a time.
			/// </summary>
			public virtual void connected(Pin pin) {
				IResponseProduct product = (IResponseProduct)pin.wire();
				if (outerInstance.mirrorContext != null) {
					outerInstance.mirrorContext.removeListener(outerInstance.dataBrokerSink);
				}
				outerInstance.mirrorContext = product.getMirrorContext();
				outerInstance.mirrorContext.addListener(outerInstance.dataBrokerSink);
			}

			public virtual void disconnected(Pin pin) {
				if (outerInstance.mirrorContext != null) {
					outerInstance.mirrorContext.removeListener(outerInstance.dataBrokerSink);
				}
				outerInstance.mirrorContext = null;
			}
		}

		public class InputPortSink : Portal.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public InputPortSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// The input source gets the shared InputSink before a reconcile is requested, so later
			/// content changes also trigger reconciles.
			/// </summary>
			public virtual void connected(Pin pin) {
				outerInstance.logger.debug("Input set.");
				DataSource dataSource = (DataSource)pin.wire();
				dataSource.addListener(outerInstance.inputSink);
				outerInstance.reconcileThumbnails();
			}

			public virtual void disconnected(Pin pin) {
				outerInstance.logger.debug("Input unset.");
				DataSource dataSource = (DataSource)pin.wire();
				dataSource.removeListener(outerInstance.inputSink);
				outerInstance.reconcileThumbnails();
			}
		}

		public class InputSink : DataSource.ChangeListener {
			private readonly ThumbnailBarCore outerInstance;

			public InputSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Every input change requests a deferred reconcile.
			/// </summary>
			public virtual void occurred(DataSource source, DataSource.ChangeEvent e) {
				outerInstance.reconcileThumbnails();
				// When input for a thumbnail bar is cleared, all connections on output
				// port should be clear, because thumbnail bar ensures that any output
				// connection is linked with an output description in the model, and
				// all output description becomes gone at the same time.
				if (source.content().size() == 0) {
					// Clearing the whole output port is done under its lock, the same lock
					// reconcileOutput and trimOutputs use.
					Port outputPort = outerInstance.port("#OutputPort");
					lock (outputPort) {
						outputPort.clear();
					}
				}
			}
		}

		public class ThumbnailPortSink : Portal.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public ThumbnailPortSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			public virtual void connected(Pin pin) {
				outerInstance.logger.debug("Thumbnail set.");
			}

			/// <summary>
			/// Keeps output models from pointing at a pin that no longer exists.
			/// </summary>
			public virtual void disconnected(Pin pin) {
				outerInstance.logger.debug("Thumbnail unset.");
				outerInstance.removeReference(pin.name());
			}
		}

		public class ModelQualifier : DataDomainSentry.Qualifier {
			private readonly ThumbnailBarCore outerInstance;

			public ModelQualifier(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Every candidate belongs, so the sentry reports changes from the whole model tree.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent) {
				return true;
			}
		}

		public class ModelSink : StateChangeListener {
			private readonly ThumbnailBarCore outerInstance;

			public ModelSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// Reads every attribute change in one event and dispatches on its tag. Output list
			/// changes post a deferred reconcileOutputs, and thumbnailPin edits reconcile that
			/// output at once and resync selection. Display settings trigger a contents event,
			/// grouping settings a thumbnail rebuild, and comparatorClass a comparator change.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e) {
				DataSet model = (DataSet)e.getSource();
				if (model == null) return;
				string modelType = model.localName();
				bool outputChanged = false;
				bool display = false;
				for (int i = 0; i < e.size(); i++) {
					if (e.get(i) is lornevia.data.model.AttributeStateChange) {
						lornevia.data.model.AttributeStateChange cur = (lornevia.data.model.AttributeStateChange)e.get(i);
						int tag = cur.tag();
						if (tag == ThumbnailBar.Model.output) {
							outputChanged = true;
						} else if (tag == ThumbnailBar.Model.Output.inputPin ||
								   tag == ThumbnailBar.Model.Output.outputPin) {
							// It doesn't tell whether the change is for inputPin or outputPin.
							// This means changes for one attribute trigger both conditions.
							if (ThumbnailBar.Model.Output.Name.IndexOf(modelType, System.StringComparison.Ordinal) > 0) {
								outerInstance.validateOutput(model);
							}
						} else if (tag == ThumbnailBar.Model.Output.thumbnailPin) {
							if (ThumbnailBar.Model.Output.Name.IndexOf(modelType, System.StringComparison.Ordinal) > 0) {
								outerInstance.reconcileOutput(model);
								outerInstance.updateThumbnailsSelection();
							}
						} else if (tag == ThumbnailBar.Model.locationInSource ||
								   tag == ThumbnailBar.Model.titlePolicy ||
								   tag == ThumbnailBar.Model.groupTitle ||
								   tag == ThumbnailBar.Model.titleAlignment ||
								   tag == ThumbnailBar.Model.Output.active) {
							display = true;
						} else if (tag == ThumbnailBar.Model.display ||
								   tag == ThumbnailBar.Model.Display.division ||
								   tag == ThumbnailBar.Model.Display.group) {
							outerInstance.reconcileThumbnails();
						} else if (tag == DataDictionary.Attributes.comparatorClass) {
							outerInstance.setComparator();
						}
					}
				}
				// A new task is posted for each event that touches the output list; this path does
				// not coalesce them.
				if (outputChanged) {
					lornevia.toolkit.Postmaster postmaster;
					postmaster = (lornevia.toolkit.Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
					postmaster.post(new ReconcileOutputsTask(this));
				}
				if (display) {
					outerInstance.reconcileDisplay();
				}
			}

			public class ReconcileOutputsTask : java.lang.Runnable {
				private readonly ModelSink sink;

				public ReconcileOutputsTask(ModelSink sink) {
					this.sink = sink;
				}

				/// <summary>
				/// Runs on the postmaster, after the model event that requested it has been fully
				/// handled.
				/// </summary>
				public virtual void run() {
					sink.outerInstance.reconcileOutputs();
				}
			}
		}

		public class SelectorPortSink : Portal.Listener {
			private readonly ThumbnailBarCore outerInstance;

			public SelectorPortSink(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			public virtual void connected(Pin pin) {
				if (pin.wire() != null) {
					outerInstance.logger.debug("Selector connected on pin [" + pin.name() + "].");
					// Selectors are kept in connection order, which sets the order
					// updateCustomSelectedThumbnails consults them.
					outerInstance.selectors.add(pin.wire());
				}
			}

			public virtual void disconnected(Pin pin) {
				if (pin.wire() != null) {
					outerInstance.logger.debug("Selector disconnected from pin [" + pin.name() + "].");
					outerInstance.selectors.remove(pin.wire());
				}
			}
		}

		public class ContentsEventTask : java.lang.Runnable {
			private readonly ThumbnailBarCore outerInstance;

			public ContentsEventTask(ThumbnailBarCore outerInstance) {
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// The flag is reset only after dispatch, so a contents event raised by a listener
			/// during dispatch is dropped rather than queued again.
			/// </summary>
			public virtual void run() {
				outerInstance.doRaiseEvent(new ThumbnailBarContentsEvent(outerInstance));
				outerInstance.updatePosted = false;
			}
		}
	}
}

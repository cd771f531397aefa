/*
 * Keeps a configuration model and a protocol cluster of image nodes, builds per-modality views
 * over that cluster, and edits the protocol images in it. setModel completes the model from a
 * template, then reads the protocol path, default classification nodes and default DRC from named
 * Property entries; onModelChanged applies the same properties when they change later.
 * protocolView builds one view per modality, caches it in viewMap, and wraps it in a sentry whose
 * forwarder calls raise on relevant tag changes. createImage, captureImage and removeImage change
 * the cluster and keep the cached view in step through reconfigure. TissueType turns a value range
 * into piecewise-linear opacity points.
 */
using System;
using lornevia.core;
using lornevia.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging;
using lornevia.imaging.volume;
using Logger = lornevia.util.Logger;

namespace lornevia.imaging.volume
{
	public partial class ProtocolContext : Actor, Attachable {
		public ProtocolContext() : this(null){}
		private DataDomainSentry model;
		private string protocolPath;
		/// <summary>
		/// Static, so every instance shares one cluster; cluster() returns it and createImage
		/// attaches new images under its root.
		/// </summary>
		private static DataCluster protocolCluster;
		/// <summary>
		/// Maps a modality string to the view built by protocolView; a null modality is its own key
		/// and covers every image.
		/// </summary>
		private java.util.HashMap viewMap;
		/// <summary>
		/// Shared instance returned by tissueType(); its range starts as 0 to 6000.
		/// </summary>
		private static TissueType defaultTissueType = new TissueType();
		/// <summary>
		/// Opacity maps are flat arrays of (value, opacity) pairs, with opacity 0 or 1 at each
		/// breakpoint; shape codes 0 to 5 pick the curve.
		/// </summary>
		public class TissueType {
			public TissueType() {
				this.range = new double[] { 0, 6000 };
			}
			public virtual void setRange(double[] newRange) {
				this.range = newRange;
			}
			public virtual double[] getRange() {
				return this.range;
			}
			private double[] getOpacityMap(int type) {
				return ProtocolContext.TissueType.getOpacityMap(type, this.getRange());
			}
			/// <summary>
			/// Each pair becomes "#FFFFFF value opacity"; for example, type 0 over {0,100} gives
			/// the map {0,0,50,0,50,1,100,1} and four nodes, the third being "#FFFFFF 50.0 1.0".
			/// Returns null when the range is invalid or the type is unknown.
			/// </summary>
			public static string[] getNodes(int type, double[] range) {
				double[] opacityMap = ProtocolContext.TissueType.getOpacityMap(type, range);
				string[] result = null;
				if(opacityMap != null) {
					// Half the array length, because each node uses two entries.
					int count = opacityMap.Length >> 1;
					result = new string[count];
					for(int i = 0; i < result.Length; i++) {
						result[i] = "#FFFFFF " + java.lang.Double.toString(opacityMap[2 * i]) + " " + java.lang.Double.toString(opacityMap[2 * i + 1]);
					}
				}
				return result;
			}
			/// <summary>
			/// Breakpoints are fractions of the width d. Steps jump at the midpoint, using a
			/// repeated x value. Ramps stay flat for a third and change linearly over the middle
			/// third. The trapezoid uses fifths, and the rectangle is 1 only over the middle third.
			/// For example, ramp-up over {0,300} gives {0,0,100,0,200,1,300,1}. An unknown type
			/// returns null.
			/// </summary>
			private static double[] getOpacityMap(int type, double[] range) {
				double[] value = null;
				if(validRange(range)) {
					double d = range[1] - range[0];
					switch(type) {
					case ProtocolContext.TissueType.STEP_UP_TISSUE:
					{
						double d2 = range[0] + d / 2;
						value = new double[] { range[0], 0, d2, 0, d2, 1, range[1], 1 };
						break;
					}
					case ProtocolContext.TissueType.STEP_DOWN_TISSUE:
					{
						double d3 = range[0] + d / 2;
						value = new double[] { range[0], 1, d3, 1, d3, 0, range[1], 0 };
						break;
					}
					case ProtocolContext.TissueType.RAMP_UP_TISSUE:
					{
						double d4 = range[0] + d / 3;
						double d5 = range[0] + (d / 3) * 2;
						value = new double[] { range[0], 0, d4, 0, d5, 1, range[1], 1 };
						break;
					}
					case ProtocolContext.TissueType.RAMP_DOWN_TISSUE:
					{
						double d6 = range[0] + d / 3;
						double d7 = range[0] + (d / 3) * 2;
						value = new double[] { range[0], 1, d6, 1, d7, 0, range[1], 0 };
						break;
					}
					case ProtocolContext.TissueType.TRAPEZOID_TISSUE:
					{
						double d8 = range[0] + d / 5;
						double d9 = range[0] + (d / 5) * 2;
						double d10 = range[0] + (d / 5) * 3;
						double d11 = range[0] + (d / 5) * 4;
						value = new double[] { range[0], 0, d8, 0, d9, 1, d10, 1, d11, 0, range[1], 0 };
						break;
					}
					case ProtocolContext.TissueType.RECTANGLE_TISSUE:
					{
						double d12 = range[0] + d / 3;
						double d13 = range[0] + (d / 3) * 2;
						value = new double[] { range[0], 0, d12, 0, d12, 1, d13, 1, d13, 0, range[1], 0 };
						break;
					}
					}
				}
				return value;
			}
			/// <summary>
			/// Needs exactly two entries with the upper bound strictly above the lower, so {5,5} or
			/// {10,0} is rejected.
			/// </summary>
			public static bool validRange(double[] range) {
				int i;
				if(range != null && range.Length == 2 && range[1] > range[0]) {
					i = 1;
				} else {
					i = 0;
				}
				return i != 0;
			}
			public const int STEP_UP_TISSUE = 0;
			public const int STEP_DOWN_TISSUE = 1;
			public const int RAMP_UP_TISSUE = 2;
			public const int RAMP_DOWN_TISSUE = 3;
			public const int TRAPEZOID_TISSUE = 4;
			public const int RECTANGLE_TISSUE = 5;
			private const int TISSUE_TYPE_START = 0;
			private const int TISSUE_TYPE_END = 5;
			private double[] range;
		}
		private static Logger logger() {
			return Logger.getLogger("lornevia.imaging.Protocol3D");
		}
		/// <summary>
		/// Classification node strings and DRC values read from the #defaultClassificationNodes and
		/// #defaultDRC properties; createImage copies defaultDRC into each new volume.
		/// </summary>
		private string[] defaultClassificationNodes;
		private int[] defaultDRC;
		/// <summary>
		/// A one-element array, so the static field serves both as the holder and as the lock
		/// object.
		/// </summary>
		private static readonly LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		/// <summary>
		/// Checks again inside the lock, so only the first thread to get there binds the resource
		/// manager.
		/// </summary>
		private static LocaleResourceManager getLrmInstance() {
			if(ProtocolContext.lrm[0] == null) {
				lock(ProtocolContext.lrm) {
					if(ProtocolContext.lrm[0] == null) {
						ProtocolContext.lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return ProtocolContext.lrm[0];
		}
		/// <summary>
		/// A directory path gets protocol.xml appended, with a separator added when it lacks one;
		/// for example, "/data/p" becomes "/data/p/protocol.xml". The path is stored before
		/// loading, so saveProtocol() later writes to the same file.
		/// </summary>
		private void updateProtocol(string path) {
			ProtocolContext self = this;
			java.io.File file = new java.io.File(path);
			if(file.isDirectory()) {
				string original = path;
				char[] h = new char[1];
				h[0] = java.io.File.separatorChar;
				if(original.EndsWith(new string(h), StringComparison.Ordinal)) {
					path = path + "protocol.xml";
				} else {
					path = path + java.io.File.separatorChar;
					path = path + "protocol.xml";
				}
			}
			this.protocolPath = path;
			self.loadProtocol(path);
		}
		/// <summary>
		/// Null until a sentry exists; otherwise whatever data set the sentry currently holds.
		/// </summary>
		public virtual DataSet getModel() {
			DataSet result;
			if(this.model != null) {
				result = this.model.getDataSet();
			} else {
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Passing the current model again does nothing. Otherwise the old data set is detached
		/// first. The new one is completed from the template before the three Property lookups run,
		/// and each lookup takes the first Property with that name.
		/// </summary>
		public virtual void setModel(DataSet inputModel) {
			ProtocolContext self = this;
			DataSet current = this.getModel();
			if(current == inputModel) {
			} else {
				if(current != null) {
					this.model.setDataSet(null);
				}
				if(inputModel != null) {
					this.model.setDataSet(self.complete(inputModel));
					DataSet property = (DataSet)this.getModel().select(".//config:Property[config:name='#protocolPath'][1]")[0];
					if(property != null) {
						// Tag 1074221060 holds a property's string values; only the first becomes
						// the path, with an empty default.
						string path = property.getStringAt(1074221060, 0, "");
						self.updateProtocol(path);
					}
					property = (DataSet)this.getModel().select(".//config:Property[config:name='" + "#defaultClassificationNodes" + "'][1]")[0];
					if(property != null) {
						// Tag 1074221060 is read here as a whole string array, not just its first
						// value.
						this.defaultClassificationNodes = (string[])property.get(1074221060).toArray();
					}
					property = (DataSet)this.getModel().select(".//config:Property[config:name='#defaultDRC'][1]")[0];
					if(property != null) {
						// The DRC comes from tag 1074221075, which holds integer values.
						this.defaultDRC = (int[])property.get(1074221075).toArray();
					}
				}
			}
		}
		/// <summary>
		/// Completes the given set against the shared Config.Element template and returns the same
		/// object.
		/// </summary>
		private DataSet complete(DataSet model) {
			model.complete(ProtocolContext._template);
			return model;
		}
		public virtual void attached(Pin pin) {
		}
		public virtual void detached(Pin pin) {
		}
		private static readonly DataSet _template = ContextBroker.infospace().createDataSet(Config.Element);
		/// <summary>
		/// Handles only attribute changes. The property name in tag 1074221056, compared without
		/// regard to case, decides which field a change updates. String value changes (1074221060)
		/// go to the protocol path or the classification nodes, and integer changes (1074221075) go
		/// to the DRC.
		/// </summary>
		private void onModelChanged(DataSet ds, StateChangeEvent e) {
			ProtocolContext self = this;
			for(int j = 0; j < e.size(); j++) {
				if(e.get(j) is AttributeStateChange) {
					AttributeStateChange change = (AttributeStateChange)e.get(j);
					switch(change.tag()) {
					case 1074221060:
					{
						string str = (string)ds.getAt(1074221056, 0, "");
						string[] values = (string[])ds.get(change.tag()).toArray();
						if(string.Equals(str, "#protocolPath", StringComparison.OrdinalIgnoreCase)) {
							// As in setModel, only the first string value is used as the new path.
							self.updateProtocol(values[0]);
						} else if(string.Equals(str, "#defaultClassificationNodes", StringComparison.OrdinalIgnoreCase)) {
							this.defaultClassificationNodes = (string[])ds.get(change.tag()).toArray();
						}
						break;
					}
					case 1074221075:
					{
						string str = (string)ds.getAt(1074221056, 0, "");
						if(string.Equals(str, "#defaultDRC", StringComparison.OrdinalIgnoreCase)) {
							this.defaultDRC = (int[])ds.get(change.tag()).toArray();
						}
						break;
					}
					}
				}
			}
		}
		/// <summary>
		/// On a cache miss, selects images by modality, or every image when modality is null, and
		/// normalizes each tissue entry (tag 537350757) in their volumes. It then places image i at
		/// index i of the view's image sequence. The view is cached even when nothing matched.
		/// </summary>
		public virtual DataSet protocolView(string modality) {
			ProtocolContext self = this;
			DataSet result = (DataSet)this.viewMap.get(modality);
			if(result == null) {
				DataEntity[] images = null;
				if(modality != null) {
					images = protocolCluster.getRoot().select(".//dicom:Image[dicom:modality='" + modality + "']");
				} else {
					images = protocolCluster.getRoot().select(".//dicom:Image");
				}
				result = new DataSet(ContextBroker.infospace().getDataSetDefinition(viewNodeType));
				if(result != null && images != null) {
					for(int i = 0; i < images.Length; i++) {
						foreach(DataEntity volume in images[i].select(".//volume:Volume")) {
							DataAttribute tissues = ((DataSet)volume).get(537350757);
							if(tissues != null) {
								DataSet[] values = (DataSet[])tissues.toArray();
								for(int j = 0; j < values.Length; j++) {
									self.normalizeMaps(values[j]);
								}
							}
						}
						result.setAt(imageNodeSequence, i, (DataSet)images[i]);
					}
					{
						// The qualifier limits which nested nodes the sentry tracks, and the
						// forwarder turns tracked edits into raise calls.
						DataDomainSentry sentry = new DataDomainSentry(new ProtocolContext.ProtocolViewQualifier(this)
						);
						sentry.setDataSet(result);
						sentry.addListener(new ProtocolContext.ProtocolViewChangeForwarder(this)
						);
					}
				}
				this.viewMap.put(modality, result);
			}
			return result;
		}
		private static readonly string viewNodeType = Config.Element;
		/// <summary>
		/// Raises the cluster change event first, then updates only the view cached under the
		/// image's own modality (tag 524384). Adding appends at the current sequence size, so a
		/// view with 3 images gets the new one at index 3.
		/// </summary>
		private void reconfigure(DataNode image, bool add) {
			ProtocolContext.protocolCluster.raiseChangeEvent();
			string modality = image.getStringAt(524384, 0, null);
			DataSet view = (DataSet)this.viewMap.get(modality);
			if(view != null) {
				int i = 0;
				if(view.contains(imageNodeSequence)) {
					i = view.sizeOf(imageNodeSequence);
				}
				if(add) {
					view.setAt(imageNodeSequence, i, image);
				} else {
					view.remove(imageNodeSequence, image);
				}
			}
		}
		public virtual DataCluster cluster() {
			return ProtocolContext.protocolCluster;
		}
		public virtual TissueType tissueType() {
			return ProtocolContext.defaultTissueType;
		}
		public virtual bool saveProtocol() {
			return saveProtocol(this.protocolPath);
		}
		/// <summary>
		/// Sets the name, modality and a new UID inside one begin/end update, then attaches the
		/// image to the cluster root. Next it nests a Render3D holding a Volume that carries
		/// defaultDRC. Each level is added only if its data set could be created.
		/// </summary>
		public virtual DataNode createImage(string strModality, bool createTissue) {
			ProtocolContext self = this;
			string uuid = ((UIDGenerator)ContextBroker.bindToObject("#UIDGenerator")).getNextUID();
			DataNode result = new DataNode(ContextBroker.infospace().getDataSetDefinition(Dicom.Image));
			result.beginUpdate();
			result.set(1074221056, "new protocol");
			result.set(524384, strModality);
			result.set(524312, uuid);
			result.endUpdate();
			result.setParent(ProtocolContext.protocolCluster.getRoot());
			DataSet r3d = ContextBroker.infospace().createDataSet("volume:Render3D");
			if(r3d != null) {
				result.setAt(537350401, 0, r3d);
				DataSet volume = ContextBroker.infospace().createDataSet("volume:Volume");
				if(volume != null) {
					volume.set(537350752, self.defaultDRC);
					r3d.setAt(537350403, 0, volume);
				}
			}
			if(createTissue) {
				// Shape code 2 is RAMP_UP_TISSUE, and the range passed to getNodes is null.
				self.createClassification(result, ProtocolContext.TissueType.getNodes(2, null));
			}
			// Runs last, so the cached view receives the fully built image.
			self.reconfigure(result, true);
			return result;
		}
		public virtual DataNode captureImage(DataNode image, DataNode presentation, string modality) {
			if(image == null || presentation == null) {
				return null;
			}
			DataNode protocol = this.createImage(modality, false);
			// Copies window settings, DRC and tissues from the viewed image into the new protocol.
			// The new protocol is returned to the caller.
			ProtocolContext.save(image, presentation, null, protocol);
			return protocol;
		}
		/// <summary>
		/// Takes the two window values (2625616, 2625617) from the first item of the presentation's
		/// 2634000 sequence. From the volume chosen by volumeToSave, it copies the DRC and tissue
		/// sequence only when both are present, and removes three tags from each tissue entry
		/// before storing them.
		/// </summary>
		public static void save(DataSet image, DataSet presentation, string volName, DataSet protocol) {
			if(image == null || presentation == null || protocol == null) {
				return;
			}
			bool flag = presentation.contains(2634000);
			if(flag) {
				DataAttribute windowAttribute = presentation.get(2634000);
				int num = presentation.sizeOf(2634000);
				DataSet[] array = (DataSet[])windowAttribute.toArray(new DataSet[num]);
				if(array != null && array.Length > 0) {
					double doubleAt = array[0].getDoubleAt(2625617, 0);
					double doubleAt2 = array[0].getDoubleAt(2625616, 0);
					protocol.setAt(2625616, 0, doubleAt2);
					protocol.setAt(2625617, 0, doubleAt);
				}
			}
			DataSet dataSet = ProtocolContext.volumeToSave(image, volName);
			if(dataSet != null) {
				DataAttribute drcAttribute = dataSet.get(537350752);
				DataAttribute tissueAttribute = dataSet.get(537350757);
				if(drcAttribute != null && tissueAttribute != null) {
					// Writes into the first Volume under the protocol, which createImage already
					// put there.
					DataSet volume = (DataSet)protocol.select(".//volume:Volume[1]")[0];
					if(volume != null) {
						volume.set((DataAttribute)drcAttribute.copy());
						SequenceAttribute sequenceAttribute = (SequenceAttribute)tissueAttribute.copy();
						for(int i = 0; i < sequenceAttribute.size(); i++) {
							DataSet dataSet2 = sequenceAttribute.get(i);
							if(dataSet2 != null) {
								dataSet2.remove(537350791);
								dataSet2.remove(537350789);
								dataSet2.remove(537350790);
							}
						}
						volume.set(sequenceAttribute);
					}
				}
			}
		}
		/// <summary>
		/// Detaches the image from the cluster before reconfigure removes it from the cached view;
		/// a null image is ignored.
		/// </summary>
		public virtual void removeImage(DataNode image) {
			ProtocolContext self = this;
			if(image != null) {
				image.setParent(null);
				self.reconfigure(image, false);
			}
		}
		/// <summary>
		/// Does nothing when the image has no Volume.
		/// </summary>
		public virtual void removeClassification(DataSet image, DataSet tissue) {
			DataSet volume = (DataSet)image.select(".//volume:Volume[1]")[0];
			if(volume != null) {
				volume.remove(537350757, tissue);
			}
		}
		/// <summary>
		/// Renames only sets that already hold the name tag; other sets are left unchanged.
		/// </summary>
		public virtual void setName(DataSet set, string text) {
			if(set.contains(1074221056)) {
				set.set(1074221056, text);
			}
		}
		/// <summary>
		/// Tag of the sequence that holds a view's images.
		/// </summary>
		private const int imageNodeSequence = 1074221062;
		private const string DEFAULT_PROTOCOL_NAME = "protocol.xml";
		private const string DEFAULT_IMAGE_NAME = "new protocol";
		private const string DEFAULT_TISSUE_NAME = "new tissue";
		private const string PROTOCOL_PATH = "#protocolPath";
		private const string DEFAULT_CLASSIFICATION_NODES = "#defaultClassificationNodes";
		private const string DEFAULT_DRC = "#defaultDRC";
		public EventMulticaster multicaster;
		public interface ProtocolViewChangeListener : java.util.EventListener {
			void occurred(DataSet sender);
		}
		/// <summary>
		/// Each registered listener is cast to ProtocolViewChangeListener and given the changed
		/// view.
		/// </summary>
		public virtual void raise(DataSet set) {
			if(this.multicaster == null) {
			} else {
				java.util.EventListener[] changeListeners = this.multicaster.invocations();
				if(changeListeners.Length == 0) {
					return;
				}
				for(int e = 0; e < changeListeners.Length; e++) {
					((ProtocolContext.ProtocolViewChangeListener)changeListeners[e]).occurred(set);
				}
			}
		}
		/// <summary>
		/// Null listeners are ignored; the multicaster is created on the first add.
		/// </summary>
		public virtual void addListener(ProtocolContext.ProtocolViewChangeListener listener) {
			if(listener == null) {
			} else {
				if(this.multicaster == null) {
					this.multicaster = new EventMulticaster();
				}
				this.multicaster.add(listener);
			}
		}
		/// <summary>
		/// The multicaster is dropped once it is empty, so raise returns at once until a listener
		/// is added again.
		/// </summary>
		public virtual void removeListener(ProtocolContext.ProtocolViewChangeListener listener) {
			if(listener == null || this.multicaster == null) {
			} else {
				this.multicaster.remove(listener);
				if(this.multicaster.isEmpty()) {
					this.multicaster = null;
				}
			}
		}
		/// <summary>
		/// Accepts every candidate.
		/// </summary>
		public class AcceptAllQualifier : DataDomainSentry.Qualifier {
			private ProtocolContext owner;
			public virtual bool belongs(DataSet candidate, DataSet parent) {
				return true;
			}
			public AcceptAllQualifier(ProtocolContext context) {
				this.owner = context;
			}
		}
		/// <summary>
		/// Accepts only view nodes, images, Render3D, Volume and Classification sets, so the view
		/// sentry tracks the protocol tree and nothing else.
		/// </summary>
		public class ProtocolViewQualifier : DataDomainSentry.Qualifier {
			private ProtocolContext owner;
			public virtual bool belongs(DataSet candidate, DataSet parent) {
				bool val;
				if(candidate.name().Equals(ProtocolContext.viewNodeType) || candidate.name().Equals(Dicom.Image) || candidate.name().Equals("volume:Render3D") || candidate.name().Equals("volume:Volume") || candidate.name().Equals("volume:Classification")) {
					val = true;
				} else {
					val = false;
				}
				return (bool)val;
			}
			public ProtocolViewQualifier(ProtocolContext context) {
				this.owner = context;
			}
		}
		/// <summary>
		/// Passes the sentry's origin data set to onModelChanged.
		/// </summary>
		public class ModelChangeListener : StateChangeListener {
			private ProtocolContext owner;
			public virtual void occurred(object source, StateChangeEvent e) {
				this.owner.onModelChanged(((DataSentry)source).origin(), e);
			}
			public ModelChangeListener(ProtocolContext context) {
				this.owner = context;
			}
		}
		/// <summary>
		/// Calls raise once for each change to the render, volume, tissue, image-sequence or name
		/// tags, so one event with two such changes raises twice.
		/// </summary>
		public class ProtocolViewChangeForwarder : StateChangeListener {
			private ProtocolContext owner;
			public virtual void occurred(object source, StateChangeEvent e) {
				for(int j = 0; j < e.size(); j++) {
					if(e.get(j) is AttributeStateChange) {
						AttributeStateChange change = (AttributeStateChange)e.get(j);
						if(change.tag() == 537350401 || change.tag() == 537350403 || change.tag() == 537350757 || change.tag() == imageNodeSequence || change.tag() == 1074221056) {
							this.owner.raise(((DataSentry)source).origin());
						}
					}
				}
			}
			public ProtocolViewChangeForwarder(ProtocolContext context) {
				this.owner = context;
			}
		}
	}
}

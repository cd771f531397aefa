using System;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.utility;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.imaging.volume {
	/// <summary>
	/// Provides the functionality for volume classification in
	/// lornevia.  This class encapsulates two
	/// <tt>lornevia.toolkit.imaging.Classifier</tt> instances, one
	/// designed to construct a agility mesh, the other designed to
	/// construct a quality mesh.  Internally, this class delegates all
	/// responsibility to these two instances.
	/// </summary>
	/// 
	/// <seealso cref="lornevia.toolkit.imaging.Classifier"/>
	/// <seealso cref="lornevia.toolkit.imaging.Topology.Surface"/>
	public partial class Classification : ImagingAspect3D {
		/// <summary>
		/// Represents the name of this class to the global samples collection.
		/// </summary>
		/// 
		/// <remarks>
		/// Used as an argument in sequence addListener and sample transact
		/// calls.
		/// </remarks>
		public const System.String hostName = "volume:Classification";
		/// <summary>
		/// Listener types to be invoked when any aspect of the
		/// classification has changed.
		/// </summary>
		public static readonly int[] attributeSensors = new int[] { TAG_RED, TAG_GREEN, TAG_BLUE, TAG_OPACITY, TAG_VERTICES, TAG_WEDGE_CLIPPING, TAG_BOX_CLIPPING, TAG_BINARY_CLIPPING, 537350792, 537350793 };
		/// <summary>
		/// Listener types to be invoked when the agility or quality
		/// classifiers has been changed.
		/// </summary>
		public static readonly int[] aspectSensors = new int[] { 0, 1 };
		/// <summary>
		/// The box and the binary clipping of the classification, which its measurable follows.
		/// </summary>
		public const int aspectSensor_Parents = TAG_BOX_CLIPPING;
		public const int aspectSensor_Children = TAG_BINARY_CLIPPING;

		/// <summary>
		/// Tags of this classification's attributes.
		/// </summary>
		private const int TAG_RED = 537350784;
		private const int TAG_GREEN = 537350785;
		private const int TAG_BLUE = 537350786;
		private const int TAG_OPACITY = 537350787;
		private const int TAG_VERTICES = 537350788;
		private const int TAG_WEDGE_CLIPPING = 537350789;
		private const int TAG_BOX_CLIPPING = 537350790;
		private const int TAG_BINARY_CLIPPING = 537350791;

		/// <summary>
		/// Host names and attribute tags of the related data models.
		/// </summary>
		private const System.String seriesHostName = "volume:Series";
		private const int SERIES_TAG_INTENSITY_OFFSET = 6;
		private const int SERIES_TAG_INTENSITY_SLOPE = 7;
		private const int SERIES_TAG_INTENSITY_MIN = 8;
		private const System.String boxClipHostName = "volume:BoxClip";
		private const int BOX_TAG_FULL_SCALE = 0;
		private const int BOX_TAG_BOX_SCALE = 1;
		private const System.String wedgeClipHostName = "volume:WedgeClip";
		private const int WEDGE_TAG_CLIP_INSIDE = 5;
		private const int WEDGE_TAG_CLIP_OUTSIDE = 6;
		private const int BINARY_TAG_CLIP = 2;
		private const int BINARY_TAG_INV = 3;

		/// <summary>
		/// agility <tt>Classifier</tt> wrapped by this class.
		/// </summary>
		/// 
		/// <seealso cref="lornevia.toolkit.imaging.Classifier"/>
		private Classifier agilityCl = null;

		/// <summary>
		/// quality <tt>Classifier</tt> wrapped by this class.
		/// </summary>
		/// 
		/// <seealso cref="lornevia.toolkit.imaging.Classifier"/>
		private Classifier qualityCl = null;

		private BinaryVolumeTransformer agilityBvf = null;
		private BinaryVolumeTransformer qualityBvf = null;

		/// <summary>
		/// Color and opacity pixel value transforms.
		/// </summary>
		private PixelValueTransformer[] pvx;

		/// <summary>
		/// <tt>true</tt> iff <tt>dispose</tt> has already been called.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Distributes messages to delegates registered for those
		/// messages.
		/// </summary>
		private Dispatcher eventDispatcher = null;

		/// <summary>
		/// Updates the vertices of the volume and the double representation
		/// of it.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateVertices;

		/// <summary>
		/// Updates the red portion of the LUT.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateRedMap;

		/// <summary>
		/// Updates the green portion of the LUT.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateGreenMap;

		/// <summary>
		/// Updates the blue portion of the LUT.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateBlueMap;

		/// <summary>
		/// Updates the intensity portion of the LUT.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateOpacityMap;

		/// <summary>
		/// Boxed region within which intensity classification should occur.
		/// </summary>
		private BoxClipping boxClipping = null;

		/// <summary>
		/// Updates the classification mesh's pointer to box clipping.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateBoxClipping;

		/// <summary>
		/// Wedge by which intensity classification should be visibilityFiltered.
		/// </summary>
		private WedgeClipping wedgeClipping = null;

		/// <summary>
		/// Updates the classification mesh's pointer to wedge clipping.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateWedgeClipping;

		/// <summary>
		/// Binary volume by which intensity classification should be
		/// visibilityFiltered.
		/// </summary>
		private BinaryClipping binaryClipping = null;

		/// <summary>
		/// Updates the classification mesh's pointer to binary volume.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateBinaryClipping;

		/// <summary>
		/// Updates pointer to BoxClipping constrainers.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateLim3;

		/// <summary>
		/// Updates pointer to dual visibility filters.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updateVf;

		/// <summary>
		/// Updates the classification mesh's lut with pixel rescale.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener updatePixelRescale;

		/// <summary>
		/// Series that contains this classification.
		/// </summary>
		/// 
		/// <remarks>
		/// Required in order to access the classification's pixel rescaling
		/// instance.
		/// </remarks>
		private Series _series;

		/// <summary>
		/// Responsible for setting up this classification instance with its
		/// containing data model.
		/// </summary>
		/// 
		/// <param name="host">parent data model</param>
		/// <param name="factory">
		/// bridge to data tier model interface
		/// </param>
		public Classification(lornevia.data.model.DataSet host,
				VolumeContext factory)
				: base(host, factory) {
			Classification m = this;
			// The array is sized by Max, so every Lut index used with pvx must be below Max.
			pvx = new PixelValueTransformer[Classification.Lut.Max.value];
			updateVertices = new Classification.VerticesUpdater(this);
			updateRedMap = new Classification.RedMapUpdater(this);
			updateGreenMap = new Classification.GreenMapUpdater(this);
			updateBlueMap = new Classification.BlueMapUpdater(this);
			updateOpacityMap = new Classification.OpacityMapUpdater(this);
			updateBoxClipping = new Classification.BoxClippingUpdater(this);
			updateWedgeClipping = new Classification.WedgeClippingUpdater(this);
			updateBinaryClipping = new Classification.BinaryClippingUpdater(this);
			updateLim3 = new Classification.ConstrainerUpdater(this);
			updateVf = new Classification.VisibilityFilterUpdater(this);
			updatePixelRescale = new Classification.PixelRescaleUpdater(this);
			// Each lut gets its own transformer; no two channels share one.
			for (int mi = 0; mi < Classification.Lut.Max.value; mi++) {
				pvx[mi] = PixelValueTransformer.newInstance(connection());
			}
			agilityCl = Classifier.newInstance(connection());
			qualityCl = Classifier.newInstance(connection());
			// Both classifiers are handed the same four transformers, so a single lut update
			// changes the preview and the quality output together.
			agilityCl.setOpacity(pvx[Classification.Lut.A.value]);
			qualityCl.setOpacity(pvx[Classification.Lut.A.value]);
			agilityCl.setRed(pvx[Classification.Lut.R.value]);
			qualityCl.setRed(pvx[Classification.Lut.R.value]);
			agilityCl.setGreen(pvx[Classification.Lut.G.value]);
			qualityCl.setGreen(pvx[Classification.Lut.G.value]);
			agilityCl.setBlue(pvx[Classification.Lut.B.value]);
			qualityCl.setBlue(pvx[Classification.Lut.B.value]);
			// The two classifiers are stored inside one begin/end update so the host sees them as
			// a single change. The finally block still ends the update if set throws.
			this.host().beginUpdate();
			try {
				this.set(0, qualityCl);
				this.set(1, agilityCl);
			} finally {
				this.host().endUpdate();
			}

			// The dispatcher is built only after the classifiers exist, because the forced
			// invocation that follows drives listeners that call into agilityCl and qualityCl.
			m.initializeDispatcher();
			// All listeners fire once here so luts, clipping and constrainers pick up whatever
			// state the host already holds.
			eventDispatcher.invokeListeners(sentry(), aspectSensors, attributeSensors);
		}

		/// <summary>
		/// Removes this classification from its host data model.
		/// </summary>
		public override void dispose() {
			// A second call does nothing, so dispose may be called repeatedly.
			if (!disposed) {
				disposed = true;
				host().beginUpdate();
				try {
					base.dispose();
					// Slots 0 and 1 hold the quality and agility classifiers as set in the
					// constructor. setSeries(null) runs before the dispatcher is cleared because
					// it still uses eventDispatcher to detach from the series and propagates null to the
					// clippings.
					this.remove(0);
					this.remove(1);
					setSeries(null);
					// The dispatcher stays allocated after disposal, so dispatcher() keeps
					// returning the same instance.
					eventDispatcher.clear();
					eventDispatcher.removeSentry(sentry());
				} finally {
					host().endUpdate();
				}
			}
		}

		/// <summary>
		/// Returns the message dispatcher.
		/// </summary>
		public virtual Dispatcher dispatcher() {
			return eventDispatcher;
		}

		/// <summary>
		/// Initializes this classification's internal message dispatcher.
		/// </summary>
		private void initializeDispatcher() {
			// The guard makes repeated calls harmless and prevents duplicate listener
			// registration.
			if (eventDispatcher == null) {
				eventDispatcher = new Dispatcher(factory());
				eventDispatcher.addSentry(sentry());
				eventDispatcher.addListener(hostName, TAG_VERTICES, updateVertices);
				eventDispatcher.addListener(hostName, TAG_RED, updateRedMap);
				eventDispatcher.addListener(hostName, TAG_GREEN, updateGreenMap);
				eventDispatcher.addListener(hostName, TAG_BLUE, updateBlueMap);
				eventDispatcher.addListener(hostName, TAG_OPACITY, updateOpacityMap);
				eventDispatcher.addListener(hostName, TAG_BOX_CLIPPING, updateBoxClipping);
				eventDispatcher.addListener(hostName, TAG_WEDGE_CLIPPING, updateWedgeClipping);
				eventDispatcher.addListener(hostName, TAG_BINARY_CLIPPING, updateBinaryClipping);
				// Any change to series offset, slope or minimum rebuilds every lut through
				// updatePixelRescale.
				eventDispatcher.addListener(seriesHostName, SERIES_TAG_INTENSITY_OFFSET, updatePixelRescale);
				eventDispatcher.addListener(seriesHostName, SERIES_TAG_INTENSITY_SLOPE, updatePixelRescale);
				eventDispatcher.addListener(seriesHostName, SERIES_TAG_INTENSITY_MIN, updatePixelRescale);
				eventDispatcher.addListener(boxClipHostName, BOX_TAG_FULL_SCALE, updateLim3);
				eventDispatcher.addListener(boxClipHostName, BOX_TAG_BOX_SCALE, updateLim3);
				eventDispatcher.addListener(wedgeClipHostName, WEDGE_TAG_CLIP_INSIDE, updateVf);
				eventDispatcher.addListener(wedgeClipHostName, WEDGE_TAG_CLIP_OUTSIDE, updateVf);
			}
		}

		/// <summary>
		/// Called whenever one of the R, G, B, or A LUTs changes.
		/// </summary>
		/// <param name="mapTag">
		/// tag specifying the lut whose color is to be changed.
		/// </param>
		/// <param name="lut">type of LUT to craete</param>
		private void updateLut(int mapTag, Lut lut) {
			Classification j = this;
			// While the host holds a vertices attribute, colour and opacity updates are skipped
			// entirely and the existing transformer curve stays in place.
			if (!host().contains(TAG_VERTICES)) {
				System.Double[] points = new double[0];
				if (host().contains(mapTag)) {
					points = (System.Double[])host().get(mapTag).toArray();
				}
				// A missing or empty point list leaves the transformer unchanged rather than
				// clearing it.
				if (points != null && points.Length != 0) {
					j.updateLut(pvx[lut.value], points);
				}
			}
		}

		/// <summary>
		/// Creates a new lut from an array of doubles containing
		/// x,y data based on conversion to a consistent
		/// mri-independent space using accessor methods in
		/// imaging.Series.
		/// </summary>
		/// <param name="pvx">lookup table to update</param>
		/// <param name="points">points defining one of four transform components</param>
		private void updateLut(PixelValueTransformer pvx,
				System.Double[] points) {
			// Without a series there is no pixel rescale to map the x values, so the transformer
			// keeps its previous curve until a series is set; setSeries then replays the
			// listeners.
			if (_series == null) {
				return;
			}
			PixelRescale pr = _series.pixelRescale();
			// Points arrive as interleaved x,y pairs, so the profile holds half as many entries as
			// the array. The array length must be even, or the read of points[j + 1] runs past the
			// end.
			lornevia.toolkit.utility.Profile nPoints = new lornevia.toolkit.utility.Profile(Profile.ShapePolicy.Ramp, Profile.BoundaryPolicy.Continuous, points.Length / 2);
			// Each x is truncated to an int and mapped from modality values into lut space by the
			// series pixel rescale; each y is taken as is. For example, {100, 0, 300, 1} gives two
			// profile points, (lutFromModality(100), 0) and (lutFromModality(300), 1).
			for (int j = 0; j < points.Length; j += 2) {
				nPoints.append((float) pr.lutFromModality(
						com.ms.vjsharp.util.Utilities.doubleToInt(points[j]), factory(), true),
						(float) points[j + 1]);
			}
			pvx.set(nPoints);
		}

		/// <summary>
		/// Returns the series that references this classification.
		/// </summary>
		public override Series series() {
			return _series;
		}

		/// <summary>
		/// Sets the series that references this classification.
		/// </summary>
		/// <param name="series">series that contains this classification</param>
		public virtual void setSeries(Series series) {
			// Returning early on the same series stops the hub from being registered twice with
			// one series dispatcher.
			if (_series == series) {
				return;
			}
			// The hub is removed from the old series before being added to the new one, so events
			// from only one series reach this classification.
			if (_series != null) {
				_series.dispatcher().removeListener(seriesHostName,
						eventDispatcher.listenerHub);
			}
			_series = series;
			if (_series != null) {
				_series.dispatcher().addListener(seriesHostName,
						eventDispatcher.listenerHub);
			}
			// Each attached clipping follows the same series as this classification, including
			// null on detach.
			if (boxClipping != null) {
				boxClipping.setSeries(_series);
			}
			if (wedgeClipping != null) {
				wedgeClipping.setSeries(_series);
			}
			if (binaryClipping != null) {
				binaryClipping.setSeries(_series);
			}
			// Replaying the series sensors runs updatePixelRescale, which rebuilds the luts
			// against the new series rescale.
			if (_series != null) {
				eventDispatcher.invokeListeners(_series.sentry(), volume.Series.aspectSensors,
						volume.Series.attributeSensors);
			}
			set(2, (_series == null ? null : _series.host()));
		}

		/// <summary>
		/// Returns a reference to the agility
		/// <tt>volume.Classifier</tt> contained by this wrapper.
		/// </summary>
		/// 
		/// <seealso cref="lornevia.toolkit.imaging.Classifier"/>
		public virtual Classifier agility() {
			return agilityCl;
		}

		/// <summary>
		/// Returns a reference to the quality
		/// <tt>volume.Classifier</tt> contained by this wrapper.
		/// </summary>
		/// 
		/// <seealso cref="lornevia.toolkit.imaging.Classifier"/>
		public virtual Classifier quality() {
			return qualityCl;
		}
		#region ENUMS
		private class Lut : lornevia.toolkit.utility.Ordinal {
			/// <summary>
			/// Indexer for enum lookup by name.
			/// </summary>
			private static java.util.Vector ordinals;
			/// <summary>
			/// Red display lut identifier.
			/// </summary>
			public static readonly Classification.Lut R;
			/// <summary>
			/// Green display lut identifier.
			/// </summary>
			public static readonly Classification.Lut G;
			/// <summary>
			/// Blue display lut identifier.
			/// </summary>
			public static readonly Classification.Lut B;
			/// <summary>
			/// Opacity display lut identifier.
			/// </summary>
			public static readonly Classification.Lut A;
			/// <summary>
			/// Unknown value.
			/// </summary>
			public static readonly Classification.Lut Unknown;
			/// <summary>
			/// Number of display luts.
			/// </summary>
			public static readonly Classification.Lut Max;

			static Lut() {
				ordinals = new java.util.Vector();
				R = new Classification.Lut("R", 0);
				G = new Classification.Lut("G", 1);
				B = new Classification.Lut("B", 2);
				A = new Classification.Lut("A", 3);
				Unknown = new Classification.Lut("Unknown", -1);
				Max = new Classification.Lut("Max", 4);
			}

			/// <summary>
			/// Responsible for defining the semantics of this super class.
			/// </summary>
			/// 
			/// <param name="name">of the enum instance</param>
			/// <param name="value">of the enum instance</param>
			private Lut(System.String name, int value)
				: base(name, value, ordinals) {
			}

			/// <summary>
			/// Returns an ordinal corresponding to the name specified,
			/// or Unknown.
			/// </summary>
			/// 
			/// <param name="name">name of desired ordinal</param>
			public static Classification.Lut lookup(System.String name) {
				// Names with no matching ordinal, or a match of another type, resolve to Unknown
				// rather than null.
				System.Object obj = Ordinal.lookup(name, ordinals);
				Classification.Lut result;
				if (obj is Classification.Lut) {
					result = (Lut)obj;
				} else {
					result = Unknown;
				}
				return result;
			}
		}
		#endregion ENUMS

		#region INNER_CLASSES
		public partial class VerticesUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		/// <summary>
		/// Vertices ("colour density opacity" each) set all four luts at once; once they are
		/// gone, each lut follows its own map again.
		/// </summary>
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			if (!owner.host().contains(TAG_VERTICES)) {
				owner.updateLut(TAG_RED, Classification.Lut.R);
				owner.updateLut(TAG_GREEN, Classification.Lut.G);
				owner.updateLut(TAG_BLUE, Classification.Lut.B);
				owner.updateLut(TAG_OPACITY, Classification.Lut.A);
				return;
			}
			System.String[] nodes = (System.String[])owner.host().get(TAG_VERTICES).toArray();
			if (nodes.Length == 0) {
				return;
			}
			System.Double[] red = new double[nodes.Length * 2];
			System.Double[] green = new double[nodes.Length * 2];
			System.Double[] blue = new double[nodes.Length * 2];
			System.Double[] opacity = new double[nodes.Length * 2];
			for (int i = 0; i < nodes.Length; i++) {
				java.util.StringTokenizer tokens = new java.util.StringTokenizer(nodes[i]);
				java.awt.Color colour = ImagingUtility.toColor(tokens.nextToken());
				double density = java.lang.Double.parseDouble(tokens.nextToken());
				red[i * 2] = green[i * 2] = blue[i * 2] = opacity[i * 2] = density;
				red[i * 2 + 1] = colour.getRed() / 255.0;
				green[i * 2 + 1] = colour.getGreen() / 255.0;
				blue[i * 2 + 1] = colour.getBlue() / 255.0;
				opacity[i * 2 + 1] = java.lang.Double.parseDouble(tokens.nextToken());
			}
			owner.updateLut(owner.pvx[Classification.Lut.R.value], red);
			owner.updateLut(owner.pvx[Classification.Lut.G.value], green);
			owner.updateLut(owner.pvx[Classification.Lut.B.value], blue);
			owner.updateLut(owner.pvx[Classification.Lut.A.value], opacity);
		}
			public VerticesUpdater(Classification classification) {
				owner = classification;
			}
		} // VerticesUpdater

		public class RedMapUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			owner.updateLut(TAG_RED, Classification.Lut.R);
		}
			public RedMapUpdater(Classification classification) {
				owner = classification;
			}
		} // RedMapUpdater

		public class GreenMapUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			owner.updateLut(TAG_GREEN, Classification.Lut.G);
		}
			public GreenMapUpdater(Classification classification) {
				owner = classification;
			}
		} // GreenMapUpdater

		public class BlueMapUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			owner.updateLut(TAG_BLUE, Classification.Lut.B);
		}
			public BlueMapUpdater(Classification classification) {
				owner = classification;
			}
		} // BlueMapUpdater

		public class OpacityMapUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			owner.updateLut(TAG_OPACITY, Classification.Lut.A);
		}
			public OpacityMapUpdater(Classification classification) {
				owner = classification;
			}
		} // OpacityMapUpdater

		public class BoxClippingUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			BoxClipping bc = (BoxClipping)owner.factory().bind(owner.host().getDataSetAt(TAG_BOX_CLIPPING, 0, null));
			// Rewiring happens only when the bound instance differs by reference. Re-events for
			// the same clipping do nothing, including refreshing the constrainers.
			if (owner.boxClipping != bc){
				// Teardown of the old clipping runs before the field is reassigned so parent
				// links, series and listener registration never point at two clippings at once.
				if (owner.boxClipping != null) {
					owner.boxClipping.removeParent(owner);
					owner.boxClipping.setSeries(null);
					owner.boxClipping.dispatcher().removeListener(boxClipHostName, owner.dispatcher().listenerHub);
				}
				owner.boxClipping = bc;
				if (owner.boxClipping != null) {
					owner.boxClipping.addParent(owner);
					owner.boxClipping.setSeries(owner.series());
					owner.boxClipping.dispatcher().addListener(boxClipHostName, owner.dispatcher().listenerHub);
				}
				// No event accompanies the swap, so the constrainers are refreshed directly with
				// the new clipping's sentry, or null when there is none.
				owner.updateLim3.occurred(owner.boxClipping == null ? null : owner.boxClipping.sentry(), null);
			}
		}
			public BoxClippingUpdater(Classification classification) {
				owner = classification;
			}
		} // BoxClippingUpdater

		public class WedgeClippingUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			WedgeClipping wc = (WedgeClipping)owner.factory().bind(owner.host().getDataSetAt(TAG_WEDGE_CLIPPING, 0, null));
			// Same swap rule as box clipping: work is done only on a change of instance.
			if (owner.wedgeClipping != wc){
				if (owner.wedgeClipping != null) {
					owner.wedgeClipping.removeParent(owner);
					owner.wedgeClipping.setSeries(null);
					owner.wedgeClipping.dispatcher().removeListener(wedgeClipHostName, owner.dispatcher().listenerHub);
				}
				owner.wedgeClipping = wc;
				if (owner.wedgeClipping != null) {
					owner.wedgeClipping.addParent(owner);
					owner.wedgeClipping.setSeries(owner.series());
					owner.wedgeClipping.dispatcher().addListener(wedgeClipHostName, owner.dispatcher().listenerHub);
				}
				// Visibility filters are recomputed directly after the swap, since the swap itself
				// raises no wedge event.
				owner.updateVf.occurred(owner.wedgeClipping == null ? null : owner.wedgeClipping.sentry(), null);
			}
		}
			public WedgeClippingUpdater(Classification classification) {
				owner = classification;
			}
		} // WedgeClippingUpdater

		public class BinaryClippingUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			BinaryClipping nb = (BinaryClipping)owner.factory().bind(owner.host().getDataSetAt(TAG_BINARY_CLIPPING, 0, null));
			// Same swap rule as the other clippings.
			if (owner.binaryClipping != nb){
				if (owner.binaryClipping != null) {
					owner.binaryClipping.removeParent(owner);
					owner.binaryClipping.setSeries(null);
					// Unlike box and wedge clipping, the binary volume registers updateVf itself
					// under the volume host's own name and aspect sensors, not the shared hub.
					// Removal must use the same name and sensors as the addition.
					owner.binaryClipping.dispatcher().removeListener(owner.binaryClipping.host().name(), BinaryClipping.aspectSensors, owner.updateVf);
				}
				owner.binaryClipping = nb;
				if (owner.binaryClipping != null) {
					owner.binaryClipping.addParent(owner);
					owner.binaryClipping.setSeries(owner.series());
					owner.binaryClipping.dispatcher().addListener(owner.binaryClipping.host().name(), BinaryClipping.aspectSensors, owner.updateVf);
				}
				// Recomputes filters so that removing a binary volume can fall back to wedge
				// clipping or to no filter.
				owner.updateVf.occurred(owner.binaryClipping == null ? null : owner.binaryClipping.sentry(), null);
			}
		}
			public BinaryClippingUpdater(Classification classification) {
				owner = classification;
			}
		} // BinaryClippingUpdater

		public class ConstrainerUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			// With no box clipping, both classifiers run unconstrained.
			if (owner.boxClipping != null){
				// The preview classifier is constrained by the box scale and the quality
				// classifier by the full scale.
				owner.agilityCl.setConstrainer((ConstraintExporter)owner.boxClipping.get(BOX_TAG_BOX_SCALE));
				owner.qualityCl.setConstrainer((ConstraintExporter)owner.boxClipping.get(BOX_TAG_FULL_SCALE));
			} else {
				owner.agilityCl.setConstrainer(null);
				owner.qualityCl.setConstrainer(null);
			}
		}
			public ConstrainerUpdater(Classification classification) {
				owner = classification;
			}
		} // ConstrainerUpdater

		public class VisibilityFilterUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			VisibilityFilterExporter agilityVf = null;
			VisibilityFilterExporter qualityVf = null;
			BinaryVolumeExporter agilityVolume = null;
			BinaryVolumeExporter qualityVolume = null;
			if (owner.wedgeClipping != null){
				// The preview classifier takes the clip-outside filter and the quality classifier
				// the clip-inside filter.
				agilityVf = (VisibilityFilterExporter)owner.wedgeClipping.get(WEDGE_TAG_CLIP_OUTSIDE);
				qualityVf = (VisibilityFilterExporter)owner.wedgeClipping.get(WEDGE_TAG_CLIP_INSIDE);
			}
			if (owner.binaryClipping != null) {
				// The preview classifier uses the inverse volume and the quality classifier the
				// clip volume.
				agilityVolume = (BinaryVolumeExporter)owner.binaryClipping.get(BINARY_TAG_INV);
				qualityVolume = (BinaryVolumeExporter)owner.binaryClipping.get(BINARY_TAG_CLIP);
			}
			// Wedge filters take precedence. When any wedge filter exists, binary volumes are
			// ignored even if present, and a null wedge filter on one side is set as is.
			if (agilityVf != null || qualityVf != null) {
				owner.agilityCl.setVisibilityFilter(agilityVf);
				owner.qualityCl.setVisibilityFilter(qualityVf);
			} else if (agilityVolume != null || qualityVolume != null) {
				// The transformers are created once, together, on first need and kept afterwards.
				// Checking qualityBvf alone relies on both being assigned in the same block.
				if (owner.qualityBvf == null) {
					owner.agilityBvf = BinaryVolumeTransformer.newInstance(owner.connection());
					// Each transformer's delta priority is set only at creation, not on later
					// reuse.
					owner.agilityBvf.setDeltaPriority(1);
					owner.qualityBvf = BinaryVolumeTransformer.newInstance(owner.connection());
					owner.qualityBvf.setDeltaPriority(-2);
				}
				// Inputs are replaced on every call, and a null input on one side is passed
				// through unchanged.
				owner.agilityBvf.setInput(agilityVolume);
				owner.qualityBvf.setInput(qualityVolume);
				owner.agilityCl.setVisibilityFilter(owner.agilityBvf);
				owner.qualityCl.setVisibilityFilter(owner.qualityBvf);
			} else {
				// With neither wedge nor binary clipping, both classifiers lose any filter
				// previously set.
				owner.agilityCl.setVisibilityFilter(null);
				owner.qualityCl.setVisibilityFilter(null);
			}
		}
			public VisibilityFilterUpdater(Classification classification) {
				owner = classification;
			}
		} // VisibilityFilterUpdater

		public class PixelRescaleUpdater : lornevia.data.model.StateChangeListener {
			private Classification owner;
		public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
			// A rescale change re-fires every classification listener, so all four luts are
			// rebuilt through the new lut mapping and the clipping state is re-read.
			owner.eventDispatcher.invokeListeners(owner.sentry(), Classification.aspectSensors,
					Classification.attributeSensors);
		}
			public PixelRescaleUpdater(Classification classification) {
				owner = classification;
			}
		} // PixelRescaleUpdater

		#endregion INNER_CLASSES
	}
}

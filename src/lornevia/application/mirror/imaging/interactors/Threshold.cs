/*
 * A mouse-drag interactor that sets a threshold level on the active graphic layer of every image
 * in the viewer's first data view. action routes each mode and phase: in the threshold mode start
 * records the pointer, continue sets up the overlay updaters on the first real move and then
 * shifts the level by vertical movement, and stop refreshes lesions. attached and detached capture
 * the lesion and layer managers, and solicit uses them with the user's edit rights to accept or
 * decline. The add/remove mode flips the layer's visible flag and rebuilds the overlays.
 */
using System;
using System.Drawing;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
namespace lornevia.application.mirror.imaging.interactors
{
	public class Threshold
		: KernelInteractor
		, Attachable
	{
		static private readonly DataSet _template = null;

		private const string THRESHOLD = "threshold";
		private const string THRESHOLDADDREMOVE = "thresholdAddRemove";

		private const int PROPERTY_VALUE_TAG = 0x40075012;
		private const int LAYER_LEVEL_TAG = 0x65091805;
		private const int LAYER_VISIBLE_TAG = 0x65091806;
		private const int GRAPHIC_LAYER_SEQUENCE_TAG = 0x00700060;
		private const int GRAPHIC_LAYER_DISPLAY_VALUE_TAG = 0x00700067;
		private const int GRAPHICSPLANE_INFORM_ASPECT = 1;

		/// <summary>
		/// Defaults to 5 and is replaced by the #tolerance property read in complete.
		/// </summary>
		private int tolerance = 5;

		private LesionManager lesionManager = null;
		private LayerManager layerManager = null;
		/// <summary>
		/// Current threshold, shared by initialize, setLevel and apply; initialize uses -1 as a
		/// "nothing stored yet" marker.
		/// </summary>
		private double level;

		private Point last;
		/// <summary>
		/// Set on the first move of a drag, so overlays are built lazily and stop only refreshes
		/// lesions when the level actually changed.
		/// </summary>
		private bool initialized;

		public override DataSet complete(
			DataSet model)
		{
			// Let ancestor complete action model first...
			((DataNode)model).complete(_template);
			// Then complete image action specific stuff.

			DataEntity[] EdcrMinTolerance = ((DataNode)model).select(".//config:Property[config:name='#tolerance']");
			// Only the first matching property is read, and a missing value falls back to 5.
			if (EdcrMinTolerance != null && EdcrMinTolerance.Length > 0)
			{
				// There should only be one EDCR setting.
				DataSet Edcr = (DataSet)EdcrMinTolerance[0];
				tolerance = Edcr.getIntAt(PROPERTY_VALUE_TAG, 0, 5);
			}

			return model;
		}

		public override void attached(
			Pin pin)
		{
			base.attached(pin);

			Portal actor =  pin.port().actor;
			// Each pin carries one manager, and the class keeps at most one of each kind.
			if (actor is LesionManager)
				lesionManager = (LesionManager)actor;
			else if (actor is LayerManager)
				layerManager = (LayerManager)actor;
		}

		public override void detached(
			Pin pin)
		{
			base.detached(pin);

			Portal actor = pin.port().actor;
			// The reference is cleared only when the detached actor is the instance held, so an
			// unrelated pin cannot drop it.
			if ((actor is LesionManager) && (actor == lesionManager))
				lesionManager = null;
			else if ((actor is LayerManager) && (actor == (Portal)layerManager))
				layerManager = null;
		}

		public override String solicit(
			String[] candidates)
		{
			// Returning null declines the interaction, and the first candidate is accepted once
			// every check below passes.
			if (candidates.Length <= 0)
				return null;

			// Check if this is allowed first
			if (layerManager == null)
				return null;

			UserRoleManager roleManager = (UserRoleManager)lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
			// Either right suffices: editing own or other users' measurements.
			bool Editable = (roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) ||
							 roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false));
			if (!Editable)
			{
				return null;
			}

			if ((image() == null) || (presentation() == null))
				return null;

			return candidates[0];
		}

		public override bool action(
			String mode,
			String phase)
		{
			Event e = getEvent();

			// Mode names are compared case-sensitively and phases case-insensitively.
			if (mode.Equals(THRESHOLD))
			{
				if ("#start".Equals(phase, StringComparison.OrdinalIgnoreCase))
					start((MouseEvent)e);
				else if ("#continue".Equals(phase, StringComparison.OrdinalIgnoreCase))
					apply((MouseEvent)e);
				else if ("#stop".Equals(phase, StringComparison.OrdinalIgnoreCase))
					stop((MouseEvent)e);
			}
            else if (mode.Equals(THRESHOLDADDREMOVE))
            {
                if ("#start".Equals(phase, StringComparison.OrdinalIgnoreCase))
                    addRemoveThreshold();
            }

			return false;
		}

		public virtual void start(
			MouseEvent m)
		{
			initialized = false;
			// No overlay work happens here; a click without movement leaves the overlays
			// untouched.
			last = toPoint(m);
		}

		public virtual void setLevel(double level)
		{
			this.level = level;
			lornevia.data.DataView current = ImageUtils.getFirstDataView(getViewer());
			String layerId = getLayerId();
			// Writes the same level into every image's layer and its overlay; the int cast
			// truncates, so 130.7 becomes 130.
			for (int i = 0; i < current.length(0); ++i)
			{
				DataNode image = current.image(new DataPoint(i));
				DataNode presentation = current.presentation(image);
				DataSet graphicsPlane = OverlayData.getOverlayPlane((lornevia.core.ContextAspectFactory)getViewer().context(), image, presentation, false);
				DataSet layer = getGraphicLayer(presentation, layerId);
				OverlayData od = (OverlayData)graphicsPlane.getAspect(OverlayData.context(), GRAPHICSPLANE_INFORM_ASPECT);
			    layer.setAt(LAYER_LEVEL_TAG, 0, (int)level);
			    // Let od do the update
			    od.setLevel(layerId, (int)level);
			}
		}

		public virtual void apply(
			MouseEvent m)
		{
			Point p = toPoint(m);
			// A move within the same cell is ignored, so last keeps its value and no redundant
			// update runs.
			if ((p.X == last.X) && (p.Y == last.Y))
				return;

			if (!initialized)
			{
				initialize(true);
				initialized = true;
			}

			// With last.Y at 100, the pointer at Y 106 and level 128, the new level is 134, so
			// dragging down raises it.
			setLevel(level + delta(m));
			last = p;
		}

		public virtual void stop(
			MouseEvent m)
		{
			if (initialized)
			{
				// Resetting the flag makes the next drag reinitialize from the stored layer
				// levels.
				initialized = false;
				lornevia.data.DataView current = ImageUtils.getFirstDataView(getViewer());
				lesionManager.updateLesions(current);
			}
		}

		private double delta(
			MouseEvent m)
		{
			Point p = toPoint(m);
			// Only vertical movement counts; a purely horizontal move gives a delta of 0.
			return p.Y - last.Y;
		}

		static public System.Drawing.Point toPoint(
			MouseEvent m)
		{
			return new System.Drawing.Point(m.getCellX(), m.getCellY());
		}

		private void initialize(
			bool isVisible)
		{
			lornevia.core.ContextAspectFactory factory = (lornevia.core.ContextAspectFactory)getViewer().context();
			lornevia.data.DataView current = ImageUtils.getFirstDataView(getViewer());
			String layerId = getLayerId();
			int defaultThresh = 128;
			// Each image with a stored level overwrites this, so the last such image wins; if none
			// has one, every layer gets 128 and level ends at 128.
			level = -1;
			for (int i = 0; i < current.length(0); ++i)
			{
				DataNode image = current.image(new DataPoint(i));
				DataNode presentation = current.presentation(image);
				DataSet graphicsPlane = OverlayData.getOverlayPlane(factory, image, presentation, true);
				OverlayData od = (OverlayData)graphicsPlane.getAspect(OverlayData.context(), GRAPHICSPLANE_INFORM_ASPECT);
				DataSet layer = getGraphicLayer(presentation, layerId);
				if (layer.contains(LAYER_LEVEL_TAG))
				   	level = layer.getIntAt(LAYER_LEVEL_TAG, 0);
				else
				  	layer.setAt(LAYER_LEVEL_TAG, 0, defaultThresh);
				layer.setAt(LAYER_VISIBLE_TAG, 0, isVisible ? 1 : 0);
				// The updaters take the stored level, or the default just written.
				od.createOverlayPlaneUpdaters(layerId, isVisible, layer.getIntAt(LAYER_LEVEL_TAG,0,defaultThresh));
			}
			
			if (level == -1)
			   	level = defaultThresh;
		}

		private void addRemoveThreshold()
		{
			lornevia.data.DataView current = ImageUtils.getFirstDataView(getViewer());
			if (current.length(0) == 0)
				return;

			String layerId = getLayerId();
			DataNode presentation = current.presentation(new DataPoint(0));
			DataSet layer = getGraphicLayer(presentation, layerId);
			bool visible = true;
			// Only the first image decides. A layer without a level is new, so it becomes visible;
			// otherwise the visible flag is flipped, and a missing flag counts as 1, so the layer
			// becomes hidden.
			if (true == layer.contains(LAYER_LEVEL_TAG))
			{
				visible = (layer.getIntAt(LAYER_VISIBLE_TAG, 0, 1) == 0);
			}

			// The chosen visibility is then applied to every image before lesions are refreshed.
			initialize(visible);

			lesionManager.updateLesions(current);
		}

		private String getLayerId()
		{
			// A layer id is returned only when the active layer is editable by the active user,
			// and null otherwise.
			if (layerManager != null && true == layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName()))
				return layerManager.getActiveLayerId();

			return null;
		}

		private DataSet getGraphicLayer(
			DataNode presentation,
			String layerId)
		{
			// Matches layers by their GraphicLayer string; when none matches, a new layer is
			// appended so later calls find it.
			for (int i = 0; i < presentation.sizeOf(GRAPHIC_LAYER_SEQUENCE_TAG, 0); ++i)
			{
				DataSet layer = presentation.getDataSetAt(GRAPHIC_LAYER_SEQUENCE_TAG, i);
				if (layer.getStringAt(DicomTag.GraphicLayer, 0, "").Equals(layerId))
					return layer;
			}

			// The new layer has order 1 and three display value entries, all 65535.
			DataSet newLayer = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
			newLayer.setAt(DicomTag.GraphicLayer, 0, layerId);
			newLayer.setAt(DicomTag.GraphicLayerOrder, 0, 1);
			newLayer.setAt(GRAPHIC_LAYER_DISPLAY_VALUE_TAG, 0, 65535);
			newLayer.setAt(GRAPHIC_LAYER_DISPLAY_VALUE_TAG, 1, 65535);
			newLayer.setAt(GRAPHIC_LAYER_DISPLAY_VALUE_TAG, 2, 65535);

			presentation.add(GRAPHIC_LAYER_SEQUENCE_TAG, newLayer);

			return newLayer;
		}
	}
}

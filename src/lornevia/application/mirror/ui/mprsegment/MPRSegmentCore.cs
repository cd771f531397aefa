/*
 * Coordinates a segmentation panel that turns one polygon contour drawn on a multiplanar (MPR)
 * image into contours on a paired 2D viewer. Ports wire in the model, the graphic interactor,
 * viewers and a lesion manager, and each port listener updates shared fields on this object.
 * startSegmentation validates the current selection, finds the matching contour on the other MPR
 * image, optionally deletes earlier results and queues a ContourGenerator on a thread pool. When
 * generation finishes, the listener posts ContourGenerationDone to the postmaster, which refreshes
 * overlays, scrolls to the result and clears the in-progress flag. Each ViewerGroup keeps the MPR
 * base planes and the 2D slice position aligned in both directions.
 */
using System;
using System.Reflection;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using lornevia.toolkit;
using lornevia.util;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.ui.progressbar;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.mprsegment
{
	public partial class MPRSegmentCore : MPRSegment
	{
		private MPRSegmentUI ui = null;
		/// <summary>
		/// Set true by startSegmentation and false only by ContourGenerationDone.run;
		/// canPerformSegmentation reports its negation.
		/// </summary>
		private bool segmentationInProgress = false;
		/// <summary>
		/// Supplied by the interactor port; its model carries the current overlay selection that
		/// getSelectedContour reads.
		/// </summary>
		private KernelInteractor graphicInteractor = null;
		/// <summary>
		/// The data view of the currently selected contour, tracked so that dataViewChanged stays
		/// attached to one view at a time.
		/// </summary>
		private DataView selectedDataView = null;
		/// <summary>
		/// Created on the first startSegmentation call and reused for every later generation job.
		/// </summary>
		private SyncThreadPool pool = null;
		private readonly PortalImpl portal = null;
		private readonly ContextAspectFactory contextAspect;
		private readonly Postmaster postmaster;
		/// <summary>
		/// Maps each viewer-group entry of the model (a DataSet) to the ViewerGroup that pairs its
		/// 2D and MPR viewers.
		/// </summary>
		private HashMap viewerGroupMap = new HashMap();
		private LesionManager lesionManager = null;
		private LocaleResourceManager lrm;
		private readonly VolumeContext volumeContext;
		/// <summary>
		/// Created lazily by updateProgress; stays null if the progress hub returns nothing.
		/// </summary>
		private DataSet m_progressDataSet;

		/// <summary>
		/// The model and lesion-manager ports take a single wire, while the interactor and viewer
		/// ports accept several.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
			new Port.Definition(MPRSegment.MODEL, typeof(DataSet), Port.SINGULAR, 0),
			new Port.Definition(MPRSegment.INTERACTOR, typeof(KernelInteractor), Port.COLLECTIVE, 0),
			new Port.Definition(MPRSegment.VIEWER, typeof(Viewer), Port.COLLECTIVE, 0),
			new Port.Definition(MPRSegment.LESIONMANAGER, typeof(LesionManager), Port.SINGULAR, 0) };
		private Portal.Listener modelPortSink;
		private readonly DataSentry model;
		private Portal.Listener interactorPortSink;
		private readonly StateChangeListener graphicInteractorModelSink;
		private DataSource.ChangeListener dataViewChanged;
		private Portal.Listener viewerPortSink;
		private ContourGenerator.Listener segmentationListener;
		private Portal.Listener lesionManagerPortSink;

		public MPRSegmentCore(MPRSegmentUI ui)
		{
			// The sinks are built first because the port listeners registered below use them as
			// soon as they are added.
			modelPortSink = new ModelPortSink(this);
			model = new DataDomainSentry(new ModelQualifier(this));
			interactorPortSink = new InteractorPortSink(this);
			graphicInteractorModelSink = new GraphicInteractorModelSink(this);
			dataViewChanged = new DataViewChangedSink(this);
			viewerPortSink = new ViewerPortSink(this);
			segmentationListener = new SegmentationListener(this);
			lesionManagerPortSink = new LesionManagerPortSink(this);
			this.ui = ui;
			// portal must exist before the next line, because port() delegates to it.
			portal = new PortalImpl((lornevia.core.Portal) ui, PORT_DEFINITIONS);
			port("#ModelPort").addListener(modelPortSink);
			portal.port("#InteractorPort").addListener(interactorPortSink);
			portal.port("#ViewerPort").addListener(viewerPortSink);
			portal.port("#LesionManagerPort").addListener(lesionManagerPortSink);
			// The imaging context supplies the aspect key used in every getAspect/aspects call
			// below, and the postmaster that receives completion work.
			contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
			volumeContext = (VolumeContext)ContextBroker.bindToObject("#VolumeContext");
			postmaster = (Postmaster)contextAspect.get("#Postmaster");
			lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
		}

		public virtual Iterator ports()
		{
			Iterator it = portal.ports();
			return it;
		}

		public virtual Port port(string name)
		{
			Port p = portal.port(name);
			return p;
		}

		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(string role)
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
		/// Returns the wire on the model port's first pin, or null when nothing is connected.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port modelPort = port("#ModelPort");
			DataSet model = (modelPort.count() > 0) ? (DataSet)modelPort.pin(0).wire() : null;
			return model;
		}

		/// <summary>
		/// Passing the current model again does nothing; otherwise the old model is disconnected
		/// before the new one is connected, and null simply disconnects.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet prevModel = getModel();
			if (prevModel == model)
			{
				// do nothing
			}
			else
			{
				if (prevModel != null)
				{
					port("#ModelPort").disconnect(prevModel);
				}
				if (model != null)
				{
					port("#ModelPort").connect(model);
				}
			}
		}

		private void reset()
		{
			if (ui != null)
			{
				ui.Reset();
			}
		}

		/// <summary>
		/// Follows aspect 800 of the graphic, then that data set's own aspect 809 to a viewer, and
		/// returns its first data view; any missing link yields null.
		/// </summary>
		private DataView getDataView(DataSet graphic)
		{
			if (graphic != null)
			{
				DataSet overlay = ((DataSet)graphic.getAspect(contextAspect, 800));
				if (overlay != null)
				{
					Viewer viewer = ((Viewer)overlay.getAspect(overlay, 809));
					if (viewer != null)
					{
						DataView dataView = ImageUtils.getFirstDataView(viewer);
						return dataView;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// True only when ContourUtils accepts the pair, the string at tag 7340067 matches
		/// "POLYGON" ignoring case, and tag 536940657 is absent or empty (a missing value defaults
		/// to "").
		/// </summary>
		public virtual bool isPolygonContour(DataSet graphicAnnotation, DataSet graphic)
		{
			if (ContourUtils.isContour(graphicAnnotation, graphic) && StringImpl.equals(StringImpl.toUpperCase(graphic.getStringAt(7340067, 0, "")), "POLYGON") && StringImpl.equals(graphic.getStringAt(536940657, 0, ""), ""))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reads aspect 803 of the interactor's model and accepts it only if it is a polygon
		/// contour on an MPR image whose tag 537350160 is "Y" in any case; an absent value defaults
		/// to "Y" and so passes.
		/// </summary>
		private DataSet getSelectedContour()
		{
			if (graphicInteractor != null && graphicInteractor.getModel() != null)
			{
				DataSet overlay = ((DataSet)graphicInteractor.getModel().getAspect(contextAspect, 803));
				if (overlay != null)
				{
					DataSet graphic = ((DataSet)overlay.getAspect(contextAspect, 800));
					DataNode overlayPresentation = (DataNode)overlay.aspects(contextAspect).get(806);
					if (isPolygonContour(graphic, overlay) && ImageUtils.isMPRImage(overlayPresentation) && StringImpl.equals(StringImpl.toUpperCase(overlay.getStringAt(537350160, 0, "Y")), "Y"))
					{
						return overlay;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Each early return leaves segmentationInProgress false; only a path that reaches the
		/// queueing step sets it true.
		/// </summary>
		public virtual void startSegmentation()
		{
			if (pool == null)
			{
				pool = new SyncThreadPool();
			}
			DataSet selectedContour = getSelectedContour();
			if (selectedContour == null)
			{
				string warnMsg = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.mprsegment.resources.UImprsegmentRes", "NoContourMsg");
				UiUtils.displayWarning(warnMsg);
				return;
			}
			DataSet selectedGraphic = ((DataSet)selectedContour.getAspect(contextAspect, 800));
			// The include flag defaults to 1 when absent, and getOtherGraphic, hasContours and
			// deleteContours all filter on the same value.
			int selectedInclude = selectedGraphic.getIntAt(1695094788, 0, 1);
			DataNode selectedOverlayPresentation = (DataNode)selectedContour.aspects(contextAspect).get(806);
			Viewer selectedViewer = ((Viewer)selectedGraphic.getAspect(selectedGraphic, 809));
			DataView dataView = ImageUtils.getFirstDataView(selectedViewer);
			// locate the other image
			DataNode otherImage = null;
			// primary records whether the other image sits at position 0 of the data view; the
			// first image that is not the selected presentation is taken.
			bool primary = false;
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataNode image = dataView.image(new DataPoint(i));
				if (image != selectedOverlayPresentation)
				{
					if (i == 0)
					{
						primary = true;
					}
					otherImage = image;
					break;
				}
			}
			string layerId = selectedGraphic.getStringAt(7340034, 0, "");
			int contourNumber = ContourUtils.getContourNumber(selectedContour);
			DataNode otherOverlayPresentation = dataView.presentation(otherImage);
			// locate the other contour
			DataSet otherContour = this.getOtherGraphic(otherOverlayPresentation, layerId, contourNumber, selectedInclude);
			// The matching contour must share the layer id, contour number and include flag, and
			// be a polygon contour on the other image.
			if (otherContour == null)
			{
				string warnMsg = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.mprsegment.resources.UImprsegmentRes", "NoOtherContourMsg");
				UiUtils.displayWarning(warnMsg);
				return;
			}
			// check if contours already exist
			Viewer otherViewer = this.get2DViewer(selectedViewer);
			// The 2D viewer is found through the viewer group whose MPR viewer is the selected
			// viewer.
			DataView otherDataView = ImageUtils.getFirstDataView(otherViewer);
			DataNode series = ImageUtils.getSeries(otherDataView);
			if (series == null)
			{
				return;
			}
			// validSeries shows its own warning, so this return needs no message.
			if (!this.validSeries(series))
			{
				return;
			}
			// Existing results for the same layer, contour number and include flag are removed
			// only after the user confirms; declining cancels the run.
			if (this.hasContours(otherDataView, layerId, contourNumber, selectedInclude))
			{
				string confirmMsg = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.mprsegment.resources.UImprsegmentRes", "DeleteContoursMsg");
				if (!UiUtils.displayConfirmation(confirmMsg))
				{
					return;
				}
				this.deleteContours(otherViewer, layerId, contourNumber, selectedInclude);
			}
			// clear previous errors and warnings.
			segmentationInProgress = true;
			// Flag first, then reset, so the UI is cleared while the run is already marked in
			// progress.
			this.reset();
			// create a contour generator object
			LocaleResourceManager localeManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			string progressMessage = localeManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.mprsegment.resources.UImprsegmentRes", "GenerateContourMsg");
			// Shows the progress bar half full (count 50 of total 100) while the job runs;
			// ContourGenerationDone later sets both to 0.
			updateProgress(progressMessage, 100, 50);
			// The contour from the image at position 0 is always passed first. With images [A, B]
			// and B selected, A is found at i = 0, primary is true and A's contour leads; with A
			// selected, B is found at i = 1 and the selected contour A leads.
			if (primary)
			{
				pool.queueWorkItem(new ContourGenerator(otherContour, selectedContour, otherViewer, segmentationListener));
			}
			else
			{
				pool.queueWorkItem(new ContourGenerator(selectedContour, otherContour, otherViewer, segmentationListener));
			}
		}

		/// <summary>
		/// Runs five series checks (kinds 4 to 8); each non-null result adds its error message plus
		/// a newline, and any message makes the method warn once with the combined text and return
		/// false.
		/// </summary>
		private bool validSeries(DataNode series)
		{
			ImageValidation iv = ImageValidation.getInstance();
			SeriesInfo si1 = iv.getSeriesInfo(series, 4);
			SeriesInfo si2 = iv.getSeriesInfo(series, 5);
			SeriesInfo si3 = iv.getSeriesInfo(series, 6);
			SeriesInfo si4 = iv.getSeriesInfo(series, 7);
			SeriesInfo si5 = iv.getSeriesInfo(series, 8);
			string error = "";
			if (si1 != null)
			{
				error = error + si1.getErrorMessage() + "\n";
			}
			if (si2 != null)
			{
				error = error + si2.getErrorMessage() + "\n";
			}
			if (si3 != null)
			{
				error = error + si3.getErrorMessage() + "\n";
			}
			if (si4 != null)
			{
				error = error + si4.getErrorMessage() + "\n";
			}
			if (si5 != null)
			{
				error = error + si5.getErrorMessage() + "\n";
			}
			if (!StringImpl.equals(error, ""))
			{
				UiUtils.displayWarning(error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scans the entries under tag 7340033 and returns the graphic (tag 7340041) of the first
		/// one with a matching layer id and include flag that is a visible-flagged polygon contour
		/// with the wanted number; returns null if none match.
		/// </summary>
		private DataSet getOtherGraphic(DataNode presentation, string layerId, int contourNumber, int include)
		{
			for (int i = 0; i < presentation.sizeOf(7340033, 0); ++i)
			{
				DataSet overlay = presentation.getDataSetAt(7340033, i);
				if (!StringImpl.equals(layerId, overlay.getStringAt(7340034, 0, "")) || overlay.getIntAt(1695094788, 0, 1) != include)
				{
					continue;
				}
				DataSet graphic = overlay.getDataSetAt(7340041, 0, null);
				if (graphic != null && isPolygonContour(overlay, graphic) && contourNumber == ContourUtils.getContourNumber(graphic) && StringImpl.equals(StringImpl.toUpperCase(graphic.getStringAt(537350160, 0, "Y")), "Y"))
				{
					return graphic;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks every slice of the viewer's first data view and removes each layer that matches
		/// the layer id, include flag and contour number, then refreshes that slice's overlays.
		/// </summary>
		private void deleteContours(Viewer viewer, string layerId, int contourNumber, int include)
		{
			DataView dataView = ImageUtils.getFirstDataView(viewer);
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataNode image = dataView.image(new DataPoint(i));
				DataNode presentation = dataView.presentation(image);
				// The begin/end pair groups all removals on one presentation into a single update.
				presentation.beginUpdate();
				if (presentation.sizeOf(7340033, 0) > 0)
				{
					// Working from a copied array keeps the loop stable while layers are removed
					// from the presentation.
					DataSet[] layers = (DataSet[])presentation.get(7340033).toArray();
					for (int j = 0; j < layers.Length; j++)
					{
						if (!StringImpl.equals(layers[j].getStringAt(7340034, 0, ""), layerId) || layers[j].getIntAt(1695094788, 0, 1) != include)
						{
							continue;
						}
						// get the polygon
						DataSet graphic = layers[j].getDataSetAt(7340041, 0, null);
						// Unlike getOtherGraphic, this match uses isContour only, so non-polygon
						// contours with the same number are deleted too.
						if (graphic != null && ContourUtils.isContour(layers[j], graphic) && ContourUtils.getContourNumber(graphic) == contourNumber)
						{
							// Tag 7340034 is stripped from the layer before the layer itself
							// leaves the presentation.
							layers[j].remove(7340034);
							presentation.remove(7340033, layers[j]);
						}
					}
				}
				presentation.endUpdate();
				OverlayData.updateExistingOverlays(contextAspect, image, presentation, layerId);
			}
			// Lesion records for the layer are dropped only when a lesion manager is wired in.
			if (lesionManager != null)
			{
				lesionManager.removeLesion(dataView, layerId, 2, contourNumber, "");
			}
		}

		public virtual bool canPerformSegmentation()
		{
			bool canPerformSegmentation = !segmentationInProgress;
			return canPerformSegmentation;
		}

		/// <summary>
		/// Sizes the MPR image as a square large enough to cover the volume along the plane's
		/// second axis and normal, in pixels of the volume's spacing.
		/// </summary>
		public virtual void resetSize(DataView dv, DataPoint pt)
		{
			DataNode image = dv.image(pt);
			DataSet series = Render3dModel.getSeries(image);
			// Requires volume aspects 5 and 3 on the series; otherwise the image is left
			// unchanged.
			if (series.aspects(volumeContext) != null && series.aspects(volumeContext).get(5) != null && series.aspects(volumeContext).get(3) != null)
			{
				double[] bounds = (double[])series.aspects(volumeContext).get(5);
				// extent is the difference between the two bound corners, one component per axis;
				// its sign is discarded below.
				Vector extent = new Vector(bounds[0] - bounds[3], bounds[1] - bounds[4], bounds[2] - bounds[5]);
				double spacing = ((double[])series.aspects(volumeContext).get(3))[0];
				DataSet basePlane = Render3dModel.getBasePlane(image);
				Vector firstAxis = new Vector((double[])basePlane.get(537350423).toArray());
				Vector secondAxis = new Vector((double[])basePlane.get(537350424).toArray());
				Vector normal = new Vector(firstAxis.vectorproduct(secondAxis));
				// Each of height and width is the extent component at the index chosen by an
				// axis's largestComponent.
				double height = Math.Abs(Vector.toArray(extent)[secondAxis.largestComponent()]);
				double width = Math.Abs(Vector.toArray(extent)[normal.largestComponent()]);
				// Example: a 300 by 210 extent at spacing 0.7 gives 428.57, truncated to 428,
				// which is even and kept; 301 at spacing 1.0 becomes 302.
				int size = (int)(Math.Max(height, width) / spacing);
				// The size is kept even and at least 2.
				if (size < 2)
				{
					size = 2;
				}
				else if (size % 2 != 0)
				{
					size++;
				}
				image.beginUpdate();
				image.setAt(2621456, 0, size);
				image.setAt(2621457, 0, size);
				DataView seriesView = (DataView)series.aspects(volumeContext).get(1);
				DataNode firstImage = seriesView.image(new DataPoint(0));

				// Pixel spacing is written only when the series' first image has one; otherwise
				// any existing spacing on the MPR image is removed.
				if (ImagingUtility.getPixelSpacing(firstImage, null) != null)
				{
					image.set(2621488, new double[] { spacing, spacing });
				}
				else if (image.contains(2621488))
				{
					image.remove(2621488);
				}
				image.endUpdate();
			}
		}

		/// <summary>
		/// Matches the connecting pin name against the 2D pin and the MPR pin of each viewer-group
		/// entry; the first match wins and its ViewerGroup is created on demand.
		/// </summary>
		private void updateViewerMap(Viewer viewer, string pin)
		{
			DataSet model = getModel();
			for (int i = 0; i < model.sizeOf(MPRSegment.Model.viewerGroup, 0); i++)
			{
				DataSet mprViewerGroup = model.getDataSetAt(MPRSegment.Model.viewerGroup, i);
				bool twoD = false;
				bool mpr = false;
				if (StringImpl.equals(mprViewerGroup.getStringAt(MPRSegment.Model.ViewerGroup.twoDPin, 0), pin))
				{
					twoD = true;
				}
				else if (StringImpl.equals(mprViewerGroup.getStringAt(MPRSegment.Model.ViewerGroup.mprPin, 0), pin))
				{
					mpr = true;
				}
				else
				{
					continue;
				}
				ViewerGroup viewerGroup;
				if (viewerGroupMap.get(mprViewerGroup) == null)
				{
					viewerGroup = new ViewerGroup(this);
					viewerGroupMap.put(mprViewerGroup, viewerGroup);
				}
				else
				{
					viewerGroup = (ViewerGroup)viewerGroupMap.get(mprViewerGroup);
				}
				if (twoD)
				{
					viewerGroup.set2DViewer(viewer);
				}
				else
				{
					viewerGroup.setMPRViewer(viewer);
				}
				break;
			}
		}

		/// <summary>
		/// Drops the whole ViewerGroup when either of its viewers disconnects.
		/// </summary>
		private void removeViewerMap(Viewer viewer, string pin)
		{
			DataSet model = getModel();
			for (int i = 0; i < model.sizeOf(MPRSegment.Model.viewerGroup, 0); i++)
			{
				DataSet mprViewerGroup = model.getDataSetAt(MPRSegment.Model.viewerGroup, i);
				if (StringImpl.equals(mprViewerGroup.getStringAt(MPRSegment.Model.ViewerGroup.twoDPin, 0), pin) || StringImpl.equals(mprViewerGroup.getStringAt(MPRSegment.Model.ViewerGroup.mprPin, 0), pin))
				{
					if (viewerGroupMap.containsKey(mprViewerGroup))
					{
						viewerGroupMap.remove(mprViewerGroup);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Returns the 2D viewer of the group whose MPR viewer is the given one, or null when no
		/// group matches.
		/// </summary>
		private Viewer get2DViewer(Viewer mprViewer)
		{
			Iterator it = viewerGroupMap.values().iterator();
			while (it.hasNext())
			{
				ViewerGroup viewerGroup = (ViewerGroup)it.next();
				if (viewerGroup.getMPRViewer() == mprViewer)
				{
					Viewer twoDViewer = viewerGroup.get2DViewer();
					return twoDViewer;
				}
			}
			return null;
		}

		/// <summary>
		/// Stops at the first slice holding a matching contour; like deleteContours it does not
		/// require a polygon.
		/// </summary>
		private bool hasContours(DataView dataView, string layerId, int contourNumber, int include)
		{
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataNode presentation = dataView.presentation(new DataPoint(i));
				for (int j = 0; j < presentation.sizeOf(7340033, 0); ++j)
				{
					DataSet layer = presentation.getDataSetAt(7340033, j);
					if (!StringImpl.equals(layerId, layer.getStringAt(7340034, 0, "")) || layer.getIntAt(1695094788, 0, 1) != include)
					{
						continue;
					}
					DataSet graphic = layer.getDataSetAt(7340041, 0, null);
					if (graphic != null && ContourUtils.isContour(layer, graphic) && contourNumber == ContourUtils.getContourNumber(graphic))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Takes this panel's progress data set from the progress hub (see ProgressHub).
		/// </summary>
		private void createProgressDataSet()
		{
			m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("MPRSegment");
		}

		/// <summary>
		/// Sets message, total and count in one update so observers see a consistent progress
		/// state; nothing happens if no progress data set can be created.
		/// </summary>
		public virtual void updateProgress(string message, int total, int count)
		{
			if (m_progressDataSet == null)
			{

				this.createProgressDataSet();
			}
			if (m_progressDataSet != null)
			{
				m_progressDataSet.beginUpdate();

				m_progressDataSet.setAt(ProgressBar.Model.Progress.message, 0, message);
				m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, total);
				m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, count);

				m_progressDataSet.endUpdate();
			}
		}

		/// <summary>
		/// Runs through the postmaster once generation completes, refreshing overlays, scrolling,
		/// updating lesions and ending the in-progress state.
		/// </summary>
		private class ContourGenerationDone : java.lang.Runnable
		{
			private MPRSegmentCore core;

			private Viewer viewer = null;
			private string layerId = null;
			private int contourNumber = 0;

			public ContourGenerationDone(MPRSegmentCore core, Viewer viewer, string layerId, int contourNumber)
			{
				this.core = core;
				this.viewer = viewer;
				this.layerId = layerId;
				this.contourNumber = contourNumber;
			}

			public virtual void run()
			{
				DataView dataView = ImageUtils.getFirstDataView(viewer);
				// Stays -1 until a slice with the generated contour is found; -1 means no scroll.
				int contourSliceIndex = -1;
				for (int i = 0; i < dataView.length(0); i++)
				{
					DataNode image = dataView.image(new DataPoint(i));
					DataNode presentation = dataView.presentation(image);
					// Every slice is refreshed, even after the first contour slice has been found.
					OverlayData.update(core.contextAspect, image, presentation, layerId, contourNumber);
					if (contourSliceIndex < 0)
					{
						// look for first slice with contour
						for (int j = 0; j < presentation.sizeOf(7340033, 0); ++j)
						{
							DataSet overlay = presentation.getDataSetAt(7340033, j);
							// This match checks layer id and contour number only, not the include
							// flag.
							if (!StringImpl.equals(overlay.getStringAt(7340034, 0, ""), layerId))
							{
								continue;
							}
							// get the polygon
							DataSet graphic = overlay.getDataSetAt(7340041, 0, null);
							if (graphic != null && ContourUtils.isContour(overlay, graphic) && ContourUtils.getContourNumber(graphic) == contourNumber)
							{
								// Several matches on one slice set the same index, so the result
								// is the first slice containing the contour.
								contourSliceIndex = i;
							}
						}
					}
				}
				if (contourSliceIndex >= 0)
				{
					ImageUtils.scrollToOffset(viewer, contourSliceIndex);
				}
				if (core.lesionManager != null)
				{
					core.lesionManager.updateLesions(dataView);
				}
				// Clearing the flag here re-enables segmentation, and reset clears the UI.
				core.segmentationInProgress = false;
				core.reset();
				LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				string progressMessage = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.mprsegment.resources.UImprsegmentRes", "GenerateContourMsg");
				// A total and count of 0 takes the progress bar back out of its running state.
				core.updateProgress(progressMessage, 0, 0);
			}
		}

		private partial class ViewerGroup
		{
			/// <summary>
			/// Pairs one 2D viewer with one MPR viewer, setting the three MPR base planes from the
			/// 2D orientation and keeping the 2D slice and MPR plane center in step.
			/// </summary>
			private Viewer twoDViewer = null;
			private Viewer mprViewer = null;
			private DataView twoDDataView = null;
			/// <summary>
			/// The tertiary MPR base plane; its listener is attached once, when it is first
			/// assigned.
			/// </summary>
			private DataSet basePlane2D = null;
			private DataIndexer dataIndexer = null;
			/// <summary>
			/// Re-entry guard: each sync direction clears it while writing, so the change it causes
			/// does not bounce back into the other direction.
			/// </summary>
			private bool updateLocation = true;
			/// <summary>
			/// Computed once and cleared by DataViewSink when the 2D view becomes empty.
			/// </summary>
			private Vector stackCenter = null;

			private Portal.Listener viewerDataPortSink;
			private Portal.Listener mprViewerDataPortSink;
			private DataSource.ChangeListener dataViewSink;
			private StateChangeListener basePlaneChanged;
			private readonly DataIndexer.ChangeListener dataIndexerChanged;

			private MPRSegmentCore core;

			public ViewerGroup(MPRSegmentCore core)
			{
				this.core = core;
				viewerDataPortSink = new ViewerDataPortSink(this);
				mprViewerDataPortSink = new MprViewerDataPortSink(this);
				dataViewSink = new DataViewSink(this);
				basePlaneChanged = new BasePlaneChangedSink(this);
				dataIndexerChanged = new DataIndexerChangedSink(this);
			}

			/// <summary>
			/// If the viewer has no data view yet, setup waits for its data port to connect;
			/// otherwise the data view listener and indexer are attached at once.
			/// </summary>
			public virtual void set2DViewer(Viewer viewer)
			{
				twoDViewer = viewer;
				DataView dataView = ImageUtils.getFirstDataView(viewer);
				if (dataView == null)
				{
					viewer.port("#DataPort").addListener(viewerDataPortSink);
				}
				else
				{
					twoDDataView = dataView;
					twoDDataView.addListener(dataViewSink);
					dataIndexer = new DataIndexer(viewer);
					dataIndexer.addListener(dataIndexerChanged);
					// this will update the mpr planes when the 2d view has been set
					this.updateMPRPlanes();
				}
			}

			public virtual Viewer get2DViewer()
			{
				Viewer twoDViewer = this.twoDViewer;
				return twoDViewer;
			}

			/// <summary>
			/// Either viewer can arrive first; updateMPRPlanes returns early until both data views
			/// exist.
			/// </summary>
			public virtual void setMPRViewer(Viewer viewer)
			{
				mprViewer = viewer;
				DataView dataView = ImageUtils.getFirstDataView(mprViewer);
				if (dataView == null)
				{
					mprViewer.port("#DataPort").addListener(mprViewerDataPortSink);
				}
				else
				{
					this.updateMPRPlanes();
				}
			}

			public virtual Viewer getMPRViewer()
			{
				Viewer mprViewer = this.mprViewer;
				return mprViewer;
			}

			/// <summary>
			/// Needs a non-empty 2D data view and an MPR data view with at least three images at
			/// positions 0 to 2.
			/// </summary>
			private void updateMPRPlanes()
			{
				// A non-null twoDDataView is always set together with dataIndexer, so the
				// setOffset call at the end has an indexer.
				if (twoDDataView == null || twoDDataView.length(0) == 0)
				{
					return;
				}
				DataView mprDataView = ImageUtils.getFirstDataView(mprViewer);
				if (mprDataView == null)
				{
					return;
				}
				DataNode image2D = twoDDataView.image(new DataPoint(0));
				DataNode mprImagePrimary = mprDataView.image(new DataPoint(0));
				DataNode mprImageSecondy = mprDataView.image(new DataPoint(1));
				DataNode mprImageTertiary = mprDataView.image(new DataPoint(2));
				// get the normal to the 2D view in patient co-in.
				Vector rowVector;
				Vector colVector;
				// Tag 2097207 must hold at least six values (row then column direction); otherwise
				// the x and y unit axes are used.
				if (image2D.sizeOf(2097207, 0) >= 6)
				{
					double[] tmp = (double[])image2D.get(2097207).toArray();
					rowVector = new Vector(tmp[0], tmp[1], tmp[2]);
					colVector = new Vector(tmp[3], tmp[4], tmp[5]);
					rowVector.normalize();
					colVector.normalize();
				}
				else
				{
					rowVector = new Vector(1.0, 0.0, 0.0);
					colVector = new Vector(0.0, 1.0, 0.0);
				}
				Vector stackNormal = Vector.vectorproduct(rowVector, colVector);
				stackNormal.normalize();

				// find the orientation of the planes
				MPRSegment.Orientation orientation;
				// The largest absolute normal component picks the orientation, and ties favor
				// Axial. Example: normal (0,0,1) gives Axial, (1,0,0) gives Sagittal (0 is less
				// than 1), (0,1,0) gives Coronal.
				if (Math.Abs(stackNormal.x()) >= Math.Abs(stackNormal.y()))
				{
					if (Math.Abs(stackNormal.z()) >= Math.Abs(stackNormal.x()))
					{
						orientation = MPRSegment.Orientation.Axial;
					}
					else
					{
						orientation = MPRSegment.Orientation.Sagittal;
					}
				}
				else if (Math.Abs(stackNormal.z()) >= Math.Abs(stackNormal.y()))
				{
					orientation = MPRSegment.Orientation.Axial;

				}
				else
				{
					orientation = MPRSegment.Orientation.Coronal;
				}

				// Each MPR image uses its first BasePlane match; all three are updated inside
				// begin/end pairs.
				DataSet primaryBasePlane = (DataSet)mprImagePrimary.select(".//volume:BasePlane")[0];
				primaryBasePlane.beginUpdate();
				DataSet secondyBasePlane = (DataSet)mprImageSecondy.select(".//volume:BasePlane")[0];
				secondyBasePlane.beginUpdate();
				DataSet tertiaryBasePlane = (DataSet)mprImageTertiary.select(".//volume:BasePlane")[0];
				tertiaryBasePlane.beginUpdate();

				switch (orientation)
				{
					case MPRSegment.Orientation.Axial:
						// Tag 537350423 holds each plane's first axis and 537350424 its second; in
						// every case the tertiary plane's first axis is stackNormal.
						primaryBasePlane.set(537350423, new double[] { colVector.x(), colVector.y(), colVector.z() });
						primaryBasePlane.set(537350424, new double[] { -stackNormal.x(), -stackNormal.y(), -stackNormal.z() });
						secondyBasePlane.set(537350423, new double[] { -rowVector.x(), -rowVector.y(), -rowVector.z() });
						secondyBasePlane.set(537350424, new double[] { -stackNormal.x(), -stackNormal.y(), -stackNormal.z() });
						tertiaryBasePlane.set(537350423, new double[] { stackNormal.x(), stackNormal.y(), stackNormal.z() });
						tertiaryBasePlane.set(537350424, new double[] { colVector.x(), colVector.y(), colVector.z() });
						break;
					case MPRSegment.Orientation.Sagittal:
						primaryBasePlane.set(537350423, new double[] { -colVector.x(), -colVector.y(), -colVector.z() });
						primaryBasePlane.set(537350424, new double[] { rowVector.x(), rowVector.y(), rowVector.z() });
						secondyBasePlane.set(537350423, new double[] { rowVector.x(), rowVector.y(), rowVector.z() });
						secondyBasePlane.set(537350424, new double[] { colVector.x(), colVector.y(), colVector.z() });
						tertiaryBasePlane.set(537350423, new double[] { stackNormal.x(), stackNormal.y(), stackNormal.z() });
						tertiaryBasePlane.set(537350424, new double[] { colVector.x(), colVector.y(), colVector.z() });
						break;
					case MPRSegment.Orientation.Coronal:
						primaryBasePlane.set(537350423, new double[] { -colVector.x(), -colVector.y(), -colVector.z() });
						primaryBasePlane.set(537350424, new double[] { stackNormal.x(), stackNormal.y(), stackNormal.z() });
						secondyBasePlane.set(537350423, new double[] { -rowVector.x(), -rowVector.y(), -rowVector.z() });
						secondyBasePlane.set(537350424, new double[] { colVector.x(), colVector.y(), colVector.z() });
						tertiaryBasePlane.set(537350423, new double[] { stackNormal.x(), stackNormal.y(), stackNormal.z() });
						tertiaryBasePlane.set(537350424, new double[] { colVector.x(), colVector.y(), colVector.z() });
						break;
					default:
						throw new java.lang.IllegalStateException("Invalid 2D orientation");
				}

				primaryBasePlane.endUpdate();
				secondyBasePlane.endUpdate();
				tertiaryBasePlane.endUpdate();

				// The stack center and base-plane listener are set only once, so later calls keep
				// the original reference point.
				if (stackCenter == null)
				{
					stackCenter = this.getStackCenter(mprImageTertiary, rowVector, colVector);
				}
				if (basePlane2D == null)
				{
					basePlane2D = tertiaryBasePlane;
					basePlane2D.addListener(basePlaneChanged);
				}
				// Starts the 2D view at its middle slice: 41 slices give offset 20.
				dataIndexer.setOffset(twoDDataView.length(0) / 2);
			}

			/// <summary>
			/// Picks the 2D slice whose plane lies closest to the tertiary plane center (tag
			/// 537350422) and moves the indexer there only if it differs.
			/// </summary>
			private void update2DScrollLocation()
			{
				double[] center = (double[])basePlane2D.get(537350422).toArray();
				Vector p1 = new Vector(center[0], center[1], center[2]);
				double minDistance = double.MaxValue;
				int imageIndex = -1;
				for (int i = 0; i < twoDDataView.length(0); i++)
				{
					DataNode image = twoDDataView.image(new DataPoint(i));
					double distance = this.getDistance(p1, image);
					if (distance < minDistance)
					{
						minDistance = distance;
						imageIndex = i;
					}
				}
				// update the 2D planes.
				if (imageIndex >= 0 && imageIndex != dataIndexer.getOffset())
				{
					dataIndexer.setOffset(imageIndex);
				}
			}

			/// <summary>
			/// Distance is the absolute dot product of (slice position minus point) with the cross
			/// product of the slice's two direction vectors.
			/// </summary>
			private double getDistance(Vector point, DataNode image)
			{
				Vector[] positions = (new ImageCalculator(image)).patientposition();
				// get the normal
				Vector normal = Vector.vectorproduct(positions[1], positions[2]);
				// get the diff
				Vector p1 = Vector.subtract(positions[0], point);
				// The cross product is not normalized here.
				double distance = Math.Abs(p1.scalarproduct(normal));
				return distance;
			}

			/// <summary>
			/// Moves the tertiary plane center to stackCenter plus the projection of (slice
			/// position minus stackCenter) onto the plane's first axis. Example: offset (3,4,10)
			/// with axis (0,0,1) moves the center by (0,0,10).
			/// </summary>
			private void updateMPR2DPlane()
			{
				int imageIndex = dataIndexer.getOffset();
				// Requires an in-range offset and both basePlane2D and stackCenter to be set.
				if (imageIndex >= 0 && imageIndex < twoDDataView.length(0) && basePlane2D != null && stackCenter != null)
				{
					DataNode image2D = twoDDataView.image(new DataPoint(imageIndex));
					Vector[] positions = (new ImageCalculator(image2D)).patientposition();
					// get the diff
					Vector p2 = Vector.subtract(positions[0], stackCenter);
					// get the normal
					double[] orientation = (double[])basePlane2D.get(537350423).toArray();
					Vector normal = new Vector(orientation[0], orientation[1], orientation[2]);
					normal.normalize();
					Vector v = Vector.scale(normal, Vector.scalarproduct(p2, normal));
					// A zero projection leaves the center unchanged.
					if (!v.equals(Vector.Zero))
					{
						basePlane2D.set(537350422, Vector.toArray(Vector.add(stackCenter, v)));
					}

				}
			}

			/// <summary>
			/// Finishes set2DViewer's setup once the 2D viewer's data view is connected.
			/// </summary>
			private class ViewerDataPortSink : Portal.Listener
			{
				private ViewerGroup group;

				public virtual void connected(Pin pin)
				{
					group.twoDDataView = (DataView)pin.wire();
					group.twoDDataView.addListener(group.dataViewSink);
					group.dataIndexer = new DataIndexer(group.twoDViewer);
					group.dataIndexer.addListener(group.dataIndexerChanged);
					// this will update the mpr planes when the 2d view has been set
					group.updateMPRPlanes();
				}

				public virtual void disconnected(Pin pin)
				{
					// Only the data view currently tracked is detached; the indexer is left in
					// place.
					if (group.twoDDataView == pin.wire())
					{
						group.twoDDataView.removeListener(group.dataViewSink);
						group.twoDDataView = null;
					}
				}

				public ViewerDataPortSink(ViewerGroup group)
				{
					this.group = group;
				}
			}

			/// <summary>
			/// Retries updateMPRPlanes once the MPR viewer's data view connects.
			/// </summary>
			private class MprViewerDataPortSink : Portal.Listener
			{
				private ViewerGroup group;

				public virtual void connected(Pin pin)
				{
					group.updateMPRPlanes();
				}

				public virtual void disconnected(Pin pin)
				{
					// do nothing
				}

				public MprViewerDataPortSink(ViewerGroup group)
				{
					this.group = group;
				}
			}

			private class DataViewSink : DataSource.ChangeListener
			{
				private ViewerGroup group;

				/// <summary>
				/// A non-empty 2D view re-aligns the planes; an empty one clears stackCenter so it
				/// is recomputed later.
				/// </summary>
				public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
				{
					if (group.twoDDataView.length(0) > 0)
					{
						group.updateMPRPlanes();
					}
					else
					{
						group.stackCenter = null;
					}
				}

				public DataViewSink(ViewerGroup group)
				{
					this.group = group;
				}
			}

			private class BasePlaneChangedSink : StateChangeListener
			{
				private ViewerGroup group;

				/// <summary>
				/// Only attribute changes to the plane center tag start a 2D scroll update, and
				/// only while the guard is open.
				/// </summary>
				public virtual void occurred(Object source, StateChangeEvent e)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							AttributeStateChange asc = (AttributeStateChange)e.get(i);
							if (asc.tag() == 537350422 && group.updateLocation)
							{
								group.updateLocation = false;
								group.update2DScrollLocation();
								group.updateLocation = true;
							}
						}
					}
				}

				public BasePlaneChangedSink(ViewerGroup group)
				{
					this.group = group;
				}
			}

			private class DataIndexerChangedSink : DataIndexer.ChangeListener
			{
				private ViewerGroup group;

				/// <summary>
				/// Slice changes move the MPR plane center unless the guard shows that this change
				/// came from a center update.
				/// </summary>
				public virtual void changed(DataIndexer source)
				{
					if (group.updateLocation)
					{
						group.updateLocation = false;
						group.updateMPR2DPlane();
						group.updateLocation = true;
					}
				}

				public DataIndexerChangedSink(ViewerGroup group)
				{
					this.group = group;
				}
			}
		}

		/// <summary>
		/// Fills missing fields from the model template before handing the data set to the sentry;
		/// disconnecting clears the sentry.
		/// </summary>
		private class ModelPortSink : Portal.Listener
		{
			private MPRSegmentCore core;

			public virtual void connected(Pin pin)
			{
				DataSet model = (DataSet)pin.wire();
				if (model != null)
				{
					model.complete(MPRSegment.Model.template());
					core.model.setDataSet(model);
				}
			}

			public virtual void disconnected(Pin pin)
			{
				core.model.setDataSet(null);
			}

			public ModelPortSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class ModelQualifier : DataDomainSentry.Qualifier
		{
			private MPRSegmentCore core;

			/// <summary>
			/// Accepts every candidate, so the sentry observes the whole model.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

			public ModelQualifier(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class InteractorPortSink : Portal.Listener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// The selection listener is attached to the model the interactor has when it connects.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				core.graphicInteractor = (KernelInteractor)pin.wire();

				if (core.graphicInteractor != null && core.graphicInteractor.getModel() != null)
				{
					core.graphicInteractor.getModel().addListener(core.graphicInteractorModelSink);
				}
			}

			public virtual void disconnected(Pin pin)
			{
				// Removal uses the interactor's model at disconnect time.
				if (core.graphicInteractor != null && core.graphicInteractor.getModel() != null)
				{
					core.graphicInteractor.getModel().removeListener(core.graphicInteractorModelSink);
				}
				core.graphicInteractor = null;
			}

			public InteractorPortSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class GraphicInteractorModelSink : StateChangeListener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// Reacts to aspect 803 changes on the interactor model by moving dataViewChanged to
			/// the data view of the newly selected contour, or detaching it when nothing is
			/// selected.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AspectStateChange)
					{
						AspectStateChange change = (AspectStateChange)e.get(i);
						if (change.tag() == 803)
						{
							DataView dataView = core.getDataView(core.getSelectedContour());
							if (core.selectedDataView != dataView)
							{
								if (core.selectedDataView != null)
								{
									core.selectedDataView.removeListener(core.dataViewChanged);
								}
								core.selectedDataView = dataView;
								if (core.selectedDataView != null)
								{
									core.selectedDataView.addListener(core.dataViewChanged);
								}
							}
						}
					}
				}
			}

			public GraphicInteractorModelSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class DataViewChangedSink : DataSource.ChangeListener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// Any change to the selected contour's data view unselects the overlay in the
			/// interactor model.
			/// </summary>
			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e)
			{
				if (core.graphicInteractor != null && core.graphicInteractor.getModel() != null)
				{
					GraphicUtils.unselectOverlayFromModel(core.graphicInteractor.getModel());
				}
			}

			public DataViewChangedSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class ViewerPortSink : Portal.Listener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// The pin name decides whether the viewer becomes the 2D or MPR half of a group.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				Viewer viewer = (Viewer)pin.wire();
				core.updateViewerMap(viewer, pin.name());
			}

			public virtual void disconnected(Pin pin)
			{
				Viewer viewer = (Viewer)pin.wire();
				core.removeViewerMap(viewer, pin.name());
			}

			public ViewerPortSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class SegmentationListener : ContourGenerator.Listener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// Hands completion to the postmaster rather than running ContourGenerationDone in the
			/// generator's callback.
			/// </summary>
			public virtual void contoursGenerated(Viewer viewer, string layerId, int contourNumber)
			{
				core.postmaster.post(new MPRSegmentCore.ContourGenerationDone(core, viewer, layerId, contourNumber));
			}

			public SegmentationListener(MPRSegmentCore core)
			{
				this.core = core;
			}
		}

		private class LesionManagerPortSink : Portal.Listener
		{
			private MPRSegmentCore core;

			/// <summary>
			/// deleteContours and ContourGenerationDone use the lesion manager only while it is
			/// wired in here.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				core.lesionManager = (LesionManager)pin.wire();
			}

			public virtual void disconnected(Pin pin)
			{
				core.lesionManager = null;
			}

			public LesionManagerPortSink(MPRSegmentCore core)
			{
				this.core = core;
			}
		}
	}
}

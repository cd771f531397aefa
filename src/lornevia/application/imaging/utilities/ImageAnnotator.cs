/*
 * Keeps inset graphic annotations bound to the viewers and data views they were made for. A
 * per-viewer presentation state is created on demand under a presentation node, and each inset
 * made for a cell is appended to it and bound to its viewer. Static lists shared by every call
 * record the bound insets and which data views and viewers carry this class's listeners. A
 * data-view change or a data-port disconnect unbinds the affected insets. After each bind or
 * unbind, a shadow is connected to a viewer that has a bound inset and no shadow, and a recorded
 * shadow is disconnected once its viewer has none.
 */
#pragma warning disable 108, 114

using lornevia.application.data;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.application.imaging.utilities
{
	public class ImageAnnotator
	{
		/// <summary>
		/// Unbinds every bound inset whose data view raised the change; it is only registered on
		/// data views, which makes the cast hold.
		/// </summary>
		public class DataViewChangeListener : lornevia.data.DataSource.ChangeListener
		{
			public virtual void  occurred(lornevia.data.DataSource dataSource, lornevia.data.DataSource.ChangeEvent @event)
			{
				DataView dv = (DataView) dataSource;
				ImageAnnotator.unbindDataViewInsetAnnotations(dv);
			}
		}
		
		
		public class ViewerDataPortListener : lornevia.core.Portal.Listener
		{
			public virtual void  connected(Pin pin)
			{
			}
			
			/// <summary>
			/// Any disconnect on the data port drops all of this viewer's insets, whichever pin was
			/// disconnected.
			/// </summary>
			public virtual void  disconnected(Pin pin)
			{
				Viewer v = (Viewer) pin.port().actor;
				ImageAnnotator.unbindViewerInsetAnnotations(v);
			}
		}
		
		/// <summary>
		/// Aspect keys tie a data set to its viewer, data node and data view without adding
		/// attributes to it.
		/// </summary>
		internal const int AspectDataNode = 807;
		internal const int AspectViewer = 809;
		internal const int AspectDataView = 816;
		internal const int AspectHashCollision = 817;
		internal const int GraphicAnnotationSequence = 7340033;
		internal const int AnnotationHandle = 536940616;
		internal const int InsetPortId = 1074221066;
		internal const int InsetPoint = 1074221067;
		internal const string DataPort = "#DataPort";
		internal const string AnyPort = "#Any";
		
		/// <summary>
		/// Every currently bound inset, in bind order; the listener bookkeeping and the shadow
		/// checks are all linear scans over this list.
		/// </summary>
		private static java.util.ArrayList boundInsets = new java.util.ArrayList();
		/// <summary>
		/// Data views and viewers that already carry the shared listener, so each is registered
		/// once and released when no bound inset still refers to it.
		/// </summary>
		private static java.util.ArrayList dataViewsWithInsets = new java.util.ArrayList();
		private static java.util.ArrayList viewersWithInsets = new java.util.ArrayList();
		/// <summary>
		/// Only shadows recorded here are disconnected by updateShadow.
		/// </summary>
		private static java.util.ArrayList shadows = new java.util.ArrayList();
		/// <summary>
		/// Single shared listener instances, so the same object passed to addListener can later be
		/// passed to removeListener.
		/// </summary>
		private static lornevia.data.DataSource.ChangeListener dataViewSink = new DataViewChangeListener();
		private static lornevia.core.Portal.Listener viewerDataPortSink = new ViewerDataPortListener();
		
		/// <summary>
		/// Returns the presentation state for this viewer under the node, creating and appending
		/// one if none exists, so repeated calls for the same pair return the same data set; null
		/// if either argument is null.
		/// </summary>
		public static DataSet getViewerPresentation(Viewer viewer, DataNode presentation)
		{
			if (presentation == null || viewer == null)
			{
				return null;
			}
			
			DataSet result = ImageAnnotator.getExistingViewerPresentation(viewer, presentation);
			
			if (result == null)
			{
				result = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.PresentationState);
				// These aspects let getExistingViewerPresentation match by viewer and
				// createInsetGraphicAnnotation find the node again.
				result.aspects(result).@set(AspectViewer, viewer);
				result.aspects(result).@set(AspectDataNode, presentation);
				presentation.@add(DataDictionary.Attributes.viewerPresentationSequence, result);
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the first entry in the node's viewer presentation sequence whose viewer aspect
		/// is this very viewer object, or null; the node must not be null.
		/// </summary>
		public static DataSet getExistingViewerPresentation(Viewer viewer, DataNode presentation)
		{
			DataSet viewerPresentation = null;
			
			if (presentation.contains(DataDictionary.Attributes.viewerPresentationSequence) && presentation.sizeOf(DataDictionary.Attributes.viewerPresentationSequence) > 0)
			{
				DataSet[] sets = (DataSet[])presentation.@get(DataDictionary.Attributes.viewerPresentationSequence).toArray();
				
				for (int i = 0; i < sets.Length; i++)
				{
					DataSet testViewerPresentation = sets[i];
					Viewer testViewer = (Viewer) testViewerPresentation.aspects(testViewerPresentation).@get(AspectViewer);
					
					if (testViewer == viewer)
					{
						viewerPresentation = sets[i];
						break;
					}
				}
			}
			
			return viewerPresentation;
		}
		
		/// <summary>
		/// Builds an inset annotation for the cell, appends it to the presentation state and binds
		/// it at once. It returns null if the presentation state or cell is null, or if no active
		/// pin shows the presentation node.
		/// </summary>
		public static DataSet createInsetGraphicAnnotation(Viewer viewer, Viewer.Cell cell, DataSet viewerPresentation)
		{
			DataSet result = null;
			
			if (viewerPresentation == null)
			{
				return null;
			}
			
			if (cell == null)
			{
				return null;
			}
			
			result = lornevia.core.ContextBroker.infospace().createDataSet(Viewer.Model.InsetAnnotation.Name);
			DataSet graphicAnnotation = lornevia.core.ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
			result.@add(GraphicAnnotationSequence, graphicAnnotation);
			result.aspects(result).@set(AspectHashCollision, "Y");
			// The handle comes from the presentation state and is stored as the first value.
			int iHandle = GraphicUtils.generateGraphicAnnotationID(viewerPresentation);
			result.setAt(AnnotationHandle, 0, iHandle);
			
			// The node comes from the aspect set in getViewerPresentation.
			DataNode dn = (DataNode) viewerPresentation.aspects(viewerPresentation).@get(AspectDataNode);
			
			string pinName = ImageAnnotator.getPinName(viewer, cell, dn);
			
			// An empty name means no active pin matched; the new data set has not been added
			// anywhere yet, so nothing needs undoing.
			if (pinName == "")
			{
				return null;
			}
			
			// The cell's point on the chosen pin is stored as an array so getInsets can rebuild it
			// later.
			lornevia.data.DataPoint dp = cell.getDataPoint(viewer.port(DataPort).pin(pinName));
			DataView dv = (DataView) viewer.port(DataPort).pin(pinName).wire();
			
			result.setAt(InsetPortId, 0, pinName);
			result.@set(InsetPoint, dp.toArray());
			result.aspects(result).@set(AspectViewer, viewer);
			result.aspects(result).@set(AspectDataView, dv);
			viewerPresentation.@add(GraphicAnnotationSequence, result);
			// Binding registers listeners as needed and may connect a shadow to the viewer.
			ImageAnnotator.bindInsetAnnotation(result, true);
			
			return result;
		}
		
		/// <summary>
		/// Unbinds each annotation in the presentation state's sequence, then removes the sequence
		/// itself.
		/// </summary>
		public static void  clearGraphicAnnotations(DataSet viewerPresentation)
		{
			if (viewerPresentation == null)
			{
				return ;
			}
			
			if (viewerPresentation.contains(GraphicAnnotationSequence))
			{
				Viewer viewer = (Viewer) viewerPresentation.aspects(viewerPresentation).@get(AspectViewer);
				SequenceAttribute graphicAnnotations = (SequenceAttribute) viewerPresentation.@get(GraphicAnnotationSequence);
				
				if (graphicAnnotations != null)
				{
					
					for (int i = 0; i < graphicAnnotations.size(); i++)
					{
						DataSet annotation = graphicAnnotations.@get(i);
						ImageAnnotator.bindInsetAnnotation(annotation, false);
					}
				}
				viewerPresentation.@remove(GraphicAnnotationSequence);
				// Each unbind already updated the shadow; this call also covers a sequence with no
				// entries.
				updateShadow(viewer);
			}
		}
		
		/// <summary>
		/// Binds or unbinds one inset on the viewer from its aspect and keeps the shared lists in
		/// step. Binding registers a listener once per data view and viewer; unbinding drops one
		/// only when no remaining bound inset refers to it. Without a viewer aspect nothing
		/// changes.
		/// </summary>
		public static void  bindInsetAnnotation(DataSet insetGA, bool bind)
		{
			if (insetGA == null)
			{
				return ;
			}
			Viewer viewer = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
			DataView dv = (DataView) insetGA.aspects(insetGA).@get(AspectDataView);
			
			if (viewer != null)
			{
				viewer.bind(insetGA, bind);
				if (bind)
				{
					// Binding the same inset twice adds two entries, and one unbind removes only
					// one of them.
					ImageAnnotator.boundInsets.add(insetGA);
					if (!ImageAnnotator.dataViewsWithInsets.contains(dv))
					{
						dv.addListener(ImageAnnotator.dataViewSink);
						ImageAnnotator.dataViewsWithInsets.add(dv);
					}
					if (!ImageAnnotator.viewersWithInsets.contains(viewer))
					{
						viewer.port(DataPort).addListener(ImageAnnotator.viewerDataPortSink);
						ImageAnnotator.viewersWithInsets.add(viewer);
					}
				}
				else
				{
					// Removed before the checks below, so this inset no longer counts as a reason
					// to keep watching.
					ImageAnnotator.boundInsets.remove(insetGA);
					if (!ImageAnnotator.stillNeedToWatch(viewer))
					{
						viewer.port(DataPort).removeListener(ImageAnnotator.viewerDataPortSink);
						ImageAnnotator.viewersWithInsets.remove(viewer);
					}
					if (!ImageAnnotator.stillNeedToWatch(dv))
					{
						dv.removeListener(ImageAnnotator.dataViewSink);
						ImageAnnotator.dataViewsWithInsets.remove(dv);
					}
				}
			}
			// This runs whenever the viewer aspect is present, so that the shadow state follows
			// the bound set.
			if (viewer != null)
			{
				updateShadow(viewer);
			}
		}
		
		/// <summary>
		/// Matches are collected first because each unbind removes from boundInsets and would shift
		/// indices during the scan.
		/// </summary>
		private static void  unbindDataViewInsetAnnotations(DataView dv)
		{
			java.util.ArrayList boundInsetsToRemove = new java.util.ArrayList();
			
			for (int i = 0; i < ImageAnnotator.boundInsets.size(); i++)
			{
				DataSet insetGA = (DataSet) boundInsets.get(i);
				DataView insetGAdv = (DataView) insetGA.aspects(insetGA).@get(AspectDataView);
				if (insetGAdv == dv)
				{
					boundInsetsToRemove.add(insetGA);
				}
			}
			
			for (java.util.Iterator it = boundInsetsToRemove.iterator(); it.hasNext(); )
			{
				DataSet insetGA = (DataSet) it.next();
				ImageAnnotator.bindInsetAnnotation(insetGA, false);
			}
		}
		
		/// <summary>
		/// Collected before unbinding for the same reason as for data views: unbinding shrinks
		/// boundInsets.
		/// </summary>
		private static void  unbindViewerInsetAnnotations(Viewer viewer)
		{
			java.util.ArrayList boundInsetsToRemove = new java.util.ArrayList();
			
			for (int i = 0; i < ImageAnnotator.boundInsets.size(); i++)
			{
				DataSet insetGA = (DataSet) boundInsets.get(i);
				Viewer insetGAviewer = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
				if (insetGAviewer == viewer)
				{
					boundInsetsToRemove.add(insetGA);
				}
			}
			
			for (java.util.Iterator it = boundInsetsToRemove.iterator(); it.hasNext(); )
			{
				DataSet insetGA = (DataSet) it.next();
				ImageAnnotator.bindInsetAnnotation(insetGA, false);
			}
		}
		
		/// <summary>
		/// True while any bound inset still has this data view as its aspect, compared by
		/// reference.
		/// </summary>
		private static bool stillNeedToWatch(DataView dv)
		{
			for (int i = 0; i < ImageAnnotator.boundInsets.size(); i++)
			{
				DataSet insetGA = (DataSet) boundInsets.get(i);
				DataView insetGAdv = (DataView) insetGA.aspects(insetGA).@get(AspectDataView);
				if (insetGAdv == dv)
				{
					return true;
				}
			}
			return false;
		}
		
		private static bool stillNeedToWatch(Viewer v)
		{
			for (int i = 0; i < ImageAnnotator.boundInsets.size(); i++)
			{
				DataSet insetGA = (DataSet) boundInsets.get(i);
				Viewer insetGAviewer = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
				if (insetGAviewer == v)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns the bound insets on this viewer whose stored point resolves, through their data
		/// view, to this same image object. Every bound inset's image is looked up, including
		/// insets on other viewers.
		/// </summary>
		public static java.util.ArrayList getInsets(Viewer viewer, DataSet image)
		{
			java.util.ArrayList result = new java.util.ArrayList();
			
			for (java.util.Iterator it = ImageAnnotator.boundInsets.iterator(); it.hasNext(); )
			{
				DataSet insetGA = (DataSet) it.next();
				Viewer insetV = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
				DataPoint dp = new DataPoint((int[]) insetGA.@get(InsetPoint).toArray());
				DataView dv = (DataView) insetGA.aspects(insetGA).@get(AspectDataView);
				DataSet thisImage = dv.image(dp);
				if (insetV == viewer && thisImage == image)
				{
					result.add(insetGA);
				}
			}
			return result;
		}
		
		/// <summary>
		/// For each port the inner break stops at its first shadow pin, but scanning continues, so
		/// a shadow on a later port replaces an earlier one.
		/// </summary>
		private static ImageAnnotatorShadow getImageAnnotatorShadow(Viewer viewer)
		{
			ImageAnnotatorShadow result = null;
			for (java.util.Iterator it = viewer.ports(); it.hasNext(); )
			{
				Port port = (Port) it.next();
				java.util.List pins = port.pins();
				for (java.util.Iterator it2 = pins.iterator(); it2.hasNext(); )
				{
					Pin pin = (Pin) it2.next();
					if (pin.wire() is ImageAnnotatorShadow)
					{
						result = (ImageAnnotatorShadow) pin.wire();
						break;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Connects a new shadow when the viewer has a bound inset and none is found on its ports,
		/// and disconnects a recorded shadow once no bound inset uses the viewer.
		/// </summary>
		private static void  updateShadow(Viewer viewer)
		{
			ImageAnnotatorShadow s = ImageAnnotator.getImageAnnotatorShadow(viewer);
			if (s != null)
			{
				if (ImageAnnotator.shadows.contains(s))
				{
					bool needThisShadow = false;
					for (java.util.Iterator it = ImageAnnotator.boundInsets.iterator(); it.hasNext(); )
					{
						DataSet insetGA = (DataSet) it.next();
						Viewer insetGAviewer = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
						if (viewer == insetGAviewer)
						{
							needThisShadow = true;
							break;
						}
					}
					if (!needThisShadow)
					{
						ImageAnnotator.removeImageAnnotatorShadow(viewer, s);
					}
				}
			}
			else
			{
				for (java.util.Iterator it = ImageAnnotator.boundInsets.iterator(); it.hasNext(); )
				{
					DataSet insetGA = (DataSet) it.next();
					Viewer insetGAviewer = (Viewer) insetGA.aspects(insetGA).@get(AspectViewer);
					if (viewer == insetGAviewer)
					{
						ImageAnnotator.addImageAnnotatorShadow(viewer);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// The shadow is recorded so updateShadow may later disconnect it.
		/// </summary>
		private static void  addImageAnnotatorShadow(Viewer viewer)
		{
			ImageAnnotatorShadow s = new ImageAnnotatorShadow();
			viewer.port(AnyPort).connect("ImageAnnotatorShadow", s);
			ImageAnnotator.shadows.add(s);
		}
		
		private static void  removeImageAnnotatorShadow(Viewer viewer, ImageAnnotatorShadow shadow)
		{
			viewer.port(AnyPort).disconnect(shadow);
			ImageAnnotator.shadows.remove(shadow);
		}
		
		/// <summary>
		/// Asks each active pin's data view which presentation node it shows at this cell's point
		/// and returns the name of a matching pin; with several matches the last wins, with none
		/// the result is empty.
		/// </summary>
		private static string getPinName(Viewer viewer, Viewer.Cell cell, DataNode presentation)
		{
			string result = "";
			
			string[] activePins = ViewerInfo.getActivePins(viewer);
			
			if (activePins.Length > 0)
			{
				// find out which image & therefore pinName this annotation should be attached to
				for (int i = 0; i < activePins.Length; i++)
				{
					lornevia.data.DataPoint dp = cell.getDataPoint(viewer.port(DataPort).pin(activePins[i]));
					DataView dv = (DataView) viewer.port(DataPort).pin(activePins[i]).wire();
					DataNode bindImage = dv.presentation(dp);
					
					if (bindImage == presentation)
					{
						result = activePins[i];
					}
				}
			}
			return result;
		}
	}
}

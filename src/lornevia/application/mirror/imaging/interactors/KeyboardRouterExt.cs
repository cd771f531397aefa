using System;
using lornevia.core;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.data;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.imaging.utilities;
namespace lornevia.application.mirror.imaging.interactors
{
	/// <summary> 
	/// '
	/// ' Class KeyboardRouterExt override the action method of the parent in order to do the deleting of Lesion, GraphicAnnotations and TextAnnotations
	/// ' 
	/// ' @since 11/04/07
	/// ' </summary>
	public class KeyboardRouterExt : lornevia.application.imaging.interactors.KeyboardRouter, lornevia.core.Attachable
	{
		override public void attached(lornevia.core.Pin pin)
		{
			base.attached(pin);
			lornevia.core.Portal portalActor = pin.port().actor;
			// Only a LesionManager actor is kept; other actors attached through this pin are left
			// to the base class.
			if (portalActor is LesionManager)
			{
				lesionManager = (LesionManager) portalActor;
			}
		}
		
		override public void detached(lornevia.core.Pin pin)
		{
			base.detached(pin);
			lornevia.core.Portal portalActor = pin.port().actor;
			// The reference is cleared only when the detached actor is the manager held here, so
			// detaching some other LesionManager leaves it in place.
			if (portalActor is LesionManager && portalActor == lesionManager)
			{
				lesionManager = null;
			}
		}
		
		/// <summary> 
		/// '
		/// ' metho that disaptch the calling to the proper command cation (it is an extention to the original method of the super class)
		/// ' @since 11/04/07 
		/// '</summary>
		/// <item> 
		/// ' @override
		/// ' @param mode ID of the aspect sub_aspect 
		/// ' @param phase type of the aspect
		/// ' @return  the result of the parent action for other commands, FALSE otherwise
		/// '</item> 
		public override bool action(string mode, string phase)
		{
			lornevia.imaging.viewer.events.Event eevent;
			eevent = this.getEvent();
			if (eevent == null)
				return false;
			// Only the start phase of a key event is handled, so holding or releasing the key does
			// not delete twice.
			if (eevent is KeyEvent && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#start"))
			{
				if (com.ms.vjsharp.lang.StringImpl.equals(mode, "delete"))
				{
					// A handled delete still returns false, as does every phase other than
					// "#start".
					this.deleteSelectedObject();
				}
				else
				{
					return base.action(mode, phase);
				}
			}
			return false;
		}
		
		/// <summary> 
		/// '
		/// ' Method that apply delete command on the Lesion, Graphic Annotations and Text Annotations.
		/// ' Method will remove the persectice selected object in the viewer according to the ID of the subaspect 
		/// ' @since 11/04/07 
		/// '</summary>
		private void  deleteSelectedObject()
		{
			lornevia.imaging.viewer.Viewer viewer = this.getViewer();
			// All four interactor types are tried in turn, so a selection held by any of them is
			// removed by the same key press.
			deleteSelectedObject(viewer, "lornevia.application.mirror.imaging.interactors.GraphicAnnotationExt");
			deleteSelectedObject(viewer, "lornevia.application.mirror.imaging.interactors.TextInteractor");
			deleteSelectedObject(viewer, "lornevia.application.mirror.imaging.interactors.Lesion");
			deleteSelectedObject(viewer, "lornevia.application.mirror.imaging.interactors.CrossInteractor");
		}
		
		/// <summary> 
		/// '
		/// ' Method that apply delete command on the specific interactor id
		/// ' Method will remove the persectice selected object in the viewer according to the ID of the interactor
		/// '
		/// ' @since 11/04/07 
		/// ' @param viewer the current viewer
		/// ' @param interactorPin type of interactor
		/// '</summary>
		private void  deleteSelectedObject(lornevia.imaging.viewer.Viewer viewer, System.String interactorPin)
		{
			// Each interactor is looked up by its pin name on the viewer's interactor port; an
			// interactor that is not wired in is skipped.
			if (viewer != null && viewer.port("#InteractorPort").contains(interactorPin))
			{
				KernelInteractor ki = (KernelInteractor) viewer.port("#InteractorPort").pin(interactorPin).wire();
				lornevia.data.model.DataSet model = ki.getModel();
				if (model != null)
				{
					// Aspect 803 is the selected overlay for this interactor; when it is absent
					// nothing is selected and the key press changes nothing.
					lornevia.data.model.DataSet data = (lornevia.data.model.DataSet) model.getAspect(contextAspect, 803);
					if (data != null)
					{
						// Selection is cleared from the model before the objects are removed from
						// the data.
						lornevia.application.imaging.utilities.GraphicUtils.unselectOverlayFromModel(model);
						lornevia.data.model.DataSet dsGraphicRecord = (lornevia.data.model.DataSet) data.aspects(contextAspect).get(800);
						lornevia.data.model.DataSet dsGraphicRecords = (lornevia.data.model.DataSet) data.aspects(contextAspect).get(807);
						// Both the annotation record (800) and its container (807) are needed to
						// unlink anything, so deletion stops if either is missing.
						if (dsGraphicRecord == null || dsGraphicRecords == null)
							return ;
						lornevia.data.model.DataSet parentDS = dsGraphicRecords;
						lornevia.data.model.DataSet allDataSet = dsGraphicRecord;
						// When the record wraps a graphic annotation sequence, its first item
						// holds the objects and the record becomes the parent to remove that item
						// from; otherwise the record itself holds the objects.
						if (allDataSet.contains(Tag.GraphicAnnotationSequence))
						{
							parentDS = dsGraphicRecord;
							allDataSet = allDataSet.getDataSetAt(Tag.GraphicAnnotationSequence, 0);
						}
						// The index is read only for annotations of type 0 and otherwise keeps its
						// value from an earlier delete.
						if (allDataSet.getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0) == 0)
						{
							index = allDataSet.getIntAt(Dicom.graphicAnnotationId, 0);
						}
						lornevia.data.model.DataSet dataObjectSequence = (lornevia.data.model.DataSet) data.aspects(contextAspect).get(801);
						if (dataObjectSequence != null)
							allDataSet.remove(Tag.GraphicObjectSequence, dataObjectSequence);
						if (com.ms.vjsharp.lang.StringImpl.equals(data.name(), Dicom.Text))
						{
							//If the data is text annotations
							//Remove the text annotation
							if (allDataSet.contains(Tag.TextObjectSequence))
							{
								allDataSet.remove(Tag.TextObjectSequence);
							}
							parentDS.remove(Tag.GraphicAnnotationSequence, allDataSet);
						}
						else
						{
							//Check grahic type to see if it is lesion
							int graphicType = dsGraphicRecord.getIntAt(lornevia.application.data.PrivateAttributes.graphicAnnotationType, 0, 0);
							if (graphicType == 1 || graphicType == 0)
							{
								if (allDataSet.contains(Tag.TextObjectSequence))
								{
									allDataSet.remove(Tag.TextObjectSequence);
								}
							}
							else
							{
								// findLabel is called again after each removal until it returns
								// null, so every label found through the removed graphic goes, not
								// just the first.
								for (lornevia.data.model.DataSet label = lornevia.application.imaging.utilities.GraphicUtils.findLabel(data); label != null; label = lornevia.application.imaging.utilities.GraphicUtils.findLabel(data))
								{
									allDataSet.remove(Tag.TextObjectSequence, label);
								}
							}
							allDataSet.remove(Tag.GraphicObjectSequence, data);
							// An annotation item left with no graphic objects is removed from its
							// parent so no empty entry stays behind.
							if (allDataSet.sizeOf(Tag.GraphicObjectSequence) == 0)
							{
								parentDS.remove(Tag.GraphicAnnotationSequence, allDataSet);
							}
							// Lesion measurements are updated only while a LesionManager is
							// attached and only if it allows measurements in the image's
							// coordinate system (aspect 806).
							if (lesionManager != null && viewer != null)
							{
								DataView firstView = mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
								lornevia.data.model.DataNode coordinatingSystem = (lornevia.data.model.DataNode) data.aspects(contextAspect).get(806);
								if (lesionManager.allowMeasurementsOnImage(coordinatingSystem))
									lesionManager.removeLesion(firstView, dsGraphicRecord, data);
							}
						}
					}
				}
			}
		}
		
		private readonly lornevia.core.ContextAspectFactory contextAspect;
		private lornevia.application.mirror.imaging.utilities.LesionManager lesionManager;
		/// <summary> 
		/// '
		/// ' Constructor class
		/// ' Initialize of the lesionManager and contextAspect
		/// ' </summary>
		public KeyboardRouterExt() : base()
		{
			lesionManager = null;
			contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
		}
		
		[com.ms.vjsharp.cor.JavaFlags(0)]
		public int index;
	}
}

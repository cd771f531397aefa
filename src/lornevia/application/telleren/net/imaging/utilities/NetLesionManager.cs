/*
 * Lesion and annotation handling for lock-step data views. When a view is a
 * LockStepDataViewReflector, the manager works on its child views through NetUtils and otherwise
 * falls back to LesionManager. Deletes also take the direct path for TransientBulkDataView. On
 * that path they edit the presentation's graphic annotation sequences directly, instead of calling
 * the base. getDataviews fills two parallel lists of child views and their view names.
 * scrollToLesion matches those names against an identifier, then scrolls the lock-step view to the
 * image holding the lesion.
 */
namespace lornevia.application.telleren.net.imaging.utilities
{
	using System;
	using System.Collections;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.embryos.client.imaging;
	using lornevia.imaging.viewer;
	using lornevia.application.mirror.ui.syncscroller;
	using lornevia.toolkit.utility;
	
	public class NetLesionManager:LesionManager
	{
		
		public NetLesionManager():base()
		{
		}
		
		/// <summary> Helper method to create a ArrayList of presentations which are annotated from the input
		/// dataView.
		/// </summary>
		/// <param name="dataView">the DataView.
		/// </param>
		/// <returns> a List of presentations which are annotated.
		/// 
		/// </returns>
		public override java.util.List getAnnotatedPresentations(DataView dataView)
		{
			java.util.List presentations = new java.util.ArrayList();
			
			// The type test already excludes null, so a null view goes to the base method.
			if (dataView != null && dataView is LockStepDataViewReflector)
			{
				presentations = NetUtils.annotatedPresentations((LockStepDataViewReflector) dataView);
			}
			else
			{
				presentations = base.getAnnotatedPresentations(dataView);
			}
			return presentations;
		}
		
		/// <summary> Helper method to create a ArrayList of presentations which are annotated.
		/// </summary>
		/// <param name="viewer">the viewer to use
		/// </param>
		/// <returns> ArrayList a List of presentations which are annotated.
		/// 
		/// </returns>
		public override java.util.List getAnnotatedPresentations(Viewer viewer)
		{
			// Routes through the DataView overload, so lock-step views get the child-view
			// handling.
			DataView dataView = getDataView(viewer);
			
			java.util.List presentations = getAnnotatedPresentations(dataView);
			return presentations;
		}
		
		public virtual void  getDataviews(DataView inputDataView, java.util.List identifiers, java.util.List dataViews)
		{
			if (inputDataView != null && inputDataView is LockStepDataViewReflector)
			{
				// The caller's lists are cleared only for lock-step input; for any other view they
				// are returned untouched.
				identifiers.clear();
				dataViews.clear();
				LockStepDataViewReflector lockStepDataView = (LockStepDataViewReflector) inputDataView;
				
				for (int i = 0; i < lockStepDataView.length(0); i++)
				{
					DataView dataView = NetUtils.dataView(lockStepDataView, "" + i);
					// Null children are skipped, and both lists grow together, so entry k of
					// identifiers names entry k of dataViews.
					if (dataView != null)
					{
						dataViews.add(dataView);
						System.String viewName = NetUtils.viewName(dataView.image(new DataPoint(0)));
						int index = viewName.IndexOf(NetUtils.getObliqueViewName());
						if (index >= 0)
						{
							// Keeps only the text before the oblique view name; if that name
							// starts at index 5, the first 5 characters remain.
							viewName = viewName.Substring(0, (System.Math.Min(index, viewName.Length)) - (0));
						}
						identifiers.add(viewName);
					}
				}
			}
		}
		
		public override DataView getDataView(Viewer viewer, DataNode image)
		{
			DataView temp = ImageUtils.getFirstDataView(viewer);
			DataView dataView;
			
			if (temp is LockStepDataViewReflector)
			{
				LockStepDataViewReflector lockStepDataView = (LockStepDataViewReflector) temp;
				// Picks the child view that holds this image.
				dataView = NetUtils.dataView(lockStepDataView, (DataSet) image);
			}
			else
			{
				dataView = temp;
			}
			return dataView;
		}
		
		public override void  deleteGraphic(DataView dataView, DataSet presentation, DataSet graphicAnnotation, DataSet graphic)
		{
			if (dataView != null)
			{
				if (dataView is LockStepDataViewReflector || dataView is TransientBulkDataView)
				{
					presentation.beginUpdate();
					
					// If this is the annotation's only graphic object, the whole annotation item
					// is removed. Otherwise only the graphic and the text objects that share its
					// graphic number go.
					if (graphicAnnotation.sizeOf(lornevia.data.dicom.Dicom.graphicObjectSequence) == 1)
					{
						presentation.remove(lornevia.data.dicom.Dicom.graphicAnnotationSequence, graphicAnnotation);
					}
					else
					{
						graphicAnnotation.beginUpdate();
						graphicAnnotation.remove(lornevia.data.dicom.Dicom.graphicObjectSequence, graphic);
						
						if (graphicAnnotation.sizeOf(lornevia.data.dicom.Dicom.textObjectSequence, 0) > 0)
						{
							// Uses -1 when the graphic has no graphic number; text objects lacking
							// one then also read -1 and match.
							int modelRef = graphic.getIntAt(lornevia.data.dicom.Dicom.graphicNumber, 0, - 1);
							// Takes a snapshot of the text objects, so removing matches does not
							// disturb the loop.
							DataSet[] drawingRoiArray = (DataSet[]) graphicAnnotation.get(lornevia.data.dicom.Dicom.textObjectSequence).toArray();
							for (int i = 0; i < drawingRoiArray.Length; i++)
							{
								if (drawingRoiArray[i].getIntAt(lornevia.data.dicom.Dicom.graphicNumber, 0, - 1) == modelRef)
								{
									graphicAnnotation.remove(lornevia.data.dicom.Dicom.textObjectSequence, drawingRoiArray[i]);
								}
							}
						}
						graphicAnnotation.endUpdate();
					}
					presentation.endUpdate();
					// Returns here so the base deletion does not run a second time.
					return ;
				}
			}
			
			base.deleteGraphic(dataView, presentation, graphicAnnotation, graphic);
		}
		
		public override void  deleteAllGraphic(DataView dataView, System.String userName, int graphicAnnotationType)
		{
			if (dataView != null)
			{
				if (dataView is LockStepDataViewReflector || dataView is TransientBulkDataView)
				{
					java.util.ListIterator i = getAnnotatedPresentations(dataView).listIterator();
					while (i.hasNext())
					{
						DataSet presentation = (DataSet) i.next();
						java.util.ArrayList graphicAnnotations = findAllGraphicAnnotations(presentation, userName, graphicAnnotationType);
						for (int j = 0; j < graphicAnnotations.size(); j++)
						{
							DataSet graphicAnnotation = (DataSet) graphicAnnotations.get(j);
							if (graphicAnnotation != null)
							{
								// The layer attribute is cleared before the annotation leaves the
								// presentation.
								graphicAnnotation.remove(lornevia.data.dicom.Dicom.graphicLayer);
								presentation.remove(lornevia.data.dicom.Dicom.graphicAnnotationSequence, graphicAnnotation);
							}
						}
					}
					return ;
				}
			}
			base.deleteAllGraphic(dataView, userName, graphicAnnotationType);
		}
		
		public virtual void  scrollToLesion(LockStepDataViewReflector lockStepDataView, System.String identifier, System.String layerId, int measurementType, int lesionNum)
		{
			if (layerId != null && lockStepDataView != null)
			{
				java.util.List identifiers = new java.util.ArrayList();
				java.util.List dataViews = new java.util.ArrayList();
				getDataviews(lockStepDataView, identifiers, dataViews);
				
				for (int i = 0; i < identifiers.size(); i++)
				{
					DataView dataViewObj = (DataView) dataViews.get(i);
					System.String idname = (System.String) identifiers.get(i);
					if (idname == null && identifier == null || identifier.IndexOf(idname) >= 0)
					{
						for (int p = 0; p < dataViewObj.length(0); p++)
						{
							// Searches the whole child view; -1 means no image has the lesion, and
							// nothing scrolls.
							int imageIndex = findImageIndex(dataViewObj, layerId, measurementType, lesionNum);
							if (imageIndex >= 0)
							{
								NetUtils.scrollToImage(lockStepDataView, i, dataViewObj.image(new DataPoint(imageIndex)));
							}
							break;
						}
						// Stops at the first matching view; later views are not checked.
						break;
					}
				}
			}
		}
		
		public override DataSet getContour(DataView dataView, System.String layerId, int contourNumber, Viewer viewer, DataNode currentImage)
		{
			System.String viewName = NetUtils.viewName(currentImage);
			DataView localDataView;
			
			if (dataView is LockStepDataViewReflector)
			{
				localDataView = NetUtils.dataView((LockStepDataViewReflector) dataView, (DataSet) currentImage);
			}
			else
			{
				localDataView = dataView;
			}
			DataSet contour = null;
			// Stops at the first image whose presentation yields the contour; returns null if none
			// does or no child view is found.
			for (int i = 0; localDataView != null && i < localDataView.length(0); i++)
			{
				DataNode image = localDataView.image(new DataPoint(i));
				DataNode presentation = localDataView.presentation(image);
				
				contour = getContour(viewer, image, presentation, layerId, contourNumber);
				if (contour != null)
				{
					break;
				}
			}
			return contour;
		}
	}
}

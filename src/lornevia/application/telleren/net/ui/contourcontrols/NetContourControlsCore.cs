/*
 * Extends contour controls so that, when the selected view is a LockStepDataViewReflector, contour
 * navigation and propagation run through that view; with any other view each override defers to
 * the base class. getNextImage or getPreviousImage calls getPropagationTarget, which records the
 * target image, a presentation with an empty graphic annotation sequence, and the current image's
 * id. getPresentationFromImage, scrollToGraphic and contoursPropagated then read those fields, so
 * navigation has to come first. propagateContour waits until both images' encoded data is complete
 * in the cache, reposting itself through an Updater until then.
 */
using System;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.contourcontrols;
using lornevia.application.telleren.net.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.net.util.codecs;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.embryos.client.imaging;
using lornevia.imaging.viewer;
using static lornevia.net.client.TransientBulk;
using lornevia.toolkit;

namespace lornevia.application.telleren.net.ui.contourcontrols
{
    public class NetContourControlsCore : ContourControlsCore
    {
        /// <summary>
        /// Set by getPropagationTarget; null when the last lookup found no image id or no neighbor,
        /// which makes scrollToGraphic and contoursPropagated do nothing in lock-step mode.
        /// </summary>
        private DataNode targetImage;
        /// <summary>
        /// Presentation taken from the current image with its graphic annotation sequence replaced;
        /// getPropagationTarget does not reset it, so after a failed lookup it still holds the last
        /// one stored.
        /// </summary>
        private DataNode targetPresentation;
        /// <summary>
        /// Integer parsed from the current image's Dicom.imageId; used to find that image again in
        /// the lock-step view and to scroll to the target.
        /// </summary>
        private int targetViewId;

        /// <summary>
        /// These services are resolved once from ContextBroker when the class is initialized:
        /// postmaster schedules retries, cache holds encoded image data, and volumeContext and
        /// mirrorContext supply an aspect lookup and the sort order.
        /// </summary>
        private static readonly Postmaster postmaster = (Postmaster)ContextBroker.bindToObject(ContextBroker.POSTMASTER);
        private static readonly Cache cache = (Cache)ContextBroker.bindToObject(java.lang.Class.FromType(typeof(Cache)).getName());
        private static readonly Context volumeContext = (Context)ContextBroker.bindToObject(ContextBroker.VOLUME_CONTEXT);
        private static readonly MirrorContext mirrorContext = (MirrorContext)ContextBroker.bindToObject("@Application.DataBackbone");

        public NetContourControlsCore(ContourControlsUI ui) : base(ui)
        {
            targetImage = null;
            targetPresentation = null;
            targetViewId = 0;
        }

        /// <summary>
        /// In a lock-step view the base result is replaced by one of its aspects in volumeContext;
        /// the cast means the base result must be a DataSet in that case.
        /// </summary>
        override public DataNode getCurrentImage(DataSet graphic)
        {
            DataNode image = base.getCurrentImage(graphic);
            DataView view = selectedDataView();
            if (view != null && view is LockStepDataViewReflector) 
            {
                image = (DataNode)((DataSet)image).getAspect(volumeContext, 1074221059);
            }
            return image;
        }

        override public DataNode getNextImage(DataSet graphic)
        {            
            DataNode target = null;
            DataView view = selectedDataView();
            // The mirror context's sort order is passed on as the direction, so stepping follows
            // the current ordering.
            if (view != null && view is LockStepDataViewReflector) 
            {
                target = getPropagationTarget(graphic, (LockStepDataViewReflector)view, mirrorContext.getSortOrder());
            }
            else
            {
                target = base.getNextImage(graphic);
            }
            // The target is promoted in the cache whichever branch produced it.
            cache.promote((DataSet)target);
            return target;
        }

        override public DataNode getPreviousImage(DataSet graphic)
        {
            // XOR with true inverts the sort order: if getSortOrder() is true the direction
            // becomes false, and the reverse.
            bool reverse = true;
            DataNode target = null;
            DataView view = selectedDataView();
            if (view != null && view is LockStepDataViewReflector)
            {
                target = getPropagationTarget(graphic, (LockStepDataViewReflector)view, mirrorContext.getSortOrder() ^ reverse);
            }
            else
            {
                target = base.getPreviousImage(graphic);
            }
            cache.promote((DataSet)target);
            return target;
        }

        /// <summary>
        /// Finds the current image in the lock-step view by its parsed image id and steps one image
        /// in the given direction. Example: an image id of "12" gives DataPoint(12), next(...,
        /// forward) returns the neighbor, and targetViewId becomes 12. When the graphic has no
        /// current image or that image lacks Dicom.imageId, only targetImage is reset and null is
        /// returned.
        /// </summary>
        private DataNode getPropagationTarget(DataSet graphic, LockStepDataViewReflector lockStepDataView, bool forward)
        {
            targetImage = null;
            DataNode currentImage = (DataNode)graphic.getAspect((Context)contextAspect(), 806);
            if (currentImage != null && ((DataSet)currentImage).contains(Dicom.imageId))
            {
                DataNode currentDataImage = lockStepDataView.image(new DataPoint(java.lang.Integer.parseInt(((DataSet)currentImage).getStringAt(Dicom.imageId, 0))));
                targetImage = (DataNode)lockStepDataView.next((DataSet)currentDataImage, forward);
                // The target's presentation comes from the current image, and its graphic
                // annotation sequence is replaced with a new empty GraphicAnnotation data set so
                // it carries no earlier annotations.
                targetPresentation = (DataNode)lockStepDataView.presentation(currentDataImage).copy();
                ((DataSet)targetPresentation).set(Dicom.graphicAnnotationSequence, ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation));
                targetViewId = java.lang.Integer.parseInt(((DataSet)currentImage).getStringAt(Dicom.imageId, 0));
            }
            return targetImage;
        }

        /// <summary>
        /// In lock-step mode the graphic's current image is passed straight to next, without the
        /// image-id lookup that getPropagationTarget does; a missing current image gives false.
        /// </summary>
        override public bool hasNextImage(DataSet graphic)
        {
            bool result = false;
            DataView view = selectedDataView();
            if (view != null && view is LockStepDataViewReflector) 
            {
                DataNode currentImage = (DataNode)graphic.getAspect((Context)contextAspect(), 806);
                if (currentImage != null)
                {
                    result = (((LockStepDataViewReflector)view).next((DataSet)currentImage, true) != null); 
                }
            }
            else
            {
                result = base.hasNextImage(graphic);
            }
            return result;
        }

        override public bool hasPreviousImage(DataSet graphic)
        {
            bool result = false;
            DataView view = selectedDataView();
            if (view != null && view is LockStepDataViewReflector) 
            {
                DataNode currentImage = (DataNode)graphic.getAspect((Context)contextAspect(), 806);
                if (currentImage != null)
                {
                    // The direction false is fixed here rather than derived from the sort order as
                    // in getPreviousImage.
                    result = (((LockStepDataViewReflector)view).next((DataSet)currentImage, false) != null); 
                }
            }
            else
            {
                result = base.hasPreviousImage(graphic);
            }
            return result;
        }

        /// <summary>
        /// In lock-step mode the image argument is only tested for null; the presentation returned
        /// is whatever getPropagationTarget last stored.
        /// </summary>
        override public DataNode getPresentationFromImage(DataNode image)
        {
            DataNode presentation = null;
            DataView view = selectedDataView();
            if (view != null && view is LockStepDataViewReflector) 
            {
                if (image != null)
                {
                    presentation = targetPresentation;
                }
            }
            else
            {
                presentation = base.getPresentationFromImage(image);
            }
            return presentation;
        }

        /// <summary>
        /// If either image's encoded data is still incomplete, the whole call is posted as an
        /// Updater with a delay of 500 and reruns this method, so the check repeats until both are
        /// complete; only then does the base class propagate.
        /// </summary>
        override public void propagateContour(DataNode nextImage, DataNode nextPresentation, DataSet nextGraphic, DataNode currentImage, DataNode currentPresentation, DataSet currentGraphicAnnotation, DataSet currentGraphic, ContourUtils.Listener listener, Viewer viewer)
        {    
            if (!isFullyLoaded(nextImage) || !isFullyLoaded(currentImage))
            {
                postmaster.post(new Updater(this, nextImage, nextPresentation, nextGraphic, currentImage, currentPresentation, currentGraphicAnnotation, currentGraphic, listener, viewer), 500);
            }
            else
            {
                base.propagateContour(nextImage, nextPresentation, nextGraphic, currentImage, currentPresentation, currentGraphicAnnotation, currentGraphic, listener, viewer);
            }            
        }

        /// <summary>
        /// The viewer comes from the graphic's entry, and its first data view is tested rather than
        /// selectedDataView; in lock-step mode it scrolls to the stored target only when one was
        /// found, otherwise it does nothing.
        /// </summary>
        override public void scrollToGraphic(DataSet graphic)
        {
            DataSet entry = (DataSet)graphic.getAspect((Context)contextAspect(), 800);
            Viewer viewer = (Viewer)entry.getAspect((Context)entry, 809);
            DataView view = ImageUtils.getFirstDataView(viewer);
            if (view != null && view is LockStepDataViewReflector) 
            {
                if (targetImage != null)
                {
                    LockStepDataViewReflector lockStepDataView = (LockStepDataViewReflector)view;
                    NetUtils.scrollToImage(lockStepDataView, targetViewId, targetImage);
                }
            }
            else
            {
                base.scrollToGraphic(graphic);
            }
        }

        /// <summary>
        /// Appends every propagated contour to the stored target image in the lock-step view,
        /// reached through the viewer of the first contour's overlay. Nothing happens when no
        /// target was found, the list is empty or the view is not lock-step, and there is no
        /// fallback to the base class here.
        /// </summary>
        override public void contoursPropagated(java.util.List propagatedContours)
        {
            if (targetImage != null)
            {
                if (propagatedContours.size() > 0)
                {
                    DataSet contour = (DataSet)propagatedContours.get(0);
                    DataSet overlay = (DataSet)contour.getAspect((Context)contextAspect(), 800);
                    Viewer viewer = (Viewer)overlay.getAspect((Context)overlay, 809);
                    DataView view = ImageUtils.getFirstDataView(viewer);
                    if (view != null && view is LockStepDataViewReflector) 
                    {
                        LockStepDataViewReflector lockStepView = (LockStepDataViewReflector)view;
                        DataNode targetGraphicAnnotation = lockStepView.image(new DataPoint(targetViewId));
                        ((DataSet)targetPresentation).beginUpdate();
                        NetUtils.appendGraphic(lockStepView, targetGraphicAnnotation, targetImage, contour);
                        for (int i = 1; i < propagatedContours.size(); i++)
                        {
                            contour = (DataSet)propagatedContours.get(i);
                            NetUtils.appendGraphic(lockStepView, targetGraphicAnnotation, targetImage, contour);
                        }
                        ((DataSet)targetPresentation).endUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Propagation is permitted for any graphic.
        /// </summary>
        override public bool allowPropagation(DataSet graphic)
        {
            return true;
        }

        /// <summary>
        /// An image with no cached codec counts as loaded. Otherwise the codec's length must be
        /// positive and equal to what is available: length 1000 with 400 available gives false, and
        /// length 0 also gives false.
        /// </summary>
        private bool isFullyLoaded(DataNode image)
        {
            bool isFullyLoaded;
            EncodedImage codec = (EncodedImage)cache.get((DataSet)image);
            if (codec == null)
            {
                isFullyLoaded = true;
            }
            else if (codec.length() > 0 && (codec.length() == codec.available()))
            {
                isFullyLoaded = true;
            }
            else
            {
                isFullyLoaded = false;
            }
            return isFullyLoaded;
        }

        public virtual Object MemberwiseClone() {
            return base.MemberwiseClone();
        }
        
        public override String ToString() {
            return base.ToString();
        }

        /// <summary>
        /// Holds every propagateContour argument plus the owning core, so the postmaster can replay
        /// the deferred call with the same values.
        /// </summary>
        private class Updater : java.lang.Runnable
        {            
            private DataNode targetImage;
            private DataNode targetPresentation;
            private DataSet targetGraphic;
            private DataNode currentImage;
            private DataNode currentPresentation;
            private DataSet currentGraphic;
            private DataSet currentGraphicAnnotation;            
            private ContourUtils.Listener listener;
            private Viewer viewer;

            private NetContourControlsCore me;

            public Updater(NetContourControlsCore me, DataNode nextImage, DataNode nextPresentation, DataSet nextGraphic, DataNode currentImage, DataNode currentPresentation, DataSet currentGraphicAnnotation, DataSet currentGraphic, ContourUtils.Listener listener, Viewer viewer)
            {
                this.me = me;
                targetImage = null;
                targetPresentation = null;
                targetGraphic = null;
                this.currentImage = null;
                this.currentPresentation = null;
                this.currentGraphic = null;
                this.currentGraphicAnnotation = null;
                this.listener = null;
                this.viewer = null;

                targetImage = nextImage;
                targetPresentation = nextPresentation;
                targetGraphic = nextGraphic;
                this.currentImage = currentImage;
                this.currentPresentation = currentPresentation;
                this.currentGraphicAnnotation = currentGraphicAnnotation;
                this.currentGraphic = currentGraphic;
                this.listener = listener;
                this.viewer = viewer;
            }

            public virtual void run()
            {
                // Calls the overridden method, so the load check runs again and may post another
                // Updater.
                me.propagateContour(targetImage, targetPresentation, targetGraphic, currentImage, currentPresentation, currentGraphicAnnotation, currentGraphic, listener, viewer);
            }

            public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            override public string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}

/*
 * Keeps one OverlayData aspect per overlay plane of a presentation and manages the overlay
 * updaters drawn onto that plane. Each updater covers one layer id and contour number and supplies
 * a bitplane. addOverlay links that bitplane into a chain that begins at the overlay plane's own
 * bitplane, so the plane shows the sum of all linked overlays. The static entry points find the
 * graphic layer and overlay plane, attach an OverlayData to the plane in aspect slot 1 if none is
 * there yet, and then hand the call to the instance methods. Instances are created only through
 * those paths or by getOverlayPlane, so each plane holds at most the one instance stored in its
 * aspect.
 */
namespace lornevia.application.mirror.imaging.utilities {
    
    
    /// <summary>
    /// <p>Title: OverlayData<p>
    /// <p>Description: Adds overlay support to an Image object<p>
    /// </summary>
    public class OverlayData {
        private lornevia.data.model.DataNode image;
        
        private lornevia.data.model.DataNode presentation;
        
        private lornevia.core.ContextAspectFactory factory;
        
        private lornevia.toolkit.imaging.ImagingConnection toolkit;
        
        private lornevia.data.model.DataSet overlayPlane;
        
        /// <summary>
        /// Updaters in the order they were added. Lookups scan the list for a matching layer id and
        /// contour number, and createOverlayPlaneUpdater adds a pair only when no match is found.
        /// </summary>
        private java.util.ArrayList overlayPlaneUpdaterList;
        
        private lornevia.toolkit.imaging.Bitplane overlayBitplane;
        
        /// <summary>
        /// The chain of bitplanes, from the plane's graphics bitplane up to the newest link. Each
        /// link except the last adds its modifier, the next link in the list, to its own source.
        /// </summary>
        private java.util.ArrayList bpList;
        
        private static readonly lornevia.data.model.Context definedContext = new OverlayContext();
        
        /// <summary>
        /// Drops the first character of the preference string and reads the rest as hexadecimal.
        /// For the default "#800088" this parses "800088" to 0x800088, which is 8388744.
        /// </summary>
        private static readonly int overlayColor = java.lang.Integer.parseInt(lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(OverlayData)), OVERLAYCOLOR_PREFERENCE, OVERLAYCOLOR_DEFAULT).Substring(1), 16);
        
        public const int OverlayDataAspect = 1;
        
        public const string OVERLAYCOLOR_PREFERENCE = "OverlayColor";
        
        public const string OVERLAYCOLOR_DEFAULT = "#800088";

        /// <summary>
        /// A single shared instance, so every aspect lookup and store in this class uses the same
        /// context key.
        /// </summary>
        public static lornevia.data.model.Context context() {
            return definedContext;
        }
        
        public OverlayData(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, lornevia.data.model.DataSet overlayPlane) {
            this.factory = factory;
            this.image = image;
            this.presentation = presentation;
            // The imaging connection is stored now so that addOverlay can create further bitplanes
            // later.
            this.toolkit = ((lornevia.toolkit.imaging.ImagingConnection)(factory.get("#Toolkit")));
            this.overlayPlane = overlayPlane;
            this.overlayPlaneUpdaterList = new java.util.ArrayList();
            this.bpList = new java.util.ArrayList();
            // The presentation is bound before the plane's aspects are read through the factory.
            factory.bind(presentation);
            // Seeds the chain with the overlay plane's own bitplane. addOverlay reads the last
            // element of bpList, so this keeps that read in range for the first overlay.
            lornevia.toolkit.imaging.Bitplane graphicsBitplane = ((lornevia.toolkit.imaging.Bitplane)(overlayPlane.aspects(factory).get(1074598152)));
            this.bpList.add(graphicsBitplane);
        }
        
        /// <summary>
        /// Can create an overlay updater if one doesn't exist.  Will return either a new OverlayPlaneUpdater or an
        /// existing one of the combination layer id/contour number
        /// </summary>
        /// <param name="layerId"> id of layer (and hence measure) for which this OverlayPlaneUpdater draws. </param>
        /// <param name="contourNumber"> contour to draw for this layer/measure </param>
        public virtual OverlayPlaneUpdater createOverlayPlaneUpdater(string layerId, int contourNumber, bool isVisible) {
            // Returns an existing updater, so repeated calls for one layer and contour never add a
            // duplicate.
            OverlayPlaneUpdater updater = this.getOverlayPlaneUpdater(layerId, contourNumber);
            if ((updater == null)) {
                updater = new OverlayPlaneUpdater(this.factory, this.image, this.presentation, layerId, contourNumber);
                this.overlayPlaneUpdaterList.add(updater);
                // A new updater is made visible before addOverlay runs, because getBitplane
                // returns null while it is hidden. The requested visibility is applied on the next
                // line.
                updater.setVisible(true);
                this.addOverlay(updater);
            }
            updater.setVisible(isVisible);
            return updater;
        }
        
        /// <summary>
        /// Uses a linear scan and returns the first match, or null when nothing matches, including
        /// when the list is empty.
        /// </summary>
        public virtual OverlayPlaneUpdater getOverlayPlaneUpdater(string layerId, int contourNumber) {
            OverlayPlaneUpdater updater = null;
            for (int i = 0; (i < this.overlayPlaneUpdaterList.size()); i++) {
                updater = ((OverlayPlaneUpdater)(this.overlayPlaneUpdaterList.get(i)));
                if (updater.matches(layerId, contourNumber)) {
                    return updater;
                }
            }
            return null;
        }

        /// <summary>
        /// Only looks the plane up (create is false), so this returns null when the presentation
        /// has no overlay plane. The OverlayData aspect is created if it is missing, but no updater
        /// is created.
        /// </summary>
        public static OverlayPlaneUpdater getOverlayPlaneUpdater(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, string layerId, int contourNumber) {
            lornevia.data.model.DataSet overlayPlane = getOverlayPlane(factory, image, presentation, false);
            if ((overlayPlane == null)) {
                return null;
            }
            OverlayData overlayData = ((OverlayData)(overlayPlane.getAspect(context(), 1)));
            if ((overlayData == null)) {
                overlayData = new OverlayData(factory, image, presentation, overlayPlane);
                overlayPlane.setAspect(context(), 1, overlayData);
            }
            return overlayData.getOverlayPlaneUpdater(layerId, contourNumber);
        }

        /// <summary>
        /// Example: after three overlays o1, o2 and o3, bpList holds [g, b1, b2]. g has source o1,
        /// modifier b1 and operation Add; b1 has source o2, modifier b2 and operation Add; b2 has
        /// source o3 and operation Copy.
        /// </summary>
        private void addOverlay(OverlayPlaneUpdater overlayPlaneUpdater) {
            lornevia.toolkit.imaging.Bitplane toAdd = overlayPlaneUpdater.getBitplane();
            // get bp on top of list
            lornevia.toolkit.imaging.Bitplane topBp = ((lornevia.toolkit.imaging.Bitplane)(this.bpList.get((this.bpList.size() - 1))));
            // A top link with no source is still empty, for example the seeded plane bitplane
            // before the first overlay. It takes the overlay directly with Copy, and no new link
            // is needed.
            if ((topBp.getSource() == null)) // bpTop unused; just connect on first
            {
                topBp.setSource(toAdd);
                topBp.setOperation(lornevia.toolkit.imaging.Bitplane.OperationType.Copy);
            }
            else {
                // create new bp and add
                lornevia.toolkit.imaging.Bitplane newUniqueBp = lornevia.toolkit.imaging.Bitplane.newInstance(this.toolkit);
                newUniqueBp.setSource(toAdd);
                topBp.setModifier(newUniqueBp);
                topBp.setOperation(lornevia.toolkit.imaging.Bitplane.OperationType.Add);
                topBp = newUniqueBp;
                this.bpList.add(topBp);
            }
        }

        /// <summary>
        /// Finds the link whose source is the overlay's bitplane, compared by reference, and closes
        /// the gap it leaves. Only the first match is handled before returning.
        /// </summary>
        private void removeOverlay(OverlayPlaneUpdater overlayPlaneUpdater) {
            lornevia.toolkit.imaging.Bitplane toRemove = overlayPlaneUpdater.getBitplane();
            for (int i = 0; (i < this.bpList.size()); i++) {
                // find the bitplane corresponding to our overlay
                lornevia.toolkit.imaging.Bitplane currBp = ((lornevia.toolkit.imaging.Bitplane)(this.bpList.get(i)));
                if (((object)(currBp.getSource()) == (object)(toRemove))) {
                    // remove this overlay from the bitplane 'toolbox'
                    lornevia.toolkit.imaging.Bitplane nextBp = ((lornevia.toolkit.imaging.Bitplane)(currBp.getModifier()));
                    // The matching link is the end of the chain. The link below it becomes the new
                    // end with Copy, and the matching link leaves bpList. At index 0 the seeded
                    // plane bitplane stays in the list and only loses its source.
                    if ((nextBp == null)) {
                        // this overlay is 'hanging off the top'
                        if ((i > 0)) {
                            // not the first bit plane on the list
                            lornevia.toolkit.imaging.Bitplane top2Bp = ((lornevia.toolkit.imaging.Bitplane)(this.bpList.get((i - 1))));
                            top2Bp.setModifier(null);
                            top2Bp.setOperation(lornevia.toolkit.imaging.Bitplane.OperationType.Copy);
                            // so remove it from the bplist
                            this.bpList.remove(currBp);
                        }
                        // disconnect the overlay
                        currBp.setSource(null);
                    }
                    else {
                        // For a middle link, the next link's source and modifier are pulled down
                        // into this one. The next link is then emptied and removed from bpList
                        // instead of this one.
                        currBp.setSource(nextBp.getSource());
                        currBp.setModifier(((lornevia.toolkit.imaging.Bitplane)(nextBp.getModifier())));
                        nextBp.setSource(null);
                        nextBp.setModifier(null);
                        // remove from bpList
                        this.bpList.remove(nextBp);
                    }
                    return; // alldone
                }
            }
        }

        /// <summary>
        /// Rebuilds the pipeline of every updater for the layer, whatever its contour number.
        /// Updater.update does nothing for hidden updaters.
        /// </summary>
        private void updateExistingOverlays(string layerId) {
            for (int i = 0; (i < this.overlayPlaneUpdaterList.size()); i++) {
                OverlayPlaneUpdater updater = ((OverlayPlaneUpdater)(this.overlayPlaneUpdaterList.get(i)));
                if (updater.getLayerId().Equals(layerId)) {
                    updater.update();
                }
            }
        }

        /// <summary>
        /// A newly created updater already has a fresh pipeline, so only an existing one is
        /// rebuilt. In both cases the level is applied afterwards.
        /// </summary>
        private void update(string layerId, int contourNumber, int level) {
            OverlayPlaneUpdater updater = this.getOverlayPlaneUpdater(layerId, contourNumber);
            if ((updater == null)) {
                updater = this.createOverlayPlaneUpdater(layerId, contourNumber, true);
            }
            else {
                updater.update();
            }
            updater.setLevel(level);
        }

        public virtual void createOverlayPlaneUpdaters(string layerId, bool isVisible, int level) {
            // Walks the items under tag 7340033 whose string at tag 7340034 equals layerId and
            // that have at least one entry under tag 7340041. Only the first such entry is
            // checked.
            for (int i = 0; (i < this.presentation.sizeOf(7340033, 0)); i++) {
                lornevia.data.model.DataSet layer = this.presentation.getDataSetAt(7340033, i);
                if ((layer.getStringAt(7340034, 0, "").Equals(layerId) && (layer.sizeOf(7340041, 0) > 0))) {
                    lornevia.data.model.DataSet volume = layer.getDataSetAt(7340041, 0);
                    if (ContourUtils.isContour(layer, volume)) {
                        // it's not a true contour unless it has segments and is closed
                        int contourNumber = ContourUtils.getContourNumber(volume);
                        OverlayPlaneUpdater updater = this.getOverlayPlaneUpdater(layerId, contourNumber);
                        if ((updater == null)) {
                            updater = this.createOverlayPlaneUpdater(layerId, contourNumber, isVisible);
                        }
                        else {
                            updater.setVisible(isVisible);
                        }
                        updater.setLevel(level);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the level to every updater of the layer, whatever its contour number.
        /// </summary>
        public virtual void setLevel(string layerId, int level) {
            for (int i = 0; (i < this.overlayPlaneUpdaterList.size()); i++) {
                OverlayPlaneUpdater updater = ((OverlayPlaneUpdater)(this.overlayPlaneUpdaterList.get(i)));
                if (updater.getLayerId().Equals(layerId)) {
                    updater.setLevel(level);
                }
            }
        }

        public static void update(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, string layerId, int contourNumber) {
            // find the right measure layer
            lornevia.data.model.DataSet layer = getGraphicLayer(presentation, layerId);
            // Returns without effect if the graphic layer is missing, has no value at tag
            // 1695094789, or has a zero at tag 1695094790. When that tag is absent, the default of
            // 1 lets the call go on.
            if (((layer == null) || !(layer.contains(1695094789)) || (layer.getIntAt(1695094790, 0, 1) == 0))) {
                return;
            }
            // Looks the plane up without creating it, so nothing is drawn until an overlay plane
            // exists.
            lornevia.data.model.DataSet overlayPlane = getOverlayPlane(factory, image, presentation, false);
            if ((overlayPlane == null)) {
                return;
            }
            int level = layer.getIntAt(1695094789, 0);
            // get or create the overlay data aspect
            OverlayData overlayData = ((OverlayData)(overlayPlane.getAspect(context(), 1)));
            if ((overlayData == null)) {
                overlayData = new OverlayData(factory, image, presentation, overlayPlane);
                overlayPlane.setAspect(context(), 1, overlayData);
            }
            overlayData.update(layerId, contourNumber, level);
        }

        /// <summary>
        /// Uses the same layer checks and the same plane lookup as update, but only rebuilds
        /// existing updaters and never creates one.
        /// </summary>
        public static void updateExistingOverlays(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, string layerId) {
            // find the right measure layer
            lornevia.data.model.DataSet layer = getGraphicLayer(presentation, layerId);
            if (((layer == null) || !(layer.contains(1695094789)) || (layer.getIntAt(1695094790, 0, 1) == 0))) {
                return;
            }
            lornevia.data.model.DataSet overlayPlane = getOverlayPlane(factory, image, presentation, false);
            if ((overlayPlane == null)) {
                return;
            }
            // get or create the overlayData aspect
            OverlayData overlayData = ((OverlayData)(overlayPlane.getAspect(context(), 1)));
            if ((overlayData == null)) {
                overlayData = new OverlayData(factory, image, presentation, overlayPlane);
                overlayPlane.setAspect(context(), 1, overlayData);
            }
            overlayData.updateExistingOverlays(layerId);
        }

        /// <summary>
        /// Returns the first item under tag 7340128 whose string at tag 7340034 equals layerId, or
        /// null if none does. A missing id string reads as "" and is compared as that.
        /// </summary>
        private static lornevia.data.model.DataSet getGraphicLayer(lornevia.data.model.DataNode presentation, string layerId) {
            for (int i = 0; (i < presentation.sizeOf(7340128, 0)); i++) {
                lornevia.data.model.DataSet layer = presentation.getDataSetAt(7340128, i);
                // graphic layer
                if (layer.getStringAt(7340034, 0, "").Equals(layerId)) {
                    return layer;
                }
            }
            return null;
        }

        /// <summary>
        /// With create set to false this only searches, and may return null. With create set to
        /// true a plane is always returned.
        /// </summary>
        public static lornevia.data.model.DataSet getOverlayPlane(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, bool create) {
            // search overlay planes for one with our aspect
            lornevia.data.model.DataSet overlayPlane = null;
            // The loop stops at the first plane that carries this aspect. If none carries it,
            // overlayPlane stays null.
            for (int i = 0; (i < presentation.sizeOf(536940645, 0)); i++) {
                lornevia.data.model.DataSet candidate = presentation.getDataSetAt(536940645, i);
                if (candidate.aspects(context()).contains(1)) {
                    overlayPlane = candidate;
                    break;
                }
            }
            if (((overlayPlane == null) && (create == true))) {
                // create a new overlay plane
                overlayPlane = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.OverlayPlane);
                // A new plane gets the preference color and "Y" at its two tags. It is added to
                // the presentation, and its OverlayData is stored in aspect slot 1 at once so that
                // later searches find it.
                overlayPlane.setAt(537350209, 0, OverlayData.overlayColor);
                overlayPlane.setAt(537350208, 0, "Y");
                presentation.add(536940645, overlayPlane);
                OverlayData overlayData = new OverlayData(factory, image, presentation, overlayPlane);
                overlayPlane.setAspect(context(), 1, overlayData);
            }
            return overlayPlane;
        }
        
        /// <summary>
        /// Carries no state; its single instance is used as the key for this class's aspects.
        /// </summary>
        public class OverlayContext : lornevia.data.model.Context {
            public OverlayContext() {
            }
        }
	}
}

/*
 * Builds and tears down a small imaging pipeline for one layer id and contour number of a
 * presentation. The image raster feeds a threshold whose profile is a pixel value transformer set
 * to the current level. That threshold is intersected with the layer's graphics bitplane from
 * VolumeRECISTMeasure. The pipeline exists only while the updater is visible: setVisible creates
 * or destroys it, update rebuilds it, and setLevel changes the level in place. OverlayData links
 * getBitplane's result into its overlay chain. That result is the same intersect bitplane across
 * rebuilds, so the chain needs no relinking.
 */
namespace lornevia.application.mirror.imaging.utilities {
    using System;
    
    
    /// <summary>
    /// <p>Title: OverlayPlaneUpdater<p>
    /// <p>Description: Draws a graphics layer &amp; level onto an existing overlay plane<p>
    /// </summary>
    public class OverlayPlaneUpdater {
        private lornevia.data.model.DataNode image;
        
        private lornevia.data.model.DataNode presentation;
        
        private string layerId;
        
        private int contourNumber;
        
        private lornevia.core.ContextAspectFactory factory;
        
        private lornevia.toolkit.imaging.ImagingConnection toolkit;
        
        private lornevia.toolkit.imaging.PixelValueTransformer pvx;
        
        private lornevia.toolkit.imaging.Threshold2 thr;
        
        private lornevia.toolkit.imaging.Bitplane graphicsBitplane;
        
        private lornevia.toolkit.imaging.Bitplane intersectBitplane;
        
        private java.util.ArrayList bpIncludeROIList;
        
        private java.util.ArrayList bpExcludeROIList;
        
        private bool isVisible;
        
        /// <summary>
        /// -1 means no level has been set yet. createPipeline applies only levels above zero.
        /// </summary>
        private int level;
        
        public OverlayPlaneUpdater(lornevia.core.ContextAspectFactory factory, lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, string layerId, int contourNumber) {
            this.factory = factory;
            this.image = image;
            this.presentation = presentation;
            this.layerId = layerId;
            this.contourNumber = contourNumber;
            this.toolkit = ((lornevia.toolkit.imaging.ImagingConnection)(factory.get("#Toolkit")));
            // Starting hidden means no pipeline exists until setVisible(true) runs, and thr and
            // pvx stay null until then.
            this.isVisible = false;
            this.level = -1;// dummy value
        }
        
        /// <summary>
        /// Only a change of state does anything. Hiding destroys the pipeline and showing builds
        /// it, so destroyPipeline never runs before createPipeline.
        /// </summary>
        public virtual void setVisible(bool visible) {
            if ((this.isVisible != visible)) {
                if (this.isVisible) {
                    this.destroyPipeline();
                }
                else {
                    this.createPipeline();
                }
                this.isVisible = visible;
            }
        }
        
        /// <summary>
        /// A hidden updater is skipped, because it has no pipeline to rebuild. Its next
        /// createPipeline reads the current data anyway.
        /// </summary>
        public virtual void update() {
            if (this.isVisible) {
                this.destroyPipeline();
                this.createPipeline();
            }
        }
        
        public virtual void createPipeline() {
            this.factory.bind(this.presentation);
            this.factory.bind(this.image);
            // Created once and kept through destroyPipeline, so the object already linked into
            // OverlayData's chain stays valid after every rebuild.
            if ((this.intersectBitplane == null)) {
                this.intersectBitplane = lornevia.toolkit.imaging.Bitplane.newInstance(this.toolkit);
            }
            this.thr = lornevia.toolkit.imaging.Threshold2.newInstance(this.toolkit);
            this.pvx = lornevia.toolkit.imaging.PixelValueTransformer.newInstance(this.toolkit);
            this.bpIncludeROIList = new java.util.ArrayList();
            this.bpExcludeROIList = new java.util.ArrayList();
            // The include and exclude lists are filled by this call and kept, so that
            // destroyPipeline can disconnect the same bitplanes.
            this.graphicsBitplane = VolumeRECISTMeasure.getBitplane(this.factory, this.presentation, this.layerId, this.contourNumber, this.bpIncludeROIList, this.bpExcludeROIList);
            lornevia.toolkit.imaging.Raster raster = ((lornevia.toolkit.imaging.Raster)(this.image.aspects(this.factory).get(1074598148)));
            this.thr.setInput(raster);
            this.thr.setProfile(this.pvx);
            this.intersectBitplane.setIncrementalMode(lornevia.toolkit.imaging.Bitplane.Mode.Static);
            if ((this.graphicsBitplane != null)) {
                this.intersectBitplane.setSource(this.thr);
                this.intersectBitplane.setModifier(this.graphicsBitplane);
                this.intersectBitplane.setOperation(lornevia.toolkit.imaging.Bitplane.OperationType.Intersect);
            }
            else {
                // With no graphics bitplane the intersect bitplane is cleared instead of being
                // wired, so the overlay shows nothing for this contour.
                this.intersectBitplane.clear();
            }
            // Reapplies a level stored by setLevel while the updater was hidden, or one kept from
            // before a rebuild.
            if ((this.level > 0)) {
                this.pvx.set(this.level, 0);
            }
        }
        
        /// <summary>
        /// The level is always stored, but pvx is touched only while visible, because pvx is null
        /// otherwise.
        /// </summary>
        public virtual void setLevel(int level) {
            this.level = level;
            if (this.isVisible) {
                this.pvx.set(level, 0);
            }
        }
        
        /// <summary>
        /// Requires a built pipeline, because thr is dereferenced. Only the intersect bitplane
        /// object survives for reuse.
        /// </summary>
        public virtual void destroyPipeline() {
            this.intersectBitplane.setSource(null);
            this.intersectBitplane.setModifier(null);
            VolumeRECISTMeasure.disconnectBitplanes(this.bpIncludeROIList);
            this.bpIncludeROIList = null;
            VolumeRECISTMeasure.disconnectBitplanes(this.bpExcludeROIList);
            this.bpExcludeROIList = null;
            this.thr.setInput(null);
            this.thr.setProfile(null);
            this.thr = null;
            this.pvx = null;
        }

        public virtual bool matches(string layerId, int contourNumber) {
            return ((this.layerId.Equals(layerId) && (this.contourNumber == contourNumber)));
        }

        /// <summary>
        /// Returns null while the updater is hidden.
        /// </summary>
        public virtual lornevia.toolkit.imaging.Bitplane getBitplane() {
            if ((this.isVisible == false)) {
                return null;
            }
            return this.intersectBitplane;
        }

        public virtual lornevia.toolkit.imaging.Bitplane getGraphicsBitplane() {
            if ((this.isVisible == false)) {
                return null;
            }
            return this.graphicsBitplane;
        }

        public virtual bool getVisible() {
            return this.isVisible;
        }

        public virtual string getLayerId() {
            return new string(this.layerId.ToCharArray());
        }

        public virtual int getContourNumber() {
            return this.contourNumber;
        }
    }
}

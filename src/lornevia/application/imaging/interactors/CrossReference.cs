/*
 * Lets the user drag graphics drawn on an image to move, turn or thicken the reference plane and
 * geometry those graphics are linked to. solicit probes around the pointer within a pixel
 * tolerance, keeps only hits that lead to a usable reference image, sets or removes a cursor entry
 * and returns the first candidate when hits remain. action then runs a #start, #continue, #stop
 * sequence. #start fills three parallel lists of reference images, planes and geometries and sets
 * the image transform, each #continue changes every collected plane or geometry by the pointer
 * step since ptLast, and #stop clears every list. Because this state is shared across calls,
 * #continue depends on an earlier #start.
 */
namespace lornevia.application.imaging.interactors {
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.viewer.events;
    using lornevia.toolkit.utility;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using com.ms.vjsharp.util;
    
    
    /// <summary>
    /// Interactor whose mode strings are "shift", "rotation", "thickness" and "cursor". graphicHits
    /// must already be filled, by solicit or setGraphics, before action receives #start.
    /// </summary>
    public class CrossReference : KernelInteractor {
        
        /// <summary>
        ///** radius of the pixel tolerance to the mouse pointer for the probe */
        /// </summary>
        private int tolerance;
        
        /// <summary>
        /// The imaging context, bound as #ImagingContext.
        /// </summary>
        private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        
        /// <summary>
        /// Reference graphics found under the pointer. initAction walks this list, activateGraphic
        /// highlights its entries, and stopInteraction empties it.
        /// </summary>
        [JavaFlags(0)]
        public java.util.ArrayList graphicHits;
        
        /// <summary>
        /// Parallel to refPlanes and refGeometries: initAction adds to all three together or to
        /// none, so index i in each list comes from the same graphic.
        /// </summary>
        [JavaFlags(0)]
        public java.util.ArrayList refImages;
        
        /// <summary>
        /// Planes that doRotation and doShift change in place.
        /// </summary>
        [JavaFlags(0)]
        public java.util.ArrayList refPlanes;
        
        /// <summary>
        /// Geometries that doThickness reads and rewrites, paired by index with refPlanes.
        /// </summary>
        [JavaFlags(0)]
        public java.util.ArrayList refGeometries;
        
        /// <summary>
        /// Cell coordinates of the last point at which a change was applied; every step is measured
        /// from here.
        /// </summary>
        [JavaFlags(0)]
        public java.awt.Point ptLast;
        
        /// <summary>
        /// Set from the current image by updateBaseImageInfo. It converts between image and patient
        /// coordinates and supplies the image row, column and normal vectors.
        /// </summary>
        [JavaFlags(0)]
        public lornevia.imaging.ImageTransform transform;
        
        /// <summary>
        /// closeEnough treats differences up to this value as equal.
        /// </summary>
        private const double epsilon = 0.0001;
        
        public CrossReference() {
            // Probe radius in pixels around the pointer.
            this.tolerance = 5;
            this.graphicHits = new java.util.ArrayList(0);
            this.refImages = new java.util.ArrayList(0);
            this.refPlanes = new java.util.ArrayList(0);
            this.refGeometries = new java.util.ArrayList(0);
            this.ptLast = new java.awt.Point();
            this.transform = new lornevia.imaging.ImageTransform();
        }
        
        /// <summary>
        ///** INTERFACE Implementation */
        /// </summary>
        [JavaFlags(4)]
        public override string solicit(string[] candidates) {
            // With no candidates there is nothing to return, so the model is not examined.
            if (
                (candidates == null) || 
                (candidates.Length == 0)) {
                return null;
            }
            // Finds the cursor mode entry in the model. Without it the cursor cannot be updated,
            // so no candidate is returned.
            lornevia.data.model.DataEntity[] list = this.getModel().select(".//interactor:mode//interactor:Mode[config:name=\'cursor\']");
            if (
                (list == null) || 
                (list.Length == 0)) {
                return null;
            }
            string result = null;
            MouseEvent mouse_event = ((MouseEvent)(this.getEvent()));
            // Probes the cell at the pointer with the tolerant policy, then reduces the hits to
            // distinct reference graphics that have a usable reference image.
            this.graphicHits = this.getInteractionGraphics(mouse_event.cell().probe((DataSet)null, new java.awt.Point(mouse_event.getCellX(), mouse_event.getCellY()), lornevia.imaging.viewer.Viewer.Cell.ProbePolicy.Tolerant, this.tolerance));
            // No usable hit removes the cursor value. Otherwise the cursor is set to
            // "cursor.GraphicMove" and the first candidate is returned.
            if (
                (this.graphicHits == null) || 
                (this.graphicHits.size() == 0)) {
                ((DataSet)(list[0])).remove(1074221988);
            }
            else {
                ((DataSet)(list[0])).setAt(1074221988, 0, "cursor.GraphicMove");
                result = candidates[0];
            }
            return result;
        }
        
        /// <summary>
        ///** <b>INTERFACE:</b> Action handling for this <code>Component</code> */
        /// </summary>
        [JavaFlags(4)]
        public override bool action(string mode, string phase) {
            // The cursor mode is handled entirely in solicit, so action does nothing for it.
            if (StringImpl.equals(mode, "cursor")) {
                return false;
            }
            MouseEvent mouse_event = ((MouseEvent)(this.getEvent()));
            java.awt.Point ptCurrent = new java.awt.Point(mouse_event.getCellX(), mouse_event.getCellY());
            // The order of #start matters: initAction and activateGraphic work on graphicHits,
            // ptLast becomes the base for the first step, and updateBaseImageInfo must set the
            // transform before any do* method converts coordinates.
            if (StringImpl.equalsIgnoreCase(phase, "#start")) {
                this.initAction(mode);
                this.activateGraphic(true);
                this.ptLast = ptCurrent;
                this.updateBaseImageInfo();
                lornevia.application.imaging.utilities.MeasureUtils.cleanupPixelValueOutput(this.presentation());
            }
            else {
                // Both continue phases reach the same handlers; only shift distinguishes them,
                // running unconstrained for "#continue.unconstrained".
                if (StringImpl.equalsIgnoreCase(phase, "#continue") || 
                        StringImpl.equalsIgnoreCase(phase, "#continue.unconstrained")) {
                    bool bUpdate = false;
                    if (StringImpl.equalsIgnoreCase(mode, "shift")) {
                        if (StringImpl.equalsIgnoreCase(phase, "#continue.unconstrained")) {
                            bUpdate = this.doShift(ptCurrent, mouse_event.cell(), false);
                        }
                        else {
                            bUpdate = this.doShift(ptCurrent, mouse_event.cell(), true);
                        }
                    }
                    else {
                        if (StringImpl.equalsIgnoreCase(mode, "rotation")) {
                            bUpdate = this.doRotation(ptCurrent, mouse_event.cell());
                        }
                        else {
                            if (StringImpl.equalsIgnoreCase(mode, "thickness")) {
                                bUpdate = this.doThickness(ptCurrent, mouse_event.cell());
                            }
                        }
                    }
                    // ptLast moves only when a change was applied. Movements within epsilon, or
                    // shifts rejected near the edge, are therefore measured again from the old
                    // point on the next event.
                    if (bUpdate) {
                        this.preDrawLine();
                        this.ptLast = ptCurrent;
                    }
                }
                else {
                    if (StringImpl.equalsIgnoreCase(phase, "#stop")) {
                        this.stopInteraction();
                    }
                }
            }
            // Always returns false, whichever phase ran.
            return false;
        }
        
        /// <summary>
        /// Highlighting is reset before graphicHits is cleared, because activateGraphic iterates
        /// that list; clearing it first would leave the graphics highlighted.
        /// </summary>
        private void stopInteraction() {
            this.activateGraphic(false);
            this.graphicHits.clear();
            this.refImages.clear();
            this.refPlanes.clear();
            this.refGeometries.clear();
        }
        
        /// <summary>
        /// Walks two levels up the parent chain, from graphic to series. Returns element 0 of the
        /// series' aspects when that collection reports containing 0; otherwise returns null.
        /// </summary>
        private DataSet getReferenceImage(DataSet graphic) {
            DataSet refImage = null;
            ImagingContext context = ((ImagingContext)(ContextBroker.bindToObject("#ImagingContext")));
            DataSet refSeries = this.getParentDataSet(context, this.getParentDataSet(context, graphic));
            if (
                (refSeries != null) && 
                refSeries.aspects(context).contains(0)) {
                refImage = ((DataSet)(refSeries.aspects(context).get(0)));
            }
            return refImage;
        }
        
        /// <summary>
        /// Returns the first child in the parent's 7340041 list that lacks entry 536940624. Returns
        /// null when there is no parent or no child qualifies.
        /// </summary>
        private DataSet getReferenceGraphic(DataSet graphicOrTextOrMarker) {
            ImagingContext context = ((ImagingContext)(ContextBroker.bindToObject("#ImagingContext")));
            DataSet parentDataSet = this.getParentDataSet(context, graphicOrTextOrMarker);
            if (parentDataSet != null) {
                DataSet[] children = ((DataSet[])(parentDataSet.get(7340041).toArray()));
                for (int i = 0; (i < children.Length); i++) {
                    if (!children[i].contains(536940624)) {
                        return children[i];
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Only the first parent is used. Returns null when the child has no bound aspect or no
        /// parents.
        /// </summary>
        private DataSet getParentDataSet(ImagingContext context, DataSet child) {
            ImagingAspect aspect = ((ImagingAspect)(context.bind(child)));
            if (aspect == null) {
                return null;
            }
            ImagingAspect[] parents = aspect.getParents();
            if (parents.Length > 0) {
                return parents[0].host();
            }
            return null;
        }
        
        /// <summary>
        /// get the reference graphic list for a given graphic list
        ///  * used during starting interaction to collect all affected
        ///  * reference images (planes & geometries).
        ///  * Also removes graphics which don't have reference images.
        /// </summary>
        [JavaFlags(4)]
        public virtual java.util.ArrayList getInteractionGraphics(DataSet[] graphicHits) {
            // Returns an empty list, never null, for null or empty input.
            java.util.ArrayList result = new java.util.ArrayList(0);
            if (
                (graphicHits == null) || 
                (graphicHits.Length == 0)) {
                return result;
            }
            for (int iitem = 0; (iitem < graphicHits.Length); iitem++) {
                DataSet refImage = this.getReferenceImage(graphicHits[iitem]);
                // Hits with no reference image, or whose image contains entry 1074222626, are
                // dropped.
                if (
                    (refImage == null) || 
                        refImage.contains(1074222626)) {
                    continue;
                }
                DataSet refGraphic = this.getReferenceGraphic(graphicHits[iitem]);
                // Several hits under the same parent resolve to one reference graphic, which is
                // added once. For example, three hits sharing a parent yield a single entry.
                if (result.contains(refGraphic)) {
                    continue;
                }
                result.add(refGraphic);
            }
            return result;
        }
        
        /// <summary>
        ///* A graphic having a shifting projection was selected. Corresponding
        ///* reference image and reference surface geometry will also be modified accordingly.
        ///* This manipulation behaves a bit differently than the others:
        ///* It's one call modifing all reference geometry (think linking)
        ///* while the others only do it for a single graphic.
        ///* Therefore this manipulation does not recieve a list of graphic.
        ///*
        ///* The interuption proc is building up the list of reference things
        ///* and calls from those.
        /// </summary>
        [JavaFlags(4)]
        public virtual void initAction(string mode) {
            // A graphic lacking an image, base plane or geometry is skipped whole, which keeps the
            // three lists equal in length.
            for (int i = 0; (i < this.graphicHits.size()); i++) {
                DataSet refImage = this.getReferenceImage(((DataSet)(this.graphicHits.get(i))));
                if (refImage == null) {
                    continue;
                }
                DataSet refPlane = lornevia.application.data.utilities.Render3dModel.getBasePlane(refImage);
                if (refPlane == null) {
                    continue;
                }
                DataSet refSurface = lornevia.application.data.utilities.Render3dModel.getGeometry(refImage);
                if (refSurface == null) {
                    continue;
                }
                // These lists are not cleared here; stopInteraction empties them at #stop.
                this.refImages.add(refImage);
                this.refPlanes.add(refPlane);
                this.refGeometries.add(refSurface);
            }
        }
        
        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        [JavaFlags(4)]
        public virtual java.util.ArrayList graphics() {
            return this.graphicHits;
        }
        
        /// <summary>
        /// Replaces the list that initAction and the highlighting will use.
        /// </summary>
        [JavaFlags(4)]
        public virtual void setGraphics(java.util.ArrayList graphics) {
            this.graphicHits = graphics;
        }
        
        /// <summary>
        /// Rotates each plane's two direction vectors, using the angle the pointer sweeps around
        /// the plane's base point in image coordinates.
        /// </summary>
        private bool doRotation(java.awt.Point ptCurrent, lornevia.imaging.viewer.Viewer.Cell cell) {
            java.awt.geom.Point2D ptLast = cell.cellToImage(this.ptLast);
            java.awt.geom.Point2D ptCurr = cell.cellToImage(ptCurrent);
            // No real movement leaves the planes unchanged and returns false, so ptLast stays
            // where it was.
            if (
                closeEnough(ptLast.getX(), ptCurr.getX()) && 
                    closeEnough(ptLast.getY(), ptCurr.getY())) {
                return false;
            }
            for (int i = 0; (i < this.refPlanes.size()); i++) {
                DataSet refPlane = ((DataSet)(this.refPlanes.get(i)));
                Vector ptBasePlane = new Vector(((double[])(refPlane.get(537350422).toArray())));
                // The plane origin is taken into image space so that it shares coordinates with
                // the pointer points.
                ptBasePlane = this.patientToImage(ptBasePlane, true);
                Vector a = new Vector((ptLast.getX() - ptBasePlane.x()), (ptLast.getY() - ptBasePlane.y()));
                Vector b = new Vector((ptCurr.getX() - ptBasePlane.x()), (ptCurr.getY() - ptBasePlane.y()));
                // A pointer exactly on the origin has no direction to normalize, so that plane is
                // skipped.
                if (
                    closeEnough(a.x(), 0.0) && 
                        closeEnough(a.y(), 0.0)) {
                    continue;
                }
                if (
                    closeEnough(b.x(), 0.0) && 
                        closeEnough(b.y(), 0.0)) {
                    continue;
                }
                a.normalize();
                b.normalize();
                double scalar = a.scalarproduct(b);
                Vector prod = a.vectorproduct(b);
                // The angle in degrees (57.29577951308232 is 180/π) is the atan of cross z over
                // dot. Example: a=(1,0), b=(0.8,0.6) gives atan(0.6/0.8)=36.87°. The sign follows
                // the turn direction, and atan limits each step to between -90° and 90°.
                double angle = (57.29577951308232 * java.lang.Math.atan((prod.z() / scalar)));
                // Builds a matrix from the image normal and the angle, then applies it to both
                // stored direction vectors.
                Matrix matrix = new Matrix(this.transform.imageNormal(), angle);
                Vector a1 = new Vector(((double[])(refPlane.get(537350423).toArray())));
                Vector b1 = new Vector(((double[])(refPlane.get(537350424).toArray())));
                Vector a2 = Vector.multiply(matrix, a1);
                Vector b2 = Vector.multiply(matrix, b1);
                // Renormalized so that rounding does not change their length over many steps.
                a2.normalize();
                b2.normalize();
                // Both vectors are written between beginUpdate and endUpdate as one update.
                refPlane.beginUpdate();
                refPlane.set(537350423, Vector.toArray(a2));
                refPlane.set(537350424, Vector.toArray(b2));
                refPlane.endUpdate();
            }
            return true;
        }
        
        /// <summary>
        /// Moves every plane origin by the pointer step in patient space. When constrained, the
        /// step is reduced to its part along the plane's vector as seen in the view.
        /// </summary>
        private bool doShift(java.awt.Point ptCurrent, lornevia.imaging.viewer.Viewer.Cell cell, bool constrained) {
            int w = cell.getSize().width;
            int h = cell.getSize().height;
            // Points within 5 px of the cell border are ignored. For example, with a width of 200
            // only x from 5 to 195 is accepted.
            if (
                ((ptCurrent.x < 5) || 
                    (ptCurrent.y < 5)) || 
                    ((ptCurrent.x > (w - 5)) || 
                        (ptCurrent.y > (h - 5)))) {
                return false;
            }
            java.awt.geom.Point2D ptLast = cell.cellToImage(this.ptLast);
            java.awt.geom.Point2D ptCurr = cell.cellToImage(ptCurrent);
            if (
                closeEnough(ptLast.getX(), ptCurr.getX()) && 
                    closeEnough(ptLast.getY(), ptCurr.getY())) {
                return false;
            }
            // Both points are converted to patient space, so diffVec is the step in patient
            // coordinates.
            Vector ptLastW = this.imageToPatient(ptLast, true);
            Vector ptCurrW = this.imageToPatient(ptCurr, true);
            Vector diffVec = ptCurrW.subtract(ptLastW);
            for (int i = 0; (i < this.refPlanes.size()); i++) {
                DataSet refPlane = ((DataSet)(this.refPlanes.get(i)));
                // Copied per plane so that every plane starts from the full step.
                Vector curDiff = new Vector(diffVec);
                if (constrained) {
                    Vector rowOfRefPlaneInPatSpace = new Vector(((double[])(refPlane.get(537350423).toArray())));
                    // Keeps only the image row and column components of the plane's 537350423
                    // vector, which is its projection onto the viewed image plane.
                    rowOfRefPlaneInPatSpace = this.transform.imageRow().scale(rowOfRefPlaneInPatSpace.scalarproduct(this.transform.imageRow())).add(this.transform.imageColumn().scale(rowOfRefPlaneInPatSpace.scalarproduct(this.transform.imageColumn())));
                    // When the row stands perpendicular to the view there is no visible direction
                    // to move along; that plane is then left in place while the other planes
                    // in the list still take the step.
                    if (rowOfRefPlaneInPatSpace.isZero()) {
                        continue;
                    }
                    rowOfRefPlaneInPatSpace.normalize();
                    // Step reduced to its component along that direction. For example, direction
                    // (1,0,0) and step (3,4,0) give (3,0,0).
                    curDiff = rowOfRefPlaneInPatSpace.scale(diffVec.scalarproduct(rowOfRefPlaneInPatSpace));
                }
                Vector pos = new Vector(((double[])(refPlane.get(537350422).toArray())));
                pos = pos.add(curDiff);
                refPlane.set(537350422, Vector.toArray(pos));
            }
            return true;
        }
        
        /// <summary>
        /// Rewrites each geometry's 537350407 value from how the pointer's signed distance to the
        /// plane changes along the plane's 537350423 vector.
        /// </summary>
        private bool doThickness(java.awt.Point ptCurrent, lornevia.imaging.viewer.Viewer.Cell cell) {
            java.awt.geom.Point2D ptLast = cell.cellToImage(this.ptLast);
            java.awt.geom.Point2D ptCurr = cell.cellToImage(ptCurrent);
            if (
                closeEnough(ptLast.getX(), ptCurr.getX()) && 
                    closeEnough(ptLast.getY(), ptCurr.getY())) {
                return false;
            }
            Vector ptStartW = this.imageToPatient(ptLast, true);
            Vector ptMidW = this.imageToPatient(ptCurr, true);
            for (int i = 0; (i < this.refPlanes.size()); i++) {
                DataSet refPlane = ((DataSet)(this.refPlanes.get(i)));
                DataSet refGeometry = ((DataSet)(this.refGeometries.get(i)));
                Vector planePos = new Vector(((double[])(refPlane.get(537350422).toArray())));
                Vector planeNormal = new Vector(((double[])(refPlane.get(537350423).toArray())));
                planeNormal.normalize();
                Vector projStart = ptStartW.subtract(planePos);
                Vector projMid = ptMidW.subtract(planePos);
                double startOffset = projStart.scalarproduct(planeNormal);
                double midOffset = projMid.scalarproduct(planeNormal);
                double curThickness = 0.0;
                // When the pointer crosses the plane, the thickness becomes twice the new
                // distance. For example, a start of -2 and a current of 3 give 6. A current offset
                // of exactly 0 falls to the else branch.
                if ((
                        (midOffset > 0.0) && 
                        (startOffset < 0.0)) || 
                        ((midOffset < 0.0) && 
                            (startOffset > 0.0))) {
                    curThickness = (2.0 * java.lang.Math.abs(midOffset));
                }
                else {
                    // Otherwise the stored value grows by twice the change in distance, floored at
                    // 0. For example, stored 10, start 4 and current 6 give 14, while start 4 and
                    // current 0 give 2.
                    curThickness = (refGeometry.getDoubleAt(537350407, 0, 0.0) + (2.0 * (java.lang.Math.abs(midOffset) - 
                                java.lang.Math.abs(startOffset))));
                    if ((curThickness < 0.0)) {
                        curThickness = 0.0;
                    }
                }
                // Stored as a one-element array.
                refGeometry.set(537350407, new double[] {
                            curThickness});
            }
            return true;
        }
        
        /// <summary>
        ///* transform a patient point into an image-based point
        /// </summary>
        [JavaFlags(0)]
        public virtual Vector patientToImage(Vector point, bool isPoint) {
            // Delegates to transform, so updateBaseImageInfo must already have run.
            return this.transform.patientToImage(point, isPoint);
        }
        
        /// <summary>
        ///* transform an image point into a patient-based point
        /// </summary>
        [JavaFlags(0)]
        public virtual Vector imageToPatient(Vector point, bool isPoint) {
            return this.transform.imageToPatient(point, isPoint);
        }
        
        [JavaFlags(0)]
        public virtual Vector imageToPatient(java.awt.geom.Point2D point, bool isPoint) {
            // Wraps the point's x and y in a Vector before converting.
            return this.transform.imageToPatient(new Vector(point.getX(), point.getY()), isPoint);
        }
        
        /// <summary>
        ///* build the image transformation
        /// </summary>
        [JavaFlags(0)]
        public virtual void updateBaseImageInfo() {
            // Called at #start so the transform matches the image shown at that moment.
            this.transform.setImage(this.image());
        }
        
        private void preDrawLine() {
            // Runs once per graphic in graphicHits.
            for (int i = 0; (i < this.graphicHits.size()); i++) {
                this.preDrawLine(i);
            }
        }
        
        private void preDrawLine(int index) {
        }
        
        private void activateGraphic(bool activate) {
            for (int i = 0; (i < this.graphicHits.size()); i++) {
                this.activateGraphic(i, activate);
            }
        }
        
        private void activateGraphic(int index, bool activate) {
            DataSet refGraphic = ((DataSet)(this.graphicHits.get(index)));
            // Writes 2 when active and 1 when not, as a single float.
            refGraphic.set(536940615, new float[] {
                        (activate ? 2 : 1)});
        }
        
        private static bool closeEnough(double v1, double v2) {
            // The comparison is inclusive, so a difference of exactly epsilon counts as equal.
            return (java.lang.Math.abs((v2 - v1)) <= epsilon);
        }
        
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public override object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [JavaFlags(4227073)]
        public override string ToString() {
            return ObjectImpl.jloToString(this);
        }
        
        /// <summary>
        ///** handles the interaction mode list */
        /// </summary>
        [JavaFlags(34)]
        [InnerAttribute()]
        private class MODE {
            #region Shadow Variables
            
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
            private CrossReference outer;
            #endregion
            #region Methods
            
            private MODE(CrossReference enclosing) {
                this.outer = enclosing;
                if ((enclosing == null)) {
                    ObjectImpl.getClass(enclosing);
                }
            }
            
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString() {
                return ObjectImpl.jloToString(this);
            }
            #endregion
            #region Constants
            
            public const string Shift = "shift";
            
            public const string Rotation = "rotation";
            
            public const string Thickness = "thickness";
            
            public const string Cursor = "cursor";
            #endregion
        }
    }
}

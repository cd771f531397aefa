/*
 * Edits a curve of control points kept in the planner's curveSet, as well as the slice count,
 * reference slice and slice separation in its geometrySet, in response to pointer actions.
 * applyChange first runs the base processing and then matches the hint case-insensitively against
 * the mode strings to pick a handler. Move, insert and append either convert the pointer position
 * from image to patient coordinates with ImageTransform straight away, or, when the planner has
 * probing enabled, start a CoordinateProbe. In that case ProbeFinishListener finishes the edit
 * once the last outstanding probe replies. A curve with a single point is stored as that point
 * twice, and the planner's degeneratedCurve flag is set; the erase, insert and append handlers all
 * check this pair.
 */
using System;

using CoordinateProbe = lornevia.imaging.volume.CoordinateProbe;
using DataSet = lornevia.data.model.DataSet;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.imaging.planner {
    
    
    /// <summary>
    /// Control points are held in patient coordinates, while pointer positions and hit tests work
    /// in image x and y.
    /// </summary>
    public class CurvedModelMutator : BaseModelMutator {
        
        /// <summary>
        /// The mutator compares hints and modes against literal strings equal to these values, not
        /// against the constants, so changing a value here breaks the matching.
        /// </summary>
        public sealed class Mode {
            
            public const string InitMove = "init move";
            
            public const string MovePoint = "move point";
            
            public const string InsertPoint = "add point";
            
            public const string AppendPoint = "append point";
            
            public const string ErasePoint = "erase point";
            
            public const string EraseCurve = "erase curve";
        }
        
        /// <summary>
        /// Each probe reply is matched against the mutator's currentMode at the moment the reply
        /// arrives, not against the hint that started the probe. Erase modes and "init move" never
        /// probe, so they have no branch here.
        /// </summary>
        public class ProbeFinishListener : CoordinateProbe.Listener {
            
            private CurvedModelMutator mutator;
            
            public virtual void occurred(CoordinateProbe source, CoordinateProbe.ProbeReplyArgs args) {
                // Only the reply that brings the outstanding count to zero is applied. For
                // example, if two moves are probed before any reply arrives, the count goes from 2
                // to 1 and returns, then from 1 to 0 and applies that reply's point.
                mutator.probeCount = mutator.probeCount + -1;
                if (mutator.probeCount != 0) {
                    return;
                }
                // The constructor registers this listener with addFinishListener, which is why the
                // reply is read as finish arguments.
                CoordinateProbe.FinishReplyArgs finishReplyArgs = (CoordinateProbe.FinishReplyArgs)args;
                if (String.Compare(mutator.currentMode, "move point", true) == 0) {
                    mutator.doMoveProbedPoint(finishReplyArgs.probedPoint());
                }
                else {
                    if (String.Compare(mutator.currentMode, "append point", true) == 0) {
                        mutator.doAppendProbedPoint(finishReplyArgs.probedPoint());
                    }
                    else {
                        if (String.Compare(mutator.currentMode, "add point", true) == 0) {
                            mutator.doInsertProbedPoint(finishReplyArgs.probedPoint());
                        }
                    }
                }
            }
            
            public ProbeFinishListener(CurvedModelMutator owner) {
                mutator = owner;
            }
        }
        
        public CoordinateProbe.Listener probeListener;
        
        public CoordinateProbe probe;
        
        /// <summary>
        /// Holds the index of the control point nearest the pointer when the drag started. It is
        /// set by "init move" and by erasePoint and read when a moved point is written back. It
        /// stays -1 until the first hit test.
        /// </summary>
        private int hitPointIndex;
        
        /// <summary>
        /// Counts probes that have been started but not yet answered.
        /// </summary>
        private int probeCount;
        
        public CurvedModelMutator(CurvedPlanner curvedPlanner) : 
                base(curvedPlanner) {
            this.probeListener = new ProbeFinishListener(this);
            this.probe = new CoordinateProbe();
            this.hitPointIndex = -1;
            this.probeCount = 0;
            // Registering the listener here makes every discover call made by this mutator report
            // back to it.
            this.probe.addFinishListener(this.probeListener);
        }
        
        public override void applyChange(
                        Vector[] points, 
                        DataSet @base, 
                        DataSet reference, 
                        DataSet graphic, 
                        String hint) {
            // The base processing runs before the hint dispatch, so the handlers see whatever
            // inherited state it leaves behind.
            base.applyChange(points, @base, reference, graphic, hint);
            // "init move" only records which point was hit. Later "move point" calls reuse that
            // index, so a drag has to begin with an "init move".
            if (String.Compare(hint, "init move", true) == 0) {
                    this.hitPointIndex = this.getHitPointIndex(points[0]);
                }
                else {
                    if (String.Compare(hint, "move point", true) == 0) {
                        this.movePoint();
                    }
                    else {
                        if (String.Compare(hint, "add point", true) == 0) {
                            this.insertPoint();
                        }
                        else {
                            if (String.Compare(hint, "append point", true) == 0) {
                                this.appendPoint();
                            }
                            else {
                                if (String.Compare(hint, "erase point", true) == 0) {
                                    this.erasePoint();
                                }
                                else {
                                    if (String.Compare(hint, "erase curve", true) == 0) {
                                        this.eraseCurve();
                                    }
                                }
                            }
                        }
                    }
                }
        }
        
        private void movePoint() {
            Vector curvePoint = this.points[0];
            // With probing enabled, the new position arrives later through the listener; without
            // it, the image point is converted at once.
            if (this.planner.probingEnabled()) {
                    this.probeCount = this.probeCount + 1;
                    this.probe.discover(this.baseImage, curvePoint, 
                                        CoordinateProbe.FallbackPolicy.ImageTransform);
                }
                else {
                    this.doMoveImagePoint(curvePoint);
                }
        }
        
        private void doMoveImagePoint(Vector imagePoint) {
            Vector patientPoint = new ImageTransform(this.baseImage).imageToPatient(imagePoint, 
                                                                                    true);
            this.doMoveProbedPoint(patientPoint);
        }
        
        private void doMoveProbedPoint(Vector patientPoint) {
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            Vector[] points = curvedPlanner.getCurvePoints();
            // The array returned by getCurvePoints is changed in place and then written back under
            // the curve tag. When curveSet is null, only that returned array changes.
            points[this.hitPointIndex] = patientPoint;
            if (curvedPlanner.curveSet != null) {
                    curvedPlanner.curveSet.set(537350689, Vector.toArray(points));
                }
        }
        
        private void erasePoint() {
            Vector imagePoint = this.points[0];
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            this.hitPointIndex = this.getHitPointIndex(imagePoint);
            Vector[] points = curvedPlanner.getCurvePoints();
            Vector[] curvePoints;
            
            // Erasing from a degenerate curve, which holds one point stored twice, clears the
            // stored curve value to null and resets the flag, rather than leaving an empty array.
            if (points.Length == 2 && curvedPlanner.degeneratedCurve) {
                    curvedPlanner.curveSet.set(537350689, null);
                    curvedPlanner.degeneratedCurve = false;
                }
                else {
                    // All points except the hit one are copied in order. For example, removing
                    // index 1 from [p0,p1,p2,p3] gives [p0,p2,p3].
                    curvePoints = new Vector[points.Length - 1];
                    int num = 0;
                    for (int i = 0; i < points.Length; i++) {
                        if (i != this.hitPointIndex) {
                            curvePoints[num] = points[i];
                            num++;
                        }
                    }
                    // When a two-point curve drops to one point, that point is duplicated and the
                    // curve is marked degenerate, so the stored curve still has two entries. For
                    // example, erasing b from [a,b] gives [a,a] with the flag set.
                    if (curvePoints.Length == 1) {
                            curvePoints = new Vector[] { curvePoints[0], 
                                    curvePoints[0] };
                            curvedPlanner.degeneratedCurve = true;
                        }
                    curvedPlanner.curveSet.set(537350689, Vector.toArray(curvePoints));
                }
        }
        
        private void eraseCurve() {
            ((CurvedPlanner)this.planner).degeneratedCurve = false;
            // Unlike erasing the last point, this removes the curve entry itself rather than
            // setting it to null.
            this.planner.curveSet.remove(537350689);
        }
        
        private void insertPoint() {
            Vector imagePoint = this.points[0];
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            Vector[] points = curvedPlanner.getCurvePoints();
            // Insertion is ignored on a degenerate curve; append is the path that adds a second
            // real point there.
            if (points.Length != 2 || !curvedPlanner.degeneratedCurve) {
                    if (curvedPlanner.probingEnabled()) {
                            this.probeCount = this.probeCount + 1;
                            this.probe.discover(this.baseImage, imagePoint, 
                                                CoordinateProbe.FallbackPolicy.ImageTransform);
                        }
                        else {
                            this.doInsertImagePoint(imagePoint);
                        }
                }
        }
        
        private void doInsertImagePoint(Vector imagePoint) {
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            Vector[] resPoints = curvedPlanner.getCurvePoints();
            int resLenght = resPoints.Length;
            Vector[] interpPoints = curvedPlanner.getInterpCurvePoints();
            int interpLenght = interpPoints.Length;
            Vector[] imagePoints = new Vector[interpLenght];
            ImageTransform imgTransform = new ImageTransform(this.baseImage);
            double dist = System.Double.MaxValue;
            int hitDistIndex = Int32.MaxValue;
            // Each interpolated sample is projected into the image, and its 2D x/y distance to the
            // pointer is measured. Because the test is a strict less-than, the first of several
            // equally near samples wins.
            for (int i = 0; i < interpLenght; i++) {
                    imagePoints[i] = imgTransform.patientToImage(interpPoints[i], true);
                    double currentDist = Math.Sqrt(
                            (imagePoint.x() - imagePoints[i].x()) * 
                                (imagePoint.x() - imagePoints[i].x()) + 
                            (imagePoint.y() - imagePoints[i].y()) * 
                                (imagePoint.y() - imagePoints[i].y()));
                    if (currentDist < dist) {
                            dist = currentDist;
                            hitDistIndex = i;
                        }
                }
            // The samples are treated as evenly split across segments, (interp-1)/(res-1) per
            // segment with integer division, and the result is clamped. For 4 control points and
            // 31 samples that gives 10 per segment: sample 14 maps to 14/10+1=2, and sample 30
            // maps to 4, which is clamped to 3. The index therefore always lies from 1 to res-1.
            int hitIndex = Math.Min(hitDistIndex / ((interpLenght - 1) / (resLenght - 1)) + 
                    1, resLenght - 1);
            Vector[] curvePoints = new Vector[resLenght + 1];
            int k = 0;
            // The new point is placed when the write index reaches hitIndex. Since hitIndex is at
            // least 1 and at most res-1, it always lands before some existing point and never
            // becomes the first or last point.
            for (int j = 0; j < resLenght; j++) {
                    if (k == hitIndex) {
                            // The point is converted back to patient coordinates here, so a probed
                            // point makes a round trip from patient to image and back.
                            curvePoints[k] = imgTransform.imageToPatient(imagePoint, 
                                                                         true);
                            k++;
                        }
                    curvePoints[k] = resPoints[j];
                    k++;
                }
            if (curvedPlanner.curveSet != null) {
                    curvedPlanner.curveSet.set(537350689, Vector.toArray(curvePoints));
                }
        }
        
        private void doInsertProbedPoint(Vector patientPoint) {
            CurvedModelMutator curvedModelMutator = this;
            ImageTransform imageTransform = new ImageTransform(curvedModelMutator.
                                                               baseImage);
            // The probed patient point is projected into the image only so that it can reuse the
            // nearest-segment search.
            Vector imagePoint = imageTransform.patientToImage(patientPoint, true);
            curvedModelMutator.doInsertImagePoint(imagePoint);
        }
        
        private void appendPoint() {
            Vector imagePoint = this.points[0];
            if (this.planner.probingEnabled()) {
                    this.probeCount = this.probeCount + 1;
                    this.probe.discover(this.baseImage, imagePoint, 
                                        CoordinateProbe.FallbackPolicy.ImageTransform);
                }
                else {
                    this.doAppendImagePoint(imagePoint);
                }
        }
        
        private void doAppendImagePoint(Vector imagePoint) {
            CurvedModelMutator curvedModelMutator = this;
            ImageTransform imageTransform = new ImageTransform(curvedModelMutator.
                                                               baseImage);
            Vector patientPoint = imageTransform.imageToPatient(imagePoint, true);
            curvedModelMutator.doAppendProbedPoint(patientPoint);
        }
        
        private void doAppendProbedPoint(Vector patientPoint) {
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            // ArrayList.Adapter over an array is fixed-size, so its contents are copied into a new
            // ArrayList before Add and RemoveAt are called.
            System.Collections.ArrayList newPoints = new System.Collections.ArrayList(
                new System.Collections.ArrayList(System.Collections.ArrayList.
                                                     Adapter(curvedPlanner.
                                                                 getCurvePoints())));
            // Dropping the duplicate before appending turns the degenerate curve [p,p] into [p,q]
            // and clears the flag.
            if (newPoints.Count == 2 && curvedPlanner.degeneratedCurve) {
                    newPoints.RemoveAt(1);
                    curvedPlanner.degeneratedCurve = false;
                }
            newPoints.Add(patientPoint);
            // Appending to an empty curve leaves one point, so it is duplicated and marked
            // degenerate. For example, [] becomes [p,p], and a second append then gives [p,q].
            if (newPoints.Count == 1) {
                    newPoints.Add(patientPoint);
                    curvedPlanner.degeneratedCurve = true;
                }
            curvedPlanner.curveSet.set(537350689, Vector.toArray(
                                                      (Vector[])newPoints.ToArray(typeof(Vector))));
        }
        
        /// <summary>
        /// Called while an end slice is dragged, this stretches the slice separation so that the
        /// dragged end follows the pointer while the reference slice stays put. Any index other
        /// than the first or last slice throws.
        /// </summary>
        public override void sliceDistance() {
            Vector slicesDir = this.points[0].subtract(this.points[1]);
            double distToRef = 0;
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            // distToRef is the signed slice count from the reference slice to the dragged end.
            // With 10 slices and reference 3, index 0 gives -3 and index 9 gives 6.
            if (this.index == 0) {
                    distToRef = -curvedPlanner.referenceSlice;
                }
                else {
                    if (this.index == curvedPlanner.numberOfSlices - 1) {
                            distToRef = curvedPlanner.numberOfSlices - 1 - 
                                            curvedPlanner.referenceSlice;
                        }
                    else {
                            throw new System.InvalidOperationException();
                        }
                }
            // A zero value means the dragged end is the reference slice itself; returning here
            // also avoids dividing by zero below.
            if (distToRef == 0) {
                    return;
                }
            double [] pixelSpacing = this.getPixelSpacing(this.baseImage);
            if (pixelSpacing != null && pixelSpacing.Length >= 2)
                {
                    // The pixel drag vector, points[0] minus points[1], is scaled by the x and y
                    // pixel spacing into the units of sliceSeparation.
                    Vector baseDeltaXPos = new Vector(slicesDir.x() * 
                                                          pixelSpacing[0], 
                                                      slicesDir.y() * 
                                                          pixelSpacing[1]);
                    Vector sliceSep = curvedPlanner.sliceSeparation.scale(
                                        distToRef);
                    sliceSep = sliceSep.add(baseDeltaXPos);
                    // The new separation is (sep*dist+drag)/dist. For example, a separation of
                    // (2,0) with dist 5 and a drag of (5,0) gives (10+5)/5=(3,0).
                    Vector newSliceSep = sliceSep.scale(1 / distToRef);
                    curvedPlanner.geometrySet.set(1074222635, 
                                                  Vector.toArray(newSliceSep));
                }
        }
        
        public override void numberOfSlices() {
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            int side = -1;
            // side is 0 when the drag started on the first slice and 1 when it started on the last
            // one.
            if (this.initialIndex == 0) {
                    side = 0;
                }
                else {
                    if (this.initialIndex == this.initialNumber - 1) {
                            side = 1;
                        }
                    else {
                            throw new System.InvalidOperationException();
                        }
                }
            double [] pixelSpacing = this.getPixelSpacing(this.baseImage);
            if (pixelSpacing == null || pixelSpacing.Length < 2) {
                    return;
                }
            Vector dir = this.points[0].subtract(this.startPoint);
            Vector sliceSpacing = new Vector(curvedPlanner.sliceSeparation.x() / 
                                                 pixelSpacing[0], 
                                             curvedPlanner.sliceSeparation.y() / 
                                                 pixelSpacing[1]);
            // The drag is projected onto the per-slice step in pixels and divided by the step
            // length squared, which gives a number of slice steps rounded to the nearest integer.
            // For example, a step of (4,0) with a drag of (10,0) gives 40/16=2.5, which rounds to
            // 3.
            int distToMove = (int)(Math.Floor(dir.scalarproduct(sliceSpacing) / 
                                                  sliceSpacing.magnitude() / 
                                                  sliceSpacing.magnitude() + 0.5));
            int newRef = curvedPlanner.referenceSlice;
            int newCur = curvedPlanner.currentSlice;
            int newNb;
            
            int diff;newNb = 0;
            diff = 0;
            // Dragging the first slice forward removes slices at the front. The reference and
            // current indices shift by diff so they keep pointing at the same slices, and clamping
            // at -newRef stops the reference slice from being removed. For example, with reference
            // 2, 10 slices and 5 steps, diff -5 is clamped to -2, giving 8 slices and reference 0.
            if (side == 0) {
                    newNb = this.initialNumber - distToMove;
                    diff = newNb - curvedPlanner.numberOfSlices;
                    if (diff < -newRef) {
                            diff = -newRef;
                        }
                    newRef = newRef + diff;
                    newCur = newCur + diff;
                }
                else {
                    // Slices change at the end, so the indices stay the same. The clamp allows
                    // removal only down to the point where the reference slice is the last one.
                    newNb = this.initialNumber + distToMove;
                    diff = newNb - curvedPlanner.numberOfSlices;
                    if (diff < -(curvedPlanner.numberOfSlices - 1 - newRef)) {
                            diff = -(curvedPlanner.numberOfSlices - 1 - newRef);
                        }
                }
            // diff is measured against the current count rather than the initial one, so repeated
            // calls during one drag write only when the result changes. The count and reference
            // are written together inside a single beginUpdate/endUpdate pair.
            if (diff != 0) {
                    newNb = curvedPlanner.numberOfSlices + diff;
                    curvedPlanner.geometrySet.beginUpdate();
                    curvedPlanner.geometrySet.setAt(1074222634, 0, newNb);
                    curvedPlanner.geometrySet.setAt(1074222638, 0, newRef);
                    curvedPlanner.geometrySet.endUpdate();
                }
        }
        
        /// <summary>
        /// If the base class accepts the action, it is valid. Otherwise, move, "init move" and
        /// point erase need a marker hit on the reference slice; curve erase needs the reference
        /// slice; insert needs the reference slice away from a marker; and append is always
        /// allowed.
        /// </summary>
        public override bool validateAction() {
            bool valid;
            
            if (base.validateAction()) {
                    valid = true;
                }
                else {
                    if ((String.Compare(this.currentMode, "move point", 
                                            true) == 0 || 
                             String.Compare(this.currentMode, "init move", true) == 
                             0 || 
                             String.Compare(this.currentMode, "erase point", 
                                            true) == 0) && this.isMarker() && 
                            this.index == this.planner.referenceSlice) {
                            valid = true;
                        }
                    else {
                            if (String.Compare(this.currentMode, "erase curve", 
                                                   true) == 0 && 
                                    this.index == this.planner.referenceSlice) {
                                    valid = true;
                                }
                            else {
                                    if (String.Compare(this.currentMode, 
                                                           "add point", true) == 
                                            0 && !this.isMarker() && 
                                            this.index == 
                                            this.planner.referenceSlice) {
                                            valid = true;
                                        }
                                    else {
                                            valid = String.Compare(
                                                          this.currentMode, 
                                                          "append point", true) == 
                                                          0;
                                        }
                                }
                        }
                }
            return valid;
        }
        
        /// <summary>
        /// Returns the index of the control point nearest in the image plane. Using less-or-equal
        /// means the last of several tied points wins, and an empty curve returns Int32.MaxValue.
        /// </summary>
        private int getHitPointIndex(Vector imagePoint) {
            CurvedPlanner curvedPlanner = (CurvedPlanner)this.planner;
            Vector[] points = this.imagePoints(curvedPlanner.getCurvePoints(), 
                                               this.baseImage);
            int length = points.Length;
            double distance = System.Double.MaxValue;
            int pointIndex = Int32.MaxValue;
            for (int i = 0; i < length; i++) {
                    double dist = Math.Sqrt(
                            (imagePoint.x() - points[i].x()) * 
                                (imagePoint.x() - points[i].x()) + 
                            (imagePoint.y() - points[i].y()) * 
                                (imagePoint.y() - points[i].y()));
                    if (dist <= distance) {
                            distance = dist;
                            pointIndex = i;
                        }
                }
            return pointIndex;
        }
        
        /// <summary>
        /// Returns a new array of the same length, with each patient point converted by one shared
        /// ImageTransform for the given image.
        /// </summary>
        private Vector[] imagePoints(Vector[] patientPoints, DataSet image) {
            ImageTransform imageTransform = new ImageTransform(image);
            int size = patientPoints.Length;
            Vector[] imagePoints = new Vector[size];
            for (int i = 0; i < size; i++) {
                    imagePoints[i] = imageTransform.patientToImage(
                                         patientPoints[i], true);
                }
            return imagePoints;
        }
    }
}

/*
 * Runs cine playback, the repeated stepping of a view, for one viewer at a time, in three modes.
 * For 2D viewers it only writes play, rate and end-policy values into the viewer's cine data set,
 * or into a shared synchronizer model, and does no stepping here. For reformat (MPR) viewers each
 * timer tick moves the grouped planes by one slice step, and for volume viewers each tick rotates
 * the base plane by an angle step. Four ports carry the model, synchronizer, controller and key
 * interactor, and their listeners copy these into fields. setCineModel must succeed before
 * playCine, setCineFrameRate or setCineEnd have any effect, and play-state changes are broadcast
 * to registered listeners.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.util;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.toolkit.utility;
using Vector = lornevia.toolkit.utility.Vector;
namespace lornevia.application.imaging.utilities
{
    [com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Attachable;")]
    public partial class CineControlCore : PortalImpl, Actor, Attachable
    {
		/// <summary>
		/// Attachable hooks; attaching or detaching a pin needs no work here.
		/// </summary>
		public virtual void  attached(Pin pin) {}
        
		public virtual void  detached(Pin pin) {}
        
		/// <summary>
		/// The model is whatever is wired to the first pin of the model port, or null while nothing
		/// is connected.
		/// </summary>
		public virtual DataSet getModel() {
            Port modelPort = port("#ModelPort");
            DataSet model = modelPort.count() <= 0?null:(DataSet) modelPort.pin(0).wire();
            return model;
        }
        
		/// <summary>
		/// Returns at once when the same instance is already connected. The old model is
		/// disconnected before the new one is connected, so the port never holds both, and passing
		/// null only disconnects.
		/// </summary>
		public virtual void  setModel(DataSet model) {
            DataSet current = getModel();
            if (current == model) {
                return;
            }
            if (current != null) {
                port("#ModelPort").disconnect(current);
            }
            if (model != null) {
                port("#ModelPort").connect(model);
            }
        }
        
		/// <summary>
		/// Holds the timer for the MPR and 3D paths. It is used without a null check by playCine,
		/// stopCine, setCineFrameRate, setCineEnd and the animate methods, so setUi must run before
		/// any of them reaches those paths.
		/// </summary>
		private CineControl ui;
        
        public virtual void  setUi(CineControl ui) {
            this.ui = ui;
        }
        
		/// <summary>
		/// One of the CineType constants; it stays typeUnknown until setCineModel completes a 2D,
		/// MPR or 3D setup.
		/// </summary>
		private int cineType;
        
		public virtual int getCineType() {
            int type = cineType;
            return type;
        }
        
		/// <summary>
		/// While a cine is playing, the viewer is only queued in quedViewer, so the running cine is
		/// not retargeted mid-play. Once stopped, 2D viewers use the first Cine node found in their
		/// model, and reformat or volume viewers use the base plane of the current cell's image. An
		/// early return after this.viewer is assigned leaves the previous cineModel and cineType in
		/// place.
		/// </summary>
		public virtual void  setCineModel(Viewer viewer) {
            if (viewer == null) {
                return;
            }
            // Any status other than stop, pause included, defers the switch.
            if (getCinePlayStatus() != CineControlCore.CineStatus.stop) {
                quedViewer = viewer;
                return;
            }
            {
                // A direct setup consumes any queued viewer, so playCine does not apply it again
                // later.
                quedViewer = null;
                this.viewer = viewer;
                int viewerType = getViewerType(this.viewer);
                if (viewerType == CineControlCore.ViewerType.Viewer2D) {
                    // With renderImage null, renderImageReady is false, so handleForwardTimerTick
                    // never steps a 2D cine.
                    renderImage = null;
                    cineModel = (DataSet)this.viewer.getModel().select(".//viewer:Cine")[0];
                    cineType = CineControlCore.CineType.type2D;
                    return;
                }
                if (viewerType == CineControlCore.ViewerType.Reformatter || viewerType == CineControlCore.ViewerType.Volume) {
                    Viewer.Cell cell = getCurrentCell(viewer);
                    if (cell == null) {
                        return;
                    }
                    DataView dataView = getDataView(this.viewer);
                    if (dataView == null) {
                        return;
                    }
                    // This image is polled by renderImageReady on every tick, and the base plane
                    // taken from it becomes the data that animate3D rotates.
                    renderImage = dataView.image(cell.getDataPoint());
                    if (renderImage == null) {
                        return;
                    }
                    cineModel = Render3dModel.getBasePlane(renderImage);
                    // The ViewerType values map explicitly: Reformatter becomes typeMPR and Volume
                    // becomes type3D.
                    cineType = viewerType == CineControlCore.ViewerType.Reformatter?CineControlCore.CineType.typeMPR:CineControlCore.CineType.type3D;
                    return;
                }
            }
        }
        
		/// <summary>
		/// The viewer type is worked out again on every call from the current cell's image, so a
		/// viewer whose image has changed can stop counting as current.
		/// </summary>
		public virtual bool hasCurrentViewer() {
            bool hasViewer = viewer == null || getViewerType(viewer) == CineControlCore.ViewerType.NoViewer?false:true;
            return hasViewer;
        }
        
		/// <summary>
		/// This is the per-tick step for MPR and 3D; a 2D cine falls through both branches and does
		/// nothing. A tick is skipped while there is no cine model or the render image is still
		/// flagged for optimizing.
		/// </summary>
		public virtual void handleForwardTimerTick() {
            if (cineModel == null) {
                return;
            }
            if (!renderImageReady()) {
                return;
            }
            if (cineType == CineControlCore.CineType.type3D) {
                animate3D();
            } else if (cineType == CineControlCore.CineType.typeMPR) {
                if (cineController == null) {
                    return;
                }
                // A tick that arrives while the controller is still in its critical section is
                // dropped; otherwise the section is entered before the planes move.
                if (cineController.isInCriticalSection()) {
                    return;
                }
                cineController.enterCriticalSection(true);
                animateMPR();
            }
        }
        
		/// <summary>
		/// Returns false when there is no render image or when it carries either optimize
		/// attribute. Ticks are skipped until both attributes are gone.
		/// </summary>
		private bool renderImageReady() {
            bool ready;
            if (renderImage == null) {
                ready = false;
            } else if (renderImage.contains(DataDictionary.Attributes.optimizeVolume)) {
                ready = false;
            } else if (renderImage.contains(DataDictionary.Attributes.optimizeReformat)) {
                ready = false;
            } else {
                ready = true;
            }
            return ready;
        }
        
		/// <summary>
		/// For each grouped image, the next base-plane center is offset by incSlice and clamped to
		/// the stack. A clamped point that differs from the center means that image has hit an end
		/// of the stack, and the end policy then decides where the plane goes. The plane is moved
		/// on every pass, including the one that stops the timer.
		/// </summary>
		private void  animateMPR() {
            if (cineController == null) {
                return;
            }
            {
                List images = cineController.getGroupedImages();
                {
                    for (int i = 0; i < images.size(); i++) {
                        Vector center = mprPlaneMgr.calBasePlaneCenter((DataNode) images.@get(i), incSlice);
                        Vector fitted = mprPlaneMgr.fitToStack(center);
                        if (!fitted.equals(center)) {
                            // Flipping incSlice keeps the new direction for later ticks. It also
                            // applies to the remaining images of this same tick.
                            if (StringImpl.equals(endPolicy, "yoyo")) {
                                incSlice = - incSlice;
                                center = mprPlaneMgr.calBasePlaneCenter((DataNode) images.@get(i), incSlice);
                                fitted = mprPlaneMgr.fitToStack(center);
                            } else if (StringImpl.equals(endPolicy, "loop")) {
                                // The two points that findFirstPoint returns for true and for
                                // false are the candidate ends.
                                Vector firstPoint = mprPlaneMgr.findFirstPoint((DataNode) images.@get(i), true);
                                Vector lastPoint = mprPlaneMgr.findFirstPoint((DataNode) images.@get(i), false);
                                // Euclidean distance. For example, a fitted point at (0,0,50) and
                                // a first point at (0,0,0) give sqrt(0+0+2500) = 50.
                                double firstDistance = java.lang.Math.sqrt(java.lang.Math.pow(firstPoint.x() - fitted.x(), 2.0) + java.lang.Math.pow(firstPoint.y() - fitted.y(), 2.0) + java.lang.Math.pow(firstPoint.z() - fitted.z(), 2.0));
                                double lastDistance = java.lang.Math.sqrt(java.lang.Math.pow(lastPoint.x() - fitted.x(), 2.0) + java.lang.Math.pow(lastPoint.y() - fitted.y(), 2.0) + java.lang.Math.pow(lastPoint.z() - fitted.z(), 2.0));
                                // The plane jumps to whichever end point is farther from the
                                // clamped point. If fitted sits on lastPoint, lastDistance is 0
                                // and firstDistance is greater, so firstPoint is chosen.
                                fitted = firstDistance <= lastDistance?lastPoint:firstPoint;
                            } else {
                                // Any other policy, "stick" included, stops the timer. status
                                // stays play, and setCineEnd relies on that to restart the timer.
                                ui.stopTimer();
                            }
                        }
                        mprPlaneMgr.movePlane((DataNode) images.@get(i), fitted);
                    }
                }
            }
        }
        
		/// <summary>
		/// angle counts the turn in degrees and only decides the direction and when to stop or
		/// wrap. The rotation itself is applied on top of the current plane vectors, so the vectors
		/// carry the accumulated turn.
		/// </summary>
		private void  animate3D() {
            String end = getCineEnd();
            if (StringImpl.equals(end, "yoyo")) {
                // The direction flips only after angle leaves the range from 0 to 360. With a step
                // of 5, angle goes 355, 360, 365; the next tick sees more than 360, sets positive
                // to false and subtracts back to 360, then counts down to -5 before turning
                // forward again.
                if (angle > 360.0) {
                    positive = false;
                } else if (angle < 0.0) {
                    positive = true;
                }
                angle += positive?incAngle:- incAngle;
            } else if (StringImpl.equals(end, "loop")) {
                // In loop mode angle wraps to 0 at 360, but the vectors keep turning in the
                // direction that positive holds.
                angle += incAngle;
                if (angle >= 360.0) {
                    angle = 0.0;
                }
            } else if (StringImpl.equals(end, "stick")) {
                angle += incAngle;
                if (angle >= 360.0) {
                    // The rotation is still applied on the tick that stops the timer. An
                    // unrecognised policy leaves angle unchanged but still rotates.
                    ui.stopTimer();
                }
            }
            {
                // Reads the two plane vectors under their tags and turns both by the same signed
                // step, the third argument of the Matrix. Both are renormalised so that repeated
                // small rotations do not drift in length.
                Vector first = new Vector((double[]) cineModel.@get(537350424).toArray());
                Vector second = new Vector((double[]) cineModel.@get(537350423).toArray());
                Matrix rotation = new Matrix(0.0, 0.0, positive?incAngle:- incAngle);
                second = Vector.multiply(rotation, second);
                first = Vector.multiply(rotation, first);
                first.normalize();
                second.normalize();
                // The two writes are bracketed by beginUpdate and endUpdate so they are grouped as
                // one update of the cine model.
                cineModel.beginUpdate();
                cineModel.@set(537350423, Vector.toArray(second));
                cineModel.@set(537350424, Vector.toArray(first));
                cineModel.endUpdate();
            }
        }
        
		/// <summary>
		/// Does nothing without a cine model. Otherwise it always ends with status set to stop and
		/// a change notification, even when playback was already stopped.
		/// </summary>
		public virtual void  stopCine() {
            if (cineModel != null) {
                if (cineType == CineControlCore.CineType.type2D) {
                    // && binds tighter than ||, so the synchronizer model is read only when a
                    // synchronizer is connected. The play flag is then cleared only if either
                    // model currently shows it set.
                    if (cineModel.getIntAt(1074221455, 0, 0) != 0 || synchronizer != null && ((Actor) synchronizer).getModel().getIntAt(1074221455, 0, 0) != 0) {
                        animate2D(0);
                    }
                } else if (cineType == CineControlCore.CineType.typeMPR || cineType == CineControlCore.CineType.type3D) {
                    // The MPR and 3D teardown runs only on a real play-to-stop change.
                    // Measurements are restored before they are recalculated. angle resets to 0,
                    // but the plane vectors stay where the rotation left them.
                    if (status != CineControlCore.CineStatus.stop) {
                        hideMeasurements(false);
                        ui.stopTimer();
                        angle = 0.0;
                        recalculateMeasurements();
                        listenToFinishOperation(false);
                    }
                }
                status = 0;
                fireCineControlChanged();
            }
        }
        
		/// <summary>
		/// A queued viewer takes priority, and a known viewer without a cine model gets a second
		/// setup attempt. While status is still play, setCineModel only queues the viewer again, so
		/// a queued viewer takes effect only after stopCine.
		/// </summary>
		public virtual void  playCine() {
            if (quedViewer != null) {
                setCineModel(quedViewer);
            } else if (viewer != null && cineModel == null) {
                setCineModel(viewer);
            }
            if (cineModel != null) {
                if (cineType == CineControlCore.CineType.type2D) {
                    animate2D(1);
                } else if (cineType == CineControlCore.CineType.typeMPR || cineType == CineControlCore.CineType.type3D) {
                    // Listening and hiding happen only on the stop-to-play change, so a repeated
                    // playCine does not hide the measurements a second time. The timer is started
                    // on every call.
                    if (status == CineControlCore.CineStatus.stop) {
                        listenToFinishOperation(true);
                        hideMeasurements(true);
                    }
                    ui.startTimer();
                }
                status = CineControlCore.CineStatus.play;
                fireCineControlChanged();
            }
        }
        
		/// <summary>
		/// With a controller that has at least one viewer and a connected synchronizer, the play
		/// flag and a normalised rate go to the shared synchronizer model. Otherwise only the play
		/// flag goes to the cine model. For example, a rate of 10 is written as 10 / 30 ≈ 0.333.
		/// </summary>
		private void  animate2D(int play) {
            if (cineController != null) {
                List viewers = cineController.getViewers();
                int count = viewers.size();
                if (count > 0 && synchronizer != null) {
                    DataSet synchronizerModel = synchronizer.getModel();
                    synchronizerModel.setAt(1074221348, 0, getValidFrameRate(rate) / CineFrameRate.maximal);
                    synchronizerModel.setAt(1074221455, 0, play);
                } else {
                    cineModel.setAt(1074221455, 0, play);
                }
            } else {
                cineModel.setAt(1074221455, 0, play);
            }
        }
        
		/// <summary>
		/// Uses the same routing as animate2D. The synchronizer receives the rate as a fraction of
		/// the maximum (15 becomes 0.5), while the cine model receives frames per second under a
		/// different tag.
		/// </summary>
		private void  set2DCineFrameRate(double frameRate) {
            if (cineController != null) {
                List viewers = cineController.getViewers();
                int count = viewers.size();
                if (count > 0 && synchronizer != null) {
                    DataSet synchronizerModel = synchronizer.getModel();
                    synchronizerModel.setAt(1074221348, 0, frameRate / CineFrameRate.maximal);
                } else {
                    cineModel.setAt(1074221350, 0, frameRate);
                }
            } else {
                cineModel.setAt(1074221350, 0, frameRate);
            }
        }
        
		/// <summary>
		/// For each data view on the data port, the lengths of all its dimensions are added, not
		/// multiplied, and the largest total is kept. A rank-2 view with lengths 20 and 3 counts as
		/// 23, and the result is 0 when the port is missing or empty.
		/// </summary>
		private int getNumImages(Viewer viewer) {
            int maxImages = 0;
            Port dataPort = viewer.port("#DataPort");
            if (dataPort != null) {
                List pins = dataPort.pins();
                {
                    for (int i = 0; i < pins.size(); i++) {
                        Pin pin = (Pin) pins.@get(i);
                        DataView dataView = (DataView) pin.wire();
                        if (dataView != null) {
                            {
                                int total = 0;
                                for (int dimension = 0; dimension < dataView.rank(); dimension++) {
                                    total += dataView.length(dimension);
                                }
                                if (total > maxImages) {
                                    maxImages = total;
                                }
                            }
                        }
                    }
                }
            }
            return maxImages;
        }
        
		/// <summary>
		/// Holds a CineStatus value; this class assigns only stop and play.
		/// </summary>
		private int status;
        
		public virtual int getCinePlayStatus() {
            int playStatus = status;
            return playStatus;
        }
        
		public virtual double getMinimalFrameRate() {
            double minimal = CineControlCore.CineFrameRate.minimal;
            return minimal;
        }
        
		public virtual double getMaximalFrameRate() {
            double maximal = CineControlCore.CineFrameRate.maximal;
            return maximal;
        }
        
		/// <summary>
		/// The last accepted rate in frames per second, starting at 10. ModelPortListener may
		/// overwrite it with an unclamped initialRate, which stays unclamped until the next
		/// setCineFrameRate.
		/// </summary>
		private double rate;
        
		public virtual double getCineFrameRate() {
            double frameRate = rate;
            return frameRate;
        }
        
		/// <summary>
		/// The rate is clamped to the range from 1 to 30. Without a cine model the call is ignored,
		/// and rate is not stored either. MPR and 3D run three ticks per frame, so 10 fps gives an
		/// interval of 1000 / (10 × 3) ≈ 33 ms.
		/// </summary>
		public virtual void  setCineFrameRate(double frameRate) {
            double validRate = getValidFrameRate(frameRate);
            if (cineModel == null) {
                return;
            }
            if (cineType == CineControlCore.CineType.type2D) {
                set2DCineFrameRate(validRate);
            } else {
                if (validRate > 0.0) {
                    ui.setTimerInterval(Utilities.doubleToInt(1.0 / (validRate * 3.0) * 1000.0));
                }
            }
            rate = validRate;
        }
        
		/// <summary>
		/// Holds one of the CineEndPolicy strings. It is compared to literals, so any other string
		/// falls through every policy branch.
		/// </summary>
		private String endPolicy;
        
		public virtual String getCineEnd() {
            return endPolicy;
        }
        
		/// <summary>
		/// Ignored without a cine model. It resets positive so that a 3D rotation restarts forward,
		/// and for 2D it routes the policy the same way animate2D routes the play flag.
		/// </summary>
		public virtual void  setCineEnd(String end) {
            if (cineModel == null) {
                return;
            }
            endPolicy = end;
            positive = true;
            if (cineType == CineControlCore.CineType.type2D) {
                if (cineController != null && synchronizer != null) {
                    List viewers = cineController.getViewers();
                    int count = viewers.size();
                    if (count > 0) {
                        DataSet synchronizerModel = synchronizer.getModel();
                        synchronizerModel.setAt(1074221347, 0, end);
                    } else {
                        cineModel.setAt(1074221347, 0, end);
                    }
                } else {
                    cineModel.setAt(1074221347, 0, end);
                }
            }
            // "stick" can stop the timer at a stack end while status stays play, so switching a
            // playing MPR cine to another policy restarts the timer.
            if (!StringImpl.equals(endPolicy, "stick") && !ui.getTimerEnabled() && status == CineControlCore.CineStatus.play && cineType == CineControlCore.CineType.typeMPR) {
                ui.startTimer();
            }
        }
        
		/// <summary>
		/// Only an MPR cine with a connected controller registers for finish-operation notices on
		/// its viewer.
		/// </summary>
		private void  listenToFinishOperation(bool listen) {
            if (cineType != CineControlCore.CineType.typeMPR || cineController == null) {
                return;
            }
            cineController.listenToFinishOperation(viewer, listen);
        }
        
        /// <summary>
        /// A synchronized instance method locks this, the same lock that fireCineControlChanged
        /// takes while it copies the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  addCineControlChangeListener(CineControlCore.CineModelChangeListener l) {
            cineChangeListeners.add(l);
        }
        
        [MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void  removeCineControlChangeListener(CineControlCore.CineModelChangeListener l) {
            cineChangeListeners.remove(l);
        }
        
		/// <summary>
		/// The current cell's image decides the type. An image without the volume tag is 2D. With
		/// the tag, the first Render3D node's type string, compared case-insensitively, picks
		/// Volume or Reformatter. A missing cell, data view, image or Render3D node, or any other
		/// type string, gives NoViewer.
		/// </summary>
		public static int getViewerType(Viewer viewer) {
            Viewer.Cell cell = getCurrentCell(viewer);
            if (cell != null) {
                DataView dataView = getDataView(viewer);
                if (dataView != null) {
                    DataNode image = dataView.image(cell.getDataPoint());
                    if (image != null) {
                        if (image.contains(537350401)) {
                            DataSet render3D = (DataSet)image.select(".//volume:Render3D")[0];
                            if (render3D != null) {
                                String renderType = render3D.getStringAt(537350473, 0, "");
                                if (StringImpl.equalsIgnoreCase(renderType, "VOLUME")) {
                                    return CineControlCore.ViewerType.Volume;
                                } else if (StringImpl.equalsIgnoreCase(renderType, "REFORMAT")) {
                                    return CineControlCore.ViewerType.Reformatter;
                                }
                            }
                        } else {
                            return CineControlCore.ViewerType.Viewer2D;
                        }
                    }
                }
            }
            return CineControlCore.ViewerType.NoViewer;
        }
        
		/// <summary>
		/// The cine's own viewer always counts. A 3D cine counts only that viewer, a 2D cine also
		/// counts the controller's viewers, and an MPR cine counts any viewer whose data port
		/// carries a data view equal to one of the controller's.
		/// </summary>
		public virtual bool isViewerInCine(Viewer viewer) {
            bool inCine = false;
            if (viewer == this.viewer) {
                inCine = true;
            } else if (cineType == CineControlCore.CineType.type2D && cineController != null) {
                List viewers = cineController.getViewers();
                int count = viewers.size();
                if (count > 0) {
                    {
                        for (int i = 0; i < count; i++) {
                            Viewer cineViewer = (Viewer) viewers.@get(i);
                            if (cineViewer == viewer) {
                                inCine = true;
                                break;
                            }
                        }
                    }
                }
            } else if (cineType == CineControlCore.CineType.typeMPR && cineController != null) {
                List dataViews = cineController.getDataViews();
                int count = dataViews.size();
                Port dataPort = viewer.port("#DataPort");
                if (dataPort != null && count > 0) {
                    List pins = dataPort.pins();
                    {
                        for (int i = 0; i < pins.size(); i++) {
                            DataView viewerData = (DataView) ((Pin) pins.@get(i)).wire();
                            {
                                for (int j = 0; j < count; j++) {
                                    // The controller's data-view list holds pins, so each one is
                                    // unwrapped to its wired view before comparing. break leaves
                                    // only this inner loop, but inCine stays true.
                                    DataView cineData = (DataView) ((Pin) dataViews.@get(j)).wire();
                                    if (viewerData != null && viewerData.Equals(cineData)) {
                                        inCine = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return inCine;
        }
        
		/// <summary>
		/// Returns the view wired to the first active pin name that the data port contains. It
		/// returns null for a null viewer, when no name matches, or when the matching pin has
		/// nothing wired.
		/// </summary>
		public static DataView getDataView(Viewer viewer) {
            DataView dataView = null;
            if (viewer == null) {
                return dataView;
            }
            {
                String[] pinNames = null;
                pinNames = activePins(viewer);
                {
                    for (int i = 0; i < pinNames.Length; i++) {
                        if (!viewer.port("#DataPort").contains(pinNames[i])) {
                            continue;
                        }
                        Port dataPort = viewer.port("#DataPort");
                        if (dataPort == null) {
                            return dataView;
                        }
                        Pin pin = dataPort.pin(pinNames[i]);
                        if (pin == null) {
                            return dataView;
                        }
                        dataView = (DataView) pin.wire();
                        return dataView;
                    }
                }
            }
            return dataView;
        }
        
		/// <summary>
		/// For MPR every grouped presentation is recalculated, and for 3D only the viewer's current
		/// presentation; a 2D cine touches none.
		/// </summary>
		private void  recalculateMeasurements() {
            if (cineType == CineControlCore.CineType.typeMPR) {
                if (cineController != null) {
                    List presentations = cineController.getGroupedPresentations();
                    {
                        for (int count = presentations.size(), i = 0; i < count; i++) {
                            DataSet presentation = (DataSet) presentations.@get(i);
                            MeasureUtils.recalculateMeasurements(presentation);
                        }
                    }
                }
            } else if (cineType == CineControlCore.CineType.type3D && viewer != null) {
                DataSet presentation = ViewerInfo.getCurrentPresentation(viewer);
                MeasureUtils.recalculateMeasurements(presentation);
            }
        }
        
		/// <summary>
		/// Uses the same selection as recalculateMeasurements, so the presentations that are hidden
		/// are the ones that are later restored.
		/// </summary>
		private void  hideMeasurements(bool hide) {
            if (cineType == CineControlCore.CineType.typeMPR) {
                if (cineController != null) {
                    List presentations = cineController.getGroupedPresentations();
                    {
                        for (int count = presentations.size(), i = 0; i < count; i++) {
                            DataSet presentation = (DataSet) presentations.@get(i);
                            hidePresentationMeasurements(presentation, hide);
                        }
                    }
                }
            } else if (cineType == CineControlCore.CineType.type3D && viewer != null) {
                DataSet presentation = ViewerInfo.getCurrentPresentation(viewer);
                hidePresentationMeasurements(presentation, hide);
            }
        }
        
		/// <summary>
		/// Hiding drops any old cache aspect, moves every measurement into a fresh data set and
		/// keeps that set as an aspect only if it received content. Unhiding restores from the
		/// aspect and removes it. A second hide without an unhide discards the first cache.
		/// </summary>
		private void  hidePresentationMeasurements(DataSet ps, bool hide) {
            if (ps != null) {
                if (hide) {
                    if (ps.aspects(ps).contains(536973312)) {
                        ps.aspects(ps).remove(536973312);
                    }
                    DataSet cache = ContextBroker.infospace().createDataSet(Dicom.PresentationState);
                    MeasureUtils.removeAllMeasurements(ps, cache, true);
                    if (cache.contains(7340033)) {
                        ps.aspects(ps).set(536973312, cache);
                    }
                } else if (ps.aspects(ps).contains(536973312)) {
                    DataSet cache = (DataSet) ps.aspects(ps).get(536973312);
                    MeasureUtils.restoreCachedMeasurements(ps, cache);
                    ps.aspects(ps).remove(536973312);
                }
            }
        }
        
		/// <summary>
		/// For example, 0.5 becomes 1, 45 becomes 30 and 12 stays 12. NaN fails both comparisons
		/// and is returned unchanged.
		/// </summary>
		private double getValidFrameRate(double frameRate) {
            double validRate;
            if (frameRate < CineControlCore.CineFrameRate.minimal) {
                validRate = CineControlCore.CineFrameRate.minimal;
            } else if (frameRate > CineControlCore.CineFrameRate.maximal) {
                validRate = CineControlCore.CineFrameRate.maximal;
            } else {
                validRate = frameRate;
            }
            return validRate;
        }
        
		/// <summary>
		/// The focused cell wins. Without one, the cell index stored in the viewer model's layout
		/// data set is used, with 0 as its default, and without a layout the first cell is used.
		/// </summary>
		private static Viewer.Cell getCurrentCell(Viewer viewer) {
            if (viewer.focusedCell() != null) {
                return viewer.focusedCell();
            }
            {
                DataSet layout = ((Actor) viewer).getModel().getDataSetAt(1074221314, 0, (DataSet) null);
                if (layout != null) {
                    int cellIndex = layout.getIntAt(1074221068, 0, 0);
                    return viewer.cell(cellIndex);
                }
            }
            return viewer.cell(0);
        }
        
        /// <summary>
        /// The port names passed to port(), one per port definition in the constructor.
        /// </summary>
        public const String MODEL = "#ModelPort";
        
        public const String SYNCH = "#SynchronizerPort";
        
        public const String CONTROLLER = "#ControllerPort";
        
        public const String INTERACTOR = "#InteractorPort";
        
		/// <summary>
		/// The listeners are kept in fields. interactorModelSink in particular must be the same
		/// instance when InteractorPortListener adds it to and removes it from the sentry.
		/// </summary>
		private Portal.Listener modelPortSink;
        
		private Portal.Listener synchronizerPortSink;
        
		private Portal.Listener controllerPortSink;
        
		private Portal.Listener interactorPortSink;
        
		private StateChangeListener interactorModelSink;
        
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
		public override Object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
		/// <summary>
		/// Guarded by the lock on this; it is read only through a snapshot.
		/// </summary>
		private List cineChangeListeners;
        
		private Viewer viewer;
        
		/// <summary>
		/// A viewer requested while playing; playCine applies it.
		/// </summary>
		private Viewer quedViewer;
        
		/// <summary>
		/// The 3D or MPR image whose base plane is animated; null for a 2D cine.
		/// </summary>
		private DataNode renderImage;
        
		/// <summary>
		/// For 2D this is the viewer's Cine node; for MPR and 3D it is the render image's base
		/// plane. Play, stop, rate and end-policy calls do nothing while it is null.
		/// </summary>
		private DataSet cineModel;
        
		private MPRPlaneMgr mprPlaneMgr;
        
		/// <summary>
		/// The sign of incSlice is the current slice direction, which yoyo flips in animateMPR.
		/// </summary>
		private double incSlice;
        
		/// <summary>
		/// Degrees turned per 3D tick.
		/// </summary>
		private double incAngle;
        
		/// <summary>
		/// Frames per second added or removed by one key press.
		/// </summary>
		private double increment;
        
		/// <summary>
		/// The 3D rotation direction; setCineEnd resets it to forward.
		/// </summary>
		private bool positive;
        
		/// <summary>
		/// The accumulated 3D turn in degrees, tested against 0 and 360.
		/// </summary>
		private double angle;
        
		/// <summary>
		/// Key codes compared with the value that InteractorModelListener reads from the
		/// interactor's key model.
		/// </summary>
		private int slowKey;
        
		private int fastKey;
        
		/// <summary>
		/// Set only while an interactor whose model has a key data set is connected.
		/// </summary>
		private DataSentry interactorModelSentry;
        
		private CineSynchronizer synchronizer;
        
		private CineController cineController;

        /// <summary>
        /// A cine starts stopped, looping, at 10 frames per second; a step moves MPR planes by one
        /// slice and turns a volume by 5 degrees, and the minus and plus keys slow and speed it by
        /// one frame per second. The model on the model port may change the rate, step and keys.
        /// </summary>
        public CineControlCore() : base(new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(SYNCH, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(CineSynchronizer)) }),
            new Port.Definition(CONTROLLER, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(CineController)) }),
            new Port.Definition(INTERACTOR, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Interactor)) }) })
        {
            // The listener sinks are created before being added to their ports, so a connection
            // can never reach a null listener.
            cineChangeListeners = new ArrayList();
            mprPlaneMgr = new MPRPlaneMgr();
            status = CineControlCore.CineStatus.stop;
            cineType = CineControlCore.CineType.typeUnknown;
            endPolicy = CineControlCore.CineEndPolicy.loop;
            rate = 10.0;
            increment = 1.0;
            incSlice = 1.0;
            incAngle = 5.0;
            positive = true;
            // The numeric keypad minus and plus keys, taken from the Windows Forms Keys
            // enumeration.
            slowKey = (int) System.Windows.Forms.Keys.Subtract;
            fastKey = (int) System.Windows.Forms.Keys.Add;
            modelPortSink = new ModelPortListener(this);
            synchronizerPortSink = new SynchronizerPortListener(this);
            controllerPortSink = new ControllerPortListener(this);
            interactorPortSink = new InteractorPortListener(this);
            interactorModelSink = new InteractorModelListener(this);
            port(MODEL).addListener(modelPortSink);
            port(SYNCH).addListener(synchronizerPortSink);
            port(CONTROLLER).addListener(controllerPortSink);
            port(INTERACTOR).addListener(interactorPortSink);
        }

        /// <summary>
        /// Tells every listener that the play status changed.
        /// </summary>
        private void  fireCineControlChanged() {
            // The list is copied under the lock and dispatched outside it, so a listener can add
            // or remove listeners without changing the array being walked. Both the event's owner
            // and its source are this.
            Object[] listeners;
            lock (this) {
                listeners = cineChangeListeners.toArray();
            }
            CineModelChangeEvent e = new CineModelChangeEvent(this, this);
            for (int i = 0; i < listeners.Length; i++) {
                ((CineControlCore.CineModelChangeListener) listeners[i]).cineModelChanged(e);
            }
        }

        /// <summary>
        /// The names come from ViewerInfo in the order getDataView tries them.
        /// </summary>
        private static String[] activePins(Viewer viewer) {
            return ViewerInfo.getActivePins(viewer);
        }
        
        [JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>
            /// The tags of the settings that ModelPortListener reads, looked up by name through
            /// Infoset when this class is first used.
            /// </summary>
            public static readonly int increment = Infoset.tag("increment");
            public static readonly int slowKey = Infoset.tag("slowKey");
            public static readonly int fastKey = Infoset.tag("fastKey");
            public static readonly int initialRate = Infoset.tag("initialRate");
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
            public Model()
            {
            }
        }
        
        [JavaFlags(57)]
        public sealed class Infoset
        {
            public const String prefix = "cinecontrol";
            /// <summary>
            /// Loaded from the XML infoset next to this class, with the cinecontrol prefix; tag()
            /// resolves names against it.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "CineControlCoreInfoset.xml");
            [JavaFlags(8)]
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(CineControlCore.Infoset));
            }
            [JavaFlags(8)]
            public static void  init()
            {
            }
            /// <summary>
            /// Resolves an attribute name to its numeric tag through the loaded infoset's
            /// definition.
            /// </summary>
            public static int tag(String name)
            {
                int attributeTag = instance.getAttributeDefinition(name).getTag();
                return attributeTag;
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
            public Infoset()
            {
            }
        }
        
        [InnerAttribute]
        [JavaFlags(33)]
        public class CineModelChangeEvent : EventObject
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public CineModelChangeEvent(CineControlCore owner, Object source) : base(source)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
        }
        
        [InnerAttribute]
        [JavaFlags(33)]
        public class CineType
        {
            public const int typeUnknown = 0;
            public const int type2D = 1;
            public const int typeMPR = 2;
            public const int type3D = 3;
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public CineType(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaFlags(33)]
        public class CineStatus
        {
            public const int stop = 0;
            public const int play = 1;
            public const int pause = 2;
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public CineStatus(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaFlags(33)]
        public class CineEndPolicy
        {
            public const String loop = "loop";
            public const String yoyo = "yoyo";
            public const String stick = "stick";
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public CineEndPolicy(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaFlags(33)]
        public class CineFrameRate
        {
            public const double minimal = 1.0;
            public const double maximal = 30.0;
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public CineFrameRate(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaFlags(41)]
        public class ViewerType
        {
            public const int NoViewer = 0;
            public const int Viewer2D = 1;
            public const int Reformatter = 2;
            public const int Volume = 3;
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
            public ViewerType()
            {
            }
        }
        
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        public class ModelPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            /// <summary>
            /// Each setting present in the model replaces the owner's field, and the current value
            /// serves as the fallback. Absent settings keep the constructor defaults, and nothing
            /// is pushed to the timer or the cine model here.
            /// </summary>
            public virtual void  connected(Pin pin)
            {
                DataSet model = (DataSet) pin.wire();
                if (model == null)
                {
                    return;
                }
                if (model.contains(CineControlCore.Model.increment))
                {
                    owner.increment = model.getDoubleAt(CineControlCore.Model.increment, 0, owner.increment);
                }
                if (model.contains(CineControlCore.Model.slowKey))
                {
                    owner.slowKey = model.getIntAt(CineControlCore.Model.slowKey, 0, owner.slowKey);
                }
                if (model.contains(CineControlCore.Model.fastKey))
                {
                    owner.fastKey = model.getIntAt(CineControlCore.Model.fastKey, 0, owner.fastKey);
                }
                if (model.contains(CineControlCore.Model.initialRate))
                {
                    owner.rate = model.getDoubleAt(CineControlCore.Model.initialRate, 0, owner.rate);
                }
            }
            /// <summary>
            /// Settings read from a model stay in effect after it is disconnected.
            /// </summary>
            public virtual void  disconnected(Pin pin)
            {
            }
            public ModelPortListener(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        public class SynchronizerPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public virtual void  connected(Pin pin)
            {
                // Only a CineSynchronizer wire is taken, while any disconnection clears the field.
                if (pin.wire() is CineSynchronizer)
                {
                    owner.synchronizer = (CineSynchronizer) pin.wire();
                }
            }
            public virtual void  disconnected(Pin pin)
            {
                owner.synchronizer = null;
            }
            public SynchronizerPortListener(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        public class ControllerPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            public virtual void  connected(Pin pin)
            {
                // Only a CineController wire is taken, while any disconnection clears the field.
                if (pin.wire() is CineController)
                {
                    owner.cineController = (CineController) pin.wire();
                }
            }
            public ControllerPortListener(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            public virtual void  disconnected(Pin pin)
            {
                owner.cineController = null;
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        public class InteractorPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            /// <summary>
            /// When the interactor's model holds a key data set, a sentry that accepts every data
            /// set watches it and forwards changes to interactorModelSink. Without a key data set
            /// no sentry is made, and the rate keys do nothing.
            /// </summary>
            public virtual void  connected(Pin pin)
            {
                Interactor interactor = (Interactor) pin.wire();
                if (interactor != null)
                {
                    DataSet interactorModel = ((Actor) interactor).getModel();
                    DataSet keyModel = interactorModel != null?interactorModel.getDataSetAt(1074221985, 0):null;
                    if (keyModel != null)
                    {
                        owner.interactorModelSentry = new DataDomainSentry(new AllQualifier(this));
                        owner.interactorModelSentry.setDataSet(keyModel);
                        owner.interactorModelSentry.addListener(owner.interactorModelSink);
                    }
                }
            }
            /// <summary>
            /// The sentry is emptied and loses the listener before being dropped, so later key
            /// changes no longer reach this control.
            /// </summary>
            public virtual void  disconnected(Pin pin)
            {
                if (owner.interactorModelSentry == null)
                {
                    return;
                }
                owner.interactorModelSentry.setDataSet(null);
                owner.interactorModelSentry.removeListener(owner.interactorModelSink);
                owner.interactorModelSentry = null;
            }
            public InteractorPortListener(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
            [InnerAttribute]
            [JavaFlags(32)]
            [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
            public class AllQualifier : DataDomainSentry.Qualifier
            {
                [EditorBrowsable(EditorBrowsableState.Never)]
                [JavaFlags(32770)]
                private CineControlCore.InteractorPortListener owner;
                /// <summary>
                /// Accepts every candidate, so the sentry watches the whole key data set.
                /// </summary>
                public virtual bool belongs(DataSet candidate, DataSet parent)
                {
                    return true;
                }
                public AllQualifier(CineControlCore.InteractorPortListener owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                }
                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public virtual Object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
                [JavaFlags(4227073)]
                public override String  ToString()
                {
                    return ObjectImpl.jloToString(this);
                }
            }
        }
        
        [InnerAttribute]
        [JavaFlags(32)]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class InteractorModelListener : StateChangeListener
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private CineControlCore owner;
            /// <summary>
            /// Looks for an attribute change on the key tag and reads the current key, defaulting
            /// to -1. The slow key lowers the rate by increment and the fast key raises it, and the
            /// first match ends the scan. With a rate of 10 and an increment of 1, slow gives 9, an
            /// MPR interval of about 37 ms; at a rate of 1, slow gives 0, which is clamped back to
            /// 1.
            /// </summary>
            public virtual void  occurred(Object source, StateChangeEvent stateEvent)
            {
                {
                    for (int i = 0; i < stateEvent.size(); i++)
                    {
                        StateChange change = stateEvent.@get(i);
                        if (change is AttributeStateChange && ((ContentStateChange)(AttributeStateChange)change).tag() == 1074221892)
                        {
                            // The value is read from the sentry's data set rather than from the
                            // change, so the key is the one stored when the event is handled.
                            int key = owner.interactorModelSentry.getDataSet().getIntAt(1074221892, 0, -1);
                            if (key == owner.slowKey)
                            {
                                owner.setCineFrameRate(owner.getCineFrameRate() - owner.increment);
                                break;
                            }
                            else if (key == owner.fastKey)
                            {
                                owner.setCineFrameRate(owner.getCineFrameRate() + owner.increment);
                                break;
                            }
                        }
                    }
                }
            }
            public InteractorModelListener(CineControlCore owner)
            {
                this.owner = owner;
                if (owner == null)
                {
                    ObjectImpl.getClass(owner);
                }
            }
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [JavaFlags(4227073)]
            public override String  ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        
        [JavaInterfaces("1;java/util/EventListener;")]
        [JavaInterface]
        [JavaFlags(1545)]
        public interface CineModelChangeListener : EventListener
        {
            /// <summary>
            /// Called once for each play or stop, after status has been updated.
            /// </summary>
            void  cineModelChanged(CineModelChangeEvent e);
        }
    }
}

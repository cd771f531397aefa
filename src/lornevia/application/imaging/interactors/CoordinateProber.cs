/*
 * Keeps track, for each attached viewer, of which data-port pin the viewer's renderer names, and
 * turns coordinate probe replies into calls to showResult. Attaching a viewer resolves its pin
 * once and hangs a change sentry on its renderer data set. When that data set reports a change to
 * tag 1074221570, the pin name is resolved again. The finish and error listeners both pass a point
 * to showResult; the error path first maps the reply's image point through
 * ImageTransform.imageToPatient. setup hangs a graphic and a text data set under an annotation in
 * the presentation, and cleanUp removes that same pair.
 */
namespace lornevia.application.imaging.interactors {
    public partial class CoordinateProber : lornevia.imaging.viewer.KernelInteractor {
        /// <summary>
        /// Created once in the constructor with its finish and error listeners registered, so those
        /// replies come back to this instance.
        /// </summary>
        private lornevia.imaging.volume.CoordinateProbe prober;
        public lornevia.data.model.DataSet annotation;
        public lornevia.data.model.DataSet graphic;
        public lornevia.data.model.DataSet text;

        public const string COORDINATES = "#coordinates";

        public const string QUERY_STOP = "#stop";

        private bool showText;

        private bool useShadowImage;

        /// <summary>
        /// Maps each viewer to the DataDomainSentry watching its renderer data set, so detached can
        /// find the sentry to unhook.
        /// </summary>
        private java.util.HashMap viewerSentryMap;

        /// <summary>
        /// Maps each sentry to the listener added to it, so the same listener object can be removed
        /// later.
        /// </summary>
        private java.util.HashMap viewerListenerMap;

        /// <summary>
        /// Keyed by the viewer's model rather than the viewer, and holds the matched pin's name
        /// rather than the Pin; getDataViewPin turns the name back into a pin on each call.
        /// </summary>
        private java.util.HashMap viewerPinMap;

        public CoordinateProber()
            : base() {
            this.showText = false;
            this.useShadowImage = false;
            this.viewerSentryMap = new java.util.HashMap();
            this.viewerListenerMap = new java.util.HashMap();
            this.viewerPinMap = new java.util.HashMap();
            this.prober = new lornevia.imaging.volume.CoordinateProbe();
            this.prober.addFinishListener(new CoordinateProber.FinishListener(this));
            this.prober.addErrorListener(new CoordinateProber.ErrorListener(this));
        }

        public override void attached(lornevia.core.Pin pin) {
            base.attached(pin);
            if (pin.port().actor is lornevia.imaging.viewer.Viewer) {
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)pin.port().actor;
                // Resolves the pin before any sentry exists, so a viewer whose renderer already
                // names a pin gets a map entry right away.
                this.getPin(viewer);
                lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
                if (dataSet != null) {
                    // The qualifier accepts every data set, so the sentry does no filtering; the
                    // tag check happens in onModelChanged.
                    lornevia.data.model.DataDomainSentry dataDomainSentry = new lornevia.data.model.DataDomainSentry(new CoordinateProber.AcceptAllQualifier(this));
                    dataDomainSentry.setDataSet(dataSet);
                    this.viewerSentryMap.put(viewer, dataDomainSentry);
                    lornevia.data.model.StateChangeListener listener = new CoordinateProber.ModelChangeListener(this);
                    dataDomainSentry.addListener(listener);
                    // Storing the listener per sentry is what lets detached remove exactly this
                    // instance.
                    this.viewerListenerMap.put(dataDomainSentry, listener);
                }
            }
        }

        public override void detached(lornevia.core.Pin pin) {
            base.detached(pin);
            if (pin.port().actor is lornevia.imaging.viewer.Viewer) {
                lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)pin.port().actor;
                if (this.viewerSentryMap.containsKey(viewer)) {
                    lornevia.data.model.DataDomainSentry sentry = (lornevia.data.model.DataDomainSentry)this.viewerSentryMap.get(viewer);
                    if (this.viewerListenerMap.containsKey(sentry)) {
                        lornevia.data.model.StateChangeListener listener = (lornevia.data.model.StateChangeListener)this.viewerListenerMap.get(sentry);
                        sentry.removeListener(listener);
                        // Clearing the data set after removing the listener stops the sentry from
                        // watching the renderer once the viewer is gone.
                        sentry.setDataSet((lornevia.data.model.DataSet)null);
                    }
                    this.viewerSentryMap.remove(viewer);
                    this.viewerListenerMap.remove(sentry);
                }
                // The pin map is keyed by model, so the entry is removed by viewer.getModel(),
                // even when no sentry was registered.
                this.viewerPinMap.remove(viewer.getModel());
            }
        }

        /// <summary>
        /// Checks each change in the event; only attribute changes with tag 1074221570 lead to a
        /// lookup. The viewer that owns the sending sentry is found by a linear scan of
        /// viewerSentryMap, and getPin then re-reads its pin name, once per matching change.
        /// </summary>
        private void onModelChanged(lornevia.data.model.DataDomainSentry sender, lornevia.data.model.StateChangeEvent e) {
            for (int i = 0; i < e.size(); i++) {
                lornevia.data.model.StateChange stateChange = e.get(i);
                if (stateChange is lornevia.data.model.AttributeStateChange && ((lornevia.data.model.ContentStateChange)((lornevia.data.model.AttributeStateChange)stateChange)).tag() == 1074221570) {
                    java.util.Set keySet = this.viewerSentryMap.keySet();
                    bool found = false;
                    lornevia.imaging.viewer.Viewer viewer = null;
                    java.util.Iterator iter = keySet.iterator();
                    while (iter.hasNext() && !found) {
                        viewer = (lornevia.imaging.viewer.Viewer)iter.next();
                        lornevia.data.model.DataDomainSentry dataDomainSentry = (lornevia.data.model.DataDomainSentry)this.viewerSentryMap.get(viewer);
                        if (dataDomainSentry.Equals(sender)) {
                            found = true;
                        }
                    }
                    this.getPin(viewer);
                }
            }
        }

        /// <summary>
        /// Returns false as soon as presentation() or any created data set is null, and leaves the
        /// fields assigned up to that point as they are. Each call creates a new graphic and text,
        /// so repeated calls without cleanUp add another pair to the annotation.
        /// </summary>
        private bool setup() {
            lornevia.data.model.DataSet dataSet = this.presentation();
            bool result;
            if (dataSet == null) {
                result = false;
            } else {
                this.annotation = null;
                // Reuses the first annotation under tag 7340033 when one exists; otherwise a new
                // GraphicAnnotation is created and added there.
                if (dataSet.contains(7340033) && dataSet.sizeOf(7340033) > 0) {
                    this.annotation = (lornevia.data.model.DataSet)dataSet.getAt(7340033, 0);
                } else {
                    this.annotation = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicAnnotation);
                    dataSet.add(7340033, this.annotation);
                }
                if (this.annotation == null) {
                    result = false;
                } else {
                    this.graphic = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
                    if (this.graphic == null) {
                        result = false;
                    } else {
                        // The graphic gets the string "POINT" at tag 7340067 before it is added
                        // under tag 7340041.
                        this.graphic.setAt(7340067, 0, "POINT");
                        this.annotation.add(7340041, this.graphic);
                        this.text = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Text);
                        if (this.text == null) {
                            result = false;
                        } else {
                            this.annotation.add(7340040, this.text);
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rounds to two decimals by scaling by 100 and rounding to a long: 3.14159 gives 314.159,
        /// then 314, then 3.14; 3.146 gives 314.6, then 315, then 3.15.
        /// </summary>
        public virtual double round(double val) {
            long val2 = java.lang.Math.round(val * 100.0);
            val = (double)val2 / 100.0;
            return val;
        }

        /// <summary>
        /// Acts only when all three fields are set. It removes the graphic and text from the
        /// annotation but leaves the annotation in the presentation, then nulls all three, so a
        /// second call does nothing.
        /// </summary>
        public virtual void cleanUp() {
            if (this.annotation != null && this.graphic != null && this.text != null) {
                this.annotation.remove(7340041, this.graphic);
                this.annotation.remove(7340040, this.text);
                this.annotation = null;
                this.graphic = null;
                this.text = null;
            }
        }

        /// <summary>
        /// Reads the name at tag 1074221570 of the viewer's first renderer data set and looks for a
        /// #DataPort pin with that name, ignoring case. For example, a stored "Main" matches a pin
        /// named "MAIN", and "MAIN" is what is stored. When there is no name or no match, any
        /// existing map entry is left unchanged.
        /// </summary>
        private void getPin(lornevia.imaging.viewer.Viewer viewer) {
            if (viewer != null) {
                string text = null;
                lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
                if (dataSet != null && dataSet.contains(1074221570) && dataSet.sizeOf(1074221570) > 0) {
                    text = dataSet.getStringAt(1074221570, 0);
                }
                if (text != null) {
                    java.util.List list = viewer.port("#DataPort").pins();
                    lornevia.core.Pin pin = null;
                    bool flag = false;
                    // The flag ends the loop at the first match, so pin holds the matching pin
                    // rather than the last one in the list.
                    for (int i = 0; i < list.size() && !flag; i++) {
                        pin = (lornevia.core.Pin)list.get(i);
                        if (System.String.Compare(pin.name(), text, System.StringComparison.OrdinalIgnoreCase) == 0) {
                            flag = true;
                        }
                    }
                    if (flag && pin != null) {
                        this.viewerPinMap.put(viewer.getModel(), pin.name());
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when getPin never matched a pin for this viewer's model. Otherwise it looks
        /// the pin up by name on each call, so the result follows the port's current pins.
        /// </summary>
        private lornevia.core.Pin getDataViewPin(lornevia.imaging.viewer.Viewer viewer) {
            lornevia.core.Pin result;
            if (this.viewerPinMap.containsKey(viewer.getModel())) {
                string pinName = (string)this.viewerPinMap.get(viewer.getModel());
                result = viewer.port("#DataPort").pin(pinName);
            } else {
                result = null;
            }
            return result;
        }

        public class FinishListener : lornevia.imaging.volume.CoordinateProbe.Listener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private CoordinateProber owner;

            public virtual void occurred(lornevia.imaging.volume.CoordinateProbe source, lornevia.imaging.volume.CoordinateProbe.ProbeReplyArgs args) {
                // Casts the reply to FinishReplyArgs and passes the probed point to showResult
                // with false.
                lornevia.imaging.volume.CoordinateProbe.FinishReplyArgs finishReplyArgs = (lornevia.imaging.volume.CoordinateProbe.FinishReplyArgs)args;
                lornevia.toolkit.utility.Vector vector = finishReplyArgs.probedPoint();
                this.owner.showResult(vector, false);
            }

            public FinishListener(CoordinateProber owner)
                : base() {
                this.owner = owner;
            }
        }

        public class ErrorListener : lornevia.imaging.volume.CoordinateProbe.Listener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private CoordinateProber owner;

            public virtual void occurred(lornevia.imaging.volume.CoordinateProbe source, lornevia.imaging.volume.CoordinateProbe.ProbeReplyArgs args) {
                lornevia.imaging.volume.CoordinateProbe.ErrorReplyArgs errorReplyArgs = (lornevia.imaging.volume.CoordinateProbe.ErrorReplyArgs)args;
                // Converts the reply's image point to a Vector of doubles, maps it through
                // imageToPatient with the reply's image, and passes the result to showResult with
                // true.
                lornevia.toolkit.utility.Vector vector = lornevia.imaging.ImageTransform.imageToPatient(errorReplyArgs.image(), new lornevia.toolkit.utility.Vector((double)errorReplyArgs.point().x(), (double)errorReplyArgs.point().y()), true);
                this.owner.showResult(vector, true);
            }

            public ErrorListener(CoordinateProber owner)
                : base() {
                this.owner = owner;
            }
        }

        public class AcceptAllQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private CoordinateProber owner;

            /// <summary>
            /// Returns true for any data set and parent, so the sentry reports every change it
            /// sees.
            /// </summary>
            public virtual bool belongs(lornevia.data.model.DataSet dataset, lornevia.data.model.DataSet parent) {
                return true;
            }

            public AcceptAllQualifier(CoordinateProber owner)
                : base() {
                this.owner = owner;
            }
        }

        public class ModelChangeListener : lornevia.data.model.StateChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private CoordinateProber owner;

            public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent @event) {
                // Events from sources other than a DataDomainSentry are ignored, because
                // onModelChanged needs the sentry to find the viewer.
                if (source is lornevia.data.model.DataDomainSentry) {
                    this.owner.onModelChanged((lornevia.data.model.DataDomainSentry)source, @event);
                }
            }

            public ModelChangeListener(CoordinateProber owner)
                : base() {
                this.owner = owner;
            }
        }
    }
}

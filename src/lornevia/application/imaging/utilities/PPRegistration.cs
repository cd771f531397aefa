/*
 * Keeps image base-plane locations in step with registration pairs stored in a model DataSet. The
 * model arrives on a single-wire port, and images arrive through named DataView pins. Each
 * activation in the model names a pair, two pins, two points and an axis mask. Applying it writes
 * the pair's reference location onto the first image's base plane and its align location onto the
 * second. Activations are applied when the model is wired, when a data pin is wired, and when a
 * field of a pair or activation changes, reported through a sentry that observes every nested
 * DataSet.
 */
namespace lornevia.application.imaging.utilities {
    using System;
    using lornevia.application.core.interfaces;
    using lornevia.application.data.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    /// <summary>
    /// Copies stored reference and align locations from the model's registration pairs onto the
    /// base planes of the images wired to the data port.
    /// </summary>
    public class PPRegistration : lornevia.core.PortalImpl, lornevia.core.Actor {
        /// <summary>
        /// These are the port names given to port(). Activations refer to DATA wires by their pin
        /// names.
        /// </summary>
        public const System.String MODEL = "#ModelPort";
        public const System.String DATA = "#DataPort";
        
        public sealed class Infoset {
            public static void init() {
            }

            public Infoset() {
            }
            
            /// <summary>
            /// The prefix also begins the Name strings of RegPair and Activation.
            /// </summary>
            public const System.String prefix = "ppregistration";
        }
        
        public virtual lornevia.data.model.DataSet getModel() {
            lornevia.core.Port modelPort = this.port(MODEL);
            // Only the first pin of the model port is read; an empty port yields null.
            lornevia.data.model.DataSet model = modelPort.count() <= 0 ? null : (lornevia.data.model.DataSet)(modelPort.pin(0).wire());
            return model;
        }

        public virtual void setModel(lornevia.data.model.DataSet model) {
            // The comparison is by reference, so an equal but distinct DataSet is still swapped
            // in.
            lornevia.data.model.DataSet oldModel = this.getModel();
            // Setting the current model again is a no-op, so a model is never connected twice.
            if (oldModel == model) {
                return;
            }
            // The old model is disconnected before the new one is connected, so the port never
            // holds two wires at once.
            if (oldModel != null) {
                this.port(MODEL).disconnect(oldModel);
            }
            if (model != null) {
                this.port(MODEL).connect(model);
            }
        }
        
        /// <summary>
        /// These are the attribute tags of the model. The methods below use the same numbers as
        /// literals, so a changed constant must also be changed at each use.
        /// </summary>
        public sealed class Model {
            public Model() {
            }
            
            /// <summary>
            /// These two tag the sequences of pairs and activations. The nested classes tag the
            /// fields of each item.
            /// </summary>
            public const System.Int32 regpair = 1695093248;
            public const System.Int32 activation = 1695093249;
            
            public sealed class RegPair {
                public RegPair() {
                }
                
                public const System.String Name = "ppregistration:RegPair";
                public const System.Int32 name = 1695093250;
                public const System.Int32 location_ref = 1695093251;
                public const System.Int32 location_align = 1695093252;
            }
            
            public sealed class Activation {
                public Activation() {
                }
                
                public const System.String Name = "ppregistration:Activation";
                public const System.Int32 enabled = 1695093253;
                /// <summary>
                /// pin and point are read as parallel arrays. Index 0 names the reference image and
                /// its point, and index 1 names the align image and its point.
                /// </summary>
                public const System.Int32 pin = 1695093254;
                public const System.Int32 point = 1695093255;
                public const System.Int32 selected = 1695093256;
                /// <summary>
                /// The mask works per axis. A non-zero entry lets the stored coordinate overwrite
                /// that axis.
                /// </summary>
                public const System.Int32 mask = 1695093257;
            }
        }

        private void  applyActivations() {
            // A null value short-circuits the filter, so tag 0 is never read and every activation
            // applies. This overload runs when a model is wired.
            this.applyActivations(0, null);
        }

        private void  applyActivations(int tag, System.String value) {
            // The tag and value filter activations: a null value applies every activation,
            // otherwise only those whose string at tag equals value.
            if (this.getModel() == null || !this.getModel().contains(1695093249)) {
                return;
            }
            lornevia.data.model.SequenceAttribute activations = ((lornevia.data.model.SequenceAttribute)(this.getModel().get(1695093249)));
            java.util.Iterator ai = activations.iterator();
            while (ai.hasNext()) {
                lornevia.data.model.DataSet activation = (lornevia.data.model.DataSet)(ai.next());
                // Only indices 0 and 1 are compared. For the pin tag, an activation matches when
                // either of its two pins has the name. Missing entries read as an empty string.
                System.String value_1 = activation.getStringAt(tag, 0, "");
                if (value == null || value.Equals(value_1) || value.Equals(activation.getStringAt(tag, 1, ""))) {
                    this.applyActivation(activation);
                }
            }
        }

        private void  applyActivations(lornevia.data.model.DataSet regpair) {
            System.String name = null;
            if (regpair != null) {
                name = regpair.getStringAt(1695093250, 0, "");
                // An empty pair name becomes null, which makes every activation apply rather than
                // none.
                if (name.Equals("")) {
                    name = null;
                }
            }
            // Filtering by the selected tag reapplies only the activations that point at this
            // pair's name. A null pair applies them all.
            this.applyActivations(1695093256, name);
        }
        
        private void  applyActivation(lornevia.data.model.DataSet activation) {
            if (this.getModel() == null) {
                return;
            }
            // The enabled flag defaults to true, so an activation without it is applied. The
            // comparison ignores case.
            if (true.ToString().ToLower().Equals(activation.getStringAt(1695093253, 0, "true").ToLower())) {
                // The fields are reread on every call, so an edit to any of them takes effect on
                // the next apply.
                System.String[] pins = (System.String[])(activation.get(1695093254).toArray());
                int[] points = (int[])(activation.get(1695093255).toArray());
                System.String name = activation.getStringAt(1695093256, 0, "");
                int[] mask = (int[])(activation.get(1695093257).toArray());
                // Needs at least two pins and two points. The first pair gets the reference
                // location and the second the align location.
                if (pins == null || pins.Length < 2 || points == null || points.Length < 2 || mask == null) {
                    return;
                }
                this.setBaseplane(name, pins[0], points[0], mask, true);
                this.setBaseplane(name, pins[1], points[1], mask, false);
            }
        }
        
        private void  setBaseplane(System.String selected, System.String pinName, System.Int32 point, System.Int32[] mask, System.Boolean refSpace) {
            // The lookup happens before the checks below. It gives null when there is no model, no
            // pair sequence or no pair with this name.
            double[] locationGiven = this.getLocationForRegPair(selected, refSpace);
            // Skips when the pair is unnamed or unknown, or when the pin is not on the data port.
            if (pinName.Equals("") || selected.Equals("") || locationGiven == null || !(this.port(DATA).contains(pinName))) {
                return;
            }
            // The cast matches the DataView type that the constructor gives the DATA port.
            lornevia.data.DataView data = (lornevia.data.DataView)(this.port(DATA).pin(pinName).wire());
            // The point selects one image within the view. When no image is found, nothing is
            // written.
            lornevia.data.model.DataNode image = data.image(new lornevia.data.DataPoint(point));
            if (image == null) {
                return;
            }
            lornevia.data.model.DataSet basePlane = lornevia.application.data.utilities.Render3dModel.getBasePlane(image);
            if (basePlane == null) {
                return;
            }
            // This reads the tag that is written at the end. A shorter array is padded below.
            double[] location = (double[])(basePlane.get(537350422).toArray());
            double[] newLocation = new double[3];
            {
                // Mask entries that are non-zero take the stored coordinate. Other axes keep the
                // current base-plane coordinate, or 0 when it has none. Example: mask {1,0,0},
                // stored {5,6,7}, current {1,2,3} gives {5,2,3}.
                for (int i = 0; i < 3; i++) {
                    if (mask.Length > i && locationGiven.Length > i && mask[i] != 0) {
                        newLocation[i] = locationGiven[i];
                    }
                    else {
                        if (location.Length > i) {
                            newLocation[i] = location[i];
                        }
                        else {
                            newLocation[i] = 0.0;
                        }
                    }
                }
            }
            // A fresh three-element array replaces the attribute; no element of the old array is
            // modified.
            basePlane.set(537350422, newLocation);
        }
        
        /// <summary>
        /// refSpace set to true reads location_ref, and false reads location_align. Names match by
        /// exact, case-sensitive string equality.
        /// </summary>
        private double[] getLocationForRegPair(System.String name, System.Boolean refSpace) {
            if (this.getModel() == null || !this.getModel().contains(1695093248)) {
                return null;
            }
            lornevia.data.model.SequenceAttribute regPairs = ((lornevia.data.model.SequenceAttribute)(this.getModel().get(1695093248)));
            java.util.Iterator ri = regPairs.iterator();
            while (ri.hasNext()) {
                lornevia.data.model.DataSet rp = (lornevia.data.model.DataSet)(ri.next());
                // The first pair with a matching name wins; later duplicates are ignored.
                if (!(rp.getStringAt(1695093250, 0, "")).Equals(name)) {
                    continue;
                }
                return (double[])(rp.get(refSpace ? 1695093251 : 1695093252).toArray());
            }
            return null;
        }
        
        private lornevia.application.core.interfaces.Logger logger;

        /// <summary>
        /// The model port is defined with a limit of 1 and the data port with Unlimited. Their
        /// types, DataSet and DataView, match the casts in getModel and setBaseplane.
        /// </summary>
        public PPRegistration() : base(new lornevia.core.Port.Definition[] {
            new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }),
            new lornevia.core.Port.Definition(DATA, false, lornevia.core.Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.DataView)) }) }) {
            this.logger = lornevia.application.core.utilities.Log.getLogger(this);
            // Because the qualifier accepts every candidate, changes in every nested pair and
            // activation reach ModelListener.
            this.model = new lornevia.data.model.DataDomainSentry(new AllQualifier(this));
            this.modelSink = new ModelListener(this);
            this.model.addListener(this.modelSink);
            this.modelPortSink = new ModelPortListener(this);
            this.dataPortSink = new DataPortListener(this);
            this.port(MODEL).addListener(this.modelPortSink);
            this.port(DATA).addListener(this.dataPortSink);
        }
        
        public class DataPortListener : lornevia.core.Portal.Listener {
            private lornevia.application.imaging.utilities.PPRegistration container;

            public virtual void connected(lornevia.core.Pin pin) {
                // A newly wired data pin reapplies only the activations that list its name as a
                // pin.
                container.applyActivations(1695093254, pin.name());
            }

            /// <summary>
            /// Unwiring a data pin leaves that image's base plane as it was last written.
            /// </summary>
            public virtual void disconnected(lornevia.core.Pin pin) {
            }

            public DataPortListener(lornevia.application.imaging.utilities.PPRegistration container) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }
        }
        
        private lornevia.core.Portal.Listener dataPortSink;
        
        public class ModelPortListener : lornevia.core.Portal.Listener {
            private lornevia.application.imaging.utilities.PPRegistration container;

            public virtual void connected(lornevia.core.Pin pin) {
                lornevia.data.model.DataSet model = (lornevia.data.model.DataSet)(pin.wire());
                if (model == null) {
                    return;
                }
                // The sentry is pointed at the model before anything is applied, so later edits to
                // this DataSet are reported to ModelListener.
                container.model.setDataSet(model);
                container.applyActivations();
            }
            
            public virtual void disconnected(lornevia.core.Pin pin) {
                // Clearing the sentry stops edits to the detached model from triggering applies.
                // Base planes keep their last values.
                container.model.setDataSet(null);
            }

            public ModelPortListener(lornevia.application.imaging.utilities.PPRegistration container) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }
        }
        
        private lornevia.core.Portal.Listener modelPortSink;
        
        /// <summary>
        /// This holds the change-tracking sentry, not the DataSet itself. getModel reads the port
        /// instead.
        /// </summary>
        private readonly lornevia.data.model.DataSentry model;
        
        private readonly lornevia.data.model.StateChangeListener modelSink;
        
        public class ModelListener : lornevia.data.model.StateChangeListener {
            private lornevia.application.imaging.utilities.PPRegistration container;

            /// <summary>
            /// Each attribute change in one event is handled separately. A change that touches
            /// several fields of one activation therefore applies it once per field.
            /// </summary>
            public virtual void occurred(System.Object source, lornevia.data.model.StateChangeEvent e) {
                for (int i = 0; i < e.size(); i++) {
                    if (!(e.get(i) is lornevia.data.model.AttributeStateChange)) {
                        continue;
                    }
                    lornevia.data.model.AttributeStateChange asc = (lornevia.data.model.AttributeStateChange)(e.get(i));
                    // Sequence-level changes are ignored here. Pair field changes reapply by pair
                    // name, and activation field changes reapply that one activation.
                    switch (asc.tag()) {
                        case 1695093248:
                        case 1695093249:
                        {
                            break;
                        }
                        
                        case 1695093250:
                        case 1695093251:
                        case 1695093252:
                        {
                            // e.getSource() is cast to the DataSet whose field changed: a pair in
                            // this case, an activation in the case below.
                            container.applyActivations((lornevia.data.model.DataSet)(e.getSource()));
                            break;
                        }
                        
                        case 1695093253:
                        case 1695093254:
                        case 1695093255:
                        case 1695093256:
                        case 1695093257:
                        {
                            container.applyActivation((lornevia.data.model.DataSet)(e.getSource()));
                            break;
                        }
                        
                        default:
                        {
                            break;
                        }
                        
                    }
                }
            }

            public ModelListener(lornevia.application.imaging.utilities.PPRegistration container) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }
        }
        
        public class AllQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
            private lornevia.application.imaging.utilities.PPRegistration container;

            /// <summary>
            /// Every candidate is accepted regardless of its parent, so the sentry tracks the whole
            /// model tree.
            /// </summary>
            public virtual System.Boolean belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
                return true;
            }

            public AllQualifier(lornevia.application.imaging.utilities.PPRegistration container) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }
        }
    }
}

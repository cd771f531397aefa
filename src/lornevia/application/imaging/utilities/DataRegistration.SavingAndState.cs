using java.awt.geom;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.utility;

namespace lornevia.application.imaging.utilities {
    /// <summary>
    /// The state of the registration members, as their methods use it.
    /// </summary>
    public partial class DataRegistration {
        private static readonly Port.Definition[] portDefinitions = new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(DATA, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
            new Port.Definition(SCOPE, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.imaging.activator.PresentationScope)) }),
            new Port.Definition(PERSISTENCE, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(Persistence)) }),
            new Port.Definition(INPUT, false, Port.Definition.Unlimited, Port.Definition.Anything) };

        /// <summary>
        /// Saved registrations go to the registration folder (Janitor's preference, which also
        /// cleans it), as "&lt;reference&gt;_&lt;compare&gt;.xml"; the identifier preference, split
        /// on "/", names them to a persistence.
        /// </summary>
        public DataRegistration() : base(portDefinitions) {
            logger = Log.getLogger(this);
            Infoset.init();
            java.lang.Class janitor = java.lang.Class.FromType(typeof(Janitor));
            java.lang.Class klass = java.lang.Class.FromType(typeof(DataRegistration));
            saveEnabled = lornevia.util.Preference.getBoolean(klass, MiscInfo.EnabledPreference, true);
            syncModality = lornevia.util.Preference.getBoolean(klass, MiscInfo.SyncModalityPreference, true);
            savePath = Locator.getAbsolutePath(lornevia.util.Preference.getString(janitor, Janitor.REGISTRATION_PATH_PREFERENCE, Janitor.REGISTRATION_PATH_DEFAULT));
            java.util.StringTokenizer tokens = new java.util.StringTokenizer(lornevia.util.Preference.getString(janitor, Janitor.REGISTRATION_ID_PREFERENCE, Janitor.REGISTRATION_ID_DEFAULT), "/");
            identifier = new string[tokens.countTokens()];
            for (int i = 0; i < identifier.Length; i++) {
                identifier[i] = tokens.nextToken();
            }
            lock (java.lang.Class.FromType(typeof(DataRegistration))) {
                if (pairIdDataSet == null) {
                    pairIdDataSet = ContextBroker.infospace().createDataSet(Model.Pair.Name);
                }
                if (!saveDirInitialized) {
                    new java.io.File(savePath).mkdirs();
                    saveDirInitialized = true;
                }
            }
            postmaster = (lornevia.toolkit.Postmaster)((ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
            modelPortSink = new ModelPortListener(this);
            persistencePortSink = new PersistencePortListener(this);
            port(MODEL).addListener(modelPortSink);
            port(PERSISTENCE).addListener(persistencePortSink);
        }

        /// <summary>
        /// Rotates dst from src the way memberTranslate moves its centre: towards the reference by
        /// the source's activation rotation R, away from it by R transposed.
        /// </summary>
        private void memberRotate(Member src, Member dst) {
            if (!src.group().registration().enabled()) {
                return;
            }
            if (!src.isOperationInitialized(Operations.Orientation))
                return;

            Matrix rotation = dst.isReference() ? src.activation().rotation() : dst.activation().rotation().transpose();
            dst.beginUpdate();
            dst.upvect(Vector.multiply(rotation, src.upvect()));
            dst.normal(Vector.multiply(rotation, src.normal()));
            dst.endUpdate();
        }

        /// <summary> Saves every compare activation of the registration against its reference series.</summary>
        private void saveRegistration(Registration registration) {
            string refUid = registration.refSeriesInstanceUid();
            java.util.Iterator iter = registration.activations().iterator();
            while (iter.hasNext()) {
                Activation activation = (Activation)iter.next();
                string cmpUid = registration.seriesInstanceUid(activation);
                if (activation != registration.reference() && refUid.Length > 0 && cmpUid != null && cmpUid.Length > 0) {
                    savePair(new PairID(this, refUid, cmpUid), activation);
                }
            }
        }

        /// <summary> Saves the activation holding the compare series against the reference series, if any.</summary>
        public virtual void saveCurrentXform(string refSeriesUid, string cmpSeriesUid) {
            if (model == null)
                return;
            java.util.Iterator registrations = model.registrations().iterator();
            while (registrations.hasNext()) {
                Registration registration = (Registration)registrations.next();
                if (!refSeriesUid.Equals(registration.refSeriesInstanceUid()))
                    continue;
                java.util.Iterator iter = registration.activations().iterator();
                while (iter.hasNext()) {
                    Activation activation = (Activation)iter.next();
                    if (activation != registration.reference() && cmpSeriesUid.Equals(registration.seriesInstanceUid(activation))) {
                        savePair(new PairID(this, refSeriesUid, cmpSeriesUid), activation);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the pair (its series and a copy of the activation) through the first persistence
        /// that saves, else to its file, and links the pair in the registration graph.
        /// </summary>
        private void savePair(PairID pairID, Activation activation) {
            DataSet pair = ContextBroker.infospace().createDataSet(Model.Pair.Name);
            pair.setAt(Model.Pair.referenceSeriesInstanceUid, 0, pairID.getRefUid());
            pair.setAt(Model.Pair.compareSeriesInstanceUid, 0, pairID.getCmpUid());
            pair.add(Model.Registration.activation, (DataSet)activation.dataset().copy());

            bool saved = false;
            java.util.Iterator pins = port(PERSISTENCE).pins().iterator();
            while (pins.hasNext() && !saved) {
                Pin pin = (Pin)pins.next();
                Persistence per = (Persistence)pin.wire();
                if (per != null && per.isSaveSupported()) {
                    saved = per.save(getIdentifier(), pairID.combineRef_CmpSeriesUIDs(), pair);
                }
            }
            if (!saved) {
                string fileName = getSavePath() + java.io.File.separator + pairID.combineFileName();
                try {
                    new java.io.File(getSavePath()).mkdirs();
                    System.IO.File.WriteAllText(fileName, pair.toXmlString());
                } catch (System.Exception e) {
                    logger.error("Could not save the registration to [" + fileName + "] (" + e + ").");
                    return;
                }
            }
            logger.info("Saved registration [" + pairID.combineRef_CmpSeriesUIDs() + "].");
            lock (pairIdDataSet) {
                if (graph != null) {
                    graph.addNode(pairID.getRefUid());
                    graph.addNode(pairID.getCmpUid());
                    graph.addEdge(pairID.getRefUid(), pairID.getCmpUid(), 2);
                }
            }
        }

        /// <summary> The pair saved in its file, or null when there is none or it can't be read.</summary>
        private DataSet loadFromFile(PairID pairID) {
            java.io.File file = new java.io.File(getSavePath() + java.io.File.separator + pairID.combineFileName());
            if (!file.isFile()) {
                return null;
            }
            java.io.Reader reader = null;
            try {
                reader = new java.io.FileReader(file);
                return (DataSet)DataReader.read(reader, ContextBroker.infospace());
            } catch (System.Exception e) {
                logger.error("Could not read the registration [" + file.getPath() + "] (" + e + ").");
                return null;
            } finally {
                if (reader != null) {
                    reader.close();
                }
            }
        }

        /// <summary> The pairs saved as files ("&lt;reference&gt;_&lt;compare&gt;.xml").</summary>
        private java.util.ArrayList getAllPairIDs() {
            java.util.ArrayList pairIDs = new java.util.ArrayList();
            java.io.File[] files = new java.io.File(getSavePath()).listFiles();
            for (int i = 0; files != null && i < files.Length; i++) {
                PairID pairID = new PairID(this);
                if (files[i].isFile() && files[i].getName().EndsWith(".xml") && pairID.Parse(files[i].getName())) {
                    pairIDs.add(pairID);
                }
            }
            return pairIDs;
        }

        /// <summary>
        /// The transform from the compare series to the reference series, composed along the
        /// shortest chain of saved pairs (a pair walked against its direction is inverted);
        /// null when no chain joins them.
        /// </summary>
        public virtual Xform getLastSavedXform(string refSeriesUid, string cmpSeriesUid) {
            java.util.List path;
            if (graph == null) {
                createRegistrationGraph(this);
            }
            lock (pairIdDataSet) {
                path = graph.getPathExt(refSeriesUid, cmpSeriesUid, true);
            }
            if (path == null || path.size() == 0) {
                return null;
            }
            double scale = 1.0;
            Vector translation = new Vector(0.0, 0.0, 0.0);
            Matrix rotation = Matrix.identity();
            string current = refSeriesUid;
            for (int i = 0; i < path.size(); i++) {
                Graph.Neighbour hop = (Graph.Neighbour)path.get(i);
                bool forward = hop.LinkType == Graph.LinkType.Outgoing;
                DataSet activation = loadRegActivation(forward ? new PairID(this, current, hop.Name) : new PairID(this, hop.Name, current));
                if (activation == null) {
                    return null;
                }
                double s = activation.getDoubleAt(Model.Registration.Activation.scale, 0, 1.0);
                Vector t = activation.contains(Model.Registration.Activation.translation) ? new Vector((double[])activation.get(Model.Registration.Activation.translation).toArray()) : new Vector(0.0, 0.0, 0.0);
                Matrix r = rotationOf(activation);
                if (!forward) {
                    r = r.transpose();
                    t = Vector.multiply(r, t).negate();
                    s = 1.0 / s;
                }
                translation = Vector.add(Vector.multiply(rotation, t), translation);
                rotation = Matrix.multiply(rotation, r);
                scale *= s;
                current = hop.Name;
            }
            double[] rot = new double[9];
            for (int j = 0; j < 9; j++) {
                rot[j] = rotation.get(j / 3, j % 3);
            }
            return new Xform(rot, Vector.toArray(translation), new double[] { scale, scale, scale });
        }

        /// <summary> The rotation of an activation, its nine values row by row (identity when unset).</summary>
        private static Matrix rotationOf(DataSet activation) {
            Matrix m = Matrix.identity();
            if (activation != null && activation.contains(Model.Registration.Activation.rotation)) {
                double[] values = (double[])activation.get(Model.Registration.Activation.rotation).toArray();
                for (int j = 0; j < 9; j++) {
                    m.set(j / 3, j % 3, values[j]);
                }
            }
            return m;
        }

        private partial class Activation {
            public virtual Matrix rotation() {
                return rotationOf(this.activation.getDataSet());
            }

            /// <summary> Back to no transform: scale 1, no translation, no rotation.</summary>
            public virtual void clear(bool notify) {
                update(1.0, new Vector(0.0, 0.0, 0.0), Matrix.identity(), notify);
            }
        }

        private abstract partial class Member {
            /// <summary> The registration the member belongs to.</summary>
            internal DataRegistration registration;
            /// <summary> The group (registration of one pair of series) the member is in.</summary>
            internal DataRegistration.Group memberGroup;
            /// <summary> The member's model: name, pin, point, modality, scope and series.</summary>
            internal DataSentry member;
            internal StateChangeListener memberSink;
            internal Portal.Listener dataPortSink;
            internal lornevia.data.DataSource.ChangeListener dataViewSink;
            internal StateChangeListener displayedAreaSink;
            /// <summary> The data view on the member's pin, its image and presentation there.</summary>
            internal DataView view;
            internal DataNode imageNode;
            internal DataNode presentationNode;
            /// <summary> Original (0), saved (1) and current (2) geometry.</summary>
            internal DataRegistration.Member.Checkpoint[] checkpoints;
            /// <summary> Follows the displayed area selection of the presentation.</summary>
            internal DataSentry displayedAreaSentry;
            /// <summary> 0 idle, 1 one update, 2 batched update, 3 initialising or handling a user change.</summary>
            internal int displayedAreaGate;
            /// <summary> The displayed area corners last seen.</summary>
            internal Point2D oldTLHC;
            internal Point2D oldBRHC;
            /// <summary> The displayed area centre before the last change.</summary>
            internal Vector lastDaCenter;
            /// <summary> A new series UID seen by checkImage, waiting to be written.</summary>
            internal string seriesUid;

            /// <summary> The image the member's geometry is taken from (null when unavailable).</summary>
            public abstract DataNode sourceImage();
            /// <summary> Sets up the member's geometry from its bound image.</summary>
            public abstract void initMember();
            /// <summary> Writes the member's scale and displayed area centre to the displayed area.</summary>
            public abstract void updateDisplayedArea();
            /// <summary> Takes the member's scale and displayed area centre from a changed displayed area.</summary>
            public abstract void displayedAreaChanged();

            public sealed partial class Gates {
                internal DataRegistration.Member owner;
            }
            public sealed partial class Checkpoints {
                internal DataRegistration.Member owner;
            }
            public partial class Checkpoint {
                internal DataRegistration.Member owner;
                internal Vector center;
                internal Vector size;
                internal Vector dimensions;
                internal Vector pixelSpacing;
                internal Vector upvect;
                internal Vector normal;
                internal java.lang.Double scale;
                internal Vector daCenter;
            }
            public partial class MemberSink {
                internal DataRegistration.Member owner;
            }
            public partial class DataPortSink {
                internal DataRegistration.Member owner;
            }
            public partial class DataViewSink {
                internal DataRegistration.Member owner;
            }
            public partial class DisplayedAreaSink {
                internal DataRegistration.Member owner;
            }
        }
        private partial class Member3d {
            internal DataRegistration registration3d;
            internal StateChangeListener baseplaneSink;
            /// <summary> Follows the base plane of the member's rendered image.</summary>
            internal DataSentry baseplaneSentry;
            public partial class BaseplaneSink {
                internal DataRegistration.Member3d owner;
            }
        }
        private partial class Member2d {
            internal DataRegistration registration2d;
            internal DataPoint firstPoint;
            /// <summary> The centre of the member's image stack, and the extent of its raster.</summary>
            internal Vector stackCenterVector;
            internal double[] rasterSizeArray;
        }
    }
}

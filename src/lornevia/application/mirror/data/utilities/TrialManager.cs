/*
 * Holds a configuration model on a single model port and exposes from it the measurement limits of
 * one named trial. When a data set is connected to the port, through setModel or otherwise,
 * ModelPortListener completes it with the cached template, stores it and calls initialize.
 * initialize reads the trial name from preferences and hands it to setTrialsSettings. That method
 * finds the matching trial entry and copies its nine optional limits into boxed fields, which the
 * getters return as they stand. The Portal methods only pass through to the PortalImpl built in
 * the constructor.
 */
using java.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.data.utilities
{
    public class TrialManager : Actor, Portal
    {
        /// <summary>
        /// Trial name used when the preferences name none.
        /// </summary>
        private static readonly string DEFAULT_TRIAL = "Default";

        private readonly lornevia.application.core.interfaces.Logger logger;

        /// <summary>
        /// Set by ModelPortListener on connect and cleared on disconnect; getModel reads the port,
        /// not this field.
        /// </summary>
        private DataSet model;
        private readonly PortalImpl portal;

        private readonly Portal.Listener modelPortSink;

        /// <summary>
        /// Each limit is null until a trial is applied, and stays null when the chosen trial entry
        /// lacks that attribute.
        /// </summary>
        private Double minRECISTValue, maxRECISTValue;
        private Double minCrosshairValue, maxCrosshairValue;
        private Double minVolumeValue, maxVolumeValue;
        private Integer maxNumRECIST, maxNumCrosshair, maxNumVolume;

        // Inner classes

        public sealed class Ports
        {
            public const string MODEL = "#ModelPort";
        }

        public sealed class Model
        {
            /// <summary>
            /// Each tag is resolved by name from the infoset loaded from TrialManagerInfoset.xml,
            /// when Model is first used.
            /// </summary>
            public static readonly int trial = Infoset.getTag("trial");
            public static readonly int minRECISTValue = Infoset.getTag("minRECISTValue");
            public static readonly int maxRECISTValue = Infoset.getTag("maxRECISTValue");
            public static readonly int minCrosshairValue = Infoset.getTag("minCrosshairValue");
            public static readonly int maxCrosshairValue = Infoset.getTag("maxCrosshairValue");
            public static readonly int minVolumeValue = Infoset.getTag("minVolumeValue");
            public static readonly int maxVolumeValue = Infoset.getTag("maxVolumeValue");
            public static readonly int maxNumRECIST = Infoset.getTag("maxNumRECIST");
            public static readonly int maxNumCrosshair = Infoset.getTag("maxNumCrosshair");
            public static readonly int maxNumVolume = Infoset.getTag("maxNumVolume");
            /// <summary>
            /// Tags of a trial entry (a data set of the trial attribute), which is named by its
            /// config:name.
            /// </summary>
            public sealed class TrialData
            {
                public const int name = lornevia.data.Config.name;
            }
            /// <summary>
            /// A one-slot array that serves as both the lock and the cache, so the template is
            /// loaded at most once.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[1];
            public static DataSet template()
            {
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = Preference.getTemplate(Infoset.klass(), "TrialManager.template",
                            "TrialManager.graft", "TrialDefaults.xml");
                    }
                }
                // Each caller receives a copy, so completing a model never changes the cached
                // template.
                return (DataSet) _template[0].copy();
            }
        }

        public sealed class Infoset
        {
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "TrialManagerInfoset.xml");

            public static string prefix()
            {
                return "trialmanager";
            }

            public static Class klass()
            {
                return Class.FromType(typeof (Infoset));
            }

            public static int getTag(string name)
            {
                return instance.getAttributeDefinition(name).getTag();
            }
        }

        public TrialManager()
        {
            model = null;
            portal = null;
            // Created before the portal so that it can be registered on the model port right after
            // the portal is built.
            modelPortSink = new ModelPortListener(this);
            logger = Log.getLogger(this);

            // The portal has exactly one port, MODEL, defined for DataSet values.
            portal = new PortalImpl(this,
                                    new Port.Definition[]
                                        {new Port.Definition(Ports.MODEL, true, 1, new Class[] {Class.FromType(typeof (DataSet))})});
            portal.port(Ports.MODEL).addListener(modelPortSink);

            minRECISTValue = null;
            maxRECISTValue = null;
            minCrosshairValue = null;
            maxCrosshairValue = null;
            minVolumeValue = null;
            maxVolumeValue = null;
            maxNumRECIST = null;
            maxNumCrosshair = null;
            maxNumVolume = null;
        }

        public virtual Iterator ports()
        {
            Iterator iterator = portal.ports();
            return iterator;
        }

        public virtual Port port(string name)
        {
            Port port = portal.port(name);
            return port;
        }

        public virtual void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public virtual bool containsPort(string role)
        {
            bool _containsPort = portal.containsPort(role);
            return _containsPort;
        }

        public virtual void clear()
        {
            portal.clear();
        }

        public virtual void addListener(Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        /// <summary>
        /// Setting the model that is already connected does nothing. Otherwise the old model is
        /// disconnected before the new one is connected, and null only disconnects. The listener
        /// callbacks do the rest.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet existingModel = getModel();
            if (existingModel == model)
            {
                return;
            }
            if (existingModel != null)
            {
                port(Ports.MODEL).disconnect(existingModel);
            }
            if (model != null)
            {
                port(Ports.MODEL).connect(model);
            }
        }

        public virtual DataSet getModel()
        {
            Port modelPort = port(Ports.MODEL);
            // The model is whatever is wired to the first pin of the port, or null when the port
            // has no pin.
            DataSet _model = modelPort.count() <= 0 ? null : (DataSet) modelPort.pin(0).wire();
            return _model;
        }

        private void initialize()
        {
            // Read from the lornevia/application/mirror preference node, falling back to
            // "Default".
            string trial = Preference.getString("lornevia/application/mirror", "trial", DEFAULT_TRIAL);
            setTrialsSettings(trial);
        }

        public virtual void setTrialsSettings(string trial)
        {
            // This relies on a connected model; through initialize it is reached only after the
            // listener has stored one.
            DataSet m = getModel();

            /* Find the trial in the definition of trial */
            DataSet found = null;
            for (int i = 0; i < m.sizeOf(Model.trial, 0); i++)
            {
                DataSet ds = m.getDataSetAt(Model.trial, i);
                string name = ds.getStringAt(1074221056, 0);
                // Names match ignoring case, so a preference of "default" selects an entry named
                // "Default"; when names repeat, the first match wins.
                if (name.Equals(trial, System.StringComparison.OrdinalIgnoreCase))
                {
                    found = ds;
                    break;
                }
            }

            /* If we don't find anything, return */
            if (null == found)
            {
                // An unknown trial leaves every limit as it was, including values from an earlier
                // trial.
                return;
            }

            // Every limit follows the same rule: an entry without the attribute gives null,
            // otherwise its first value is boxed. For example, an entry holding maxNumRECIST 5 and
            // no minRECISTValue yields 5 for one and null for the other.
            minRECISTValue = (found.sizeOf(Model.minRECISTValue, 0) <= 0)
                                 ? null
                                 : new Double(found.getDoubleAt(Model.minRECISTValue, 0));
            maxRECISTValue = (found.sizeOf(Model.maxRECISTValue, 0) <= 0)
                                 ? null
                                 : new Double(found.getDoubleAt(Model.maxRECISTValue, 0));
            minCrosshairValue = (found.sizeOf(Model.minCrosshairValue, 0) <= 0)
                                    ? null
                                    : new Double(found.getDoubleAt(Model.minCrosshairValue, 0));
            maxCrosshairValue = (found.sizeOf(Model.maxCrosshairValue, 0) <= 0)
                                    ? null
                                    : new Double(found.getDoubleAt(Model.maxCrosshairValue, 0));
            minVolumeValue = (found.sizeOf(Model.minVolumeValue, 0) <= 0)
                                 ? null
                                 : new Double(found.getDoubleAt(Model.minVolumeValue, 0));
            maxVolumeValue = (found.sizeOf(Model.maxVolumeValue, 0) <= 0)
                                 ? null
                                 : new Double(found.getDoubleAt(Model.maxVolumeValue, 0));
            maxNumRECIST = (found.sizeOf(Model.maxNumRECIST, 0) <= 0)
                               ? null
                               : new Integer(found.getIntAt(Model.maxNumRECIST, 0));
            maxNumCrosshair = (found.sizeOf(Model.maxNumCrosshair, 0) <= 0)
                                  ? null
                                  : new Integer(found.getIntAt(Model.maxNumCrosshair, 0));
            maxNumVolume = (found.sizeOf(Model.maxNumVolume, 0) <= 0)
                               ? null
                               : new Integer(found.getIntAt(Model.maxNumVolume, 0));
        }


        /// <summary>
        /// The getters return null for any limit the selected trial did not define, and for all
        /// limits before any trial is applied.
        /// </summary>
        public virtual Double getMinRECISTValue()
        {
            Double rs = minRECISTValue;
            return rs;
        }

        public virtual Double getMaxRECISTValue()
        {
            Double rs = maxRECISTValue;
            return rs;
        }

        public virtual Double getMinCrosshairValue()
        {
            Double rs = minCrosshairValue;
            return rs;
        }

        public virtual Double getMaxCrosshairValue()
        {
            Double rs = maxCrosshairValue;
            return rs;
        }

        public virtual Double getMinVolumeValue()
        {
            Double rs = minVolumeValue;
            return rs;
        }

        public virtual Double getMaxVolumeValue()
        {
            Double rs = maxVolumeValue;
            return rs;
        }

        public virtual Integer getMaxNumRECIST()
        {
            Integer rs = maxNumRECIST;
            return rs;
        }

        public virtual Integer getMaxNumCrosshair()
        {
            Integer rs = maxNumCrosshair;
            return rs;
        }

        public virtual Integer getMaxNumVolume()
        {
            Integer rs = maxNumVolume;
            return rs;
        }

        public class ModelPortListener : Portal.Listener
        {
            private TrialManager trialManager;

            /// <summary>
            /// The connected data set, completed from the template, becomes the model, and the
            /// limits of the trial the preferences name are taken from it.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataSet data = (DataSet) pin.wire();
                // A pin with no data set wired to it is ignored, leaving the model and the limits
                // unchanged.
                if (data != null)
                {
                    data.complete(Model.template());
                    trialManager.model = data;
                    trialManager.initialize();
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // Only the model is cleared; the limits keep the values of the last trial applied.
                trialManager.model = null;
            }

            public ModelPortListener(TrialManager manager)
            {
                trialManager = manager;
            }
        }
    }
}

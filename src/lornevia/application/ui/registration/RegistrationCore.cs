/*
 * Drives point-pair registration between a reference and an aligned data view. Port listeners
 * react as a model data set, a data registration, data views and an interaction scheme are wired.
 * Attribute listeners on the model and on the pair data set turn tag changes into activation, mode
 * and status events for registered listeners. Images whose base-plane normal passes a component
 * test feed Participant records keyed by pin; once participants and the pair model are ready,
 * checkReadiness records both series UIDs and connectParticipants posts the views and an
 * activation to the attached PPRegistration actor. Pairs of reference and aligned points live in
 * that actor's model, and updateRegistration fits a transform from them once
 * MINPOINTSFORREGISTRATION pairs exist, while manual mode caches base-plane and display-area
 * values in startRegistration so stopRegistration can derive offset, scale and rotation from what
 * changed.
 */
using System;
using java.util;
using lornevia;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.util;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.ui.registration.events;
using lornevia.application.data.utilities;
using Vector = lornevia.toolkit.utility.Vector;
using Matrix = lornevia.toolkit.utility.Matrix;

namespace lornevia.application.ui.registration
{
    /**
     * Registration object.
     */
	public class RegistrationCore : PortalImpl, Registration
	{
        readonly lornevia.application.core.interfaces.Logger logger = lornevia.application.core.utilities.Log.getLogger();

        /**
	     * A collection of listeners for changes.
	     */
		EventMulticaster multicaster = null;

        // Cached base-plane and display area attributes, keyed by decorated attribute name.
        private Map cache;

        /**
         * Number of points required for a calculation.
         */
        public const int MINPOINTSFORREGISTRATION = 4;

        /**
         * A list of RMS errors that resulted from the last calculation.
         */
        private List currentRMS = new ArrayList();

        /**
         * Total RMS error.
         */
        private double currentTotalRMS = -1;

        /**
         *  A structure to hold information related to Registration mode.
         */
        private PPRegistration ppregistration;
        /// <summary>
        /// Every PPRegistration actor seen by attached(); the first becomes current, and detached()
        /// falls back to the first remaining entry when the current one leaves.
        /// </summary>
        private List ppregistrations = new ArrayList();
        /// <summary>
        /// Name of the selected pair; the empty string means no selection, and
        /// PPRegistrationModelListener resets it to empty whenever the named pair is no longer in
        /// the pair list.
        /// </summary>
        private String currentPPRegistration = "";

        /*
         *  A structure to hold information related to 3D Model mode.
         */
        private class Participant
        {
        /**
         * Dataview and point associated with a pin.
         */
        private class DVDescriptor
        {
            /// <summary>
            /// Key under which this descriptor sits in dataViewsMap, and the text that
            /// isSpecifiedDataLoaded tests against modality prefixes.
            /// </summary>
            private String pin;
            private int point = 0;
            private DataView dataView = null;
            /// <summary>
            /// View found through the volume context aspect of the image's series; while it is null
            /// the series sentry keeps watching the series so SeriesListener can retry the lookup.
            /// </summary>
            private DataView sourceDataView = null;
            private DataNode image = null;
            /// <summary>
            /// Watches the base plane of the tracked image; its sink is the owner's
            /// BaseplaneListener, added here and again by Participant.activate.
            /// </summary>
            private DataSentry baseplaneSentry = null;
            private DataSentry seriesSentry = null;

            /// <summary>
            /// Resolves the image at the given point, watches its base plane and looks up the
            /// series' source view. Only when that lookup fails does the series sentry get the
            /// series and the series sink; when it succeeds at once, the series sentry holds no
            /// data set and no listener.
            /// </summary>
            public DVDescriptor(Participant a, String pin, DataView dataView, int point)
            {
            this.pin = pin;
            this.point = point;
            this.dataView = dataView;
            baseplaneSentry = new DataSentry();
            seriesSentry = new DataSentry();

            // The point index picks which image of the view this descriptor tracks; getPoint later
            // reports the same index.
            image = dataView.image(new DataPoint(point));
            baseplaneSentry.setDataSet(Render3dModel.getBasePlane(image));
            baseplaneSentry.addListener(a.baseplaneSink);

            sourceDataView = a.core.findSourceDataView(Render3dModel.getSeries(image));

            if (sourceDataView == null)
            {
            seriesSentry.setDataSet(Render3dModel.getSeries(image));
            seriesSentry.addListener(a.seriesSink);
            }
            }
            public String getPin()
            {
            return pin;
            }
            public DataView getDataView()
            {
            return dataView;
            }
            public int getPoint()
            {
            return point;
            }
            public void setSourceDataView(DataView sourceDataView)
            {
            this.sourceDataView = sourceDataView;
            }
            public DataView getSourceDataView()
            {
            return sourceDataView;
            }
            public void setSeriesSentry(DataSentry seriesSentry)
            {
            this.seriesSentry = seriesSentry;
            }
            public DataSentry getSeriesSentry()
            {
            return seriesSentry;
            }
            public void setBaseplaneSentry(DataSentry baseplaneSentry)
            {
            this.baseplaneSentry = baseplaneSentry;
            }
            public DataSentry getBaseplaneSentry()
            {
            return baseplaneSentry;
            }
        };

        /// <summary>
        /// Descriptors keyed by pin; addDataView ignores a pin already present, so the first view
        /// and point stored for a pin are kept.
        /// </summary>
        private Map dataViewsMap = new HashMap(10);

        public DataSet activation = null;
        /// <summary>
        /// When true, each source view found for a descriptor gets sourceDataViewSink, so changes
        /// to it rerun checkReadiness on the core.
        /// </summary>
        public bool watchSource;
        /// <summary>
        /// Set only by isSpecifiedDataLoaded, and only when both modalities match; the refSeries
        /// getters pick their descriptor by these keys and report null or -1 while they are unset.
        /// </summary>
        public String refDVPin = null;
        public String alignDVPin = null;

        /// <summary>
        /// One shared sink for every descriptor's series sentry, kept so it can be removed by
        /// reference once a source view turns up.
        /// </summary>
        private StateChangeListener seriesSink;

        /// <summary>
        /// Fires when a watched series changes; it maps the sentry back to its descriptor, retries
        /// the source-view lookup, and on success swaps the series watch for a source-view watch
        /// and reruns readiness.
        /// </summary>
        private class SeriesListener : StateChangeListener
        {
            private Participant owner;

            public SeriesListener(Participant owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
            // Match is by sentry identity, so an event from a sentry that was already cleared
            // after an earlier success finds no descriptor and is ignored.
            String dvkey = owner.getDVKeyByDataSentry((DataSentry)source);
            if (dvkey != null)
            {
            DVDescriptor dvdescr = (DVDescriptor)owner.dataViewsMap.get(dvkey);
            
            if(dvdescr != null)
            {
                dvdescr.setSourceDataView(owner.core.findSourceDataView(((DataSentry)source).getDataSet()));
                if(dvdescr.getSourceDataView() != null)
                {
                // The listener is removed and the data set released before the reference is
                // dropped, because getSeriesSentry returns null once setSeriesSentry(null) has
                // run.
                dvdescr.getSeriesSentry().removeListener(owner.seriesSink);
                dvdescr.getSeriesSentry().setDataSet(null);
                dvdescr.setSeriesSentry(null);

                // The source-view watch is added only when the participant was built with
                // watchSource; readiness is rechecked either way.
                if(owner.watchSource) dvdescr.getSourceDataView().addListener(owner.sourceDataViewSink);
                owner.core.checkReadiness();
                }
                
            }
            }
            }
        }

        /// <summary>
        /// Shared base-plane sink; activate and deactivate add and remove it on each descriptor's
        /// base-plane sentry.
        /// </summary>
        private StateChangeListener baseplaneSink;

        private class BaseplaneListener : StateChangeListener
        {
            private Participant owner;

            public BaseplaneListener(Participant owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Scans every change in the event; any attribute change carrying the center tag clears
            /// the current pair selection on the core, which rewrites the pin of each participant
            /// activation.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
            {
            for (int i = 0; i < e.size(); i++)
            {
            if(e.get(i) is AttributeStateChange)
            {
                AttributeStateChange osc = (AttributeStateChange)e.get(i);
                if(osc.tag() == 537350422 /*center*/)
                {
                owner.core.setCurrentRegistrationPair("");
                }
            }
            }
            }
        }

        /// <summary>
        /// Listener placed on source views when watchSource is true; any change on them reruns
        /// readiness.
        /// </summary>
        private lornevia.data.DataSource.ChangeListener sourceDataViewSink;

        private class SourceDataViewListener : lornevia.data.DataSource.ChangeListener
        {
            private Participant owner;

            public SourceDataViewListener(Participant owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(lornevia.data.DataSource dataSource, lornevia.data.DataSource.ChangeEvent changeEvent)
            {
            owner.core.checkReadiness();
            }
        }

        /// <summary>
        /// Back reference used by all three listeners to reach findSourceDataView, checkReadiness
        /// and setCurrentRegistrationPair.
        /// </summary>
        private RegistrationCore core;

        /// <summary>
        /// The three sinks are created once per participant and reused, so every later
        /// removeListener call can match them by reference.
        /// </summary>
        public Participant(RegistrationCore a, bool watchSource)
        {
        core = a;
        seriesSink = new SeriesListener(this);
        baseplaneSink = new BaseplaneListener(this);
        sourceDataViewSink = new SourceDataViewListener(this);
        this.watchSource = watchSource;
        }

        public Map getDataViewsMap()
        {
            return dataViewsMap;
        }

        public void setPin(String dvkey, String value)
        {

        }

        /// <summary>
        /// Stores a descriptor for a new pin, and when watching sources and the source view was
        /// found straight away, hooks the source-view sink there; a view found later is hooked by
        /// SeriesListener instead.
        /// </summary>
        public void addDataView(String pin, DataView dv, int point)
        {
            // A pin already stored keeps its first view and point; the new arguments are
            // discarded.
            if (dataViewsMap.containsKey(pin)) return;

            DVDescriptor dvdescr = new DVDescriptor(this, pin, dv, point);
            dataViewsMap.put(pin, dvdescr);

            if (watchSource && dvdescr.getSourceDataView() != null)
            {
                dvdescr.getSourceDataView().addListener(sourceDataViewSink);
            }
        }

        /// <summary>
        /// Returns the reference or aligned pin chosen by the last successful
        /// isSpecifiedDataLoaded; null before that.
        /// </summary>
        public String getPin(bool refSeries)
        {
            return (refSeries) ? refDVPin : alignDVPin;
        }

        /// <summary>
        /// Looks up the descriptor under refDVPin or alignDVPin and returns its view, or null when
        /// that pin is unset or not stored.
        /// </summary>
        public DataView getDataView(bool refSeries)
        {
        DVDescriptor dvdescr = (DVDescriptor)dataViewsMap.get((refSeries) ? refDVPin : alignDVPin);
        if (dvdescr != null)
        {
            return dvdescr.getDataView();
        }
        else return null;
        }

        /// <summary>
        /// -1 signals that no descriptor was found, as opposed to a stored point index, which
        /// starts at 0.
        /// </summary>
        public int getPoint(bool refSeries)
        {
        DVDescriptor dvdescr = (DVDescriptor)dataViewsMap.get((refSeries) ? refDVPin : alignDVPin);
        if (dvdescr != null)
        {
            return dvdescr.getPoint();
        }
        else return -1;
        }

        public DataView getSourceDataView(bool refSeries)
        {
        DVDescriptor dvdescr = (DVDescriptor)dataViewsMap.get((refSeries) ? refDVPin : alignDVPin);
        if (dvdescr != null)
        {
            return dvdescr.getSourceDataView();
        }
        else return null;
        }

        public DataSet getActivation()
        {
            return activation;
        }

        public void setActivation(DataSet activation)
        {
            this.activation = activation;
        }

        /// <summary>
        /// Hooks the base-plane sink for one pin; unknown pins and descriptors without a base-plane
        /// sentry are skipped.
        /// </summary>
        public void activate(String pin)
        {
        DVDescriptor dvdescr = (DVDescriptor)dataViewsMap.get(pin);
        if (dvdescr != null && dvdescr.getBaseplaneSentry() != null) dvdescr.getBaseplaneSentry().addListener(baseplaneSink);
        }

        public void deactivate(String pin)
        {
        DVDescriptor dvdescr = (DVDescriptor)dataViewsMap.get(pin);
        if (dvdescr != null && dvdescr.getBaseplaneSentry() != null) dvdescr.getBaseplaneSentry().removeListener(baseplaneSink);
        }

        /// <summary>
        /// Re-adds the base-plane sink for every stored pin, restoring center-change tracking after
        /// deactivate.
        /// </summary>
        public void activate()
        {
            Iterator iter = dataViewsMap.keySet().iterator();
            while (iter.hasNext())
            {
            String pin = (String)iter.next();
            activate(pin);
            }
        }

        public void deactivate()
        {
            Iterator iter = dataViewsMap.keySet().iterator();
            while (iter.hasNext())
            {
            String pin = (String)iter.next();
            deactivate(pin);
            }
        }

        /// <summary>
        /// Chooses reference and aligned pins by a case-insensitive prefix test on each pin: with
        /// refModality "CT" and alignModality "PT", pins "ct_a" and "pt_b" qualify. The first
        /// descriptor that matches each modality must already have a source view with at least one
        /// entry, or false is returned at once without trying later matches. Pins are stored only
        /// when both match; one pin may match both, so "CT" and "C" would pick "ct_a" for both
        /// roles.
        /// </summary>
        public bool isSpecifiedDataLoaded(String refModality, String alignModality)
        {
            String allowed_refpin = null;
            String allowed_alignpin = null;

            Iterator iter = dataViewsMap.values().iterator();
            while (iter.hasNext())
            {
            DVDescriptor descr = (DVDescriptor)iter.next();
            if (allowed_refpin == null && descr.getPin().ToLower().StartsWith(refModality.ToLower(), StringComparison.Ordinal))
            {
                // A missing source view, or one with no entries along dimension 0, counts as not
                // loaded.
                if (descr.getSourceDataView() == null || descr.getSourceDataView().length(0) < 1) return false;
                allowed_refpin = descr.getPin();
            }
            if (allowed_alignpin == null && descr.getPin().ToLower().StartsWith(alignModality.ToLower(), StringComparison.Ordinal))
            {
                if (descr.getSourceDataView() == null || descr.getSourceDataView().length(0) < 1) return false;
                allowed_alignpin = descr.getPin();
            }
            }

            if (allowed_refpin != null && allowed_alignpin != null)
            {
            refDVPin = allowed_refpin;
            alignDVPin = allowed_alignpin;
            return true;
            }
            else return false;
        }

        /// <summary>
        /// Finds the pin whose descriptor holds exactly this series sentry; null when none does.
        /// </summary>
        private String getDVKeyByDataSentry(DataSentry source)
        {
            Iterator iter = dataViewsMap.values().iterator();
            while (iter.hasNext())
            {
            DVDescriptor element = (DVDescriptor)iter.next();
            if (element.getSeriesSentry() == source) return element.getPin();
            }
            return null;
        }
        };

        /// <summary>
        /// Participant slots indexed by 'which', the base-plane normal component that
        /// imageQualifies tests; a null slot is skipped by the update and connect paths and makes
        /// participantsReady false.
        /// </summary>
        private Participant[] participants;

        /// <summary>
        /// Series instance UIDs of the reference and aligned source views, written by
        /// checkReadiness; isReady needs both to be non-null.
        /// </summary>
        private String[] regseriesInstanceUID = new String[2];

        /**
		* A volume framework.
		*/
        private static readonly ContextAspectFactory volumeContext = (ContextAspectFactory)ContextBroker.bindToObject("#VolumeContext");

        /**
         * Watches the model port for connections.
         */
        Portal.Listener modelPortSink;

        /// <summary>
        /// Keeps the model sentry in step with the model port and announces status after each
        /// change.
        /// </summary>
        public class ModelPortListener : Portal.Listener
        {
            private RegistrationCore owner;

            public ModelPortListener(RegistrationCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The wire is completed against the model template before the sentry takes it; a null
            /// wire leaves the sentry and status untouched.
            /// </summary>
            public virtual void connected(Pin pin)
            {
            owner.logger.info("Model set.");
            DataSet theModel = (DataSet)pin.wire();
            if (theModel != null)
            {
                theModel.complete(Registration.Model.template());
                owner.model.setDataSet(theModel);
                owner.statusChanged();
            }
            }

            /// <summary>
            /// Always clears the sentry and announces status, whatever the pin held.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
            owner.logger.info("Model unset.");
            owner.model.setDataSet(null);
            owner.statusChanged();
            }
        }

        public class PPRegistrationModelQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        /**
         * Holder of the ppregistration.
         */
        private readonly DataSentry ppregistrationModel = new DataSentry();

        /**
         * Watches ppregistrationModel for changes, notifies pair list changes.
         */
        private readonly StateChangeListener ppregistrationModelSink;

        /// <summary>
        /// Watches the pair data set: list or name changes revalidate the selection and announce a
        /// new list, while activation pin changes announce a new selection.
        /// </summary>
        public class PPRegistrationModelListener : StateChangeListener
        {
            private RegistrationCore owner;

            public PPRegistrationModelListener(RegistrationCore owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
            for (int i = 0; i < e.size(); i++)
            {
            if (e.get(i) is AttributeStateChange)
            {
                AttributeStateChange asc = (AttributeStateChange) e.get(i);
                int tag = asc.tag();
                // A change to the pair list or to a pair name may remove the selected pair, so the
                // selection is checked before listeners hear of the new list.
                if ((tag == 1695093248 /*PPRegistration.pairs*/) || (tag == 1695093250 /*PPRegistration.pair name*/))
                {
                owner.logger.debug("Pair List has changed.");
                if (owner.getRegistrationPair(owner.currentPPRegistration) == null)
                {
                    owner.logger.debug("Clearing current ppregpair selection.");
                    owner.currentPPRegistration = "";
                }
                owner.notifyPairListChanged();
                }
                else if (tag == 1695093256 /*Activation.pin*/)
                {
                // An activation pin change means the selected pair moved, for example through
                // setCurrentRegistrationPair.
                owner.notifyPairSelectionChanged();
                }
            }
            }
            }
        }

        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        /**
         * Holder of the registration model.
         */
        private readonly DataSentry model;

        /**
         * Watches model for changes.
         */
        private readonly StateChangeListener modelSink;

        /**
         * Point-pair registration of the two data views on the data port, kept in the model and in
         * the data registration that is wired; the arbitrator's interaction scheme picks the points.
         */
        public RegistrationCore(Portal owner)
            : base(owner, new Port.Definition[] {
                new Port.Definition(Registration.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
                new Port.Definition(Registration.DATA, false, Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
                new Port.Definition(Registration.REGISTRATION, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataRegistration)) }),
                new Port.Definition(Registration.ARBITRATOR, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(InteractionScheme)) }) })
        {
            // Each sink object is created before it is registered; the model sentry uses a
            // qualifier whose belongs returns true for any candidate.
            cache = new HashMap();
            participants = new Participant[2];
            modelPortSink = new ModelPortListener(this);
            registrationPortSink = new RegistrationPortListener(this);
            dataPortSink = new DataPortListener(this);
            model = new DataDomainSentry(new ModelQualifier());
            modelSink = new ModelListener(this);
            ppregistrationModelSink = new PPRegistrationModelListener(this);
            port(Registration.MODEL).addListener(modelPortSink);
            port(Registration.REGISTRATION).addListener(registrationPortSink);
            port(Registration.DATA).addListener(dataPortSink);
            model.addListener(modelSink);
            ppregistrationModel.addListener(ppregistrationModelSink);
        }

        /// <summary>
        /// Routes model attribute changes: the active flag starts or stops registration and then
        /// refreshes status, the mode tag runs modeChanged, and the start-button flag only
        /// refreshes status.
        /// </summary>
        public class ModelListener : StateChangeListener
        {
            private RegistrationCore owner;

            public ModelListener(RegistrationCore owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
            for (int i = 0; i < e.size(); i++)
            {
            if (e.get(i) is AttributeStateChange)
            {
                AttributeStateChange asc = (AttributeStateChange) e.get(i);
                int tag = asc.tag();
                if (tag == lornevia.application.ui.registration.Registration.Model.active)
                {
                owner.activeChanged();
                owner.statusChanged();
                }
                else if (tag == lornevia.application.ui.registration.Registration.Model.mode)
                {
                owner.modeChanged();
                }
                else if (tag == lornevia.application.ui.registration.Registration.Model.showstartbutton)
                {
                owner.statusChanged();
                }
            }
            }
            }
        }

        /**
         * Watches registration portal for changes.
         */
        Portal.Listener registrationPortSink;

        /// <summary>
        /// Registration wiring changes only refresh status; isAvailable reads the port on demand,
        /// so nothing is cached here.
        /// </summary>
        public class RegistrationPortListener : Portal.Listener
        {
            private RegistrationCore owner;

            public RegistrationPortListener(RegistrationCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(Pin pin)
            {
            owner.logger.info("Registration object connected.");
            owner.statusChanged();
            }

            public virtual void disconnected(Pin pin)
            {
            owner.logger.info("Registration object disconnected.");
            owner.statusChanged();
            }
        }

        /**
         * Watches data portal for changes.
         */
        Portal.Listener dataPortSink;

        public class DataPortListener : Portal.Listener
        {
            private RegistrationCore owner;

            public DataPortListener(RegistrationCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// A view of rank 0 counts as empty and adds nothing; otherwise every image along
            /// dimension 0 is tested once for each which value from 0 to 2.
            /// </summary>
            public virtual void connected(Pin pin)
            {
            DataView dv = (DataView)pin.wire();
            int length = (dv.rank() > 0) ? dv.length(0) : 0;

            owner.logger.info("DataView connected on pin [" + pin.name() + "], with length [" + length + "].");

            for (int which = 0; which < 3; which++)
            {
            if (length > 0) owner.checkForParticipants(which, pin.name(), dv);
            }
            }

            /// <summary>
            /// Any participant that uses the departing pin as its reference or aligned pin is
            /// disconnected and its slot emptied, then the views left on the data port are scanned
            /// again for that which value.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
            owner.logger.info("DataView disconnected from pin [" + pin.name() + "].");

            for (int which = 0; which < 3; which++)
            {
            Participant part = owner.participants[which];
            if (part != null && (pin.name().Equals(part.getPin(true)) || pin.name().Equals(part.getPin(false))))
            {
                owner.logger.debug("Participant [" + which + "] part of disconnected view, removing...");
                owner.disconnectParticipant(which);
                owner.participants[which] = null;

                // Look for a replacement among the remaining views.
                Iterator iter = owner.port("#DataPort").pins().iterator();
                while (iter.hasNext())
                {
                Pin other = (Pin)iter.next();
                // The departing pin is skipped by reference so its view is not offered again.
                if (other != pin)
                {
                    owner.logger.debug("Looking for replacement from view on pin [" + other.name() + "].");
                    owner.checkForParticipants(which, other.name(), (DataView)other.wire());
                }
                }
            }
            }
            }
        }

        /// <summary>
        /// True only with a model wired and a registration wired that has its own model.
        /// </summary>
        public virtual bool isAvailable()
        {
            return (getModel() != null && getRegistration() != null && getRegistration().getModel() != null);
        }

        /// <summary>
        /// A missing active value defaults to "true", so a model without that attribute counts as
        /// active; the comparison ignores case, and no model means inactive.
        /// </summary>
        public virtual bool isActive()
        {
            return (getModel() != null && getModel().getStringAt(lornevia.application.ui.registration.Registration.Model.active, 0, "true").Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes the flag as the text "true" or "false"; ModelListener then reacts to the active
        /// tag. Without a model nothing happens.
        /// </summary>
        public virtual void setActive(bool active)
        {
            if (getModel() != null)
            getModel().setAt(lornevia.application.ui.registration.Registration.Model.active, 0, active ? "true" : "false");
        }

        /**
         * Clears the registration (but not base plane calculations).
         */
        public virtual void clearRegistration()
        {
            // Sets the Clear attribute of every activation to 1; base-plane values and the cache
            // are left untouched.
            if (getRegistration() != null && getRegistration().getModel() != null)
            {
            SequenceAttribute activations = (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/);
            if (activations != null)
            {
                for (int i = 0; i < activations.size(); i++)
                {
                DataSet activation = activations.get(i);

                activation.setAt(1695093144 /*DataRegistration.Activation.Clear*/, 0, 1);
                }
            }
            }
        }

        /// <summary>
        /// Only the first pin on the registration port is consulted; null when nothing is wired.
        /// </summary>
        private DataRegistration getRegistration()
        {
            return (port("#RegistrationPort").count() > 0) ? ((DataRegistration)port("#RegistrationPort").pin(0).wire()) : null;
        }

        /**
         * Called when registration is activated/deactivated.
         */
        private void activeChanged()
        {
            // Turning on caches the current geometry; turning off applies or discards changes,
            // depending on mode.
            logger.debug("Registration turned..." + ((isActive()) ? "on" : "off"));

            if (isActive())
            {
            startRegistration();
            }
            else
            {
            stopRegistration();
            }
        }

        /// <summary>
        /// Empty string when there is no model or no mode value; callers compare case-insensitively
        /// with "point-to-point" and "manual".
        /// </summary>
        public virtual string mode()
        {
            return (getModel() != null) ? getModel().getStringAt(lornevia.application.ui.registration.Registration.Model.mode, 0, "") : "";
        }

        /// <summary>
        /// Without a model the new mode is dropped; otherwise ModelListener runs modeChanged after
        /// the write.
        /// </summary>
        public virtual void setMode(string newmode)
        {
            if (getModel() != null)
            getModel().setAt(lornevia.application.ui.registration.Registration.Model.mode, 0, newmode);
        }

        /**
         * Called when registration mode is changed.
         */
        private void modeChanged()
        {
            // Listeners hear of the new mode before pairs are removed or RMS state is reset.
            String newmode = mode();

            logger.debug("Registration Mode changed to..." + newmode);

            raiseEvent(new RegistrationModeChangedEvent(this));

            if (newmode.Equals("point-to-point", StringComparison.OrdinalIgnoreCase))
            {
            // remove any existing ppregpairs if we're moving
            // away from the manual calculations.
            removePPRegistrationsAll();

            // Make sure the interaction set is correct
            interactionSetToProber();
            }
            else
            {
            // Reset the rms error list.
            currentTotalRMS = -1;
            // Leaving point-to-point mode leaves no fit result, so -1 and an empty list mark the
            // RMS values as absent.
            currentRMS.clear();
            }
        }

        /// <summary>
        /// Defaults to visible when the model lacks the attribute; hidden when there is no model.
        /// </summary>
        public virtual bool isStartButtonVisible()
        {
            return (getModel() != null && getModel().getStringAt(lornevia.application.ui.registration.Registration.Model.showstartbutton, 0, "true").Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Same default rule as the start button: visible unless the model holds something other
        /// than "true", in any case.
        /// </summary>
        public virtual bool isManualCheckBoxVisible()
        {
            return (getModel() != null && getModel().getStringAt(lornevia.application.ui.registration.Registration.Model.showmanualcheckbox, 0, "true").Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Empty string when there is no model or no text stored.
        /// </summary>
        public virtual string getManualRegistrationText()
        {
            String txt = "";
            if (getModel() != null)
            txt = getModel().getStringAt(lornevia.application.ui.registration.Registration.Model.registrationtext, 0, txt);
            return txt;
        }

        /// <summary>
        /// Writes "true" or "false" into the Enable attribute of every activation of the wired
        /// registration; a no-op without a registration or its model.
        /// </summary>
        private void enableRegistration(bool enable)
        {
            if (getRegistration() != null && getRegistration().getModel() != null)
            {
            SequenceAttribute activations = (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/);
            if (activations != null)
            {
                for (int i = 0; i < activations.size(); i++)
                {
                DataSet activation = activations.get(i);

                activation.setAt(1695093142 /*DataRegistration.Activation.Enable*/, 0, enable ? "true" : "false");
                }
            }
            }
        }

        /**
         * Start registration.
         */
        private void startRegistration()
        {
            // Registration is disabled first and stays disabled until stopRegistration turns it
            // back on after using the cache.
            enableRegistration(false);

            // Without a connected registration object that has a model, there are no activations
            // to cache.
            SequenceAttribute activations = (getRegistration() != null && getRegistration().getModel() != null) ? (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/) : null;
            if (activations != null)
            {
            for (int i = 0; i < activations.size(); i++)
            {
                DataSet activation = activations.get(i);

                // Cache the base-plane and display area info of every member,
                // so that stopRegistration can tell what was changed.
                DataEntity[] members = activation.select("//dataregistration:Member");
                // Members come from an XPath-style select on the activation; a null result skips
                // that activation.
                if (members != null)
                {
                for (int j = 0; j < members.Length; j++)
                {
                    DataSet member = (DataSet)members[j];
                    // Image and presentation are resolved through the member's pin on the
                    // registration's data port and its point, falling back to point 0.
                    DataNode image = getImage(member);
                    DataNode presentation = getPresentation(member);

                    DataSet bp = Render3dModel.getBasePlane(image);

                    if (bp != null)
                    {
                    DataAttribute center = bp.get(537350422 /*center*/);
                    // Keys come from getDecoratedAttrName, so two members whose decorating strings
                    // match share keys and the later member's value replaces the earlier one.
                    cache.put(getDecoratedAttrName("center", member, activation), center.copy());
                    DataAttribute normal = bp.get(537350423 /*normal*/);
                    cache.put(getDecoratedAttrName("normal", member, activation), normal.copy());
                    DataAttribute upvect = bp.get(537350424 /*upvect*/);
                    cache.put(getDecoratedAttrName("upvect", member, activation), upvect.copy());
                    }

                    if (presentation != null)
                    {
                    // Only the first displayed-area item is cached; a presentation without one
                    // adds no corner entries.
                    DataSet image2D = presentation.getDataSetAt(7340122 /*DisplayedAreaSelectionSequence*/, 0);
                    if (image2D != null)
                    {
                        DataAttribute topLeft = image2D.get(7340114 /*DisplayedAreaTopLeftHandCorner*/);
                        cache.put(getDecoratedAttrName("topLeft", member, activation), topLeft.copy());
                        DataAttribute bottomRight = image2D.get(7340115 /*DisplayedAreaBottomRightHandCorner*/);
                        cache.put(getDecoratedAttrName("bottomRight", member, activation), bottomRight.copy());
                    }
                    }
                }
                }
            }
            }

            // In point-to-point mode the arbitrator is switched to the coordinate prober as
            // registration starts.
            if (mode().Equals("point-to-point", StringComparison.OrdinalIgnoreCase))
            {
            interactionSetToProber();
            }
        }

        /**
         * Stop/Apply registration.
         */
        private void stopRegistration()
        {
            // In manual mode, every registration whose align modality differs from its
            // activation's reference modality gets scale, rotation and offset derived from the
            // cache; in other modes all pairs are removed instead. Either way the cache is then
            // emptied and registration re-enabled.
            if (mode().Equals("manual", StringComparison.OrdinalIgnoreCase))
            {
            SequenceAttribute activations = (getRegistration() != null && getRegistration().getModel() != null) ? (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/) : null;
            if (activations != null)
            {
                for (int i = 0; i < activations.size(); i++)
                {
                DataSet activation = activations.get(i);

                String refModality = activation.getStringAt(1695093143 /*DataRegistration.Activation.RefModality*/, 0, "");
                SequenceAttribute registrations = (SequenceAttribute)activation.get(1695093145 /*DataRegistration.Activation.Registrations*/);
                if (registrations != null)
                {
                    for (int j = 0; j < registrations.size(); j++)
                    {
                    DataSet registration = registrations.get(j);

                    String alignModality = registration.getStringAt(1695093141 /*DataRegistration.Activation.Registration.AlignModality*/, 0, "");

                    if (!alignModality.Equals(refModality))
                    {
                        // Note that we're not recalculating the actual registration,
                        // merely how the base-plane should be moved from where
                        // it originally was.
                        double[] newscale = getNewScale(alignModality);
                        // Rotation is computed before translation because the offset is measured
                        // after applying that rotation to the aligned center.
                        double[] newrot = getNewRotation(alignModality);
                        double[] newtrans = getNewTranslation(alignModality, newrot);

                        // Only non-null results are written, so a quantity with no detected change
                        // keeps its stored value; the writes are bracketed by beginUpdate and
                        // endUpdate.
                        registration.beginUpdate();

                        if (newtrans != null) registration.set(1695093148 /*DataBestFit2D.Offset*/, newtrans);
                        if(newscale != null) registration.set(1695093147 /*DataBestFit2D.Scale*/, newscale);
                        if (newrot != null) registration.set(1695093149 /*DataBestFit2D.Rotation*/, newrot);

                        registration.endUpdate();
                    }
                    }
                }
                }
            }
            }
            else // PP's
            {
            removePPRegistrationsAll();
            }

            // Emptied after use so the next startRegistration records a fresh baseline.
            cache.clear();
            enableRegistration(true);
        }

        /*
         * Called by stopRegistration to compute the base-plane offset.
         */
        private double[] getNewTranslation(String activationName, double[] rotation)
        {
            // Calculate & set the base-plane offset for each set:
            // Don't break into multiple loops!
            SequenceAttribute activations = (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/);
            // Returns the offset for the first registration, across all activations, that has both
            // a reference and an aligned center and where either a center moved since caching or a
            // rotation was supplied; otherwise null.
            if (activations != null)
            {
            for (int i = 0; i < activations.size(); i++)
            {
                DataSet activation = activations.get(i);

                String refModality = activation.getStringAt(1695093143 /*DataRegistration.Activation.RefModality*/, 0, "");

                SequenceAttribute registrations = (SequenceAttribute)activation.get(1695093146 /*DataRegistration.Activation.Registrations*/);
                if (registrations != null)
                {
                for (int j = 0; j < registrations.size(); j++)
                {
                    DataSet registration = registrations.get(j);

                    // Set when either center differs from its cached copy; a member without a
                    // cached entry never sets it.
                    bool validSet = false;
                    DataAttribute refcenter = null;
                    DataAttribute aligncenter = null;

                    //
                    // Look for a change as determined by our cache.
                    //
                    SequenceAttribute members = (SequenceAttribute)registration.get(1695093150 /*DataRegistration.Activation.Registration.Member*/);
                    if (members != null)
                    {
                    for (int k = 0; k < members.size(); k++)
                    {
                        DataSet member = members.get(k);

                        String mmodality = member.getStringAt(1695093153 /*DataRegistration.Activation.Registration.Member.Modality*/, 0, "");

                        // Only the reference member and the member of the requested modality take
                        // part; others are ignored.
                        if (mmodality.Equals(refModality) || mmodality.Equals(activationName))
                        {
                        DataNode image = getImage(member);
                        DataSet bp = Render3dModel.getBasePlane(image);

                        if (bp != null)
                        {
                            DataAttribute center = bp.get(537350422 /*center*/);
                            DataAttribute oldcenter = (DataAttribute)cache.get(getDecoratedAttrName("center", member, activation));
                            if (oldcenter != null && !center.Equals(oldcenter)) validSet = true;
                            if (mmodality.Equals(refModality))
                            {
                            refcenter = center;
                            }
                            else
                            {
                            aligncenter = center;
                            }
                        }
                        }
                    }
                    }

                    // A supplied rotation alone is enough to compute an offset, even if neither
                    // center moved.
                    if (validSet || rotation != null)
                    {
                    //Central translation difference: vector offset from current location to new location in reference coordinate frame:
                    if (refcenter != null && aligncenter != null)
                    {
                        // Both centers are read as three doubles; the aligned center is the
                        // current location and the reference center the target.
                        Vector currentLoc = new Vector((double[]) aligncenter.getInnerArray());
                        Vector newLoc = new Vector((double[]) refcenter.getInnerArray());
                        double[] results = new double[3];
                        if (rotation != null)
                        {
                        // Offset = new − R·current, with R read row-major as getNewRotation writes
                        // it; for R the identity, current (1,2,3) and new (4,6,8) give (3,4,5),
                        // the same as the unrotated branch.
                        results[0]= newLoc.x() - currentLoc.x()*rotation[0] - currentLoc.y()*rotation[1] - currentLoc.z()*rotation[2];
                        results[1]= newLoc.y() - currentLoc.x()*rotation[3] - currentLoc.y()*rotation[4] - currentLoc.z()*rotation[5];
                        results[2]= newLoc.z()- currentLoc.x()*rotation[6] - currentLoc.y()*rotation[7] - currentLoc.z()*rotation[8];
                        }
                        else
                        {
                        results[0]= newLoc.x() - currentLoc.x();
                        results[1]= newLoc.y() - currentLoc.y();
                        results[2]= newLoc.z() - currentLoc.z();
                        }
                        return results;
                    }
                    }
                }
                }
            }
            }

            // Null tells stopRegistration to leave the stored offset unchanged.
            return null;
        }

        /*
         * Called by stopRegistration to apply base-plane scale information to
         * non-floating series.
         */
        private double[] getNewScale(String activationName)
        {
            // Calculate & set the new dimensions for each set:
            // Don't break into multiple loops!
            SequenceAttribute activations = (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/);
            // Returns a one-element scale for the first registration whose reference or aligned
            // display area changed size since caching and whose reference and aligned image and
            // presentation are all present; otherwise null.
            if (activations != null)
            {
            for (int i = 0; i < activations.size(); i++)
            {
                DataSet activation = activations.get(i);

                String refModality = activation.getStringAt(1695093143 /*DataRegistration.Activation.RefModality*/, 0, "");

                SequenceAttribute registrations = (SequenceAttribute)activation.get(1695093146 /*DataRegistration.Activation.Registrations*/);
                if (registrations != null)
                {
                for (int j = 0; j < registrations.size(); j++)
                {
                    DataSet registration = registrations.get(j);

                    // Set when a member's display area changed width or height; a move with the
                    // same size does not count.
                    bool validSet = false;
                    DataNode refImage = null;
                    DataNode alignImage = null;
                    DataNode refPresentation = null;
                    DataNode alignPresentation = null;

                    //
                    // Look for a change as determined by our cache.
                    //
                    SequenceAttribute members = (SequenceAttribute)registration.get(1695093150 /*DataRegistration.Activation.Registration.Member*/);
                    if (members != null)
                    {
                    for (int k = 0; k < members.size(); k++)
                    {
                        DataSet member = members.get(k);

                        String mmodality = member.getStringAt(1695093153 /*DataRegistration.Activation.Registration.Member.Modality*/, 0, "");

                        if (mmodality.Equals(refModality) || mmodality.Equals(activationName))
                        {
                        DataNode image = getImage(member);
                        DataNode presentation = getPresentation(member);

                        if (presentation != null)
                        {
                            DataSet image2D = presentation.getDataSetAt(7340122 /*DisplayedAreaSelectionSequence*/, 0);
                            if (image2D != null)
                            {
                            DataAttribute topLeft = image2D.get(7340114 /*DisplayedAreaTopLeftHandCorner*/);
                            DataAttribute oldTopLeft = (DataAttribute)cache.get(getDecoratedAttrName("topLeft", member, activation));
                            DataAttribute bottomRight = image2D.get(7340115 /*DisplayedAreaBottomRightHandCorner*/);
                            DataAttribute oldBottomRight = (DataAttribute)cache.get(getDecoratedAttrName("bottomRight", member, activation));

                            // Both cached corners must exist for the comparison; otherwise this
                            // member cannot mark a change.
                            if (oldTopLeft != null && oldBottomRight != null)
                            {
                                int[] topLeft_current = (int[]) topLeft.getInnerArray();
                                int[] bottomRight_current = (int[]) bottomRight.getInnerArray();

                                int[] topLeft_old = (int[]) oldTopLeft.getInnerArray();
                                int[] bottomRight_old = (int[]) oldBottomRight.getInnerArray();

                                int x_orig = bottomRight_current[0] - topLeft_current[0];
                                int y_orig = bottomRight_current[1] - topLeft_current[1];
                                int x_warp = bottomRight_old[0] - topLeft_old[0];
                                int y_warp = bottomRight_old[1] - topLeft_old[1];

                                // Example: cached corners (0,0)-(512,512) and current
                                // (10,10)-(522,522) both give 512 by 512, so no change is
                                // recorded.
                                if (x_orig != x_warp || y_orig != y_warp) validSet = true;
                            }
                            }

                            if (mmodality.Equals(refModality))
                            {
                            refImage = image;
                            refPresentation = presentation;
                            }
                            else
                            {
                            alignImage = image;
                            alignPresentation = presentation;
                            }
                        }
                        }
                    }
                    }

                    // All four of image and presentation for both roles are needed, so a
                    // registration missing either member yields no scale.
                    if (validSet && refImage != null && refPresentation != null && alignImage != null && alignPresentation != null)
                    {
                    // Only the first pixel-spacing value is used, and the display span is read
                    // from index 1 of each corner, with 0 for a missing value.
                    double refspacing = ImagingUtility.getPixelSpacing(refImage, new double[2])[0];
                    DataSet refPresentation2D = refPresentation.getDataSetAt(7340122 /*DisplayedAreaSelectionSequence*/, 0);
                    int topLeft_ref_x = refPresentation2D.getIntAt(7340114 /*DisplayedAreaTopLeftHandCorner*/, 1, 0);
                    int bottomRight_ref_x = refPresentation2D.getIntAt(7340115 /*DisplayedAreaBottomRightHandCorner*/, 1, 0);
                    double olddim_ref_x = refspacing * (bottomRight_ref_x - topLeft_ref_x);

                    double alignspacing = ImagingUtility.getPixelSpacing(alignImage, new double[2])[0];
                    DataSet alignPresentation2D = alignPresentation.getDataSetAt(7340122 /*DisplayedAreaSelectionSequence*/, 0);
                    int topLeft_align_x = alignPresentation2D.getIntAt(7340114 /*DisplayedAreaTopLeftHandCorner*/, 1, 0);
                    int bottomRight_align_x = alignPresentation2D.getIntAt(7340115 /*DisplayedAreaBottomRightHandCorner*/, 1, 0);
                    double currentdim_align_x = alignspacing * (bottomRight_align_x - topLeft_align_x);

                    // Ratio of reference width to aligned width in physical units: reference
                    // spacing 0.5 over 400 pixels gives 200, aligned spacing 1.0 over 100 pixels
                    // gives 100, so the scale is 2.0.
                    return new double[]{olddim_ref_x / currentdim_align_x};
                    }
                }
                }
            }
            }

            // Null tells stopRegistration to leave the stored scale unchanged.
            return null;
        }

        /*
         * Called by stopRegistration to apply base-plane rotation information to
         * non-floating series.
         */
        private double[] getNewRotation(String activationName)
        {
            // Calculate & set the base-plane orientations for each set:
            // Don't break into multiple loops!
            SequenceAttribute activations = (SequenceAttribute)getRegistration().getModel().get(1695093140 /*DataRegistration.Activations*/);
            // Returns a row-major 3×3 rotation for the first registration whose up vector or
            // normal changed since caching and where both reference and aligned vectors are
            // present; otherwise null.
            if (activations != null)
            {
            for (int i = 0; i < activations.size(); i++)
            {
                DataSet activation = activations.get(i);

                String refModality = activation.getStringAt(1695093143 /*DataRegistration.Activation.RefModality*/, 0, "");

                SequenceAttribute registrations = (SequenceAttribute)activation.get(1695093146 /*DataRegistration.Activation.Registrations*/);
                if (registrations != null)
                {
                for (int j = 0; j < registrations.size(); j++)
                {
                    DataSet registration = registrations.get(j);

                    // Set when either the up vector or the normal of a member differs from its
                    // cached copy.
                    bool validSet = false;
                    DataAttribute refnormal = null;
                    DataAttribute alignnormal = null;
                    DataAttribute refupvect = null;
                    DataAttribute alignupvect = null;

                    //
                    // Look for a change as determined by our cache.
                    //
                    SequenceAttribute members = (SequenceAttribute)registration.get(1695093150 /*DataRegistration.Activation.Registration.Member*/);
                    if (members != null)
                    {
                    for (int k = 0; k < members.size(); k++)
                    {
                        DataSet member = members.get(k);

                        String mmodality = member.getStringAt(1695093153 /*DataRegistration.Activation.Registration.Member.Modality*/, 0, "");

                        if (mmodality.Equals(refModality) || mmodality.Equals(activationName))
                        {
                        DataNode image = getImage(member);
                        DataSet bp = Render3dModel.getBasePlane(image);

                        if (bp != null)
                        {
                            DataAttribute upvect = bp.get(537350424 /*upvect*/);
                            DataAttribute old_upvect = (DataAttribute)cache.get(getDecoratedAttrName("upvect", member, activation));
                            DataAttribute normal = bp.get(537350423 /*normal*/);
                            DataAttribute old_normal = (DataAttribute)cache.get(getDecoratedAttrName("normal", member, activation));

                            // A missing cache entry for either vector is not treated as a change.
                            if ((old_upvect != null && !upvect.Equals(old_upvect)) ||
                                (old_normal != null && !normal.Equals(old_normal))) validSet = true;

                            if (mmodality.Equals(refModality))
                            {
                            refupvect = upvect;
                            refnormal = normal;
                            }
                            else
                            {
                            alignupvect = upvect;
                            alignnormal = normal;
                            }
                        }
                        }
                    }
                    }

                    // Without a change no rotation is computed, and getNewTranslation then needs a
                    // moved center to produce an offset.
                    if (validSet)
                    {
                    if (refupvect != null && alignupvect != null && refnormal != null && alignnormal != null)
                    {
                        // Begin Rotation Calculations for current base-plane:
                        // First calc base-plane rotation matrix TB:
                        Vector u_old = new Vector((double[]) alignupvect.getInnerArray());
                        Vector n_old = new Vector((double[]) alignnormal.getInnerArray());

                        Vector u_new = new Vector((double[]) refupvect.getInnerArray());
                        Vector n_new = new Vector((double[]) refnormal.getInnerArray());

                        //Reference vectors
                        Vector f1 = new Vector(u_new);
                        // Each frame is built from the up vector, the normal and their cross
                        // product, which is taken before normalizing.
                        Vector f2 = new Vector(n_new);
                        Vector f3 = new Vector(Vector.vectorproduct(f1,f2));
                        //Reference orthonormals
                        f1.normalize();
                        f2.normalize();
                        f3.normalize();
                        //Aligned vectors
                        Vector t1 = new Vector(u_old);
                        Vector t2 = new Vector(n_old);
                        Vector t3 = new Vector(Vector.vectorproduct(t1,t2));
                        //Aligned orthonormals
                        t1.normalize();
                        t2.normalize();
                        t3.normalize();

                        // The result is m1 inverse times m2, with m1 from the reference frame and
                        // m2 from the aligned frame; f2 and t2 enter only through the cross
                        // products.
                        Matrix m1 = new Matrix(f3,f1);
                        Matrix m2 = new Matrix(t3,t1);
                        Matrix m1Inv = m1.inverse();

                        Matrix rot = Matrix.multiply(m1Inv, m2);

                        double[][] rotInfo = Matrix.toArray(rot);
                        double[] rotInfoAsArray = new double[9];

                        // Flattened row-major, so entry (r,c) lands at index 3r+c, the layout
                        // getNewTranslation and the Rotation attribute expect.
                        for(int ind =0; ind<3; ind ++)
                        {
                        for(int jnd=0; jnd<3; jnd++)
                        {
                            rotInfoAsArray[(ind*3)+jnd]= rotInfo[ind][jnd];
                        }
                        }

                        return rotInfoAsArray;
                    }
                    }
                }
                }
            }
            }

            return null;
        }

        /// <summary>
        /// Gathers reference and aligned points from every named pair, fits a transform, records
        /// per-pair and total RMS errors, writes scale, rotation and offset into each registration
        /// whose align modality differs from its activation's reference modality, and raises a
        /// completion event.
        /// </summary>
        private void CalculateNewRegistrationData()
        {
            // Array length is the pair count and positions follow getPPRegistrations order; a pair
            // missing a point leaves its slot null.
            Vector[] refSeriesPoints = new Vector[countPPRegistrations()];
            Vector[] alignSeriesPoints = new Vector[countPPRegistrations()];

            // Get points
            String[] ppregPairNames = getPPRegistrations();
            for (int i = 0; i < ppregPairNames.Length; i++)
            {
            // Lookup is by name, so pairs sharing a name all resolve to the first of them.
            DataSet ppregistration = getRegistrationPair(ppregPairNames[i]);

            if (ppregistration != null)
            {
                // refSeriesPoint
                double[] refPoint = (double[]) ppregistration.get(1695093251 /*PPRegistration.RefSeriesPoint*/).toArray();
                // if refSeriesPoint exists (same for alignSeriesPoint)
                if (refPoint != null)
                {
                // add refSeriesPoint to refSeriesPoints
                refSeriesPoints[i] = new Vector(refPoint);

                // alignSeriesPoint
                double[] alignPoint = (double[]) ppregistration.get(1695093252 /*PPRegistration.AlignSeriesPoint*/).toArray();
                if (alignPoint != null)
                {
                    // add alignSeriesPoint to alignSeriesPoints
                    alignSeriesPoints[i] = new Vector(alignPoint);
                }
                }
            }
            }

            // Calculate rotation
            Vector centroid = new Vector(0,0,0);
            Matrix rot = new Matrix();
            // centroid and rot are filled in by the call; its returned value is used both as the
            // RMS input below and as the scale written into the registrations.
            double rmsResult = PPRegistrationUtils.calculateTransformSvd(refSeriesPoints, alignSeriesPoints, -1, centroid, rot, 0.0);

            // Set RMS errors to output variable that'll be read out.
            currentRMS.clear();
            // currentRMS is cleared first, then refilled by calculateRmsErrors; the total it
            // returns replaces currentTotalRMS.
            currentTotalRMS = PPRegistrationUtils.calculateRmsErrors(alignSeriesPoints, refSeriesPoints, currentRMS, rmsResult,
                                                                        centroid, rot);

            // Set transform to matching DataRegistration entry
            if (getRegistration() != null)
            {
            // Writing into registrations needs a wired registration with a model; the RMS values
            // above are kept even without one.
            DataSet reg = getRegistration().getModel();
            if (reg != null)
            {
                SequenceAttribute activations = (SequenceAttribute) reg.get(1695093140 /*DataRegistration.Activations*/);
                for (int i = 0; i < activations.size(); i++)
                {
                DataSet activation = activations.get(i);
                String refModality = activation.getStringAt(1695093143 /*DataRegistration.Activation.RefModality*/, 0, "");
                SequenceAttribute registrations = (SequenceAttribute) activation.get(1695093145 /*DataRegistration.Activation.Registrations*/);
                if (registrations != null)
                {
                    for (int j = 0; j < registrations.size(); j++)
                    {
                    DataSet c = registrations.get(j);
                    String alignModality = c.getStringAt(1695093141 /*DataRegistration.Activation.Registration.AlignModality*/, 0, "");
                    // Registrations whose align modality equals the reference modality are left
                    // alone.
                    if (!alignModality.Equals(refModality))
                    {
                        // Rotation is flattened row-major from rot, and the offset is the three
                        // components of centroid.
                        double[] x = new double[9];
                        double[] y = new double[3];
                        for(int k=0; k<3; k++)
                        {
                        for (int l=0; l<3; l++)
                        {
                            x[(k*3)+l] = rot.get(k, l);
                        }
                        y[k] = centroid.get(k);
                        }

                        c.beginUpdate();// to update attribute begin and end.
                        c.set(1695093147 /*DataBestFit2D.Scale*/, new double[]{rmsResult});
                        
                        c.set(1695093149 /*DataBestFit2D.Rotation*/, x);
                        c.set(1695093148 /*DataBestFit2D.Offset*/, y);

                        c.endUpdate();
                    }
                    }
                }
                }
            }

            enableRegistration(true);
            enableRegistration(false);
            }

            // Notify
            raiseEvent(new RegistrationCalcCompletedEvent(this));
        }

        /// <summary>
        /// With at least MINPOINTSFORREGISTRATION (4) pairs a new fit runs. With no pairs, or with
        /// fewer than four after a fit left a positive total, RMS data is reset and an active
        /// registration is cleared; with 2 pairs and currentTotalRMS at -1 nothing changes.
        /// </summary>
        public virtual void updateRegistration()
        {
            int pprCount = countPPRegistrations();
            if(pprCount >= MINPOINTSFORREGISTRATION)
            {
            CalculateNewRegistrationData();
            }
            else if(pprCount == 0 || currentTotalRMS > 0) // Clear if there were errors.
            {
            // Reset error data
            currentTotalRMS = -1;
            currentRMS.clear();

            // Clear old registration data.
            if (isActive()) clearRegistration();
            }
        }

        /// <summary>
        /// Names in pair-list order; an absent pair data set or list yields an empty array, and a
        /// pair without a name contributes an empty string.
        /// </summary>
        public virtual String[] getPPRegistrations()
        {
            String[] ppregpairs;

            if (ppregistrationModel.getDataSet() == null || !ppregistrationModel.getDataSet().contains(1695093248 /*PPRegistration.pairs*/))
            ppregpairs = new String[0];
            else
            {
            SequenceAttribute pairs = (SequenceAttribute) ppregistrationModel.getDataSet().get(1695093248 /*PPRegistration.pairs*/);
            ppregpairs = new String[pairs.size()];

            for (int i = 0; i < pairs.size(); i++)
            {
                DataSet pair = pairs.get(i);

                ppregpairs[i] = pair.getStringAt(1695093250 /*PPRegistration.Pair.name*/, 0, "");
            }
            }

            return ppregpairs;
        }

        public virtual String getCurrentPPRegistration()
        {
            return currentPPRegistration;
        }

        /// <summary>
        /// Ignored when the name is already selected or names no existing pair; the empty name is
        /// always accepted and means no selection. The equality check makes repeated empty
        /// selections from BaseplaneListener do nothing.
        /// </summary>
        public virtual void setCurrentRegistrationPair(String name)
        {
            if (!currentPPRegistration.Equals(name))
            {
            if (name.Equals("") || getRegistrationPair(name) != null)
            {
                logger.debug("Current ppregpair set to [" + name + "]");
                currentPPRegistration = name;

                // Find any participant's [PPRegPair] activation and change it
                // to ours.
                //
                for (int i = 0; i < 3; i++)
                {
                    // Each participant's base-plane sink is detached while its activation pin is
                    // rewritten, then attached again.
                    if (participants[i] != null && participants[i].getActivation() != null)
                    {
                    participants[i].deactivate();
                    participants[i].getActivation().setAt(1695093256 /*Activation.pin*/, 0, name);
                    participants[i].activate();
                    }
                }

                // Listeners are told once, after all activations carry the new name.
                notifyPairSelectionChanged();
            }
            }
        }

        /// <summary>
        /// Takes the first unused name among the prefix plus 1, 2, and so on, so after removing
        /// pair 2 of pairs 1 to 3 the next pair reuses number 2. The new pair stores the current
        /// reference and aligned locations; the empty string is returned when not ready.
        /// </summary>
        public virtual String addRegistrationPair()
        {
            if (isReady())
            {
            for (int i = 0; true; i++)
            {
                String prname = Registration.REG_PAIR_NAME_PREFIX + (i + 1);
           
                if (getRegistrationPair(prname) == null)
                {
                logger.info("Creating PPRegistration [" + prname + "].");

                DataSet ppr = ppregistrationModel.getDataSet();
                DataSet newPR = ContextBroker.infospace().createDataSet("ppregistration:RegPair");
                newPR.setAt(1695093250 /*PPRegistration.Pair.name*/, 0, prname);
                // Locations come from getCurrentLocation, read from participant base-plane centers
                // at the moment of creation.
                newPR.set(1695093251 /*PPRegistration.RefSeriesPoint*/, getCurrentLocation(true));
                newPR.set(1695093252 /*PPRegistration.AlignSeriesPoint*/, getCurrentLocation(false));

                // Adding to the pair list triggers PPRegistrationModelListener, which announces
                // the changed list.
                ppr.add(1695093248 /*PPRegistration.pairs*/, newPR);

                return prname;
                }
            }
            }

            logger.warning("addPPRegistration called when not ready");
            return "";
        }

        /// <summary>
        /// Removes only the first pair with a matching name and returns at once, so iteration stops
        /// right after the list is changed; clears the selection when that pair was selected.
        /// </summary>
        public virtual void removePPRegistration(string name)
        {
            if (isReady())
            {
            logger.info("Removing ppregpair [" + name +"].");

            DataSet ppr = ppregistrationModel.getDataSet();

            if (ppr.contains(1695093248 /*PPRegistration.pairs*/))
            {
                SequenceAttribute pairs = (SequenceAttribute) ppr.get(1695093248 /*PPRegistration.pairs*/);

                Iterator iter = pairs.iterator();
                while (iter.hasNext())
                {
                DataSet pair = (DataSet) iter.next();

                if (pair.getStringAt(1695093250 /*PPRegistration.Pair.name*/, 0, "").Equals(name))
                {
                    ppr.remove(1695093248 /*PPRegistration.pairs*/, pair);
                    // Clearing the selection also rewrites every participant activation pin to
                    // empty.
                    if (name.Equals(currentPPRegistration)) setCurrentRegistrationPair("");
                    return;
                }
                }
            }

            logger.warning("Registration Pair [" + name + "] does not exist.");
            }
            else
            {
                logger.warning("removePPRegistration called when not ready.");
            }
        }

        /// <summary>
        /// Drops the whole pair list in one removal and clears the selection; a missing list leaves
        /// the selection as it is.
        /// </summary>
        public virtual void removePPRegistrationsAll()
        {
            if (isReady())
            {
            logger.info("Removing Registration Pairs.");

            DataSet ppr = ppregistrationModel.getDataSet();
            
            if (ppr.contains(1695093248/*PPRegistration.pairs*/))
            {
                ppr.remove(1695093248 /*PPRegistration.pairs*/);
                setCurrentRegistrationPair("");
            }
            }
            else
            {
                logger.warning("removePPRegistrationsAll called when not ready.");
            }
        }

        /// <summary>
        /// Resolves the member's pin against the wired registration's data port, not this object's
        /// own data port; null when the pin is not connected there or the member is null.
        /// </summary>
        private DataView getDataView(DataSet member)
        {
            if (member != null)
            {
            String pin = member.getStringAt(1695093151 /*DataRegistration.Activation.Registration.Member.pin*/, 0, "");
            if (getRegistration().port("#DataPort").contains(pin)) return (DataView)getRegistration().port("#DataPort").pin(pin).wire();
            }

            return null;
        }

        /// <summary>
        /// Falls back to point 0 when the member has no point attribute or an empty one.
        /// </summary>
        private DataPoint getDataPoint(DataSet member)
        {
            if (member != null && member.contains(1695093152 /*DataRegistration.Activation.Registration.Member.point*/))
            {
            int[] point = (int[]) member.get(1695093152 /*DataRegistration.Activation.Registration.Member.point*/).toArray();
            if (point.Length > 0) return new DataPoint(point);
            }

            return new DataPoint(0);
        }

        /// <summary>
        /// Null when the member's pin has no view; otherwise the view's image at the member's
        /// point.
        /// </summary>
        private DataNode getImage(DataSet member)
        {
            DataView dv = getDataView(member);
            DataPoint dp = getDataPoint(member);

            if (dv != null)
            {
            return dv.image(dp);
            }
            else return null;
        }

        /// <summary>
        /// Builds "&lt;registration string&gt;:&lt;member string&gt;:&lt;attr&gt;", reading the
        /// same AlignModality tag from both; registration "PT", member "CT" and "center" give
        /// "PT:CT:center". A null registration leaves the first part empty (":CT:center"), a null
        /// member omits the middle part ("PT:center").
        /// </summary>
        private String getDecoratedAttrName(String attr, DataSet member, DataSet registration)
        {
            String name = "";
            if (registration != null) name = registration.getStringAt(1695093141 /*DataRegistration.Activation.Registration.AlignModality*/, 0, "");
            if (member != null) name += ":" + member.getStringAt(1695093141 /*DataRegistration.Activation.Registration.AlignModality*/, 0, "");

            name += ":" + attr;

            return name;
        }

        /// <summary>
        /// Same pin and point resolution as getImage, returning the presentation instead.
        /// </summary>
        private DataNode getPresentation(DataSet member)
        {
            DataView dv = getDataView(member);
            DataPoint dp = getDataPoint(member);

            if (dv != null)
            {
            return dv.presentation(dp);
            }
            else return null;
        }

        /// <summary>
        /// Returns the first registration under the given data set whose align modality equals
        /// name, or null.
        /// </summary>
        private DataSet getActivation(DataSet registration, String name)
        {
            if (registration != null)
            {
            SequenceAttribute registrations = (SequenceAttribute) registration.get(1695093145 /*DataRegistration.Activation.Registrations*/);
            if (registrations != null)
            {
                for (int j = 0; j < registrations.size(); j++)
                {
                DataSet c = registrations.get(j);
                if (c.getStringAt(1695093141 /*DataRegistration.Activation.Registration.AlignModality*/, 0, "").Equals(name)) return c;
                }
            }
            }

            return null;
        }

        /// <summary>
        /// Every status change goes through one event; listeners re-query availability, activity
        /// and button state themselves.
        /// </summary>
        private void statusChanged()
        {
            logger.debug("Status changing...");
            raiseEvent(new RegistrationStatusChangedEvent(this));

            logger.debug("Status change complete.");
        }

        /// <summary>
        /// The actor owning the attaching pin's port is checked; the first PPRegistration actor
        /// becomes current and every one is remembered.
        /// </summary>
        public virtual void attached(Pin pin)
        {
            Portal a = pin.port().actor;
            if (a is lornevia.application.imaging.utilities.PPRegistration)
            {
            if (getPPRegistration() == null) setPPRegistration((lornevia.application.imaging.utilities.PPRegistration) a);

            ppregistrations.add(a);
            }
        }

        /// <summary>
        /// When the current actor leaves, the first remaining actor takes over, or none if the list
        /// is empty.
        /// </summary>
        public virtual void detached(Pin pin)
        {
            Portal a = pin.port().actor;
            if (a is lornevia.application.imaging.utilities.PPRegistration)
            {
            ppregistrations.remove(a);

            if (getPPRegistration() == a)
            {
                setPPRegistration((ppregistrations.size() > 0) ? (lornevia.application.imaging.utilities.PPRegistration) ppregistrations.get(0) : null);
            }
            }
        }

        /**
         * Add the given listener to the list.
         * @param listener the listener to add.
         */
        public virtual void addListener(RegistrationListener listener)
        {
            if (listener != null)
            {
                if (multicaster == null)
                {
                    multicaster = new EventMulticaster();
                }

                multicaster.add(listener);
            }
        }

        /**
         * Remove the given listener from the list.
         * @param listener the listener to remove.
         */
        public virtual void removeListener(RegistrationListener listener)
        {
            // Removing from an absent multicaster, or a null listener, is ignored.
            if (listener != null && multicaster != null)
            {
                multicaster.remove(listener);

                // Dropping the emptied multicaster lets raiseEvent return at once.
                if (multicaster.isEmpty())
                {
                    multicaster = null;
                }
            }
        }

        /// <summary>
        /// Reads the model from the first pin on the model port rather than from the model sentry;
        /// null when nothing is wired.
        /// </summary>
        public virtual lornevia.data.model.DataSet getModel()
        {
            Port modelport = port("#ModelPort");
            DataSet model = (modelport.count() > 0) ? ((DataSet)modelport.pin(0).wire()) : null;
            return model;
        }

        /// <summary>
        /// Compared by reference; a different model disconnects the current one before connecting,
        /// and null only disconnects.
        /// </summary>
        public virtual void setModel(lornevia.data.model.DataSet model)
        {
            DataSet existingmodel = getModel();

            if (existingmodel == model) return;

            if (existingmodel != null)
            {
            port("#ModelPort").disconnect(existingmodel);
            }

            if (model != null)
            {
            port("#ModelPort").connect(model);
            }
        }

        /**
         * which => index of the base-plane normal component to test.
         */
        private bool imageQualifies(int which, DataNode image)
        {
            // An image qualifies when its series exists and the base-plane normal component at
            // which truncates to magnitude 1: normal (0,0,-1) passes only for which 2, (0,0.7,0.7)
            // passes for none, and 1.5 would also truncate to 1.
            DataNode series = DataModelUtil.getSeriesFromImage(image);

            if (series == null) return false;

            DataSet dbp = Render3dModel.getBasePlane(image);
            double[] bpnormal = null;

            if (dbp != null)
            {
            bpnormal = (double[]) dbp.get(537350423 /*normal*/).toArray();
            int index = (int)Math.Abs(bpnormal[which]);
            if (bpnormal.Length > which && index == 1)
            {
                return true;
            }
            }

            return false;
        }

        /// <summary>
        /// Takes the aspect at index 1 of the series under the shared volume context; a null series
        /// yields null.
        /// </summary>
        private DataView findSourceDataView(DataSet series)
        {
            DataView source = null;
            if (series != null)
            {
            source = (DataView) series.aspects(volumeContext).get(1);
            }

            return source;
        }

        /// <summary>
        /// Switches the first scheme on the arbitrator port to "coordinateprober.query"; nothing
        /// happens without a wired scheme.
        /// </summary>
        public virtual void interactionSetToProber()
        {
            if (port("#Arbitrator").pins().size() > 0)
            {
            InteractionScheme scheme = (InteractionScheme) port("#Arbitrator").pin(0).wire();

            if (scheme != null) scheme.setCurrentInteraction("coordinateprober.query");
            }
        }

        /// <summary>
        /// Ready means both series UIDs are known; pair creation and removal refuse to run
        /// otherwise.
        /// </summary>
        public virtual bool isReady()
        {
            return regseriesInstanceUID[0] != null && regseriesInstanceUID[1] != null;
        }

        /// <summary>
        /// Returns the live list, which fits and resets clear and refill in place.
        /// </summary>
        public virtual List currentRMSErrorList()
        {
            return currentRMS;
        }

        /// <summary>
        /// -1 means no fit result is held.
        /// </summary>
        public virtual double currentTotalRMSError()
        {
            return currentTotalRMS;
        }

        /// <summary>
        /// Component i of the result comes from component i of the base-plane center of participant
        /// i's reference or aligned image; a missing base plane or a short center leaves 0.0 there.
        /// </summary>
        private double[] getCurrentLocation(bool refSeries)
        {
            double[] refSeriesLoc = new double[3];
            refSeriesLoc[0]= 0.0;
            refSeriesLoc[1]= 0.0;
            refSeriesLoc[2]= 0.0;

            for (int i = 0; i < 3; i++)
            {
            Participant participant = participants[i];

            // Get 3D coords
            //
            DataNode image = participant.getDataView(refSeries).image(new DataPoint(participant.getPoint(refSeries)));

            // Get baseplane for that image
            //
            DataSet bp = Render3dModel.getBasePlane(image);

            double[] loc = null;
            if(bp != null)
            {
                loc = (double[]) bp.get(537350422 /*center*/).toArray();
                if(loc.Length > i) refSeriesLoc[i] = loc[i];
            }
            }

            return refSeriesLoc;
        }

        /**
         * Validate exactly 2 series loaded.
         */
        private void checkReadiness()
        {
            // Save old UIDs for later comparison.
            String[] oldUids = new String[2];
            // Snapshots the UIDs, recomputes them only when participants and the pair model are
            // ready, then reacts if either differs: losing or first gaining a series resets RMS
            // and announces status, having both connects participants, and any change removes all
            // stored pairs. The change test compares string references.
            oldUids[0] = regseriesInstanceUID[0];
            oldUids[1] = regseriesInstanceUID[1];
            regseriesInstanceUID[0] = regseriesInstanceUID[1] = null; // reset

            // Validate UIDs, assuming we have all the participants.
            if (participantsReady() && ppregistrationReady())
            {
            // Both UIDs are read from participant 0, using image 0 of its reference and aligned
            // source views.
            regseriesInstanceUID[0] = DataModelUtil.getSeriesFromImage(participants[0].getSourceDataView(true).image(new DataPoint(0))).getStringAt(2097166 /*SeriesInstanceUID*/, 0, null);
            regseriesInstanceUID[1] = DataModelUtil.getSeriesFromImage(participants[0].getSourceDataView(false).image(new DataPoint(0))).getStringAt(2097166 /*SeriesInstanceUID*/, 0, null);
            }

            // An attempt to make this class UI independent. We have three variables:
            // Are we ready for P-P-Registration, are 2 series loaded, are the series
            // the same ones we had before? Now watch the truth table.
            if (!ReferenceEquals(regseriesInstanceUID[0], oldUids[0]) || !ReferenceEquals(regseriesInstanceUID[1], oldUids[1]))
            {            
            // this gets called when either something gets unloaded, or when
            // when something is loaded for the first time, or aligned series changes.
            if (oldUids[0] == null || regseriesInstanceUID[0] == null || oldUids[1] == null || regseriesInstanceUID[1] == null)
            {
                // Missing a series now; something was unloaded. Clear RMS list.
                currentRMS.clear();
                currentTotalRMS = -1;
                statusChanged();
            }

            // Participants are connected only when both UIDs are now known.
            if (regseriesInstanceUID[0] != null && regseriesInstanceUID[1] != null)
            {
                // New series hooked up. Connect the participants.
                connectParticipants();
            }

	        // Series changed, clear all registration if any.
            if (ppregistrationModel.getDataSet() != null) getPPRegistration().getModel().remove(1695093248/*PPRegistration.pairs*/);
            }
        }

        /**
         * Get # of stored pairs.
         */
        public virtual int countPPRegistrations()
        {
            // Zero when no pair data set is attached or it holds no pair list.
            if (ppregistrationModel.getDataSet() == null || !ppregistrationModel.getDataSet().contains(1695093248 /*PPRegistration.pairs*/))
            return 0;

            SequenceAttribute pairs = (SequenceAttribute) ppregistrationModel.getDataSet().get(1695093248 /*pairs*/);

            return pairs.size();
        }

        /**
         * Decide whether or not p-p-registration is active as merely looking
         * at the presence of the dataset.
         */
        private bool ppregistrationReady()
        {
            return ppregistrationModel.getDataSet() != null;
        }

        /// <summary>
        /// Returns the first pair whose name matches exactly; because a missing name reads as "",
        /// an empty name matches any unnamed pair.
        /// </summary>
        private DataSet getRegistrationPair(String name)
        {
            DataSet ppr = ppregistrationModel.getDataSet();

            if (ppr != null && ppr.contains(1695093248 /*PPRegistration.pairs*/))
            {
            SequenceAttribute pairs = (SequenceAttribute) ppr.get(1695093248 /*PPRegistration.pairs*/);
            Iterator iter = pairs.iterator();
            while (iter.hasNext())
            {
                DataSet pair = (DataSet) iter.next();
                if (pair.getStringAt(1695093250 /*PPRegistration.Pair.name*/, 0, "").Equals(name)) return pair;
            }
            }

            return null;
        }

        private void notifyPairListChanged()
        {
            raiseEvent(new RegistrationPairsListChangedEvent(this));
        }

        private void notifyPairSelectionChanged()
        {
            raiseEvent(new RegistrationPairsSelectedChangedEvent(this));
        }

        /// <summary>
        /// Every checked slot must be filled and pass matchModalityRules, which also records each
        /// participant's reference and aligned pins.
        /// </summary>
        public virtual bool participantsReady()
        {
            for (int i = 0; i < 3; i++)
            {        
            Participant part = participants[i];

            if (part == null || !matchModalityRules(part)) return false;
            }

            return true;
        }

        /// <summary>
        /// Every qualifying image is offered, but since addDataView ignores a pin already stored,
        /// only the first qualifying point of a view is kept.
        /// </summary>
        private void checkForParticipants(int which, String pin, DataView dv)
        {
            for (int i = 0; i < dv.length(0); i++)
            {
            DataNode image = dv.image(new DataPoint(i));

            if (imageQualifies(which, image))
            {
                updateParticipant(which, pin, dv, i);
            }
            }
        }

        /// <summary>
        /// An empty slot drops the offer.
        /// </summary>
        private void updateParticipant(int which, String pin, DataView dv, int point)
        {
            if (participants[which] != null) participants[which].addDataView(pin, dv, point);
        }

        /// <summary>
        /// Walks the model's rule list; a rule missing a field logs a warning and keeps the value
        /// from an earlier rule. The participant passes on the first align modality of any rule for
        /// which isSpecifiedDataLoaded succeeds, which also stores the matched pins.
        /// </summary>
        private bool matchModalityRules(Participant p)
        {
            String disallowed_refmodality = null;
            String[] disallowed_alignmodalities = null;

            if (p == null) return false;

            SequenceAttribute rules = (SequenceAttribute) getModel().get(lornevia.application.ui.registration.Registration.Model.rule);

            Iterator iter = rules.iterator();
            while (iter.hasNext())
            {
            DataSet rule = (DataSet) iter.next();
            if (!rule.contains(lornevia.application.ui.registration.Registration.Model.Rule.refmodality))
            {
                logger.warning("Bad structure of Registration rule: cannot find Model.Rule.refmodality");
            }
            else
            {
                disallowed_refmodality = (String) rule.get(lornevia.application.ui.registration.Registration.Model.Rule.refmodality).getAt(0);
            }
            if (!rule.contains(lornevia.application.ui.registration.Registration.Model.Rule.alignmodalities))
            {
                logger.warning("Bad structure of Registration rule: cannot find Model.Rule.alignmodalities");
            }
            else
            {
                disallowed_alignmodalities = (String[]) rule.get(lornevia.application.ui.registration.Registration.Model.Rule.alignmodalities).toArray();
            }

            if (disallowed_refmodality != null && disallowed_alignmodalities != null)
            {
                for (int j = 0; j < disallowed_alignmodalities.Length; j++)
                {
                if (p.isSpecifiedDataLoaded(disallowed_refmodality, disallowed_alignmodalities[j])) return true;
                }
            }
            }

            return false;
        }

        private void connectParticipants()
        {
            for (int i = 0; i < 3; i++)
            {
            connectParticipant(i);
            }
        }

        /**
         * Connect participant data to Registration
         * for the reference and aligned pins.
         */
        private void connectParticipant(int which)
        {
            // Needs an attached actor and a participant with both views; views already wired to
            // the actor's data port are not connected again.
            if (getPPRegistration() != null)
            {
            Participant part = participants[which];

            if (part == null || part.getDataView(true) == null || part.getDataView(false) == null) return;

            logger.info("Connecting participant [" + which + "].");

            // Post the dataview to the space.
            if (!ppregistration.port("#DataPort").containsWire(part.getDataView(true)))
            {
                logger.info("Connecting data view to PPRegistration on pin [" + part.getPin(true) + "].");
                ppregistration.port("#DataPort").connect(part.getPin(true), part.getDataView(true));
            }

            if (!ppregistration.port("#DataPort").containsWire(part.getDataView(false)))
            {
                logger.info("Connecting data view to PPRegistration on pin [" + part.getPin(false) + "].");
                ppregistration.port("#DataPort").connect(part.getPin(false), part.getDataView(false));
            }

            // Get the model from the registration.
            DataSet model = ppregistration.getModel();
            if (model != null)
            {
                // Post our desire to display the point.
                DataSet activation = part.getActivation();
                if (activation == null)
                {
                activation = ContextBroker.infospace().createDataSet("ppregistration:Activation");
                }

                // Enable mask with 1 only at which, e.g. which 1 gives {0,1,0}.
                int[] newactivations = new int[]{0,0,0};
                newactivations[which] = 1;

                int[] points = new int[]{part.getPoint(true), part.getPoint(false)};

                // The activation is created once per participant and refreshed in place, with the
                // selected pin reset to empty.
                activation.beginUpdate();
                activation.setAt(1695093253 /*PPRegistration.Activation.activate*/, 0, "true");
                activation.set(1695093254 /*PPRegistration.Activation.pins*/, new String[]{part.getPin(true), part.getPin(false)});
                activation.setAt(1695093256 /*Activation.pin*/, 0, "");
                activation.set(1695093255 /*PPRegistration.Activation.points*/, points);
                activation.set(1695093257 /*PPRegistration.Activation.enable*/, newactivations);
                activation.endUpdate();

                // Checked before setActivation, so only a newly created activation is added to the
                // actor's model.
                if (part.getActivation() == null) model.add(1695093249 /*PPRegistration.activations*/, activation);
                part.setActivation(activation);

                logger.info("Added activation.");
            }
            }
        }

        /// <summary>
        /// Disconnects each slot through disconnectParticipant; empty slots return early there.
        /// </summary>
        private void disconnectParticipants()
        {
            for (int i = 0; i < 3; i++)
            {
            disconnectParticipant(i);
            }
        }

        /**
         * Disconnect participant data from Registration
         * for the specified pin.
         */
        private void disconnectParticipant(int which)
        {
            // Views are removed from the actor only when no other participant uses the same
            // reference view or the same aligned view; the activation is then removed from the
            // actor's model but stays on the participant.
            if (getPPRegistration() != null)
            {
            Participant part = participants[which];

            if (part == null) return;

            logger.info("Disconnecting participant [" + which + "].");

            bool otherpinusedrefview = false;
            int j;
            for (j = 0; j < 3; j++)
            {
                if (j != which && participants[j] != null &&
                (participants[j].getDataView(true) == part.getDataView(true) ||
                participants[j].getDataView(false) == part.getDataView(false))) { otherpinusedrefview = true; break; }
            }

            if (!otherpinusedrefview)
            {
                logger.info("Disconnecting dataviews from PPRegistration pin [" + part.getPin(true) + "] and pin [" + part.getPin(false) + "].");
                ppregistration.port("#DataPort").disconnect(part.getDataView(true));
                ppregistration.port("#DataPort").disconnect(part.getDataView(false));
            }

            // Retract our desire to display the image.
            DataSet model = ppregistration.getModel();
            if (model.contains(1695093249 /*PPRegistration.activations*/) && part.getActivation() != null)
            {
                model.remove(1695093249 /*PPRegistration.activations*/, part.getActivation());

                logger.info("Removed activation.");
            }
            }
        }

        private lornevia.application.imaging.utilities.PPRegistration getPPRegistration()
        {
            return ppregistration;
        }

        /// <summary>
        /// Participants are disconnected from the outgoing actor before the field changes, because
        /// disconnectParticipant works through the current actor. The sentry is cleared, then
        /// pointed at the new actor's model and readiness rechecked.
        /// </summary>
        private void setPPRegistration(lornevia.application.imaging.utilities.PPRegistration ppregistration)
        {
            if (getPPRegistration() != null)
            {
            // When the partner is leaving the dance, deactivate
            // ourselves first...
            disconnectParticipants();
            }

            this.ppregistration = ppregistration;
            ppregistrationModel.setDataSet(null);

            if (getPPRegistration() != null)
            {
            ppregistrationModel.setDataSet(ppregistration.getModel());

            // ...and make sure that we're in the right overall state after the
            // client kicks in...
            checkReadiness();
            }
        }

        /// <summary>
        /// Dispatches to each sink returned by invocations, in that order, on the calling thread;
        /// with no listeners it does nothing.
        /// </summary>
        private void raiseEvent(RegistrationEvent e)
        {
            if (multicaster != null)
            {
                foreach(EventListener sink in multicaster.invocations())
                {
                    ((RegistrationListener) sink).occurred(e);
                }
            }
        }
	}
}

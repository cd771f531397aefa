/*
 * Manages named hot spots stored in the model of an attached HotSpot actor, keyed to image
 * positions taken from data views wired to the DATA port. Each matching entry in the control model
 * becomes a Participant, and each Participant is mirrored as an activation entry in the HotSpot's
 * model. The manager is ready only while every participant's source view has content and a HotSpot
 * model is present; the series UID of the first participant's image then decides when the spot
 * list is cleared and reloaded. Nested port listeners and model sinks route outside changes back
 * into the core. The core reports those changes to registered Listeners as typed HotSpotManager
 * events.
 */
using System;
using lornevia.core;
using lornevia.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.application.data.utilities;

namespace lornevia.application.ui.hotspot
{
    /// <summary>
    /// Manages a single HotSpot in the [Portal]. Derived specific classes
    /// will have to define what aspect of the [HotSpot] is being controlled.
    /// The class also assumes that the first volume connected to the [HotSpot] will
    /// also be the reference volume for the SUV facility.
    /// </summary>
    public partial class HotSpotManagerCore : PortalImpl, Actor, Attachable, lornevia.application.core.interfaces.ViewUI {
        /// <summary>
        /// Pin name for model port
        /// </summary>
        public const string MODEL = "#ModelPort";
        /// <summary>
        /// Pin name for data port (source volume)
        /// </summary>
        public const string DATA = "#DataPort";
        /// <summary>
        /// Pin name for hotspot value port
        /// </summary>
        public const string HOTSPOTVALUE = "#HotSpotValuePort";
        /// <summary>
        /// Pin name for interactor port, to watch accelerator keys
        /// </summary>
        public const string INTERACTOR = "#InteractorPort";
        /// <summary>
        /// Pin name for persistence port, to manage session recovery
        /// </summary>
        public const string PERSISTENCE = "#PersistencePort";

        /// <summary>
        /// The Portal.Listener fields and the readonly sentries and sinks are the nested listener
        /// classes below; their construction is not in this class body.
        /// </summary>
        private lornevia.core.Portal.Listener modelPortSink;
        /// <summary>
        /// Watches the control model; ModelPortSink points it at the dataset wired to MODEL and
        /// clears it on disconnect.
        /// </summary>
        private readonly DataSentry model;
        private readonly StateChangeListener modelSink;
        /// <summary>
        /// Holds the model of the primary HotSpot, set in setHotSpot; every spot lookup and edit
        /// reads its dataset, and a null dataset means hotspotReady is false.
        /// </summary>
        private readonly DataSentry hotspotModel;
        private readonly StateChangeListener hotspotModelSink;
        private lornevia.core.Portal.Listener dataPortSink;
        private lornevia.core.Portal.Listener hotSpotValuePortSink;
        /// <summary>
        /// Tracks the matching value group of the HotSpotValue actor; HotSpotValueModelSink raises
        /// SUV events on its changes.
        /// </summary>
        private readonly DataSentry hotSpotValueModel;
        private readonly StateChangeListener hotSpotValueModelSink;
        private lornevia.core.Portal.Listener interactorPortSink;
        private StateChangeListener interactorModelSink;
        private lornevia.core.Portal.Listener persistencePortSink;
        private readonly lornevia.application.core.interfaces.SuvManager.Listener suvChangeSink;

        private lornevia.application.core.interfaces.Logger logger;
        private EventMulticaster multicaster;
        /// <summary>
        /// Primary HotSpot whose model backs hotspotModel; it is always an element of hotspots
        /// while that actor stays attached.
        /// </summary>
        private lornevia.application.imaging.utilities.HotSpot hotspot;
        /// <summary>
        /// Every attached HotSpot, in attach order; on detach of the primary, element 0 is
        /// promoted.
        /// </summary>
        private java.util.List hotspots;
        /// <summary>
        /// Name of the selected spot; the empty string means no selection, and null is never
        /// accepted by setCurrentHotSpot.
        /// </summary>
        private string currentHotSpot;
        /// <summary>
        /// Participants in creation order; element 0 supplies the series UID in checkReadiness.
        /// </summary>
        private java.util.List participants;
        /// <summary>
        /// Non-null exactly while checkReadiness last found the manager ready; isReady tests only
        /// this field.
        /// </summary>
        private string seriesInstanceUID;
        private string savePath;
        private string[] identifier;
        /// <summary>
        /// Sentry over the interactor's keyboard dataset, replaced on each interactor connect and
        /// nulled on disconnect.
        /// </summary>
        private DataSentry interactorModelSentry;
        /// <summary>
        /// Key codes that create and select a new spot, copied from the control model by
        /// ModelPortSink and ModelSink.
        /// </summary>
        private int[] accelerators;
        /// <summary>
        /// Set by selected(); accelerator keys are ignored while false.
        /// </summary>
        private bool uiVisible;
        /// <summary>
        /// True while this manager has added one to the counter in the hot spot value model, so the
        /// counter is raised and lowered at most once per selection cycle.
        /// </summary>
        private bool requestedHSV;

        /// <summary>
        /// One-element array used both as the lazily filled holder and as the lock object for
        /// getLrmInstance.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private static java.lang.Class klass = java.lang.Class.FromType(typeof(HotSpotManagerCore));
        private static string fileBase = "lornevia.application.ui.hotspot.HotSpotResource";
        private static bool saveDirInitialized = false;

        // A data context for assigning references
        private static readonly ContextAspectFactory volumeContext = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");

        /// <summary>
        /// Double-checked lazy lookup: the unlocked test skips locking once filled, and the second
        /// test inside the lock stops two threads from both binding the resource manager.
        /// </summary>
        private static LocaleResourceManager getLrmInstance() 
        {
            if (lrm[0] == null)
            {
                lock(lrm)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }

        /// <summary>
        /// Resolves key against the resource base name in fileBase for this class, through the
        /// shared resource manager.
        /// </summary>
        public static string getStringResource(string key) 
        {
            return getLrmInstance().getStringResource(klass,fileBase,key);
        }

        /// <summary>
        /// Returns whether the manager is 'enabled', in other words, the feature
        /// is enabled via configuration/StudioMenu.
        /// </summary>
        public virtual bool getEnable() 
        {
            // The third argument is the default, so a model without tag 1695093064 counts as
            // enabled; any stored value other than 1 disables the feature.
            int i = this.getModel().getIntAt(1695093064,0,1);
            return (i == 1);            
        }

        /// <summary>
        /// Gets the names of the spots (in an array of Strings).
        /// </summary>
        public virtual string[] getHotSpots() 
        {
            // Tag 1695093045 holds one dataset per spot; each spot's name is read from tag
            // 1695093047, with "" for a spot missing a name, so the array keeps the sequence
            // order.
            if (hotspotModel.getDataSet() != null && hotspotModel.getDataSet().contains(1695093045)) 
            {
                SequenceAttribute a = (SequenceAttribute) hotspotModel.getDataSet().get(1695093045);
                string[] s = new String[a.size()];
                for (int i = 0; i < a.size(); i++) 
                {
                    DataSet d = a.get(i);
                    s[i] = d.getStringAt(1695093047,0,"");
                }
                return s;
            } 
            else 
            {
                return new String[0];
            }
        }

        /// <summary>
        /// Gets name of current Hot Spot. If there is no Hot Spot selected then empty string is returned.
        /// </summary>
        public virtual string getCurrentHotSpot() 
        {
            return currentHotSpot;
        }

        /// <summary>
        /// Sets the current Hot Spot name by name.
        /// </summary>
        public virtual void setCurrentHotSpot(string name) {
            // Null is ignored outright, while "" is a real value that clears the selection.
            if (name == null) 
            {
                return;
            }
            if (!Object.Equals(currentHotSpot,name)) 
            {
                // A name that is neither "" nor an existing spot leaves the selection unchanged
                // without logging.
                if (Object.Equals(name, "") || getSpot(name) != null)
                {
                    logger.debug("Current hot spot set to [" + name + "]");
                    currentHotSpot = name;

                    // deactivate all participants before changing the currently selected spot
                    hotspotModel.removeListener(hotspotModelSink);
                    // Only participants that already hold an activation are updated; each stops
                    // watching its base plane while the name is written and resumes afterwards.
                    java.util.Iterator it = participants.iterator();
                    while (it.hasNext()) 
                    {
                        Participant p = (Participant)it.next();
                        if (p.getActivation() != null)
                        {
                            p.deactivate();
                            p.getActivation().setAt(1695093055, 0, name);
                            p.activate();
                        }
                    }
                    hotspotModel.addListener(hotspotModelSink);

                    // The first wire on the HOTSPOTVALUE port, if any, supplies the shared counter
                    // model.
                    lornevia.application.imaging.utilities.HotSpotValue hsv = this.port(HOTSPOTVALUE).count() > 0 ?
                        (lornevia.application.imaging.utilities.HotSpotValue)this.port(HOTSPOTVALUE).pin(0).wire() : null;
                    DataSet hsv_ds = hsv != null ? hsv.getModel() : null;
                    if (hsv_ds != null)
                    {
                        // Counter example: total 2 and requestedHSV false; selecting Spot1 gives 3
                        // and sets the flag; switching to Spot2 leaves 3; selecting "" gives 2 and
                        // clears the flag.
                        int currentTotal = hsv_ds.getIntAt(1695093324,0,0);
                        // Increase the currentTotal where a HotSpot is currently selected and it's the first time it's been requested
                        if (Object.Equals(name,""))
                        {
                            if (requestedHSV == true)
                            {
                                hsv_ds.setAt(1695093324, 0, currentTotal - 1);
                                requestedHSV = false;
                            }
                        }
                        else
                        {
                            if (requestedHSV == false)
                            {
                                hsv_ds.setAt(1695093324, 0, currentTotal + 1); ;
                                requestedHSV = true;
                            }
                        }
                    }

                    // Raise the event.
                    this.raiseEvent(new HotSpotManagerHotSpotEvent(this));
                }
            } 
            else 
            {
                // The HotSpot in question is already the current Hot Spot.
                return;
            }

        }

        /// <summary>
        /// Adds a HotSpot with a default name.
        /// Returns the name of the Hot Spot that was added.
        /// </summary>
        public virtual string addHotSpot() 
        {
            // Nothing is added until a series UID is known; the new spot is not selected here, and
            // callers such as InteractorModelSink select it by name.
            if (isReady()) 
            {
                // The loop takes the first free suffix starting at 1: with prefix P and spots P1
                // and P3 present, it returns P2; with only P2 present it returns P1.
                int i = 0;
                string name;
                while (true) 
                {
                    name = getStringResource("HotSpotPrefix") + (i + 1);
                    if (this.getSpot(name) == null) break;
                    else i++;
                }
                logger.info("Creating HotSpot [" + name + "].");
                    
                DataSet dataSet = this.hotspotModel.getDataSet();
                // A new spot stores its name and one view entry per participant that has a base
                // plane; participants without one are skipped.
                DataSet hotspot = ContextBroker.infospace().createDataSet("hotspot:Spot");
                hotspot.setAt(1695093047,0,name);
                java.util.Iterator participants = this.participants.iterator();
                while (participants.hasNext()) 
                {
                    Participant participant = (Participant) participants.next();
                    DataSet participantBase = participant.getBasePlane();
                    if (participantBase == null)
                    {
                        continue;
                    }
                    DataSet view = ContextBroker.infospace().createDataSet("hotspot:View");
                    view.setAt(1695093047, 0, participant.getName());
                    // Three base-plane attributes are copied as arrays into tags 1695093049,
                    // 1695093050 and 1695093051 of the view entry, recording each participant's
                    // plane when the spot was created.
                    view.set(1695093049, participantBase.get(537350422).toArray());
                    view.set(1695093050, participantBase.get(537350424).toArray());
                    view.set(1695093051, participantBase.get(537350423).toArray());
                    hotspot.add(1695093048, view);
                }
                // Appending to tag 1695093045 puts the spot in the list read by getHotSpots,
                // countHotSpots and getSpot.
                dataSet.add(1695093045, hotspot);
                return name;
            }
            else
            {
                logger.warning("addHotSpot called when not ready");
            }
            // An empty result signals the not-ready case; passing it to setCurrentHotSpot clears
            // the selection.
            return "";
        }

        /// <summary>
        /// Removes the named HotSpot. This will also clear the current Hot Spot
        /// if necessary.
        /// </summary>
        public virtual void removeHotSpot(string name) 
        {
            // Removes only the first spot whose name matches; duplicates with the same name
            // remain.
            if (isReady()) 
            {
                logger.info("Removing Hot Spot [" + name + "].");
                DataSet dataSet = this.hotspotModel.getDataSet();
                if (dataSet.contains(1695093045)) 
                {
                    SequenceAttribute a = (SequenceAttribute) dataSet.get(1695093045);
                    // Iteration stops with return right after the removal, so the modified
                    // sequence is not iterated further.
                    java.util.Iterator iterator = a.iterator();
                    while (iterator.hasNext()) 
                    {
                        DataSet next = (DataSet) iterator.next();
                        if (Object.Equals(next.getStringAt(1695093047,0,""),name)) 
                        {
                            dataSet.remove(1695093045, next);
                            // The selection is cleared through setCurrentHotSpot so participants
                            // and the value counter follow the change.
                            if (Object.Equals(name,this.currentHotSpot)) 
                            {
                                this.setCurrentHotSpot("");
                            }
                            return;
                        }
                    }
                }
                // Reached when the sequence is absent or no spot carries the name.
                logger.warning("Hot Spot [" + name + "] does not exist.");
            } 
            else 
            {
                logger.warning("removeHotSpot called when not ready.");
            }
        }

        /// <summary>
        /// Removes all the Hot Spots.
        /// </summary>
        public virtual void removeHotSpotsAll() 
        {
            if (isReady()) 
            {
                logger.info("Removing Hot Spots.");
                DataSet dataSet = this.hotspotModel.getDataSet();
                if (dataSet.contains(1695093045)) 
                {
                    // Drops the whole sequence; the selection is cleared only when a sequence
                    // existed.
                    dataSet.remove(1695093045);
                    this.setCurrentHotSpot("");
                }           
            }
            else
            {
                logger.warning("removeHotSpotsAll called when not ready.");
            }
        }

        /// <summary>
        /// Counts the number of Hot Spots currently set.
        /// </summary>
        public virtual int countHotSpots() 
        {
            // Returns 0 both when no HotSpot model is present and when no spot was ever added.
            if (hotspotModel.getDataSet() != null && hotspotModel.getDataSet().contains(1695093045)) 
            {
                SequenceAttribute sa = (SequenceAttribute) hotspotModel.getDataSet().get(1695093045);
                return sa.size();
            } 
            else 
            {
                return 0;
            }
        }

        /// <summary>
        /// Renames an existing Hot Spot.
        /// </summary>
        public virtual void renameHotSpot(string oldName, string newName) 
        {
            // The spot is updated in place; if it was selected, HotSpotModelSink sees the change
            // to tag 1695093047 and clears currentHotSpot because the old name no longer finds a
            // spot.
            if (isReady()) 
            {
                logger.info("Renaming [" + oldName + "] to [" + newName + "]...");
                DataSet spot = this.getSpot(oldName);
                if (spot != null)
                {
                    spot.setAt(1695093047,0,newName);
                } 
                else 
                {
                    logger.warning("Could not find [" + oldName + "].");
                }
            }
            else
            {
                logger.warning("renameHotSpot called when not ready.");
            }
        }

        /// <summary>
        /// Add a listener for hot spot change.
        /// </summary>
        /// <param name="listener">The listener to add.</param>
        public virtual void addListener(Listener listener) 
        {
            // Null listeners are ignored; the multicaster is created on the first registration.
            if (listener != null)
            {
                if (multicaster == null) 
                {
                    multicaster = new EventMulticaster();
                }
                multicaster.add(listener);
            }
        }

        /// <summary>
        /// Removes a listener for the hot spot change.
        /// </summary>
        /// <param name="listener">The listener to remove.</param>
        public virtual void removeListener(Listener listener) 
        {
            // The multicaster is dropped once empty, so raiseEvent does nothing until a listener
            // is added again.
            if (listener != null && multicaster != null) 
            {
                multicaster.remove(listener);
                if (multicaster.isEmpty()) 
                {
                    multicaster = null;
                }
            }
        }

        /// <summary>
        /// Interface is ready when seriesInstanceUID is not null
        /// </summary>
        public virtual bool isReady() 
        {
            return (this.seriesInstanceUID != null);
        }

        /// <summary>
        /// Raises event
        /// </summary>
        private void raiseEvent(HotSpotManagerEvent e) 
        {
            // Listeners run synchronously on the calling thread, in the order the multicaster
            // returns them.
            if (multicaster != null) 
            {
                foreach (java.util.EventListener lst in multicaster.invocations())
                {
                    ((Listener)lst).occurred(e);
                }
            }
        }

        /// <summary>
        /// Checks if the HotSpot and all of its DataView participants are ready,
        /// and, if so, examines the source for a serisInstanceUID. If there is a
        /// seriesInstanceUID, checks to see if it has changed, and if so reloads
        /// the hot spots after setting seriesInstanceUID.
        /// </summary>
        private void checkReadiness() 
        {
            // The UID is reset first so that, if the checks fail, the manager reports not ready.
            string oldSeriesUID = this.seriesInstanceUID;
            this.seriesInstanceUID = null;
            if (participantsReady() && hotspotReady()) 
            {
                // Uses the image at index 0 of the first participant's source view;
                // participantsReady has already confirmed that view has at least one entry.
                this.seriesInstanceUID = DataModelUtil.getSeriesFromImage(((Participant)participants.get(0)).getSourceDataView().image((new DataPoint(0)))).getStringAt(Dicom.seriesInstanceUid,0, null);
            } 

            // Only a change to a different non-null UID triggers a reload; becoming not ready just
            // nulls the UID and leaves the spots in place.
            if (this.seriesInstanceUID != null && !Object.Equals(this.seriesInstanceUID,oldSeriesUID)) 
            {
                this.logger.info("Current series changed to [" + (this.seriesInstanceUID != null ? this.seriesInstanceUID : "null") + "].");                

                // if the SeriesUID has become non-null, sound an event.
                if (oldSeriesUID == null || this.seriesInstanceUID == null) 
                {
                    // A ready event is raised when the UID goes from null to a value, including
                    // the first time readiness is reached.
                    this.raiseEvent(new HotSpotManagerReadyEvent(this));
                }
            
                // If the model is not null, remove naughty HotSpots.
                if (this.hotspotModel.getDataSet() != null) 
                {
                    // The HotSpot's model is the dataset held by hotspotModel; all spots are
                    // removed before loadHotSpots fills the list for the new series.
                    DataSet dataSet = this.getHotSpot().getModel();
                    dataSet.remove(1695093045);
                    if (this.seriesInstanceUID != null) 
                    {
                        this.loadHotSpots();
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether all the participant's source dataviews exist and have something in them.
        /// </summary>
        private bool participantsReady() 
        {
            // An empty participant list never counts as ready.
            if (this.participants.size() == 0) 
            {
                return false;
            }
            java.util.Iterator iterator = participants.iterator();
            while (iterator.hasNext()) 
            {
                Participant participant = (Participant) iterator.next();
                DataView dataView = participant.getSourceDataView();
                // A participant whose source view is still unresolved or empty blocks readiness.
                if (dataView == null || dataView.length(0) < 1) 
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether the HotSpot dataset exists.
        /// </summary>
        private bool hotspotReady() 
        {
            return hotspotModel.getDataSet() != null;
        }

        /// <summary>
        /// Gets DataSet for spot with specified name
        /// </summary>
        private DataSet getSpot(string name) 
        {
            // Returns the first spot with a matching name; null never matches because missing
            // names read as "".
            DataSet dataSet = hotspotModel.getDataSet();
            if (dataSet != null && dataSet.contains(1695093045)) 
            {
                SequenceAttribute sa = (SequenceAttribute) dataSet.get(1695093045);
                java.util.Iterator spots = sa.iterator();
                while (spots.hasNext()) 
                {
                    DataSet spot = (DataSet) spots.next();
                    if (Object.Equals(spot.getStringAt(1695093047,0,""),name)) 
                    {
                        return spot;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the HotSpot, if any, to which this core is attached.
        /// </summary>
        private lornevia.application.imaging.utilities.HotSpot getHotSpot() 
        {
            return this.hotspot;
        }

        /// <summary>
        /// Set the local and model sides of the HotSpot manager.
        /// </summary>
        private void setHotSpot(lornevia.application.imaging.utilities.HotSpot hotspot) 
        {
            // Participants are disconnected while this.hotspot still names the old HotSpot,
            // because disconnectParticipant works through that field; only then is the actor
            // swapped.
            if (this.getHotSpot() != null) 
            {
                this.disconnectParticipants();
            }
            this.hotspot = hotspot;
            // The sentry is emptied before being repointed, so a null HotSpot leaves hotspotModel
            // without a dataset.
            hotspotModel.setDataSet(null);
            if (this.getHotSpot() != null) 
            {
                hotspotModel.setDataSet(hotspot.getModel());
                this.connectParticipants();
                this.checkReadiness();                    
            }
        }

        /// <summary>
        /// Called when DATA port is connected
        /// </summary>
        private void checkForParticipants(string pin) 
        {
            // Called with a DATA pin name; each control-model entry under tag 1695093065 whose pin
            // (tag 1695093085) matches and which has a point (tag 1695093086) yields one
            // participant, so one view can back several participants.
            if (this.port(DATA).contains(pin)) 
            {
                DataView dataView = (DataView) this.port(DATA).pin(pin).wire();
                if (this.getModel() != null && this.getModel().contains(1695093065)) 
                {
                    SequenceAttribute sa = (SequenceAttribute) this.getModel().get(1695093065);
                    for (int i = 0; i < sa.size(); i++) 
                    {
                        DataSet pj = sa.get(i);
                        if (Object.Equals(pj.getStringAt(1695093085,0,""),pin) && pj.contains(1695093086)) 
                        {
                            DataPoint point = new DataPoint((int[])pj.get(1695093086).toArray());
                            DataNode image = dataView.image(point);
                            // Entries whose point has no image in the view are skipped.
                            if (image != null)
                            {
                                string name = pj.getStringAt(1695093084,0,"");
                                // Only the first participant ever created watches its source view,
                                // so source changes trigger one readiness check instead of one per
                                // participant.
                                bool watchSource = (participants.size() == 0);
                                Participant participant = new Participant(this,name,pin,dataView,point,watchSource);
                                participants.add(participant);
                                this.connectParticipant(participant);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// From a series, find the (base) source data view.
        /// </summary>
        private DataView findSourceDataView(DataSet series) 
        {
            DataView source = null;
            if (series != null) 
            {
                // Takes the aspect at index 1 of the series in the shared volume context; a null
                // series gives a null source.
                source = (DataView) series.aspects(volumeContext).get(1);
            }
            return source;
        }

        /// <summary>
        /// Hooks up to the HotSpot
        /// </summary>
        private void connectParticipants() 
        {
            java.util.Iterator iterator = this.participants.iterator();
            while (iterator.hasNext()) 
            {
                Participant participant = (Participant) iterator.next();
                this.connectParticipant(participant);
            }
        }

        /// <summary>
        /// Conects a single participant.
        /// </summary>
        private void connectParticipant(Participant participant) 
        {
            // Without a HotSpot nothing is wired; setHotSpot later connects every listed
            // participant.
            if (this.getHotSpot() != null && participant != null) 
            {
                logger.info("Connecting participant [" + participant.getName() + "].");

                // Add the data view if it's not already in there.
                if (!this.hotspot.port(DATA).containsWire(participant.getDataView())) 
                {
                    logger.info("Connecting data view to HotSpot on pin [" + participant.getPin() + "].");
                    this.hotspot.port(DATA).connect(participant.getPin(), participant.getDataView());
                }

                // Add the participant details to data model.
                DataSet hotspotDataSet = this.hotspot.getModel();
                if (hotspotDataSet != null)
                {
                    // Each activation records the name, a "true" flag, the pin, the point and an
                    // empty spot name in tag 1695093055, which setCurrentHotSpot later overwrites.
                    DataSet activation = ContextBroker.infospace().createDataSet("hotspot:Activation");
                    activation.setAt(1695093047, 0, participant.getName());
                    activation.setAt(1695093052, 0, "true");
                    activation.setAt(1695093053, 0, participant.getPin());
                    activation.set(1695093054, participant.getPoint().toArray());
                    activation.setAt(1695093055, 0, "");
                    hotspotDataSet.add(1695093046, activation);
                    // The participant keeps the activation so setCurrentHotSpot and
                    // disconnectParticipant can find its entry.
                    participant.setActivation(activation);

                    // check if component is complete.
                    this.checkReadiness();
                    logger.info("Added activation.");
                }
            }
        }

        /// <summary>
        /// Disconnects all participants
        /// </summary>
        private void disconnectParticipants() 
        {
            java.util.Iterator iterator = this.participants.iterator();
            while (iterator.hasNext()) 
            {
                Participant participant = (Participant) iterator.next();
                this.disconnectParticipant(participant);
            }
        }

        /// <summary>
        /// Disconnects single participant.
        /// </summary>
        private void disconnectParticipant(Participant participant) 
        {
            if (this.getHotSpot() != null && participant != null) 
            {
                logger.info("Disconnecting participant [" + participant.getName() + "].");

                // Only disconnect dataview from the HotSpot's DataView port
                // if participant is the last symbiotic remnant.
                bool disconnect = false;
                java.util.Iterator participants = this.participants.iterator();
                while (participants.hasNext()) 
                {
                    Participant partner = (Participant) participants.next();
                    if (participant != partner) 
                    {
                        if (partner.getDataView() == participant.getDataView()) 
                        {
                            disconnect = true;
                            break;
                        }
                    }
                }
                if (!disconnect) 
                {
                    logger.info("Disconnecting dataview from HotSpot pin [" + participant.getPin() + "].");
                    this.hotspot.port(DATA).disconnect(participant.getDataView());
                }
                
                // Remove the participant from the hotspot model
                DataSet hotspotDataSet = this.hotspot.getModel();
                // The activation entry is removed from the HotSpot model; the participant still
                // holds its reference afterwards.
                if (hotspotDataSet.contains(1695093046) && participant.getActivation() != null) 
                {
                    hotspotDataSet.remove(1695093046, participant.getActivation());
                    logger.info("Removed activation.");
                }

                // check if component is complete.
                this.checkReadiness();
            }
        }       

        /// <summary>
        /// Gets the local copy of the control model.
        /// </summary>
        public virtual DataSet getModel() 
        {
            // The first wire on the MODEL port is the control model; with nothing connected the
            // result is null.
            Port p = this.port(MODEL);
            return (p.count() > 0 ? (DataSet) p.pin(0).wire() : null);
        }

        /// <summary>
        /// Sets the control model. This can be given a value or set as [null].
        /// If a previous model exists, it will be unset before the new model is set.
        /// </summary>
        public virtual void setModel(DataSet model) 
        {                
            DataSet currentModel = this.getModel();
            // Passing the same instance is a no-op, avoiding a disconnect and reconnect that would
            // fire ModelPortSink twice.
            if (Object.ReferenceEquals(currentModel,model)) 
            {
                return;
            }
            if (currentModel != null) 
            {
                this.port(MODEL).disconnect(currentModel);
            }
            if (model != null) 
            {
                this.port(MODEL).connect(model);
            }
        }

        /// <summary>
        /// Intercepts HotSpot for interesting stuff
        /// </summary>
        public virtual void attached(Pin pin) 
        {
            // Only HotSpot actors are tracked; the first one attached becomes primary, later ones
            // wait in hotspots.
            Portal actor = pin.port().actor;
            if (actor is lornevia.application.imaging.utilities.HotSpot) 
            {
                if (this.getHotSpot() == null)
                {
                    this.setHotSpot(((lornevia.application.imaging.utilities.HotSpot) actor));
                }
                this.hotspots.add(actor);
            }
        }

        /// <summary>
        /// Intercepts HotSpot for interesting stuff
        /// </summary>
        public virtual void detached(Pin pin) 
        {
            Portal actor = pin.port().actor;
            if (actor is lornevia.application.imaging.utilities.HotSpot) 
            {
                this.hotspots.remove(actor);
                // Detaching the primary promotes the earliest remaining HotSpot, or clears it when
                // none remain.
                if (this.getHotSpot() == actor) 
                {
                    this.setHotSpot(hotspots.size() > 0 ? (lornevia.application.imaging.utilities.HotSpot) this.hotspots.get(0) : null);
                }
            }
        }

        /// <summary>
        /// Sets whether the hotspot manager tools should be visible (based on whether
        /// hotspotmanager tab is selected.
        /// </summary>
        public virtual void selected(bool selected) 
        {
            // Only gates accelerator handling in InteractorModelSink.
            this.uiVisible = selected;
        }

        /// <summary>
        /// Signal that the current hotspot SUV may have changed and need updating.
        /// </summary>
        public virtual void updateCurrentHotSpotSUV() 
        {
            // Raises the event only; listeners are expected to call getCurrentHotSpotSUV to read
            // the new value.
            this.raiseEvent(new HotSpotManagerSuvEvent(this));            
        }

        /// <summary>
        /// Gets the current SUV of the Hot Spot with an SUV label.  
        /// 
        /// If it can't be determined, then an empty string is returned.
        /// </summary>
        public virtual string getCurrentHotSpotSUV() 
        {
            // A value of 2.5 gives the short label of the current SUV mode, ": ", then
            // suvToString(2.5); any negative value gives "".
            double currentSUVValue = this.currentHotSpotSUV();
            if (currentSUVValue >= 0) 
            {
                 return lornevia.application.imaging.utilities.SuvUtils.suvModeShortLabel(
                    lornevia.application.imaging.utilities.SuvUtils.getCurrentSuvType())
                    + ": " + lornevia.application.imaging.utilities.SuvUtils.suvToString(currentSUVValue);
            }
            return "";
        }

        /// <summary>
        /// Gets the SUV of the current Hot Spot value.
        /// </summary>
        /// <returns>SUV of the Hot Spot - may be -1</returns>
        private double currentHotSpotSUV() 
        {
            DataSet hotSpotValue = this.getHotSpotValueGroupDataSet();
            if (hotSpotValue != null)
            {
                // A non-empty string in tag 1695093319 makes the value unusable, giving -1
                // whatever tag 1695093318 holds.
                if (!Object.Equals(hotSpotValue.getStringAt(1695093319,0,""),""))
                {
                    return -1;
                }
                else
                {
                    // With no double stored in tag 1695093318 the default -1 is returned.
                    return hotSpotValue.getDoubleAt(1695093318,0,-1);
                }
            }
            else
            {
                // Return a non-valid answer
                return -1;
            }
        }

        /// <summary>
        /// Gets the name that will be used to identify the value group required from the HotSpotValue manager in the infocore.
        /// </summary>
        /// <returns>The value group name or an empty string if not control model.</returns>
        private string getHotSpotValueGroup()
        {
            // The group name comes from tag 1695093265 of the control model.
            return (this.getModel()==null?"":this.getModel().getStringAt(1695093265,0,""));
        }

        /// <summary>
        /// Gets the value group with matching name to the named group, or null.
        /// </summary>
        private DataSet getHotSpotValueGroupDataSet()
        {
            // Each missing link returns null: no control model, an empty group name, nothing on
            // HOTSPOTVALUE, or no group sequence under tag 1695093313.
            if (this.getModel()==null)
            {
                return null;
            }
            string requestedGroup = this.getHotSpotValueGroup();
            if (Object.Equals(requestedGroup,""))
            {
                return null;
            }
            if (this.port(HOTSPOTVALUE).count()==0)
            {
                return null;
            }
            lornevia.application.imaging.utilities.HotSpotValue hotSpotValue = 
                (lornevia.application.imaging.utilities.HotSpotValue)this.port(HOTSPOTVALUE).pin(0).wire();
            if (hotSpotValue.getModel()==null || !hotSpotValue.getModel().contains(1695093313))
            {
                return null;
            }
            SequenceAttribute groups = (SequenceAttribute)hotSpotValue.getModel().get(1695093313);
            if (groups==null)
            {
                return null;
            }
            java.util.Iterator iterator = groups.iterator();
            while (iterator.hasNext())
            {
                DataSet valueGroup = (DataSet)iterator.next();
                // Groups are matched by the name in tag 1695093314; the first match wins.
                if (Object.Equals(valueGroup.getStringAt(1695093314,0,""),requestedGroup))
                {
                    return valueGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Base of all manager events; the event source is the manager that raised it.
        /// </summary>
        public abstract class HotSpotManagerEvent : java.util.EventObject
        {
            public HotSpotManagerEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// Raised by setCurrentHotSpot and by HotSpotModelSink when an activation's spot name
        /// changes.
        /// </summary>
        public class HotSpotManagerHotSpotEvent : HotSpotManagerEvent
        {
            public HotSpotManagerHotSpotEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// Raised on SUV changes from the value model, the SUV manager or updateCurrentHotSpotSUV.
        /// </summary>
        public class HotSpotManagerSuvEvent : HotSpotManagerEvent
        {
            public HotSpotManagerSuvEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// Raised by HotSpotModelSink when the spot list or a spot name changes.
        /// </summary>
        public class HotSpotManagerHotSpotListEvent : HotSpotManagerEvent
        {
            public HotSpotManagerHotSpotListEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// Raised by checkReadiness when the series UID goes from null to a value.
        /// </summary>
        public class HotSpotManagerReadyEvent : HotSpotManagerEvent
        {
            public HotSpotManagerReadyEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// Raised when the control model is connected with an enable attribute, and when that
        /// attribute changes.
        /// </summary>
        public class HotSpotManagerEnableEvent : HotSpotManagerEvent
        {
            public HotSpotManagerEnableEvent(HotSpotManagerCore manager) : base(manager)
            {
            }
        }

        /// <summary>
        /// One image position in a connected data view, with watchers that resolve its source
        /// volume and notice base-plane changes.
        /// </summary>
        private class Participant
        {
            public string name;
            public string pin;
            public DataView dataView;
            public DataPoint point;
            /// <summary>
            /// Null until the series' volume-context aspect exists; SeriesSink fills it in later.
            /// </summary>
            public DataView sourceDataView;
            public DataNode image;
            public DataSet activation;
            public bool active;
            public DataSentry baseplaneSentry;
            /// <summary>
            /// Watches the series only until the source view is found, then is nulled.
            /// </summary>
            public DataSentry seriesSentry;
            public bool watchSource;

            private StateChangeListener seriesSink;
            private StateChangeListener baseplaneSink;
            private DataSource.ChangeListener sourceDataViewSink;
            private HotSpotManagerCore manager;

            public Participant(HotSpotManagerCore manager, string name, string pin, DataView dataView, DataPoint point, bool watchSource)
            {
                this.manager = manager;
                seriesSink = new SeriesSink(this);
                baseplaneSink = new BasePlaneSink(this);
                sourceDataViewSink = new SourceDataViewSink(this);
                this.name = name;
                this.pin = pin;
                this.dataView = dataView;
                this.point = point;
                // The image is looked up at a new DataPoint built from the stored point.
                image = this.dataView.image(new DataPoint(this.point));
                activation = null;
                active = false;
                baseplaneSentry = new DataSentry();
                seriesSentry = new DataSentry();
                // The source view is resolved from the image's series; when it is not yet
                // available the series is watched instead.
                sourceDataView = manager.findSourceDataView(Render3dModel.getSeries(image));
                this.watchSource = watchSource;
                baseplaneSentry.setDataSet(Render3dModel.getBasePlane(image));
                if (sourceDataView == null)
                {
                    seriesSentry.setDataSet(Render3dModel.getSeries(image));
                    seriesSentry.addListener(seriesSink);
                }
                else 
                {
                    if (this.watchSource)
                    {
                        // Only the watching participant subscribes to source changes.
                        sourceDataView.addListener(sourceDataViewSink);
                    }
                }
                // Starts watching the base plane immediately, so a base-plane change can clear the
                // selection from the outset.
                this.activate();
            }

            public virtual string getName()
            {
                return name;
            }

            public virtual string getPin()
            {
                return pin;
            }

            public virtual DataPoint getPoint()
            {
                return point;
            }

            public virtual DataView getDataView()
            {
                return dataView;
            }

            public virtual DataView getSourceDataView()
            {
                return sourceDataView;
            }

            public virtual DataSet getBasePlane()
            {
                return baseplaneSentry.getDataSet();
            }

            public virtual DataSet getActivation()
            {
                return activation;
            }

            public virtual void setActivation(DataSet activation)
            {
                this.activation = activation;
            }

            public virtual void activate()
            {
                // The active flag keeps activate and deactivate idempotent, so the base-plane
                // listener is never added twice.
                if (!active)
                {
                    baseplaneSentry.addListener(baseplaneSink);
                    active = true;
                }
            }

            public virtual void deactivate()
            {
                if (active)
                {
                    baseplaneSentry.removeListener(baseplaneSink);
                    active = false;
                }
            }

            public class SeriesSink : StateChangeListener
            {
                private Participant owner;

                public SeriesSink(Participant owner)
                {
                    this.owner = owner;
                }

                public virtual void occurred(System.Object source, StateChangeEvent e)
                {
                    // Each series change retries the lookup; once a source is found the series
                    // watcher is removed and dropped, and readiness is rechecked.
                    owner.sourceDataView = owner.manager.findSourceDataView(((DataSentry) source).getDataSet());
                    if (owner.sourceDataView != null)
                    {
                        owner.seriesSentry.removeListener(owner.seriesSink);
                        owner.seriesSentry.setDataSet(null);
                        owner.seriesSentry = null;
                        if (owner.watchSource)
                        {
                            owner.sourceDataView.addListener(owner.sourceDataViewSink);
                        }
                        owner.manager.checkReadiness();
                    }
                }
            }

            public class BasePlaneSink : StateChangeListener
            {
                private Participant owner;

                public BasePlaneSink(Participant owner)
                {
                    this.owner = owner;
                }

                public virtual void occurred(System.Object source, StateChangeEvent e)
                {
                    // A change to base-plane attribute 537350422, one of the three copied into
                    // spot views, clears the current selection.
                    for (int i = 0; i < e.size(); i++)
                    {
                        if (e.get(i) is AttributeStateChange)
                        {
                            AttributeStateChange asc = (AttributeStateChange) e.get(i);
                            if (asc.tag() == 537350422)
                            {
                                owner.manager.setCurrentHotSpot("");
                            }
                        }
                    }
                }
            }

            public class SourceDataViewSink : DataSource.ChangeListener
            {
                private Participant owner;

                public SourceDataViewSink(Participant owner)
                {
                    this.owner = owner;
                }

                public virtual void occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
                {
                    // Any change in the watched source view reruns checkReadiness, which reloads
                    // spots when the series UID differs.
                    owner.manager.checkReadiness();
                }
            }
        }

        public class ModelPortSink : lornevia.core.Portal.Listener
        {
            private HotSpotManagerCore manager;

            public ModelPortSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                // A null wire is ignored, so no model is recorded and no enable event is raised.
                DataSet model = (DataSet) pin.wire();
                if (model == null)
                {
                    return;
                }
                manager.logger.info("Control model set.");

                // The model is completed against the hotspotmanager.xml template before its
                // attributes are read.
                model.complete(HotSpotUI.Model.template("hotspotmanager.xml"));

                if (model.contains(1695093063))
                {
                    // Accelerators are copied once here; later changes arrive through ModelSink.
                    manager.accelerators = (int[]) model.get(1695093063).toArray();
                }

                if (model.contains(1695093064))
                {
                    manager.raiseEvent(new HotSpotManagerEnableEvent(manager));
                }

                // The sentry is set last, after accelerators are loaded and the enable event is
                // raised.
                manager.model.setDataSet(model);
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                manager.logger.info("Control model unset.");
                manager.model.setDataSet(null);
            }
        }

        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            private HotSpotManagerCore manager;

            public ModelQualifier(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // Accepts every candidate dataset unconditionally; the other qualifiers below do
                // the same.
                return true;
            }
        }

        public class ModelSink : StateChangeListener
        {
            private HotSpotManagerCore manager;

            public ModelSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        // Accelerators are re-read from the current control model when tag
                        // 1695093063 changes; a change to tag 1695093064 raises the enable event.
                        if (((AttributeStateChange) e.get(i)).tag() == 1695093063)
                        {
                            manager.accelerators = (int[]) manager.getModel().get(1695093063).toArray();
                        }
                        else if (((AttributeStateChange) e.get(i)).tag() == 1695093064)
                        {
                            manager.raiseEvent(new HotSpotManagerEnableEvent(manager));
                        }
                    }
                }
            }
        }

        public class HotSpotModelQualifier : DataDomainSentry.Qualifier
        {
            private HotSpotManagerCore manager;

            public HotSpotModelQualifier(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        public class HotSpotModelSink : StateChangeListener
        {
            private HotSpotManagerCore manager;

            public HotSpotModelSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange) e.get(i);
                        // Tags 1695093045 and 1695093047 cover additions, removals and renames of
                        // spots; tag 1695093055 is the selected name in an activation.
                        switch (asc.tag())
                        {
                            case 1695093045:
                            case 1695093047:
                                manager.logger.debug("Spot List has changed.");
                                // If the selected name no longer finds a spot it is cleared
                                // directly on the field, without going through setCurrentHotSpot;
                                // an empty selection stays empty.
                                if (manager.getSpot(manager.currentHotSpot) == null)
                                {
                                    manager.logger.debug("Clearing current hot spot selection.");
                                    manager.currentHotSpot = "";
                                }
                                manager.raiseEvent(new HotSpotManagerHotSpotListEvent(manager));
                                break;

                            case 1695093055:
                                manager.raiseEvent(new HotSpotManagerHotSpotEvent(manager));
                                break;
                        }
                    }
                }
            }
        }

        public class DataPortSink : lornevia.core.Portal.Listener
        {
            private HotSpotManagerCore manager;

            public DataPortSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                DataView dataView = (DataView) pin.wire();
                // A rank-0 view is logged with length 0 because length(0) is only asked for when
                // rank is positive.
                int len = dataView.rank() > 0 ? dataView.length(0) : 0;
                manager.logger.info("DataView connected on pin [" + pin.name() + "], with length [" + System.Convert.ToString(len) + "].");
                manager.checkForParticipants(pin.name());
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                manager.logger.info("DataView disconnected from pin [" + pin.name() + "].");
                // A copy is iterated so participants can be removed from the live list inside the
                // loop.
                java.util.List partnerList = new java.util.ArrayList(manager.participants);
                java.util.Iterator participantIterator = partnerList.iterator();
                while (participantIterator.hasNext())
                {
                    Participant participant = (Participant) participantIterator.next();
                    if (Object.Equals(participant.getPin(),pin.name()))
                    {
                        manager.logger.debug("Participant [" + participant.getName() + "] part of disconnected view, removing...");
                        // Disconnection runs while the participant is still listed, so the
                        // readiness check inside it still counts that participant.
                        manager.disconnectParticipant(participant);
                        manager.participants.remove(participant);
                    }
                }
            }
        }

        public class HotSpotValuePortSink : lornevia.core.Portal.Listener
        {
            private HotSpotManagerCore manager;

            public HotSpotValuePortSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                manager.logger.info("HotSpotValue connected.");
                // The value group is looked up at connection time from the control model's group
                // name; null is stored when no group matches.
                manager.hotSpotValueModel.setDataSet(manager.getHotSpotValueGroupDataSet());
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                manager.logger.info("HotSpotValue disconnected.");
                manager.hotSpotValueModel.setDataSet(null);
            }
        }

        public class HotSpotValueModelQualifier : DataDomainSentry.Qualifier
        {
            private HotSpotManagerCore manager;

            public HotSpotValueModelQualifier(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        public class HotSpotValueModelSink : StateChangeListener
        {
            private HotSpotManagerCore manager;

            public HotSpotValueModelSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int tag = ((AttributeStateChange) e.get(i)).tag();
                        // Changes to the SUV value (tag 1695093318) or its status string (tag
                        // 1695093319) each raise an SUV event.
                        if (tag == 1695093318 || tag == 1695093319)
                        {
                            manager.raiseEvent(new HotSpotManagerSuvEvent(manager));
                        }
                    }
                }
            }
        }

        public class InteractorPortSink : lornevia.core.Portal.Listener
        {
            private HotSpotManagerCore manager;

            public InteractorPortSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                // The keyboard dataset sits under tag 1074221985 of the interactor's model;
                // without it no key watching is set up.
                Interactor interactor = (Interactor) pin.wire();
                if (interactor != null)
                {
                    DataSet model = ((lornevia.core.Actor) interactor).getModel();
                    DataSet keyboard = (model != null ? model.getDataSetAt(1074221985,0) : null);
                    if (keyboard != null)
                    {
                        // A fresh sentry is made on each connect, and the shared
                        // interactorModelSink receives its changes.
                        manager.interactorModelSentry = new DataDomainSentry(new KeyboardQualifier(this));
                        manager.interactorModelSentry.setDataSet(keyboard);
                        manager.interactorModelSentry.addListener(manager.interactorModelSink);
                    }
                }
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Nothing was set up when no keyboard dataset was found, so there is nothing to
                // undo.
                if (manager.interactorModelSentry == null)
                {
                    return;
                }
                manager.interactorModelSentry.setDataSet(null);
                manager.interactorModelSentry.removeListener(manager.interactorModelSink);
                manager.interactorModelSentry = null;
            }

            public class KeyboardQualifier : DataDomainSentry.Qualifier
            {
                private InteractorPortSink owner;

                public KeyboardQualifier(InteractorPortSink owner)
                {
                    this.owner = owner;
                }

                public virtual bool belongs(DataSet candidate, DataSet parent)
                {
                    return true;
                }
            }
        }

        public class InteractorModelSink : StateChangeListener
        {
            private HotSpotManagerCore manager;

            public InteractorModelSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void occurred(System.Object source, StateChangeEvent stateEvent)
            {
                for (int sc = 0; sc < stateEvent.size(); sc++)
                {
                    lornevia.data.model.StateChange sce = stateEvent.get(sc);
                    if (sce is AttributeStateChange && ((AttributeStateChange) sce).tag() == 1074221892)
                    {
                        // The pressed key is read from tag 1074221892 of the keyboard dataset,
                        // with -1 when absent.
                        int pressedKey = manager.interactorModelSentry.getDataSet().getIntAt(1074221892, 0, -1);
                        for (int k = 0; k < manager.accelerators.Length; k++)
                        {
                            // A match only acts when the manager is ready, its UI is visible and
                            // the feature is enabled; the break creates at most one spot per key
                            // change.
                            if (pressedKey == manager.accelerators[k] && manager.isReady() && manager.uiVisible && manager.getEnable())
                            {
                                manager.setCurrentHotSpot(manager.addHotSpot());
                                break;
                            }
                        }
                    }
                }
            }
        }

        public class PersistencePortSink : lornevia.core.Portal.Listener
        {
            private HotSpotManagerCore manager;

            public PersistencePortSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void connected(lornevia.core.Pin pin)
            {
                // Persistence connections are only logged.
                manager.logger.debug("Persistence connected on pin [" + pin.name() + "].");
            }

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                manager.logger.debug("Persistence disconnected from pin [" + pin.name() + "].");
            }
        }

        public class SuvChangeSink : lornevia.application.core.interfaces.SuvManager.Listener
        {
            private HotSpotManagerCore manager;

            public SuvChangeSink(HotSpotManagerCore manager)
            {
                this.manager = manager;
            }

            public virtual void occurred(lornevia.application.core.interfaces.SuvChangeEvent e)
            {
                // Any SUV manager change is forwarded as a manager SUV event.
                manager.updateCurrentHotSpotSUV();
            }
        }

        /// <summary>
        /// Callback type held by the multicaster; raiseEvent casts each registered listener to it.
        /// </summary>
        public interface Listener : java.util.EventListener
        {
            void occurred(HotSpotManagerEvent e);
        }
    }
}

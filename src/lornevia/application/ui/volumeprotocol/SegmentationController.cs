using System;
using System.Collections;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.imaging.viewer;
using lornevia.application.imaging.interactors;
using lornevia.util;
using lornevia.application.imaging.utilities;

namespace lornevia.application.ui.volumeprotocol
{
   /// <summary>
   /// Base controller for segmentation.
   /// Encapsulates the common behavior for associated with segmentation.
   /// <p>
   /// Segmentation is an iterative process which produces either
   /// new data defining the boundary of a segmented structure of interest.
   /// A segmentation session represents a set of such iterations
   /// applied to the same input, with a single result that is resulting from
   /// the union of multiple additions.  
   /// </p>
   /// <p>
   /// Segmentation is defined by the following characteristics:
   /// </p>
   /// <ol>
   /// <li> the kind of structure of interest, for determining what kind of protocol (either graphcut or MHD) should be used. This kind is called segmentation type.</li>
   /// <li> seeds - 0 or more 3D points that are the set of initial points interpreted as 'in' the structure of interest. This information is defined by the SeedInteractors</li>
   /// <li> boundary - this boundary is known as the segmentation voxels, which is bytes with strictly positive values.</li>
   /// </ol>
   /// </summary>
   public abstract class SegmentationController : VolumeCurrencyAttachable, Actor
   {
        public SegmentationControl widget;
        public ContextAspectFactory volumeContext;
        private DataSentry volumeSentry;
        private readonly StateChangeListener volumeChanged;
        public DataSet currentSegmentation = null;
        private readonly StateChangeListener classificationChanged;
        private EventMulticaster multicaster = null;
        public bool seedsEnabled = false;
        private readonly Portal.Listener seedInteractorPortSink;
        private DataSet model = null;

        private DataSentry classificationSentry;

        //////////////////////
        /// abstract methods
        //////////////////////
        ///
        /** get the segmentation type code. */
        public abstract string segmentationType();

        /** get the tag for densityRange, in order to update the selection slider for density(for selecting data for processing.) */
        public abstract int densityRangeTag();

        /** get a list of seed managers associated with specific views. */
        public abstract SeedManager[] seedManagers();

        /** initialize a new segmentation. */
        public abstract DataSet getDefaultSegmentation();

        /** construct a template which can then be used by DataModel.complete
         * on the model found in the configuration file. */
        public abstract DataSet modelTemplate();

        ////////////
        /// methods
        ////////////

        /** Obtain logger. */
        public static Logger logger()
        {
            Logger logger = Logger.getLogger("lornevia.imaging.volume"); //$NON-NLS$
            return logger;
        }

        /** Constructor.
         * - start building the single-threaded event multicaster, to which events will be directed.
         * - build data sentries
         * - Associated port for listening to the interactors.
         * - add listener to multicaster for to listening to the suspend event
         */

        public SegmentationController(SegmentationControl widget)
        {
            // This volume context is passed to every sentry relay and aspect lookup, so the
            // density range is read in the same context the viewer uses.
            volumeContext = (ContextAspectFactory) ContextBroker.bindToObject("#VolumeContext");
            volumeSentry = new DataSentry();
            volumeChanged = new VolumeChangeListener(this);
            currentSegmentation = null;
            classificationChanged = new ClassificationChangeListener(this);
            multicaster = null;
            seedsEnabled = false;
            seedInteractorPortSink = new SeedInteractorPortListener(this);
            model = null;
            classificationSentry = new DataSentry();

            this.widget = widget;
            // Listening to the seed port lets each interactor wired in later receive the current
            // seedsEnabled state.
            this.widget.port(SegmentationControl.SEED_INTERACTOR).addListener(this.seedInteractorPortSink);
            volumeSentry.addListener(this.volumeChanged);
            classificationSentry.addListener(classificationChanged);
            // The controller starts in standby: seeds cleared, buttons hidden, seed interactors
            // disabled.
            this.standby();
        }

        /// <summary>
        /// Pushes the computed density range into the current segmentation, if there is one, and
        /// into every existing seed point. New seed points get the range in getNewSeedPoint. When
        /// no range is available nothing changes, and earlier values stay.
        /// </summary>
        public virtual void updateDensityRange()
        {
            int[] range = getDensityRange();
            if (range == null)
            {
                return;
            }
            if (currentSegmentation != null)
            {
                currentSegmentation.set(this.densityRangeTag(), range);
            }            
            IEnumerator iter = seedManagers().GetEnumerator();
            while (iter.MoveNext()) 
            {
                java.util.Iterator iter2 = ((SeedManager)iter.Current).getSeedPointIterator();
                while (iter2.hasNext())
                {
                    // The cast assumes every seed point came from getNewSeedPoint, which always
                    // creates a DensityBasedSeedPoint.
                    DensityBasedSeedPoint seedPoint = (DensityBasedSeedPoint)iter2.next();
                    seedPoint.setDensityRange(range[0], range[1]);
                }
            }
        }

///<summary>
/// Get safe default min max
///</summary>

        public virtual int[] getDensityRange()
        {
            DataSet cl = getClassification();
            if (cl == null)
            {
                return null;
            }
            DataSet volume = Renderer3D.series(cl, this.volumeContext);
            if (volume == null)
            {
                return null;
            }
            int low = ((int[])volume.aspects(this.volumeContext).get(12))[0];
            int high = ((int[])volume.aspects(this.volumeContext).get(13))[0];
            // The table is a flat list of (position, weight) pairs. When the classification lacks
            // it, the renderer's default is used.
            double[] value = cl.contains(537350787) ? (double[])cl.get(537350787).toArray() : (double[])Renderer3D.defaultValue(cl, 537350787, volumeContext);
            int min = low;
            int max = high;
            DataSet currentVolume = getVolume();
            if (currentVolume != null)
            {
                // When the window attribute is missing, the unclipped min and max serve as
                // defaults, so the range is left unchanged.
                int currentLow = currentVolume.getIntAt(537350752, 0, min);
                int currentHigh = currentVolume.getIntAt(537350752, 1, max);
            
                if (min < currentLow)
                {
                    min = currentLow;
                }
                if (max > currentHigh)
                {
                    max = currentHigh;
                }
            }

            // Leading pairs with weight at or below zero raise min to their position. The scan
            // stops at the first positive weight. Example: pairs (0,0),(100,0),(150,1) with min 0
            // give min 100.
            int x;
            for (x = 0; x < value.Length; x += 2)
            {
                if (value[x + 1] <= 0)
                {
                    if (value[x] > min)
                    {
                        min = (int)value[x];
                    }
                }
                else
                {
                    break;
                }
            }

            // Trailing pairs with weight at or below zero lower max, scanning backwards. i keeps
            // the index of the last pair that lowered max, and stays at value.Length if none did.
            int i = value.Length;
            for (int j = value.Length - 2; j >= 0; j -= 2)
            {
                if (value[j + 1] <= 0)
                {
                    if (max > value[j])
                    {
                        max = (int)value[j];
                        i = j;
                    }
                }
                else
                        break;
            }
            // When max was cut at pair i and the previous position is below it, max drops by one
            // to stay below the cut point. Example: positions 300 then 400, weight 0 at 400, gives
            // max 399. The i > 0 test keeps value[i - 2] inside the array.
            if (i > 0 && i < value.Length)
            {
                if (value[i - 2] < value[i])
                {
                    max -= 1;
                }
            }
            
            return new int[] { min, max };
        }


        ///<summary>
        /// Set the volume from which seed values are derived
        ///</summary>
        public virtual void setVolume(DataSet volume)
        {
            // Setting the data set first means the relay sees the new volume. Changes to its
            // window attribute reach VolumeChangeListener.
            volumeSentry.setDataSet(volume);
            volumeSentry.relay(volumeContext);
        }

        /// <summary>
        /// Return the volume from which seed values are derived.
        /// If None have been set, null is returned
        /// </summary>
        public virtual DataSet getVolume()
        {
            return volumeSentry.getDataSet();
        }

        /// <summary>
        /// The density range is reapplied each time the segmentation changes. Passing null still
        /// updates the seed points.
        /// </summary>
        public virtual void setCurrentSegmentation(DataSet currentSegmentation)
        {
            this.currentSegmentation = currentSegmentation;
            updateDensityRange();
        }

        /**
         * Initiate the underlying computation, which when complete will result in a Ready event.
         * Note: This method when called, will write values read from
         * widget, which will consequently result in data_set mutation(s). 
         */
        public virtual void startComputation()
        {
            if (currentSegmentation == null)
            {
                return;
            }
            else
            {
                IEnumerator iter2 = seedManagers().GetEnumerator();
                while (iter2.MoveNext())
                {
                    ((SeedManager)iter2.Current).writeSeeds();
                }
                raiseReady();
            }
        }

        ///<summary>
        ///resets the seeds and disables the old seedManagers from changing into new namespace.
        /// </summary>
        public virtual void standby()
        {

            // Clearing seeds first and then disabling the interactors means none are left from the
            // previous session.
            this.widget.resetSeeds();            
            this.widget.showSegmentGUI(false);
            this.enableSeedInteractor(false);
        }

        /**
     * If addNew is True, mark the current segmentation as suspended,
     * and create new one.
     * Then make computation ready, enable seedInteractor and twiddlers.
     */
        public virtual void start(bool addNew)
        {
            // A new segmentation is made when one is asked for or none exists. StartingAnew is
            // raised before the default is copied in. The copy keeps the template from being
            // changed.
            if (addNew || currentSegmentation == null)
            {
                this.raiseStartingAnew();
                DataSet newSegmentation = (DataSet)getDefaultSegmentation().copy();
                this.setCurrentSegmentation(newSegmentation);
            }
            this.widget.showSegmentGUI(true);
            this.enableSeedInteractor(true);
        }

        /**
         * Finish the segmentation session. This is equivalent
         * to standby, then Finished.
         * 
         */
        public virtual void finish()
        {
            // The segmentation is cleared before Finished is raised, so listeners see no current
            // segmentation.
            setCurrentSegmentation(null);
            this.standby();
            raiseFinished();
        }

        /** Request to remove the current segmentation. */
        public virtual void cancel()
        {
            // The segmentation is kept before it is set to null, so Cancelled passes every
            // listener the segmentation that was cancelled.
            DataSet segmentation = getCurrentSegmentationRoot();
            setCurrentSegmentation(null);
            this.standby();
            raiseCancelled(segmentation);
        }

        /// <summary>
        /// Always raises Finished and then StartingAnew, with a new segmentation between them.
        /// </summary>
        public virtual void finishAndAddAnother()
        {
            this.finish();
            this.start(true);
        }

        /** Add new SegmentationControllerListener to a single-threaded event multicaster.*/
        public virtual void addListener(Listener listener)
        {
            if (listener == null)
            {
                return;
            }
            if (multicaster == null)
            {
                multicaster = new EventMulticaster();
            }
            multicaster.add(listener);
        }

        /** Remove specific segmentation controller listener.*/

        public virtual void removeListener(Listener listener)
        {
            if (listener == null || multicaster == null)
            {
                return;
            }
            multicaster.remove(listener);
            if (multicaster.isEmpty())
            {
                multicaster = null;
            }
        }

        /** Notify a segmentationFinished event to all the segmentation listeners */
        private void raiseFinished()
        {
            if (multicaster == null)
            {
                return;
            }
            java.util.EventListener[] listeners = multicaster.invocations();
            for (int i = 0; i < listeners.Length; ++i)
            {
                ((SegmentationController.Listener)listeners[i]).finished(this);
            }
        }

        /** Notify a segmentationCancelled event to all the segmentation listener */
        private void raiseCancelled(DataSet segmentation)
        {
            if (multicaster == null)
            {
                return;
            }
            java.util.EventListener[] listeners = multicaster.invocations();
            for (int i = 0; i < listeners.Length; ++i)
            {
                ((SegmentationController.Listener)listeners[i]).cancelled(this, segmentation);
            }
        }

        /** Notify a segmentationReady event to all the segmentation listener.*/
        private void raiseReady()
        {
            if (multicaster == null)
            {
                return;
            }
            java.util.EventListener[] listeners = multicaster.invocations();
            for (int i = 0; i < listeners.Length; ++i)
            {
                ((SegmentationController.Listener)listeners[i]).ready(this, getCurrentSegmentationRoot());
            }
        }

        /** Notify a SegmentationStartedAnew event for the segmentation session.*/
        private void raiseStartingAnew()
        {
            if (multicaster == null)
            {
                return;
            }
            java.util.EventListener[] listeners = multicaster.invocations();
            for (int i = 0; i < listeners.Length; ++i)
            {
                ((SegmentationController.Listener)listeners[i]).startingAnew(this);
            }
        }

        /**
     * Return the data set holding the underlying segmentation
     * in progress, if there is one, otherwise null.
     * Typically, this would be the model element returned from
     * getDataSet().
     * @parameter null
     * @return null
     */
        public virtual DataSet getCurrentSegmentationRoot()
        {
            return this.currentSegmentation;
        }
        /**
     * Enable the segmentation seed interactors of this
     * component, and make it possible to add to the
     * segmentation iteratively.
     * @parameter enable
     * @return null
     */
        public virtual void enableSeedInteractor(bool enable)
        {
            if (this.seedsEnabled != enable)
            {
            
                this.seedsEnabled = enable;
                java.util.List pins = this.widget.port(SegmentationControl.SEED_INTERACTOR).pins();
                for (int i = 0; i < pins.size(); i++)
                {
                    this.enableSeedInteractor((KernelInteractor)(((Pin)pins.get(i)).wire()), enable);
                }
            }
        }

        private void enableSeedInteractor(KernelInteractor interactor, bool enable)
        {
            // Assumes the interactor's model holds at least one interactor:Model node, since index
            // 0 is taken without a check. The enable attribute is written as "Y" or "N".
            DataSet model = (DataSet)interactor.getModel().select(".//interactor:Model")[0];
            model.setAt(1074221993, 0, enable ? "Y" : "N");
        }

        /** Set the data model used. */

        public virtual void setModel(DataSet model)
        {
            // A non-null model is completed against this controller's template before it is
            // stored. Null is stored as is.
            if (model != null)
            {
                model.complete(this.modelTemplate());
            }
            this.model = model;
        }

        /** Get the data model. */

        public virtual DataSet getModel()
        {
            return this.model;
        }

        /**
         * Notification that this component has been attached over the
         * specified pin.
         * 
         * @param pin the pin over which attachment occurred
         */
        public virtual void attached(Pin pin)
        {
            // Do nothing
        }

        /**
       * Respond to viewer segmentation pins being detached by clearing the volume, if the
       * portal was that of a <code>BaseBrowser</code>.  Do not respond for any other case.
       * 
       * @param pin the <code>Pin</code> that was detached
       */
        public virtual void detached(Pin pin)
        {
            // Only detaching from a BaseBrowser clears the volume and the classification. Other
            // portals are ignored.
            Portal portal = pin.port().actor;
            if (portal is BaseBrowser)
            {
                this.setVolume(null);
                this.setClassification(null);
            }
        }

        /// <summary>
        /// Each change in the batch is handled in order. Volume changes reset the volume; Tissue
        /// changes reset the classification. Any other kind is skipped.
        /// </summary>
        public virtual void occurred(System.Object sender, VolumeCurrencyChangeEvent e)
        {
            for (int i = 0; i < e.size(); i++)
            {
                VolumeCurrencyChange change = e.get(i);
                CurrencyChange cc = change.change();
                if (cc == CurrencyChange.Volume)
                {
                    this.setVolume(change.getDataSet());
                    continue;
                }
                if (cc == CurrencyChange.Tissue)
                {
                    this.setClassification(change.getDataSet());
                }
            }
        }

        /**
         * Return the classification set for this segmentation, or null
         * if it has not been defined.
         * @return null
         */
        public virtual DataSet getClassification()
        {
            return classificationSentry.getDataSet();
        }

        /**
         * Set the classification set for this segmentation, from which
         * the default voxel-selection value ranges will be taken.
         * @param classification the data set that provides tissue classification
         */
        public virtual void setClassification(DataSet cl)
        {
            // Resetting the same classification does nothing. Without this check, any change would
            // finish the session and notify listeners.
            if (classificationSentry.getDataSet() == cl)
            {
                return;
            }
            // A different classification ends the session before the new one is stored. Then
            // standby runs again after the relay.
            finish();
            classificationSentry.setDataSet(cl);
            classificationSentry.relay(volumeContext);
            standby();
        }
        ///<summary>
        /// This is a nested class to build a seed manager. 
        ///</summary>
        public abstract class SeedManager : lornevia.application.imaging.utilities.SeedManager
        {
            public SeedManager(SegmentationController controller)
            {
                this.controller = controller;
            }

            public abstract int seedTag();

            public override SeedPoint getNewSeedPoint(Viewer viewer)
            {
                DensityBasedSeedPoint result = new DensityBasedSeedPoint(viewer);
                int[] densityRange = this.controller.getDensityRange();
                if (densityRange != null)
                {
                    result.setDensityRange(densityRange[0], densityRange[1]);
                }
                return result;
            }

            /// <summary>
            /// With seeds, the tag is set to a flat x,y,z array (two points give six values). With
            /// no seeds, the tag is removed. Without a current segmentation, nothing is written.
            /// </summary>
            public virtual void writeSeeds()
            {
                if (this.controller.currentSegmentation == null)
                {
                    return;
                }
                if (this.hasSeeds())
                {
                    double[] seedArray = new double[this.getNumberOfSeeds() * 3];
                    int c = 0;
                    java.util.Iterator itr = this.getSeedPointIterator();
                    while (itr.hasNext())
                    {
                        SeedPoint sp = (SeedPoint)itr.next();
                        double[] xyz = sp.getPointArray();
                        for (int j = 0; j < xyz.Length; j++)
                        {
                            seedArray[c++] = xyz[j];
                        }
                    }
                    this.controller.currentSegmentation.set(this.seedTag(), seedArray);
                    return;
                }
                this.controller.currentSegmentation.remove(this.seedTag());
            }

            private SegmentationController controller;
        }
        ///<summary>
        /// This is a nested class MPRSeeder.
        ///</summary>
        public abstract class MPRSeeder : lornevia.application.imaging.interactors.MPRSeeder
        {
            public abstract lornevia.application.imaging.utilities.SeedManager lookUpSeedManager(SegmentationControl segmentationControl);

            public MPRSeeder()
            {
            }

            /// <summary>
            /// Binds this seeder to the seed manager the subclass chooses for this control.
            /// </summary>
            public override void attached(Pin pin)
            {
                base.attached(pin);
                lornevia.core.Portal p = pin.port().actor;
                if (p is SegmentationControl)
                {
                    this.seedManager = this.lookUpSeedManager((SegmentationControl)p);
                }
            }

            public override void detached(Pin pin)
            {
                base.detached(pin);
                lornevia.core.Portal p = pin.port().actor;
                // Clears the binding only when it still points to that control's manager, so a
                // later attach to another control is kept.
                if (p is SegmentationControl && this.lookUpSeedManager((SegmentationControl)p) == this.seedManager)
                {
                    this.seedManager = null;
                }
            }
        }
        ///<summary>
        /// A segmentation listener interface.
        /// It should be listening to the segmentation control's state. Such as,
        /// start, standby, finished and cancelled.
        ///</summary>
        public interface Listener : java.util.EventListener 
        {
            void startingAnew(SegmentationController sender);

            void ready(SegmentationController sender, DataSet segmentation);

            void finished(SegmentationController sender);

            void cancelled(SegmentationController sender, DataSet segmentation); 
        }

        class VolumeChangeListener : StateChangeListener
        {
            private SegmentationController _enclosing;

            /// <summary>
            /// One update per event: the scan stops at the first change to the volume window
            /// attribute.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    StateChange change = e.get(i);
                    if (change is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)change;
                        if (asc.tag() == 537350752)
                        {
                            this._enclosing.updateDensityRange();
                            break;
                        }
                    }
                }
            }

            public VolumeChangeListener(SegmentationController a)
            {
                _enclosing = a;
            }
        }


        class ClassificationChangeListener : StateChangeListener
        {
            private SegmentationController _enclosing;

            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    StateChange change = e.get(i);
                    if (change is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)change;
                        if (asc.tag() == 537350787)
                        {
                            _enclosing.updateDensityRange();
                        }
                    }
                }
            }

            public ClassificationChangeListener(SegmentationController a)
            {
                _enclosing = a;
            }
        }

        ///<summary>
        /// Applies the current seed-enable state to a newly connected seed interactor.
        ///</summary>
        class SeedInteractorPortListener : Portal.Listener
        {
            private SegmentationController _enclosing;

            public virtual void connected(Pin pin)
            {
                KernelInteractor seedInteractor = (KernelInteractor)pin.wire();
                if (seedInteractor == null)
                {
                    return;
                }
                // New interactors take on the current enable state, so late wiring matches the
                // session.
                _enclosing.enableSeedInteractor(seedInteractor, _enclosing.seedsEnabled);
            }

            public virtual void disconnected(Pin pin)
            {
            }

            public SeedInteractorPortListener(SegmentationController a)
            {
                _enclosing = a;
            }
        }
    }
}

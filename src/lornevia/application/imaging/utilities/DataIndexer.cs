/*
 * Reads and edits the indexing settings of the model dataset wired to the viewer's "#ModelPort"
 * port, giving point counts and offsets for named pins and for a control indexer. getModel looks
 * up that dataset again on each call, so every query follows whatever is wired at that moment.
 * addListener points a DataDomainSentry at the model and registers an IndexerStateListener, which
 * turns offset, point-count and control-aspect changes into changed callbacks on the single
 * registered ChangeListener. setOffset on the control entry moves every other active indexer by
 * the same amount, so their offsets relative to the control stay the same.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;
using System;

namespace lornevia.application.imaging.utilities
{
    public class DataIndexer
    {
        /// <summary>
        /// Only the first wire on this port is read; see getModel.
        /// </summary>
        private const string MODEL_PORT = "#ModelPort";
        /// <summary>
        /// Attribute tags for the model: MODEL_INDEXING holds the indexing dataset, whose
        /// MODEL_INDEXING_ACTIVE lists active pin names and whose MODEL_INDEXING_INDEXERS holds the
        /// indexer entries.
        /// </summary>
        private const int MODEL_INDEXING = 1074221312;
        private const int MODEL_INDEXING_ACTIVE = 1074221570;
        private const int MODEL_INDEXING_INDEXERS = 1074221574;
        /// <summary>
        /// Tags read on each indexer entry: the pin name matched by indexer(), plus the point count
        /// and offset, which are read with a default of 0.
        /// </summary>
        private const int MODEL_PIN = 1074221328;
        private const int MODEL_NUMPTS = 1074221329;
        private const int MODEL_OFFSET = 1074221330;
        /// <summary>
        /// Aspect key under which the indexing dataset's aspects for the viewer context hold the
        /// control indexer; the state listener also reacts to changes of this key.
        /// </summary>
        private const int MODEL_ASPECT_CONTROL = 3;

        [JavaFlags(0)]
        public lornevia.imaging.viewer.Viewer viewer;
        [JavaFlags(0)]
        public DataSentry sentry;
        /// <summary>
        /// The single external listener; setting another replaces it, and null means no callbacks
        /// are made.
        /// </summary>
        [JavaFlags(0)]
        public ChangeListener listener;
        [JavaFlags(0)]
        public StateChangeListener indexerListener;

        /// <summary>
        /// The sentry is non-recursive and accepts every dataset; it watches nothing until
        /// addListener gives it the model.
        /// </summary>
        public DataIndexer(lornevia.imaging.viewer.Viewer theViewer)
        {
            indexerListener = new DataIndexer.IndexerStateListener(this);
            this.viewer = theViewer;
            sentry = new DataDomainSentry(new DataIndexer.AcceptAllQualifier(this));
            sentry.setRecursive(false);
        }

        /// <summary>
        /// Returns the dataset on the wire of pin 0 of the model port, or null when the port has no
        /// pins.
        /// </summary>
        private DataSet getModel()
        {
            DataSet dataSet;

            if (viewer.port(MODEL_PORT).count() > 0)
            {
                dataSet = (DataSet)
                    viewer.port(MODEL_PORT).pin(0).wire();
            }
            else
            {
                dataSet = null;
            }

            return dataSet;
        }

        /// <summary>
        /// A null argument detaches everything instead of storing null.
        /// </summary>
        public virtual void setListener(ChangeListener listener)
        {
            if (listener != null)
            {
                addListener(listener);
            }
            else
            {
                removeListener();
            }

            return;
        }

        /// <summary>
        /// The sentry watches the model that is wired at the time of this call; if the port is
        /// rewired later, the sentry keeps watching the earlier dataset until addListener runs
        /// again.
        /// </summary>
        public virtual void addListener(ChangeListener listener)
        {
            this.listener = listener;
            sentry.setDataSet(this.getModel());
            sentry.addListener(indexerListener);
            return;
        }

        /// <summary>
        /// Clears the external listener, unregisters from the sentry and detaches its dataset,
        /// which undoes addListener.
        /// </summary>
        public virtual void removeListener()
        {
            listener = null;
            sentry.removeListener(indexerListener);
            sentry.setDataSet((DataSet)null);
            return;
        }

        /// <summary>
        /// Does nothing while no listener is set.
        /// </summary>
        [JavaFlags(4)]
        public virtual void fireChangedEvent()
        {
            if (listener != null)
            {
                listener.changed(this);
            }

            return;
        }

        /// <summary>
        /// Returns null when there is no model, no indexing entry at slot 0, or no control aspect
        /// in the viewer's context.
        /// </summary>
        public virtual DataSet controlIndexer()
        {
            DataSet dataSet = null;

            DataSet indexing;

            if (this.getModel() != null)
            {
                indexing = (DataSet)this.getModel().
                    getAt(MODEL_INDEXING, 0);

                if (indexing != null
                    && indexing.aspects(this.viewer.context()).
                        contains(MODEL_ASPECT_CONTROL))
                {
                    dataSet =
                        (DataSet)indexing.aspects(this.viewer.context()).
                            get(MODEL_ASPECT_CONTROL);
                }
            }

            DataSet control = dataSet;
            return control;
        }

        /// <summary>
        /// Maps each active pin name to its entry through indexer(); names that match no entry
        /// leave null slots, which callers skip. Example: with active names ["A","B"] and only A
        /// present, the result is [A, null]. Without a model the result is an empty array.
        /// </summary>
        private DataSet[] activeIndexers()
        {
            DataSet[] result;

            DataSet indexing;
            string[] pins;
            DataSet[] indexers;
            int index, count;
            DataSet[] empty;

            if (this.getModel() != null)
            {
                indexing = (DataSet)this.getModel().
                    getAt(MODEL_INDEXING, 0);

                pins =
                    (String[])indexing.get(MODEL_INDEXING_ACTIVE).toArray();

                count = pins.Length;
                indexers = new DataSet[count];

                for (index = 0; index < indexers.Length; index++)
                {
                    indexers[index] = this.indexer(pins[index]);
                }

                // The fallback applies only when the active list is empty; a list whose names all
                // fail to match still yields nulls, not the control.
                if (indexers.Length <= 0 && controlIndexer() != null)
                {
                    count = 1;
                    DataSet[] controlOnly = new DataSet[count];

                    controlOnly[0] = controlIndexer();
                    indexers = controlOnly;
                }

                DataSet[] found = indexers;
                result = found;
            }
            else
            {
                count = 0;
                empty = new DataSet[count];
                result = empty;
            }

            return result;
        }

        /// <summary>
        /// Linear search through the indexer entries; the first entry whose pin name equals the
        /// argument wins, and an entry without a name is compared as "".
        /// </summary>
        private DataSet indexer(String pin)
        {

            DataSet indexing;
            SequenceAttribute indexers;
            int index;
            DataSet candidate;

            if (this.getModel() != null)
            {
                indexing = (DataSet)this.getModel().getAt(MODEL_INDEXING, 0);
                indexers = (SequenceAttribute)indexing.get(MODEL_INDEXING_INDEXERS);

                if (indexers != null)
                {
                    for (index = 0; index < indexers.size(); index++)
                    {
                        candidate = indexers.get(index);

                        if (candidate.getStringAt(MODEL_PIN, 0, "").Equals(pin))
                        {
                            return candidate;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the largest point count among the active indexers. Example: counts 120 and 80 give
        /// 120; no indexers, or only null slots, give 0.
        /// </summary>
        public virtual int getNumPoints()
        {
            DataSet[] indexers = this.activeIndexers();
            int maxPoints = 0;
            int index;

            for (index = 0; index < indexers.Length; index++)
            {
                if (indexers[index] == null)
                {
                    continue;
                }

                maxPoints = Math.Max(maxPoints, indexers[index].getIntAt(MODEL_NUMPTS, 0, 0));
            }

            int numPoints = maxPoints;
            return numPoints;
        }

        /// <summary>
        /// Returns 0 for a pin with no matching entry.
        /// </summary>
        public virtual int getNumPoints(String pin)
        {
            DataSet pinIndexer = this.indexer(pin);
            int numPoints;

            if (pinIndexer == null)
            {
                numPoints = 0;
            }
            else
            {
                numPoints = pinIndexer.getIntAt(MODEL_NUMPTS, 0, 0);
            }

            return numPoints;
        }

        /// <summary>
        /// Reads only the control indexer and returns 0 when there is none, even if pin indexers
        /// carry offsets.
        /// </summary>
        public virtual int getOffset()
        {
            int offset;

            if (controlIndexer() == null)
            {
                offset = 0;
            }
            else
            {
                offset = controlIndexer().getIntAt(MODEL_OFFSET, 0, 0);
            }

            return offset;
        }

        public virtual int getOffset(String pin)
        {
            DataSet pinIndexer = this.indexer(pin);
            int offset;

            if (pinIndexer == null)
            {
                offset = 0;
            }
            else
            {
                offset = pinIndexer.getIntAt(MODEL_OFFSET, 0, 0);
            }

            return offset;
        }

        /// <summary>
        /// Writes the control offset and then shifts the others by the difference. Example: control
        /// 10 set to 25 gives a delta of 15, so an indexer at 3 becomes 18. Without a control
        /// indexer nothing changes.
        /// </summary>
        public virtual void setOffset(int offset)
        {
            DataSet control = this.controlIndexer();

            if (control != null)
            {
                int oldOffset = control.getIntAt(MODEL_OFFSET, 0, 0);
                control.setAt(MODEL_OFFSET, 0, offset);
                // The delta uses the value read before the write above, so the order of these
                // steps matters.
                int delta = offset - oldOffset;
                DataSet[] indexers = this.activeIndexers();
                int index;

                for (index = 0; index < indexers.Length; index++)
                {
                    // The control is skipped by reference because it already holds the new value;
                    // it can also appear in the list as the only-control fallback.
                    if (control == indexers[index]
                        || indexers[index] == null)
                    {
                        continue;
                    }

                    int shifted =
                        indexers[index].getIntAt(MODEL_OFFSET, 0, 0) + delta;

                    indexers[index].setAt(MODEL_OFFSET, 0, shifted);
                }
            }

            return;
        }

        /// <summary>
        /// Changes only the named pin and does not shift the other indexers.
        /// </summary>
        public virtual void setOffset(String pin, int offset)
        {
            DataSet pinIndexer = this.indexer(pin);

            if (pinIndexer != null)
            {
                pinIndexer.setAt(MODEL_OFFSET, 0, offset);
            }

            return;
        }

        public virtual lornevia.imaging.viewer.Viewer getViewer()
        {
            return this.viewer;
        }

        /// <summary>
        /// Calls ObjectImpl.clone before the shallow base copy, so the copy shares the viewer, the
        /// sentry and the listeners with the original.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }

        [InnerAttribute]
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [JavaFlags(32)]
        public class IndexerStateListener : StateChangeListener
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private DataIndexer owner;

            /// <summary>
            /// Checks each change in the event separately, so one event can fire changed several
            /// times. Example: an event holding both an offset change and a point-count change
            /// gives two callbacks.
            /// </summary>
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int index = 0; index < e.size(); index++)
                {
                    if (e.get(index) is AttributeStateChange)
                    {
                        switch (((AttributeStateChange)e.get(index)).tag())
                        {
                        case MODEL_OFFSET:
                            owner.fireChangedEvent();
                            break;
                        case MODEL_NUMPTS:
                            // When the point count drops to zero and the control has a nonzero
                            // offset, the offset is reset through setOffset(0), which also shifts
                            // the other active indexers by the same delta.
                            if (owner.getNumPoints() == 0 && owner.getOffset() != 0)
                            {
                                owner.setOffset(0);
                            }

                            owner.fireChangedEvent();
                            break;
                        default:
                            break;
                        }
                    }

                    // The two type checks are separate ifs, so one entry is tested against both
                    // kinds of change.
                    if (e.get(index) is AspectStateChange)
                    {
                        switch (((AspectStateChange)e.get(index)).tag())
                        {
                            case MODEL_ASPECT_CONTROL:
                                owner.fireChangedEvent();
                                break;
                            default:
                                break;
                        }
                    }
                }

                return;
            }

            /// <summary>
            /// Calling GetType on a null outer throws NullReferenceException, so the listener is
            /// never built without an owner.
            /// </summary>
            public IndexerStateListener(DataIndexer outer)
            {
                owner = outer;

                if (outer == null)
                {
                    ((object)outer).GetType();
                }

                return;
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [InnerAttribute]
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        [JavaFlags(32)]
        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private DataIndexer owner;

            /// <summary>
            /// Accepts every candidate, so the sentry filters out no dataset.
            /// </summary>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            /// <summary>
            /// As in IndexerStateListener, a null outer throws NullReferenceException.
            /// </summary>
            public AcceptAllQualifier(DataIndexer outer)
            {
                owner = outer;

                if (outer == null)
                {
                    ((object)outer).GetType();
                }

                return;
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Callback interface for the external listener; changed receives the indexer that fired
        /// the event, so the listener can query its current offsets and point counts.
        /// </summary>
        [JavaInterface]
        [JavaFlags(1545)]
        [JavaInterfaces("1;java/util/EventListener;")]
        public interface ChangeListener : java.util.EventListener
        {
            void changed(DataIndexer source);
        }
    }
}

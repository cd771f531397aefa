/*
 * Aligns several one-dimensional data views by a scalar position computed for each slice, and
 * fills one output viewlet per input view with the images chosen at each aligned step. Connecting
 * an input view registers a change listener and creates an output viewlet under the same name. A
 * change with content queues a reconfigure task through the postmaster unless one is already
 * queued, while a change to empty content clears only that view's output. The task rebuilds the
 * participant list, measuring each view's sort order and slice gap. It then appends one offset per
 * view in each round, clamps the offsets into range and writes the images to the outputs, cloning
 * any image that repeats. The model port only forwards its data set to a domain sentry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.util;
using lornevia.core;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.utility;
using lornevia.data;
using Integer = java.lang.Integer;
using Runnable = java.lang.Runnable;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.data
{
    /// <summary>
    /// The input port listener creates and removes the output viewlets, one per input pin under
    /// that pin's name; the output port listener ignores its events.
    /// </summary>
    [JavaInterfaces("1;lornevia/core/Actor;")]
    public class DataViewAligner : PortalImpl, Actor
    {
        /// <summary>
        /// Bound once from the context broker; only the data view listener uses it, to queue a
        /// reconfigure task.
        /// </summary>
        private readonly Postmaster postmaster;
        /// <summary>
        /// Set when a reconfigure task is queued and cleared by that task just before it works, so
        /// any number of non-empty view changes in between queue a single task.
        /// </summary>
        private bool posted;
        /// <summary>
        /// Filled on first use by context() and reused afterwards; only the cloning of repeated
        /// images needs it.
        /// </summary>
        private ImagingContext imagingContextCache;

        /// <summary>
        /// getModel, setModel and the port listeners use these literal strings directly rather than
        /// the constants, so changing a constant alone would split the names.
        /// </summary>
        public  const String MODEL = "#ModelPort";
        public const String INPUT = "#InputPort";
        public const String OUTPUT = "#OutputPort";
        [JavaFlags(20)]
		public readonly Logger logger;

        /// <summary>
        /// Half-width of the match window used by positionsEqual when useMaster is false, in the
        /// same units as Participant.getPosition.
        /// </summary>
        private const double DEFAULT_TOLERANCE = 1.0;

        /// <summary>
        /// Replaced by a new list on every reconfigure, in input pin order; the first entry sets
        /// the sort order that later entries are checked against.
        /// </summary>
        private List participants;
        /// <summary>
        /// True only when no participant has a negative slice gap; it then lets getMaster pick a
        /// lead view and makes the match tolerance half the gap of the view that leads the round.
        /// </summary>
        private bool useMaster;

        /// <summary>
        /// Returns the data set wired to the first pin of the model port, or null when no pin is
        /// connected; the cast relies on the port holding data sets, as its port definition
        /// declares.
        /// </summary>
        public virtual DataSet getModel()
        {
            Port port = this.port("#ModelPort");
            DataSet dataSet = port.count() <= 0 ? null : (DataSet)port.pin(0).wire();
            return  dataSet;
        }
        
        /// <summary>
        /// Does nothing when the same instance is passed again. Otherwise it disconnects the old
        /// data set before connecting the new one, and passing null only disconnects. The model
        /// port listener then forwards the change to the sentry.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet dataSet = getModel();
            if (dataSet == model)
            {
            }
            else
            {                   
                if (dataSet != null)
                {
                    port("#ModelPort").disconnect(dataSet);
                }
                if (model != null)
                {
                    port("#ModelPort").connect(model);
                }
            }
        }
        /// <summary>
        /// Binds the imaging context through the context broker on the first call and caches it; if
        /// the lookup yields null, the next call tries again.
        /// </summary>
        private ImagingContext context()
        {
            if (this.imagingContextCache == null)
            {
                this.imagingContextCache = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            }
            ImagingContext imagingContext = this.imagingContextCache;
            return imagingContext;
        }

        /// <summary>
        /// Receives the model port's data set through ModelPortSink; its qualifier accepts every
        /// data set and its state listener does nothing, so the model has no effect on the
        /// alignment.
        /// </summary>
        private readonly DataSentry model;
        private readonly StateChangeListener modelSink;
        private Portal.Listener modelPortSink;
        private Portal.Listener inputPortSink;
        private Portal.Listener outputPortSink;
        /// <summary>
        /// A single listener instance is shared by every input view, so its callback receives the
        /// changed source and resetOutput must search the input pins for it.
        /// </summary>
        private DataSource.ChangeListener dataViewSink;

        /// <summary>
        /// One model, any number of input views on named pins, and one output viewlet per input
        /// pin under the same name.
        /// </summary>
        public DataViewAligner()
            : base(new Port.Definition[] {
                new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
                new Port.Definition(INPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
                new Port.Definition(OUTPUT, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataViewlet)) }) })
        {
            this.logger = Log.getLogger(this);
            this.logger.info("DataViewAligner instantiation started.");
            this.postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
            this.posted = false;
            this.participants = new ArrayList();
            this.useMaster = false;
            this.model = new DataDomainSentry(new DataViewAligner.AcceptAllQualifier(this));
            this.modelSink = new DataViewAligner.ModelStateSink(this);
            this.modelPortSink = new DataViewAligner.ModelPortSink(this);
            this.inputPortSink = new DataViewAligner.InputPortSink(this);
            this.outputPortSink = new DataViewAligner.OutputPortSink(this);
            this.dataViewSink = new DataViewAligner.DataViewSink(this);
            // Listeners are attached only after every sink field is set, because InputPortSink
            // reads dataViewSink and the output port when a pin connects.
            this.model.addListener(this.modelSink);
            this.port(MODEL).addListener(this.modelPortSink);
            this.port(INPUT).addListener(this.inputPortSink);
            this.port(OUTPUT).addListener(this.outputPortSink);
            this.logger.info("DataViewAligner instantiation completed.");
        }

        /// <summary>
        /// Qualifier for the domain sentry; belongs returns true for any candidate and parent, so
        /// no data set is filtered out.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;"), JavaFlags(32), InnerAttribute]
        public class AcceptAllQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;

            public AcceptAllQualifier(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
        /// State listener registered on the model sentry; occurred has an empty body, so model
        /// state changes trigger no work here.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(32), InnerAttribute]
        public class ModelStateSink : StateChangeListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;
            public virtual void occurred(object source, StateChangeEvent e)
            {
            }
            public ModelStateSink(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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

        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32), InnerAttribute]
        public class ModelPortSink : Portal.Listener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;

            /// <summary>
            /// A pin with no wired data set is ignored; otherwise that data set becomes the
            /// sentry's data set.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataSet dataSet = (DataSet)pin.wire();
                if (dataSet == null)
                {
                    return;
                }
                this.aligner.model.setDataSet(dataSet);
            }
            /// <summary>
            /// Clears the sentry whenever a model pin disconnects, without checking which data set
            /// that pin held.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
                this.aligner.model.setDataSet(null);
            }
            public ModelPortSink(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
        /// Listener for the output port with empty callbacks; InputPortSink manages the output
        /// pins.
        /// </summary>
        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32), InnerAttribute]
        public class OutputPortSink : Portal.Listener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;
            public virtual void connected(Pin pin)
            {
            }
            public virtual void disconnected(Pin pin)
            {
            }
            public OutputPortSink(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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

        [JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32), InnerAttribute]
        public class InputPortSink : Portal.Listener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;

            /// <summary>
            /// Subscribes the shared view listener and creates a fresh output viewlet under the
            /// input pin's name; resetOutput and reconfigure find the output by that same name.
            /// Nothing is aligned until the view reports a change with content.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataView dataView = (DataView)pin.wire();
                dataView.addListener(this.aligner.dataViewSink);
                this.aligner.port("#OutputPort").connect(pin.name(), new DataViewlet());
            }

            /// <summary>
            /// Reverses connected: it unsubscribes the view and disconnects the output pin of the
            /// same name. The participant list is not rebuilt here.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
                DataView dataView = (DataView)pin.wire();
                dataView.removeListener(this.aligner.dataViewSink);
                this.aligner.port("#OutputPort").disconnect(pin.name());
            }
            public InputPortSink(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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

        [JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;"), JavaFlags(32), InnerAttribute]
        public class DataViewSink : DataSource.ChangeListener
        {
            [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
            private DataViewAligner aligner;
            /// <summary>
            /// A source with empty content clears only its own output at once and queues nothing.
            /// Any other change queues at most one reconfigure, so the other outputs keep their
            /// last alignment until a change with content arrives.
            /// </summary>
            public virtual void occurred(DataSource dataSource, DataSource.ChangeEvent _event)
            {
                if (dataSource.content().size() == 0)
                {
                    this.aligner.resetOutput(dataSource);
                    return;
                }
                if (!this.aligner.posted)
                {
                    this.aligner.posted = true;
                    this.aligner.postmaster.post(new DataViewAligner.DataViewSink.ReconfigureTask(this));
                }
            }
            public DataViewSink(DataViewAligner aligner)
            {
                this.aligner = aligner;
                if (aligner == null)
                {
                    ObjectImpl.getClass(aligner);
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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

            [JavaInterfaces("1;java/lang/Runnable;"), JavaFlags(32), InnerAttribute]
            public class ReconfigureTask : Runnable
            {
                [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
                private DataViewAligner.DataViewSink sink;

                /// <summary>
                /// Clears the flag before reconfiguring. Changes that arrive during or after this
                /// run can then queue a new task, and a reconfigure that fails, for example by
                /// rejecting an unsorted view, does not leave the flag set.
                /// </summary>
                public virtual void run()
                {
                    this.sink.aligner.posted = false;
                    this.sink.aligner.reconfigure();
                }
                public ReconfigureTask(DataViewAligner.DataViewSink sink)
                {
                    this.sink = sink;
                    if (sink == null)
                    {
                        ObjectImpl.getClass(sink);
                    }
                }
                [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
        }

        /// <summary>
        /// Finds the first input pin that is wired to the given source and has an output pin of the
        /// same name, then clears that viewlet; a source with no such pin changes nothing.
        /// </summary>
        private void resetOutput(object source)
        {
            Iterator iterator = this.port("#InputPort").pins().iterator();
            while (iterator.hasNext())
            {
                Pin pin = (Pin)iterator.next();
                if (pin.wire() == source && this.port("#OutputPort").contains(pin.name()))
                {
                    DataViewlet dataViewlet = (DataViewlet)this.port("#OutputPort").pin(pin.name()).wire();
                    dataViewlet.clear();
                    break;
                }
            }
        }
        /// <summary>
        /// Clears every output viewlet, so an output whose view is empty stays empty after
        /// reconfigure.
        /// </summary>
        private void resetOutputs()
        {
            Iterator iterator = this.port("#OutputPort").pins().iterator();
            while (iterator.hasNext())
            {
                Pin pin = (Pin)iterator.next();
                DataViewlet dataViewlet = (DataViewlet)pin.wire();
                dataViewlet.clear();
            }
        }

        /// <summary>
        /// The order matters: participants are rebuilt before offsets are computed from them, and
        /// outputs are cleared before they are refilled. Every participant ends with the same
        /// number of offsets, so the non-empty outputs receive equally many images, apart from null
        /// images, which are skipped.
        /// </summary>
        private void reconfigure()
        {
            DataViewAligner dataViewAligner = this;
            dataViewAligner.reconfigureParticipants();
            dataViewAligner.reconfigureOffsets();
            dataViewAligner.resetOutputs();
            Iterator iterator = this.participants.iterator();
            while (iterator.hasNext())
            {
                DataViewAligner.Participant participant = (DataViewAligner.Participant)iterator.next();
                DataView dataView = participant.getDataView();
                String pinName = participant.getPinName();
                // Empty views are skipped because they have no image to fetch and their clamped
                // offsets lie out of range; their outputs stay cleared.
                if (dataView.length(0) == 0)
                {
                    continue;
                }
                List actualOffsets = participant.getOffsets();
                // Offsets already written to this output; a repeated offset means this view holds
                // the same slice for several rounds.
                List list = new ArrayList();
                DataViewlet dataViewlet = (DataViewlet)this.port("#OutputPort").pin(pinName).wire();
                dataViewlet.beginUpdate();
                for (int i = 0; i < actualOffsets.size(); i++)
                {
                    Integer num = (Integer)actualOffsets.get(i);
                    DataPoint dataPoint = new DataPoint(num.intValue());
                    DataNode dataNode = dataView.image(dataPoint);
                    DataNode dataNode2 = dataView.presentation(dataPoint);

                    // A slot whose image is null is skipped and not recorded, so a later repeat of
                    // that offset is treated as a first occurrence again.
                    if (dataNode != null)
                    {
                        // The first time an offset appears, the view's own image and presentation
                        // nodes are put unchanged.
                        if (!list.contains(num))
                        {
                            dataViewlet.put(dataNode, dataNode2);
                            list.add(num);
                        }
                        else
                        {
                            // A repeat gets a member-wise clone of the image with the same parent,
                            // the original's aspect values copied tag by tag through the imaging
                            // context, and a copy of the presentation node, so one output does not
                            // receive the same image node instance twice.
                            DataNode dataSet = (DataNode)dataNode.MemberwiseClone();
                            dataSet.setParent(dataNode.getParent());
                            dataViewAligner.context().bind(dataNode);
                            int[] array = dataNode.aspects(dataViewAligner.context()).tags();
                            for (int j = 0; j < array.Length; j++)
                            {
                                dataSet.aspects(dataViewAligner.context()).set(array[j], dataNode.aspects(dataViewAligner.context()).get(array[j]));
                            }
                            dataViewlet.put(dataSet, (DataNode)dataNode2.copy());
                        }
                    }
                }
                dataViewlet.endUpdate();
            }
        }

        /// <summary>
        /// Builds a Participant for each input pin. A view whose order is known but differs from
        /// the first view's known order, or whose order is None, throws AppIllegalStateException.
        /// The field is replaced first, so after an exception it holds only the views checked so
        /// far.
        /// </summary>
        private void reconfigureParticipants()
        {
            this.participants = new ArrayList();
            this.useMaster = true;
            Iterator iterator = this.port("#InputPort").pins().iterator();
            while (iterator.hasNext())
            {
                Pin pin = (Pin)iterator.next();
                DataViewAligner.Participant item = new DataViewAligner.Participant(pin); 
                // One view with uneven or unsorted spacing (gap -1) turns master mode off for the
                // whole alignment.
                if (item.getSliceGap() < 0.0)
                {
                    
                    this.useMaster = false;
                }
                // Only the first participant is compared, so if the first view's order is Unknown,
                // two later views with opposite orders are both accepted.
                if (this.participants.size() > 0)
                {
                    DataViewAligner.Participant participant = (DataViewAligner.Participant)this.participants.get(0);
                    if (item.getOrder() != participant.getOrder() && item.getOrder() != Participant.SortOrder.Unknown && participant.getOrder() != Participant.SortOrder.Unknown)
                    {
                        throw new AppIllegalStateException("All dataviews must be sorted by the patient position Z coordinate in the same direction.");
                    }
                }
                if (item.getOrder() == Participant.SortOrder.None)
                {
                    throw new AppIllegalStateException("Dataview on pin [" + pin.name() + "] is not sorted by patient position Z coordinate.");
                }
                this.participants.add(item);
            }
        }        
        
        /// <summary>
        /// Runs rounds until every view is complete. Each round picks a lead view and its next
        /// position, then appends one offset to every view. Example: A at 0, 5, 10 and B at 0, 2.5,
        /// 5, 7.5, 10, both ascending. In round 1, A leads at 0 and both take 0. B then leads at
        /// 2.5, 5, 7.5 and 10, while A advances on the tie, stays, advances on the tie, then stays.
        /// Offsets: A 0,1,1,2,2 and B 0,1,2,3,4.
        /// </summary>
        private void reconfigureOffsets()
        {
            DataViewAligner dataViewAligner = this;
            List list = this.participants;
            if (list.size() > 0)
            {
                // A view counts as complete once its last offset reaches its final slice or
                // beyond, and complete views still receive an offset every round, so all offset
                // lists grow together.
                while (!dataViewAligner.participantsComplete())
                {
                    DataViewAligner.Participant member = dataViewAligner.getNextParticipant();
                    double nextPosition = dataViewAligner.getNextPosition(member);
                    // The tolerance is DEFAULT_TOLERANCE, or half the lead view's slice gap in
                    // master mode. In the first round no view has started, so the lead is chosen
                    // by position but its gap is still used; a gap of 5.0 gives 2.5.
                    double data = DEFAULT_TOLERANCE;
                    if (dataViewAligner.useMaster)
                    {
                        data = member.getSliceGap() / 2.0;
                    }
                    Iterator  iterator = dataViewAligner.participants.iterator();
                    while (iterator.hasNext())
                    {
                        DataViewAligner.Participant member2 = (DataViewAligner.Participant)iterator.next();
                        int num = 0;
                        // num2 is the candidate next slice; num is the offset appended for this
                        // view in this round.
                        int lastOffset = dataViewAligner.getLastOffset(member2);
                        int num2 = lastOffset + 1;
                        // No slice taken yet: take slice 0 if it matches, or if it lies before the
                        // reference in the view's sort direction, or if the view has no sort
                        // direction. Otherwise add -1 so the view waits, and -1 is later clamped
                        // to 0.
                        if (lastOffset == -1)
                        {
                            double position = dataViewAligner.getPosition(member2, num2);
                            if (dataViewAligner.positionsEqual(position, nextPosition, data))
                            {
                                num = num2;
                            }
                            else if (member2.getOrder() == Participant.SortOrder.Descending && position > nextPosition)
                            {
                                num = num2;
                            }
                            else if (member2.getOrder() == Participant.SortOrder.Ascending && position < nextPosition)
                            {
                                num = num2;
                            }
                            else if (member2.getOrder() == Participant.SortOrder.Unknown)
                            {
                                num = num2;
                            }
                            else
                            {
                                num = -1;
                            }
                        }
                        else if (lastOffset == member2.getDataView().length(0))
                        {
                            num = lastOffset;
                        }
                        else if (num2 == member2.getDataView().length(0))
                        {
                            if (dataViewAligner.positionsEqual(nextPosition, dataViewAligner.getPosition(member2, lastOffset), data))
                            {
                                num = lastOffset;
                            }
                            else
                            {
                                num = num2;
                            }
                        }
                        else
                        {
                            double num3 = Math.Abs(nextPosition - dataViewAligner.getPosition(member2, lastOffset));
                            double num4 = Math.Abs(nextPosition - dataViewAligner.getPosition(member2, num2));
                            if (num3 < num4)
                            {
                                num = lastOffset;
                            }
                            else
                            {
                                num = num2;
                            }
                        }
                        member2.getOffsets().add(new Integer(num)); 
                    }
                }
                // Clamps the placeholders: -1 from a view that waited becomes 0, and the length
                // becomes the last index. The offsets of non-empty views then all index real
                // slices; an empty view's 0 is turned into -1, and reconfigure skips such views.
                Iterator iterator2 = participants.iterator();
                while (iterator2.hasNext())
                {
                    DataViewAligner.Participant participant = (DataViewAligner.Participant)iterator2.next();
                    int num5 = participant.getOffsets().size();
                    int num6 = participant.getDataView().length(0);
                    for (int k = 0; k < num5; k++)
                    {
                        int num7 = ((Integer)participant.getOffsets().get(k)).intValue();
                        if (num7 == -1)
                        {
                            participant.getOffsets().set(k, new Integer(0));
                        }
                        else if (num7 == num6)
                        {
                            participant.getOffsets().set(k, new Integer(num6 - 1));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// True only when every participant is complete; with no participants it would be true, but
        /// reconfigureOffsets checks for that case first.
        /// </summary>
        private bool participantsComplete()
        {
            DataViewAligner dataViewAligner = this;
            Iterator iterator = participants.iterator();
            DataViewAligner.Participant participant;
            while (iterator.hasNext())
            {
                participant = (DataViewAligner.Participant)iterator.next();
                if (!dataViewAligner.participantComplete(participant))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Empty views count as complete from the start, so they never keep the round loop running.
        /// </summary>
        private bool participantComplete(DataViewAligner.Participant participant)
        {
            DataViewAligner dataViewAligner = this;
            return participant.getDataView().length(0) == 0 || dataViewAligner.getLastOffset(participant) >= participant.getDataView().length(0) - 1;
        }
        
        /// <summary>
        /// In master mode, returns the started view with the smallest slice gap. Otherwise, or when
        /// getMaster finds none, it picks by next position: the largest for Descending views and
        /// the smallest for all other orders. A view that has run past its end reports +Infinity,
        /// so in the smallest-position comparison a view with slices left wins.
        /// </summary>
        private DataViewAligner.Participant getNextParticipant()
        {
            DataViewAligner dataViewAligner = this;
            DataViewAligner.Participant participant = dataViewAligner.getMaster();
            double num = System.Double.PositiveInfinity;
            double num2 = System.Double.NegativeInfinity;
            DataViewAligner.Participant result;
            if (participant != null)
            {
                result = participant;
            }
            else
            {
                Iterator iterator = participants.iterator();
                while (iterator.hasNext())
                {
                    DataViewAligner.Participant participant2 = (DataViewAligner.Participant)iterator.next();
                    double nextPosition = dataViewAligner.getNextPosition(participant2);
                    if (participant2.getOrder() == Participant.SortOrder.Descending)
                    {
                        if (nextPosition > num2)
                        {
                            num2 = nextPosition;
                            participant = participant2;
                        }
                    }
                    else if (nextPosition < num)
                    {
                        num = nextPosition;
                        participant = participant2;
                    }
                }
                result = participant;
            }
            return result;
        } 
        
        /// <summary>
        /// Position of the slice after the view's last offset; before any offset this is slice 0,
        /// and past the end it is +Infinity.
        /// </summary>
        private double getNextPosition(DataViewAligner.Participant participant)
        {
            DataViewAligner dataViewAligner = this;
            return dataViewAligner.getPosition(participant, dataViewAligner.getLastOffset(participant) + 1);
        }
        
        /// <summary>
        /// Out-of-range indexes, including -1 and the view length, return +Infinity instead of
        /// reading an image.
        /// </summary>
        private double getPosition(DataViewAligner.Participant participant, int index)
        {
            double result;
            if (index >= 0 && index < participant.getDataView().length(0))
            {
                result = participant.getPosition(index);
            }
            else
            {
                result = System.Double.PositiveInfinity;
            }
            return result;
        }
        
        /// <summary>
        /// The last appended offset, or -1 when none has been added yet; the rounds use -1 to
        /// recognise a view that has not started.
        /// </summary>
        private int getLastOffset(DataViewAligner.Participant participant)
        {
            List offsets = participant.getOffsets();
            int result;
            if (offsets.size() > 0)
            {
                
                result = ((Integer)offsets.get(offsets.size() - 1)).intValue();
            }
            else
            {
                result = -1;
            }
            return result;
        }
        
        /// <summary>
        /// The comparison is strictly less than: with tolerance 2.5, positions 0 and 2.5 do not
        /// match, while 0 and 2.4 do.
        /// </summary>
        private bool positionsEqual(double position1, double position2, double tolerance)
        {
            return Math.Abs(position1 - position2) < tolerance;
        }
        
        /// <summary>
        /// Only in master mode, and only views that have taken a slice and are not past their end
        /// qualify. The smallest gap wins, and the earlier view keeps ties. A negative gap logs a
        /// warning and returns null, which sends getNextParticipant back to choosing by position.
        /// </summary>
        private DataViewAligner.Participant getMaster()
        {
            DataViewAligner dataViewAligner = this;
            DataViewAligner.Participant participant = null;
            if (dataViewAligner.useMaster)
            {
                Iterator iterator = participants.iterator();
                while (iterator.hasNext())
                {
                    DataViewAligner.Participant participant2 = (DataViewAligner.Participant)iterator.next();
                    if (dataViewAligner.getLastOffset(participant2) >= 0 && dataViewAligner.getLastOffset(participant2) < participant2.getDataView().length(0))
                    {
                        if (participant2.getSliceGap() < 0.0)
                        {
                            dataViewAligner.logger.warning("A participant has an unexpected negative slice gap.");
                            return null;
                        }
                        if (participant == null)
                        {
                            participant = participant2;
                        }
                        else if (participant2.getSliceGap() < participant.getSliceGap())
                        {
                             participant = participant2;
                            
                        }
                    }
                }
            }
            return participant;
        } 

        [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        /// <summary>
        /// Snapshot of one input pin for a single reconfigure: its pin name, view, measured order,
        /// slice gap and the offsets appended round by round.
        /// </summary>
        [JavaFlags(42)]
        private class Participant
        {
            private string pinName;
            private DataView dv;
            private int order;
            private double sliceGap;
            private List offsets;
            /// <summary>
            /// processImages reads slice positions before the rank check, so a view with more than
            /// one dimension is measured first and then rejected with AppIllegalStateException.
            /// </summary>
            public Participant(Pin pin)
            {
                this.pinName = pin.name();
                this.dv = (DataView)pin.wire();
                this.offsets = new ArrayList();
           
                this.processImages();
                if (this.dv.rank() > 1)
                {
                    throw new AppIllegalStateException("Can only accept single dimension data views.");
                }
            }
            public virtual string getPinName()
            {
                return this.pinName;
            }
            public virtual DataView getDataView()
            {
                return this.dv;
            }
            public virtual int getOrder()
            {
                return this.order;
            }
            public virtual List getOffsets()
            {
                return this.offsets;
            }
            public virtual double getSliceGap()
            {
                return this.sliceGap;
            }
            /// <summary>
            /// Reduces a slice to one number: the vector product of array[1] and array[2], then its
            /// scalar product with array[0]. All ordering, gap measurement and matching use this
            /// value.
            /// </summary>
            public virtual double getPosition(int index)
            {
                DataPoint point = new DataPoint(index);
                DataNode dataNode = this.dv.image(point);
                ImageCalculator imageCalculator = new ImageCalculator(dataNode);
                Vector[] array = imageCalculator.patientposition();
                return array[1].vectorproduct(array[2]).scalarproduct(array[0]);
            }
            /// <summary>
            /// Walks consecutive positions once. Views with fewer than two slices stay Unknown with
            /// gap +Infinity. The first difference sets the gap, and a later difference that is not
            /// closeEnough to it sets -1; a change of direction sets None and -1 and stops.
            /// Example: 0, 5, 10 gives Ascending and 5; 0, 5, 12 gives Ascending and -1; 0, 5, 3
            /// gives None.
            /// </summary>
            private void processImages()
            {
                 order = SortOrder.Unknown;
                 sliceGap = System.Double.PositiveInfinity;
                if (this.dv.length(0) > 1)
                {
                    int index = 0;
                    double num = getPosition(index);
                    index++;
                    while (index < this.dv.length(0))
                    {
                        double position = this.getPosition(index);

                        double num2 = Math.Abs(position - num);
                        if (this.sliceGap == System.Double.PositiveInfinity)
                        {
                            this.sliceGap = num2;
                        }
                        else if (!NumericUtil.closeEnough(this.sliceGap, num2))
                        {
                            this.sliceGap = -1.0;
                        }
                        // Equal consecutive positions fall to the else branch and count as
                        // ascending.
                        if (position < num)
                        {
                            if (this.order == SortOrder.Unknown)
                            {
                                this.order = SortOrder.Descending;
                            }
                            else if (this.order == SortOrder.Ascending)
                            {
                                this.order = SortOrder.None;
                                this.sliceGap = -1.0;
                                break;
                            }
                        }
                        else
                        {
                            if (this.order == SortOrder.Unknown)
                            {
                                this.order = SortOrder.Ascending;
                            }
                            else if (this.order == SortOrder.Descending)
                            {
                                this.order = SortOrder.None;
                                this.sliceGap = -1.0;
                                break;
                            }
                        }
                        num = position;
                        index++;
                    }
                }
            }
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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

            /// <summary>
            /// Integer codes stored in Participant.order. Unknown means the view has fewer than two
            /// slices, and None means its direction changed; the code compares the constants and
            /// never creates an instance of this class.
            /// </summary>
            [JavaFlags(49), InnerAttribute]
            public sealed class SortOrder
            {
                public const int Unknown = 0;
                public const int None = 1;
                public const int Ascending = 2;
                public const int Descending = 3;
                [JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
                private DataViewAligner.Participant participant;

                public SortOrder(DataViewAligner.Participant participant)
                {
                    this.participant = participant;
                    if (participant == null)
                    {
                        ObjectImpl.getClass(participant);
                    }
                }
                [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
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
        }
    }
}

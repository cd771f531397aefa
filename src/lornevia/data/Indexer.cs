/*
 * Keeps a list of data points for a connected data view, filters it by the model's blank policy,
 * and keeps that list and its count in step with both the model data set and the view. A model
 * given to setModel is watched by a sentry whose listener ends in reset or update. The data-view
 * listener added in setConnection ends in reset. reset drops the cached points, and reconcile then
 * rebuilds them through the trail, writes the kept count into the model and notifies the
 * switchboard. Nothing is counted until both a trail (from a non-null model) and a pin exist, so
 * valid() gates most queries.
 */
namespace lornevia.data
{
    using System;
    using java.util;
    using com.ms.vjsharp.lang;
    using lornevia.core;
    using Logger = lornevia.util.Logger;
    using DataNode = lornevia.data.model.DataNode;
    using DataSentry = lornevia.data.model.DataSentry;
    using DataSet = lornevia.data.model.DataSet;
    using DataDomainSentry = lornevia.data.model.DataDomainSentry;
    using Qualifier = lornevia.data.model.DataDomainSentry.Qualifier;
    using StateChangeEvent = lornevia.data.model.StateChangeEvent;
    using StateChangeListener = lornevia.data.model.StateChangeListener;
    using Context = lornevia.data.model.Context;
    using java.io;
    using java.lang;
    using System = global::System;
    
    public partial class Indexer : PointIndexer, Actor
    {
        /// <summary>
        /// Holds the integer keys for the model's entries, and in BlankPolicy the strings accepted
        /// as the model's blank entry.
        /// </summary>
        public sealed class Model
        {
            /// <summary>
            /// getPointIndices compares the model's blank entry with these values. fill keeps every
            /// index in range, skip drops blank points, and trim drops only blank points before the
            /// first or after the last non-blank point. Any other string keeps blank points.
            /// </summary>
            public sealed class BlankPolicy
            {
                public const System.String skip = "skip";
                public const System.String trim = "trim";
                public const System.String fill = "fill";
                public BlankPolicy()
                {
                }
                public object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }
                public override System.String ToString()
                {
                    return ObjectImpl.jloToString(this);
                }
            }
            public const int pin = 1074221328;
            public const int total = 1074221329;
            public const int offset = 1074221330;
            public const int blank = 1074221344;
            public const int trail = 1074221346;
            /// <summary>
            /// Returns _template.copy() rather than the shared static template, so setModel
            /// completes models without handing out _template itself.
            /// </summary>
            public static DataSet template()
            {
                return ((DataSet) (Indexer._template.copy()));
            }
            public Model()
            {
            }
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        public sealed class Infoset
        {
            public const System.String prefix = "indexer";
            public static Class klass()
            {
                return Class.FromType(typeof(Indexer.Infoset));
            }
            public Infoset()
            {
            }
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        public const System.String MODEL = "#ModelPort";
        public const System.String DATA = "#DataPort";
        /// <summary>
        /// Built once during static initialisation by createTemplate, and read in this class only
        /// through Model.template().
        /// </summary>
        static private readonly DataSet _template = createTemplate();

        /// <summary>
        /// The standard indexer model: blank points filled, no offset, and the standard trail.
        /// </summary>
        private static DataSet createTemplate()
        {
            DataSet template = ContextBroker.infospace().createDataSet(Config.Element);
            // All three entries sit at index 0, which is where getPointIndices, setPosition and
            // initTrail read them.
            template.setAt(Model.blank, 0, Model.BlankPolicy.fill);
            template.setAt(Model.offset, 0, 0);
            template.add(Model.trail, Trail.Model.template());
            return template;
        }

        /// <summary>
        /// Watches the current model data set. getModel and every model read go through it, and its
        /// state listener routes model changes back into reset or update.
        /// </summary>
        public DataSentry sentry;
        public TrailService trail;
        /// <summary>
        /// The pin's wire() is cast to a DataView wherever points or images are needed.
        /// setConnection moves the change listener when this pin is replaced.
        /// </summary>
        public Pin dvPin;
        public SwitchBoard switcher;
        /// <summary>
        /// Last value given to setPosition. It is mirrored into the model's offset entry when a
        /// model is set.
        /// </summary>
        public int position;
        /// <summary>
        /// Bounds of the non-blank range for the trim policy. -1 means not yet computed, and
        /// reconcile resets both to -1 so getPointIndices recomputes them.
        /// </summary>
        public int trimUpper;
        public int trimLower;
        /// <summary>
        /// Cached trail output. null means stale, and point, seekIndices and calculateCount rebuild
        /// it through initTrail on demand.
        /// </summary>
        public DataPoint[] points;
        /// <summary>
        /// Shared zero-length result returned by getSitePoints when there is nothing to report.
        /// </summary>
        public static DataPoint[] empty = new DataPoint[0];
        private DataSource.ChangeListener onDataViewChanged;
        public readonly Context context;
        /// <summary>
        /// Number of points from the trail before the blank policy is applied. cr holds how many of
        /// them getPointIndices keeps, and count() reports cr.
        /// </summary>
        private int total;
        private int cr;
        private bool reconciling;
        private static Logger logger()
        {
            return Logger.getLogger("lornevia.data");
        }
        /// <summary>
        /// Receives the pin and change event after each reconcile. Its getNumSites bounds how many
        /// indices getPointIndices(int) returns and which sites getSitePoints accepts.
        /// </summary>
        public interface SwitchBoard
        {
            int getNumSites();
            void reconcile(Pin cn, DataSource.ChangeEvent @event);
            void updatePoints(Pin cn, DataPoint[] points);
            void setPosition(Pin cn, int position);
            bool isCineActive();
        }
        public Indexer(Context context) : base()
        {
            this.onDataViewChanged = new Indexer.DataViewListener(this);
            this.total = 0;
            this.cr = 0;
            this.reconciling = false;
            if (context == null)
            {
                {
                    throw new IllegalArgumentException("Context can't be null.");
                }
            }
            this.context = context;
            // The sentry is non-recursive and uses ModelQualifier, and its state listener feeds
            // model changes back into this indexer.
            this.sentry = new DataDomainSentry(new Indexer.ModelQualifier(this));
            this.sentry.setRecursive(false);
            this.sentry.addListener(new Indexer.ModelStateListener(this));
            this.position = 0;
            this.trimUpper = -1;
            this.trimLower = -1;
            // With no pin, model or switcher yet, reset only clears points, and reconcile neither
            // counts nor notifies.
            reset();
        }
        public virtual void setSwitcher(SwitchBoard switcher)
        {
            this.switcher = switcher;
            if (switcher != null)
            {
                // The new switchboard is reconciled at once with the current pin and no event, so
                // it starts in step. Passing null just detaches the old one.
                switcher.reconcile(this.dvPin, null);
            }
        }
        /// <summary>
        /// Points can be built only when both a trail (created by setModel for a non-null model)
        /// and a pin exist.
        /// </summary>
        public virtual bool valid()
        {
            return (this.trail != null) && (this.dvPin != null);
        }
        public virtual void setConnection(Pin cn)
        {
            // Setting the same pin again changes nothing, so there is nothing to rebind or
            // recount.
            if (this.dvPin == cn)
            {
                return ;
            }
            DataView oldDataView = null;
            if (this.dvPin != null)
            {
                oldDataView = ((DataView) (this.dvPin.wire()));
            }
            // The listener moves from the old view to the new one, so only changes in the current
            // view call reset.
            if (oldDataView != null)
            {
                oldDataView.removeListener(this.onDataViewChanged);
            }
            this.dvPin = cn;
            DataView newDataView = null;
            if (this.dvPin != null)
            {
                newDataView = ((DataView) (this.dvPin.wire()));
            }
            if (newDataView != null)
            {
                newDataView.addListener(this.onDataViewChanged);
            }
            // Points built from the previous view are dropped and the count is rebuilt.
            reset();
        }
        public virtual Pin getPin()
        {
            return this.dvPin;
        }
        public virtual void setModel(DataSet cm)
        {
            if (this.sentry.getDataSet() == cm)
            {
                return ;
            }
            if (cm != null)
            {
                // Completes the incoming model against a fresh template copy, then records this
                // indexer in the model's aspects for this context under a fixed key.
                cm.complete(Model.template());
                cm.aspects(context).set(1074221059, this);
                // The standard trail turns the model's trail node into the points.
                this.trail = new Trail();
            }
            // The trail is assigned before setDataSet, so anything that reaches valid() during or
            // after the hand-over already finds it.
            this.sentry.setDataSet(cm);
            if (cm != null)
            {
                this.sentry.relay((Context) null);
            }
            else
            {
                // Clearing the model drops the trail, so valid() turns false and reconcile only
                // notifies the switchboard. count() then returns 0 while cr keeps its old value.
                this.trail = null;
                reconcile();
            }
        }
        public virtual DataSet getModel()
        {
            return this.sentry.getDataSet();
        }
        private void initTrail()
        {
            if (!valid())
            {
                return ;
            }
            // The trail configuration is the nested data set stored at index 0 under the trail
            // key.
            DataSet config = (DataSet)this.sentry.getDataSet().getAt(Model.trail, 0);
            this.points = this.trail.points((DataView) this.dvPin.wire(), config);
        }
        private void calculateCount()
        {
            if (!valid())
            {
                return ;
            }
            if (this.points == null)
            {
                initTrail();
            }
            // total must be set before getPointIndices runs, because that method bounds its scan
            // by this.total. Example: 10 points with 2 blanks under skip give total 10 and cr 8.
            this.total = this.points.Length;
            this.cr = getPointIndices(0, this.total).Length;
        }
        public virtual DataPoint point(int pointindex)
        {
            if (this.points == null)
            {
                initTrail();
            }
            // An index outside the point array yields null instead of throwing.
            return (pointindex < 0) || (pointindex >= this.points.Length) ? null : this.points[pointindex];
        }
        public virtual int[] seekIndices(DataPoint point)
        {
            if (!valid())
            {
                return new int[0];
            }
            if (this.points == null)
            {
                initTrail();
            }
            ArrayList partresult = new ArrayList();
            // A linear scan with Equals collects every matching index in ascending order. Repeated
            // points give several indices, and no match gives an empty array.
            for (int i = 0; i < this.points.Length; ++i)
            {
                if (point.Equals(this.points[i]))
                {
                    partresult.add(new Integer(i));
                }
            }
            int[] result = new int[partresult.size()];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = ((Integer) partresult.get(i)).intValue();
            }
            return result;
        }
        public virtual int count()
        {
            // cr is refreshed only by reconcile while a model is set. Without a trail or pin the
            // count is 0.
            return (!valid()) ? 0 : this.cr;
        }
        public virtual int getPosition()
        {
            return this.position;
        }
        public virtual void setPosition(int pos)
        {
            // The position is kept even without a model, but it reaches the model's offset entry
            // only when a model exists.
            this.position = pos;
            DataSet cm = this.sentry.getDataSet();
            if (cm == null)
            {
                return ;
            }
            // The offset is read with a default of 0 and written only when it differs, so
            // repeating the same position leaves the model untouched.
            if (((Integer) cm.getAt(Model.offset, 0, new Integer(0))).intValue() != this.position)
            {
                cm.setAt(Model.offset, 0, this.position);
            }
        }
        private void reset()
        {
            reset(null);
        }
        private void reset(DataSource.ChangeEvent @event)
        {
            // Dropping the points forces initTrail on the next count. The event is handed through
            // to the switchboard.
            this.points = null;
            reconcile(@event);
        }
        private void reconcile()
        {
            reconcile(null);
        }
        private void reconcile(DataSource.ChangeEvent @event)
        {
            // A nested call made while reconcile is already running returns at once. A model write
            // or switchboard callback that leads back here therefore cannot recurse.
            if (this.reconciling)
            {
                return ;
            }
            try
            {
                this.reconciling = true;
                // The trim bounds are reset so getPointIndices recomputes them against the rebuilt
                // points.
                this.trimUpper = -1;
                this.trimLower = -1;
                DataSet cm = this.sentry.getDataSet();
                if (cm != null)
                {
                    calculateCount();
                    // The count kept by the blank policy is written into the model under the total
                    // key.
                    cm.setAt(Model.total, 0, this.cr);
                }
                if (this.switcher != null)
                {
                    this.switcher.reconcile(this.dvPin, @event);
                }
            }
            finally
            {
                // Cleared in finally, so an exception while counting or notifying does not leave
                // later calls returning early.
                this.reconciling = false;
            }
        }
        public virtual int[] getPointIndices(int position, int length)
        {
            if ((this.dvPin == null) || !valid())
            {
                return new int[0];
            }
            DataSet cm = this.sentry.getDataSet();
            // A model without a blank entry is treated as fill.
            System.String blankPolicy = (string) cm.getAt(Model.blank, 0, "fill");
            if (blankPolicy.Equals("fill"))
            {
                // fill keeps every index, so the result is the consecutive run from position,
                // capped by total. Example: total 10, position 7 and length 5 give [7, 8, 9]. A
                // position at or past total gives an empty array.
                int len = java.lang.Math.min(this.total - position, length);
                if (len <= 0)
                {
                    return new int[0];
                }
                int[] result = new int[len];
                for (int i = 0; i < len; ++i)
                {
                    result[i] = position + i;
                }
                return result;
            }
            DataView dv = (DataView) this.dvPin.wire();
            ArrayList partresult = new ArrayList();
            int pos = position;
            int limit = this.total - 1;
            // The other policies walk forward until length indices are kept or the last point is
            // passed, so dropped points do not count toward length.
            while ((partresult.size() < length) && (pos <= limit))
            {
                DataPoint candidate = point(pos);
                if (candidate != null)
                {
                    DataNode dn = dv.image(candidate);
                    // A null image marks the point as blank.
                    if (dn == null)
                    {
                        if (blankPolicy.Equals("skip"))
                        {
                            candidate = null;
                        }
                        else if (blankPolicy.Equals("trim"))
                        {
                            // The trim bounds are found once per reconcile. trimLower is the first
                            // non-blank index and trimUpper the last non-blank index not below it.
                            // Example: 6 points with blanks at 0, 1 and 5 give 2 and 4, so 0, 1
                            // and 5 are dropped while a blank at 3 is kept. If every point is
                            // blank, trimLower ends at total and trimUpper at total - 1, so every
                            // index is dropped.
                            if (this.trimLower < 0)
                            {
                                int size = this.total;
                                for (this.trimLower = 0; this.trimLower < size; ++this.trimLower)
                                {
                                    dn = dv.image(point(this.trimLower));
                                    if (dn != null)
                                    {
                                        break;
                                    }
                                }
                                this.trimUpper = size - 1;
                                while (this.trimUpper > this.trimLower)
                                {
                                    dn = dv.image(point(this.trimUpper));
                                    if (dn != null)
                                    {
                                        break;
                                    }
                                    --this.trimUpper;
                                }
                            }
                            if ((pos < this.trimLower) || (pos > this.trimUpper))
                            {
                                candidate = null;
                            }
                        }
                    }

                    if (candidate != null)
                    {
                        partresult.add(new Integer(pos));
                    }
                }
                else
                {
                    // An index with no point is still kept.
                    partresult.add(new Integer(pos));
                }
                ++pos;
            }
            int[] indices = new int[partresult.size()];
            for (int i = 0; i < indices.Length; ++i)
            {
                indices[i] = ((Integer) partresult.get(i)).intValue();
            }
            return indices;
        }
        public virtual int[] getPointIndices(int position)
        {
            // Without a switchboard there is no site limit, so every kept index from position
            // onward is returned.
            int len = (this.switcher == null) ? int.MaxValue : this.switcher.getNumSites();
            return getPointIndices(position, len);
        }
        public virtual DataPoint[] getSitePoints(int site, int[] positions)
        {
            // Returns the shared empty array when there is no pin, the site is negative, there are
            // no positions, or the switchboard has no sites or fewer than site + 1.
            if ((this.dvPin == null) || (site < 0) || (positions.Length == 0) || ((this.switcher != null) && ((this.switcher.getNumSites() == 0) || (site >= this.switcher.getNumSites()))))
            {
                return empty;
            }
            else
            {
                DataPoint[] points = new DataPoint[positions.Length];
                for (int i = 0; i < positions.Length; ++i)
                {
                    // For each position, up to site + 1 kept indices starting there are requested,
                    // and the one in slot site is used. Example: under skip with a blank at 5,
                    // position 4 and site 2 give [4, 6, 7] and then point(7). Fewer than site + 1
                    // indices give null.
                    int[] sitePoints = getPointIndices(positions[i], site + 1);
                    points[i] = sitePoints.Length <= site ? null : point(sitePoints[site]);
                }

                return points;
            }
        }
        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
        public class DataViewListener : DataSource.ChangeListener
        {
            private Indexer owner;
            public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
            {
                // Any change to the view drops the cached points and reconciles, passing the
                // view's event on to the switchboard.
                owner.reset(@event);
            }
            public DataViewListener(Indexer b)
            {
                this.owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
            }
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        public class ModelQualifier : Qualifier
        {
            private Indexer owner;
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                // Accepts every candidate data set.
                return true;
            }
            public ModelQualifier(Indexer b)
            {
                this.owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
            }
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
        public class ModelStateListener : StateChangeListener
        {
            private Indexer owner;
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // An event whose source is not the current model triggers a full reset. Events
                // from the model itself pass each entry to the indexer's update, in order.
                if (this.owner.sentry.getDataSet() != (DataSet)e.getSource())
                {
                    owner.reset();
                    return ;
                }
                for (int i = 0; i < e.size(); ++i)
                {
                    owner.update(e.get(i));
                }
            }
            public ModelStateListener(Indexer b)
            {
                this.owner = b;
                if (b == null)
                {
                    ObjectImpl.getClass(b);
                }
            }
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}

using java.lang;
using java.util;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data
{
	
	/// <summary> A trail must encapsulate the logic of transforming a connectionset 
    /// (a dataset of class indexer:Trail) containing a graphic reference path 
    /// expressed with subscripted data attribute membership redirections and 
    /// a dimensional view description with the top-level dataset of the infostructure 
    /// into an ordered series of coordinate points with 1 or more dimensions.
    /// </summary>
    public partial class Trail: TrailService
    {

        private static Logger logger()
        {
            return Logger.getLogger("lornevia.data");
        }

        /// <summary> Complete the given connectionset with the standard trail template.</summary>
        public virtual void complete(DataSet cm)
        {
            if (cm != null)
            {
                cm.complete(Model.trailTemplate);
            }
        }

        /// <summary> Convert data into dimension-ordered graphic points.</summary>
        public virtual DataPoint[] points(DataView dv, DataSet cm)
        {
            // A missing view, a view of rank zero or a missing connectionset yields the shared
            // empty array rather than null.
            if (dv == null || dv.rank() == 0 || cm == null)
            {
                return Indexer.empty;
            }
            DataPoint[] res = Indexer.empty;
            // A connectionset without a path sequence is first filled from the standard template,
            // so defaults apply before reading.
            if (!cm.contains(Trail.Model.path))
            {
                complete(cm);
            }
            DataSet[] cp = (DataSet[]) cm.get(Trail.Model.path).toArray();
            if (cp.Length == 0)
            {
                return res;
            }
            // Rounding defaults to 1, meaning no padding, when the root dataset has no rounding
            // attribute.
            System.Int32 rounding = ((java.lang.Integer) cm.getAt(Trail.Model.rounding, 0, new java.lang.Integer(1))).intValue();
            Path[] p = new Path[cp.Length];
            System.Int32 count = 0;
            for (System.Int32 i = 0; i < p.Length; i++)
            {
                // Every path is built and counted before the result is allocated, so the array is
                // sized exactly once.
                p[i] = new Path(this, dv, cp[i], rounding);
                count += p[i].count();
            }
            res = new DataPoint[count];
            System.Int32 begin = 0;
            for (System.Int32 i = 0; i < p.Length; i++)
            {
                DataPoint[] points = p[i].points();
                // Path results are concatenated in sequence order; each path's point count must
                // match its count() for the offsets to line up.
                System.Array.Copy(points, 0, res, begin, points.Length);
                begin += points.Length;
            }
            return res;
        }

        public sealed class Model // namespace and container class for aspects of the connectionset infostructure
        {
            /// <summary> Unique model name.</summary>
            public const System.String Name = "indexer:Trail";

            /// <summary> Unique model identifier.</summary>
            public const System.Int32 klass = 0x40075002;

            /// <summary> Label for the annotation model port.</summary>
            public const System.String MODEL = "#ModelPort";

            /// <summary> Label for data attributes data port.</summary>
            public const System.String DATA = "#DataPort";

            /// <summary> Rounding of the point count in root dataset.</summary>
            public const System.Int32 rounding = 0x40075121;

            /// <summary> (SQ) sequence of paths description.</summary>
            public const System.Int32 path = 0x40075114;

            /// <summary> Standard path description.</summary>
            public static readonly DataSet trailTemplate = createTemplate();

            /// <summary>
            /// The standard path description: one path running the whole first dimension, step 1,
            /// clipped at its boundary, and no rounding of the point count.
            /// </summary>
            private static DataSet createTemplate()
            {
                lornevia.data.model.Infospace infospace = lornevia.core.ContextBroker.infospace();
                DataSet template = infospace.createDataSet(Name);
                template.setAt(rounding, 0, 1);
                DataSet standard = infospace.createDataSet(Path.Name);
                standard.setAt(Path.start, 0, 0);
                standard.setAt(Path.free, 0, 0);
                standard.setAt(Path.span, 0, System.Int32.MaxValue);
                standard.setAt(Path.step, 0, 1);
                standard.setAt(Path.boundary, 0, Path.BoundaryPolicy.clip);
                template.add(path, standard);
                return template;
            }

            public static DataSet template()
            {
                // Callers get a copy, so editing it never changes the shared template; null if no
                // template is set.
                return trailTemplate == null ? null : (DataSet) trailTemplate.copy();
            }
            public Model()
            {
            }

            public sealed class Path // for local-use constants
            {
                /// <summary> Unique description name.</summary>
                public const System.String Name = "trail:Path";

                /// <summary> (US) logical offset of starting element in data space.</summary>
                public const System.Int32 start = 0x40075115;

                /// <summary> (US) index identifying free-running dimension in data path.</summary>
                public const System.Int32 free = 0x40075116;

                /// <summary> (SL) span of free-running dimension.</summary>
                public const System.Int32 span = 0x40075117;

                /// <summary> (SL) step size for path running in kth direction.</summary>
                public const System.Int32 step = 0x40075118;

                /// <summary> (CS type 2) rule to follow when path exceeds the boundaries a dimension.</summary>
                public const System.Int32 boundary = 0x40075113;
                public Path()
                {
                }

                /// <summary> Values of the boundary rule.</summary>
                public sealed class BoundaryPolicy
                {
                    /// <summary> Path wraps around the dimension.</summary>
                    public const System.String wrap = "wrap";

                    /// <summary> Path is clipped at the dimension boundary.</summary>
                    public const System.String clip = "clip";
                    public BoundaryPolicy()
                    {
                    }
                }
            }
        }
        public sealed class Infoset
        {
            /// <summary> Unique infoset type identifier tag.</summary>
            public const System.String prefix = "trail";
            public static lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(Trail.Infoset));
            }
            public static void  init()
            {
            }
            public Infoset()
            {
            }
        }
        private partial class Path
        {

            public System.Boolean wrap;
            public System.Int32 step;
            public System.Int32 free;
            public System.Int32 span;
            public System.Int32 length;
            public int[] start;
            public System.Int32 rounding;
            public DataView dv;
            public DataSet cm;
            public System.Boolean cs;
            private Trail parent;

            /// <summary> Construct a non-validated trail.</summary>
            public Path(Trail parent, DataView dv, DataSet cm, System.Int32 rounding)
            {
                this.parent = parent;
                this.dv = dv;
                this.cm = cm;
                // A path is only usable when both the view and its description are present;
                // otherwise count() is 0 and points() is empty.
                this.cs = cm != null && dv != null;
                this.rounding = rounding;
                init();
            }

            /// <summary> Determine if this trail is valid.</summary>
            public virtual System.Boolean valid()
            {
                return cs;
            }

            /// <summary> Determine the number of data points in this path.</summary>
            public virtual System.Int32 count()
            {
                System.Int32 count = 0;
                if (cs && length != 0)
                {
                    System.Int32 begin = start[free];
                    // MaxValue for span means "run the whole dimension", so the end becomes start
                    // plus the dimension length.
                    System.Int32 end_ = (span == System.Int32.MaxValue) ? begin + length : begin + span;

                    // clipping of wrap view
                    if (!wrap)
                    {
                        // Without wrapping the end is clamped to [0, length]. For example, start
                        // 8, span 5, length 10 gives end 10 and count 2.
                        if (end_ < 0)
                            end_ = 0;
                        else if (end_ > length)
                            end_ = length;
                    }
                    count = end_ - begin;

                    // incremental stepping
                    if (count > 0)
                    {
                        // A zero step or a step longer than the run still yields one point. For
                        // example, a run of 10 with step 3 gives offsets 0, 3, 6, 9, so 4 points.
                        if (step == 0 || Math.abs(step) > count)
                            count = 1;
                        else
                            count = (count + Math.abs(step) - 1) / Math.abs(step);
                    }

                    // dimension scale
                    if (rounding > 1 && count % rounding != 0)
                    {
                        // The count is padded up to a multiple of rounding; for example, 7 with
                        // rounding 4 becomes 8, and the extra offsets map to points beyond the
                        // run.
                        count += rounding - (count % rounding);
                    }
                }
                return count;
            }

            /// <summary> Extract a vector of 0 or more data points from data sensitive to the path.</summary>
            public virtual DataPoint[] points()
            {
                if (!cs)
                {
                    return Indexer.empty;
                }
                System.Int32 count = this.count();
                DataPoint[] pts = new DataPoint[count];
                for (System.Int32 i = 0; i < count; i++)
                {
                    pts[i] = point(i);
                }
                return pts;
            }

            private DataPoint point(System.Int32 offset)
            {
                int[] c = new int[start.Length];
                for (System.Int32 i = 0; i < start.Length; i++)
                {
                    System.Int32 k = start[i];
                    if (i == free)
                    {
                        // Only the free dimension advances by offset * step; all other coordinates
                        // stay at their start values.
                        k += offset * step;
                        if (k >= length)
                        {
                            // Wrapping subtracts or adds length only once, so this assumes a
                            // single step never overshoots by more than a full length.
                            if (wrap)
                                k -= length;
                            else
                                return null;
                        }
                        else if (k < 0)
                        {
                            if (wrap)
                                k += length;
                            else
                                return null;
                        }
                    }
                    c[i] = k;
                }
                return new DataPoint(c);
            }
        }
    }


}

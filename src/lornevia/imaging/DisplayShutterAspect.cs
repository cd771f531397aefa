/*
 * Draws display shutters from one data set onto the viewports of every parent imaging aspect, and
 * keeps them in step with data changes. A listener on the own host and on each parent host calls
 * inspect, which posts one Evaluator run at a time; evaluate then walks the parents. For each
 * parent, a cached Sequence holds a Root of two geometries. Shutter.apply evaluates five shape
 * kinds into Root.shape and marks some of them for inversion. Sequence.attach then connects
 * Root.shutter to each viewport. When a parent is removed, that data set's shapes are erased, and
 * the parent's Sequence may be torn down.
 */
using System;

namespace lornevia.imaging
{
    public class DisplayShutterAspect : lornevia.imaging.ImagingAspect
    {
        /// <summary>
        /// One listener instance is registered on this host and on every parent host, so
        /// parentRemoved can remove exactly the instance it added.
        /// </summary>
        private readonly lornevia.data.model.StateChangeListener _listener;
        /// <summary>
        /// True while an Evaluator run is posted but has not started. It coalesces bursts of change
        /// events into a single evaluation.
        /// </summary>
        private bool pending;
        /// <summary>
        /// Reused for every post, so the postmaster only ever receives this one runnable from this
        /// aspect.
        /// </summary>
        private readonly java.lang.Runnable evaluator;
        /// <summary>
        /// Shared by every Shape's association lookups. It creates the one-element id holder the
        /// first time a geometry has no entry for a key.
        /// </summary>
        private static readonly lornevia.toolkit.Association.Factory ID_GENERATOR = new IdFactory();

        /// <summary>
        /// The listener is added before inspect, so changes that arrive while the first evaluation
        /// is queued still reach this aspect. pending is already false when inspect runs, so the
        /// first evaluation is always posted.
        /// </summary>
        public DisplayShutterAspect(lornevia.data.model.DataSet host, lornevia.core.ContextAspectFactory factory)
            : base(host, factory)
        {
            _listener = new DisplayShutterAspect.StateListener(this);
            pending = false;
            evaluator = new DisplayShutterAspect.Evaluator(this);
            this.host().addListener(_listener);
            inspect();
        }

        /// <summary>
        /// Decides which attribute changes on a presentation-state sender are worth re-evaluating.
        /// The StateListener uses it only for that case.
        /// </summary>
        private static bool psqualifies(int tag)
        {
            return tag == 1578530 || tag == 536940645;
        }

        /// <summary>
        /// The listener is attached to the new parent's host, and the parent's Sequence is bound
        /// (created if absent) before inspect queues an evaluation that will draw into it.
        /// </summary>
        public override void parentAdded(lornevia.imaging.ImagingAspect parent)
        {
            parent.host().addListener(_listener);
            DisplayShutterAspect.Sequence.bind(parent);
            inspect();
        }

        /// <summary>
        /// No evaluation is queued here. unbind both erases this data set's shapes and may remove
        /// the parent's Sequence, so a later evaluate would rebuild it through apply.
        /// </summary>
        public override void parentRemoved(lornevia.imaging.ImagingAspect parent)
        {
            parent.host().removeListener(_listener);
            DisplayShutterAspect.Sequence.unbind(this, parent);
        }

        private void inspect()
        {
            // A second call before the Evaluator runs does nothing. For example, ten attribute
            // changes in one event cause one evaluate.
            if (!pending)
            {
                pending = true;
                connection().postmaster.post(evaluator);
            }
        }

        private void evaluate()
        {
            // Cleared first, so a change raised while evaluating parents posts a fresh run instead
            // of being lost.
            pending = false;
            lornevia.imaging.ImagingAspect[] parents = getParents();
            for (int i = 0; i < parents.Length; i++)
            {
                apply(parents[i]);
            }
        }

        /// <summary>
        /// init redraws this data set's shapes into the parent's Root. The loop then hooks that
        /// Root's shutter into each viewport the parent exposes under that key.
        /// </summary>
        private void apply(lornevia.imaging.ImagingAspect ps)
        {
            DisplayShutterAspect.Sequence sequence = DisplayShutterAspect.Sequence.bind(ps).init(this, ps);
            java.util.List viewports = (java.util.List)ps.@get(1074598147);
            for (int i = 0; i < viewports.size(); i++)
            {
                lornevia.toolkit.imaging.Viewport viewport = (lornevia.toolkit.imaging.Viewport)viewports.@get(i);
                sequence.attach(this, ps, viewport);
            }
        }

        /// <summary>
        /// A shutter shape kind. Each subclass keeps one drawn-shape id per geometry and data set,
        /// where 0 means nothing has been drawn yet. eval either draws or disables the shape.
        /// </summary>
        private abstract class Shape
        {
            public abstract string shape();

            public abstract bool valid(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps);

            public abstract void update(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Geometry geom);

            /// <summary>
            /// The key combines the concrete class name with the data set ordinal. Each shape kind
            /// and each data set therefore gets its own id slot, even when they share one geometry.
            /// </summary>
            private string key(lornevia.data.model.DataSet ds)
            {
                return "..oereserved.." + GetType().FullName + ".." + ds.ordinal();
            }

            public virtual int id(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                // The lookup creates a {0} holder through IdFactory when the key is absent, so a
                // shape that was never drawn reports id 0.
                int[] holder = (int[])geom.getAssociation().@get(key(ds), DisplayShutterAspect.ID_GENERATOR, null);
                return holder[0];
            }

            public virtual void @set(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom, int id)
            {
                int[] holder = (int[])geom.getAssociation().@get(key(ds), DisplayShutterAspect.ID_GENERATOR, null);
                // The holder array is written in place, so later id calls on the same geometry and
                // key see the new value.
                holder[0] = id;
            }

            public virtual void clear(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                int shapeId = id(ds, geom);
                // An id of 0 means nothing was drawn, so there is nothing to disable. Otherwise
                // the shape stays allocated but is switched to the Noop draw mode under the id
                // that putDrawMode returns.
                if (shapeId != 0)
                {
                    shapeId = geom.putDrawMode(shapeId, lornevia.toolkit.imaging.Operation.Replace, lornevia.toolkit.imaging.Geometry.DrawMode.Noop);
                    @set(ds, geom, shapeId);
                }
            }

            public static lornevia.toolkit.imaging.Operation opcode(int id)
            {
                // The first draw allocates a new shape. Later draws replace the existing one, so
                // each redraw keeps one id per slot rather than adding shapes.
                return id != 0 ? lornevia.toolkit.imaging.Operation.Replace : lornevia.toolkit.imaging.Operation.New;
            }

            /// <summary>
            /// Invalid data disables a previously drawn shape rather than leaving a stale outline.
            /// </summary>
            public virtual void eval(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Geometry geom)
            {
                if (valid(ds, ps))
                {
                    update(ds, ps, geom);
                } else {
                    clear(ds, geom);
                }
            }

            public virtual bool complement(lornevia.data.model.DataSet ds)
            {
                return ds.contains(536940656, shape());
            }

            /// <summary>
            /// Called after eval, so the id read here is the one just written. The shape is kept in
            /// the set only while it is valid and complement holds. Otherwise it is taken out, and
            /// removing an id that is absent does nothing.
            /// </summary>
            public virtual void invert(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Geometry geom, DisplayShutterAspect.IntegerSet ids)
            {
                int shapeId = id(ds, geom);
                if (valid(ds, ps) && complement(ds))
                {
                    ids.@add(shapeId);
                } else {
                    ids.@remove(shapeId);
                }
            }

            /// <summary>
            /// The shape only counts when its name appears among the values under the listed tag. A
            /// data set without that tag never contains it.
            /// </summary>
            public virtual bool contained(lornevia.data.model.DataSet ds)
            {
                return ds.includes(1578496) && ds.indexOf(1578496, shape()) >= 0;
            }

            public Shape()
            {
            }
        }

        /// <summary>
        /// Adapts shape kinds that need only the data set. The parent aspect argument is dropped
        /// before the calls reach the subclass.
        /// </summary>
        private abstract class _Shape : DisplayShutterAspect.Shape
        {
            public abstract void update(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom);

            public abstract bool valid(lornevia.data.model.DataSet ds);

            public override void update(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Geometry geom)
            {
                update(ds, geom);
            }

            public override bool valid(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps)
            {
                return valid(ds);
            }

            public _Shape()
            {
            }
        }

        private class Circle : DisplayShutterAspect._Shape
        {
            public const string SHAPE = "CIRCULAR";

            public override string shape()
            {
                return SHAPE;
            }

            public override bool valid(lornevia.data.model.DataSet ds)
            {
                // Requires at least two centre values, a row and a column, and one radius value.
                return contained(ds) && ds.sizeOf(1578512, 0) > 1 && ds.sizeOf(1578514, 0) > 0;
            }

            public override void update(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                // Stored values are taken as 1-based and shifted to 0-based image coordinates.
                int row = ds.getIntAt(1578512, 0) - 1;
                int column = ds.getIntAt(1578512, 1) - 1;
                double radius = (double)ds.getIntAt(1578514, 0);
                // Radii above 1 shrink by one, so 10 becomes 9. A radius of exactly 1 becomes 0
                // with a warning. Values below 1 pass through unchanged.
                if (radius > 1d)
                {
                    radius -= 1d;
                } else if (radius == 1d) {
                    lornevia.imaging.ImagingContext.logger().warn("Shutter radius may be zero or bigger than one");
                    radius = 0d;
                }
                int shapeId = id(ds, geom);
                // Passed as column then row, that is as x then y in image space.
                shapeId = geom.putCircle(shapeId, DisplayShutterAspect.Shape.opcode(shapeId), (double)column, (double)row, radius, lornevia.toolkit.utility.CoordinateAlias.Image);
                @set(ds, geom, shapeId);
            }

            public Circle()
            {
            }
        }

        private class Ellipse : DisplayShutterAspect._Shape
        {
            public const string SHAPE = "ELLIPSE";

            public override string shape()
            {
                return SHAPE;
            }

            public override bool valid(lornevia.data.model.DataSet ds)
            {
                // Each of the four points needs both coordinates, so each tag must hold more than
                // one value.
                return contained(ds) && ds.sizeOf(536940611, 0) > 1 && ds.sizeOf(536940612, 0) > 1 && ds.sizeOf(536940613, 0) > 1 && ds.sizeOf(536940658, 0) > 1;
            }

            public override void update(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                lornevia.toolkit.utility.Vector start = new lornevia.toolkit.utility.Vector((double)ds.getIntAt(536940611, 0), (double)ds.getIntAt(536940611, 1));
                lornevia.toolkit.utility.Vector end = new lornevia.toolkit.utility.Vector((double)ds.getIntAt(536940612, 0), (double)ds.getIntAt(536940612, 1));
                // The major axis runs between the first two points, and the centre is their
                // midpoint. For example, (1,5) and (9,5) give the axis (8,0), the centre (5,5) and
                // a major radius of 4.
                lornevia.toolkit.utility.Vector major = end.subtract(start);
                lornevia.toolkit.utility.Vector center = end.@add(start).divide(2d);
                start = new lornevia.toolkit.utility.Vector((double)ds.getIntAt(536940613, 0), (double)ds.getIntAt(536940613, 1));
                end = new lornevia.toolkit.utility.Vector((double)ds.getIntAt(536940658, 0), (double)ds.getIntAt(536940658, 1));
                lornevia.toolkit.utility.Vector minor = end.subtract(start);
                double majorRadius = major.magnitude() / 2d;
                double minorRadius = minor.magnitude() / 2d;
                // A zero axis is skipped, which avoids normalizing a zero-length vector. The
                // corners then collapse along that axis.
                if (!major.equals(lornevia.toolkit.utility.Vector.Zero))
                {
                    major.normalize();
                }
                if (!minor.equals(lornevia.toolkit.utility.Vector.Zero))
                {
                    minor.normalize();
                }
                // Corners are centre ± majorRadius·major ± minorRadius·minor, minus (1,1) for
                // 0-based coordinates. With a minor axis (0,4) and the example above, corner 0 is
                // (5,5)+(4,0)+(0,2)−(1,1) = (8,6).
                lornevia.toolkit.utility.Vector offset = new lornevia.toolkit.utility.Vector(1d, 1d);
                lornevia.toolkit.utility.Coordinate[] corners = new lornevia.toolkit.utility.Coordinate[4];
                // The four corners go around the bounding box in order: +major+minor,
                // +major−minor, −major−minor, −major+minor.
                corners[0] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, center.@add(major.scale(majorRadius)).@add(minor.scale(minorRadius)).subtract(offset));
                corners[1] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, center.@add(major.scale(majorRadius)).subtract(minor.scale(minorRadius)).subtract(offset));
                corners[2] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, center.subtract(major.scale(majorRadius)).subtract(minor.scale(minorRadius)).subtract(offset));
                corners[3] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, center.subtract(major.scale(majorRadius)).@add(minor.scale(minorRadius)).subtract(offset));
                int shapeId = id(ds, geom);
                shapeId = geom.putEllipse(shapeId, DisplayShutterAspect.Shape.opcode(shapeId), corners, 0d);
                @set(ds, geom, shapeId);
            }

            public Ellipse()
            {
            }
        }

        private class Rectangle : DisplayShutterAspect._Shape
        {
            public const string SHAPE = "RECTANGULAR";

            public override string shape()
            {
                return SHAPE;
            }

            public override bool valid(lornevia.data.model.DataSet ds)
            {
                // Each of the four edges needs at least one value.
                return contained(ds) && ds.sizeOf(1578498, 0) > 0 && ds.sizeOf(1578500, 0) > 0 && ds.sizeOf(1578502, 0) > 0 && ds.sizeOf(1578504, 0) > 0;
            }

            public override void update(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                // The edges are shifted to 0-based values. The corners then run left-upper,
                // right-upper, right-lower, left-lower.
                int left = ds.getIntAt(1578498, 0) - 1;
                int right = ds.getIntAt(1578500, 0) - 1;
                int upper = ds.getIntAt(1578502, 0) - 1;
                int lower = ds.getIntAt(1578504, 0) - 1;
                lornevia.toolkit.utility.Coordinate[] corners = new lornevia.toolkit.utility.Coordinate[4];
                corners[0] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, (double)left, (double)upper);
                corners[1] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, (double)right, (double)upper);
                corners[2] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, (double)right, (double)lower);
                corners[3] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, (double)left, (double)lower);
                int shapeId = id(ds, geom);
                shapeId = geom.putRectangle(shapeId, DisplayShutterAspect.Shape.opcode(shapeId), corners);
                @set(ds, geom, shapeId);
            }

            public Rectangle()
            {
            }
        }

        private class Polygon : DisplayShutterAspect._Shape
        {
            public const string SHAPE = "POLYGONAL";

            public override string shape()
            {
                return SHAPE;
            }

            public override bool valid(lornevia.data.model.DataSet ds)
            {
                // More than five values means at least three row/column pairs, the smallest
                // polygon.
                return contained(ds) && ds.sizeOf(1578528, 0) > 5;
            }

            public override void update(lornevia.data.model.DataSet ds, lornevia.toolkit.imaging.Geometry geom)
            {
                // Holds one entry per pair plus one extra slot to close the ring. Six values give
                // 4 entries with 3 read. With an odd count such as 7, 7/2 = 3 pairs are read and
                // the trailing value is ignored.
                lornevia.toolkit.utility.Coordinate[] vertices = new lornevia.toolkit.utility.Coordinate[ds.sizeOf(1578528) / 2 + 1];
                int index = 0;
                for (int i = 0; i < vertices.Length - 1; i++)
                {
                    // Each pair is read row first, then column, both made 0-based, and stored as
                    // (column,row).
                    int row = ds.getIntAt(1578528, index++) - 1;
                    int column = ds.getIntAt(1578528, index++) - 1;
                    vertices[i] = new lornevia.toolkit.utility.Coordinate(lornevia.toolkit.utility.CoordinateAlias.Image, (double)column, (double)row);
                }
                // Repeating the first vertex closes the outline.
                vertices[vertices.Length - 1] = vertices[0];
                int shapeId = id(ds, geom);
                shapeId = geom.putPolygon(shapeId, DisplayShutterAspect.Shape.opcode(shapeId), vertices);
                @set(ds, geom, shapeId);
            }

            public Polygon()
            {
            }
        }

        private class Bitmap : DisplayShutterAspect.Shape
        {
            public const string SHAPE = "BITMAP";

            public override string shape()
            {
                return SHAPE;
            }

            /// <summary>
            /// Matches an overlay by the group value this data set stores under the listed tag.
            /// Returns null when this data set has no group or no overlay in the parent matches.
            /// </summary>
            private static lornevia.data.model.DataSet overlayplane(lornevia.data.model.DataSet ds, lornevia.data.model.DataSet ps)
            {
                if (ds.includes(536940625))
                {
                    int group = ds.getIntAt(536940625, 0);
                    // The bitwise complement always differs from group. Overlays without the tag
                    // therefore fall back to a value that can never match.
                    int other = group ^ -1;
                    for (int i = 0; i < ps.sizeOf(536940645, 0); i++)
                    {
                        lornevia.data.model.DataSet overlay = ps.getDataSetAt(536940645, i);
                        if (overlay.getIntAt(536940625, 0, other) == group)
                        {
                            return overlay;
                        }
                    }
                }
                return null;
            }

            public override bool complement(lornevia.data.model.DataSet ds)
            {
                // Bitmap inverts the shared complement rule. It is kept inverted in exactly the
                // case where the other kinds are not.
                return !base.complement(ds);
            }

            private static lornevia.toolkit.imaging.Bitplane bitmap(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps)
            {
                // The overlay data set is bound to an imaging aspect in the parent's factory, and
                // its bitplane is read from that aspect.
                lornevia.data.model.DataSet overlay = overlayplane(ds, ps.host());
                if (overlay == null)
                {
                    return null;
                }
                lornevia.imaging.ImagingAspect aspect = (lornevia.imaging.ImagingAspect)ps.factory().bind(overlay);
                return (lornevia.toolkit.imaging.Bitplane)aspect.@get(1074598152);
            }

            public static bool isvalid(lornevia.data.model.DataSet ds, lornevia.data.model.DataSet ps)
            {
                // Unlike the other kinds, the name is checked with indexOf alone, and a matching
                // overlay plane must exist in the parent.
                return ds.indexOf(1578496, SHAPE) >= 0 && overlayplane(ds, ps) != null;
            }

            public override bool valid(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps)
            {
                return isvalid(ds, ps.host());
            }

            public override void update(lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Geometry geom)
            {
                lornevia.toolkit.imaging.Bitplane plane = bitmap(ds, ps);
                // The bitplane is registered as an input and as the coordinate space before it is
                // drawn as a shape into the same geometry.
                geom.addInput(plane);
                geom.putSpaceBitplane(plane, lornevia.toolkit.utility.CoordinateAlias.Image);
                int shapeId = id(ds, geom);
                shapeId = geom.putBitplane(shapeId, DisplayShutterAspect.Shape.opcode(shapeId), plane);
                @set(ds, geom, shapeId);
            }

            public Bitmap()
            {
            }
        }

        /// <summary>
        /// A small set of ints backed by an array that is rebuilt on each change. Order carries no
        /// meaning, and add ignores duplicates.
        /// </summary>
        private class IntegerSet
        {
            private static readonly int[] EMPTY = new int[0];
            private int[] _array;

            /// <summary>
            /// Returns the backing array itself, which is handed directly to invertShapes.
            /// </summary>
            public virtual int[] array()
            {
                return _array;
            }

            public virtual int indexOf(int value)
            {
                for (int i = 0; i < _array.Length; i++)
                {
                    if (_array[i] == value)
                    {
                        return i;
                    }
                }
                return -1;
            }

            public virtual bool contains(int value)
            {
                return indexOf(value) >= 0;
            }

            public virtual void @add(int value)
            {
                if (contains(value))
                {
                    return;
                }
                // New values are put at the front. Adding 4 to [5,3] gives [4,5,3].
                if (_array.Length == 0)
                {
                    _array = new int[] { value };
                } else {
                    int[] grown = new int[_array.Length + 1];
                    grown[0] = value;
                    System.Array.Copy(_array, 0, grown, 1, _array.Length);
                    _array = grown;
                }
            }

            public virtual void @remove(int value)
            {
                int index = indexOf(value);
                if (index < 0)
                {
                    return;
                }
                // Removing the last element goes back to the shared empty array rather than
                // allocating a zero-length one.
                if (_array.Length == 1)
                {
                    _array = EMPTY;
                } else {
                    // Copies the elements before and after the index. Removing 3 from [5,3,7]
                    // copies [5], then [7], giving [5,7].
                    int[] shrunk = new int[_array.Length - 1];
                    if (index > 0)
                    {
                        System.Array.Copy(_array, 0, shrunk, 0, index);
                    }
                    if (index < shrunk.Length)
                    {
                        System.Array.Copy(_array, index + 1, shrunk, index, shrunk.Length - index);
                    }
                    _array = shrunk;
                }
            }

            public IntegerSet()
            {
                _array = EMPTY;
            }
        }

        /// <summary>
        /// Per-parent drawing state. shape collects the shutter shapes of every data set, and
        /// shutter exposes them as one bitplane shape that viewports use.
        /// </summary>
        private class Root
        {
            public readonly lornevia.toolkit.imaging.Geometry shape;
            public readonly lornevia.toolkit.imaging.Geometry shutter;
            /// <summary>
            /// Starts as null, so the first attach always finds a mismatch and installs the shutter
            /// on the viewport.
            /// </summary>
            public lornevia.toolkit.imaging.Geometry.Combination combine_mode;
            public readonly int id;
            /// <summary>
            /// Ids in shape to be inverted. The set persists across evaluations, and invert adds or
            /// removes each id on every run.
            /// </summary>
            public DisplayShutterAspect.IntegerSet inversions;

            public Root(lornevia.toolkit.imaging.ImagingConnection connection)
            {
                combine_mode = null;
                inversions = new DisplayShutterAspect.IntegerSet();
                shutter = lornevia.toolkit.imaging.Geometry.newInstance(connection);
                shape = lornevia.toolkit.imaging.Geometry.newInstance(connection);
                // shape feeds shutter as an input and also defines its bitplane space, so shutter
                // re-exports whatever shapes are drawn into shape.
                shutter.addInput((lornevia.toolkit.imaging.Topology.BinaryExporter)shape);
                shutter.putSpaceBitplane(shape, lornevia.toolkit.utility.CoordinateAlias.Image);
                // Created once with New from id 0. Its id is fixed for the Root's lifetime and is
                // compared in attach.
                id = shutter.putBitplane(0, lornevia.toolkit.imaging.Operation.New, shape);
                shutter.runLengthEncode(id);
            }
        }

        private class Shutter
        {
            private DisplayShutterAspect.Shape[] all;

            /// <summary>
            /// The five shape kinds are evaluated in this order on every apply and erase.
            /// </summary>
            private Shutter()
            {
                DisplayShutterAspect.Shape[] shapes = new DisplayShutterAspect.Shape[5];
                shapes[0] = new DisplayShutterAspect.Circle();
                shapes[1] = new DisplayShutterAspect.Ellipse();
                shapes[2] = new DisplayShutterAspect.Rectangle();
                shapes[3] = new DisplayShutterAspect.Polygon();
                shapes[4] = new DisplayShutterAspect.Bitmap();
                all = shapes;
            }

            /// <summary>
            /// Cached on the data set's host under the same key that Sequence uses on the parent
            /// host.
            /// </summary>
            public static DisplayShutterAspect.Shutter bind(lornevia.imaging.ImagingAspect ds)
            {
                lornevia.data.model.Context context = ds.factory();
                lornevia.data.model.DataSet host = ds.host();
                DisplayShutterAspect.Shutter result;
                if (host.contains(context, 1074597898))
                {
                    result = (DisplayShutterAspect.Shutter)host.getAspect(context, 1074597898);
                } else {
                    result = new DisplayShutterAspect.Shutter();
                    host.aspects(context).@set(1074597898, result);
                }
                return result;
            }

            public virtual void apply(DisplayShutterAspect.Root c, lornevia.data.model.DataSet ds, lornevia.imaging.ImagingAspect ps)
            {
                for (int i = 0; i < all.Length; i++)
                {
                    // eval runs before invert, so the inversion set always reflects ids and
                    // validity from this pass.
                    all[i].eval(ds, ps, c.shape);
                    all[i].invert(ds, ps, c.shape, c.inversions);
                }
                // Inversion is applied only after every kind has been drawn, and flush then pushes
                // all changes together.
                c.shape.invertShapes(c.inversions.array());
                c.shape.flush();
            }

            /// <summary>
            /// Only disables this data set's shapes through their Noop draw mode. The inversion set
            /// is left as it is.
            /// </summary>
            public virtual void erase(lornevia.data.model.DataSet ds, DisplayShutterAspect.Root c)
            {
                for (int i = 0; i < all.Length; i++)
                {
                    all[i].clear(ds, c.shape);
                }
                c.shape.flush();
            }
        }

        /// <summary>
        /// Per-parent binding between the Root geometries and that parent's viewports. It is cached
        /// on the parent host so that all child data sets share one Root.
        /// </summary>
        private class Sequence
        {
            private readonly DisplayShutterAspect.Root root;

            private Sequence(lornevia.toolkit.imaging.ImagingConnection c)
            {
                root = new DisplayShutterAspect.Root(c);
            }

            private static lornevia.toolkit.imaging.Topology.GeometryExporter shutter(DisplayShutterAspect.Root root)
            {
                return root.shutter;
            }

            private lornevia.toolkit.imaging.Topology.GeometryExporter shutter()
            {
                return shutter(root);
            }

            public static DisplayShutterAspect.Sequence bind(lornevia.imaging.ImagingAspect ps)
            {
                lornevia.core.ContextAspectFactory factory = ps.factory();
                lornevia.data.model.DataSet host = ps.host();
                DisplayShutterAspect.Sequence result;
                if (host.contains(factory, 1074597898))
                {
                    result = (DisplayShutterAspect.Sequence)host.getAspect(factory, 1074597898);
                } else {
                    // The Root is built from the toolkit connection the factory stores under
                    // "#Toolkit", so its geometries share that connection.
                    result = new DisplayShutterAspect.Sequence((lornevia.toolkit.imaging.ImagingConnection)factory.@get("#Toolkit"));
                    host.aspects(factory).@set(1074597898, result);
                }
                return result;
            }

            public virtual DisplayShutterAspect.Sequence init(lornevia.imaging.ImagingAspect ds, lornevia.imaging.ImagingAspect ps)
            {
                // Draws the data set's shapes into this Root and returns this, so apply can chain
                // attach calls.
                DisplayShutterAspect.Shutter.bind(ds).apply(root, ds.host(), ps);
                return this;
            }

            public static void unbind(lornevia.imaging.ImagingAspect ds, lornevia.imaging.ImagingAspect ps)
            {
                // Erases first, then tears down only when the parent host has no values under the
                // listed tag. Teardown detaches every viewport and drops the cached Sequence, so
                // the next bind creates a fresh Root.
                DisplayShutterAspect.Shutter.bind(ds).erase(ds.host(), bind(ps).root);
                if (ps.host().sizeOf(536940649, 0) == 0)
                {
                    DisplayShutterAspect.Sequence sequence = bind(ps);
                    java.util.List viewports = (java.util.List)ps.@get(1074598147);
                    for (int i = 0; i < viewports.size(); i++)
                    {
                        lornevia.toolkit.imaging.Viewport viewport = (lornevia.toolkit.imaging.Viewport)viewports.@get(i);
                        sequence.detach(viewport);
                    }
                    ps.host().aspects(ps.factory()).@remove(1074597898);
                }
            }

            public virtual void attach(lornevia.imaging.ImagingAspect ds, lornevia.imaging.ImagingAspect ps, lornevia.toolkit.imaging.Viewport v)
            {
                lornevia.toolkit.imaging.Geometry input = (lornevia.toolkit.imaging.Geometry)(object)v.getGeometryInput();
                // The shutter is added as an input only once, so repeated evaluations do not stack
                // duplicate inputs.
                if (!input.hasInput(shutter(root)))
                {
                    input.addInput(shutter(root));
                }
                // The background comes from the data set first, then the parent. int.MinValue is
                // used when neither has a value.
                int background = ds.host().getIntAt(1578530, 0, ps.host().getIntAt(1578530, 0, int.MinValue));
                lornevia.toolkit.imaging.Viewport.Shape current = v.getShutter();
                // Falls back to the Intersect name when the data set stores no combination string.
                lornevia.toolkit.imaging.Geometry.Combination mode = lornevia.toolkit.imaging.Geometry.Combination.parse(ds.host().getStringAt(537350336, 0, lornevia.toolkit.imaging.Geometry.Combination.Intersect.name));
                // The viewport is only reset when its shutter is missing or differs in geometry,
                // background, id or mode. This avoids resetting it on every evaluation. The mode
                // is compared by reference.
                if ((object)current == null || (object)current.geom != (object)root.shutter || current.background != background || current.id != root.id || (object)root.combine_mode != (object)mode)
                {
                    root.shutter.setCombination(mode);
                    root.combine_mode = mode;
                    v.setShutter(new lornevia.toolkit.imaging.Viewport.Shape(root.shutter, root.id, false, background));
                    v.setShutterBackground(background);
                }
            }

            /// <summary>
            /// Mirrors attach: the shutter input is removed only if present, and the viewport's
            /// shutter is cleared.
            /// </summary>
            private void detach(lornevia.toolkit.imaging.Viewport v)
            {
                lornevia.toolkit.imaging.Geometry input = (lornevia.toolkit.imaging.Geometry)(object)v.getGeometryInput();
                if (input.hasInput(shutter()))
                {
                    input.removeInput(shutter());
                }
                v.setShutter(null);
            }
        }

        public class IdFactory : lornevia.toolkit.Association.Factory
        {
            public virtual object newInstance(string key, object arg)
            {
                // A fresh one-element holder per key, so each shape slot's id can be changed in
                // place.
                return new int[] { 0 };
            }

            public IdFactory()
            {
            }
        }

        public class StateListener : lornevia.data.model.StateChangeListener
        {
            private DisplayShutterAspect owner;

            public virtual void occurred(object sender, lornevia.data.model.StateChangeEvent @event)
            {
                lornevia.data.model.DataNode node = sender as lornevia.data.model.DataNode;
                // Decided once per event from the sender. It controls which changes below trigger
                // re-evaluation.
                bool presentation = node != null && object.Equals(node.name(), lornevia.data.dicom.Dicom.PresentationState);
                // Recurrent events are ignored. So are events that arrive while the aspect has no
                // parents, since evaluate would have nothing to draw.
                if (@event.isRecurrent())
                {
                    return;
                }
                if (owner.getParents().Length == 0)
                {
                    return;
                }
                for (int i = 0; i < @event.size(); i++)
                {
                    lornevia.data.model.StateChange change = @event.@get(i);
                    if (change is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange attribute = (lornevia.data.model.AttributeStateChange)change;
                        // Attribute changes from other senders always trigger. From a presentation
                        // state, only tags accepted by psqualifies do.
                        if (!presentation || DisplayShutterAspect.psqualifies(attribute.tag()))
                        {
                            owner.inspect();
                        }
                    } else if (presentation && change is lornevia.data.model.AspectStateChange)
                    {
                        lornevia.data.model.AspectStateChange aspect = (lornevia.data.model.AspectStateChange)change;
                        // This is the tag apply reads viewports from, so a change to it re-runs
                        // attach for the new viewport list.
                        if (aspect.tag() == 1074598147)
                        {
                            owner.inspect();
                        }
                    }
                }
            }

            public StateListener(DisplayShutterAspect owner)
            {
                this.owner = owner;
            }
        }

        public class Evaluator : java.lang.Runnable
        {
            private DisplayShutterAspect owner;

            public virtual void run()
            {
                // Runs on the postmaster. evaluate clears pending before any drawing.
                owner.evaluate();
            }

            public Evaluator(DisplayShutterAspect owner)
            {
                this.owner = owner;
            }
        }
    }
}

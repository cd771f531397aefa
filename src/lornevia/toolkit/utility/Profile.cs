/*
 * Keeps a list of (x, fx) points together with a shape policy and a boundary policy, and writes
 * them to a WriteBuffer. Points are added one at a time or replaced all at once, and read back as
 * an array or as single copies. The two policies are fixed at construction. pack sorts the stored
 * points by x, keeping append order among equal x, and then writes the policies, the count and the
 * pairs.
 */
using java.util;
namespace lornevia.toolkit.utility
{
    public class Profile
    {
        private readonly java.util.Vector points;
        private readonly ShapePolicy shape;
        private readonly BoundaryPolicy boundary;

        /// <summary>
        /// Initial Vector capacity when none is given. The vector still grows past it as points are
        /// appended.
        /// </summary>
        private const int defaultCapacity = 16;

        /// <summary>
        /// The constructor is private, so Constant and Ramp are the only instances.
        /// </summary>
        public sealed class ShapePolicy : Ordinal
        {
            public static readonly ShapePolicy Constant = new ShapePolicy("Constant", 0);
            public static readonly ShapePolicy Ramp = new ShapePolicy("Ramp", 1);

            private ShapePolicy(string name, int value)
                : base(name, value)
            {
            }
        }

        public sealed class BoundaryPolicy : Ordinal
        {
            public static readonly BoundaryPolicy Zero = new BoundaryPolicy("Zero", 0);
            public static readonly BoundaryPolicy Continuous = new BoundaryPolicy("Continuous", 1);

            private BoundaryPolicy(string name, int value)
                : base(name, value)
            {
            }
        }

        /// <summary>
        /// An immutable pair. Both fields are readonly, so instances can be shared between the list
        /// and callers.
        /// </summary>
        public sealed class Value
        {
            public readonly float x;
            public readonly float fx;

            public Value(float x, float fx)
            {
                this.x = x;
                this.fx = fx;
            }

            public Value(Value value)
                : this(value.x, value.fx)
            {
            }
        }

        /// <summary>
        /// Orders points by x and breaks ties by their position in a snapshot taken before sorting,
        /// so equal x keep their append order.
        /// </summary>
        private sealed class ValueComparator : Comparator
        {
            public java.util.Vector origPoints;
            
            public ValueComparator(java.util.Vector points)
            {
                // The snapshot is taken before sorting, because sorting reorders points in place.
                origPoints = (java.util.Vector)(points.MemberwiseClone());
            }

            /// <summary>
            /// Never returns 0. For points appended as (2,a), (1,b), (2,c), the sort gives (1,b),
            /// (2,a), (2,c), because (2,a) has the lower snapshot index.
            /// </summary>
            public int compare(object o1, object o2)
            {
                int result;
                if (((Value)o1).x < ((Value)o2).x)
                    result = -1;
                else if (((Value)o1).x > ((Value)o2).x)
                    result = 1;
                else if (origPoints.indexOf(o1) < origPoints.indexOf(o2))
                    result = -1;
                else
                    result = 1;
                
                return result;
            }
        }

        public Profile(ShapePolicy shape, BoundaryPolicy boundary, int capacity)
        {
            points = new java.util.Vector(capacity);
            this.shape = shape;
            this.boundary = boundary;
        }

        public Profile(ShapePolicy shape, BoundaryPolicy boundary)
            : this(shape, boundary, defaultCapacity)
        {
        }

        /// <summary>
        /// Uses the defaults Constant and Continuous.
        /// </summary>
        public Profile(int capacity)
            : this(ShapePolicy.Constant, BoundaryPolicy.Continuous, capacity)
        {
        }

        public Profile()
            : this(defaultCapacity)
        {
        }

        /// <summary>
        /// Adds to the end with no sorting, and returns this so calls can be chained.
        /// </summary>
        public virtual Profile append(float x, float fx)
        {
            points.addElement(new Value(x, fx));
            return this;
        }

        public virtual int getCount()
        {
            return points.size();
        }

        public virtual ShapePolicy getShape()
        {
            return shape;
        }

        public virtual BoundaryPolicy getBoundary()
        {
            return boundary;
        }

        /// <summary>
        /// Clears first, so the list ends up holding exactly the given elements, in array order. A
        /// null array throws at value.Length after the clear.
        /// </summary>
        public virtual void setElements(Value[] value)
        {
            points.removeAllElements();
            for (int i = 0; i < value.Length; i++)
            {
                points.addElement(value[i]);
            }
        }

        /// <summary>
        /// The array is new, but it holds the same Value instances as the list.
        /// </summary>
        public virtual Value[] getElements()
        {
            Value[] objArray = new Value[points.size()];
            points.copyInto(objArray);
            return objArray;
        }

        public virtual Value getElement(int index)
        {
            // Hands out a copy, though Value is immutable anyway.
            return new Value((Value)points.elementAt(index));
        }

        public virtual WriteBuffer pack(WriteBuffer message)
        {
            // Sorting changes the stored order of points, so later getElement calls see sorted
            // order.
            Collections.sort(points, new ValueComparator(points));
            // Layout is shape, boundary, count, then one x and fx float pair per point.
            message.putInt(shape.value);
            message.putInt(boundary.value);
            // The count is written before the pairs, so it equals the number of x and fx pairs
            // that follow.
            message.putInt(points.size());
            for (int i = 0; i < points.size(); i++)
            {
                Value point = (Value)points.elementAt(i);
                message.putFloat(point.x);
                message.putFloat(point.fx);
            }

            return message;
        }
    }
}

using System;
using java.awt.geom;

namespace lornevia.imaging {
    public class Dimension2DImpl {
        /// <summary>
        /// This is a mutable size held at double precision. setSize replaces both values at once.
        /// </summary>
        public class Double : Dimension2D {
            // Double.width and Double.height are declared double.
            private double width;
            private double height;

            /// <summary>
            /// Constructs a Dimension with a width of 0 and a height of 0.
            /// </summary>
            public Double()
                : this(0, 0) {
            }

            /// <summary>
            /// Constructs a Dimension whose width and height are the specified 
            /// double values. 
            /// </summary>
            public Double(double width, double height) {
                // Values are stored unchanged, with no range check, so negative or NaN sizes are
                // kept as given.
                this.width = width;
                this.height = height;
            }

            public override double getHeight() {
                return height;
            }

            public override double getWidth() {
                return width;
            }

            public override void setSize(double width, double height) {
                this.width = width;
                this.height = height;
            }

            public override int GetHashCode() {
                // Adding 0.0 maps -0.0 to 0.0, since the two compare equal.
                long bits = BitConverter.DoubleToInt64Bits(width + 0.0);
                bits = unchecked(bits * 31 + BitConverter.DoubleToInt64Bits(height + 0.0));
                return unchecked((int) bits ^ (int) (bits >> 32));
            }

            /// <summary>
            /// Determines whether this <code>Dimension2D</code> object is equal to
            /// the specified <code>Object</code>.
            /// <p>
            /// If <code>obj</code> is an instance of <code>Dimension2D</code>,
            /// then its width and height are compared to this object's width
            /// and height.  If they are the same, <code>true</code> is returned,
            /// otherwise <code>false</code> is returned.  If <code>obj</code> is not
            /// an instance of <code>Dimension2D</code>, the base comparison is used.
            /// </p>
            /// </summary>
            public override bool Equals(Object obj) {
                // Any Dimension2D with equal width and height compares equal, whatever its
                // precision. Values are compared as doubles, so a NaN size never equals itself.
                return obj is Dimension2D ? (getWidth() == ((Dimension2D) obj).getWidth() && getHeight() == ((Dimension2D) obj).getHeight()) : base.Equals(obj);
            }

            /// <summary>
            /// Returns a string representation of this <code>Dimension2D</code>
            /// object and its values.
            /// </summary>
            /// <returns>
            /// a string representation of this <code>Dimension2D</code> object.
            /// </returns>
            public override String ToString() {
                // The text prints the values widened to double, e.g. Dimension2D[2, 3.5].
                return "Dimension2D[" + getWidth() + ", " + getHeight() + "]";
            }
        }

        /// <summary>
        /// This is a mutable size held at float precision, and every setter narrows its input to
        /// float.
        /// </summary>
        public class Float : Dimension2D {
            // Float.width and Float.height are declared float.
            private float width;
            private float height;

            /// <summary>
            /// Constructs a Dimension with a width of 0 and a height of 0.
            /// </summary>
            public Float()
                : this(0, 0) {
            }

            /// <summary>
            /// Constructs a Dimension whose width and height are the specified 
            /// float values. 
            /// </summary>
            public Float(float width, float height) {
                this.width = width;
                this.height = height;
            }

            public override double getHeight() {
                return height;
            }

            public override double getWidth() {
                return width;
            }

            public override void setSize(double width, double height) {
                // Narrowing to float loses precision, so a value read back through getWidth or
                // getHeight may differ from the double that was set.
                this.width = (float) width;
                this.height = (float) height;
            }

            /// <summary>
            /// This hash uses float bits while Equals compares as doubles. It therefore stays
            /// consistent only among Float instances.
            /// </summary>
            public override int GetHashCode() {
                // The hash combines the raw float bits of width and height with multiplier 37 and
                // seed 17.
                int sum = 37 * 17 + java.lang.Float.floatToIntBits(width);
                return 37 * sum + java.lang.Float.floatToIntBits(height);
            }

            /// <summary>
            /// Determines whether this <code>Dimension2D</code> object is equal to
            /// the specified <code>Object</code>.
            /// <p>
            /// If <code>obj</code> is an instance of <code>Dimension2D</code>,
            /// then its width and height are compared to this object's width
            /// and height.  If they are the same, <code>true</code> is returned,
            /// otherwise <code>false</code> is returned.  If <code>obj</code> is not
            /// an instance of <code>Dimension2D</code>, the base comparison is used.
            /// </p>
            /// </summary>
            public override bool Equals(Object obj) {
                return obj is Dimension2D ? (getWidth() == ((Dimension2D) obj).getWidth() && getHeight() == ((Dimension2D) obj).getHeight()) : base.Equals(obj);
            }

            /// <summary>
            /// Returns a string representation of this <code>Dimension2D</code>
            /// object and its values.
            /// </summary>
            /// <returns>
            /// a string representation of this <code>Dimension2D</code> object.
            /// </returns>
            public override String ToString() {
                return "Dimension2D[" + getWidth() + ", " + getHeight() + "]";
            }
        }
    }
}

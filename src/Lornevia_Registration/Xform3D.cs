using System;

namespace Lornevia_Registration {
    /// <summary>
    /// A rigid transform between two slice stacks' coordinates: a point x maps to R (x - t), R a
    /// rotation (row-major) and t a translation in the source stack.
    /// </summary>
    public class Xform3D {
        private readonly double[] rotation;
        private readonly double[] translation;

        public Xform3D(double[] rotation, double[] translation) {
            this.rotation = (double[])rotation.Clone();
            this.translation = (double[])translation.Clone();
        }

        public virtual double[] GetTranslation() {
            return (double[])translation.Clone();
        }

        public virtual double[] GetRotationMatrix() {
            return (double[])rotation.Clone();
        }

        /// <summary>
        /// The rotation as angles in degrees about x, y and z, R = Rz * Ry * Rx.
        /// </summary>
        public virtual double[] GetRotationAngles() {
            double ay = -Math.Asin(Math.Max(-1.0, Math.Min(1.0, rotation[6])));
            double ax = Math.Atan2(rotation[7], rotation[8]);
            double az = Math.Atan2(rotation[3], rotation[0]);
            return new double[] { ax * 180.0 / Math.PI, ay * 180.0 / Math.PI, az * 180.0 / Math.PI };
        }
    }
}

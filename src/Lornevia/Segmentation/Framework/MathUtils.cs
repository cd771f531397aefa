using System;

namespace Lornevia.Segmentation.Framework
{
    /// <summary>
    /// Small numeric routines of the framework.
    /// </summary>
    public class MathUtils
    {
        /// <summary>
        /// Eigenvalues of the symmetric 3x3 matrix [[a11 a12 a13] [a12 a22 a23] [a13 a23 a33]], in ascending order
        /// (closed form through the trigonometric solution of the characteristic cubic).
        /// </summary>
        public static double[] Eigenvalues3x3(double a11, double a22, double a33, double a12, double a13, double a23)
        {
            double[] l = new double[3];
            double p1 = a12 * a12 + a13 * a13 + a23 * a23;
            if (p1 == 0)
            {
                // diagonal matrix
                l[0] = a11; l[1] = a22; l[2] = a33;
                Array.Sort(l);
                return l;
            }
            double q = (a11 + a22 + a33) / 3;
            double p2 = (a11 - q) * (a11 - q) + (a22 - q) * (a22 - q) + (a33 - q) * (a33 - q) + 2 * p1;
            double p = Math.Sqrt(p2 / 6);
            // B = (A - qI) / p; r = det(B) / 2
            double b11 = (a11 - q) / p, b22 = (a22 - q) / p, b33 = (a33 - q) / p;
            double b12 = a12 / p, b13 = a13 / p, b23 = a23 / p;
            double r = (b11 * (b22 * b33 - b23 * b23) - b12 * (b12 * b33 - b23 * b13) + b13 * (b12 * b23 - b22 * b13)) / 2;
            double phi;
            if (r <= -1)
                phi = Math.PI / 3;
            else if (r >= 1)
                phi = 0;
            else
                phi = Math.Acos(r) / 3;
            l[2] = q + 2 * p * Math.Cos(phi);
            l[0] = q + 2 * p * Math.Cos(phi + 2 * Math.PI / 3);
            l[1] = 3 * q - l[0] - l[2];
            return l;
        }
    }
}

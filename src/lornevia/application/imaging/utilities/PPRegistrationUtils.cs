/*
 * Estimates a 3D similarity transform (scale, rotation, translation) that maps one set of paired
 * points onto another, and scores the fit. calculateTransformSvd drives the work: meanPoint gives
 * the centroids, centroid distances give the scale, and a cross-covariance matrix is factorised by
 * svdCompute. rotationMatrix turns the factors into a rotation, and determinant is used to correct
 * a reflection. calculateRmsErrors then maps points through transformPoint and measures them with
 * dist3D. sign and pythag support the Jacobi rotations. The helpers write into Vector and Matrix
 * objects supplied by the caller, and most return early with a sentinel when an object argument is
 * null.
 */
namespace lornevia.application.imaging.utilities {
    using System;
    using lornevia.application.core.interfaces;
    using lornevia.toolkit.utility;
    public partial class PPRegistrationUtils {
        public PPRegistrationUtils() {
        }
        
        /// <summary>
        /// Absolute tolerance for double_equals; at 1e-30 it only treats practically identical
        /// values as equal, so it guards against an exact zero rather than giving a relative
        /// comparison.
        /// </summary>
        public const System.Double EPSILON = 1e-30;
        public const System.Boolean OUTPUT_RESULTS = true;
        public const System.String FILE_RESULTS = "PPReg_Results.output.txt";
        public const System.Boolean VALIDATE_SVD = false;
        public const System.String FILE_SVD_CHECK = "SVD_Check.output.txt";
        public const System.Boolean OVERWRITE_POINTS = false;
        public const System.String FILE_TEST_POINTS = "PPReg_Points.input.txt";
        private static lornevia.application.core.interfaces.Logger logger;
        
        /// <summary>
        /// True when the two values differ by at most EPSILON; svdCompute uses it to skip a
        /// rotation whose off-diagonal term is effectively zero.
        /// </summary>
        public static bool double_equals(double fl1, double fl2) {
            return Math.Abs(fl1 - fl2) <= EPSILON;
        }
        
        /// <summary>
        /// Returns |a| carrying the sign of b, with b = 0 counted as positive; e.g. sign(1.0, -3) =
        /// -1.0. svdCompute uses it to pick the rotation direction.
        /// </summary>
        public static double sign(double a, double b) {
            return b >= 0.0 ? (double)((Math.Abs(a))) : -(double)((Math.Abs(a)));
        }
        
        /// <summary>
        /// Computes sqrt(a² + b²) by factoring out the larger magnitude so the squares cannot
        /// overflow; e.g. a = 3, b = 4 takes the second branch with r = 0.75 and returns
        /// 4·sqrt(1.5625) = 5.
        /// </summary>
        public static double pythag(double a, double b) {
            double absa = (double)(Math.Abs(a));
            double absb = (double)(Math.Abs(b));
            if (absa > absb) {
                double r = (System.Double)absb / absa;
                return (double)(absa * Math.Sqrt(1.0 + r * r));
            }
            else if (absb != 0) {
                double r = (System.Double)absa / absb;
                return (double)(absb * Math.Sqrt(1.0 + r * r));
            }
            else {
                // Both inputs are zero, where either division would be 0/0.
                return 0.0;
            }
        }
        /// <summary>
        /// Euclidean distance between the two points; -1 signals a null point, and in
        /// calculateTransformSvd a -1 from the align side fails the d &gt; 0.0001 test.
        /// </summary>
        public static double dist3D(lornevia.toolkit.utility.Vector point1, lornevia.toolkit.utility.Vector point2) {
            return (point1 != null && point2 != null) ? point1.subtract(point2).magnitude() : -1.0;
        }
        
        /// <summary>
        /// Writes scale·rotmat·origPoint + tran into transformedPoint; any null argument leaves
        /// transformedPoint untouched. Each component is written as soon as its row is summed, so
        /// passing the same Vector as both points would feed new components into later rows.
        /// </summary>
        public static void transformPoint(lornevia.toolkit.utility.Vector origPoint, lornevia.toolkit.utility.Vector transformedPoint, System.Double scale, lornevia.toolkit.utility.Vector tran, lornevia.toolkit.utility.Matrix rotmat) {
            if (origPoint == null || transformedPoint == null || rotmat == null || tran == null) {
                return;
            }
            {
                for (int i = 0; i < 3; i++) {
                    System.Double tmp = 0.0;
                    for (int j = 0; j < 3; j++) {
                        tmp += (System.Double)(rotmat.get(i, j)) * (System.Double)(origPoint.get(j));
                    }
                    transformedPoint.set(i, scale * tmp + tran.get(i));
                }
            }
        }
        
        /// <summary>
        /// Determinant of the 3×3 matrix by the rule of Sarrus, three forward diagonal products
        /// minus three backward ones; a null matrix gives 0. calculateTransformSvd uses its sign to
        /// detect a reflection.
        /// </summary>
        public static double determinant(lornevia.toolkit.utility.Matrix matrix) {
            if (matrix == null) {
                return 0.0;
            }
            double[][] mlist = lornevia.toolkit.utility.Matrix.toArray(matrix);
            return (double)((((mlist[0][0] * mlist[1][1] * mlist[2][2]) + (mlist[0][1] * mlist[1][2] * mlist[2][0]) + (mlist[0][2] * mlist[1][0] * mlist[2][1]))) - (((mlist[0][2] * mlist[1][1] * mlist[2][0]) + (mlist[0][0] * mlist[1][2] * mlist[2][1]) + (mlist[0][1] * mlist[1][0] * mlist[2][2]))));
        }
        
        /// <summary>
        /// Averages x, y and z over all points except the one at excludeIndex, writing into
        /// meanpoint; -1 excludes nothing. E.g. x values 0, 2, 4 with excludeIndex 1 give (0 + 4) /
        /// 2 = 2. Returns false only when points or meanpoint is null; null entries are not
        /// checked.
        /// </summary>
        public static bool meanPoint(lornevia.toolkit.utility.Vector[] points, int excludeIndex, lornevia.toolkit.utility.Vector meanpoint) {
            if (points == null || meanpoint == null) {
                return false;
            }
            System.Int32 num = points.Length;
            {
                for (int i = 0; i < 3; i++) {
                    meanpoint.set(i, 0);
                    for (int j = 0; j < num; j++) {
                        if (j != excludeIndex) {
                            meanpoint.set(i, meanpoint.get(i) + points[j].get(i));
                        }
                    }
                    if (excludeIndex == -1) {
                        meanpoint.set(i, meanpoint.get(i) / num);
                    }
                    else {
                        meanpoint.set(i, meanpoint.get(i) / (num - 1));
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Singular value decomposition of a 3×3 matrix, a = U·diag(w)·Vᵀ, by one-sided Jacobi
        /// rotations: the columns of a copy of a are rotated pairwise until orthogonal, the same
        /// rotations build V, the column lengths are the singular values and the normalised
        /// columns U (a null column is completed as the cross product of the other two).
        /// </summary>
        public static bool svdCompute(lornevia.toolkit.utility.Matrix a, lornevia.toolkit.utility.Matrix u, lornevia.toolkit.utility.Vector w, lornevia.toolkit.utility.Matrix v) {
            if (a == null || u == null || w == null || v == null) {
                return false;
            }
            // b is the working copy of a whose columns get orthogonalised; r starts as the
            // identity and collects the rotations, so a·r = b holds after every step.
            double[,] b = new double[3, 3];
            double[,] r = new double[3, 3];
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    b[i, j] = a.get(i, j);
                    r[i, j] = i == j ? 1.0 : 0.0;
                }
            }
            // At most 60 sweeps over the three column pairs; a sweep that rotates nothing means
            // every pair is already orthogonal, which ends the loop early.
            for (int sweep = 0; sweep < 60; sweep++) {
                bool rotated = false;
                for (int p = 0; p < 2; p++) {
                    for (int q = p + 1; q < 3; q++) {
                        // alpha and beta are the squared lengths of columns p and q, gamma their
                        // dot product.
                        double alpha = 0.0, beta = 0.0, gamma = 0.0;
                        for (int i = 0; i < 3; i++) {
                            alpha += b[i, p] * b[i, p];
                            beta += b[i, q] * b[i, q];
                            gamma += b[i, p] * b[i, q];
                        }
                        // A pair whose dot product is negligible next to the column lengths, or
                        // within EPSILON of zero, is already orthogonal enough and is left alone.
                        if (Math.Abs(gamma) <= 1e-15 * Math.Sqrt(alpha * beta) || double_equals(gamma, 0.0)) {
                            continue;
                        }
                        rotated = true;
                        // t is the smaller root of t² + 2ζt − 1 = 0, the tangent of the rotation
                        // that makes columns p and q orthogonal; c and s are its cosine and sine,
                        // and the smaller root keeps the angle at most 45°.
                        double zeta = (beta - alpha) / (2.0 * gamma);
                        double t = sign(1.0, zeta) / (Math.Abs(zeta) + pythag(1.0, zeta));
                        double c = 1.0 / pythag(1.0, t);
                        double s = c * t;
                        // The same rotation is applied to columns p and q of both b and r, keeping
                        // a·r = b.
                        for (int i = 0; i < 3; i++) {
                            double bp = b[i, p], bq = b[i, q];
                            b[i, p] = c * bp - s * bq;
                            b[i, q] = s * bp + c * bq;
                            double rp = r[i, p], rq = r[i, q];
                            r[i, p] = c * rp - s * rq;
                            r[i, q] = s * rp + c * rq;
                        }
                    }
                }
                if (!rotated) {
                    break;
                }
            }
            bool[] empty = new bool[3];
            for (int j = 0; j < 3; j++) {
                // Column j's length is its singular value; the values stay unsorted and are never
                // negative. A column shorter than 1e-12 counts as null and its U column is zeroed
                // for now.
                double norm = pythag(pythag(b[0, j], b[1, j]), b[2, j]);
                w.set(j, norm);
                empty[j] = norm < 1e-12;
                for (int i = 0; i < 3; i++) {
                    u.set(i, j, empty[j] ? 0.0 : b[i, j] / norm);
                    // V is r itself, orthogonal as a product of rotations.
                    v.set(i, j, r[i, j]);
                }
            }
            // Null columns are filled so U stays orthogonal: with k = j+1 and l = j+2 (mod 3),
            // column j becomes column k × column l, keeping the three columns right-handed in
            // cyclic order.
            for (int j = 0; j < 3; j++) {
                if (empty[j]) {
                    // The other two columns are orthonormal (or also empty, then any unit axes do).
                    int k = (j + 1) % 3, l = (j + 2) % 3;
                    // With another null column, column j, zeroed above, becomes the unit axis e_j.
                    if (empty[k] || empty[l]) {
                        u.set(j, j, 1.0);
                        continue;
                    }
                    u.set(0, j, u.get(1, k) * u.get(2, l) - u.get(2, k) * u.get(1, l));
                    u.set(1, j, u.get(2, k) * u.get(0, l) - u.get(0, k) * u.get(2, l));
                    u.set(2, j, u.get(0, k) * u.get(1, l) - u.get(1, k) * u.get(0, l));
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each align point by scale·R·p + tran and adds its distance to the matching ref point
        /// to errors (as java.lang.Double); returns the root mean square of those distances, or -1
        /// when there is no pair. Pairs with a missing point are skipped.
        /// </summary>
        public static double calculateRmsErrors(lornevia.toolkit.utility.Vector[] alignPoints, lornevia.toolkit.utility.Vector[] refPoints, java.util.List errors, double scale, lornevia.toolkit.utility.Vector tran, lornevia.toolkit.utility.Matrix rotmat) {
            if (alignPoints == null || refPoints == null || errors == null) {
                return -1.0;
            }
            double sum = 0.0;
            int count = 0;
            // Pairs are matched by index up to the shorter array, and errors is appended to, not
            // cleared. A null tran or rotmat makes transformPoint leave mapped at the origin.
            for (int i = 0; i < alignPoints.Length && i < refPoints.Length; i++) {
                if (alignPoints[i] == null || refPoints[i] == null) {
                    continue;
                }
                lornevia.toolkit.utility.Vector mapped = new lornevia.toolkit.utility.Vector(0, 0, 0);
                transformPoint(alignPoints[i], mapped, scale, tran, rotmat);
                double d = dist3D(mapped, refPoints[i]);
                errors.add(new java.lang.Double(d));
                sum += d * d;
                count++;
            }
            // E.g. distances 3 and 4 give sqrt((9 + 16) / 2) ≈ 3.54.
            return count == 0 ? -1.0 : Math.Sqrt(sum / count);
        }

        /// <summary>
        /// Builds R = V·Uᵀ, entry (i, j) being row i of V dotted with row j of U; with H =
        /// U·diag·Vᵀ the cross-covariance of align against ref points, this is the rotation that
        /// best maps align onto ref.
        /// </summary>
        public static bool rotationMatrix(lornevia.toolkit.utility.Matrix U, lornevia.toolkit.utility.Matrix V, lornevia.toolkit.utility.Matrix rotmatrix) {
            if (U == null || V == null || rotmatrix == null) {
                return false;
            }
            {
                for (int i = 0; i < 3; i++) {
                    for (int j = 0; j < 3; j++) {
                        rotmatrix.set(i, j, V.get(i, 0) * U.get(j, 0) + V.get(i, 1) * U.get(j, 1) + V.get(i, 2) * U.get(j, 2));
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Fits ref ≈ scale·rotmat·align + tran from paired points, skipping the pair at
        /// excludeIndex (-1 for none). Writes rotmat and tran and returns the scale, or -1 on null
        /// input. A positive known_scale replaces the estimated scale and shifts tran.
        /// </summary>
        public static double calculateTransformSvd(lornevia.toolkit.utility.Vector[] refPoints, lornevia.toolkit.utility.Vector[] alignPoints, int excludeIndex, lornevia.toolkit.utility.Vector tran, lornevia.toolkit.utility.Matrix rotmat, double known_scale) {
            System.Double scale = 0.0;
            System.Double d;
            if (refPoints == null || alignPoints == null || tran == null || rotmat == null) {
                if (logger != null) {
                    logger.error((object)(("calculateTransformSvd: bad input data")));
                }
                return -1;
            }
            // Only the first min(ref length, align length) pairs enter the sums below.
            System.Int32 n = refPoints.Length;
            if (n > alignPoints.Length) {
                n = alignPoints.Length;
            }
            System.Double temp;
            lornevia.toolkit.utility.Vector alignCom = new lornevia.toolkit.utility.Vector(0, 0, 0);
            lornevia.toolkit.utility.Vector refCom = new lornevia.toolkit.utility.Vector(0, 0, 0);
            lornevia.toolkit.utility.Matrix U = new lornevia.toolkit.utility.Matrix();
            lornevia.toolkit.utility.Matrix V = new lornevia.toolkit.utility.Matrix();
            lornevia.toolkit.utility.Matrix H = new lornevia.toolkit.utility.Matrix();
            lornevia.toolkit.utility.Vector D = new lornevia.toolkit.utility.Vector(0, 0, 0);
            meanPoint(alignPoints, excludeIndex, alignCom);
            meanPoint(refPoints, excludeIndex, refCom);
            System.Int32 count = 0;
            {
                // Scale is the mean ratio of each ref point's distance from its centroid to the
                // align point's distance from its own. Align points within 0.0001 of their
                // centroid are skipped to avoid near-zero division. E.g. align distances 1 and 2
                // against ref distances 2 and 4 give ratios 2 and 2, so scale is 2. With no usable
                // point, scale is 1.
                for (int i = 0; i < n; i++) {
                    if (i != excludeIndex) {
                        d = dist3D(alignPoints[i], alignCom);
                        if (d > 0.0001) {
                            count++;
                            scale += dist3D(refPoints[i], refCom) / d;
                        }
                    }
                }
            }
            if (count != 0) {
                scale /= count;
            }
            else {
                scale = 1;
            }
            {
                // Cross-covariance H(i, j) = Σ (align_k,i − alignCom_i)(ref_k,j − refCom_j) over
                // the included pairs.
                for (int i = 0; i < 3; i++) {
                    for (int j = 0; j < 3; j++) {
                        temp = 0.0;
                        for (int k = 0; k < n; k++) {
                            if (k != excludeIndex) {
                                temp += ((double)(alignPoints[k].get(i)) - (double)(alignCom.get(i))) * ((double)(refPoints[k].get(j)) - refCom.get(j));
                            }
                        }
                        H.set(i, j, temp);
                    }
                }
            }
            svdCompute(H, U, D, V);
            rotationMatrix(U, V, rotmat);
            // A negative determinant means R is a reflection. Negating the V column of the
            // smallest singular value and rebuilding R turns it into the nearest proper rotation.
            if (determinant(rotmat) < 0.00) {
                double[] smallestVals = { Math.Abs(D.get(0)), Math.Abs(D.get(1)), Math.Abs(D.get(2)) };
                System.Int32 col = 0;
                double minval = Math.Abs(smallestVals[col]);
                for (int i = 1; i < 3; i++) {
                    if (Math.Abs(smallestVals[i]) < minval) {
                        col = i;
                        minval = D.get(i);
                    }
                }
                {
                    for (int i = 0; i < 3; i++) {
                        V.set(i, col, -V.get(i, col));
                    }
                }
                rotationMatrix(U, V, rotmat);
            }
            {
                // tran = refCom − scale·R·alignCom, so the align centroid lands exactly on the ref
                // centroid.
                for (int i = 0; i < 3; i++) {
                    temp = 0.0;
                    for (int j = 0; j < 3; j++) {
                        temp += rotmat.get(i, j) * alignCom.get(j);
                    }
                    tran.set(i, (double)(refCom.get(i)) - scale * temp);
                }
            }
            // A known scale overrides the estimate: tran is shifted by the ref centre, recomputed
            // over the first n included points, times (known_scale − scale), and known_scale is
            // returned.
            if (known_scale > 0.0) {
                System.Double refComX = 0.0;
                System.Double refComY = 0.0;
                System.Double refComZ = 0.0;
                System.Int32 realnum = 0;
                {
                    for (int i = 0; i < n; i++) {
                        if (i != excludeIndex) {
                            refComX += refPoints[i].get(0);
                            refComY += refPoints[i].get(1);
                            refComZ += refPoints[i].get(2);
                            realnum++;
                        }
                    }
                }
                System.Double refCenterX = refComX / realnum;
                System.Double refCenterY = refComY / realnum;
                System.Double refCenterZ = refComZ / realnum;
                System.Double diffScale = known_scale - scale;
                tran.set(0, tran.get(0) + refCenterX * diffScale);
                tran.set(1, tran.get(1) + refCenterY * diffScale);
                tran.set(2, tran.get(2) + refCenterZ * diffScale);
                scale = known_scale;
            }
            return scale;
        }
    }
}

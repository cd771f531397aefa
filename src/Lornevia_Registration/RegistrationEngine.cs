/*
 * Rigidly aligns one volume to another and reports the result. Run reduces each stack to a Grid,
 * then picks a start either from the paired features through fitFeatures or from the two centres
 * of mass. It hands that start to refine, which searches around it, with evaluate scoring each
 * candidate over Samples drawn from the reference grid. The transform found is kept in rotation
 * and translation, which start as the identity and which the getters read afterwards, so features
 * must be set before Run. metric, overlap, evaluations and featureRms are left from the last Run,
 * and matrices are nine-element row-major arrays throughout.
 */
using System;

namespace Lornevia_Registration {
    /// <summary>
    /// Rigid registration of a homologous volume onto a reference volume. Feature guided, it is
    /// the best fit of the paired features. Fully automatic, it starts from the alignment of the
    /// two volumes' centres of mass and maximises the normalized mutual information of the
    /// volumes by searching rotation about the reference centre and translation with shrinking
    /// steps. The result maps homologous to reference stack coordinates as x -> R (x - t).
    /// </summary>
    public class RegistrationEngine {
        /// <summary>
        /// Histogram bins per volume, so the joint histogram has 32 × 32 cells.
        /// </summary>
        private const int Bins = 32;
        /// <summary>
        /// Cap on the number of reference cells the metric is computed over; Samples thins the
        /// cells to at most this many.
        /// </summary>
        private const int MaxSamples = 32768;
        /// <summary>
        /// A 512-pixel-wide stack gets blocks of ceil(512 / 96) = 6 pixels, and so 86 grid cells
        /// across.
        /// </summary>
        private const int MaxInPlane = 96;
        /// <summary>
        /// Slices are thinned to at most this many by taking every sz-th slice, not by averaging.
        /// </summary>
        private const int MaxSlices = 128;
        /// <summary>
        /// Checked before each level and each pass of the pattern search, so a pass in progress can
        /// run past it by up to twelve evaluations.
        /// </summary>
        private const int MaxEvaluations = 1500;
        /// <summary>
        /// The starting steps, 4° and four grid spacings, halve at each level: 4, 2, 1, 0.5 and
        /// 0.25.
        /// </summary>
        private const int Levels = 5;

        private bool smartInputSelection;
        private string schedule;
        private string configuration;
        private float[] referenceFeatures = new float[0];
        private float[] homologousFeatures = new float[0];
        /// <summary>
        /// Row-major; together with translation it is the result in the form x -&gt; R (x - t).
        /// </summary>
        private double[] rotation = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        private double[] translation = new double[3];

        /// <summary>
        /// Set by the last Run: the final metric value, the number of samples that overlapped in
        /// the last evaluation, the count of evaluate calls including the final one, and the RMS
        /// feature distance.
        /// </summary>
        internal double metric;
        internal int overlap;
        internal int evaluations;
        internal double featureRms;

        /// <summary> With smart input selection only the reference's foreground (above its mean) is sampled.</summary>
        public virtual void SetAutoSmartInputSelection(bool on) {
            smartInputSelection = on;
        }

        public virtual void SetSchedule(string path) {
            schedule = path;
        }

        public virtual void Configure(string path) {
            configuration = path;
        }

        /// <summary> The reference features, x, y and z of each in the reference stack's coordinates.</summary>
        public virtual void SetReferenceFeatures(float[] features, int count) {
            // count triples are copied, so features must hold at least 3·count values; pairing
            // with the other list is by index.
            referenceFeatures = new float[count * 3];
            Array.Copy(features, referenceFeatures, count * 3);
        }

        /// <summary> The homologous features, paired with the reference features by order.</summary>
        public virtual void SetHomologousFeatures(float[] features, int count) {
            homologousFeatures = new float[count * 3];
            Array.Copy(features, homologousFeatures, count * 3);
        }

        public virtual void Run(SliceStack reference, SliceStack homologous, RegistrationGuidanceMode mode, string report) {
            // Both stacks are reduced first; features and the result stay in stack coordinates,
            // because the grid cells carry the stack's own coordinates.
            Grid refGrid = new Grid(reference);
            Grid homGrid = new Grid(homologous);
            // Surplus features in the longer list are ignored.
            int pairs = Math.Min(referenceFeatures.Length, homologousFeatures.Length) / 3;
            // The feature fit is used only in FeatureGuided mode with at least one pair; otherwise
            // the centre-of-mass start is used.
            bool guided = mode == RegistrationGuidanceMode.FeatureGuided && pairs > 0;
            double[] r;
            double[] t;
            if (guided) {
                fitFeatures(pairs, out r, out t);
            } else {
                double[] cr = refGrid.centreOfMass();
                double[] ch = homGrid.centreOfMass();
                r = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
                // With R the identity, x -> x - t must carry the homologous centre onto the
                // reference centre: a reference centre of (0, 0, 0) and a homologous one of (5, 0,
                // 0) give t = (5, 0, 0).
                t = new double[] { ch[0] - cr[0], ch[1] - cr[1], ch[2] - cr[2] };
            }
            refine(refGrid, homGrid, r, t, guided);
            // Taken after refine, so it measures the final transform; refine leaves a guided start
            // unchanged, so in that case it is the fit's own error.
            featureRms = pairs > 0 ? rmsError(pairs) : 0.0;
        }

        public virtual Xform3D GetFinalTranformationMatrix(TransformMode mode) {
            // The stored form maps homologous to reference coordinates; any other mode gets its
            // inverse.
            if (mode == TransformMode.HOMOLOGOUS_TO_REFERENCE) {
                return new Xform3D(rotation, translation);
            }
            // x_hom = R^T x_ref + t = R^T (x_ref - (-R t))
            double[] rt = transpose(rotation);
            double[] rtr = multiply(rotation, translation);
            return new Xform3D(rt, new double[] { -rtr[0], -rtr[1], -rtr[2] });
        }

        public virtual object GetMetricProperties() {
            return new ObjectProperties(this);
        }

        /// <summary>
        /// Where the reference features lie in the homologous stack under the result (the
        /// homologous features themselves when there are no reference features).
        /// </summary>
        public virtual float[] GetFinalHomologousFeatures() {
            // Returns a copy, so callers cannot change the stored features.
            if (referenceFeatures.Length == 0) {
                return (float[])homologousFeatures.Clone();
            }
            double[] rt = transpose(rotation);
            float[] result = new float[referenceFeatures.Length];
            for (int i = 0; i < referenceFeatures.Length; i += 3) {
                // x_hom = R^T x_ref + t, the inverse of the stored mapping, applied to each
                // reference feature.
                double[] p = multiply(rt, new double[] { referenceFeatures[i], referenceFeatures[i + 1], referenceFeatures[i + 2] });
                result[i] = (float)(p[0] + translation[0]);
                result[i + 1] = (float)(p[1] + translation[1]);
                result[i + 2] = (float)(p[2] + translation[2]);
            }
            return result;
        }

        /// <summary>
        /// The rigid fit of the feature pairs (Horn's quaternion method): reference ~ R h + c, so
        /// t = -R^T c. One or two pairs give a translation only.
        /// </summary>
        private void fitFeatures(int pairs, out double[] r, out double[] t) {
            // pm and qm are the centroids of the reference and homologous features.
            double[] pm = new double[3];
            double[] qm = new double[3];
            for (int n = 0; n < pairs; n++) {
                for (int a = 0; a < 3; a++) {
                    pm[a] += referenceFeatures[n * 3 + a] / (double)pairs;
                    qm[a] += homologousFeatures[n * 3 + a] / (double)pairs;
                }
            }
            r = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            if (pairs >= 3) {
                // s is the cross-covariance of the centred homologous features (rows) and
                // reference features (columns); its entries fill the symmetric 4×4 matrix below.
                double[,] s = new double[3, 3];
                for (int n = 0; n < pairs; n++) {
                    for (int a = 0; a < 3; a++) {
                        for (int b = 0; b < 3; b++) {
                            s[a, b] += (homologousFeatures[n * 3 + a] - qm[a]) * (referenceFeatures[n * 3 + b] - pm[b]);
                        }
                    }
                }
                double[,] nm = {
                    { s[0, 0] + s[1, 1] + s[2, 2], s[1, 2] - s[2, 1], s[2, 0] - s[0, 2], s[0, 1] - s[1, 0] },
                    { s[1, 2] - s[2, 1], s[0, 0] - s[1, 1] - s[2, 2], s[0, 1] + s[1, 0], s[2, 0] + s[0, 2] },
                    { s[2, 0] - s[0, 2], s[0, 1] + s[1, 0], -s[0, 0] + s[1, 1] - s[2, 2], s[1, 2] + s[2, 1] },
                    { s[0, 1] - s[1, 0], s[2, 0] + s[0, 2], s[1, 2] + s[2, 1], -s[0, 0] - s[1, 1] + s[2, 2] } };
                // The quaternion (w, x, y, z) of the rotation that best takes the centred
                // homologous features onto the centred reference ones.
                double[] q = largestEigenvector(nm);
                double w = q[0], x = q[1], y = q[2], z = q[3];
                // The standard conversion from a unit quaternion to a rotation matrix, written
                // row-major.
                r = new double[] {
                    w * w + x * x - y * y - z * z, 2 * (x * y - w * z), 2 * (x * z + w * y),
                    2 * (x * y + w * z), w * w - x * x + y * y - z * z, 2 * (y * z - w * x),
                    2 * (x * z - w * y), 2 * (y * z + w * x), w * w - x * x - y * y + z * z };
            }
            double[] rq = multiply(r, qm);
            // c is the offset that makes the centroids match after rotating.
            double[] c = { pm[0] - rq[0], pm[1] - rq[1], pm[2] - rq[2] };
            double[] rtc = multiply(transpose(r), c);
            // With t = -R^T c, the stored form gives R (x - t) = R x + c. One pair at reference
            // (10, 0, 0) and homologous (12, 0, 0) gives R = identity, c = (-2, 0, 0) and t = (2,
            // 0, 0).
            t = new double[] { -rtc[0], -rtc[1], -rtc[2] };
        }

        private double rmsError(int pairs) {
            double sum = 0.0;
            for (int n = 0; n < pairs; n++) {
                double[] d = {
                    homologousFeatures[n * 3] - translation[0],
                    homologousFeatures[n * 3 + 1] - translation[1],
                    homologousFeatures[n * 3 + 2] - translation[2] };
                // Each homologous feature is mapped by the stored R (x - t) and compared with its
                // reference partner.
                double[] p = multiply(rotation, d);
                for (int a = 0; a < 3; a++) {
                    double e = p[a] - referenceFeatures[n * 3 + a];
                    sum += e * e;
                }
            }
            // Root of the mean squared distance per pair: a single pair off by (3, 4, 0) gives 5.
            return Math.Sqrt(sum / pairs);
        }

        /// <summary>
        /// Pattern search over three angles about the reference centre and three shifts, from the
        /// start R0, t0 (x_hom = A x_ref + b with A = R^T, b = t); each level halves the steps.
        /// A feature guided start is kept as it is, with its metric.
        /// </summary>
        private void refine(Grid refGrid, Grid homGrid, double[] r0, double[] t0, bool guided) {
            // The samples and their bins stay fixed for the whole search, so only the homologous
            // side changes between evaluations.
            Samples samples = new Samples(refGrid, smartInputSelection);
            // The search works in the inverse direction, reference to homologous, so that each
            // reference sample can be looked up in the homologous grid.
            double[] a0 = transpose(r0);
            // Rotations are about the reference centre of mass, so an angle step does not swing
            // the volume around the stack origin.
            double[] centre = refGrid.centreOfMass();
            // p holds three angles in degrees and three shifts in stack units; all start at zero,
            // which is the start transform itself.
            double[] p = new double[6];
            double spacing = refGrid.meanSpacing();
            double stepAngle = 4.0;
            // For a mean spacing of 2 the shifts start at 8 and end at 0.5.
            double stepShift = 4.0 * spacing;
            evaluations = 0;
            double best = evaluate(samples, homGrid, a0, t0, centre, p);
            // In a guided run no level runs, so the start is kept.
            for (int level = 0; level < Levels && !guided && evaluations < MaxEvaluations; level++) {
                bool improved = true;
                while (improved && evaluations < MaxEvaluations) {
                    improved = false;
                    // For each parameter, +step is tried and then -step. The first gain above 1e-6
                    // is kept and the search moves to the next parameter; otherwise the parameter
                    // is restored. Passes repeat until one finds no gain.
                    for (int k = 0; k < 6; k++) {
                        double step = k < 3 ? stepAngle : stepShift;
                        for (int sign = -1; sign <= 1; sign += 2) {
                            double old = p[k];
                            p[k] = old + sign * step;
                            double value = evaluate(samples, homGrid, a0, t0, centre, p);
                            if (value > best + 1e-6) {
                                best = value;
                                improved = true;
                                break;
                            }
                            p[k] = old;
                        }
                    }
                }
                stepAngle /= 2.0;
                stepShift /= 2.0;
            }
            double[] a;
            double[] b;
            compose(a0, t0, centre, p, out a, out b);
            // From x_hom = A x_ref + b it follows that x_ref = A^T (x_hom - b), so R = A^T and t =
            // b.
            rotation = transpose(a);
            translation = b;
            // A fresh evaluation, so that metric and overlap describe the final transform.
            metric = evaluate(samples, homGrid, a0, t0, centre, p);
        }

        /// <summary> A = A0 D, b = A0 (c - D c) + b0 + s, D the rotation of the angles (degrees) p[0..2], s = p[3..5].</summary>
        private static void compose(double[] a0, double[] b0, double[] c, double[] p, out double[] a, out double[] b) {
            // The maps apply as x -> D (x - c) + c, a rotation about c, then the start transform,
            // then the shift in homologous coordinates; with all of p zero the result is the start
            // itself.
            double[] d = angles(p[0], p[1], p[2]);
            a = multiply(a0, d);
            double[] dc = multiply(d, c);
            double[] m = multiply(a0, new double[] { c[0] - dc[0], c[1] - dc[1], c[2] - dc[2] });
            b = new double[] { m[0] + b0[0] + p[3], m[1] + b0[1] + p[4], m[2] + b0[2] + p[5] };
        }

        /// <summary>
        /// Normalized mutual information (H(R) + H(H)) / H(R, H) of the samples and the homologous values under the transform;
        /// a single joint bin (H(R, H) = 0: each value matches one value, as a perfect match of a two-valued image) scores the most, 2.
        /// </summary>
        private double evaluate(Samples samples, Grid homGrid, double[] a0, double[] b0, double[] c, double[] p) {
            evaluations++;
            double[] a;
            double[] b;
            compose(a0, b0, c, p, out a, out b);
            int[] joint = new int[Bins * Bins];
            int count = 0;
            for (int n = 0; n < samples.count; n++) {
                double x = samples.x[n], y = samples.y[n], z = samples.z[n];
                // Each sample's reference position is mapped into homologous coordinates by A and
                // b.
                double v = homGrid.sample(
                    a[0] * x + a[1] * y + a[2] * z + b[0],
                    a[3] * x + a[4] * y + a[5] * z + b[1],
                    a[6] * x + a[7] * y + a[8] * z + b[2]);
                // Samples that fall outside the homologous grid, or on a missing value, are left
                // out of the histogram.
                if (double.IsNaN(v)) {
                    continue;
                }
                // Rows are reference bins and columns homologous bins, each binned over its own
                // grid's value range.
                joint[samples.bin[n] * Bins + homGrid.bin(v)]++;
                count++;
            }
            overlap = count;
            // Too little overlap scores 0, so a move that pushes the volumes mostly apart is never
            // preferred; with 32768 samples at least 1638 must overlap.
            if (count < Math.Max(64, samples.count / 20)) {
                return 0.0;
            }
            // The marginals are summed from the joint histogram, so they cover the same
            // overlapping samples.
            double[] pr = new double[Bins];
            double[] ph = new double[Bins];
            double hj = 0.0;
            for (int i = 0; i < Bins; i++) {
                for (int j = 0; j < Bins; j++) {
                    int n = joint[i * Bins + j];
                    if (n > 0) {
                        double q = n / (double)count;
                        // Natural logarithms; the base cancels in the ratio.
                        hj -= q * Math.Log(q);
                        pr[i] += q;
                        ph[j] += q;
                    }
                }
            }
            double hr = 0.0, hh = 0.0;
            for (int i = 0; i < Bins; i++) {
                if (pr[i] > 0) hr -= pr[i] * Math.Log(pr[i]);
                if (ph[i] > 0) hh -= ph[i] * Math.Log(ph[i]);
            }
            // Otherwise the ratio is at least 1, reached when the two sides are independent.
            return hj > 0.0 ? (hr + hh) / hj : 2.0;
        }

        private static double[] angles(double ax, double ay, double az) {
            // The angles are in degrees.
            double cx = Math.Cos(ax * Math.PI / 180.0), sx = Math.Sin(ax * Math.PI / 180.0);
            double cy = Math.Cos(ay * Math.PI / 180.0), sy = Math.Sin(ay * Math.PI / 180.0);
            double cz = Math.Cos(az * Math.PI / 180.0), sz = Math.Sin(az * Math.PI / 180.0);
            double[] rx = { 1, 0, 0, 0, cx, -sx, 0, sx, cx };
            double[] ry = { cy, 0, sy, 0, 1, 0, -sy, 0, cy };
            double[] rz = { cz, -sz, 0, sz, cz, 0, 0, 0, 1 };
            // Rz · Ry · Rx: a vector is rotated about x first, then about y, then about z.
            return multiply(rz, multiply(ry, rx));
        }

        private static double[] multiply(double[] m, double[] v) {
            // The second argument's length chooses the product: three gives a matrix times a
            // vector, nine a 3×3 matrix product.
            if (v.Length == 3) {
                return new double[] {
                    m[0] * v[0] + m[1] * v[1] + m[2] * v[2],
                    m[3] * v[0] + m[4] * v[1] + m[5] * v[2],
                    m[6] * v[0] + m[7] * v[1] + m[8] * v[2] };
            }
            double[] r = new double[9];
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    r[i * 3 + j] = m[i * 3] * v[j] + m[i * 3 + 1] * v[3 + j] + m[i * 3 + 2] * v[6 + j];
                }
            }
            return r;
        }

        private static double[] transpose(double[] m) {
            return new double[] { m[0], m[3], m[6], m[1], m[4], m[7], m[2], m[5], m[8] };
        }

        /// <summary> The unit eigenvector of the largest eigenvalue of a symmetric 4x4 matrix (cyclic Jacobi).</summary>
        private static double[] largestEigenvector(double[,] input) {
            // Works on a copy, so the caller's matrix is left as it was.
            double[,] a = (double[,])input.Clone();
            // v accumulates the rotations, so its columns converge to the eigenvectors.
            double[,] v = new double[4, 4];
            for (int i = 0; i < 4; i++) v[i, i] = 1.0;
            for (int sweep = 0; sweep < 50; sweep++) {
                double off = 0.0;
                for (int i = 0; i < 4; i++) for (int j = i + 1; j < 4; j++) off += a[i, j] * a[i, j];
                // Stops once the off-diagonal part is negligible, or after 50 sweeps.
                if (off < 1e-20) break;
                for (int pi = 0; pi < 4; pi++) {
                    for (int qi = pi + 1; qi < 4; qi++) {
                        if (Math.Abs(a[pi, qi]) < 1e-30) continue;
                        // theta and t give the rotation angle that zeroes a[pi, qi].
                        double theta = (a[qi, qi] - a[pi, pi]) / (2.0 * a[pi, qi]);
                        double t = Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
                        // Math.Sign(0) is 0, which would give t = 0 and no rotation; t = 1 is the
                        // 45° turn that zeroes the entry when both diagonal entries are equal.
                        if (theta == 0.0) t = 1.0;
                        double c = 1.0 / Math.Sqrt(t * t + 1.0), s = t * c;
                        for (int k = 0; k < 4; k++) {
                            double akp = a[k, pi], akq = a[k, qi];
                            a[k, pi] = c * akp - s * akq;
                            a[k, qi] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 4; k++) {
                            double apk = a[pi, k], aqk = a[qi, k];
                            a[pi, k] = c * apk - s * aqk;
                            a[qi, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 4; k++) {
                            double vkp = v[k, pi], vkq = v[k, qi];
                            v[k, pi] = c * vkp - s * vkq;
                            v[k, qi] = s * vkp + c * vkq;
                        }
                    }
                }
            }
            int best = 0;
            // The diagonal now holds the eigenvalues, and the largest one picks the column.
            for (int i = 1; i < 4; i++) if (a[i, i] > a[best, best]) best = i;
            double[] e = { v[0, best], v[1, best], v[2, best], v[3, best] };
            double norm = Math.Sqrt(e[0] * e[0] + e[1] * e[1] + e[2] * e[2] + e[3] * e[3]);
            for (int i = 0; i < 4; i++) e[i] /= norm;
            return e;
        }

        /// <summary>
        /// A slice stack reduced to at most MaxInPlane pixels a side (block means) and MaxSlices
        /// slices, with the coordinates of each cell and the value range for binning.
        /// </summary>
        private sealed class Grid {
            internal readonly int nx, ny, nz;
            internal readonly float[] values;
            internal readonly double[] xs, ys, zs;
            internal double min = double.MaxValue, max = double.MinValue, mean;

            internal Grid(SliceStack stack) {
                // Block sizes are ceil(size / cap), so each axis has at most its cap of cells.
                int sx = (stack.Width + MaxInPlane - 1) / MaxInPlane;
                int sy = (stack.Height + MaxInPlane - 1) / MaxInPlane;
                int sz = (stack.Depth + MaxSlices - 1) / MaxSlices;
                nx = (stack.Width + sx - 1) / sx;
                ny = (stack.Height + sy - 1) / sy;
                nz = (stack.Depth + sz - 1) / sz;
                xs = new double[nx];
                ys = new double[ny];
                zs = new double[nz];
                // Each cell's x is the midpoint of its block's first and last column coordinates,
                // through the stack's own X mapping; the last block may be narrower.
                for (int i = 0; i < nx; i++) xs[i] = (stack.X(i * sx) + stack.X(Math.Min(i * sx + sx - 1, stack.Width - 1))) / 2.0;
                for (int j = 0; j < ny; j++) ys[j] = (stack.Y(j * sy) + stack.Y(Math.Min(j * sy + sy - 1, stack.Height - 1))) / 2.0;
                // z uses only the first slice of each group, matching the values taken below.
                for (int k = 0; k < nz; k++) zs[k] = stack.Z(k * sz);
                values = new float[nx * ny * nz];
                double sum = 0.0;
                int count = 0;
                for (int k = 0; k < nz; k++) {
                    for (int j = 0; j < ny; j++) {
                        for (int i = 0; i < nx; i++) {
                            double total = 0.0;
                            int n = 0;
                            for (int jj = j * sy; jj < Math.Min(j * sy + sy, stack.Height); jj++) {
                                for (int ii = i * sx; ii < Math.Min(i * sx + sx, stack.Width); ii++) {
                                    // A block's in-plane values are averaged over its non-NaN
                                    // pixels; a block with none becomes NaN and is left out of
                                    // min, max and mean.
                                    double v = stack.Value(ii, jj, k * sz);
                                    if (!double.IsNaN(v)) {
                                        total += v;
                                        n++;
                                    }
                                }
                            }
                            float value = n > 0 ? (float)(total / n) : float.NaN;
                            // values runs x fastest, then y, then z.
                            values[(k * ny + j) * nx + i] = value;
                            if (n > 0) {
                                min = Math.Min(min, value);
                                max = Math.Max(max, value);
                                sum += value;
                                count++;
                            }
                        }
                    }
                }
                // The mean of the cell means, or 0 for an all-missing grid.
                mean = count > 0 ? sum / count : 0.0;
            }

            internal int bin(double v) {
                // A flat grid puts every value in bin 0.
                if (max <= min) return 0;
                // With min 0 and max 100, the value 50 falls in bin 16 and 100 in bin 32, which is
                // clamped to 31.
                int b = (int)((v - min) / (max - min) * Bins);
                return b < 0 ? 0 : (b >= Bins ? Bins - 1 : b);
            }

            internal double meanSpacing() {
                double dx = nx > 1 ? Math.Abs(xs[nx - 1] - xs[0]) / (nx - 1) : 1.0;
                double dy = ny > 1 ? Math.Abs(ys[ny - 1] - ys[0]) / (ny - 1) : 1.0;
                // A single slice borrows the x spacing.
                double dz = nz > 1 ? Math.Abs(zs[nz - 1] - zs[0]) / (nz - 1) : dx;
                return (dx + dy + dz) / 3.0;
            }

            /// <summary> The centre of the values above the mean, weighted by their excess over it.</summary>
            internal double[] centreOfMass() {
                double w = 0.0, cx = 0.0, cy = 0.0, cz = 0.0;
                for (int k = 0; k < nz; k++) {
                    for (int j = 0; j < ny; j++) {
                        for (int i = 0; i < nx; i++) {
                            double v = values[(k * ny + j) * nx + i];
                            // Only cells above the mean contribute, weighted by their excess; NaN
                            // cells fail the comparison and drop out.
                            if (v > mean) {
                                double e = v - mean;
                                w += e;
                                cx += e * xs[i];
                                cy += e * ys[j];
                                cz += e * zs[k];
                            }
                        }
                    }
                }
                // When no cell is above the mean, as in a uniform grid, the middle of the axes is
                // returned instead.
                if (w == 0.0) {
                    return new double[] { (xs[0] + xs[nx - 1]) / 2.0, (ys[0] + ys[ny - 1]) / 2.0, (zs[0] + zs[nz - 1]) / 2.0 };
                }
                return new double[] { cx / w, cy / w, cz / w };
            }

            /// <summary> The trilinear value at a point; NaN outside the grid or next to a missing value.</summary>
            internal double sample(double x, double y, double z) {
                double fx = fraction(xs, x), fy = fraction(ys, y), fz = fraction(zs, z);
                if (fx < 0 || fy < 0 || fz < 0) {
                    return double.NaN;
                }
                int i0 = (int)fx, j0 = (int)fy, k0 = (int)fz;
                // Upper neighbours are clamped, so a point exactly on the last coordinate (weight
                // 0) does not index past the grid.
                int i1 = Math.Min(i0 + 1, nx - 1), j1 = Math.Min(j0 + 1, ny - 1), k1 = Math.Min(k0 + 1, nz - 1);
                double wx = fx - i0, wy = fy - j0, wz = fz - k0;
                double c00 = lerp(at(i0, j0, k0), at(i1, j0, k0), wx);
                double c10 = lerp(at(i0, j1, k0), at(i1, j1, k0), wx);
                double c01 = lerp(at(i0, j0, k1), at(i1, j0, k1), wx);
                double c11 = lerp(at(i0, j1, k1), at(i1, j1, k1), wx);
                return lerp(lerp(c00, c10, wy), lerp(c01, c11, wy), wz);
            }

            private double at(int i, int j, int k) {
                return values[(k * ny + j) * nx + i];
            }

            private static double lerp(double a, double b, double w) {
                return a + (b - a) * w;
            }

            /// <summary> The fractional index of c along a monotonic axis, or -1 outside it.</summary>
            private static double fraction(double[] axis, double c) {
                int n = axis.Length;
                if (n == 1) {
                    // A single-cell axis accepts points within 0.5 stack units of its coordinate.
                    return Math.Abs(c - axis[0]) <= 0.5 ? 0.0 : -1.0;
                }
                // Multiplying by sign turns a descending axis into an ascending one, so one
                // comparison and one binary search serve both.
                double sign = axis[n - 1] >= axis[0] ? 1.0 : -1.0;
                double v = c * sign;
                if (v < axis[0] * sign || v > axis[n - 1] * sign) {
                    return -1.0;
                }
                int lo = 0, hi = n - 1;
                // Finds lo and hi with c between axis[lo] and axis[hi] in signed order; for the
                // axis [0, 2, 4] and c = 3 it ends at lo 1, hi 2 and returns 1.5.
                while (hi - lo > 1) {
                    int mid = (lo + hi) / 2;
                    if (axis[mid] * sign <= v) lo = mid; else hi = mid;
                }
                double span = (axis[hi] - axis[lo]) * sign;
                // Equal neighbouring coordinates give span 0, and lo itself is returned.
                return span > 0 ? lo + (v - axis[lo] * sign) / span : lo;
            }
        }

        /// <summary> The reference cells the metric is taken over (at most MaxSamples, evenly spread), with their bins.</summary>
        private sealed class Samples {
            internal readonly double[] x, y, z;
            internal readonly int[] bin;
            internal readonly int count;

            internal Samples(Grid grid, bool foregroundOnly) {
                // Usable cells are counted first, so the stride can be chosen to fit MaxSamples.
                int usable = 0;
                for (int n = 0; n < grid.values.Length; n++) {
                    if (keep(grid, n, foregroundOnly)) usable++;
                }
                // 100000 usable cells give stride 4 and 25000 samples.
                int stride = Math.Max(1, (usable + MaxSamples - 1) / MaxSamples);
                int size = (usable + stride - 1) / stride;
                x = new double[size];
                y = new double[size];
                z = new double[size];
                bin = new int[size];
                int seen = 0;
                for (int n = 0; n < grid.values.Length && count < size; n++) {
                    if (!keep(grid, n, foregroundOnly)) continue;
                    // Every stride-th usable cell in grid order is kept, spreading the samples
                    // evenly through the volume.
                    if (seen++ % stride != 0) continue;
                    int i = n % grid.nx, j = (n / grid.nx) % grid.ny, k = n / (grid.nx * grid.ny);
                    x[count] = grid.xs[i];
                    y[count] = grid.ys[j];
                    z[count] = grid.zs[k];
                    // Bins come from the reference grid's own range and stay fixed for the whole
                    // search.
                    bin[count] = grid.bin(grid.values[n]);
                    count++;
                }
            }

            private static bool keep(Grid grid, int n, bool foregroundOnly) {
                float v = grid.values[n];
                // Missing cells are never sampled.
                return !float.IsNaN(v) && (!foregroundOnly || v > grid.mean);
            }
        }
    }
}

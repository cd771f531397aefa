using System;
using System.Runtime.InteropServices;

namespace Lornevia_Registration {
    /// <summary>
    /// A volume given as slices of pixels in memory: slice k's pixel (i, j) lies at
    /// (xPoints[i], yPoints[j], zPoints[k]) in the stack's coordinates (patient coordinates
    /// turned by the orientation). Stored values become real values by each slice's rescale
    /// slope and intercept; the padding value marks pixels outside the scan.
    /// </summary>
    public class SliceStack {
        public enum ImageDataType {
            INT8_TYPE,
            INT16_TYPE
        }

        private readonly int width;
        private readonly int height;
        private readonly int depth;
        private readonly ImageDataType type;
        private readonly long[] sliceAddresses;
        private readonly float[] xPoints;
        private readonly float[] yPoints;
        private readonly float[] zPoints;
        private double[] orientation = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        private float[] rescaleSlope;
        private float[] rescaleIntercept;
        private string modality = "";
        private bool hasPadding;
        private double paddingValue;

        public SliceStack(int width, int height, int depth, ImageDataType type, long[] sliceAddresses, float[] xPoints, float[] yPoints, float[] zPoints) {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.type = type;
            this.sliceAddresses = sliceAddresses;
            this.xPoints = xPoints;
            this.yPoints = yPoints;
            this.zPoints = zPoints;
        }

        public virtual void SetOrientation(double[] orientation) {
            this.orientation = (double[])orientation.Clone();
        }

        public virtual void SetRescaleSlopeIntercept(float[] slope, float[] intercept) {
            rescaleSlope = slope;
            rescaleIntercept = intercept;
        }

        public virtual void SetModality(string modality) {
            this.modality = modality;
        }

        public virtual void SetPixelPaddingValue(double value) {
            hasPadding = true;
            paddingValue = value;
        }

        public virtual string GetModality() {
            return modality;
        }

        internal int Width { get { return width; } }
        internal int Height { get { return height; } }
        internal int Depth { get { return depth; } }
        internal float X(int i) { return xPoints[i]; }
        internal float Y(int j) { return yPoints[j]; }
        internal float Z(int k) { return zPoints[k]; }

        /// <summary> The real value of pixel (i, j) of slice k; NaN for padding or a slice without pixels.</summary>
        internal double Value(int i, int j, int k) {
            long address = sliceAddresses[k];
            if (address == 0) {
                return double.NaN;
            }
            int offset = j * width + i;
            double stored = type == ImageDataType.INT16_TYPE
                ? Marshal.ReadInt16(new IntPtr(address), offset * 2)
                : Marshal.ReadByte(new IntPtr(address), offset);
            if (hasPadding && stored == paddingValue) {
                return double.NaN;
            }
            double slope = rescaleSlope != null ? rescaleSlope[k] : 1.0;
            double intercept = rescaleIntercept != null ? rescaleIntercept[k] : 0.0;
            return stored * slope + intercept;
        }
    }
}

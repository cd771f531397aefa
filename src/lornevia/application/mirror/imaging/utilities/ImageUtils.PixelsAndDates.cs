using System;

namespace lornevia.application.mirror.imaging.utilities
{
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;

    public partial class ImageUtils
    {
        /// <summary>
        /// The stored pixel values of the image (rows times columns, row by row), read from its
        /// mapped pixel data as the image's bits allocated and pixel representation say; null when
        /// the pixel data can't be mapped. A frame takes its matrix from its multi-frame image.
        /// </summary>
        public static int[] getPixelValues(DataSet image)
        {
            DataSet matrix = image is DataNode && isFrame((DataNode)image) ? ((DataNode)image).getParent() : image;
            int rows = matrix.getIntAt(Dicom.rows, 0, 0);
            int columns = matrix.getIntAt(Dicom.columns, 0, 0);
            int bytes = matrix.getIntAt(Dicom.bitsAllocated, 0, 16) / 8;
            bool signed = matrix.getIntAt(Dicom.pixelRepresentation, 0, 0) == 1;
            BulkMapping mapping = getImageMapping(image);
            if (mapping == null)
                return null;
            byte[] data = new byte[mapping.getLength()];
            System.Runtime.InteropServices.Marshal.Copy(new IntPtr(mapping.obtainAddress()), data, 0, data.Length);
            mapping.releaseAddress();
            int[] pixels = new int[rows * columns];
            for (int i = 0; i < pixels.Length && (i + 1) * bytes <= data.Length; i++)
            {
                if (bytes == 1)
                    pixels[i] = signed ? (sbyte)data[i] : data[i];
                else if (bytes == 2)
                    pixels[i] = signed ? BitConverter.ToInt16(data, 2 * i) : BitConverter.ToUInt16(data, 2 * i);
                else
                    pixels[i] = BitConverter.ToInt32(data, 4 * i);
            }
            return pixels;
        }

        /// <summary>
        /// The stored pixel values as floats, as getPixelValues reads them.
        /// </summary>
        public static float[] getFloatPixelValues(DataSet image)
        {
            int[] pixels = getPixelValues(image);
            if (pixels == null)
                return null;
            float[] values = new float[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                values[i] = pixels[i];
            return values;
        }

        /// <summary>
        /// Formats a DICOM date (yyyyMMdd, or the older yyyy.MM.dd) for display: format 3 gives
        /// "MMM dd yyyy", any other the short date of the current culture. Null when the text is
        /// not such a date.
        /// </summary>
        public static String dicomDate(String date, int format)
        {
            DateTime parsed;
            if (date == null || !DateTime.TryParseExact(date.Trim(), new String[] { "yyyyMMdd", "yyyy.MM.dd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
                return null;
            return format == 3 ? parsed.ToString("MMM dd yyyy") : parsed.ToShortDateString();
        }
    }
}

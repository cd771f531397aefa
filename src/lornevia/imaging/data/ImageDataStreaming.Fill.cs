namespace lornevia.imaging.data
{
    public partial class ImageDataStreaming
    {
        /// <summary>
        /// Writes up to count bytes of the pixel data, from byte position on, to the memory at
        /// buffer and returns how many it wrote. Pixels run row by row; RGB gives red, green and
        /// blue bytes per pixel, MonoRGB the mean of the three, MonoR the red value.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual int fill(long buffer, int position, int count)
        {
            int n = System.Math.Max(0, System.Math.Min(count, imageLength - position));
            int bytesPerPixel = rgb != RGB ? 1 : 3;
            byte[] bytes = new byte[n];
            for (int i = 0; i < n; i++)
            {
                int pixel = (position + i) / bytesPerPixel;
                int column = pixel % data.columns();
                int row = pixel / data.columns();
                int r = data.r(column, row) & 0xff;
                int g = data.g(column, row) & 0xff;
                int b = data.b(column, row) & 0xff;
                if (rgb == RGB)
                {
                    int channel = (position + i) % 3;
                    bytes[i] = (byte) (channel == 0 ? r : channel == 1 ? g : b);
                }
                else
                {
                    bytes[i] = (byte) (rgb == MonoR ? r : (r + g + b) / 3);
                }
            }
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, new System.IntPtr(buffer), n);
            return n;
        }
    }
}

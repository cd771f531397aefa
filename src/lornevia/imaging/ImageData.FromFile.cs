using System.Drawing;

namespace lornevia.imaging
{
    public partial class ImageData
    {
        //Reads the ImageData from the image file specified
        private ImageData(System.String filename)
            : this(new Bitmap(filename))
        {
        }
    }
}

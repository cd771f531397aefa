using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// This interface defines the conversion which takes a set of images and
	/// their state and produces another set of data that can be used to initialize
	/// a different set of data. These usually involve changes in resolution, scale,
	/// or even color space.
	/// </summary>
	public interface Converter
	{
		/// <summary>
		/// Conversion of an image and state is based on a the viewing context
		/// of that image.
		/// </summary>
		/// <param name="image">the image to convert.</param>
		/// <param name="state">the state of the image.</param>
		/// <param name="cell">a cell currently viewing the image.</param>
		/// <returns>the converted image and state.</returns>
		DataNode[] convert(DataNode image, DataNode state, Viewer.Cell cell);
	}
}

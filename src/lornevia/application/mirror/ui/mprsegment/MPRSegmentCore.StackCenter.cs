using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.mprsegment
{
	public partial class MPRSegmentCore
	{
		private partial class ViewerGroup
		{
			/// <summary>
			/// The patient-space centre of the 2D stack: midway between the centres of its first
			/// and last images, each the image position moved half the image along the stack's row
			/// and column directions (the MPR image only names the volume the planes cut).
			/// </summary>
			private Vector getStackCenter(DataNode mprImage, Vector rowVector, Vector colVector)
			{
				Vector first = getImageCenter(twoDDataView.image(new DataPoint(0)), rowVector, colVector);
				Vector last = getImageCenter(twoDDataView.image(new DataPoint(twoDDataView.length(0) - 1)), rowVector, colVector);
				return Vector.scale(Vector.add(first, last), 0.5);
			}

			private static Vector getImageCenter(DataNode image, Vector rowVector, Vector colVector)
			{
				Vector position = (new ImageCalculator(image)).patientposition()[0];
				double[] spacing = ImagingUtility.getPixelSpacing(image, new double[] { 1.0, 1.0 });
				int columns = image.getIntAt(2621457, 0, 1) - 1;
				int rows = image.getIntAt(2621456, 0, 1) - 1;
				Vector row = Vector.scale(rowVector, columns * spacing[1] / 2.0);
				Vector column = Vector.scale(colVector, rows * spacing[0] / 2.0);
				return Vector.add(position, Vector.add(row, column));
			}
		}
	}
}

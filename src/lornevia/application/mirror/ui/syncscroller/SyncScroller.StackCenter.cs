using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.ui.syncscroller
{
	public partial class SyncScroller
	{
		/// <summary>
		/// Aspect of a series (under this scroller) holding its LinkInfo, the volume it is linked
		/// to.
		/// </summary>
		public const int LINKED_VOLUME = 6;

		/// <summary>
		/// The patient-space centre of a view's image stack: midway between the centres of its
		/// first and last images.
		/// </summary>
		public virtual Vector getStackCenter(DataView view)
		{
			Vector first = getImageCenter(view.image(new DataPoint(0)));
			Vector last = getImageCenter(view.image(new DataPoint(view.length(0) - 1)));
			return Vector.scale(Vector.add(first, last), 0.5);
		}

		private static Vector getImageCenter(DataNode image)
		{
			int columns = image.getIntAt(2621457, 0, 1) - 1;
			int rows = image.getIntAt(2621456, 0, 1) - 1;
			return ImageTransform.imageToPatient(image, new Vector(columns / 2.0, rows / 2.0, 0.0), true);
		}
	}
}

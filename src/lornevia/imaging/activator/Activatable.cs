using lornevia.imaging.viewer;

namespace lornevia.imaging.activator
{
	/// <summary>
	/// Something that decides, per viewer activation, whether it takes part in it.
	/// </summary>
	public interface Activatable
	{
		bool isAllowed(Viewer.Activation activation);
	}
}

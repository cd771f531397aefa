using System.Windows.Forms;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;

namespace lornevia.application.imaging.interactors
{
	/// <summary>
	/// Deprecated graphic annotation interactor; all its features are moved to GraphicAnnotation.
	/// </summary>
	public class FlyGraphicAnnotation : GraphicAnnotation
	{
		/// <summary>
		/// Kept so configurations that still name this interactor go on working; construction only
		/// prints a deprecation notice and inherits everything else.
		/// </summary>
		public FlyGraphicAnnotation()
		{
			java.lang.System.@out.println("FlyGraphicAnnotation is a deprecated class. All features of this class are moved to GraphicAnnotation.");
		}
	}
}

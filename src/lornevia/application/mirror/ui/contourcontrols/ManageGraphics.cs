namespace lornevia.application.mirror.ui.contourcontrols
{
	/// <summary>
	/// Aspect tags of the graphic (annotation) interactor's model that the contour controls read.
	/// </summary>
	public sealed class ManageGraphics
	{
		/// <summary>
		/// The overlay the graphic interactor has selected, an aspect of its model.
		/// </summary>
		public const int SELECTED_GRAPHIC_OVERLAY = 803;

		private ManageGraphics()
		{
		}
	}
}

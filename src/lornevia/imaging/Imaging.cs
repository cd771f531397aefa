namespace lornevia.imaging
{
	/// <summary>
	/// Aspects that the imaging context keeps on a graphic: its graphic annotation, and the image
	/// and the presentation it was drawn on (for a graphic drawn in a lock-step view, the MPR
	/// image and its presentation).
	/// </summary>
	public sealed class Imaging
	{
		public const int GRAPHIC_ASPECT = 800;
		public const int MPR_IMAGE = 806;
		public const int MPR_IMAGE_PRESENTATION = 807;

		private Imaging()
		{
		}
	}
}

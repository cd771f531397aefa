namespace lornevia.application.ui.thumbnailbar
{
	public partial class ThumbnailTitle
	{
		private partial class RotatedButton
		{
			/// <summary>Sets the title and repaints it.</summary>
			public virtual void setText( string text ){

				Text = text;
				Invalidate();
			}
		}
	}
}

namespace lornevia.application.mirror.ui.thumbnailbar
{
	public partial class ThumbnailTitle
	{
		private partial class RotatedButton
		{
			/// <summary>Sets the title and repaints it (drawText draws Text, level or turned).</summary>
			public virtual void setText(string text)
			{
				this.Text = text;
				this.Invalidate();
			}
		}
	}
}

	namespace lornevia.application.ui.thumbnailbar
	{
		using lornevia.data;
		using java.util;

    /// <summary> 
		/// Holder of a single contiguous set of icons within the ThumbnailBar, for a single Series.
		/// </summary>
		/// <param name="images">the collection of Images in the Thumbnail</param>
		public class Thumbnail
		{
			private DataSource images;
			private ArrayList inputPins;
			/// <summary>
			/// A new thumbnail always starts unselected.
			/// </summary>
			private bool selected;

			public Thumbnail(DataSource images, ArrayList inputPins)
			{
				this.images = images;
				// Both collections are kept as passed in, not copied, so changes the caller makes
				// to them show up here.
				this.inputPins = inputPins;
				selected = false;
			}

			/// <summary> Returns the Images in this Thumbnail </summary>
			public virtual DataSource getImages()
			{
				return images;
			}
			
			/// <summary> Returns the input pins in this Thumbnail </summary>
			public virtual ArrayList getInputPins()
			{
				return inputPins;
			}
			
			public virtual void setSelected(bool selected)
			{
				this.selected = selected;
			}
			
			public virtual bool getSelected()
			{
				return selected;
		}
	}
}

namespace lornevia.application.imaging.utilities {
	/// <summary>Interface for Image Context Menu UI components.</summary>
	
	[com.ms.vjsharp.cor.JavaInterface()]
	public interface ImageContextMenuUI
	{
		
		#region Package methods
		
		/// <summary>
		/// Rebuilds the menu from the current settings.
		/// </summary>
		void reconfigure();
		
		#endregion Package methods
	}
}

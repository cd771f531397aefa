namespace lornevia.application.imaging.utilities {
	/// <summary>An text inset component.</summary>
	[com.ms.vjsharp.cor.JavaInterface()]
	public interface ITextInset
	{
		
		#region Inner Interfaces
		
		/// <summary>The interface for the object that provide EndEditListener.</summary>
		[com.ms.vjsharp.cor.JavaInterface()]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
        [com.ms.vjsharp.cor.JavaFlags(0x609)]
        public interface EndEditListener : java.util.EventListener
		{
            #region Public methods
            /// <summary>
            /// On Edit Completed
            /// </summary>
            /// <param name="sender">The caller ITextInset</param>
            void onEndEditCompleted(lornevia.application.imaging.utilities.ITextInset sender);
            #endregion
		}
		#endregion Inner Interfaces
		
		#region Public methods
		
		/// <summary>
		/// Ends editing of the inset; registered EndEditListeners receive onEndEditCompleted with
		/// this inset as sender.
		/// </summary>
		void endEdit();
		
		/// <summary>
		/// Add an EndEditListener to the ITextInset
		/// </summary>
		/// <param name="listener">an EndEditListener instance</param>
		void addEndEditListener(ITextInset.EndEditListener listener);
		#endregion Public methods
	}
}

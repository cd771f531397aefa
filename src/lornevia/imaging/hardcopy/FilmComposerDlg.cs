namespace lornevia.imaging.hardcopy
{
	using com.ms.vjsharp.lang;

	using lornevia.imaging.protocol;
	using lornevia.imaging.viewer;
	
	
	 public interface FilmComposerDlg
	{
		 void setSourceProtocol(PresentationEngine protocol, string composite);
		
		 void setSourceViewers(Viewer[] viewers);
		
		 void Close();
		
		 void Dispose();
		
		 bool isDisposed();
		
		 void Show();
		
		 /// <summary>
		 /// Expects one of the FilmComposerMode constants.
		 /// </summary>
		 void setMode(int mode);
		
		 FilmComposerController getController();
		
		/// <summary> This method can be used by an FilmComposerDlg to add a custom tab
		/// to the GUI.
		/// 
		/// </summary>
		/// <param name="control">the control that should be added to the UI
		/// </param>
		/// <param name="title">The title of the control tab.
		/// </param>
		 void addUserTab(object control, string title);

		/// <param name="mode">Either FilmComposerMode.print or FilmComposerMode.save
		/// </param>
		 void reconfigure(int mode);
		
		 /// <summary>
		 /// Listeners are added here; this interface offers no way to remove them.
		 /// </summary>
		 void addListener(FilmComposerListener listener);
		
		/// <summary>
		/// Mode values passed to setMode and reconfigure; print is 0 and save is 1.
		/// </summary>
		public sealed class FilmComposerMode
		{
			public const int print = 0;
			
			public const int save = 1;
		}
	}
}

using System;

namespace lornevia.data.media
{
	/// <summary>
	/// The cine play states a cine core reports (getCinePlayStatus) and the modes the film
	/// composer opens in for printing or saving screen captures.
	/// </summary>
	public sealed class Constants
	{
		public const int CINE_PLAY_OFF = lornevia.application.imaging.utilities.CineControlCore.CineStatus.stop;
		public const int CINE_PLAY_ON = lornevia.application.imaging.utilities.CineControlCore.CineStatus.play;
		public const int PRINT_MODE = lornevia.imaging.hardcopy.FilmComposerDlg.FilmComposerMode.print;
		public const int SAVE_MODE = lornevia.imaging.hardcopy.FilmComposerDlg.FilmComposerMode.save;

		private Constants()
		{
		}
	}
}

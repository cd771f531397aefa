/*
 * Declares a cine control's timer operations (start, stop, interval, enabled query) and a call
 * that refreshes its button states.
 */
namespace lornevia.application.imaging.utilities
{
    /// <summary> Declares cine control methods</summary>
    [com.ms.vjsharp.cor.JavaInterface()]
    public interface CineControl
    {
        #region Public methods

        void stopTimer();
        void startTimer();
        void setTimerInterval(int interval);
        bool getTimerEnabled();
        void updateBtnStates();

        #endregion
    }
}

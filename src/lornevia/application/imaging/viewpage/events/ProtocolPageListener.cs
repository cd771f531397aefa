/*
 * Declares an event listener whose occurred method receives ProtocolPageEvent notifications;
 * ViewPageCore registers one on each page it creates.
 */
namespace lornevia.application.imaging.viewpage.events
{
	[com.ms.vjsharp.cor.JavaInterface()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
    public interface ProtocolPageListener : java.util.EventListener
	{
        #region Public methods
        void occurred(ProtocolPageEvent e);
        #endregion
	}
}

using com.ms.vjsharp.cor;

namespace lornevia.application.ui.splashscreen
{
    /** This interface defines methods for classes that wish to manage a splash
    * screen.
    */
    [JavaInterface]
    public interface SplashScreenBasic
    {
        /** Open the splash screen
        */
        void  open();
        /** Close the splash screen
        */
        void  close();
        /** Close the splash screen
        */
        void  close(object watch);
    }
}

/*
 * Lesion controls whose core is a NetLesionControlsCore bound to this component, built when the
 * base class asks for one.
 */
using java.lang;
using lornevia.application.mirror.ui.lesioncontrols;
namespace lornevia.application.telleren.net.ui.lesioncontrols
{
    public class NetLesionControlsCLR : LesionControlsCLR
    {
        public NetLesionControlsCLR()
        {
        }
        public override LesionControlsCore initializeLesionControlsCore()
        {
            LesionControlsCore lesionControlsCore = new NetLesionControlsCore(this);
            return lesionControlsCore;
        }
    }
}

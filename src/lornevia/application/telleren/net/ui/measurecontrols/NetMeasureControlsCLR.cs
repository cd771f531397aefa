/*
 * Measure controls whose core is a NetMeasureControlsCore bound to this component, created when
 * the base class requests it.
 */
using lornevia.application.mirror.ui.measurecontrols;
namespace lornevia.application.telleren.net.ui.measurecontrols
{
    public class NetMeasureControlsCLR : MeasureControlsCLR
    {
        public NetMeasureControlsCLR()
        {
        }
        public override MeasureControlsCore initializeMeasureControlsCore()
        {
            MeasureControlsCore measureControlsCore = new NetMeasureControlsCore(this);
            return measureControlsCore;
        }
    }
}

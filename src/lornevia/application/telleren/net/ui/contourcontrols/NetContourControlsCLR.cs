/*
 * Contour controls component whose only added behavior is building a NetContourControlsCore bound
 * to itself as its core, in place of the base implementation.
 */
using System;
using lornevia.application.mirror.ui.contourcontrols;

namespace lornevia.application.telleren.net.ui.contourcontrols
{
    public class NetContourControlsCLR : ContourControlsCLR
    {
        public NetContourControlsCLR() { }

        public override ContourControlsCore initializeContourControlsCore()
        {
            ContourControlsCore core = new NetContourControlsCore(this);
            return core;
        }

        public override Object MemberwiseClone() {
            return base.MemberwiseClone();
        }
    }
}

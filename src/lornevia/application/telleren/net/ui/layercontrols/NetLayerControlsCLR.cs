/*
 * Layer controls component that labels its save button "Save All" at construction and builds a
 * NetLayerControlsCore bound to itself as its core.
 */
using System;
using lornevia.application.mirror.ui.layercontrols;

namespace lornevia.application.telleren.net.ui.layercontrols
{
    public class NetLayerControlsCLR : LayerControlsCLR
    {
        /// <summary>
        /// Default colors as #RRGGBB strings; they are public constants and are not read within
        /// this class.
        /// </summary>
        public const string NETACTIVECOLOR_DEFAULT = "#00FF00";
        public const string NETINACTIVECOLOR_DEFAULT = "#FFFF00";
        public const string NETRECISTCOLOR_DEFAULT = "#FF0000";

        // CONSTRUCTOR
        public NetLayerControlsCLR() : base()
        {
            setSaveButtonText("Save All");
        }

        public override LayerControlsCore initializeLayerControlsCore() 
        {
            LayerControlsCore core = new NetLayerControlsCore(this);
            return core;
        }

        public virtual Object MemberwiseClone() {
            return base.MemberwiseClone();
        }
    }
}

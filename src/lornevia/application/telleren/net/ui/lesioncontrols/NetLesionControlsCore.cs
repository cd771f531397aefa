/*
 * Lesion controls core that hands back the base class's data view for a cell, except that
 * lock-step reflector views are swapped for the view NetUtils.dataView returns.
 */
using System;
using java.lang;
using lornevia.application.mirror.ui.lesioncontrols;
using lornevia.application.telleren.net.imaging.utilities;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.imaging;
namespace lornevia.application.telleren.net.ui.lesioncontrols
{
    public class NetLesionControlsCore : LesionControlsCore
    {
        public NetLesionControlsCore(LesionControlsUI ui) : base(ui)
        {
        }
        /// <summary>
        /// A null result or a view that is not a reflector is returned unchanged; for cell 2 the
        /// reflector is queried with the key "2".
        /// </summary>
        public override DataView getDataView(int cellIndex)
        {
            DataView dataView = base.getDataView(cellIndex);
            if (dataView != null)
            {
                if (dataView is LockStepDataViewReflector)
                {
                    dataView = NetUtils.dataView((LockStepDataViewReflector)dataView, System.Convert.ToString(cellIndex));
                }
            }
            return dataView;
        }
    }
}

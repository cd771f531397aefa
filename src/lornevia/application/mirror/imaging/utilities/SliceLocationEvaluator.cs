/*
 * Builds the localized text for the activated image's slice location: it takes the image at the
 * activation point from the view wired to the primary pin, reads the slice location, formats the
 * number and places it in a resource message pattern.
 */
using System.Reflection;
using com.ms.vjsharp;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using lornevia.util;
using lornevia.data.model;
using lornevia.data;
using lornevia.imaging.activator;
using lornevia.imaging.viewer;
using lornevia.core;

namespace lornevia.application.mirror.imaging.utilities
{

    public class SliceLocationEvaluator : Demographic.BaseEvaluator
    {

        public override string format(DataSet line, ArgumentResolver[] args, Viewer.Activation activation)
        {
            DataView presentation= (DataView)activation.primaryPin().wire();
            DataPoint index= activation.point();
            DataNode presentationImage= presentation.image(index);

            DataSet infoset = presentationImage;
            LocaleResourceManager rb= (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            string pattern= rb.getStringResource(Assembly.GetExecutingAssembly(), 
                "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "SliceLocationResultMsg");
            
            // Slice Location
            double v= infoset.getDoubleAt(0x00201041, 0, ImageUtils.getSliceLocation(presentationImage));
            java.text.NumberFormat numberFormat= java.text.NumberFormat.getInstance();
            // The fraction digits come from the current .NET culture; with 2 digits, 12.3456 is
            // shown as 12.35.
            int maxFracDigits= System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
            numberFormat.setMaximumFractionDigits(maxFracDigits);
            string slocStr= numberFormat.format(v);

            java.text.MessageFormat form= new java.text.MessageFormat(pattern);
            // The formatted string becomes argument {0} of the message pattern.
            object[] formatArgs= new object [] {slocStr};
            string formtext= form.format(formatArgs);

            return formtext;
        }
        
    }
}

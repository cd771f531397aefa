using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.Windows.Forms;
using java.io;
using java.lang;
using lornevia.application.data.utilities;
using lornevia.application.installer;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using SvcConstants = lornevia.application.installer.SvcConstants;
using DbBeans = lornevia.application.data.db.DbBeans;

namespace lornevia.application.plugin.installer
{
    /// <summary>
    /// Summary description for IAPInstaller.
    /// </summary>
    public class IapInstaller : BaseInstaller
    {

        /// <summary> constructor </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public IapInstaller(java.lang.Class logClient)
            : base(logClient)
        {
            // logClient is handed to the base installer.
            return;
        }

        /// <summary>
        /// Begin installation.
        /// </summary>
        /// <param name="product"> open.c4 product for installation </param>
        public override void  install(Product product)
        {
			// Does nothing. Subclasses that need install work override this method.
			return;
		}

        /// <summary>
        /// Repair product.
        /// </summary>
        /// <param name="product"> open.c4 product for repair </param>
		public override void  repair(Product product)
        {
			// Repair and uninstall both delegate to the ImagingConnection singleton.
			ImagingConnection pconn = ImagingConnection.getInstance();
			pconn.repair();
			return;
		}

        /// <summary>
        /// Uninstall product.
        /// </summary>
        /// <param name="product"> open.c4 product for uninstall </param>
		public override void  uninstall(Product product)
        {
			ImagingConnection pconn = ImagingConnection.getInstance();
			pconn.uninstall();
			return;
		}
    }

}

using System;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.imageio
{
	public partial class ImageNavigator
	{
        public partial class Relay : ActiveNavigator.Relay
        {
            public const String source = "Image files";
            private readonly DataSourceNavigator.ErrorHandler errhan;
            private readonly ImageReader imageReader;
            private readonly TiffReader tiffReader;

            /// <summary>
            /// Errors are reported only when a handler was supplied; with a null handler they are
            /// dropped.
            /// </summary>
            private void error(java.lang.Exception e)
            {
                if (errhan != null) {
                    errhan.handle(e);
                }
            }

            public override Object MemberwiseClone()
            {
                Object clone = base.MemberwiseClone();
                return clone;
            }
            public override String ToString()
            {
                String str = base.ToString();
                return str;
            }
        }
	}
}

/*
 * Builds the relay behind an image navigator. Its constructor reads every named file into the
 * cluster at once, inside one beginUpdate/endUpdate bracket, and picks the TIFF or JPEG reader by
 * file extension. A read failure goes to the optional error handler, and the loop moves on to the
 * next name.
 */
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
            /// Reads the named files into the cluster: TIFF files through the TIFF reader (one
            /// image per page), any other file as a JPEG image. A file that cannot be read is
            /// reported to the error handler and skipped.
            /// </summary>
            public Relay(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, String[] dsn)
                : base(cluster.getRoot(), null)
            {
                this.cluster = cluster;
                this.errhan = errhan;
                this.imageReader = ImageReader.newInstance(null);
                this.tiffReader = TiffReader.newInstance(null);
                cluster.beginUpdate();
                try {
                    // A null dsn reads nothing. Each JPEG gets an instance number from its 1-based
                    // position, so the third name is passed 3; the TIFF path takes no number.
                    for (int i = 0; dsn != null && i < dsn.Length; i++) {
                        try {
                            // The name is lowercased only to test the extension, and the readers
                            // get it as given, so "SCAN.TIF" still goes to the TIFF reader.
                            String name = dsn[i].ToLower();
                            // When no TIFF reader was obtained, TIFF names fall through to the
                            // JPEG reader.
                            if (tiffReader != null && (name.EndsWith(".tif") || name.EndsWith(".tiff"))) {
                                tiffReader.read(cluster, dsn[i]);
                            }
                            else {
                                imageReader.read(cluster, dsn[i], i + 1);
                            }
                        }
                        catch (java.lang.Exception e) {
                            error(e);
                        }
                    }
                }
                finally {
                    // This sits in finally so the update bracket also closes when an exception
                    // other than java.lang.Exception leaves the loop.
                    cluster.endUpdate();
                }
            }

            private void error(java.lang.Exception e)
            {
                // With no handler, the error is dropped.
                if (errhan != null) {
                    errhan.handle(e);
                }
            }

            public override Object MemberwiseClone()
            {
                return base.MemberwiseClone();
            }
            public override String ToString()
            {
                return base.ToString();
            }
        }
	}
}

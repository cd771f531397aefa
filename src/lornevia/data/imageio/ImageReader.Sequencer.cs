/*
 * Lets ImageReader callers supply the class UID and the identifying attributes written into each
 * dataset.
 */
using System;
using java.io;
using java.nio;
using lornevia.util;
using lornevia.data;

namespace lornevia.data.imageio
{
	public partial class ImageReader
	{
        public interface Sequencer
        {
            String getSopClass();
            void identify(DataTransformer cluster, String file);
        }
	}
}

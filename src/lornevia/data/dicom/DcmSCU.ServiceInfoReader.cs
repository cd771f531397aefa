/*
 * Builds a service-info reader that loads a whole XML configuration into a DicomContext as it is
 * constructed. The four tables must exist before read() runs, since the read fills them within the
 * constructor.
 */
using System;
using com.ms.vjsharp.cor;
using java.io;
using java.util;

namespace lornevia.data.dicom
{
    public abstract partial class DcmSCU
    {
        private partial class ServiceInfoReader
        {
            /// <summary>
            /// Reads the whole configuration into the context.
            /// </summary>
            [JavaThrownExceptions("1;java/io/IOException;")]
            public ServiceInfoReader(
                DicomContext ctx,
                Reader reader)
            {
                this.ctx = ctx;
                this.@in = new lornevia.xml.XmlReader(reader);
                this.abs = new Hashtable();
                this.tss = new Hashtable();
                this.services = new Hashtable();
                this.contexts = new Hashtable();
                // An IOException from reading leaves the constructor, so no reader object is
                // handed back.
                read();
            }
        }
    }
}

using java.nio;

using lornevia.net.util.codecs;
using lornevia.util;

namespace lornevia.net.client
{
    public partial class HttpGateway
    {
        public partial class Markup
        {
            /// <summary>
            /// What the read of the markup gave: the response, a DICOM stream of its presentation
            /// states; null while there is none.
            /// </summary>
            private object content;

            /// <summary>
            /// Hands the markup read from the archive to the listeners of the result: its state is
            /// the response, or null when the series has no markup. Asked once the markup is ready.
            /// </summary>
            public virtual AsyncResult read(object identity)
            {
                ReadResponse response = new ReadResponse(this, identity);
                response.currentState = content;
                response.complete();
                return response;
            }

            /// <summary>
            /// Posts content of the given type (a DICOM stream of presentation states, or AIM XML)
            /// to the save address of the archive; a failure is reported as an error of the series.
            /// A markup without a save address takes nothing.
            /// </summary>
            public virtual void save(ByteBuffer data, string type)
            {
                if (writeURL == null)
                {
                    return;
                }
                httpReader.header(HttpReader.ContentType, type);
                httpReader.post(writeURL, data).notify(saveListener);
            }
        }
    }
}

using System;
using lornevia.util;

namespace lornevia.data.dicom
{
    public partial class DcmStoreSCP
    {
        private partial class RawReader
        {
            /// <summary>
            /// Hands what has arrived of the object to the raw store; true once the object is
            /// read in full or the store failed it.
            /// </summary>
            public virtual bool read()
            {
                if (this.isCompleted())
                {
                    return true;
                }
                try
                {
                    bool last = this.io.isComplete();
                    this.sink.dataAvailable(this.io, last);
                    bool failed = this.isFailure();
                    if (!last && !failed)
                    {
                        return false;
                    }
                }
                catch (java.lang.Exception e)
                {
                    this.readException = e;
                }
                this.complete();
                return true;
            }
        }

        private partial class RawStreamReader
        {
            /// <summary>
            /// Offers the DICOM stream to the store until it has consumed the object; its error
            /// code, if any, becomes the response.
            /// </summary>
            public virtual bool read()
            {
                if (this.isCompleted())
                {
                    return true;
                }
                try
                {
                    if (!this.sink.store(this.io))
                    {
                        return false;
                    }
                    int code = this.sink.getDicomErrorCode();
                    if (code != 0)
                    {
                        this.indication.setResponse(code, this.sink.getDicomErrorComment(), null);
                    }
                    this.sink.close(false);
                }
                catch (java.lang.Exception e)
                {
                    this.readException = e;
                    this.sink.close(true);
                }
                this.complete();
                return true;
            }
        }
    }
}

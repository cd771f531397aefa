/*
 * Adapts a BulkMapping to the BulkStreaming interface. Each getStream call returns a new
 * read-only, forward-only Streamer. On its first read, a Streamer obtains the mapping's address
 * and reads from it through a DcmIO as long as the mapping. When a read comes back short, the
 * stream is disposed and the address released. getState passes the mapping's state through when it
 * has one.
 */
using System;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
[JavaInterfaces("2;lornevia/data/BulkStreaming;lornevia/data/BulkState;")]
public class MappingBulkStreamer : lornevia.data.BulkStreaming, lornevia.data.BulkState
{
    [JavaFlags(0x22)]
    [JavaInterfaces("1;lornevia/data/BulkStream;")]
    [Inner]
    private class Streamer : lornevia.data.BulkStream
    {
        /// <summary>
        /// -1 means not yet fetched. getLength then loads the value once from the mapping.
        /// </summary>
        private int length = -1;
        private lornevia.data.dicom.DcmIO stream = null;
        private bool eof = false;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JavaFlags(0x8002)]
        private lornevia.data.dicom.MappingBulkStreamer dm;
        
        //-----------------------------------------------
        public virtual bool canRead()
        {
            return true;
        }
        
        //-----------------------------------------------
        public virtual bool canWrite()
        {
            return false;
        }
        
        //-----------------------------------------------
        public virtual bool canSeek()
        {
            return false;
        }
        
        //-----------------------------------------------
        public virtual void  setLength(int length)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        //-----------------------------------------------
        public virtual void  setPosition(int pos)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        //-----------------------------------------------
        public virtual System.String getTransferSyntax()
        {
            return dm.getTransferSyntax();
        }
        
        //-----------------------------------------------
        public virtual void write(long buffer, int count)
        {
            throw new java.lang.UnsupportedOperationException();
        }
        
        //-----------------------------------------------
        public virtual int getLength()
        {
            if (length == - 1) {
                length = dm.mapping.getLength();
            }
            return length;
        }
        
        //-----------------------------------------------
        public virtual int getPosition()
        {
            // Before the first read the position is 0, and after release it is the full length,
            // since the stream is gone.
            if (eof) {
                return getLength();
            } else if (stream == null) {
                return 0;
            } else {
                return stream.getPosition();
            }
        }
        
        //-----------------------------------------------
        private void release()
        {
            // The field is cleared before dispose, so any later read or getPosition uses eof
            // rather than the disposed stream. The address is released only when a stream was
            // actually opened.
            eof = true;
            if (stream != null) {
                lornevia.data.dicom.DcmIO s = stream;
                stream = null;
                s.dispose();
                dm.mapping.releaseAddress();
            }
        }
        
        //-----------------------------------------------
        public virtual int read(long buffer, int count) {
            // After eof every read returns 0. The mapping address is obtained lazily, only on the
            // first read.
            if (eof) {
                return 0;
            }
            if (stream == null) {
                stream = new lornevia.data.dicom.DcmIO(dm.mapping.obtainAddress(), getLength(), true);
            }
            int read = (int)(stream.read(buffer, -1, count));
            // A short read counts as the end. For example, with a length of 100 and reads of 64,
            // the second read returns 36, releases the mapping, and later reads return 0.
            if (read < count){
                release();
            }
            return read;
        }
        
        [JavaFlags(0x2)]
        public Streamer(MappingBulkStreamer enclosing) : base()
        {
            dm = enclosing;
            {
                length = - 1;
                eof = false;
            }
        }
        }
    
    private readonly lornevia.data.BulkMapping mapping;
    
    //-----------------------------------------------
    public MappingBulkStreamer(lornevia.data.BulkMapping mapping) : base()
    {
        this.mapping = mapping;
    }
    
    //-----------------------------------------------
    public virtual System.String getFileName()
    {
        return mapping.getFileName();
    }
    
    //-----------------------------------------------
    public virtual lornevia.data.BulkStream getStream()
    {
        // Streams are independent, and each one obtains and releases the mapping address on its
        // own.
        return new MappingBulkStreamer.Streamer(this);
    }

    #region EncodedBulk Members

	public virtual string getTransferSyntax() {
		return mapping.getTransferSyntax();
	}

	#endregion

	public virtual sbyte[] getState() {
	    // Returns null when the wrapped mapping has no state of its own.
	    return mapping is lornevia.data.BulkState ? ((lornevia.data.BulkState) mapping).getState() : null;
	}
}

}

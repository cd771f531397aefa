/*
 * Maps exported image data in two ways. ExportBase wraps an export reply, reports its file, offset
 * and size, and maps the data on first demand, counting obtainAddress against releaseAddress so
 * that the last release disposes the reply and the mapping. ReadExport and WriteExport only fix
 * the direction flags. The NullMapping subclasses stand in where there is no data: their accessors
 * call invalidate, which throws an exception carrying the stored cause.
 */
using System;
using Disposable = lornevia.util.Platform.Disposable;
using lornevia.data;

namespace lornevia.imaging
{
    using ExportReply=lornevia.toolkit.imaging.Raster.ExportReply;
    using BulkMapping=lornevia.data.BulkMapping;
    using Mapping=lornevia.toolkit.Mapping;

    /// <summary> Abstract ExportBase class for providing binary data mapping of images.
    /// 
    /// </summary>
    public abstract partial class ExportBase:Disposable, BulkMapping
    {
        public abstract bool canRead();
        public abstract bool canWrite();

        public virtual string getTransferSyntax()
        {
            return "1.2.840.10008.1.2";
        }

        public virtual string getFileName()
        {
            return reply.@file;
        }

        public virtual int getOffset()
        {
            return reply.offset;
        }

        public virtual int getLength()
        {
            return reply.size;
        }

        /// <summary>
        /// The mapping is created on the first call and shared by later calls, while count grows by
        /// one on each call, so each call needs one matching releaseAddress.
        /// </summary>
        public virtual long obtainAddress()
        {
            count++;
            if (inner == null)
            {
                inner = reply.createMapping();
            }
            return inner.address();
        }

        /// <summary>
        /// For example, two obtainAddress calls and then two releases take count through 1, 2, 1
        /// and 0, and only the second release disposes. After that, reply is null, which
        /// getFileName, getOffset and getLength all read.
        /// </summary>
        public virtual void releaseAddress()
        {
            count -= 1;
            if (count == 0)
            {
                dispose();
            }
        }

        /// <summary>
        /// The null check on reply makes a repeated dispose do nothing. The mapping is only
        /// disposed together with a live reply.
        /// </summary>
        public override void dispose()
        {
            if (reply != null)
            {
                reply.dispose();
                reply = null;
                if (inner != null)
                {
                    inner.dispose();
                    inner = null;
                }
            }
        }
        public override System.String ToString()
        {
            return (new System.Text.StringBuilder(base.ToString()).Append("[").Append(getFileName()).Append(" Offset: ").Append(getOffset()).Append(" Length: ").Append(getLength()).Append(" TS: ").Append(getTransferSyntax()).Append("]")).ToString();
        }

        public ExportReply reply;
        public Mapping inner;
        /// <summary>
        /// Number of obtainAddress calls not yet matched by releaseAddress.
        /// </summary>
        public int count;
    }

    /// <summary> Class for providing readable binary data mapping of blobs.
    /// 
    /// </summary>
    public class ReadExport:ExportBase
    {
        public override bool canRead()
        {
            return true;
        }
        public override bool canWrite()
        {
            return false;
        }
        public ReadExport(ExportReply reply):base(reply)
        {
            return ;
        }
    }

    /// <summary> Class for providing writable binary data mapping of blobs.
    /// 
    /// </summary>
    public class WriteExport:ExportBase
    {
        public override bool canRead()
        {
            return false;
        }
        public override bool canWrite()
        {
            return true;
        }
        public WriteExport(ExportReply reply):base(reply)
        {
            return ;
        }
    }

    /// <summary> Defines various helper calls to be used as a default mapping for "neutering" field values.
    /// 
    /// </summary>
    public abstract class NullMapping:BulkMapping
    {
        /// <summary>
        /// Message passed to the exception that invalidate throws.
        /// </summary>
        public readonly System.String cause;
        public NullMapping(System.String cause)
        {
            this.cause = cause;
        }
        /// <summary>
        /// The direction flags skip invalidate, so callers can test them without triggering the
        /// exception.
        /// </summary>
        public virtual bool canRead()
        {
            return false;
        }
        public virtual bool canWrite()
        {
            return false;
        }
        /// <summary>
        /// Each accessor calls invalidate first, so the placeholder value after it is returned only
        /// if a subclass's invalidate returns normally.
        /// </summary>
        public virtual System.String getFileName()
        {
            invalidate();
            return "";
        }
        public virtual int getOffset()
        {
            invalidate();
            return 0;
        }
        public virtual int getLength()
        {
            invalidate();
            return 0;
        }
        public virtual long obtainAddress()
        {
            invalidate();
            return 0;
        }
        public virtual void  releaseAddress()
        {
            invalidate();
        }
        public virtual System.String getTransferSyntax()
        {
            invalidate();
            return "";
        }

        public abstract void  invalidate();
    }

    /// <summary> Defines various helper calls to be used as a default mapping when a mapping is
    /// out of memory.
    /// 
    /// </summary>
    public class OutOfMemoryMapping:NullMapping
    {
        /// <summary>
        /// Byte count of the request that could not be met.
        /// </summary>
        private readonly int size;
        public OutOfMemoryMapping(System.String cause, int size):base(cause)
        {
            this.size = size;
            return ;
        }
        override public void  invalidate()
        {
            throw new System.OutOfMemoryException(cause);
        }
        /// <summary>
        /// Skips invalidate, so callers can still read the requested length while every other
        /// accessor throws OutOfMemoryException.
        /// </summary>
        public override int getLength()
        {
            return size;
        }
    }

    /// <summary> Defines various helper calls to be used as a default mapping when export of
    /// mapping fails.
    /// 
    /// </summary>
    public class FailedMapping:NullMapping
    {
        public FailedMapping(System.String cause):base(cause)
        {
            return ;
        }
        override public void  invalidate()
        {
            throw new System.InvalidOperationException(cause);
        }
    }
}

/*
 * Exposes an ImageData as a read-only bulk stream source. The constructor fixes the byte length
 * once from the image size and the chosen channel mode. getStream hands out an ImageStream that
 * reads forward through the owner's fill method, keeping its own cursor. Each stream starts at
 * position zero and cannot seek, write or change its length, so a reader that needs the bytes
 * again must ask for a new stream.
 */
using System;

using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.utility;
using java.lang;
using lornevia.util;

namespace lornevia.imaging.data
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/BulkStreaming;")]
    public partial class ImageDataStreaming : BulkStreaming
    {
        /// <summary>
        /// These are the channel modes for rgb: RGB counts three bytes per pixel, and any other
        /// value, including MonoRGB and MonoR, counts one.
        /// </summary>
        public const int RGB = 0;
        public const int MonoRGB = 1;
        public const int MonoR = 2;
        private readonly int rgb;

        private readonly int imageLength;
        private readonly ImageData data;

        public ImageDataStreaming(ImageData data, int rgb)
        {
            this.rgb = rgb;
            this.data = data;
            // For example, a 512 by 512 image gives 786432 bytes in RGB mode and 262144 in MonoRGB
            // or MonoR mode. The size is read only here, so replacing the ImageData's bitmap
            // afterwards does not change length().
            imageLength = data.rows()*data.columns()*(rgb != RGB ? 1 : 3);
        }

        public virtual System.String getTransferSyntax()
        {
            // Every ImageStream reports this same fixed identifier through its own
            // getTransferSyntax.
            return "1.2.840.10008.1.2.1";
        }

        public virtual System.String getFileName()
        {
            // Uses the runtime type name as the file name, so every instance of the same type
            // reports the same name.
            return GetType().ToString();
        }

        public virtual BulkStream getStream()
        {
            // Each call returns a fresh stream with its cursor at zero; streams never share a
            // position.
            return new ImageStream(this);
        }

        //returns buffer size
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public virtual int length()
        {
            return imageLength;
        }

        #region object
        [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
#endregion

        [com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(0x20), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/BulkStream;")]
        public class ImageStream : BulkStream
        {
            private ImageDataStreaming owner;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public int cursor;

            public virtual bool canRead()
            {
                return true;
            }

            public virtual bool canWrite()
            {
                return false;
            }

            public virtual bool canSeek()
            {
                return false;
            }

            public virtual int getLength()
            {
                // The length is the owner's fixed imageLength, whatever the cursor position.
                return owner.imageLength;
            }

            public virtual int getPosition()
            {
                return cursor;
            }

            public virtual void setLength(int length)
            {
                throw new UnsupportedOperationException("read-only stream");
            }

            public virtual void setPosition(int pos)
            {
                // The position only moves through read.
                throw new UnsupportedOperationException("unseekable stream");
            }

            public virtual void write(long buffer, int count)
            {
                throw new UnsupportedOperationException("read-only stream");
            }

            public virtual System.String getTransferSyntax()
            {
                return owner.getTransferSyntax();
            }

            public virtual int read(long buffer, int count)
            {
                // fill is asked for up to count bytes starting at cursor and returns how many it
                // produced. The cursor advances by exactly that number, so a return of zero leaves
                // the position unchanged.
                int len = owner.fill(buffer, cursor, count);
                cursor += len;
                return len;
            }

            public ImageStream(ImageDataStreaming owner)
            {
                this.owner = owner;
                // A null owner throws NullPointerException, because every read, getLength and
                // getTransferSyntax call goes through it.
                if (owner == null)
                    throw new NullPointerException();
                cursor = 0;
            }

            #region object
            [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
#endregion

        }//ImageDataStreaming.ImageStream

    }//ImageDataStreaming

} //lornevia.imaging.data

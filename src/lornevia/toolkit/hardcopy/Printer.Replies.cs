namespace lornevia.toolkit.hardcopy
{
  #region Imports

  using System;
  using System.Collections.Generic;
  using com.ms.vjsharp.cor;
  using com.ms.vjsharp.lang;
  using Double = System.Double;
  using Integer = java.lang.Integer;
  using NegativeArraySizeException = java.lang.NegativeArraySizeException;
  using Object = System.Object;
  using String = System.String;
  using StringBuilder = System.Text.StringBuilder;

  #endregion

  /// <summary>
  /// <code>Printer</code> defines a class to remotely access the printer on the
  /// the server application. It includes the functionality of obtaining
  /// printer information, an individual frame information, and a medium
  /// information hosted by the printer.
  /// </summary>
  public partial class Printer
  {
    /// <summary>
    /// The <code>FormatReply</code> class is used to store the result of a fomat
    /// enquiry. This class is used during the response to the getFormats negotiation
    /// from the client.
    /// </summary>
    [JavaFlags(41)]
    public partial class FormatReply : Reply
    {
      /// <summary>The formats the printer offers.</summary>
      public readonly Format[] formats;

      /// <summary>
      /// The <code>Format</code> class is used to store a format's description and
      /// internal ID.
      /// </summary>
      [JavaFlags(41)]
      public partial class Format
      {
        /// <summary>The format's internal id and its description.</summary>
        public readonly int id;
        public readonly String description;

        [JavaFlags(0)]
        public Format(ReadBuffer message)
        {
          // The field order is fixed: an int id, then a string description.
          this.id = message.getInt();
          this.description = message.getString();

          // Pads to a 4-byte boundary so that the next Format in the reply starts aligned.
          message.align(4);
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
          ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
          return ObjectImpl.jloToString(this);
        }
      }

      [JavaFlags(0)]
      public FormatReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        // Skips a leading int of the reply body that is not used here.
        message.skipInt();

        // The count comes from the server. A negative value is rejected before any entries are
        // read.
        int length = message.getInt();

        int v;
        v = length;
        if (v >= 0)
        {
        }
        else
        {
          throw new NegativeArraySizeException();
        }

        List<Format> list = new List<Format>();

        for (int i = 0; i < length; ++i)
        {
          list.Add(new Format(message));
        }

        this.formats = list.ToArray();
      }
    }

    /// <summary>
    /// The <code>InfoReply</code> class is used to store the result of a info
    /// enquiry. This class is used during the response to the getInfo negotiation
    /// from the client.
    /// </summary>
    [JavaFlags(41)]
    public partial class InfoReply : Reply
    {
      /// <summary>The printer's information text.</summary>
      public readonly String message;

      [JavaFlags(0)]
      public InfoReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        this.message = message.getString();
      }
    }

    /// <summary>
    /// The <code>StatusReply</code> class is used to store the result of a status
    /// enquiry. This class is used during the response to the getStatus negotiation
    /// from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class StatusReply : Reply
    {
      /// <summary>The printer's status text.</summary>
      public readonly String message;

      [JavaFlags(0)]
      public StatusReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        this.message = message.getString();
      }
    }

    /// <summary>
    /// The <code>MediaTypesReply</code> class is used to store the result of a
    /// supported medium enquiry. This class is used during the response to the
    /// getMediaTypes negotiation from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class MediaTypesReply : Reply
    {
      /// <summary>The medium types the printer supports.</summary>
      public readonly String[] media;

      [JavaFlags(0)]
      public MediaTypesReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        int length = message.getInt();

        int v;
        int i;

        v = length;
        if (v >= 0)
        {
        }
        else
        {
          throw new NegativeArraySizeException();
        }

        List<String> list = new List<String>();

        for (i = 0; i < v; ++i)
        {
          list.Add(message.getString());
        }

        this.media = list.ToArray();
      }
    }

    /// <summary>
    /// The <code>MediaSizesReply</code> class is used to store the result of an
    /// available medium size by type enquiry. This class is used during the
    /// response to the getMediaSizes negotiation from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class MediaSizesReply : Reply
    {
      /// <summary>The medium type that was asked about and its sizes.</summary>
      public readonly String type;
      public readonly String[] sizes;

      [JavaFlags(0)]
      public MediaSizesReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        // The type recorded for this request key is removed from the association when the reply is
        // read. Reading the same key twice yields null.
        this.type = ((System.String)proxy.getAssociation().remove(MEDIA_TYPE + this.key));

        int length = message.getInt();

        int v;
        int i;

        v = length;
        if (v >= 0)
        {
        }
        else
        {
          throw new NegativeArraySizeException();
        }

        List<String> list = new List<String>();

        // When there are any sizes, one extra string comes before the list and is discarded. With
        // a count of 0, nothing more is read.
        if (v > 0)
        {
          message.getString();

          for (i = 0; i < v; ++i)
          {
            list.Add(message.getString());
          }
        }

        this.sizes = list.ToArray();
      }
    }

    /// <summary>
    /// The <code>MediaFormatsReply</code> class is used to store the result of an
    /// available medium format by type and size enquiry. This class is used during the
    /// response to the getMediaFormats negotiation from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class MediaFormatsReply : Reply
    {
      /// <summary>The medium type and size that were asked about and their formats.</summary>
      public readonly String type;
      public readonly String size;
      public readonly String[] formats;

      [JavaFlags(0)]
      public MediaFormatsReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        // Both the type and the size stored for this request key are consumed here.
        this.type = ((System.String)proxy.getAssociation().remove(MEDIA_TYPE + this.key));
        this.size = ((System.String)proxy.getAssociation().remove(MEDIA_SIZE + this.key));

        int length = message.getInt();

        int v;
        int i;

        v = length;
        if (v >= 0)
        {
        }
        else
        {
          throw new NegativeArraySizeException();
        }

        List<String> list = new List<String>();

        for (i = 0; i < v; ++i)
        {
          list.Add(message.getString());
        }

        this.formats = list.ToArray();
      }
    }

    /// <summary>
    /// The <code>FrameReply</code> class is used to store the result of a frame
    /// enquiry. This class is used during the response to the getFrameInfo
    /// negotiation from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class FrameReply : Reply
    {
      /// <summary>The frame's geometry.</summary>
      public readonly FrameInfo frameInfo;

      [JavaFlags(0)]
      public FrameReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        message.skipInt();

        this.frameInfo = new FrameInfo(message);
      }

      /// <summary>
      /// Temporary inner class to hold FrameInfo data, before any potential use of
      /// a proper Frame class.
      /// </summary>
      [JavaFlags(41)]
      public partial class FrameInfo
      {
        /// <summary>
        /// The frame size in pixels, the pixel spacing in mm and the printable size in mm, each as
        /// a pair of columns and rows.
        /// </summary>
        public readonly int[] framesize;
        public readonly double[] mmpixel;
        public readonly double[] printsize;

        [JavaFlags(0)]
        public FrameInfo(ReadBuffer message)
        {
          int v;

          v = 2;
          if (v >= 0)
          {
          }
          else
          {
            throw new NegativeArraySizeException();
          }

          // Wire order: two ints for framesize, one skipped int, two doubles for mmpixel, then two
          // doubles for printsize.
          this.framesize = new int[v];
          this.framesize[0] = message.getInt();
          this.framesize[1] = message.getInt();

          message.skipInt();

          v = 2;
          if (v >= 0)
          {
          }
          else
          {
            throw new NegativeArraySizeException();
          }

          this.mmpixel = new double[v];
          this.mmpixel[0] = message.getDouble();
          this.mmpixel[1] = message.getDouble();

          v = 2;
          if (v >= 0)
          {
          }
          else
          {
            throw new NegativeArraySizeException();
          }

          this.printsize = new double[v];
          this.printsize[0] = message.getDouble();
          this.printsize[1] = message.getDouble();
        }

        public FrameInfo(int[] framesize, double[] mmpixel, double[] printsize)
        {
          this.framesize = framesize;
          this.mmpixel = mmpixel;
          this.printsize = printsize;
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
          ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
          return ObjectImpl.jloToString(this);
        }
      }
    }

    /// <summary>
    /// The <code>MediumInfoReply</code> class is used to store the result of a medium
    /// info enquiry. This method is used during the response to the
    /// getMediaTypes negotiation from the client.
    /// </summary>
    [JavaFlags(57)]
    public sealed partial class MediumInfoReply : Reply
    {
      /// <summary>The medium's geometry.</summary>
      public readonly MediumInfo mediumInfo;

      [JavaFlags(0)]
      public MediumInfoReply(Proxy proxy, ReadBuffer message)
        : base(proxy, message)
      {
        // This reply has two leading ints before the medium data, and both are skipped.
        message.skipInt();
        message.skipInt();

        this.mediumInfo = new MediumInfo(message);
      }

      /// <summary>
      /// Temporary inner class to hold MediumInfo data, before any potential use of
      /// a proper Medium class
      /// </summary>
      [JavaFlags(41)]
      public partial class MediumInfo
      {
        /// <summary>The medium's height to width ratio and its widths in mm.</summary>
        public readonly double dimRatio;
        public readonly double[] widthInMM;

        [JavaFlags(0)]
        public MediumInfo(ReadBuffer message)
        {
          this.dimRatio = message.getDouble();
          int i = message.getInt();
          int l;

          // A count of zero or less gives an empty array rather than an error, so a negative count
          // is tolerated here.
          if (i > 0)
          {
            l = i;
            if (l >= 0)
            {
            }
            else
            {
              throw new NegativeArraySizeException();
            }

            List<double> widths = new List<double>();

            for (int j = 0; j < i; ++j)
            {
              widths.Add(message.getDouble());
            }

            this.widthInMM = widths.ToArray();
          }
          else
          {
            l = 0;
            if (l >= 0)
            {
            }
            else
            {
              throw new NegativeArraySizeException();
            }

            this.widthInMM = new double[l];
          }
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
          ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
          return ObjectImpl.jloToString(this);
        }
      }
    }
  }
}

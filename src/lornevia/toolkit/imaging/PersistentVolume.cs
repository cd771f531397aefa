/*
 * Acts as the client proxy for a server-side persistent volume object of class
 * PR_PERSISTENTVOLUME. read and write send option sets and a file name to the server. A finished
 * read comes back as event PRE_PERSVOL_READ_FINISHED, which constructEvent decodes into a
 * ReadEvent holding geometry and one Raster per slice. Errors whose major code is ParameterError
 * or InternalError become warning objects that turn minor codes into readable text. An upstream
 * volume is attached through setInput.
 */
using System;
using java.lang;
using lornevia.toolkit.utility;


namespace lornevia.toolkit.imaging
{
  public sealed class PersistentVolume: Proxy, Topology.VolumeExporter
  {
	private const int PR_PERSISTENTVOLUME      = 4200;
	
	/* messages to server */
	
	public sealed class ToServer: Ordinal
	{ public static readonly ToServer TO_SERVER_BASE = new ToServer("TO_SERVER_BASE", PR_PERSISTENTVOLUME);
	  /// <summary>
	  /// Each message id follows its predecessor, so READ is 4201 and WRITE is 4202.
	  /// </summary>
	  public static readonly ToServer READ           = new ToServer("READ", TO_SERVER_BASE.value + 1);
	  public static readonly ToServer WRITE          = new ToServer("WRITE", READ.value + 1);
	  private ToServer(string name, int value) : base(name, value)
	  {
	  }
    }

    /// <summary>
    /// Event ids are the class id times 1000 plus an offset, giving 4200302 here.
    /// </summary>
    private const int PRE_PERSVOL_READ_FINISHED = PR_PERSISTENTVOLUME * 1000 + 302;

	public static PersistentVolume newInstance(ImagingConnection connection)
	{ PersistentVolume pv = new PersistentVolume(connection);
	  return pv;
	}
	
	public sealed class ReadEvent: Proxy.Event
	{
	  private readonly int        nslice;
	  private readonly Vector     origin;
	  private readonly Vector     rowdir;
	  private readonly Vector     coldir;
	  private readonly Format     format;
	  private readonly int        bits_per_pixel;
	  private readonly int        bits_skip;
	  private readonly int        status;  
	  private readonly Raster[]   raster;
	  
	  /// <summary>
	  /// Decoding order must match the server message: status, slice count, format code, bits per
	  /// pixel, skipped bits, one discarded int, nine doubles for origin, row and column
	  /// directions, then nslice rasters.
	  /// </summary>
	  public ReadEvent(Proxy source, ReadBuffer message) : base(source, message)
	  { status = message.getInt();
		nslice = message.getInt();
		int fmt = message.getInt();
		// Codes 1, 3 and 5 select their matching Format. Every other code, for example 0, 2 or 4,
		// falls back to Grey.
		if      (fmt == 1) format = Format.TrueColor;
		else if (fmt == 3) format = Format.GreyScalar;
		else if (fmt == 5) format = Format.GreySigned;
		else               format = Format.Grey;
		bits_per_pixel  = message.getInt();
		bits_skip  = message.getInt();
		message.getInt();
		
	    origin = new Vector(message.getDouble(), message.getDouble(), message.getDouble());
	    rowdir = new Vector(message.getDouble(), message.getDouble(), message.getDouble());
	    coldir = new Vector(message.getDouble(), message.getDouble(), message.getDouble());
		
	    raster = new Raster[nslice];
	    // Every Raster reads its own fields from the same buffer, so slices must be decoded in
	    // wire order.
	    for (int i = 0; i < nslice; i++) raster[i] = new Raster(this, message);
	  }

	  public Vector getOrigin()                           { return origin; }
	  
	  public Vector getRowdir()                           { return rowdir; }
	  public Vector getColdir()                           { return coldir; }
	  
	  public int    getNumSlices()                        { return nslice; }
	  
	  public Format getFormat()                           { return format; }
	  public int    getBitsPerPixel()                     { return bits_per_pixel; }
	  public int    getBitsSkipped()                      { return bits_skip; }
	  
	  /// <summary>
	  /// The per-slice getters index the raster array directly, so index must lie in 0 to
	  /// getNumSlices()-1.
	  /// </summary>
	  public Vector getCoord(int index)                   { return raster[index].coord; }
	  
	  public int    getNx(int index)                      { return raster[index].nx; }
	  public int    getNy(int index)                      { return raster[index].ny; }
	  
	  public int    getSigned(int index)                  { return raster[index].signed; }
	  public float  getScalar(int index)                  { return raster[index].scalar; }
	  
	  public double[] getPixelSpacing()                   { return null; }


	  private class Raster
	  {
        public readonly Vector coord;  
        public readonly int    nx, ny;			 
        public readonly float  scalar;   
        public readonly int    signed;
         
        public Raster(ReadEvent owner, ReadBuffer message)
	    { coord = new Vector(message.getFloat(), message.getFloat(), message.getFloat());
	      nx = message.getInt(); ny = message.getInt(); signed = message.getInt();
	      scalar = message.getFloat();
		}
	  }

      /// <summary>
      /// Values match the wire codes tested in the ReadEvent constructor, so 2 and 4 have no
      /// constant.
      /// </summary>
      public sealed class Format : Ordinal
      { private static java.util.Vector ordinals = new java.util.Vector();

        public static readonly Format Grey       = new Format("Grey", 0);
        public static readonly Format TrueColor  = new Format("TrueColor", 1);
        public static readonly Format GreyScalar = new Format("GreyScalar", 3); 
        public static readonly Format GreySigned = new Format("GreySigned", 5);

        private Format(string name, int value) : base(name, value, ordinals)
        {
        }
      }
	}


	public class BaseError: Proxy.BaseError
	{
	  /// <summary>
	  /// The error base is 4200400. Because its two low bits are zero, ParameterError is 4200401
	  /// and InternalError is 4200402.
	  /// </summary>
	  private const int PR_ERR_PERSVOL = PR_PERSISTENTVOLUME * 1000 + 400;
	  
	  public const int ParameterError = PR_ERR_PERSVOL | 1;
	  public const int InternalError  = PR_ERR_PERSVOL | 2;

      public BaseError(PersistentVolume owner, ReadBuffer message) : base(owner, message)
      {}
    }
      
	public class ParameterWarning: BaseError
	{
	  public const int Okay                  = 0;
	  public const int InvalidFormat         = 1;
	  public const int InvalidNumberOfSlices = 2;
	  public const int InvalidBitsPerPixel   = 3;
	  public const int InvalidSkipBits       = 4;
	  public const int InvalidGeometry       = 5;
	
      public ParameterWarning(PersistentVolume owner, ReadBuffer message) : base(owner, message)
      {}

	  public override string specific()
	  { string str;
		switch (getMinor())
		{ case Okay:                  str = "... Okay"; break;
		  case InvalidFormat:         str = "... Invalid raster format"; break;
		  case InvalidNumberOfSlices: str = "... Invalid number of slices"; break;
		  case InvalidBitsPerPixel:   str = "... Invalid bits-per-pixel"; break;
		  case InvalidSkipBits:       str = "... Invalid skip bits"; break;
		  case InvalidGeometry:       str = "... Invalid stack geometry"; break;
		  // Unlisted minor codes keep their number, so minor 9 gives "... Invalid parameter [9]".
		  default:                    str = new StringBuffer().append("... Invalid parameter [").append(Integer.toString(getMinor())).append("]").ToString(); break;
		}
		return str;
	  }	  
    }

	public class InternalWarning: BaseError
	{
	  public const int Sink              = 1000; 
	  public const int Bounds            = 1001;
	  public const int Machine           = 1002;
	  public const int Resolve           = 1003;     
	  public const int Mem               = 1004; 
	  public const int Stream            = 1005;
	  public const int Bitplane          = 1006;
	  public const int VolOp             = 1007;
	  public const int VolStream         = 1008;
	  public const int VolPlane          = 1009;
	  public const int FScalar           = 1010;    
	  public const int VolNav            = 1011;
	  public const int ConcurrentSlice   = 1012;
	  public const int NotEnoughSlices   = 1013;

      public InternalWarning(PersistentVolume owner, ReadBuffer message) : base(owner, message)
      {}

	  public override string specific()
	  { string str;
		switch (getMinor())
		{ case Sink:            str = "... Missing sink"; break;
		  case Bounds:          str = "... Bounds error"; break;
		  case Machine:         str = "... State machine error"; break;
		  case Resolve:         str = "... Error resolving state machine"; break;
		  case Mem:             str = "... Mem error"; break;
		  case Stream:          str = "... Stream op error"; break;
		  case Bitplane:        str = "... Bitplane error"; break;
		  case VolOp:           str = "... Volop error"; break;
		  case VolStream:       str = "... Volume stream error"; break;
		  case VolPlane:        str = "... Volume plane error"; break;
		  case FScalar:         str = "... Non-uniform volume error"; break;
		  case VolNav:          str = "... Navigation buffer is missing"; break;
		  case ConcurrentSlice: str = "... Concurrent slices have been passed from upstream"; break;
		  case NotEnoughSlices: str = "... Not enough slices to meet minimum request"; break;
		  // Codes outside 1000 through 1013 are shown as numbers, for example "... Internal
		  // warning [7]".
		  default:              str = new StringBuffer().append("... Internal warning [").append(Integer.toString(getMinor())).append("]").ToString(); break;
		}
		return str;
	  }	  
    }


    private Topology.VolumeExporter sourcevol;

	/// <summary>
	/// Passes the old and new source to setInput with index 18 and keeps the returned proxy as the
	/// current source.
	/// </summary>
	public void           addSourceVolume(Topology.VolumeExporter sourcevol)            { this.sourcevol = (Topology.VolumeExporter) setInput((Proxy) this.sourcevol, (Proxy) sourcevol, 18); }
	public Topology.VolumeExporter  getSourceVolume()                                   { Topology.VolumeExporter newsourcevol = sourcevol; return newsourcevol; }

	/// <summary>
	/// Packs the options before the file name; the server reads them in that order. WRITE uses the
	/// same layout.
	/// </summary>
	public void           read(PVOptions options, string filename)                      { new Specific(me(), ToServer.READ.value).pack(options).pack(filename).send(); }
	public void           write(PVOptions options, string filename)                     { new Specific(me(), ToServer.WRITE.value).pack(options).pack(filename).send(); }

    /// <summary>
    /// Listeners receive the ReadEvent built by constructEvent when a read finishes.
    /// </summary>
    public void           addReadEventListener(Proxy.Listener listener)                 { addEventListener(PRE_PERSVOL_READ_FINISHED, listener); }
	public void           removeReadEventListener(Proxy.Listener listener)              { removeEventListener(PRE_PERSVOL_READ_FINISHED, listener); }


    public override Proxy.Event constructEvent(int type, ReadBuffer message)
	{ Proxy.Event evt;
	  switch (type)
	  { case PRE_PERSVOL_READ_FINISHED: evt = new ReadEvent(this, message); break;
	    // Any other event type yields null rather than being passed to the base proxy.
	    default:                        evt = null; break;
	  }
	  return evt;
	}

    public override Proxy.Error constructError(int major, int minor, ReadBuffer message)
	{ Proxy.Error error;
	  // Dispatch is on the major code alone. The minor code is read later by the warning's
	  // specific().
	  switch (major)
	  { case BaseError.ParameterError: error = new ParameterWarning(this, message); break;	  
        case BaseError.InternalError:  error = new InternalWarning(this, message); break;
        default:                       error = base.constructError(major, minor, message); break;
	  }
	  return error;
	}


	private sealed class PVOptionConstants: Ordinal
	{ public static readonly PVOptionConstants Tuple = new PVOptionConstants("Unknown", Topology.ResourceConstants.Tuple.value + 250 + (1 << 5));

	  private PVOptionConstants(string name, int value) : base(name, value) {}
	}
	

	public class PVOptions: Options
	{
      public PVOptions() {}

	  private PVOptions(Options inner) : base(inner) {}
		
	  /// <summary>
	  /// Both setters write the same key, with 5 for shaded and 0 for unshaded8, and return this so
	  /// calls can be chained.
	  /// </summary>
	  public virtual PVOptions setShaded()    { add(PVOptionConstants.Tuple.value, 5); return this; }

	  public virtual PVOptions setUnshaded8() { add(PVOptionConstants.Tuple.value, 0); return this; }


	  /// <summary>
	  /// Unpacks total entries from the buffer and wraps them as a plain Options, not a PVOptions.
	  /// </summary>
	  public static Options construct(ReadBuffer message, int total)
		{ Options opts = new Options(Options.unpack(message, total));
		  return opts;
		}
	}




	/// <summary>
	/// sourcevol stays null until addSourceVolume attaches an input.
	/// </summary>
	public PersistentVolume(Connection connection) : base(connection, PR_PERSISTENTVOLUME)
	{ sourcevol = null;
	}
  }
}

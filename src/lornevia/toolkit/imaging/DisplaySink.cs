/*
 * Acts as the client-side proxy for a server object of class KLASS that turns an upstream display
 * exporter's output into an image. Message, event and property names become integer ids through a
 * Names table, which is fetched from the connection's association under NAMES with NamesFactory
 * supplied to build it. Property setters send typed integer arrays. Export sends a REQUEST and
 * returns an AsyncReply at once. When a REPLY message arrives, constructReply builds an
 * ExportReply, and disposing that reply sends RELEASE with the lock value it carried.
 */
using System;

using java.awt;
using java.awt.geom;
using java.lang;

using lornevia.util;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	public class DisplaySink: Proxy
	{
		private const int    KLASS           = 200801;
		private const string NAMES           = "..oereserved.DisplaySink.Names";
		private static readonly Association.Factory FACTORY = new NamesFactory();
		
		private const string DIMENSION       = "DisplaySink.Property.DIMENSION";
		private const string FORMAT          = "DisplaySink.Property.FORMAT";
		private const string SCHEME          = "DisplaySink.Property.SCHEME";
		private const string GREYDEPTH       = "DisplaySink.Property.GREYDEPTH";
		private const string COLORSHIFT      = "DisplaySink.Property.COLORSHIFT";

		private const string REQUEST         = "DisplaySink.Message.REQUEST";
		private const string REPLY           = "DisplaySink.Message.REPLY";
		private const string RELEASE         = "DisplaySink.Message.RELEASE";
		
		public  const string CONTENT         = "DisplaySink.Event.CONTENT";


		public static DisplaySink newInstance(ImagingConnection connection)
		{ connection.getAssociation().get(NAMES, FACTORY, connection);
		  return new DisplaySink(connection);
		}

		private sealed class Names: Atoms
		{ private const int ALIAS = 500000;

		  public Names(Connection connection) : base(connection) { }
		   /// <summary>
		   /// Each id is the shared atom value shifted by ALIAS. For example, if the base table
		   /// gives 7, this returns 500007.
		   /// </summary>
		   public override int get(string name) { int n = ALIAS + base.get(name); return n; }
		}
		private readonly Names _names;
		
		public sealed class Format: IntEnum
		{
			public static readonly Format Unknown  = new Format("Unknown",  0);
			public static readonly Format Pseudo1  = new Format("Pseudo1",  1);
			public static readonly Format Pseudo8  = new Format("Pseudo8",  2);
			public static readonly Format Gray16   = new Format("Gray16",   3);
			public static readonly Format Color32  = new Format("Color32",  4);
			public static readonly Format Color555 = new Format("Color555", 5);
			public static readonly Format Color565 = new Format("Color565", 6);
			public static readonly Format Color24  = new Format("Color24",  7);
			
			private static readonly Format[] _all = {
				Unknown, Pseudo1, Pseudo8, Gray16, Color32, Color555, Color565, Color24
			};
			
			private Format(string name, int value): base(name, value) {}
			
			/// <summary>
			/// Looks the wire value up in _all, so 0 through 7 map to Unknown through Color24 in
			/// declaration order.
			/// </summary>
			public static Format fromValue(int value) { Format e = (Format) IntEnum.fromValue(_all, value); return e; }
			public static Format parse    (string value) { Format e = (Format) IntEnum.parse    (_all, value); return e; }
		}


		// Exporter

		public class ExportReply: Proxy.Reply, System.IDisposable
		{
		  private int _lock;

		  public readonly int         width;
		  public readonly int         height;
		  public readonly int         stride;
		  public readonly string      name;
		  public readonly int         length;
		  public readonly int         offset;	
		  private readonly long       address;
		  public readonly Format      format;  

		  public readonly Vector      row;
		  public readonly Vector      column;
		  public readonly Point2D     TLa;
		  public readonly Point2D     BRa; 
		  public readonly Point2D     TLs;
		  public readonly Point2D     BRs;  

		  /// <summary>
		  /// Reads fields in strict wire order: a skipped int, the lock, four ints, the format
		  /// code, two ints, a long address, four points as x,y double pairs, two packed vectors
		  /// and then the name. Decoder below must consume the same sequence.
		  /// </summary>
		  public ExportReply(Proxy me, ReadBuffer mess) : base(me, mess)
		  { mess.skipInt();
			_lock = mess.getInt();

			width = mess.getInt();
			height = mess.getInt();
			stride = mess.getInt();
			format = Format.fromValue(mess.getInt());
			length = mess.getInt();
			offset = mess.getInt();
			address = mess.getLong();
			
			TLa = new Point2D.Double(mess.getDouble(), mess.getDouble());
			BRa = new Point2D.Double(mess.getDouble(), mess.getDouble());
			TLs = new Point2D.Double(mess.getDouble(), mess.getDouble());
			BRs = new Point2D.Double(mess.getDouble(), mess.getDouble());
			
			row    = Vector.unpack(mess);
			column = Vector.unpack(mess);
			
			name = mess.getString();
		  }
	
		  /// <summary>
		  /// A zero lock means nothing is held, so only the first Dispose of a reply with a nonzero
		  /// lock sends RELEASE. _lock is cleared before sending, so a repeated Dispose returns
		  /// early.
		  /// </summary>
		  public virtual void Dispose() 
		  { if (_lock == 0) return;
		    int held = _lock; _lock = 0;
		    DisplaySink me = (DisplaySink) proxy;
		    Specific release = new Specific(proxy, me._names.get(RELEASE));
		    release.pack(held).send();
		  }
				
		  /// <summary>
		  /// Reports the raw address only when the connection is a peer; any other connection gets
		  /// 0.
		  /// </summary>
		  public virtual long Address { get { long addr = (!proxy.connection.isPeer()) ? 0 : address;  return addr; } }
								
		  public sealed class Decoder: Proxy.ReplyDecoder
		  {
		    /// <summary>
		    /// Mirrors ExportReply's read order for diagnostic text. The eight doubles and two
		    /// vectors are read and discarded only to reach the trailing name.
		    /// </summary>
		    public override StringBuffer decode(ReadBuffer message, StringBuffer sb)
		    { sb = base.decode(message, sb);
			  sb.append(": ").append(java.lang.Class.FromType(typeof(DisplaySink.ExportReply)).getName()).append(" ... ");
		      message.skipInt();
			  sb.append("lock: ").append(message.getInt());
			  sb.append(", width: ").append(message.getInt());
			  sb.append(", height: ").append(message.getInt());
			  sb.append(", stride: ").append(message.getInt());
			  sb.append(", format: ").append(Format.fromValue(message.getInt()));
			  sb.append(", length: ").append(message.getInt());
			  sb.append(", offset: ").append(message.getInt());
			  sb.append(", address: ").append(message.getLong());

			  message.getDouble();
			  message.getDouble();
			  message.getDouble();
			  message.getDouble();
			  
			  message.getDouble();
			  message.getDouble();
			  message.getDouble();
			  message.getDouble();
			  
			  Vector.unpack(message);
			  Vector.unpack(message);
			  
			  sb.append(", name: ").append(message.getString());
			  return sb;
		    }
		  }
		}
		
		// Change Event

		public class ChangeEvent: Proxy.Event
		{
		  public ChangeEvent(DisplaySink sink, Proxy me, ReadBuffer message) : base(me, message)
		  {
		  }
		}




		/// <summary>
		/// Passes KLASS to the base proxy and resolves the same association entry that newInstance
		/// requests before it.
		/// </summary>
		public DisplaySink(ImagingConnection connection) : base(connection, KLASS)
		{ _names = (Names) connection.getAssociation().get(NAMES, FACTORY, connection);
		}

		public Topology.DisplayExporter _input;
		/// <summary>
		/// The setter hands the current and new exporter to setInput with index 2 and stores
		/// whatever setInput returns.
		/// </summary>
		public virtual Topology.DisplayExporter  Input { get { Topology.DisplayExporter ex = _input; return ex; } set { _input = (Topology.DisplayExporter) setInput((Proxy) _input, (Proxy) value, 2); } }


		private const int DB_LEVEL = 501;
		public int _trace;
		public virtual int  TraceLevel { get { int level = _trace; return level; }
								   // Stores the level locally, then sends it under the fixed id
								   // DB_LEVEL, which is not translated through _names.
								   set { _trace = value; 
										 Specific command = new Specific(this, DB_LEVEL);
										 command.pack(value).send();
									   }
								 }


		// Set display image inset

		public virtual Dimension Dimension { set { setProperty(_names.get(DIMENSION), _names.get("IAP_INTEGERS"), new int[]{value.width, value.height}); } }

		// Set display image format

		public virtual Format DisplayFormat { set { setProperty(_names.get(FORMAT), _names.get("IAP_INTEGER"), new int[]{value.intValue()}); } }

		// Set Color Scheme

		public virtual ScreenDisplay.Scheme ColorScheme { set { setProperty(_names.get(SCHEME), _names.get("IAP_INTEGER"), new int[]{value.value}); } }

		// Set grey bit depth

		public virtual int GreyDepth { set { setProperty(_names.get(GREYDEPTH), _names.get("IAP_INTEGER"), new int[]{value}); } }

		// Set true colour shift
		
		public virtual int[] ColorShift { set { if (value == null) removeProperty(_names.get(COLORSHIFT));
										 else		       setProperty(_names.get(COLORSHIFT), _names.get("IAP_INTEGERS"), value);
									  }
								  }

		/// <summary>
		/// addListener registers the async result with the caller's token, and its return value is
		/// packed into the request. The method returns before any reply arrives, and the result
		/// completes when the matching REPLY is dispatched.
		/// </summary>
		public virtual AsyncResult Export(object token)
		{ AsyncReply async = new AsyncReply(this);
		  Specific request = new Specific(this, _names.get(REQUEST));
		  request.pack(addListener(async, token)); request.send();
		  return async;
		}





		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{ Proxy.Reply reply;
		  // Only the REPLY id produces an ExportReply; every other type falls back to the base
		  // proxy.
		  if (type == _names.get(REPLY)) reply = new ExportReply(this, message);

		  else reply = base.constructReply(type, message);
		  return reply;
		}
		
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{ Proxy.Event evt;
		  // CONTENT events become ChangeEvent, and other types go to the base proxy.
		  if (type == _names.get(CONTENT)) evt = new ChangeEvent(this, this, message);

		  else evt = base.constructEvent(type, message);
		  return evt;
		}
		
		public virtual void addContentListener(Proxy.Listener listener)      { addEventListener(_names.get(CONTENT), listener); }
		public virtual void removeContentListener(Proxy.Listener listener)   { removeEventListener(_names.get(CONTENT), listener); }

		

		public class NamesFactory: Association.Factory
		{ public virtual object newInstance(string key, object arg)
		    { ImagingConnection connection = (ImagingConnection) arg;
				
			  Names names = new Names(connection);
			  // Preloads the property and message names so their ids are resolved together when
			  // the table is built.
			  names.preload(new string[]{DIMENSION, FORMAT, SCHEME, GREYDEPTH, REQUEST, REPLY, RELEASE, COLORSHIFT});

			  Configurator config = Configurator.getInstance(connection);		    
		      // Registers configuration keys built from KLASS, such as "Object.200801.Name", and
		      // flushes them.
		      config.putItem("Object." + KLASS + ".Name", "DisplaySink");
		      config.putItem("Object." + KLASS + ".Path", "PixelMarshaller");
		      config.flush();
		      
		      // Registers ExportReply.Decoder under the REPLY id so these replies can be rendered
		      // as text.
		      Proxy.registerReplyDecoder(1, names.get(REPLY), new ExportReply.Decoder());

			  return names;
		    }
		}
	}
}

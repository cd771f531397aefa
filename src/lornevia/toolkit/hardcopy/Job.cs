/*
 * Builds and submits a print job to the hardcopy server as a proxy that sends numbered messages.
 * newInstance creates the job and at once sends its options as a flat list of key and value
 * strings. Frames are then inserted or appended, and submit sends the enqueue message once and
 * closes the job, after which insert or submit throws. The server's queued answer becomes a
 * SubmitReply, routed back by the listener key that submit stored.
 */
using System;

namespace lornevia.toolkit.hardcopy
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Drawing;
	
	using lornevia.toolkit.utility;
	
	public sealed  class Job : Proxy
	{
		/// <summary>
		/// Filled only by createFrame; adding a frame here sends nothing to the server.
		/// </summary>
		public System.Collections.ArrayList frames;
		public bool closed;
		/// <summary>
		/// Listener key set by submit; SubmitReply.readKey returns it so the queued reply reaches
		/// that listener.
		/// </summary>
		public int key;
		
		// HCJ messages
		private const int HCJ_ENQUEUE = 505;
		private const int HCJ_QUEUED = 101;
		private const int HCJ_INSERT = 503;
		private const int HCJ_OPTIONS = 502;
		
		public static Job newInstance(HardcopyConnection connection, Job.Options options)
		{
			Job job = new Job(connection);
			return job.setOptions(options);
		}
		
		private sealed class Specific : Proxy.Specific
		{
			private Job owner;
			public Specific(Job a, int type) : base(a.me(), type)
			{
				this.owner = a;
			}
		}
		public Job(Connection connection) : base(connection, HCJ_INSERT)
		{
			frames = new System.Collections.ArrayList(1);
			closed = false;
		}
		
		public Frame createFrame(string name)
		{
			Frame frame = Frame.newInstance(this, name);
			frames.Add(frame);
			return frame;
		}
		
		/// <summary>
		/// Only the queued message gets a reply object; every other type gives null.
		/// </summary>
		public override Reply constructReply(int type, ReadBuffer message)
		{
			switch (type)
			{
				
				case HCJ_QUEUED: 
					return new SubmitReply(this, message);
				
				default: 
					return null;
				
			}
		}
		
		public void  validate()
		{
			if (closed)
			{
				throw new System.InvalidOperationException("job already closed");
			}
		}
		
		public void  submit(Proxy.Listener listener, System.Object token)
		{
			validate();
			// Closed is set before the enqueue message is sent, so a second submit or a later
			// insert fails in validate.
			closed = true;
			key = addListener(listener, token);
			new Specific(this, HCJ_ENQUEUE).send();
		}
		
		public  void  insert(Frame frame, Frame before)
		{
			validate();
			// Field order is frame handle, before handle, frame name, before name; with no before
			// frame, 0 and an empty string are packed.
			new Specific(this, HCJ_INSERT).
				pack(frame.handle).pack((before != null)?before.handle:0).
				pack(frame.getName()).pack((before != null)?before.getName():"").
				send();
		}
		public  void  append(Frame frame)
		{
			insert(frame, null);
		}
		
		private Job setOptions(Options options)
		{
			System.String[] all = options.getOptions();
			Specific msg = new Specific(this, HCJ_OPTIONS);
			// The count packed is the number of strings, twice the number of options: two options
			// pack 4, then key, value, key, value.
			msg.pack(all.Length);
			for (int i = 0; i < all.Length; i++)
				msg.pack(all[i]);
			
			msg.send();
			
			return this;
		}
		public class SubmitReply:Proxy.Reply
		{
			public readonly Status status;
			public readonly int jobid;
			public SubmitReply(Proxy proxy, ReadBuffer message):base(proxy, message)
			{
				// Status comes first on the wire, then the job id.
				status = Status.lookup(message.getInt());
				jobid = message.getInt();
			}
			public override int readKey(ReadBuffer message)
			{
				return ((Job) proxy).key;
			}
			
			public class Status:Ordinal
			{
				
				/// <summary>
				/// Each Status constant registers in this vector, and lookup resolves wire values
				/// against it, so reordering the constants could change the mapping.
				/// </summary>
				private static readonly java.util.Vector ordinals = new java.util.Vector();
				public static readonly Status Success = new Status("Success");
				public static readonly Status Retry = new Status("Retry");
				public static readonly Status Error = new Status("Error");
				public static readonly Status Pending = new Status("Pending");
				public new object MemberwiseClone()
				{
					return base.MemberwiseClone();
				}
				
				private Status(System.String name):base(name, ordinals)
				{
				}
				public new static Status lookup(int value)
				{
					return (Status) Ordinal.lookup(value, ordinals);
				}
                
			}
		}
		public class Options
		{
			public System.Collections.IDictionary options;
			
			// HCJ options
			public class Keys
			{
				public Keys()
				{
				}
				public override System.String ToString()
				{
					return this.GetType().FullName + "@" + System.Convert.ToString(this.GetHashCode(), 16);
				}
				public new virtual object MemberwiseClone()
				{
					return base.MemberwiseClone();
				}
				
				public const string Printer = "printer";
				public const string Priority = "priority";
				public const string Copies = "copies";
				public const string Format = "format";
				public const string HorizontalMagnification = "hmag";
				public const string VerticalMagnificaton = "vmag";
				public const string GammaCorrection = "gamma";
				public const string Interpolation = "interp";
				public const string BitDepth = "depth";
				public const string Resolution = "resolution";
				public const string Orientation = "orientation";
				public const string MediaSize = "mediasize";
				public const string MediaLength = "medialength";
				public const string MediaWidth = "mediawidth";
				public const string MediaSource = "mediasource";
				public const string PrintQuality = "printquality";
				public const string Color = "color";
				public const string Duplex = "duplex";
				public const string YResolution = "yresolution";
				public const string TrueType = "truetype";
				
				public const string Collate = "collate";
				public const string MediaType = "mediatype";
				public const string DitherType = "dithertype";
				public const string Header = "header";
				public const string Footer = "footer";
				public const string PresentationLut = "preslut";
				public const string Illumination = "illumination";
				public const string Ambient = "ambient";
				public const string ConfigurationInformation = "confinfo";
			}
			public virtual void  setPrinter(System.String value)
			{
				add("printer", value);
			}
			public virtual void  add(System.String key, System.Object value)
			{
				// Setting an existing key replaces its value.
				options[key] = value;
			}
			/// <summary>
			/// A missing key gives null rather than an error.
			/// </summary>
			public virtual System.Object remove(System.String key)
			{
				System.Object value = options[key];
				options.Remove(key);
				return value;
			}
			public virtual System.Object get(System.String key)
			{
				return options[key];
			}
			
			public virtual System.String[] getOptions()
			{
				// Values go through Convert.ToString, so a boxed int becomes its decimal text, a
				// null value becomes an empty string and a GammaCorrection uses its ToString.
				System.String[] pairs = new System.String[options.Count * 2];
				lock (options)
				{
					int i = 0;
					// The SortedList keeps ordinal key order, so "copies" is sent before "printer"
					// whatever order they were added in.
					for (System.Collections.IEnumerator iter = options.Keys.GetEnumerator(); iter.MoveNext(); )
					{
						System.Object key = iter.Current;
						pairs[i++] = ((System.String) key);
						pairs[i++] = System.Convert.ToString(options[key]);
					}
				}
				return pairs;
			}
			
			public override System.String ToString()
			{
				// Lists only the keys, each on its own tab-indented line; values are left out.
				System.Text.StringBuilder sb = new System.Text.StringBuilder("\n");
				lock (options)
				{
					System.String str1;
					foreach (string s in options.Keys)
					{
						str1=s;
						sb.Append("\t").Append(str1).Append("\n");
					}
				}
				return sb.ToString();
			}
			
			public Options()
			{
				options = new System.Collections.SortedList(System.StringComparer.Ordinal);
			}
			public new virtual object MemberwiseClone()
			{
				return base.MemberwiseClone();
			}
			
			public class GammaCorrection
			{
				public readonly double crossover;
				public readonly double coefficient;
				public GammaCorrection(double crossover, double coefficient)
				{
					this.crossover = crossover;
					this.coefficient = coefficient;
				}
				
				public override System.String ToString()
				{
					// Coefficient is written before crossover, the reverse of the constructor
					// order: new GammaCorrection(0.5, 2.2) gives "#2.2:0.5".
					return new System.Text.StringBuilder("#").Append(coefficient).Append(":").Append(crossover).ToString();
				}
				public virtual void  add(Options opts)
				{
					// Stores the object itself under "gamma"; it becomes text only when getOptions
					// runs.
					opts.add("gamma", this);
				}
				public new virtual object MemberwiseClone()
				{
					return base.MemberwiseClone();
				}
			}
		}
		public class DiskOptions : Options
		{
			public virtual void  setFormat(int value)
			{
				// Stored as a boxed int and sent as decimal text.
				add("format", (int) value);
			}
			public virtual void  setPrefix(System.String value)
			{
				add("prefix", value);
			}
			public virtual void  setFile(System.String value)
			{
				add("file", value);
			}
			public virtual void  setGammaCorrection(Options.GammaCorrection value)
			{
				value.add(this);
			}
		}
	}
}

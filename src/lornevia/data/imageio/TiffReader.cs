/*
 * Turns each image directory of a TIFF file into one dataset on a DataTransformer, attaching pixel
 * data as a reference to byte ranges of the file rather than as copied bytes. read calls add for
 * each directory, which runs start (open the dataset and let the Sequencer write identity
 * attributes), then translate for every entry, then finish (attach the pixel bulk and close the
 * dataset). translate leaves nplanes on the reader for finish to use, and DefaultSequencer reads
 * imageNumber and defaultThickness, so these steps rely on shared reader state and must run in
 * that order. newBulkInstance checks the strip table and picks one memory mapping for contiguous
 * strips, else a strip-by-strip stream.
 */
namespace lornevia.data.imageio
{
	using DataTransformer = lornevia.data.DataTransformer;
	using Platform = lornevia.util.Platform;
	using DicomUIDGenerator = lornevia.data.dicom.DicomUIDGenerator;
	using ContextBroker = lornevia.core.ContextBroker;
	using Bulk = lornevia.data.model.Bulk;
	using Logger = lornevia.util.Logger;
    using System.ComponentModel;
	
	public partial class TiffReader
	{
		/// <summary>
		/// Exposes one contiguous byte range of the file as a read-only memory mapping, created on
		/// the first obtainAddress and torn down when the last holder releases it.
		/// </summary>
		public class TiffBulkMapping : BulkMapping
		{
			public TiffBulkMapping(TiffReader enclosing, System.String filePath, long ofs, long length, System.String syntax)
			{
				InitBlock(enclosing);
				mutex = new System.Object();
				file = new java.io.File(filePath);
				// The channel is opened here at once; releaseAddress closes it and obtainAddress
				// reopens it when it is null, so a mapping can be obtained again after a full
				// release.
				java.io.RandomAccessFile raf = new java.io.RandomAccessFile(file, "r");
				channel = lornevia.util.Platform.Nio.Channels.getChannel(raf);
				this.length = length;
				this.ofs = ofs;
				this.syntax = syntax;
			}
			private void  InitBlock(TiffReader enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			
			virtual public bool canRead()
			{
				return true;
			}
			
			
			virtual public bool canWrite()
			{
				return false;
			}
			
			virtual public System.String getFileName()
			{
				return file.getAbsolutePath();
			}
			
			/// <summary>
			/// The mapped window already begins at the strip offset, so the returned address needs
			/// no further offset.
			/// </summary>
			virtual public int getOffset()
			{
				return 0;
			}
			
			
			/// <summary>
			/// When built by newBulkInstance, length is at most Int32.MaxValue, so the cast keeps
			/// its value.
			/// </summary>
			virtual public int getLength()
			{
				return ((System.Int32) length);
			}
			
			/*synchronized*/ virtual public long obtainAddress(System.Int64 skip)
			{
                // The mapping is created only on the first call; later calls, whatever their skip,
                // add a reference and return the address of the existing mapping. skip moves the
                // window past ofs, so the mapped bytes run from ofs + skip for length bytes.
                System.Threading.Monitor.Enter(mutex);
				java.io.IOException e_;
                try
                {
                    if (mapping == null)
                    {
                        try
                        {
                            if (channel == null)
                            {
                                channel = lornevia.util.Platform.Nio.Channels.getChannel(new java.io.RandomAccessFile(file, "r"));
                            }
                            // A window past the end of the file is refused; this IOException is
                            // caught just below like any other, logged, and surfaces as
                            // IllegalStateException.
                            if (skip < 0 || skip + ofs + length > channel.size())
                            {
                                throw new java.io.IOException("mapping outside of file: " + file);
                            }
                            mapping = channel.map(java.nio.channels.FileChannel.MapMode.READ_ONLY, skip + ofs, length);
                        }
                        catch (java.io.IOException e)
                        {
                            e_ = e;
                            {
                                lornevia.util.Logger.getLogger(java.lang.Class.FromType(this.GetType())).error(e_.ToString());
                                throw new java.lang.IllegalStateException();
                            }
                        }
                    }
                    // Each successful call must be matched by one releaseAddress, since this count
                    // decides when the mapping and channel are freed.
                    refcnt++;
                    return lornevia.util.Platform.Nio.address(mapping);
                }
                finally
                {
                    System.Threading.Monitor.Exit(mutex);
                }
			}
			
			
			virtual public long obtainAddress()
			{
				return obtainAddress(0);
			}
			
			/*synchronized*/
			virtual public void  releaseAddress()
			{
                // With no live mapping this throws; otherwise the mapping and channel are disposed
                // only when the count reaches zero, so two obtains need two releases.
                System.Threading.Monitor.Enter(mutex);
                try
                {
                    if (mapping == null)
                    {
                        throw new java.lang.IllegalStateException();
                    }
                    if ((refcnt += - 1) > 0)
                    {
                        return ;
                    }
                    lornevia.util.Platform.Nio.dispose(mapping);
                    mapping = null;
                    channel.close();
                    channel = null;
                }
                finally
                {
                    System.Threading.Monitor.Exit(mutex);
                }
			}
			
			virtual public System.String getTransferSyntax()
			{
				return syntax;
			}
			
			
			private java.io.File file;
			/// <summary>
			/// channel and mapping are null between a full release and the next obtainAddress.
			/// </summary>
			private java.nio.channels.FileChannel channel;
			private java.nio.MappedByteBuffer mapping;
			private long length;
			private long ofs;
			private System.String syntax;
			private int refcnt = 0;
			/// <summary>
			/// Guards mapping, channel and refcnt across obtainAddress and releaseAddress.
			/// </summary>
			private readonly System.Object mutex;

            [EditorBrowsable(EditorBrowsableState.Never)]
			private TiffReader enclosingInstance;
		}
		
		/// <summary>
		/// Study and series UIDs are drawn once per instance, so every dataset it identifies shares
		/// them, while each identify call draws a new SOP instance UID.
		/// </summary>
		public class DefaultSequencer : Sequencer
		{
            [EditorBrowsable(EditorBrowsableState.Never)]
			private TiffReader enclosingInstance;
			
			public DefaultSequencer(TiffReader enclosing, System.String sopClass, System.String patientID)
			{
				enclosingInstance = enclosing;
				// The UID generator is looked up by name from the context broker.
				this.uidFactory = (lornevia.data.dicom.DicomUIDGenerator) lornevia.core.ContextBroker.bindToObject("#UIDGenerator");
				this.sopClass = sopClass;
				this.patientID = patientID;
				this.seriesInstanceUid = uidFactory.getNextUID();
				this.studyInstanceUid = uidFactory.getNextUID();
			}
			
			/// <summary>
			/// Uses a fixed SOP class UID and otherwise behaves like the main constructor.
			/// </summary>
			public DefaultSequencer(TiffReader enclosing, System.String patientID):this(enclosing, "1.2.840.10008.5.1.4.1.1.7", patientID)
			{
				enclosingInstance = enclosing;
			}
			
			virtual public System.String getSopClass()
			{
				return sopClass;
			}
			
			virtual public void  identify(DataTransformer cluster, TiffDecoder.Directory dir)
			{
				cluster.addAttribute(TAG_PATIENT_ID, patientID);
				cluster.addAttribute(TAG_SERIES_UID, seriesInstanceUid);
				cluster.addAttribute(TAG_STUDY_UID, studyInstanceUid);
				cluster.addAttribute(TAG_SOP_CLASS_UID, sopClass);
				cluster.addAttribute(TAG_SOP_INSTANCE_UID, uidFactory.getNextUID());
				cluster.addAttribute(TAG_PATIENT_NAME, dicomPatientName(dir));
				cluster.addAttribute(TAG_MODALITY, MODALITY);
				// Position is set here only when the directory has no page number entry; otherwise
				// translate derives it. Example: imageNumber 3 with defaultThickness 1.5 gives z =
				// 4.5.
				TiffDecoder.Entry entry = dir.seek(297); // PageNumberTag
				if (entry == null)
				{
					cluster.addAttribute(TAG_POSITION, new double[]{0, 0, enclosingInstance.imageNumber * enclosingInstance.defaultThickness});
				}
				// The instance number is the reader's running image counter, which read advances
				// after each directory.
				cluster.addAttribute(TAG_INSTANCE_NUMBER, new java.lang.Integer(enclosingInstance.imageNumber));
			}
			
			/// <summary>
			/// Takes the part after the last platform separator, then cuts it at the first dot.
			/// Example: a path ending in knee.01.tif gives knee; a name starting with a dot stays
			/// whole, since the cut needs a dot after position 0.
			/// </summary>
			public virtual System.String dicomPatientName(TiffDecoder.Directory dir)
			{
				System.String fileName = dir.file();
				int index = fileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
				if (index != - 1)
				{
					fileName = fileName.Substring(index + 1);
				}
				index = fileName.IndexOf(".");
				if (index > 0)
				{
					fileName = fileName.Substring(0, (index) - (0));
				}
				return fileName;
			}
			
			public readonly System.String sopClass;
			public readonly System.String patientID;
			public readonly System.String seriesInstanceUid;
			public readonly System.String studyInstanceUid;
			public DicomUIDGenerator uidFactory;
		}
		
		/// <summary>
		/// Running image counter set by read and used by DefaultSequencer for the instance number
		/// and default position; defaultThickness scales it to a z value.
		/// </summary>
		public int imageNumber = 0;
		public double defaultThickness = 1;
		private static int ANONYMOUS = UIC2Tag;
		/// <summary>
		/// Created lazily by sequencer() when the constructor was given null.
		/// </summary>
		private Sequencer _sequencer = null;
		
		public const System.String DEFAULT = "TiffReader.Default";
		
		/// <summary>
		/// Reader class name used by newInstance when none is given, taken from preferences under
		/// the DEFAULT key with this class's own name as the fallback.
		/// </summary>
		private static System.String klass = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(TiffReader)), DEFAULT, typeof(TiffReader).FullName);
		/// <summary>
		/// enablePalette decides whether colormaps are copied and is passed to the photometric
		/// interpretation mapping; nplanes is the plane count that translate leaves for finish.
		/// </summary>
		public bool enablePalette = false;
		public int nplanes = 0;
		
		private const int UIC2Tag = 33629;
		private const int UIC3Tag = 33630;
		
		private static readonly bool enableMapping = true;
		
		private const int TAG_SOP_CLASS_UID = 0x00080016;
		private const int TAG_SOP_INSTANCE_UID = 0x00080018;
		private const int TAG_MODALITY = 0x00080060;
		private const int TAG_PATIENT_NAME = 0x00100010;
		private const int TAG_PATIENT_ID = 0x00100020;
		private const int TAG_STUDY_UID = 0x0020000D;
		private const int TAG_SERIES_UID = 0x0020000E;
		private const int TAG_INSTANCE_NUMBER = 0x00200013;
		private const int TAG_POSITION = 0x00200032;
		private const int TAG_SAMPLES_PER_PIXEL = 0x00280002;
		private const int TAG_PHOTOMETRIC_INTERPRETATION = 0x00280004;
		private const int TAG_PLANAR_CONFIGURATION = 0x00280006;
		private const int TAG_HEIGHT = 0x00280010;
		private const int TAG_WIDTH = 0x00280011;
		protected const int TAG_BITS_ALLOCATED = 0x00280100;
		protected const int TAG_BITS_STORED = 0x00280101;
		protected const int TAG_HIGH_BIT = 0x00280102;
		private const int TAG_SAMPLE_FORMAT = 0x00280103;
		private const int TAG_R_PALETTE_DESC = 0x00281101;
		private const int TAG_G_PALETTE_DESC = 0x00281102;
		private const int TAG_B_PALETTE_DESC = 0x00281103;
		private const int TAG_R_PALETTE_DATA = 0x00281201;
		private const int TAG_G_PALETTE_DATA = 0x00281202;
		private const int TAG_B_PALETTE_DATA = 0x00281203;
		private const int TAG_ACQUISITION_DATE_TIME = 0x0040A120;
		private const int TAG_PIXEL_DATA = 0x7FE00010;
		private const int TAG_PIXEL_DATA_PLANES = 0x2001107D;
		private const System.String MODALITY = "OT";
		
		public static lornevia.util.Logger logger()
		{
			return lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(TiffReader)));
		}
		
		/// <summary>
		/// Uses the reader's own Sequencer, creating the default one on first use.
		/// </summary>
		public virtual void  read(DataTransformer cluster, System.String file)
		{
			read(cluster, file, sequencer());
		}
		
		public virtual void  read(DataTransformer cluster, System.String file, Sequencer sequencer)
		{
			// Each directory becomes its own dataset; imageNumber starts at what deduce returns
			// for the file and rises by one per directory, so three directories starting at 5 give
			// instance numbers 5, 6 and 7.
			TiffDecoder decoder = new TiffFile(file);
			imageNumber = deduce(file);
			java.util.Iterator e = decoder.iterator();
			while (e.hasNext())
			{
				TiffDecoder.Directory dir = (TiffDecoder.Directory) e.next();
				add(cluster, dir, sequencer);
				imageNumber++;
			}
			decoder.dispose();
		}
		
		/// <summary>
		/// The fallback has an empty patient ID and is kept, so later reads share its study and
		/// series UIDs.
		/// </summary>
		private Sequencer sequencer()
		{
			if (_sequencer == null)
			{
				_sequencer = new DefaultSequencer(this, "1.2.840.10008.5.1.4.1.1.7", "");
			}
			return _sequencer;

        }
		
		public TiffReader(Sequencer sequencer)
		{
			_sequencer = sequencer;
		}
		
		/// <summary>
		/// Picks the concrete reader by class name: null means the preference value, the two known
		/// names are built directly, any other non-empty name is built by the context broker with
		/// the sequencer as its only argument, and an empty name gives null. The TiffSplicer branch
		/// casts the sequencer to that class's Sequencer type.
		/// </summary>
		public static TiffReader newInstance(System.String klass, Sequencer sequencer)
		{
			if (klass == null)
			{
				klass = TiffReader.klass;
			}
			if (typeof(TiffSplicer).FullName.Equals(klass))
			{
				return new TiffSplicer((TiffSplicer.Sequencer) sequencer);
			}
			else if (typeof(TiffReader).FullName.Equals(klass))
			{
				return new TiffReader(sequencer);
			}
			else if (klass.Length > 0)
			{
				return (TiffReader) lornevia.core.ContextBroker.construct(klass, new System.Object[]{sequencer});
			}
			return null;
		}
		
		public static TiffReader newInstance(Sequencer sequencer)
		{
			return newInstance(klass, sequencer);
		}
		
		public static TiffReader newInstance()
		{
			// With no sequencer, reads through this instance fall back to the lazily made default.
			return newInstance(klass, null);
		}
		
		/// <summary>
		/// Maps one TIFF directory entry onto attributes of the current dataset; tags not listed
		/// fall to default and are ignored.
		/// </summary>
		public virtual void  translate(TiffDecoder.Entry entry, DataTransformer cluster)
		{
			switch (entry.tag)
			{
				
				case 258:
					// Bits stored is capped at 12, high bit is one less, and bits allocated rounds
					// up to whole bytes: 16 gives 12, 11 and (12+7)/8*8 = 16; 8 gives 8, 7 and 8.
					int bits = ((short[]) entry.value())[0];
					if (bits > 12)
					{
						bits = 12;
					}
					cluster.addAttribute(TAG_BITS_STORED, new java.lang.Integer(bits));
					cluster.addAttribute(TAG_HIGH_BIT, new java.lang.Integer(bits - 1));
					int allocated = (bits + 7) / 8 * 8;
					cluster.addAttribute(TAG_BITS_ALLOCATED, new java.lang.Integer(allocated));
					break;
				
				case 256:  cluster.addAttribute(TAG_WIDTH, entry.value());
					break;
				
				case 257:  cluster.addAttribute(TAG_HEIGHT, entry.value());
					break;
				
				case 262:  cluster.addAttribute(TAG_PHOTOMETRIC_INTERPRETATION, Tiff.PhotometricInterpretation.toDicom(entry.value_offset, enablePalette));
					break;
				
				// dicomDateTime returns its input unchanged, so the TIFF date string is stored as
				// given.
				case 306:  cluster.addAttribute(TAG_ACQUISITION_DATE_TIME, dicomDateTime((System.String) entry.value()));
					break;
				
				case 277:  cluster.addAttribute(TAG_SAMPLES_PER_PIXEL, new java.lang.Integer(entry.value_offset));
					break;
				
				case 284:  cluster.addAttribute(TAG_PLANAR_CONFIGURATION, Tiff.PlanarConfiguration.toDicom(entry.value_offset));
					break;
				
				// The colormap is read as three consecutive tables of equal size, red then green
				// then blue, each one third of the values. Each descriptor gives that entry count,
				// first mapped value 0, 16 bits per entry.
				case 320:  /*ColormapTag*/
					// Copied only when enablePalette is set. Example: 768 values give size 256,
					// red from 0 to 255, green from 256 to 511, blue from 512 to 767; all three
					// descriptors share one array.
					if (enablePalette)
					{
						short[] rgb = (short[]) entry.value();
						int size = rgb.Length / 3;
						short[] data = new short[]{(short) size, 0, 16 };
						cluster.addAttribute(TAG_R_PALETTE_DESC, data);
						cluster.addAttribute(TAG_G_PALETTE_DESC, data);
						cluster.addAttribute(TAG_B_PALETTE_DESC, data);
						short[] red = new short[size];
						System.Array.Copy(rgb, 0, red, 0, size);
						cluster.addAttribute(TAG_R_PALETTE_DATA, red);
						short[] green = new short[size];
						System.Array.Copy(rgb, size, green, 0, size);
						cluster.addAttribute(TAG_G_PALETTE_DATA, green);
						short[] blue = new short[size];
						System.Array.Copy(rgb, 2 * size, blue, 0, size);
						cluster.addAttribute(TAG_B_PALETTE_DATA, blue);
					}
					break;
				
				case 297:    // PageNumberTag
					short[] vv = (short[]) entry.value();
					// z is the first value times defaultThickness, so page 4 with thickness 2.5
					// gives z = 10.
					double z = vv[0] * defaultThickness;
					cluster.addAttribute(TAG_POSITION, new double[]{0.0, 0.0, z});
					break;
				
				case 339:  // SampleFormatTag
					short[] v = (short[]) entry.value();
					cluster.addAttribute(TAG_SAMPLE_FORMAT, Tiff.SampleFormat.toDicom(v[0]));
					break;
				
				case 281:  // MaxSampleValueTag
				case 280:  // MinSampleValueTag
				case 259:  // CompressionTag
				case 296:  // ResolutionUnitTag (inch|cm)
				case 282:  // ResolutionXTag
				case 283:  // ResolutionYTag
				case 278:  // RowsPerStripTag
				case 273:  // StripOffsetsTag
				case 279:  // StripByteCountsTag
				case 315:  // ArtistTag
				case 33432: // CopyrightTag
				case 338:  // ExtraSamplesTag
				case 266:  // FillOrderTag
				case 289:  // FreeOffsetsTag
				case 288:  // freeByteCountsTag
				case 291:  // gray response curve
				case 316:  // HostComputerTag
				case 270:  // ImageDescriptionTag
				case 271:  // MakeTag
				case 272:  // ModelTag
				case 254:  // NewSubFileTypeTag
				case 274:  // OrientationTag
				case 255:  // SubFileTypeTag
				case 263:  // converts threshold into shading, meaningless
					break;
				
				case 33629:  // UIC2Tag - zDistanceTag
				case 33630:  // UIC3Tag - spatialCalibrationTag
					// Both tags set nplanes to their value count, so whichever comes later in the
					// directory wins; finish splits the pixel data when it is above 1.
					nplanes = entry.count;
					break;
				
				default:  // IGNORE
					break;
				
			}
		}
		
		/// <summary>
		/// Resetting nplanes keeps one directory's plane count from carrying into the next; the
		/// Sequencer writes its attributes before any entry is translated.
		/// </summary>
		public virtual void  start(DataTransformer cluster, TiffDecoder.Directory dir, Sequencer sequencer)
		{
			nplanes = 0;
			cluster.beginDataset(sequencer.getSopClass());
			sequencer.identify(cluster, dir);
		}
		
		public virtual void  finish(DataTransformer cluster, TiffDecoder.Directory dir, Sequencer sequencer)
		{
			// Pixel data goes under TAG_PIXEL_DATA as one bulk object, unless the directory
			// declared several planes and the bulk is a mapping; then an array of per-plane
			// mappings goes under TAG_PIXEL_DATA_PLANES. Streamed bulk is never split.
			int TAG = TAG_PIXEL_DATA;
			System.Object target = newBulkInstance(dir);
			if (nplanes > 1 && target is TiffReader.TiffBulkMapping)
			{
				TiffBulkMapping mapped = (TiffBulkMapping) target;
				long planeLength = mapped.getLength();
				// Rejects plane counts the file cannot hold: a 10000-byte file with 4000-byte
				// planes allows at most 2, so 3 planes throw.
				if (planeLength <= 0 || nplanes > new java.io.File(mapped.getFileName()).length() / planeLength)
				{
					throw new java.io.IOException("plane count exceeds file size: " + nplanes);
				}
				BulkMapping[] list = new BulkMapping[nplanes];
				// Plane 0 reuses target; every other plane gets a fresh mapping from
				// newBulkInstance.
				for (int i = 0; i < nplanes; i++)
				{
					// Each plane has its own TiffBulkMapping, so each maps its own window and
					// keeps its own reference count.
					list[i] = new TiffIndexedBulkMapping(this, i == 0 ? (TiffBulkMapping) target : (TiffBulkMapping) newBulkInstance(dir), i);
				}
				TAG = TAG_PIXEL_DATA_PLANES;
				target = list;
			}
			cluster.addAttribute(TAG, target);
			cluster.endDataset();
		}
		
		/// <summary>  add a Dataset (of dir) to cluster
		/// 
		/// </summary>
		/// <param name="dir">the source of the Dataset
		/// 
		/// </param>
		/// <param name="cluster">the target of the Dataset
		/// </param>
		public virtual void  add(DataTransformer cluster, TiffDecoder.Directory dir, Sequencer sequencer)
		{
			// finish reads the nplanes that translate sets and start resets, so this order must be
			// kept.
			start(cluster, dir, sequencer);
			{
				java.util.Iterator iter = dir.iterator();
				while (iter.hasNext())
				{
					TiffDecoder.Entry entry = (TiffDecoder.Entry) iter.next();
					translate(entry, cluster);
				}
			}
			finish(cluster, dir, sequencer);
		}
		
		/// <summary>  convert TIFF DataTime into DICOM DataTime
		/// </summary>
		public virtual System.String dicomDateTime(System.String tiffDateTime)
		{
			System.String dicomDateTime = tiffDateTime; // dummy
			return dicomDateTime;
		}
		
		public virtual System.String transferSyntax(TiffDecoder.Directory dir)
		{
			// A missing compression entry or any value not listed counts as uncompressed, whose
			// syntax then depends only on the directory's byte order.
			TiffDecoder.Entry entry = dir.seek(259); // CompressionTag
			if (entry != null)
			{
				switch (entry.value_offset)
				{
					
					case 2:  
						return "1.2.840.10008.1.2.5"; // RLE
					
					case 6:  
					case 7:  
						return "1.2.840.10008.1.2.4.50"; // JPEG baseline
					
					case 32771:  
						return "1.2.840.10008.1.2.5"; // RLE
					
					case 34712:  
						return "1.2.840.10008.1.2.4.90"; // JPEG 2000
					}
			}
			// uncompressed
			return dir.isLittleEndian() ? "1.2.840.10008.1.2" : "1.2.840.10008.1.2.2";
		}
		
		/// <exception cref="java.io.IOException">
		/// </exception>
		public virtual Bulk newBulkInstance(TiffDecoder.Directory dir)
		{
			Bulk target = null;
			// Strip offsets and byte counts must be of equal, non-zero count, and each strip must
			// lie inside the file.
			long[] ofs = dir.seek(273).getLongArray(); // StripOffsetsTag
			long[] len = dir.seek(279).getLongArray(); // StripByteCountsTag
			long fileLength = new java.io.File(dir.file()).length();
			if (ofs.Length == 0 || ofs.Length != len.Length)
			{
				throw new java.io.IOException("invalid strip table: " + dir.file());
			}
			for (int i = 0; i < ofs.Length; i++)
			{
				// Written as ofs > fileLength - len so ofs + len is never formed: in a 1000-byte
				// file a 200-byte strip at 850 fails, since 850 > 800.
				if (ofs[i] < 0 || len[i] < 0 || ofs[i] > fileLength - len[i])
				{
					throw new java.io.IOException("strip outside of file: " + dir.file());
				}
			}
			System.String syntax = transferSyntax(dir);
			// A positive contiguous length that fits in an int gets a single mapping; scattered
			// strips (-1), a zero total or larger data are streamed strip by strip.
			long length = contiguous(ofs, len);
			
			if (length > 0 && length <= System.Int32.MaxValue && enableMapping)
			{
				target = new TiffReader.TiffBulkMapping(this, dir.file(), ofs[0], length, syntax);
			}
			else
			{
				target = new TiffReader.TiffBulkStreaming(this, dir.file(), ofs, len, syntax);
			}
			return target;
		}
		
		/// <summary>
		/// Returns the total byte count when each strip starts exactly where the one before it
		/// ends, else -1. Example: offsets {100, 300} with lengths {200, 50} give 250; a second
		/// strip at 320 gives -1. A single strip returns its own length.
		/// </summary>
		private long contiguous(long[] ofs, long[] len)
		{
			long prev = ofs[0];
			long size = len[0];
			for (int i = 1; i < len.Length; i++)
			{
				prev += len[i - 1];
				size += len[i];
				if (prev != ofs[i])
					return - 1;
			}
			return size;
		}
		
		/// <summary>
		/// Presents scattered strips as one sequential byte stream, read through a channel opened
		/// in the constructor.
		/// </summary>
		public class TiffBulkStreaming : BulkStreaming
		{
            [EditorBrowsable(EditorBrowsableState.Never)]
			private TiffReader enclosingInstance;
			
			public TiffBulkStreaming(TiffReader enclosing, System.String filePath, long[] ofs, long[] len, System.String syntax)
			{
				InitBlock(enclosing);
				this.syntax = syntax;
				this.len = len;
				this.ofs = ofs;
				file = new java.io.File(filePath);
				java.io.FileInputStream fis = new java.io.FileInputStream(file);
				channel = lornevia.util.Platform.Nio.Channels.getChannel(fis);
			}
			private void InitBlock(TiffReader enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
			}
			
			virtual public System.String getFileName()
			{
				return file.getAbsolutePath();
			}
			
			/// <summary>
			/// Each call returns an independent stream at the first strip, since reads pass
			/// explicit file positions rather than moving the channel's own.
			/// </summary>
			virtual public BulkStream getStream()
			{
				return new TiffBulkStreaming.TiffStream(this);
			}
			
			virtual public System.String getTransferSyntax()
			{
				return syntax;
			}
			
			/// <summary>
			/// Sum of all strip lengths, each cast to int.
			/// </summary>
			private int length()
			{
				int size = 0;
				for (int i = 0; i < len.Length; i++)
				{
					size += ((System.Int32) len[i]);
				}
				return size;
			}
			
			private java.io.File file;
			private java.nio.channels.FileChannel channel;
			private System.String syntax;
			private int refcnt = 0;
			private long[] len;
			private long[] ofs;

			/// <summary>
			/// Forward-only reader: position is the next file offset to read, or -1 once the last
			/// strip is used up.
			/// </summary>
			public class TiffStream : BulkStream
			{
				public TiffStream(TiffBulkStreaming enclosing)
				{
					enclosingInstance = enclosing;
					position = enclosingInstance.ofs[0];
				}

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
					return enclosingInstance.length();
				}

				public virtual System.String getTransferSyntax()
				{
					return enclosingInstance.syntax;
				}

				public virtual void  setLength(int length)
				{
					throw new java.lang.UnsupportedOperationException();
				}

				public virtual int getPosition()
				{
					throw new java.lang.UnsupportedOperationException();
				}
				
				public virtual void  setPosition(int pos)
				{
					throw new java.lang.UnsupportedOperationException();
				}
				
				public virtual void  write(long buffer, int count)
				{
					throw new java.lang.UnsupportedOperationException();
				}

				/// <summary>
				/// I/O failures are logged and reported as 0 bytes, the same result as the end of
				/// data.
				/// </summary>
				public virtual int read(long buffer, int count)
				{
					int n;
					try
					{
						n = _read(buffer, count);
					}
					catch (java.io.IOException)
					{
						lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(TiffReader))).error("unable to read file: " + enclosingInstance.file);
						n = 0;
					}
					return n;
				}
				
				/// <exception cref="java.io.IOException">
				/// </exception>
				private int _read(long buffer, int count)
				{
					// First find the strip holding position, stopping at the last strip if none
					// does, then copy strip by strip. Example with offsets {100, 300} and lengths
					// {200, 50}: from 100, a count of 220 reads 200 bytes, jumps to 300, reads 20
					// and leaves position at 320; the next call reads the last 30 and sets
					// position to -1.
					if (position < 0)
						return 0;
					
					int i;
					for (i = 0; i < enclosingInstance.ofs.Length - 1; i++)
					{
						long start = enclosingInstance.ofs[i];
						long end = start + enclosingInstance.len[i];
						if (position >= start && position < end)
						{
							break;
						}
					}
					
					int total = 0;
					for (; i < enclosingInstance.ofs.Length && total < count; i++)
					{
						long end = enclosingInstance.ofs[i] + enclosingInstance.len[i];
						long r = end - position;
						long pixLen = count - total;
						// Each step reads the smaller of what is left in the strip and what is
						// left of the request.
						int l = (int) (pixLen > r?r:pixLen);
						enclosingInstance.channel.read(lornevia.util.Platform.Nio.wrap(buffer + total, l), position);
						total += l;
						// After each step the position moves past the bytes read; once a strip is
						// read to its end it jumps to the start of the next strip, or to -1 after
						// the last one.
						position += l;
						if (position >= end)
						{
							position = i == enclosingInstance.ofs.Length - 1?- 1:enclosingInstance.ofs[i + 1];
						}
					}
					return total;
				}
				public long position;
				internal TiffBulkStreaming enclosingInstance;
			}
		}

		/// <summary>
		/// Presents one plane of a multi-plane mapping: the same length as its inner mapping, with
		/// its window starting index plane lengths further into the file.
		/// </summary>
		public class TiffIndexedBulkMapping : BulkMapping
		{
			public TiffIndexedBulkMapping(TiffReader enclosingInstance, TiffBulkMapping inner, int index)
			{
				this.enclosingInstance = enclosingInstance;
				this.inner = inner;
				this.index = index;
			}


			virtual public bool canRead()
			{
				return inner.canRead();
			}
			
			
			virtual public bool canWrite()
			{
				return inner.canWrite();
			}
			
			virtual public System.String getFileName()
			{
				return inner.getFileName();
			}
			
			virtual public int getOffset()
			{
				return index * (inner.getLength());
			}
			
			
			virtual public int getLength()
			{
				return inner.getLength();
			}
			
			virtual public long obtainAddress()
			{
				// The cast to long makes the product use 64 bits; with 4000-byte planes and strips
				// at 8, plane 2 maps from byte 8008.
				return inner.obtainAddress(((long) index * (inner.getLength())));
			}
			
			virtual public void  releaseAddress()
			{
				// Releases the inner mapping, which each plane holds alone when built by finish.
				inner.releaseAddress();
			}

			virtual public System.String getTransferSyntax()
			{
				return inner.getTransferSyntax();
			}
			

			private readonly TiffBulkMapping inner;
			private readonly int index;

            [EditorBrowsable(EditorBrowsableState.Never)]
			private TiffReader enclosingInstance;
		}
	}
}

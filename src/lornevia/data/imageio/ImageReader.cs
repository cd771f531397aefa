/*
 * Turns a JPEG file into one dataset in a DataTransformer. JpegImageBulk parses the file header,
 * the Sequencer supplies the class and identifying attributes, and the bulk then adds the image
 * attributes plus itself as pixel data. DefaultSequencer is used when no sequencer is given, and
 * it draws fresh UIDs from a generator shared by all its instances.
 */
using System;
using java.io;
using java.nio;
using lornevia.util;
using lornevia.data.dicom;
using lornevia.data;

namespace lornevia.data.imageio
{
	public partial class ImageReader
	{
        public Sequencer sequencer;

        public static Logger logger()
        {
            return Logger.getLogger(java.lang.Class.FromType(typeof(ImageReader)));
        }

        protected ImageReader(Sequencer sequencer)
        {
            // A null sequencer is replaced here, so read never has to check for one.
            this.sequencer = sequencer != null ? sequencer : new DefaultSequencer();
        }

        public static ImageReader newInstance(Sequencer sequencer)
        {
            return new ImageReader(sequencer);
        }

        public virtual void read(DataTransformer cluster, String file)
        {
            // Instance 0 means no instance number attribute is added.
            read(cluster, file, 0);
        }

        /// <summary>
        /// Reads a JPEG file as one image: identified by the sequencer, numbered by instance
        /// (when above 0), with the whole file as its encapsulated pixel data.
        /// </summary>
        public virtual void read(DataTransformer cluster, String file, int instance)
        {
            // The file is parsed before beginDataset, so a file with a bad header throws before
            // any dataset is opened.
            JpegImageBulk bulk = new JpegImageBulk(file);
            cluster.beginDataset(sequencer.getSopClass());
            sequencer.identify(cluster, file);
            if (instance > 0)
            {
                cluster.addAttribute(0x00200013, new java.lang.Integer(instance));
            }
            bulk.addTo(cluster);
            cluster.endDataset();
        }

        public class DefaultSequencer : Sequencer
        {
            public readonly String sopClass;
            /// <summary>
            /// Looked up once, by name, when the type is first used; every DefaultSequencer shares
            /// it.
            /// </summary>
            public static DicomUIDGenerator uidFactory = (DicomUIDGenerator) lornevia.core.ContextBroker.bindToObject("#UIDGenerator");
            public DefaultSequencer(String sopClass)
            {
                this.sopClass = sopClass;
            }
            public DefaultSequencer() : this("1.2.840.10008.5.1.4.1.1.7")
            {
            }

            public virtual String getSopClass()
            {
                return this.sopClass;
            }
            public virtual void identify(DataTransformer cluster, String file)
            {
                // Four separate getNextUID calls, so each file gets four fresh UIDs of its own.
                cluster.addAttribute(0x00100020, uidFactory.getNextUID());
                cluster.addAttribute(0x00100010, dicomPatientName(file));
                cluster.addAttribute(0x0020000D, uidFactory.getNextUID());
                cluster.addAttribute(0x0020000E, uidFactory.getNextUID());
                cluster.addAttribute(0x00080018, uidFactory.getNextUID());
                cluster.addAttribute(0x00080016, this.sopClass);
                cluster.addAttribute(0x00080060, "OT");
                cluster.addAttribute(0x00080008, new String[2] { "DERIVED", "SECONDARY" });
            }
            /// <summary>
            /// Drops the directory part, then everything from the first dot: "/scans/knee.left.jpg"
            /// gives "knee.left.jpg" and then "knee". A name that starts with a dot, such as
            /// ".jpg", is kept whole because the dot is at index 0.
            /// </summary>
            private static String dicomPatientName(String fname)
            {
                int lsr = fname.LastIndexOf(File.separator);
                if (lsr != -1) {
                    fname = fname.Substring(lsr + 1);
                }
                lsr = fname.IndexOf(".");
                if (lsr > 0) {
                    fname = fname.Substring(0, lsr);
                }
                return fname;
            }
            public virtual Object MemberwiseClone()
            {
                return base.MemberwiseClone();
            }
            public override String ToString()
            {
                return base.ToString();
            }
        }
	}
}

/*
 * Sends a rendered picture to a hardcopy printer through a chain of replies. submit looks up the
 * printer named in the model, builds a job from the model's options, creates a frame and starts a
 * file import whose reply goes to the SubmitResult's ImportListener. On a good import that
 * listener appends the frame to the job and submits it. The SubmitListener then records the job id
 * and completes the result. The listeners read the Submitter's job and frame fields, so setModel
 * must come before submit, and dispose only after the result completes.
 */
using System;
using System.ComponentModel;
using lornevia.toolkit.hardcopy;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.core;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Actor;")]
	public class Submitter : lornevia.core.Actor
	{
		/// <summary> level of comments to be printed.  These match with Logger.Level</summary>
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(Submitter)));
        /// <summary>
        /// trace is fixed at the DEBUG level value, and isDebug compares it with that same level to
        /// decide whether debug messages are built.
        /// </summary>
        private static readonly int trace = Logger.Level.DEBUG.intValue();

		private static bool isDebug() {
			return trace == Logger.Level.DEBUG.intValue();
		}
		
        /// <summary>
        /// This is shared by all instances and bound lazily inside the lock in getNextFrameLabel.
        /// </summary>
        private static UIDGenerator uidGenerator;
		
        /// <summary>
        /// Must be set through setModel before submit, because findPrinter, the job options and the
        /// color byte order are all read from it.
        /// </summary>
        private DataSet model = null;

		//these are the hardware device objects that are submitted to
		private lornevia.toolkit.hardcopy.HardcopyConnection hardcopy = null;
		
		//a job must be sent to a printer
        //a frame must be part of a job
		private lornevia.toolkit.hardcopy.Job job = null;
        private Frame frame = null;
		private PrinterManager.Device printer = null;
		
		//the future result of this submission
		private SubmitResult result = null;
		
        
        public Submitter(HardcopyConnection hardcopy) : base()
        {
            this.hardcopy = hardcopy;
        }
		
		/// <summary>
		/// Call this only after the result completes: ImportListener reaches job and frame through
		/// its outer Submitter, and they would be null if cleared before the import reply arrives.
		/// </summary>
		public virtual void dispose()
		{
			job = null;
			frame = null;
			model = null;
			hardcopy = null;
			printer = null;
			result = null;
		}

		public static System.String getNextFrameLabel()
		{
            // Locking on the type makes the one-time binding of the shared generator, and each
            // getNextUID call, run one thread at a time.
            lock (typeof(Submitter))
            {
                if (uidGenerator == null)
                    uidGenerator =
                        (UIDGenerator) ContextBroker.bindToObject("#UIDGenerator");

                // For example, if the generator returns 17, the label is "frame.17".
                return new System.Text.StringBuilder("frame.").Append(uidGenerator.getNextUID()).ToString();
            }
		}

		
		public virtual Submitter.SubmitResult getResult()
		{
			return result;
		}
		
		//locate a printer on this hardcopy device.
        private PrinterManager.Device findPrinter()
        {
            // Reads the "printer" entry with a null default. A missing name throws
            // IllegalArgumentException before any job exists.
            System.String printerName = ConfigHelper.getString(model, 1074221089, "printer", null);
            if (printerName == null)
                throw new java.lang.IllegalArgumentException("options do not specify printer");

            PrinterManager mgr = PrinterManager.getInstance(hardcopy);
            // An unknown name also throws, with the name in the message, so this method never
            // returns null.
            PrinterManager.Device device = mgr.getPrinter(printerName);
            if (device == null)
                throw new java.lang.IllegalArgumentException(new System.Text.StringBuilder("printer not found: ").Append(printerName).ToString());

            return device;
        }


		/// <summary>
		/// Submits a rendered picture to the model's printer: a job with the model's options and
		/// one frame importing the picture; the frame joins the job and the job is submitted once
		/// the import is done. The result completes with the submission or the failed import.
		/// </summary>
		public virtual Submitter.SubmitResult submit(Picture picture)
		{
			printer = findPrinter();
			lornevia.toolkit.hardcopy.Job.Options options = new lornevia.toolkit.hardcopy.Job.Options();
			// Only the names the model sets are added, so an absent option is simply left out of
			// the job options.
			System.String[] names = new System.String[] { "printer", "file", "mediatype", "mediasize", "orientation", "copies", "gamma" };
			for (int i = 0; i < names.Length; i++)
			{
				System.String value = ConfigHelper.getString(model, 1074221089, names[i], null);
				if (value != null)
					options.add(names[i], value);
			}
			// Order matters: the job must exist before its frame, and the result must exist before
			// the import, because its importer listener receives the import reply.
			job = printer.printer().createJob(options);
			frame = job.createFrame(getNextFrameLabel());
			result = new SubmitResult(this, model);
			// The result is returned as soon as importFile returns. It completes only when the
			// listeners receive their replies.
			frame.importFile(result.importer, null, getFrameOptions(picture), picture.getFileName(), picture.getOffset(), picture.getLength());
			return result;
		}

		//turn an image into frame options
		private Frame.Options getFrameOptions(Picture picture)
		{
            // Rows and columns come from the picture's height and width.
            Frame.Options options = new Frame.Options().setRows(picture.height()).setColumns(picture.width());

            //set bit format
			int[] colorByteOrder = (int[]) ConfigHelper.getProperty(model, 1074221075, Model.Property.COLOR_BYTE_ORDER);
			// TrueColor32 is sent as 24 color bits with 8 bits skipped per pixel, and TrueColor24
			// as 24 bits with none skipped. PseudoColor8 is sent as 8-bit grayscale. Grayscale16
			// only marks grayscale and sets no bit depth or skip.
			if (picture.format() == Picture.Format.TrueColor32)
			{
				options.setTrueColor().setBitsPerPixel(24).setSkip(8);
				if (colorByteOrder == null)
					logger.warn("ColorByteOrder not specified for TrueColor32 submission");
			}
			else if (picture.format() == Picture.Format.TrueColor24)
			{
				options.setTrueColor().setBitsPerPixel(24).setSkip(0);
				if (colorByteOrder == null)
					logger.warn("ColorByteOrder not specified for TrueColor24 submission");
			}
			else if (picture.format() == Picture.Format.PseudoColor8)
			{
				options.setGrayscale().setBitsPerPixel(8).setSkip(0);
			}
            else if (picture.format() == Picture.Format.Grayscale16)
            {
                options.setGrayscale();
            }
            else
                throw new java.lang.IncompatibleClassChangeError(picture.format().ToString());

            
            // The byte order is applied for every format when the model supplies one. Only the two
            // true-color cases warn when it is missing.
            if (colorByteOrder!= null)
                options.setColorByteOrder(colorByteOrder);

            return options;
		}
		// ---------------------------------------------
        // Accessors

        public virtual lornevia.data.model.DataSet getModel()
        {
            return model;
        }

        public virtual void setModel(lornevia.data.model.DataSet model)
        {
            this.model = model;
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

        //nested class Model
        [com.ms.vjsharp.cor.JavaFlags(0x39)]
        public sealed class Model
        {
            //nested class Property
            [com.ms.vjsharp.cor.JavaFlags(0x39)]
            public sealed class Property
            {
                /// <summary>
                /// This is the key under which the model holds the color byte order as an int
                /// array.
                /// </summary>
                public const System.String COLOR_BYTE_ORDER = "#colorByteOrder";

                #region object
                [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public System.Object MemberwiseClone()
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
            }//Submitter.Model.Property

            #region object
            [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public System.Object MemberwiseClone()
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
        }//Submitter.Model

        //nested class SubmitResult
        [com.ms.vjsharp.cor.JavaFlags(0x21), com.ms.vjsharp.cor.InnerAttribute]
        public class SubmitResult : AbstractAsyncResult
        {
            /// <summary>
            /// The model is returned by both state and identity.
            /// </summary>
            private DataSet model;
            private Frame.ImportReply reply = null;
            /// <summary>
            /// This stays -1 unless the submit reply arrives, so a failed import leaves it at -1.
            /// </summary>
            private int jobId = -1;
            private bool failed = false;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Proxy.Listener importer;
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Proxy.Listener submitter;

            [EditorBrowsable(EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(0x8002)]
            private Submitter outer;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public SubmitResult(Submitter outer, DataSet model)
            {
                this.outer = outer;
                if (outer == null)
                    throw new java.lang.NullPointerException();
                this.reply = null;
                this.jobId = -1;
                this.failed = false;
                this.importer = new ImportListener(this);
                this.submitter = new SubmitListener(this);
                this.model = model;
            }

            public override System.Object state()
            {
                return model;
            }

            public override System.Object identity()
            {
                return model;
            }

            public virtual bool isSubmitted()
            {
                // This is true only once SubmitListener has cleared submitter. Before that, and
                // after a failed import, it is false.
                return !(submitter != null);
            }

            public virtual bool isImported()
            {
                // This is true once any import reply is stored, whether its status was Okay or
                // not.
                return !(reply == null);
            }

            public virtual lornevia.toolkit.hardcopy.Frame.ImportReply.Status getImportStatus()
            {
                return reply != null ? reply.status : null;
            }

            public virtual int getJobId()
            {
                return jobId;
            }

            public virtual bool isSucceded()
            {
                // This is false while the result is pending, and false after a failed import,
                // because fail sets failed before completing.
                return isCompleted() && !failed;
            }

            //Clears the failure flag of the job status and completes
            private void succeeded()
            {
                // The flag is set before complete so that anyone reacting to completion reads the
                // final value.
                failed = false;
                complete();
            }

            //Sets the flag of the job status to failure and completes
            private void fail()
            {
                failed = true;
                complete();
            }

            //listener for the frame import reply
            [com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(0x20), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;")]
            public class ImportListener : lornevia.toolkit.Proxy.Listener
            {
                [EditorBrowsable(EditorBrowsableState.Never)]
                [com.ms.vjsharp.cor.JavaFlags(0x8002)]
                private Submitter.SubmitResult owner;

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

                public virtual void occurred(lornevia.toolkit.Proxy.Message m)
                {
                    // importer is cleared and the reply stored before the status test, so
                    // isImported and getImportStatus report a failed import as well.
                    Frame.ImportReply reply = (Frame.ImportReply) m;
                    owner.importer = null;
                    owner.reply = reply;
                    // A non-Okay status logs an error, marks the result failed and completes it.
                    // The job is then never submitted, and jobId stays -1.
                    if (reply.status != Frame.ImportReply.Status.Okay) 
                    {
                        logger.error(new System.Text.StringBuilder("import failed: ").Append(reply.status.ToString()).ToString());
                        owner.fail();
                        return ;
                    }
                    if (Submitter.isDebug()) Submitter.logger.debug("frame import complete; appending frame to job and submitting");
                    // The frame is appended only after a good import. The submit reply is routed
                    // to the result's submitter listener.
                    owner.outer.job.append(owner.outer.frame);
                    owner.outer.job.submit(owner.submitter, null);
                }

                public ImportListener(Submitter.SubmitResult owner)
                {
                    this.owner = owner;
                    if (owner == null)
                        throw new java.lang.NullPointerException();
                }

            }//Submitter.SubmitResult.ImportListener

            //listener for the job submission reply
            [com.ms.vjsharp.cor.JavaFlags(0x20), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/Proxy+Listener;"), com.ms.vjsharp.cor.InnerAttribute]
            public class SubmitListener : lornevia.toolkit.Proxy.Listener
            {
                [EditorBrowsable(EditorBrowsableState.Never)]
                [com.ms.vjsharp.cor.JavaFlags(0x8002)]
                private Submitter.SubmitResult owner;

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

                public virtual void occurred(lornevia.toolkit.Proxy.Message m)
                {
                    lornevia.toolkit.hardcopy.Job.SubmitReply reply = (lornevia.toolkit.hardcopy.Job.SubmitReply) m;
                    // The job id is stored before succeeded completes the result, so getJobId
                    // holds the printer's id once completion is signalled.
                    owner.jobId = reply.jobid;
                    owner.submitter = null;
                    if (Submitter.isDebug())
                        Submitter.logger.debug(new System.Text.StringBuilder("job submission complete: ").Append(owner.jobId).ToString());
                    owner.succeeded();
                }

                public SubmitListener(Submitter.SubmitResult owner)
                {
                    this.owner = owner;
                    if (owner == null)
                        throw new java.lang.NullPointerException();
                }

            }//Submitter.SubmitResult.SubmitListener

            #region object
            [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override System.Object MemberwiseClone()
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
        }//Submitter.SubmitResult

    }//Submitter

} //lornevia.imaging.hardcopy

using System;
using lornevia.util;
using lornevia.data;
using lornevia.toolkit.imaging;
using lornevia.toolkit;
using lornevia.toolkit.utility;

namespace lornevia.imaging
{
	//  This class exists for capturing the content of a DICOM encoded canvas
    //  into a BulkMapping-accessible entity.
	public class Picture : BulkMapping
	{
        /// <summary>
        /// Preference key for the capture wait; both grab() and the window confirmation read it,
        /// defaulting to 30000 ms.
        /// </summary>
        private const string TIMEOUT = "..oereserved.picture.timeout";

		//  This holds the reply contents of the capture, where all the
		//  "action" of the class happens.
        private VirtualWindow.ExportReply reply;
		//  The count of places where the content's address is currently in
		//  use.  Whenever obtainAddress() is called, the count is increased;
		//  once releaseAddress() brings it back to zero, the reply is disposed.
        public int count;

		//  The final Picture object simply contains a reference to the capturing
		//  ExportReply.
        public Picture(VirtualWindow.ExportReply reply)
		{
            count = 0;
			this.reply = reply;
		}

        //  This method will destroy the ExportReply so long as it's not null.
        //  The Picture here does not reference the canvas, so it's OK to
        //  call this - the canvas is unaffected.  This releases the Picture
        //  data only.
        public virtual void  dispose()
		{
            if (null != reply)
			{
				reply.dispose();
                // Nulled so a second dispose is a no-op; getters called afterwards will fail on
                // the null reply.
                reply = null;
            }
        }

        //  Returns the transfer syntax, which should (always) be this value.
        //  A Picture always uses little-endian encoding, so this will be the
        //  return value.
        public virtual System.String getTransferSyntax()
		{
			// The DICOM Implicit VR Little Endian transfer syntax UID.
			return "1.2.840.10008.1.2";
		}
		
        //  Returns true; the snapshot can always be read.
        public virtual bool canRead()
        {
            return true;
		}

        //  Returns false; the canvas cannot be modified using this interface.
        public virtual bool canWrite()
        {
            return false;
		}

        //  Returns the name of the file holding the captured image, as
        //  returned by the ExportReply.
        public virtual System.String getFileName()
        {
            return reply.image.filename();
        }

        //  Retrieves the position of the canvas data within the file.
        public virtual int getOffset()
        {
            return reply.image.offset();
        }

        //  Returns the total length of the binary data available for
        //  access inside of the file.
        public virtual int getLength()
        {
            return reply.image.length();
        }

        //  Returns the memory address that can be used to access the
        //  binary canvas data.  This directly accesses the toolkit canvas
        //  natively; it's really just a shortcut.
        public virtual long obtainAddress()
        {
            count++;
            // Each call must be matched by releaseAddress; the address is usable only while count
            // stays above zero.
            return reply.image.address();
		}

        //  Releases the reference to the image.  Once the last reference
        //  is released, the captured image is freed.
        public virtual void  releaseAddress()
        {
            --count;

            // Only the transition to exactly zero disposes; an extra release drives count negative
            // and never disposes.
            if (count == 0)
            {
                reply.dispose();//  Destroy the binary canvas export.
                reply = null;
            }
        }

		//  There are currently 6 formats defined, and they are limited to
        //  these elements by what the toolkit offers.
        //
        //  What this class does is simply encapsulate the VirtualWindow.Format,
        //  so that we can keep the two concepts separate. This Format class
        //  has its own parsing just for this image-related capture mechanism,
        //  hence why this doesn't extend it.

        public class Format : IntEnum
		{
			public readonly VirtualWindow.Format vwFormat;
			public static readonly Picture.Format PseudoColor8 = new Format("Pseudo-Color 8-bit", lornevia.toolkit.imaging.VirtualWindow.Format.PseudoColor8);
			public static readonly Picture.Format Grayscale16 = new Format("Grayscale 16-bits", lornevia.toolkit.imaging.VirtualWindow.Format.Grayscale16);
			public static readonly Picture.Format TrueColor24 = new Format("True Color 24-bit", lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor24);
			public static readonly Picture.Format TrueColor32 = new Format("True Color 32-bit", lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor32);
			public static readonly Picture.Format TrueColor15 = new Format("True Color 15-bit", lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor15);
			public static readonly Picture.Format TrueColor16 = new Format("True Color 16-bit", lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor16);
			
			private Format(System.String name, VirtualWindow.Format format) : base(name, format.value)
			{
				this.vwFormat = format;
			}
			
			/// <summary>
			/// Accepts either the display name, such as "True Color 24-bit", or the decimal value
			/// of the toolkit format.
			/// </summary>
			public static Picture.Format parse(System.String format)
			{
				int num;
				Picture.Format result;
				
                if (TrueColor32.ToString().Equals(format))
				{
					result = Picture.Format.TrueColor32;
				}
                else if (TrueColor24.ToString().Equals(format))
				{
					result = Picture.Format.TrueColor24;
				}
                else if (TrueColor16.ToString().Equals(format))
				{
					result = Picture.Format.TrueColor16;
				}
                else if (TrueColor15.ToString().Equals(format))
                {
					result = Picture.Format.TrueColor15;
				}
                else if (PseudoColor8.ToString().Equals(format))
				{
					result = Picture.Format.PseudoColor8;
				}
                else if (Grayscale16.ToString().Equals(format))
				{
					result = Picture.Format.Grayscale16;
				}
				else
				{
					// A string that is neither a known name nor an integer makes parseInt throw;
					// an unknown integer throws with the text as its message.
					num = java.lang.Integer.parseInt(format);
					if (num == lornevia.toolkit.imaging.VirtualWindow.Format.PseudoColor8.value)
					{
						result = Picture.Format.PseudoColor8;
					}
					else if (num == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor32.value)
					{
						result = Picture.Format.TrueColor32;
					}
					else if (num == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor24.value)
					{
						result = Picture.Format.TrueColor24;
					}
					else if (num == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor16.value)
					{
						result = Picture.Format.TrueColor16;
					}
					else if (num == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor15.value)
					{
						result = Picture.Format.TrueColor15;
					}
					else
					{
						if (num != lornevia.toolkit.imaging.VirtualWindow.Format.Grayscale16.value)
						{
							throw new java.lang.IncompatibleClassChangeError(format);
						}
						result = Picture.Format.Grayscale16;
					}
				}
				return result;
			}
			
			public static Picture.Format convert(VirtualWindow.Format format)
			{
				Picture.Format result;
				if (format == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor32)
				{
					result = Picture.Format.TrueColor32;
				}
				else if (format == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor24)
				{
					result = Picture.Format.TrueColor24;
				}
				else if (format == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor15)
				{
					result = Picture.Format.TrueColor15;
				}
				else if (format == lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor16)
				{
					result = Picture.Format.TrueColor16;
				}
				else if (format == lornevia.toolkit.imaging.VirtualWindow.Format.Grayscale16)
				{
					result = Picture.Format.Grayscale16;
				}
				else
				{
					// Any toolkit format outside the six known ones throws with the format's text
					// as message.
					if (format != lornevia.toolkit.imaging.VirtualWindow.Format.PseudoColor8)
					{
						throw new java.lang.IncompatibleClassChangeError(format.ToString());
					}
					result = Picture.Format.PseudoColor8;
				}
				return result;
			}
		}
		
        //  Returns the format of the captured picture.
        public virtual Picture.Format format()
        {
            return Format.convert(reply.format);
        }

        //  Returns a copy of the dimensions of the Picture.
        public virtual java.awt.Dimension getSize()
        {
            // Returned as a copy, so callers cannot alter the reply's size.
            return new java.awt.Dimension(reply.size);
        }

        //  Returns the width component of the picture.
        public virtual int width()
        {
            return reply.size.width;
        }

        //  Returns the height component of the picture.
        public virtual int height()
        {
            return reply.size.height;
        }

        //  Returns the pitch (displacement per scanline) component of the
        //  picture, as reported by the capture.
        public virtual int pitch()
        {
            return reply.pitch;
        }

        //  The static grab methodology is provided to block the calling
        //  thread until the capture completes, waiting for the configured
        //  timeout (30 seconds by default).
        public static Picture grab(System.Object window, java.awt.Dimension size)
		{
			return Picture.grab(window, size, 
                lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(Picture)), TIMEOUT, 30000));
        }

        //  This variation takes an explicit maximum wait, which indicates
        //  the maximum number of milliseconds that's desired to wait for
        //  the capture to complete.
        public static Picture grab(System.Object window, java.awt.Dimension size, int maxWait)
		{
			VirtualWindow virtualWindow = (VirtualWindow)window;
			AsyncResult asyncResult = Picture.capture(virtualWindow, size);
            // Blocks up to maxWait ms; if the capture has not completed by then, state() throws
            // IllegalStateException.
            virtualWindow.connection.postmaster.wait(asyncResult, maxWait, false);
			return (Picture)asyncResult.state();
		}

        //  The capture method starts an asynchronous capture of the canvas,
        //  so that the caller can continue and still block or await the
        //  generation of an image if/when applicable.  The Picture is the
        //  state of the returned result once it completes.
        public static AsyncResult capture(VirtualWindow window, java.awt.Dimension size)
        {
            // init() opens the window and starts confirmation; the Picture appears only when the
            // export reply arrives.
            return new CaptureResult(window, size).init();
        }

        public class CaptureResult : AbstractAsyncResult
        {
            public AsyncResult confirm;
            //  snapshot=null until capture() completes, at which point it gets the
            //  "result" of the capture...
            private Picture snapshot;
			
			public CaptureResult(VirtualWindow window, java.awt.Dimension size)
			{
				this.window = window;
				this.size = size;
			}

            public class ConfirmListener : AsyncResult.Listener
            {
				private Picture.CaptureResult owner;

				public virtual void completed(AsyncResult result)
				{
					// A failed confirmation is only logged; the export is still attempted.
					if (result.state() is java.lang.Exception)
					{
						Logger.getLogger(java.lang.Class.FromType(typeof(Picture))).warn(Platform.toString((java.lang.Exception)result.state()));
					}
					owner.window.export(new CaptureResult.ConfirmListener.ExportListener(this), null);
				}
				
				public ConfirmListener(Picture.CaptureResult owner)
				{
					this.owner = owner;
				}
				
				public class ExportListener : Proxy.Listener
				{
					private Picture.CaptureResult.ConfirmListener owner;

					public virtual void occurred(Proxy.Message m)
					{
						owner.owner.finish((VirtualWindow.ExportReply)m);
					}
					
					public ExportListener(Picture.CaptureResult.ConfirmListener owner)
					{
						this.owner = owner;
					}
				}
			}

			//  Opens the window at the requested size, and exports it
			//  once the window has been confirmed.
			public virtual AsyncResult init()
			{
				// The window is opened at the requested size before confirmation; finish() closes
				// it once exported.
				window.open(size);
                confirm = window.confirm(lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(Picture)), Picture.TIMEOUT, 30000));
                confirm.notify(new CaptureResult.ConfirmListener(this));
				return this;
			}
			
			private void  finish(VirtualWindow.ExportReply reply)
			{
				// The window is closed before completion is signalled, so listeners see a closed
				// window and a ready snapshot.
				window.close();
                snapshot = new Picture(reply);
				complete();
			}
			
            //  The identity of the canvas is simply the canvas.
			public override System.Object identity()
			{
				return window;
			}
			
            //  This method throws an exception while we're waiting
            //  for the capture to complete; it's not valid at all.
            //  We check to see whether the canvas has been commited
            //  to memory; while it hasn't, we just throw an exception.
			public override System.Object state()
			{
				System.Object result;
				
                if (isCompleted())
				{
					result = snapshot;
				}
				else
				{
					// Reading the result before completion is an error rather than a null.
					throw new java.lang.IllegalStateException("incomplete capture");
                }
				return result;
			}
			
			public readonly java.awt.Dimension size;

			public readonly VirtualWindow window;
		}
	}
}

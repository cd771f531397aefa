using System;
using lornevia.toolkit.imaging;
using lornevia.data;
using lornevia.util;

namespace lornevia.imaging
{
	//  This class behaves just like any other BulkMappingAsync, but all
    //  it's doing is wrapping around a canvas-capture event.  It is
    //  asynchronous so that it doesn't block during the canvas-capture
    //  event.
	[Obsolete]
    public class PictureAsync : BulkMappingAsync
	{
		private readonly VirtualWindow canvas;
		
		private readonly java.awt.Dimension size;
		
		public PictureAsync(System.Object canvas, java.awt.Dimension size)
		{
			this.canvas = (VirtualWindow)canvas;
			// Copies the size so later changes to the caller's Dimension do not affect the
			// capture.
			this.size = new java.awt.Dimension(size);
		}
		
        //  The initialization for a capture uses the asynchronous capture()
        //  method of the picture, so that there's inherent support for not
        //  blocking. We capture the canvas, and then hand the resulting
        //  Picture to the reader, once it's been provided. Only the
        //  little-endian syntaxes (or none) are accepted, since we don't
        //  do any converting of the native canvas contents.
		public virtual void  obtain(BulkMappingAsync.Reader reader, System.String syntax)
		{
            // Accepts null, empty, Implicit VR Little Endian or Explicit VR Little Endian; any
            // other syntax is logged and rejected.
            if (!(syntax == null || syntax.Equals("") || syntax.Equals("1.2.840.10008.1.2") || syntax.Equals("1.2.840.10008.1.2.1")))
			{
				System.String message = new System.Text.StringBuilder("read syntax <").Append(syntax).Append("> unsupported").ToString();
				ImagingContext.logger().error(message);
				throw new java.lang.IllegalStateException(message);
			}
			new Result(this, reader).init(canvas, size);
		}
		
        //  Writing isn't applicable, since we're limited to read-only.
        public virtual void  obtain(BulkMappingAsync.Writer writer, System.String syntax)
		{
			// Always throws, matching canWrite() returning false.
			throw new java.lang.IllegalArgumentException("read-only mapping supported");
		}
		
        //  Returns true; the capture is always retrievable by default.
        public virtual bool canRead()
        {
            return true;
        }

        //  Returns false. While the canvas is being modified by generally
        //  outside sources, there isn't an internal way to modify it.
        public virtual bool canWrite()
        {
            return false;
        }

        //  This inner-class encapsulates the functionality to capture the
        //  canvas and provide the BulkMapping to the client's reader.
		private class Result : AsyncResult.Listener
		{
			private readonly BulkMappingAsync.Reader reader;
			
			private PictureAsync owner;
			
			public Result(PictureAsync owner, BulkMappingAsync.Reader reader)
			{
				this.owner = owner;
                this.reader = reader;
            }
			
            //  After the canvas has been snapshot'd, this listener is
            //  notified, which calls back into the reader to provide
            //  it with the resulting Picture.
			public virtual void  completed(AsyncResult ar)
			{
				// Called only after completion, so state() returns the Picture without throwing.
				reader.available(owner, (BulkMapping)ar.state());
			}
			
            //  This method starts the capture of the canvas, and registers
            //  this class to be notified once it has completed.
            public virtual void  init(VirtualWindow canvas, java.awt.Dimension size)
			{
                // Starts the capture without blocking; this listener is notified on completion.
                Picture.capture(canvas, size).notify(this);
            }
        }
    }
}

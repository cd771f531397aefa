using com.ms.vjsharp.lang;
using java.lang;
using java.nio;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.util;
namespace lornevia.data
{
	public partial class ProgressiveBulkImpl
	{
		/// <summary>Stops the read cycle. A pending thumbnail that has no state yet
		/// is given the error, so its waiters are released.
		/// </summary>
		/// <param name="e">the error that ended loading, or null when loading
		/// merely stops.
		/// </param>
		private void abort(java.lang.Exception e)
		{
			engaged=false;
			error=e;
			if (e!=null && preview!=null && preview.state()==null)
			{
				preview.state(e, null);
			}
		}

		/// <summary>Binds the raster of the given memory organizer and starts a read
		/// cycle, unless one is already running. The caller holds the lock.
		/// </summary>
		/// <param name="bulk">the memory organizer that wants the pixel data.
		/// </param>
		private void resume(MemoryBulk bulk)
		{
			if (bulk!=null)
			{
				raster=(Raster)((ImagingAspect)(object)bulk).get(1074598148);
				if (exporter!=null)
				{
					// Nothing has been exported into this raster yet.
					exporter.renderedOrder=-1;
				}
			}
			if (engaged)
			{
				return;
			}
			engaged=true;
			if (exporter==null || !provider.isMapped())
			{
				execute(headerThunk);
			}
			else
			{
				execute(readThunk);
			}
		}

		/// <summary>Creates the exporter that suits the provider's transfer syntax.
		/// JPEG 2000 is decoded here; any other syntax is copied as it is.
		/// </summary>
		private ProgressiveBulkImpl.Exporter newExporter()
		{
			string syntax=provider.syntax();
			bool jp2="1.2.840.10008.1.2.4.90".Equals(syntax) || "1.2.840.10008.1.2.4.91".Equals(syntax);
			RasterOptions options=new ImageMarshaller(raster, host).options(jp2?"1.2.840.10008.1.2.1":syntax);
			ProgressiveBulkImpl.Exporter a=jp2? new ProgressiveBulkImpl.Jp2Exporter(this, options) : new ProgressiveBulkImpl.RasExporter(this, options);
			return a;
		}

		private abstract partial class Exporter
		{
			/// <summary>Receives the raster's export reply and copies the pixel data
			/// into the exported mapping on a separate thread.
			/// </summary>
			public virtual void occurred(Proxy.Message message)
			{
				Raster.ExportReply reply=(Raster.ExportReply)message;
				if (reply.status!=Raster.ExportReply.Status.Okay && reply.status!=Raster.ExportReply.Status.OkayUnicode)
				{
					this.outer.logger().error(reply.status);
					reply.dispose();
					this.exporting=false;
					return;
				}
				this.mapping=reply.createMapping();
				this.outer.execute(this);
			}

			public virtual void run()
			{
				try
				{
					// An export that began before the content changed would copy the wrong data.
					if (this.serial==this.outer.serial)
					{
						this.transfer();
					}
				}
				catch (java.lang.Exception e)
				{
					this.outer.logger().error(e);
				}
				finally
				{
					this.mapping.dispose();
					this.mapping=null;
					this.exporting=false;
				}
				// Data that arrived while the export ran are exported now.
				object a=this.outer.@lock;
				lock (a)
				{
					if (!this.outer.terminated && this.outer.enforced && this.renderedOrder!=available())
					{
						update();
					}
				}
			}
		}

		private partial class Jp2Exporter
		{
			/// <summary>Answers a pending thumbnail request from the resolution levels read
			/// so far.
			/// </summary>
			public override void thumbnail()
			{
				ProgressiveBulkImpl.Thumbnail p=this.outer.preview;
				if (p==null || p.state()!=null || this.level<=0)
				{
					return;
				}
				int[] size=new int[1];
				int[] width=new int[1];
				int[] height=new int[1];
				long heap=this.codec.thumbnail(this.outer.provider.address(), this.outer.provider.position(), p.order, size, width, height);
				if (heap==0)
				{
					return;
				}
				Runnable disposer=this.codec.disposer(heap);
				try
				{
					// The bulk copies the decoded bytes, so the codec's heap can go at once.
					DcmByteBufferBulk bulk=new DcmByteBufferBulk(Platform.Nio.wrap(heap, size[0]), "1.2.840.10008.1.2.1");
					RasterOptions opts=this.options.copy().replaceRows(height[0]).replaceColumns(width[0]).replaceTotalBytes(size[0]);
					p.state(bulk, opts);
				}
				finally
				{
					disposer.run();
				}
			}

			public virtual int pixelSizeInBytes()
			{
				int a=(this.options.getBitsPerPixel()+7)/8;
				return a;
			}
		}

		public partial class HeaderThunk
		{
			/// <summary>Opens the provider and creates the exporter, then hands over to
			/// the read cycle.
			/// </summary>
			public virtual void run()
			{
				ProgressiveBulkImpl o=this.outer;
				int serial=o.serial;
				try
				{
					if (!o.provider.isMapped())
					{
						o.provider.open(o.relay.channel(o.provider.uri()));
					}
					object a=o.@lock;
					lock (a)
					{
						if (o.terminated || serial!=o.serial || !o.engaged)
						{
							return;
						}
						if (o.exporter==null)
						{
							o.exporter=o.newExporter();
							if (o.preview!=null)
							{
								o.exporter.thumbnail();
							}
						}
						o.execute(o.readThunk);
					}
				}
				catch (java.lang.Exception e)
				{
					object a=o.@lock;
					lock (a)
					{
						if (serial==o.serial)
						{
							o.abort(e);
						}
					}
				}
			}
		}

		public partial class ReadThunk
		{
			/// <summary>Reads the provider chunk by chunk, exporting each time the
			/// exporter advances, until the data are complete or loading is no
			/// longer wanted.
			/// </summary>
			public virtual void run()
			{
				ProgressiveBulkImpl o=this.outer;
				int serial=o.serial;
				try
				{
					while (true)
					{
						ProgressiveBulkImpl.Exporter x;
						object a=o.@lock;
						lock (a)
						{
							if (o.terminated || serial!=o.serial || !this.reengage())
							{
								return;
							}
							x=o.exporter;
							if (o.provider.remaining()==0)
							{
								// Everything has arrived: the final data go out once, and reading stops.
								x.thumbnail();
								if (o.enforced && o.raster!=null && x.rendered()!=x.available())
								{
									x.update();
								}
								o.engaged=false;
								return;
							}
						}
						o.provider.read();
						if (x.advance())
						{
							lock (a)
							{
								if (serial==o.serial && o.enforced && o.raster!=null)
								{
									x.update();
								}
							}
						}
					}
				}
				catch (java.lang.Exception e)
				{
					object a=o.@lock;
					lock (a)
					{
						if (serial==o.serial)
						{
							o.abort(e);
						}
					}
				}
			}
		}
	}

	public partial class ProgressiveBulkProvider
	{
		static ProgressiveBulkProvider()
		{
			localChunk=1<<18;
			remoteChunk=1<<15;
			Zero=ByteBuffer.allocate(0);
		}

		/// <summary>Backs the buffer with a fresh page-file section of the given
		/// size, releasing any earlier one.
		/// </summary>
		/// <param name="size">the number of bytes to hold.
		/// </param>
		/// <exception cref="java.io.IOException">if the section cannot be created.
		/// </exception>
		private void allocate(int size)
		{
			this.release();
			PageFile.Section s=new PageFile.Section();
			s.handle=PageFile.nicreatemapping(PageFile.niunique(), size);
			if (s.handle==0)
			{
				throw new java.io.IOException(PageFile.nierror());
			}
			this.section=s;
			this.mapping=s.map(0, size);
			this.buffer=Platform.Nio.wrap(this.mapping.address(), size);
		}

		/// <summary>Gives back the section and its mapping; the buffer falls back to
		/// the empty one.
		/// </summary>
		public virtual void release()
		{
			this.buffer=ProgressiveBulkProvider.Zero;
			if (this.mapping!=null)
			{
				this.mapping.dispose();
				this.mapping=null;
			}
			if (this.section!=null)
			{
				this.section.dispose();
				this.section=null;
			}
		}
	}
}

/*
 * Stands in for one frame of pixel data held in a file. On provide, the whole file is read through
 * DcmReader into a Relay, which collects the frames of each dataset. The frame picked by the
 * host's frame number becomes the result. The AsyncResult base records completion, so the file is
 * read once; state returns the frame and identity returns the host.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
namespace lornevia.data.dicom
{

	public class DcmDeferredBulk:AbstractAsyncResult, DeferredBulk
	{
		private const int FrameNumberTag = 0x2001107C;
		private const int PixelDataProviderTag = 0x2001107D;
		private const int PixelDataTag = 0x7FE00010;
		
		private readonly System.String fileName;
		private readonly System.String syntax;
		private DataNode host;
		private Bulk inner;
		
		/// <param name="fileName">         the source bulk file.
		/// </param>
		/// <param name="transferSyntax">   the transfer syntax the pixel data is encoded in.
		/// </param>
		/// <param name="host">             the attribute holding the frame
		/// </param>
		public DcmDeferredBulk(System.String fileName, System.String transferSyntax, DataNode host)
		{
			this.fileName = fileName;
			this.syntax = transferSyntax;
			this.host = host;
		}
		private DataNode getImageNode()
		{
			// When the host holds the pixel data provider attribute, its parent is the image node;
			// otherwise the host itself is.
			return host.contains(PixelDataProviderTag)?host.getParent():host;
		}
		private void  setRelay(Relay relay)
		{
			// Relay.getFrame counts frames from 1, and a number of 0 or one past the last frame
			// yields a null frame.
			int frameNumber = host.getIntAt(FrameNumberTag, 0, 1);
			inner = relay.getFrame(frameNumber);
			// complete is called even when no frame was found, so a later provide does not read
			// the file again.
			complete();
		}
		/// <summary>
		/// Reads the source file, collecting its frames, and completes with the frame of the host.
		/// The file is read on the first call only; later calls answer the same result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual AsyncResult provide()
		{
			if (!isCompleted())
			{
				Relay relay = new Relay();
				new DcmReader().read(relay, fileName);
				setRelay(relay);
			}
			return this;
		}
		public virtual System.String getFileName()
		{
			return fileName;
		}
		public virtual System.String getTransferSyntax()
		{
			return syntax;
		}
		public override System.Object state()
		{
			return inner;
		}
		public override System.Object identity()
		{
			return host;
		}
		
		/// <summary> Returns a copy of this object.
		/// </summary>
		/// <returns> a copy of <code>this</code>
		/// </returns>
		public override System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			System.Object _cobj = base.MemberwiseClone();
			
			return _cobj;
		}
		
		/// <summary> Returns a string representation of the object.
		/// </summary>
		/// <returns> a string representation.
		/// </returns>
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
		
		private class Relay:DataTransformer
		{
			private int sequenceLevel; // need to count nested sequences
			
			private int frameNumber;
			
			private System.Object bulk;
			
			private java.util.ArrayList frames;
			
			public virtual void  beginDataset(System.String type)
			{
				// Per-dataset state is reset but frames is not, so the frames of several datasets
				// in one file accumulate in read order.
				frameNumber = 0;
				bulk = null;
				sequenceLevel = 0;
			}
			
			public virtual Bulk getFrame(int frameNumber)
			{
				Bulk bulk;
				
				// Counting starts at 1: frame number 3 with five frames collected returns the
				// element at index 2.
				if (frameNumber > 0 && frameNumber <= frames.size())
				{
					bulk = (Bulk) frames.get(frameNumber - 1);
				}
				else
				{
					bulk = null;
				}
				
				return bulk;
			}
			
			public virtual void  endDataset()
			{
				
				// A dataset without pixel data or a provider attribute adds nothing.
				if (bulk == null)
					return ;
				if (bulk is BulkAttribute)
				{
					// A BulkAttribute contributes only its first value.
					bulk = ((BulkAttribute) bulk).get(0);
				}
				if (bulk is Bulk)
				{
					if (frameNumber == 0)
					{
						frames.add(bulk);
					}
					else
					{
						// A nonzero frame number inserts the frame at that 1-based place and
						// shifts later frames along. java.util.ArrayList throws if the number is
						// more than one past the current count.
						frames.add(frameNumber - 1, bulk);
					}
				}
				else if (bulk is Bulk[])
				{
					Bulk[] bulks = (Bulk[]) bulk;
					// An array of frames is appended in order, and the frame number is ignored.
					for (int i = 0; i < bulks.Length; i++)
					{
						frames.add(bulks[i]);
					}
				}
				else
				{
					throw new java.lang.IllegalStateException("Unknown Bulk type: " + bulk);
				}
			}
			
			public virtual bool beginSequence(int tag)
			{
				sequenceLevel++;
				
				return true;
			}
			
			public virtual void  endSequence()
			{
				sequenceLevel--;
			}
			
			public virtual void  addAttribute(int tag, System.Object value)
			{
				// Only top-level attributes count; anything inside a nested sequence is skipped.
				if (sequenceLevel != 0)
				{
					return ;
				}
				else if (tag == FrameNumberTag)
				{
					// The frame number arrives either as an attribute whose first value is a
					// Number or as a bare Number.
					if (value is DataAttribute)
					{
						DataAttribute frameNumberAttribute = (DataAttribute) value;
						frameNumber = ((java.lang.Number) frameNumberAttribute.getAt(0)).intValue();
					}
					else if (value is java.lang.Number)
					{
						frameNumber = ((java.lang.Number) value).intValue();
					}
					else
					{
						throw new java.lang.IllegalStateException("Unexpected object for Frame number value: " + value);
					}
				}
				else if (tag == PixelDataProviderTag || tag == PixelDataTag)
				{
					// The last pixel data or provider value seen at top level is the one kept for
					// this dataset.
					bulk = value;
				}
			}
			
			public virtual void  reset()
			{
			}
			
			public virtual void  beginUpdate()
			{
			}
			public virtual void  endUpdate()
			{
			}
			
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				System.Object _cobj = base.MemberwiseClone();
				
				return _cobj;
			}
			
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
			
			public Relay()
			{
				sequenceLevel = 0;
				frameNumber = 0;
				frames = new java.util.ArrayList();
			}
		}
	}
}

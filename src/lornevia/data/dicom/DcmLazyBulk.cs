/*
 * Defers fetching a pixel frame until it is first needed. A DcmLazyBulk holds a frame source and a
 * frame identifier, and its private inner() asks the source for the frame once and then caches it.
 * provide() returns a result that is already completed but whose state() triggers that fetch, and
 * getState() forwards to the fetched frame.
 */
using System;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data.dicom
{
	
	public class DcmLazyBulk : lornevia.data.DeferredBulk, lornevia.data.BulkState
	{
		private readonly System.Object id;
		private readonly FrameSource source;
		private readonly System.String fileName;
		private readonly System.String syntax;
		private Bulk _inner;
		
		public DcmLazyBulk(System.String fileName, System.String syntax, FrameSource source, System.Object frameID)
		{
			id = frameID;
			this.source = source;
			this.fileName = fileName;
			this.syntax = syntax;
		}
		
		private Bulk inner()
		{
			// Null means the frame has not been fetched yet, so if the source returns null the
			// next call asks again.
			if (_inner == null)
				_inner = source.getFrame(id);
			return _inner;
		}
		
		public virtual AsyncResult provide()
		{
			return new ProvidedResult(this);
		}
		
		public virtual System.String getFileName()
		{
			return fileName;
		}
		
		public virtual System.String getTransferSyntax()
		{
			return syntax;
		}
		
		public virtual sbyte[] getState()
		{
			sbyte[] state = null;
			
			// A frame that is not a BulkState yields null.
			if (inner() is BulkState) {
				state = ((BulkState)inner()).getState();
			}
			
			return state;
		}
		
		public class ProvidedResult : AbstractAsyncResult
		{
			private DcmLazyBulk bulk;
			
			public override object state()
			{
				return bulk.inner();
			}
			
			public override object identity()
			{
				return bulk;
			}
			
			public override bool isCompleted()
			{
				return true;
			}
			
			public ProvidedResult(DcmLazyBulk enclosingInstance)
			{
				bulk = enclosingInstance;
			}
		}
		
		public interface FrameSource
		{
			Bulk getFrame(object id);
		}
	}
}

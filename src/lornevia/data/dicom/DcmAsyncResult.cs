/*
 * Base for results of DICOM operations that arrive asynchronously. The result is either an
 * exception or a reply data set, from which the status code, error comment, success and transient
 * failure are derived.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom
{
	public abstract class DcmAsyncResult : AbstractAsyncResult
	{
		
		[JavaFlags(4)]
		public java.lang.Exception exception;
		
		[JavaFlags(4)]
		public DataSet msgResult;
		
		public readonly int type;
		
		public const int TAG_COMMAND_TYPE = 0x00000100;
		
		public DcmAsyncResult(int type)
		{
			this.type = type;
		}
		
		public override System.Object state()
		{
			// An exception, when set, takes precedence over the reply data set.
			return exception == null?(System.Object) msgResult:exception;
		}
		
		public abstract bool isWarning();
		
		public virtual System.String getErrorComment()
		{
			return msgResult == null?"":msgResult.getStringAt(DcmDicomTk.TAG_ERROR_COMMENT, 0, "");
		}
		
		public virtual int getStatusCode()
		{
			// Gives -1 when there is no reply or no status tag, which succeded treats as failure.
			return (msgResult == null || !msgResult.contains(DcmDicomTk.TAG_STATUS))?- 1:msgResult.getIntAt(DcmDicomTk.TAG_STATUS, 0);
		}
		
		public virtual bool succeded()
		{
			bool success;
			int status = getStatusCode();
			switch (status)
			{
			    
				// Only status 0, 0xFF00 and 0xFF01 count as success. Any other code, including -1,
				// is a failure.
				case 0x0000: 
				case 0xFF00: 
				case 0xFF01: 
					success = true;
					break;
				
				default: 
					success = false;
					break;
				
			}
			return success;
		}
		
		public abstract bool isLastResult();
		
		public abstract void  cancel();
		
		public virtual bool isCancelled()
		{
			return false;
		}
		
		public virtual bool isFailureTransient()
		{
			// By default only status 0xA701 is transient. Subclasses may override this.
			return this.getStatusCode() == 0xA701;
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public override System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}

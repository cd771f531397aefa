/*
 * Unchecked counterpart of AppException, built on java.lang.RuntimeException. It uses the same
 * steps: each constructor trims the frames of this namespace from a fresh stack trace, stores the
 * rest, and logs the exception at debug level. Cause and stack trace live in private fields that
 * the getters read back.
 */
using System;
using java.io;
using System.Diagnostics;
using System.Reflection;
using java.lang.reflect;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;

namespace lornevia.application.core.exceptions
{
	public class AppRuntimeException : java.lang.RuntimeException
	{
		/// <summary>
		/// Can be assigned only once: by the two-argument constructor or by initCause, whichever
		/// runs first with a non-null value.
		/// </summary>
		private java.lang.Throwable cause;
		private StackTraceElement[] stackTrace;

		public AppRuntimeException():base()
		{			
			initStackTrace();
			log();
		}
		
		public AppRuntimeException(System.String message):base(message)
		{			
			initStackTrace();
			log();
		}
		
		public AppRuntimeException(java.lang.Exception cause):this(null, cause)
		{			
		}

		public AppRuntimeException(System.String message, java.lang.Exception cause):base(message)
		{
			this.cause = cause;
			
			initStackTrace();
			log();
		}

		public virtual java.lang.Throwable getCause()
		{
			return (cause);
		}

		/// <summary>
		/// Throws IllegalStateException if a cause already exists. Throws IllegalArgumentException
		/// if asked to use this exception as its own cause.
		/// </summary>
		public virtual java.lang.Throwable initCause(java.lang.Throwable cause)
		{
			if (this.cause != null)
			{
				throw new java.lang.IllegalStateException("Cause already set.");
			}
			
			if ((object) cause == (object) this)
			{
				throw new java.lang.IllegalArgumentException("Exception cannot cause itself to be thrown.");
			}
			
			this.cause = cause;
			
			return (this);
		}

		public override void  printStackTrace(java.io.PrintStream s)
		{
			printStackTrace();
		}
	
		public override void  printStackTrace(java.io.PrintWriter w)
		{
			printStackTrace();
		}

		public virtual StackTraceElement[] getStackTrace()
		{
			return (stackTrace);
		}
		
		public virtual void  setStackTrace(StackTraceElement[] st)
		{
			this.stackTrace = st;
		}
		
		/// <summary>
		/// Counts the leading frames whose declaring type lies in the exceptions namespace, such as
		/// this method and the chained constructors. The array then starts at the first frame
		/// outside it. If every frame were inside the namespace, the array would be empty.
		/// </summary>
		private void initStackTrace()
		{
			int firstFrame = 0;
			
			System.Diagnostics.StackTrace trace =  new System.Diagnostics.StackTrace();
			
			// skip constructors
			for (int i=0; i < trace.FrameCount; i++)
			{
				if (!trace.GetFrame(i).GetMethod().DeclaringType.FullName.StartsWith("lornevia.application.core.exceptions."))
					break;
			
				firstFrame++;
			}
			
			this.stackTrace = new StackTraceElement[trace.FrameCount - firstFrame];
			
			for (int i=firstFrame; i < trace.FrameCount; i++)
				this.stackTrace[i - firstFrame] = new StackTraceElement(trace.GetFrame(i));
		}
		
		private void log()
		{
			// The logger is looked up per exception instance, and logging is skipped when none is
			// available.
			lornevia.application.core.interfaces.Logger logger = Log.getLogger();
			if (logger != null)
			{
				logger.getLogger(this).debug(this);
			}
		}		
	}
}

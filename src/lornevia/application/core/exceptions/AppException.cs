/*
 * Base checked exception for the application. Every constructor records the caller's stack trace
 * and then logs the new exception at debug level. The cause is kept in its own field and can be
 * set once, either by the two-argument constructor or by initCause. Subclasses in this namespace
 * only forward to these constructors.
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
	public class AppException : java.lang.Exception
	{
		/// <summary>
		/// Null until set. Once it holds a non-null value, initCause throws.
		/// </summary>
		private java.lang.Throwable cause;

		#region Constructors
		public AppException():base()
		{
			initStackTrace();
			log();
		}
		
		public AppException(System.String message):base(message)
		{
			initStackTrace();
			log();
		}
		
		/// <summary>
		/// The message is null here, and the cause takes the same path as in the two-argument
		/// constructor.
		/// </summary>
		public AppException(java.lang.Exception cause):this(null, cause)
		{
		}
		
		public AppException(System.String message, java.lang.Exception cause):base(message)
		{
			this.cause = cause;
			
			initStackTrace();
			log();
		}
		#endregion

		#region Methods
		public virtual java.lang.Throwable getCause()
		{
			return (cause);
		}
		
		/// <summary>
		/// Refuses a second cause, including one already given to a constructor. Refuses this
		/// exception as its own cause, using a reference comparison. Returns this so that calls can
		/// be chained.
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
		
		/// <summary>
		/// Both writer overloads hand off to the parameterless printStackTrace.
		/// </summary>
		public override void  printStackTrace(java.io.PrintStream s)
		{
			printStackTrace();
		}
		
		public override void  printStackTrace(java.io.PrintWriter w)
		{
			printStackTrace();
		}
		#endregion

		#region Properties
		private StackTraceElement[] stackTrace;

		public virtual StackTraceElement[] getStackTrace()
		{
			return (stackTrace);
		}
		
		public virtual void  setStackTrace(StackTraceElement[] st)
		{
			stackTrace = st;
		}
		#endregion
		
		#region Private methods
		/// <summary>
		/// Example: for the frames [initStackTrace, AppException ctor, AppIOException ctor,
		/// AppFileNotFoundException ctor, Caller.Run], firstFrame becomes 4, so stackTrace[0] wraps
		/// Caller.Run. Every leading frame from this namespace is dropped, not just the
		/// constructors.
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
			lornevia.application.core.interfaces.Logger logger = Log.getLogger();
			// When no logger is available, the exception is built without logging.
			if (logger != null)
			{
				logger.getLogger(this).debug(this);
			}
		}
		#endregion
	}
}

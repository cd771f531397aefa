using System;

namespace lornevia.util
{
	public partial class Logger
	{
		private partial class TraceHandler
		{
			/**
			 * Writes the event to the standard error stream, with the time
			 * elapsed since the previous event it wrote.
			 */
			public override void handle(Event e)
			{
				long now = e.getMillis();
				long elapsed = millis == 0L ? 0L : now - millis;
				millis = now;
				java.lang.System.err.println(e.getLevel() + " [" + e.getThreadId() + "] " + e.getLoggerName()
					+ " (+" + elapsed + " ms) " + e.getMessage());
			}
		}

		public partial class Event
		{
			/**
			 * Gets the message of this event: the subject as text, or the
			 * stack trace of a subject that is a throwable.
			 */
			public virtual String getMessage()
			{
				if (message == null)
				{
					message = subject is java.lang.Throwable ? Platform.toString((java.lang.Throwable)subject)
						: subject == null ? "null" : subject.ToString();
				}
				return message;
			}

			/**
			 * Finds the class and method that logged this event: the first
			 * caller on the stack outside this logger.
			 */
			private void inferCaller()
			{
				if (className != null) return;
				System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
				for (int i = 0; i < trace.FrameCount; i++)
				{
					System.Reflection.MethodBase method = trace.GetFrame(i).GetMethod();
					Type type = method == null ? null : method.DeclaringType;
					if (type == null) continue;
					Type outer = type;
					while (outer.DeclaringType != null) outer = outer.DeclaringType;
					if (outer == typeof(Logger)) continue;
					className = type.FullName.Replace('+', '$');
					methodName = method.Name;
					return;
				}
				className = "";
				methodName = "";
			}
		}
	}
}

/*
 * Launches an external program through the operating system shell and wraps the running
 * System.Diagnostics.Process. The main constructor builds a quoted full path to the executable,
 * starts it with the chosen window style and can wait until it is idle for input. The Exited event
 * is wired to processExited, which passes the end on to the optional Listener. Once started,
 * callers can read the main window handle, suggest a priority, or stop the program.
 */
namespace lornevia.c4.utilities
{
	using System;
	
	public class Process
	{
		/// <summary>
		/// System process created in the constructor; getMainWindowHandle, suggestPriority and stop
		/// all act on it.
		/// </summary>
		private readonly System.Diagnostics.Process process;
		
		private readonly bool leaveRunning;
		
		/// <summary>
		/// Optional callback; processExited skips it when null.
		/// </summary>
		private readonly Listener listener;

		/// <summary>
		/// Passes everything except mainClassName to the main constructor, with the window visible.
		/// </summary>
		[System.Obsolete()]
		public Process(String directory, String executable, String mainClassName, String arguments, bool waitForStart, bool leaveRunning, Listener listener)
            : this(directory, executable, arguments, waitForStart, leaveRunning, listener, true)
		{
		}
		
		/// <summary>
		/// Same as the main constructor with the window visible.
		/// </summary>
		public Process(String directory, String executable, String arguments, bool waitForStart, bool leaveRunning, Listener listener)
            : this(directory, executable, arguments, waitForStart, leaveRunning, listener, true)
		{
		}
		
		/// <summary>
		/// Any exception during setup or start is rethrown as IllegalStateException, so callers see
		/// one exception type.
		/// </summary>
		public Process(String directory, String executable, String arguments, bool waitForStart, bool leaveRunning, Listener listener, bool visible)
		{
			try
			{
				process = new System.Diagnostics.Process();
				this.leaveRunning = leaveRunning;
				this.listener = listener;
				
				// A null directory means the current directory; it serves both as the prefix for
				// relative executables and as the working directory.
				if (directory == null)
				{
					directory = System.IO.Directory.GetCurrentDirectory();
				}

				String executableExtension = getExecutableExtension();
				
				// Construct full name for executable to avoid ambiguity about
				// the working directory.
				//
				// Insure that executable is quoted in case there are spaces in
				// it's path and add the appropriate extension.
				
				java.lang.StringBuffer buffer = new java.lang.StringBuffer();
				
				// Only relative executables get the directory and a backslash. Example: directory
				// C:\apps and executable tool give C:\apps\tool, then C:\apps\tool.exe after the
				// extension step, then the same path in quotes.
				if (!System.IO.Path.IsPathRooted(executable))
				{
					buffer.append(directory);
					buffer.append('\\');
				}
				
				buffer.append(executable);
				
				// The check is done on the lower-cased name, so TOOL.EXE is not given a second
				// extension.
				if (!(executable.ToLower().EndsWith(executableExtension)))
				{
					buffer.append(executableExtension);
				}
				
				// The opening and closing quotes are each added only if absent, which keeps paths
				// with spaces in one piece.
				if (buffer.charAt(0) != '\"')
				{
					buffer.insert(0, '\"');
				}
				
				if (buffer.charAt(buffer.length() - 1) != '\"')
				{
					buffer.append('\"');
				}
				
				// Configure the process with the right working directory and executable

                // Make sure we get the associated content for the file
				
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
				
				// The program is launched through the shell; the window style follows the visible
				// flag.
				info.UseShellExecute = true;
				
				if (visible)
				{
					info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				}
				else
				{
					info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
				}
				
				info.WorkingDirectory = directory;
				info.FileName = buffer.ToString();
				info.Arguments = arguments;
				
				process.StartInfo = info;
				
				// Hook up exit listener
				
				process.EnableRaisingEvents = true;
				// Exited is raised only because EnableRaisingEvents is true; without it
				// processExited never runs.
				process.Exited += new System.EventHandler(processExited);
				
				// Start application
				
				process.Start();
				
				// With waitForStart false the empty body runs once and the loop ends; otherwise
				// WaitForInputIdle is called until it returns true, which blocks the constructor.
				// WaitForInputIdle throws for a program with no graphical interface, and the catch
				// below turns that into IllegalStateException.
				do
				{} while (waitForStart && !process.WaitForInputIdle());
			}
			catch (System.Exception exception)
			{
				// The message carries the exception's text; the exception itself is not attached
				// as a cause.
				throw new java.lang.IllegalStateException("Could not launch (" + (object) exception + ").");
			}
		}

        /// <summary>
        /// Reads MainWindowHandle, which is zero when the process has no main window, and returns
        /// it as a java.lang.Integer.
        /// </summary>
        public virtual java.lang.Integer getMainWindowHandle()
        {
            IntPtr pointer = process.MainWindowHandle;

            int id;
            if (IntPtr.Size == 8)
                id = pointer.ToInt32();
            else
                id = pointer.ToInt32();

            return new java.lang.Integer(id);
        }
		
		/// <summary>
		/// Maps 0 and 1 to BelowNormal, 2 to Normal, 3 to AboveNormal and 4 to High; any other
		/// value leaves the priority unchanged. Failures, for example once the process has exited,
		/// are swallowed, so the call is only a suggestion.
		/// </summary>
		public virtual void suggestPriority(int priority)
		{
			try
			{
				switch (priority)
				{
					case 0: 
						process.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;
						break;
					
					case 1: 
						process.PriorityClass = System.Diagnostics.ProcessPriorityClass.BelowNormal;
						break;
					
					case 2: 
						process.PriorityClass = System.Diagnostics.ProcessPriorityClass.Normal;
						break;
					
					case 3: 
						process.PriorityClass = System.Diagnostics.ProcessPriorityClass.AboveNormal;
						break;
					
					case 4: 
						process.PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
						break;
				}
			}
			catch (System.Exception exception)
			{
				// Ignore exception, nothing we can do about it anyway.
			}
		}
		
		/// <summary>
		/// Does nothing once the program has ended. Otherwise it asks the main window to close;
		/// CloseMainWindow returns false when there is no main window or the request cannot be
		/// sent, and only then is the process killed.
		/// </summary>
		public virtual void  stop()
		{
			if (!process.HasExited)
			{
				if (!process.CloseMainWindow())
				{
                    process.Kill();
				}
			}
		}
		
		/// <summary>
		/// Windows extension that the constructor appends to executables lacking it.
		/// </summary>
		public static String getExecutableExtension()
		{
			return ".exe";
		}
		
		/// <summary>
		/// Runs on the thread that raises Exited, which need not be the caller's thread.
		/// </summary>
		private void  processExited(Object sender, System.EventArgs e)
		{
			if (listener != null)
			{
				listener.processEnded(this);
			}
		}

		/// <summary>
		/// Callback for the end of a launched program; it receives this wrapper rather than the
		/// system process.
		/// </summary>
		public interface Listener
		{
			void processEnded(Process process);
		}
	}
} 

namespace lornevia.c4.utilities
{
	using System;
	using java.lang;
	using java.io;

	public class VirtualMachine
	{
		public const int X86 = 0;
		public const int X64 = 1;

		public static bool runningJava()
		{
			String vendor = System.getProperty("java.vendor");
			// True only when java.vendor contains "sun" in any case. A missing or empty property
			// gives false.
			return vendor != null && vendor.Length > 0 ? vendor.ToLower().IndexOf("sun", StringComparison.Ordinal) != -1 : false;
		}

		/**
		 * Get the JVM mode (32 or 64-bit)
		 *
		 * @return an integer value representing the JVM mode, using the values defined in VirtualMachine.
		 */
		public static int getJVMMode()
		{
			String arch = System.getProperty("os.arch", "");

			// A missing or empty os.arch counts as 32-bit.
			if (arch.Length == 0 || arch.Equals("x86", StringComparison.OrdinalIgnoreCase))
			{
				// Probably a 32-bit JVM
				return VirtualMachine.X86;
			}
			else
			{
				// 64-bit on 64-bit?
				String mode = System.getProperty("sun.arch.data.model", "");
				// Any other architecture counts as 64-bit unless sun.arch.data.model is exactly
				// "32". A missing data model also gives X64.
				return (mode.Length != 0 && mode.Equals("32")) ? VirtualMachine.X86 : VirtualMachine.X64;
			}
		}

		public static String findJVM()
		{
			String jvm = "java";
			// JAVA_HOME wins over java.home. With a home of C:\jdk the result is C:\jdk\bin\java,
			// with no extension. With neither set, the bare name "java" is returned.
			String home = Platform.getEnv("JAVA_HOME");

			if (home == null || home.Length == 0)
			{
				home = System.getProperty("java.home");
			}

			if (home != null && home.Length > 0)
			{
				jvm = home + File.separator + "bin" + File.separator + jvm;
			}

			return jvm;
		}

		public static bool isJava(String container, String location)
		{
			bool java = true;

			// A name ending in .exe or .dll, in any case, is never Java. Otherwise, a matching
			// .exe or .dll file in location also rules Java out.
			if (container.ToLower().EndsWith(".exe", StringComparison.Ordinal) || container.ToLower().EndsWith(".dll", StringComparison.Ordinal))
			{
				java = false;
			}
			else
			{
				File ffExe = new File(location + File.separator + container + ".exe");
				File dllExe = new File(location + File.separator + container + ".dll");

				if (ffExe.exists() || dllExe.exists())
				{
					java = false;
				}
			}

			return java;
		}

		/**
		 * Get the extension to be used for controls depending on whether or not running java
		 *
		 * @return a String containg the extension beginning with '.'
		 */
		public static String getJVMExtension()
		{
			return VirtualMachine.runningJava() ? ".jar" : ".exe";
		}
	}
}

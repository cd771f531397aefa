using System;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;

namespace lornevia.util
{
	public partial class LicenseElm
	{
		/// <summary>
		/// The header line of a key file ("!&lt;Elan-License-Manager-Key&gt;"), matched ignoring
		/// case and the batch escapes around it.
		/// </summary>
		private const System.String KEY_HEADER = "elan-license-manager-key";

		/// <summary>
		/// Reads the keys of key-file text or of the batch text that echoes key files: the key is
		/// the first word of the line after each header, less a leading "echo". A read error
		/// ends the reading with the keys found so far.
		/// </summary>
		private static System.String[] getKeysFromReader(java.io.Reader reader)
		{
			System.Collections.Generic.List<System.String> keys = new System.Collections.Generic.List<System.String>();
			java.io.BufferedReader r = new java.io.BufferedReader(reader);
			try
			{
				bool header = false;
				for (System.String line = r.readLine(); line != null; line = r.readLine())
				{
					System.String s = line.Trim();
					if (s.ToLower().StartsWith("echo"))
					{
						s = s.Substring(4).Trim();
					}
					if (s.ToLower().IndexOf(KEY_HEADER) >= 0)
					{
						header = true;
						continue;
					}
					if (header && s.Length > 0)
					{
						keys.Add(s.Split(new char[] { ' ', '\t', '>' })[0]);
					}
					header = false;
				}
				r.close();
			}
			catch (System.Exception e)
			{
				java.lang.Throwable t = ThrowableWrapper.wrapThrowable(e);
				Logger.getLogger(java.lang.Class.FromType(typeof(LicenseElm)).getName()).warn("Could not read license keys (" + t + ").");
			}
			return keys.ToArray();
		}

		/// <summary>
		/// Writes the valid keys as the "key" elements of an XML file and returns how many were
		/// written; each key the licence manager does not accept goes to the reporter instead.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public static int writeKeysToXml(System.String[] keys, java.io.File xml, Reporter reporter)
		{
			int written = 0;
			java.io.PrintWriter w = new java.io.PrintWriter(new java.io.OutputStreamWriter(new java.io.FileOutputStream(xml), "UTF-8"));
			try
			{
				w.println("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				w.println("<keys>");
				for (int i = 0; i < keys.Length; i++)
				{
					if (isKeyValid(keys[i]))
					{
						w.println("  <key>" + System.Security.SecurityElement.Escape(keys[i]) + "</key>");
						written++;
					}
					else
					{
						reporter.invalidKey(keys[i]);
					}
				}
				w.println("</keys>");
			}
			finally
			{
				w.close();
			}
			return written;
		}
	}
}

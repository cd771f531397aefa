using System;

/// <summary>
/// Conversion helpers the converted code calls: byte arrays to the signed bytes of the J# code,
/// class-path resources, and the Java-style stack trace print.
/// </summary>
public class SupportClass
{
	public static sbyte[] ToSByteArray(byte[] byteArray)
	{
		sbyte[] sbyteArray = null;
		if (byteArray != null)
		{
			sbyteArray = new sbyte[byteArray.Length];
			Buffer.BlockCopy(byteArray, 0, sbyteArray, 0, byteArray.Length);
		}
		return sbyteArray;
	}

	/// <summary>
	/// The stream of an embedded resource of this assembly, named as a class path ("/a/b/c.xml"
	/// is the resource "a.b.c.xml"); null when there is none.
	/// </summary>
	public static System.IO.Stream GetResourceAsStream(string name)
	{
		System.Reflection.Assembly assembly = typeof(SupportClass).Assembly;
		string dotted = name.TrimStart('/').Replace('/', '.');
		foreach (string resource in assembly.GetManifestResourceNames())
		{
			if (string.Equals(resource, dotted, StringComparison.OrdinalIgnoreCase))
			{
				return assembly.GetManifestResourceStream(resource);
			}
		}
		return null;
	}

	public static void WriteStackTrace(Exception throwable, System.IO.TextWriter stream)
	{
		stream.Write(throwable.StackTrace);
		stream.Flush();
	}
}

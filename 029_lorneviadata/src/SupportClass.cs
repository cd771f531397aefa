using System;

/// <summary>
/// Conversion helpers the converted code calls: byte arrays to the signed bytes of the J# code,
/// and the Java-style stack trace print.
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

	public static void WriteStackTrace(Exception throwable, System.IO.TextWriter stream)
	{
		stream.Write(throwable.StackTrace);
		stream.Flush();
	}
}

using System;
namespace lornevia.xml{
	/// <summary>
	/// A checked Java-style exception, not derived from System.Xml.XmlException.
	/// </summary>
	public class XmlException:java.lang.Exception
	{
		/// <summary>Constructs a new XmlException with the specified detail message.  The
		/// cause is not initialized.
		/// </summary>
		/// <param name="message">the detail message
		/// </param>
		public XmlException(System.String message):base(message)
		{
		}
	}
}

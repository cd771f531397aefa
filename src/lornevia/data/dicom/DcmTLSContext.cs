/*
 * Builds a pair of native TLS context handles, one stored as the client handle and one as the
 * server handle, from one set of settings: cipher list, CA certificate file and directory, local
 * certificate, private key and its password, and whether to authenticate the peer. The settings
 * come either straight from constructor arguments or from the child elements of an XML fragment,
 * and both paths end in init, which asks DcmSocket for the two handles. The parameterless
 * constructor leaves both handles at 0.
 */
namespace lornevia.data.dicom
{
	using XmlReader = lornevia.xml.XmlReader;
	using XmlNodeType = lornevia.xml.XmlNodeType;
	using IOException = java.io.IOException;
	using FileNotFoundException = java.io.FileNotFoundException;
	using Integer = java.lang.Integer;
	using StringImpl = com.ms.vjsharp.lang.StringImpl;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;

	public class DcmTLSContext
	{
		public DcmTLSContext()
		{
			tlsClientContextHandle = 0L;
			tlsServerContextHandle = 0L;
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public DcmTLSContext(XmlReader reader)
		{
			DcmTLSContext _this = this;
			tlsClientContextHandle = 0L;
			tlsServerContextHandle = 0L;
			string ciphers = null;
			string caCertFile = null;
			string caCertPath = null;
			string localCertPath = null;
			string secKeyPath = null;
			string secKeyPass = null;
			bool authPeer = false;
			// Walks nodes until the first end-element node it meets, skipping text and other
			// non-element nodes. Element names are matched case-sensitively, an element given
			// twice keeps its last value, and an absent one stays null (or false for
			// authenticatePeer).
			while (reader.read())
			{
				if (reader.nodeType() == XmlNodeType.EndElement)
				{
					break;
				}
				if (reader.nodeType() != XmlNodeType.Element)
				{
					continue;
				}
				string bf = reader.localName();
				if (StringImpl.compareTo(bf, "ciphers") == 0)
				{
					reader.moveToContent();
					ciphers = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "caCertPath") == 0)
				{
					reader.moveToContent();
					caCertPath = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "caCertFile") == 0)
				{
					reader.moveToContent();
					caCertFile = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "localCertPath") == 0)
				{
					reader.moveToContent();
					localCertPath = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "secKeyPath") == 0)
				{
					reader.moveToContent();
					secKeyPath = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "secKeyPass") == 0)
				{
					reader.moveToContent();
					secKeyPass = reader.readString();
				}
				else if (StringImpl.compareTo(bf, "authenticatePeer") == 0)
				{
					reader.moveToContent();
					// Only text equal to "true", ignoring case, turns this on; "1" or "yes" leave
					// it false.
					authPeer = StringImpl.equalsIgnoreCase("true", reader.readString());
				}
				else
				{
					// Unknown elements still have their content read so that the loop moves past
					// it.
					reader.moveToContent();
					reader.readString();
				}
			}
			_this.init(ciphers, caCertFile, caCertPath, localCertPath, secKeyPath, secKeyPass, authPeer);
		}

		public DcmTLSContext(string ciphers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, bool authenticatePeer)
		{
			DcmTLSContext _this = this;
			tlsClientContextHandle = 0L;
			tlsServerContextHandle = 0L;
			_this.init(ciphers, caCertFile, caCertPath, localCertPath, secKeyPath, secKeyPass, authenticatePeer);
		}

		private void init(string ciphers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, bool authenticatePeer)
		{
			// The client handle is the one created with true as the first argument; every other
			// setting is passed identically to both calls.
			tlsClientContextHandle = DcmSocket.CreateSSLHandle(true, ciphers, caCertFile, caCertPath, localCertPath, secKeyPath, secKeyPass, authenticatePeer);
			tlsServerContextHandle = DcmSocket.CreateSSLHandle(false, ciphers, caCertFile, caCertPath, localCertPath, secKeyPath, secKeyPass, authenticatePeer);
		}

		public virtual long getClientTLSContextHandle()
		{
			return this.tlsClientContextHandle;
		}

		public virtual long getServerTLSContextHandle()
		{
			return this.tlsServerContextHandle;
		}

		private long tlsClientContextHandle;

		private long tlsServerContextHandle;
	}
}

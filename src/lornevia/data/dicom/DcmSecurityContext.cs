/*
 * Configures a DcmIO security filter by attaching inputs to its ports. The inputs are a
 * certificate, a private key, recipient certificates and a content encryption algorithm id. Each
 * stream is wrapped in a new DcmIO at offset 0 before connecting. The algorithm takes no stream;
 * it passes a null source and sends its id as the connect argument.
 */
using DataInputStream = java.io.DataInputStream;
using InputStream = java.io.InputStream;
using String = System.String;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.data.dicom;

namespace lornevia.data.dicom
{
	public class DcmSecurityContext
	{

		public DcmSecurityContext(DcmIO filter)
		{
			this.filter = null;
			this.filter = filter;
		}

		public virtual void setCertificate(InputStream inStream)
		{
			filter.connect(DcmIO.Port.CERTIFICATE, new DcmIO(inStream, 0), 0);
		}

		public virtual void setPrivateKey(InputStream inStream)
		{
			filter.connect(DcmIO.Port.PRIVATE_KEY, new DcmIO(inStream, 0), 0);
		}

		public virtual void addRecipientCertificate(InputStream inStream)
		{
			filter.connect(DcmIO.Port.RECIPIENT_CERTIFICATE, new DcmIO(inStream, 0), 0);
		}

		public virtual void setContentAlgorithm(ContentEncryptionAlgorithm alg)
		{
			// Only the closed set of static instances can supply an id here.
			filter.connect(DcmIO.Port.CONTENT_ALGORITHM, null, alg.getID());
		}

		private DcmIO filter;

		/// <summary>
		/// A fixed set of content encryption choices; the private constructor keeps the set closed
		/// to the static instances. Each id is the cipher's OpenSSL object number (NID).
		/// </summary>
		public class ContentEncryptionAlgorithm
		{

			public readonly static DcmSecurityContext.ContentEncryptionAlgorithm Triple_DES_CBC = new ContentEncryptionAlgorithm(44);

			public readonly static DcmSecurityContext.ContentEncryptionAlgorithm AES_128_CBC = new ContentEncryptionAlgorithm(419);

			public readonly static DcmSecurityContext.ContentEncryptionAlgorithm AES_192_CBC = new ContentEncryptionAlgorithm(423);

			public readonly static DcmSecurityContext.ContentEncryptionAlgorithm AES_256_CBC = new ContentEncryptionAlgorithm(427);

			private ContentEncryptionAlgorithm(int id)
			{
				nid = id;
			}

			public virtual int getID()
			{
				return nid;
			}

			private int nid;

		}

	}
}

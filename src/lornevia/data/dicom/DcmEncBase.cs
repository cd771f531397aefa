using System;
using com.ms.vjsharp.lang;
using java.io;
using lornevia.data;
using com.ms.vjsharp.cor;
namespace lornevia.data.dicom
{

	/// <summary> This module translates between different attribute identifiers and between couch style dcm 32-bit value and charsets.
	///
	/// </summary>
	/// <seealso cref="DcmEncoder.DcmEncoder">
	/// </seealso>
	/// <seealso cref="DcmDecoder.DcmDecoder">
	/// </seealso>
	public class DcmEncBase
	{
		/// <summary>Library peer pointer. </summary>
		public long peer;

		/// <summary>returns true if the VR is a locale-dependent one. </summary>
		public virtual bool isLocaleSpecific(ValueRepresentation vr)
		{
			return (vr == ValueRepresentation.SH) || (vr == ValueRepresentation.LO) || (vr == ValueRepresentation.ST) || (vr == ValueRepresentation.PN) || (vr == ValueRepresentation.LT) || (vr == ValueRepresentation.UT);
		}

		/// <summary> transform a toolkit tag into a dicom tag. </summary>
		public virtual int fromToolkitTag(int tag)
		{
			// Maps two toolkit tag numbers back to private group 2001 tags; all other tags pass
			// through unchanged.
			return (tag == 0x60000001)? 0x20011065: (tag == 0x50000001)? 0x20011066: tag;
		}

		/// <summary> transform a dicom tag into a toolkit tag. </summary>
		public virtual int toToolkitTag(int tag)
		{
			// Group 0002 (file meta) tags and private tags 2001,1051 and 2001,1052 have no toolkit
			// number; 0 is returned for them.
			if ((tag & 0xFFFF0000) == 0x00020000)
				return 0;
			if (tag == 0x20011051 || tag == 0x20011052)
				return 0;
			if (tag == 0x20011065)
				return 0x60000001;
			if (tag == 0x20011066)
				return 0x50000001;
			return tag;
		}

		/// <summary>Destructor. </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void  dispose()
		{
			if (peer != 0)
			{
				// peer is zeroed before the native destroy, so repeated dispose calls free the
				// handle only once.
				long p = peer;
				peer = 0;
				DcmDicomTk.dcmEncDestroyDecoder(p);
			}
		}

		/// <summary>Create a undefined instance. </summary>
		public DcmEncBase()
		{
			peer = 0;
		}
		
		public virtual System.Object MemberwiseClone()
		{
			
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}

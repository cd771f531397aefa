using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.util;
using java.lang;
using java.util;
using lornevia.data.dicom;
namespace lornevia.data.dicom
{

	/// <summary> A class which has an extension to UID format specific
	/// for DicomPackages.  A prefix "2.16" is reserved additionally to
	/// ISO-assigned OIDs for Universal Numbering according to Annex B
	/// of Part 5 in the DICOM "NEMA PS3.5."
	/// 
	/// The pattern we should use is
	/// ...{company root}.{product code}.{time stamp}.{date}.{id}
	/// 
	/// an example of the pattern
	/// "2.16.124.113531.4.7.1407945309140.299375318.2"
	/// 
	/// "2.16.124" is reserved prefix
	/// "113531" is as company prefix
	/// "4" as type specifier taking one of the follwoing values : 1~4
	/// "7" is instance from within process
	/// "1407945309140" is timestamp
	/// "299375318" is pseudo random value
	/// "2" is value of counter
	/// </summary>
	/// <seealso cref="UIDGenerator">
	/// 
	/// </seealso>
	public sealed class DicomUIDGenerator:UIDGenerator
	{
		/// <summary> Supplies the pseudo random component of each generated UID</summary>
		private java.util.Random randGenerator;
		
		/// <summary> The counter variable is used to disambiguate UID's generated on a
		/// per ms basis.
		/// </summary>
		private int counter;
		
		/// <summary> constructor for DicomUIDGenerator</summary>
		public DicomUIDGenerator():base()
		{
			counter = 0;
			randGenerator = new java.util.Random();
		}
		
		[MethodImpl(MethodImplOptions.Synchronized)]
		public System.String getNextUID()
		{
			// Increments before use, so the first UID ends in ".1". At Integer.MAX_VALUE the
			// counter resets to 0, which is then used.
			counter++;
			if (counter == 2147483647)
				counter = 0;
			// Masking with 2147483647 clears the sign bit, so the random part is never negative.
			// For example, -5 & 2147483647 gives 2147483643.
			return new StringBuffer().append("2.16.124.113531.4.7.").append(java.lang.System.currentTimeMillis()).append(".").append(randGenerator.nextInt() & 2147483647).append(".").append(counter).ToString();
		}
	}
}

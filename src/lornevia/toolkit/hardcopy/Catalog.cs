/*
 * Fixed integer codes for the hardcopy part of the toolkit, layered on the general Catalog: a
 * server identifier, a major and minor version pair, proxy type codes, printer and interface
 * kinds, and three external handles. Formatter and Frame pass these codes to their base
 * constructors. Formatter passes HC_FORMAT with FORMAT_EXTERNAL_HANDLE, and Frame passes HC_FRAME.
 */
using lornevia;
namespace lornevia.toolkit.hardcopy
{
	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class Catalog : lornevia.toolkit.Catalog
	{
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int IAP_HC_SERVER = 2;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_MAJOR_VERSION = 3;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_MINOR_VERSION = 8;
		/// <summary>
		/// HC_JOB through HC_JOBQUEUE are consecutive type codes (503 to 506). Each one picks the
		/// kind of proxy that a constructor registers with its base class.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_JOB = 503;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_FRAME = 504;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_FORMAT = 505;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_JOBQUEUE = 506;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_INTF_GENERIC = 507;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_NULL = 511;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_DISK = 512;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_DCMBASIC = 514;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_DICOM = 515;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_HELIOS = 520;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_3M = 521;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_3MA = 522;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_AGFA = 531;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_EKTA = 541;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_PS = 542;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_XL7700 = 545;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_MFHD = 548;
		/// <summary>
		/// The values here are not in declaration order. HC_PRN_GDI (554) comes before
		/// HC_PRN_NP1600 (549), and the interface codes 551 to 553 fall between them, so check for
		/// clashes by value when adding a code.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_GDI = 554;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_PRN_NP1600 = 549;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_INTF_HCP = 551;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_INTF_LCAM = 552;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int HC_INTF_IIM = 553;
		/// <summary>
		/// The external handles count down from 1022. Formatter gives FORMAT_EXTERNAL_HANDLE to
		/// Single as its fixed handle, instead of a handle per object.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int FORMAT_EXTERNAL_HANDLE = 1022;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int JOBQUEUE_EXTERNAL_HANDLE = 1021;
		[com.ms.vjsharp.cor.JavaFlags(24)]
		public const int INTF_EXTERNAL_HANDLE = 1020;
	}
}

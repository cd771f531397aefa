/*
 * Holds the shared integer codes for the imaging proxies. The PR_ values are component codes:
 * Classifier passes PR_CLASSIFICATION to its Proxy base constructor. The IO_ values are input slot
 * codes passed to setInput. The groups are separate number spaces, so IAP_PR_SERVER and IO_2RASTER
 * can both be 1 without clashing.
 */
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// The base type must be written with its full namespace, because inside this namespace the
	/// plain name Catalog would resolve to this class itself.
	/// </summary>
	public class Catalog : lornevia.toolkit.Catalog
	{
		public const int IAP_PR_SERVER = 1;
		public const int PR_MAJOR_VERSION = 3;
		public const int PR_MINOR_VERSION = 11;
		public const int PR_RUN = 103;
		public const int PR_MEM = 104;
		public const int PR_SCRXWIN = 105;
		public const int PR_RAS2D = 106;
		public const int PR_VIEW2D = 107;
		public const int PR_TX2 = 108;
		public const int PR_PVX = 109;
		public const int PR_XCONN = 110;
		public const int PR_LI = 111;
		public const int PR_TX3 = 112;
		public const int PR_BITVOL = 113;
		public const int PR_VISIFILT = 115;
		public const int PR_FILT2D = 116;
		public const int PR_MEAS2 = 118;
		public const int PR_RMATH = 119;
		public const int PR_TXT = 120;
		public const int PR_GEOM2D = 121;
		public const int PR_MULTIPLEXOR = 122;
		public const int PR_SLICE_STACK = 123;
		public const int PR_CUT_SURFACE = 124;
		public const int PR_REFORMAT = 125;
		public const int PR_LIM3 = 127;
		public const int PR_BITPLANE = 128;
		public const int PR_THRESHOLD2 = 129;
		public const int PR_PREF = 130;
		public const int PR_RECONSTRUCT = 131;
		public const int PR_MEAS3 = 132;
		public const int PR_FUSION = 133;
		public const int PR_CPROJECT = 134;
		public const int PR_VOLUME = 135;
		public const int PR_SEED2 = 136;
		public const int PR_MASK2 = 138;
		public const int PR_SINTERP = 140;
		public const int PR_RESAMP2 = 141;
		public const int PR_RLMATH = 142;
		public const int PR_COORD = 143;
		public const int PR_CONERECON = 144;
		public const int PR_SCRWIN = 145;
		public const int PR_SEEDING3 = 146;
		public const int PR_SVGRADIENT = 147;
		public const int PR_BREFORMAT = 148;
		public const int PR_SWDISPLAY = 149;
		public const int PR_BVISIFILT = 150;
		public const int PR_CLASSIFICATION = 151;
		public const int PR_MULTCLASSVOL = 152;
		/// <summary>
		/// The PR_ values are not contiguous, but none repeats, so each component code stays
		/// distinct; keep it that way when adding one.
		/// </summary>
		public const int PR_SEGMENT3 = 600;
		public const int PR_PPROJECT = 700;
		public const int PR_EXTRUDER = 800;
		public const int PR_THRESHOLD3 = 900;
		public const int PR_GLTRAFO = 1002;
		public const int PR_XREF = 1006;
		public const int PR_XFORM = 1007;
		/// <summary>
		/// The list is not in numeric order (1001 comes after 1007), so check every value before
		/// choosing a new code.
		/// </summary>
		public const int PR_GEOMTRAFO = 1001;
		public const int PR_PERSISTENTVOLUME = 4200;
		public const int PR_VIRTWIN = 200303;
		public const int PR_INTERPOSER = 200401;
		public const int PR_POSTMASTER = 200402;
		public const int PR_REMOTETIMER = 200403;
		public const int PR_REGISTRAR = 20050525;
		/// <summary>
		/// These codes run down from 1022 to 1015, close to the 1001–1007 PR_ codes; a new code
		/// here must avoid all of them.
		/// </summary>
		public const int RUN_EXTERNAL_HANDLE = 1022;
		public const int COORD_ALIAS_IMAGE = 1021;
		public const int COORD_ALIAS_ABS_SCREEN = 1020;
		public const int COORD_ALIAS_FRAC_SCREEN = 1019;
		public const int COORD_EXTERNAL_HANDLE = 1018;
		public const int SWDISPLAY_EXTERNAL_HANDLE = 1017;
		public const int COORD_ALIAS_DISPLAY = 1016;
		public const int XFORM_EXTERNAL_HANDLE = 1015;
		/// <summary>
		/// Classifier uses IO_PVX for all four of its pixel tables (opacity, red, green and blue),
		/// IO_VISIFILT for its visibility filter and IO_3LIM for its constrainer.
		/// </summary>
		public const int IO_2RASTER = 1;
		public const int IO_2DISP = 2;
		public const int IO_2TX = 3;
		public const int IO_PVX = 4;
		public const int IO_3TX = 5;
		public const int IO_LIGHT = 6;
		public const int IO_BITVOL = 7;
		public const int IO_SOLID = 8;
		public const int IO_VISIFILT = 9;
		public const int IO_TEXT = 10;
		public const int IO_LPH = 11;
		public const int IO_GEOM2D = 12;
		public const int IO_CS = 13;
		public const int IO_SS = 14;
		public const int IO_SYNC = 15;
		public const int IO_3LIM = 16;
		public const int IO_BP = 17;
		public const int IO_VOL = 18;
		/// <summary>
		/// The value 19 is not used, so IO_CL is 20 rather than following on from IO_VOL.
		/// </summary>
		public const int IO_CL = 20;
	}
}

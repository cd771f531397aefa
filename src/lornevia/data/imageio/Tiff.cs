/*
 * Holds TIFF numeric codes as constants, grouped into nested sealed classes with one class per tag
 * or value set, and turns those codes into readable names and into DICOM attribute strings. Each
 * toString helper is a static switch that falls back to a labelled form carrying the raw number,
 * so unknown codes read from a file never throw. The toDicom helpers on PhotometricInterpretation,
 * SampleFormat and PlanarConfiguration handle unsupported input in different ways: they return
 * null, throw, or fall back to a default. Field can also parse a type name back to its code. The
 * only shared data is Field's name table; logger() looks up a logger keyed by the Tiff class on
 * every call.
 */
namespace lornevia.data.imageio{using System;using java.lang;public class Tiff{[com.ms.vjsharp.cor.JavaFlags(28)]public const int MAGIC=42;[com.ms.vjsharp.cor.JavaFlags(8)]public static lornevia.util.Logger logger(){lornevia.util.Logger VarLoggerCS1=lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(lornevia.data.imageio.Tiff)));return VarLoggerCS1;}
/// <summary>
/// Every member is a constant or a static method, so an instance carries no state of its own.
/// </summary>
public Tiff(){}
/// <summary>
/// The ObjectImpl.clone check runs first and may throw the declared CloneNotSupportedException.
/// Only after it passes does base.MemberwiseClone return a shallow copy.
/// </summary>
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public virtual object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class Tag{public const int NewSubfileType=254;public const int SubfileType=255;public const int ImageWidth=256;public const int ImageLength=257;public const int BitsPerSample=258;public const int Compression=259;public const int PhotometricInterpretation=262;public const int Threshholding=263;public const int FillOrder=266;public const int ImageDescription=270;public const int Make=271;public const int Model=272;public const int StripOffsets=273;public const int Orientation=274;public const int SamplesPerPixel=277;public const int RowsPerStrip=278;public const int StripByteCounts=279;public const int MinSampleValue=280;public const int MaxSampleValue=281;public const int XResolution=282;public const int YResolution=283;public const int PlanarConfiguration=284;public const int FreeOffsets=288;public const int FreeByteCounts=289;public const int GrayResponseCurve=291;public const int ResolutionUnit=296;public const int PageNumber=297;public const int DateTime=306;public const int Artist=315;public const int HostComputer=316;public const int ColorMap=320;public const int ExtraSamples=338;public const int SampleFormat=339;public const int SMinSampleValue=340;public const int SMaxSampleValue=341;public const int Copyright=33432;public static string toString(int tag){switch(tag){case PhotometricInterpretation:return "PhotometricInterpretation";
case Compression:return "Compression";
case ImageLength:return "ImageLength";
case ImageWidth:return "ImageWidth";
case ResolutionUnit:return "ResolutionUnit";
case XResolution:return "XResolution";
case YResolution:return "YResolution";
case RowsPerStrip:return "RowsPerStrip";
case StripOffsets:return "StripOffsets";
case StripByteCounts:return "StripByteCounts";
case BitsPerSample:return "BitsPerSample";
case ColorMap:return "ColorMap";
case SamplesPerPixel:return "SamplesPerPixel";
case Artist:return "Artist";
case Copyright:return "Copyright";
case DateTime:return "DateTime";
case ExtraSamples:return "ExtraSamples";
case FillOrder:return "FillOrder";
case FreeByteCounts:return "FreeByteCounts";
case FreeOffsets:return "FreeOffsets";
case GrayResponseCurve:return "GrayResponseCurve";
case HostComputer:return "HostComputer";
case ImageDescription:return "ImageDescription";
case Make:return "Make";
case MaxSampleValue:return "MaxSampleValue";
case MinSampleValue:return "MinSampleValue";
case Model:return "Model";
case NewSubfileType:return "NewSubfileType";
case Orientation:return "Orientation";
case PlanarConfiguration:return "PlanarConfiguration";
case PageNumber:return "PageNumber";
case SubfileType:return "SubfileType";
case Threshholding:return "Threshholding";
case SampleFormat:return "SampleFormat";
case SMinSampleValue:return "SMinSampleValue";
case SMaxSampleValue:return "SMaxSampleValue";
// Any tag not listed above is still printed with its number. For example, 300 becomes "Tag[300]",
// so logging an unfamiliar tag never fails.
default:return new java.lang.StringBuffer().append("Tag[").append(tag).append("]").ToString();}
}
public Tag(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// toString starts name as the unknown label and replaces it only on a match. It then appends the
/// value in brackets, so 2 gives "RGB[2]" and 7 gives "PhotometricInterpretation: Unknown [7]".
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class PhotometricInterpretation{public const int WhiteIsZero=0;public const int BlackIsZero=1;public const int RGB=2;public const int PaletteColor=3;public const int TransparencyMask=4;public static string toString(int value){string name="PhotometricInterpretation: Unknown ";
switch(value){case 0:name="WhiteIsZero";
break;case 1:name="BlackIsZero";
break;case 2:name="RGB";
break;case 3:name="PaletteColor";
break;case 4:name="TransparencyMask";
break;}
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
/// <summary>
/// Maps BlackIsZero to "MONOCHROME2" and WhiteIsZero to "MONOCHROME1", and keeps RGB as "RGB".
/// TransparencyMask (4) and every unlisted value return null, so callers must check for null before
/// using the result.
/// </summary>
public static string toDicom(int value,bool enablePalette){switch(value){case RGB:return "RGB";
case BlackIsZero:return "MONOCHROME2";
case WhiteIsZero:return "MONOCHROME1";
// The enablePalette flag decides whether palette images keep their palette label. When it is
// false, the index data is labelled "MONOCHROME2" instead of "PALETTE COLOR".
case PaletteColor:return enablePalette ? "PALETTE COLOR" : "MONOCHROME2";
default:return null;}
}
public PhotometricInterpretation(){}
[com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// Same pattern as the other toString helpers. For example, 3 gives "FloatingPoint[3]" and 9 gives
/// "SampleFormat: UNKNOWN [9]".
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class SampleFormat{public const int Unsigned=1;public const int Signed=2;public const int FloatingPoint=3;public const int Undefined=4;public static string toString(int value){string name="SampleFormat: UNKNOWN ";
switch(value){case 1:name="Unsigned";
break;case 2:name="Signed";
break;case 3:name="FloatingPoint";
break;case 4:name="Undefined";
break;}
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
/// <summary>
/// Only integer sample formats convert: Unsigned returns "0" and Signed returns "1". The result is
/// typed object even though both results are strings.
/// </summary>
public static object toDicom(int value){object schemeFormat=null;switch(value){case Unsigned:schemeFormat="0";
break;case Signed:schemeFormat="1";
// FloatingPoint, Undefined and unknown codes throw instead of returning a value. The message
// reuses toString, so 3 yields "unsupported SampleFormat: FloatingPoint[3]".
break;default:throw new UnsupportedOperationException(new java.lang.StringBuffer().append("unsupported SampleFormat: ").append(toString(value)).ToString());}
return schemeFormat;}
public SampleFormat(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// The compression codes are not contiguous. Most private codes sit above 32000, while
/// ADOBE_DEFLATE is 8 and is a separate code from DEFLATE (32946).
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class Compression{public const int NONE=1;public const int CCITTRLE=2;public const int CCITTFAX3=3;public const int CCITTFAX4=4;public const int LZW=5;public const int OJPEG=6;public const int JPEG=7;public const int NEXT=32766;public const int CCITTRLEW=32771;public const int PACKBITS=32773;public const int THUNDERSCAN=32809;public const int IT8CTPAD=32895;public const int IT8LW=32896;public const int IT8MP=32897;public const int IT8BL=32898;public const int PIXARFILM=32908;public const int PIXARLOG=32909;public const int DEFLATE=32946;public const int ADOBE_DEFLATE=8;public const int DCS=32947;public const int JBIG=34661;public const int SGILOG=34676;public const int SGILOG24=34677;public const int JP2000=34712;public static string toString(int value){string name="Compression: Unknown ";
switch(value){case 1:name="NONE";
break;case 2:name="CCITTRLE";
// Two names are joined with a slash, so 3 prints as "CCITTFAX3/CCITT_T4" and 4 as
// "CCITTFAX4/CCITT_T6".
break;case CCITTFAX3:name="CCITTFAX3/CCITT_T4";
break;case 4:name="CCITTFAX4/CCITT_T6";
break;case 5:name="LZW";
break;case 6:name="OJPEG";
break;case JPEG:name="JPEG";
break;case NEXT:name="NEXT";
break;case CCITTRLEW:name="CCITTRLEW";
break;case PACKBITS:name="PACKBITS";
break;case THUNDERSCAN:name="THUNDERSCAN";
break;case 32895:name="IT8CTPAD";
break;case IT8LW:name="IT8LW";
break;case IT8MP:name="IT8MP";
break;case IT8BL:name="IT8BL";
break;case 32908:name="PIXARFILM";
break;case 32909:name="PIXARLOG";
break;case 32946:name="DEFLATE";
break;case 8:name="ADOBE_DEFLATE";
break;case 32947:name="DCS";
break;case 34661:name="JBIG";
break;case 34676:name="SGILOG";
break;case 34677:name="SGILOG24";
break;case 34712:name="JP2000";
break;}
// The result is the name followed by the bracketed code. For example, 5 gives "LZW[5]" and 99
// gives "Compression: Unknown [99]".
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
public Compression(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// Only codes 1 to 3 have names; any other value gets the "Resolution Unit: Unknown " label, so 0
/// prints "Resolution Unit: Unknown [0]".
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class ResolutionUnit{public const int None=1;public const int Inch=2;public const int Centimeter=3;public static string toString(int value){string name="Resolution Unit: Unknown ";
switch(value){case 1:name="None";
break;case 2:name="Inch";
break;case Centimeter:name="Centimeter";
break;}
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
public ResolutionUnit(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// These values are powers of two, so they can be combined with bitwise OR. For example,
/// ReducedResolution|SinglePageOfMultiPage is 3; test each flag with a bitwise AND, not an equality
/// check.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class NewSubfileTypeFlags{public const int ReducedResolution=1;public const int SinglePageOfMultiPage=2;public const int TransparencyMask=4;public NewSubfileTypeFlags(){}
[com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// These values are consecutive (1 to 3) rather than bit flags, so exactly one applies at a time.
/// Do not combine them the way NewSubfileTypeFlags values are combined.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class SubfileType{public const int FullResolution=1;public const int ReducedResolution=2;public const int SinglePageOfMultiPage=3;public SubfileType(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// Eight orientation codes, 1 to 8. toString names each one and labels anything else as unknown, so
/// 0 gives "Orientation: Unknown [0]".
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class Orientation{public const int TopLeft=1;public const int TopRight=2;public const int BottomRight=3;public const int BottomLeft=4;public const int LeftTop=5;public const int RightTop=6;public const int RightBottom=7;public const int LeftBottom=8;public static string toString(int value){string name="Orientation: Unknown ";
switch(value){case 1:name="TopLeft";
break;case 2:name="TopRight";
break;case BottomRight:name="BottomRight";
break;case BottomLeft:name="BottomLeft";
break;case LeftTop:name="LeftTop";
break;case RightTop:name="RightTop";
break;case RightBottom:name="RightBottom";
break;case LeftBottom:name="LeftBottom";
break;}
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
public Orientation(){}
[com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// toDicom returns "1" only for Planar (2). PixelInterleaved, and any unknown value such as 0 or 3,
/// return "0" rather than signalling an error.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class PlanarConfiguration{public const int PixelInterleaved=1;public const int Planar=2;public static string toDicom(int value){return (value == Planar) ? "1" : "0";}
public static string toString(int value){string name="PlanarConfiguration: Unknown ";
switch(value){case PixelInterleaved:name="PixelInterleaved";
break;case Planar:name="Planar";
break;}
return new java.lang.StringBuffer().append(name).append("[").append(value).append("]").ToString();}
public PlanarConfiguration(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
/// <summary>
/// Field type codes run from 1 to 12. The names array must keep the same order as the constants,
/// because both toString and parse convert between the two using index = code - 1.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(57)]public sealed class Field{public const short BYTE=1;public const short ASCII=2;public const short SHORT=3;public const short LONG=4;public const short RATIONAL=5;public const short SBYTE=6;public const short UNDEFINED=7;public const short SSHORT=8;public const short SLONG=9;public const short SRATIONAL=10;public const short FLOAT=11;public const short DOUBLE=12;private static readonly string[] names={"BYTE","ASCII","SHORT","LONG","RATIONAL","SBYTE","UNDEFINED","SSHORT","SLONG","SRATIONAL","FLOAT","DOUBLE"};
/// <summary>
/// Only codes 1 to names.Length (12) index the table. For example, 5 reads names[4] and gives
/// "RATIONAL", while 0 or 13 fall back to "Field[13]"-style text, which keeps the array access in
/// range.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(25)]public static string toString(int i){return (0 < i && i <= names.Length) ? names[i - 1] : new java.lang.StringBuffer().append("Field[").append(i).append("]").ToString();}
/// <summary>
/// parse scans the names in order and compares them case-insensitively, returning the position plus
/// one. For example, "rational" matches index 4 and returns 5.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(25)]public static short parse(string name){
int i;for(i=0; i < names.Length; ++i){if(com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(names[i], name)){return (short)(i + 1);}
}
// If no name matches, parse returns short.MinValue (-32768), which lies outside the valid 1 to 12
// range. Callers must compare against it before using the result as a type code.
return short.MinValue;}
public Field(){}
[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][com.ms.vjsharp.cor.JavaFlags(4227077)]public object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this);object VarClone=base.MemberwiseClone();return VarClone;}
[com.ms.vjsharp.cor.JavaFlags(4227073)]public override string ToString(){string VarToString=com.ms.vjsharp.lang.ObjectImpl.jloToString(this);return VarToString;}

}
}
}

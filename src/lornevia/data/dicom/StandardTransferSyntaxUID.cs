/*
 * Holds named transfer syntax UID constants and answers, by reflection over its own public fields,
 * whether a string is one of them, which name a UID has, and which UID a name has. Each method
 * rescans the GetFields list on every call and stops at the first match.
 */
using System;

namespace lornevia.data.dicom
{
	
	public sealed class StandardTransferSyntaxUID
	{
		public const System.String LittleEndian = "1.2.840.10008.1.2.1";
		public const System.String ImplicitLittleEndian = "1.2.840.10008.1.2";
		public const System.String BigEndian = "1.2.840.10008.1.2.2";
		public const System.String Jpeg50 = "1.2.840.10008.1.2.4.50";
		/// <summary>
		/// JpegBaseline repeats Jpeg50's value, so getName may report either name for that UID
		/// depending on the order GetFields returns.
		/// </summary>
		public const System.String JpegBaseline = "1.2.840.10008.1.2.4.50";
		public const System.String Jpeg51 = "1.2.840.10008.1.2.4.51";
		public const System.String Jpeg52 = "1.2.840.10008.1.2.4.52";
		public const System.String Jpeg53 = "1.2.840.10008.1.2.4.53";
		public const System.String Jpeg54 = "1.2.840.10008.1.2.4.54";
		public const System.String Jpeg55 = "1.2.840.10008.1.2.4.55";
		public const System.String Jpeg56 = "1.2.840.10008.1.2.4.56";
		public const System.String Jpeg57 = "1.2.840.10008.1.2.4.57";
		public const System.String Jpeg58 = "1.2.840.10008.1.2.4.58";
		public const System.String Jpeg59 = "1.2.840.10008.1.2.4.59";
		public const System.String Jpeg60 = "1.2.840.10008.1.2.4.60";
		public const System.String Jpeg61 = "1.2.840.10008.1.2.4.61";
		public const System.String Jpeg62 = "1.2.840.10008.1.2.4.62";
		public const System.String Jpeg63 = "1.2.840.10008.1.2.4.63";
		public const System.String Jpeg64 = "1.2.840.10008.1.2.4.64";
		public const System.String Jpeg65 = "1.2.840.10008.1.2.4.65";
		public const System.String Jpeg66 = "1.2.840.10008.1.2.4.66";
		public const System.String Jpeg70 = "1.2.840.10008.1.2.4.70";
		public const System.String Jpeg80 = "1.2.840.10008.1.2.4.80";
		public const System.String Jpeg81 = "1.2.840.10008.1.2.4.81";
		public const System.String Jpeg90 = "1.2.840.10008.1.2.4.90";
		public const System.String Jpeg91 = "1.2.840.10008.1.2.4.91";
		public const System.String RLE = "1.2.840.10008.1.2.5";
		/// <summary>
		/// NativeEndian is a public field like the others, so isValid accepts its value and getName
		/// and lookup map it as well.
		/// </summary>
		public const System.String NativeEndian = "0.0.0.0.0.0.0";
		
		/// <summary>
		/// True only when ts exactly equals one of the constants' values; a null, differently cased
		/// or unlisted string gives false, as does a reflection access failure caught below.
		/// </summary>
		public static bool isValid(System.String ts)
		{
			System.Reflection.FieldInfo[] fields = typeof(StandardTransferSyntaxUID).GetFields();
			try
			{
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].GetValue(null).Equals(ts))
						return true;
				}
			}
			catch (System.UnauthorizedAccessException e)
			{
                SupportClass.WriteStackTrace(e, Console.Error);
			}
			return false;
		}
		
		/// <summary>
		/// Returns the name of the first constant whose value equals transferSyntaxUID, or the
		/// argument itself when none does, e.g. "1.2.840.10008.1.2.5" maps to "RLE".
		/// </summary>
		public static System.String getName(System.String transferSyntaxUID)
		{
			System.Reflection.FieldInfo[] fields = typeof(StandardTransferSyntaxUID).GetFields();
			try
			{
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].GetValue(null).Equals(transferSyntaxUID))
						return fields[i].Name;
				}
			}
			catch (System.UnauthorizedAccessException e)
			{
                SupportClass.WriteStackTrace(e, Console.Error);
			}
			return transferSyntaxUID;
		}

        /// <summary>
        /// Returns the value of the constant whose name matches exactly, e.g. "BigEndian" gives
        /// "1.2.840.10008.1.2.2"; an unknown or null name is returned unchanged.
        /// </summary>
        public static System.String lookup(System.String name)
        {
            System.Reflection.FieldInfo[] fields = typeof(StandardTransferSyntaxUID).GetFields();
            try
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].Name.Equals(name))
                        return fields[i].GetValue(null).ToString();
                }
            }
            catch (System.UnauthorizedAccessException e)
            {
                SupportClass.WriteStackTrace(e, Console.Error);
            }
            return name;
        }
	}
}

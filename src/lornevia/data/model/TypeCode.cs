/*
 * Power-of-two type codes that can be combined and tested with bitwise AND, as
 * StringAttribute.compatible does with String.
 */
using java.lang;

namespace lornevia.data.model
{
	public sealed class TypeCode
    {
		public const int None = 0;
		public const int Byte = 1;
		public const int Int16 = 2;
		public const int UInt16 = 4;
		public const int Int32 = 8;
		public const int UInt32 = 16;
		public const int Float = 64;
		public const int Double = 128;
		public const int String = 256;
		public const int Dataset = 512;
		public const int Bulk = 1024;
		public const int Array = 268435456;
	}
}

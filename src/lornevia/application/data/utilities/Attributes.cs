/*
 * Maps an AttributeDefinition's numeric type code to one of the coarse categories in
 * AttributeType. A null definition and any unlisted code both give Unknown.
 */
using lornevia.data.model;

namespace lornevia.application.data.utilities {
	public sealed class Attributes {
		public sealed class AttributeType {
			public const int Unknown = 0;

			public const int AlphaNumeric = 1;

			public const int Integer = 2;

			public const int Float = 3;

			public const int DataSet = 4;

			public const int Bulk = 5;
		}

		public static int getAttributeType(AttributeDefinition definition) {
			if( definition == null ) {
				return AttributeType.Unknown;
			}
			int type = AttributeType.Unknown;
			// Five codes map to Integer, two to Float, one to AlphaNumeric and one to Bulk.
			switch( definition.getTypeCode() ) {
			case 0x000002:
			case 0x000008:
			case 0x000004:
			case 0x000010:
			case 0x000001:
				type = AttributeType.Integer;
				break;
			case 0x000040: 
			case 0x000080:
				type = AttributeType.Float;
				break;
			case 0x000100:
				type = AttributeType.AlphaNumeric;
				break;
			case 0x000400:
				type = AttributeType.Bulk;
				break;
			case 0x000000:
			default:
				type = AttributeType.Unknown;
				break;
			}
			return type;
		}
	}
}

using lornevia.util;
using System;

namespace lornevia.xml{
	/// <summary>
	/// XmlReader.convert maps each System.Xml node type to the field of the same meaning here, and
	/// any other value to None.
	/// </summary>
	sealed public class XmlNodeType:IntEnum
	{
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Code
		{
			/// <summary>
			/// Values follow the numbering of System.Xml.XmlNodeType, with UNDEFINED in the place
			/// of None.
			/// </summary>
			public const int UNDEFINED = 0;
			public const int ELEMENT = 1;
			public const int ATTRIBUTE = 2;
			public const int TEXT = 3;
			public const int CDATA_SECTION = 4;
			public const int ENTITY_REFERENCE = 5;
			public const int ENTITY = 6;
			public const int PROCESSING_INSTRUCTION = 7;
			public const int COMMENT = 8;
			public const int DOCUMENT = 9;
			public const int DOCUMENT_TYPE = 10;
			public const int DOCUMENT_FRAGMENT = 11;
			public const int NOTATION = 12;
			public const int WHITESPACE = 13;
			public const int SIGNIFICANT_WHITESPACE = 14;
			public const int ELEMENT_END = 15;
			public const int ENTITY_END = 16;
			public const int XML_DECL = 17;
			public Code()
			{
			}
		}


		public static readonly XmlNodeType None;
		public static readonly XmlNodeType Element;
		public static readonly XmlNodeType Attribute;
		public static readonly XmlNodeType Text;
		public static readonly XmlNodeType CDATA;
		public static readonly XmlNodeType EntityReference;
		public static readonly XmlNodeType Entity;
		public static readonly XmlNodeType ProcessingInstruction;
		public static readonly XmlNodeType Comment;
		public static readonly XmlNodeType Document;
		public static readonly XmlNodeType DocumentType;
		public static readonly XmlNodeType DocumentFragment;
		public static readonly XmlNodeType Notation;
		public static readonly XmlNodeType Whitespace;
		public static readonly XmlNodeType SignificantWhitespace;
		public static readonly XmlNodeType EndElement;
		public static readonly XmlNodeType EndEntity;
		public static readonly XmlNodeType XmlDeclaration;

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public XmlNodeType(System.String name, int value):base(name, value)
		{
		}
	}
}

/*
 * Builds a set of shared XmlNodeType instances, each pairing a name string with one of the int
 * constants in Code and passing both to the IntEnum base. Code holds the numbers as compile-time
 * constants, so callers can switch on them, while the static fields are the instances XmlReader
 * returns. There are eighteen fields, one for each constant.
 */
using lornevia.util;
using System;

namespace lornevia.xml{
	/// <summary>
	/// XmlReader.convert maps each System.Xml node type to the field of the same meaning here, and
	/// any other value to None.
	/// </summary>
	sealed public class XmlNodeType:IntEnum
	{
		/// <summary>
		/// Holds only constants, read through the class name; for example, Code.ELEMENT is 1.
		/// </summary>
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


		/// <summary>
		/// convert returns None for System.Xml's own None and for any value without a case, so
		/// Code.UNDEFINED cannot tell those two apart.
		/// </summary>
		public static readonly XmlNodeType None = new XmlNodeType("None", Code.UNDEFINED);
		public static readonly XmlNodeType Element = new XmlNodeType("Element", Code.ELEMENT);
		public static readonly XmlNodeType Attribute = new XmlNodeType("Attribute", Code.ATTRIBUTE);
		public static readonly XmlNodeType Text = new XmlNodeType("Text", Code.TEXT);
		/// <summary>
		/// Each field and its name string follow the System.Xml member name, such as CDATA and
		/// EndElement, while the constants use their own spelling, such as CDATA_SECTION and
		/// ELEMENT_END.
		/// </summary>
		public static readonly XmlNodeType CDATA = new XmlNodeType("CDATA", Code.CDATA_SECTION);
		public static readonly XmlNodeType EntityReference = new XmlNodeType("EntityReference", Code.ENTITY_REFERENCE);
		public static readonly XmlNodeType Entity = new XmlNodeType("Entity", Code.ENTITY);
		public static readonly XmlNodeType ProcessingInstruction = new XmlNodeType("ProcessingInstruction", Code.PROCESSING_INSTRUCTION);
		public static readonly XmlNodeType Comment = new XmlNodeType("Comment", Code.COMMENT);
		public static readonly XmlNodeType Document = new XmlNodeType("Document", Code.DOCUMENT);
		public static readonly XmlNodeType DocumentType = new XmlNodeType("DocumentType", Code.DOCUMENT_TYPE);
		public static readonly XmlNodeType DocumentFragment = new XmlNodeType("DocumentFragment", Code.DOCUMENT_FRAGMENT);
		public static readonly XmlNodeType Notation = new XmlNodeType("Notation", Code.NOTATION);
		public static readonly XmlNodeType Whitespace = new XmlNodeType("Whitespace", Code.WHITESPACE);
		public static readonly XmlNodeType SignificantWhitespace = new XmlNodeType("SignificantWhitespace", Code.SIGNIFICANT_WHITESPACE);
		public static readonly XmlNodeType EndElement = new XmlNodeType("EndElement", Code.ELEMENT_END);
		public static readonly XmlNodeType EndEntity = new XmlNodeType("EndEntity", Code.ENTITY_END);
		public static readonly XmlNodeType XmlDeclaration = new XmlNodeType("XmlDeclaration", Code.XML_DECL);

		/// <summary>
		/// The name and value go straight to the base with no check here, so another instance built
		/// with an existing code would share that value with one of the fields above.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public XmlNodeType(System.String name, int value):base(name, value)
		{
		}
	}
}

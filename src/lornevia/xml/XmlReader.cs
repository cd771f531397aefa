using lornevia.util;
using System;
using System.Text;

namespace lornevia.xml{
	public class XmlReader
	{
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Encoding
		{
			private Encoding()
			{
			}


			public static System.String getEncoding(System.String fileName)
			{
				// Defaults to the translated "Cp" form of the name.
				return getEncoding(fileName, true);
			}
			public static System.String getEncoding(System.String fileName, bool translate)
			{
				// Stays empty when the file does not exist, so a missing file gives an empty name
				// rather than an exception.
				System.String retval = "";
				java.io.FileInputStream fis = null;
				try
				{
					fis = new java.io.FileInputStream(fileName);
					if (fis != null)
					{
						retval = getEncoding(fis, translate);
					}
					else
					{
						return retval;
					}
				}
				catch (java.io.FileNotFoundException e)
				{
					fis = null;
				}
				finally
				{
					// A failure while closing is ignored so it cannot replace the detected name.
					try
					{
						if (fis != null)
						{
							fis.close();
						}
					}
					catch (java.io.IOException e)
					{

					}
				}
				return retval;
			}


			public static System.String getEncoding(sbyte[] bytes)
			{
				return getEncoding(bytes, true);
			}
			public static System.String getEncoding(sbyte[] bytes, bool translate)
			{
				System.String retval = "";
				java.io.InputStream inStream = null;
				try
				{
					inStream = new java.io.ByteArrayInputStream(bytes);
					retval = getEncoding(inStream, translate);
				}
				finally
				{
					try
					{
						if (inStream != null)
						{
							inStream.close();
						}
					}
					catch (java.io.IOException e)
					{
					}
				}
				return retval;
			}

			private static System.String getEncoding(java.io.InputStream inStream, bool translate)
			{
				System.String retval = "";
				lornevia.util.JsInputStream jsStream = new lornevia.util.JsInputStream(inStream);
				System.Xml.XmlTextReader jReader = new System.Xml.XmlTextReader(jsStream);
				// With no resolver, no external DTD or entity is fetched while reading.
				jReader.XmlResolver = null;
				// One Read is needed because XmlTextReader reports Encoding only once reading has
				// begun. It detects Encoding from the byte order mark or the XML declaration.
				// Input that cannot be parsed throws from here.
				jReader.Read();
				System.Text.Encoding jEncoding = jReader.Encoding;
				if (translate)
				{
					// For UTF-8 this gives "Cp65001"; with translate false, the web name "utf-8"
					// is returned instead.
					retval = "Cp" + jEncoding.CodePage;
				}
				else
				{
					retval = jEncoding.WebName;
				}
				return retval;
			}

			/// <summary> Converts a .NET encoding name into a Java encoding string.
			/// For example, the .NET encoding name "utf-8" will be converted to "UTF8".
			/// </summary>
			/// <param name="encoding">the encoding string to translate
			/// </param>
			/// <returns> the Java-based encoding string
			/// </returns>
			public static System.String Translate(System.String encoding)
			{
				System.String retval = encoding;
				// encoding must not be null. Names already in "Cp" or "MS" form pass through. The
				// checks below compare case-sensitively with the web names, so "UTF-8" misses
				// "utf-8" and becomes "Cp65001" through its code page.
				if ((encoding.StartsWith("Cp")) || (encoding.StartsWith("MS")))
				{
					retval = encoding;
				}
				else if (encoding.Equals(System.Text.Encoding.UTF8.WebName))
				{
					retval = "UTF8";
				}
				else if (encoding.Equals(System.Text.Encoding.Unicode.WebName))
				{
					retval = "Unicode";
				}
				else if (encoding.Equals(System.Text.Encoding.BigEndianUnicode.WebName))
				{
					retval = "UnicodeBig";
				}
				else if (encoding.Equals(System.Text.Encoding.UTF7.WebName))
				{
					retval = "UTF7";
				}
				else if (encoding.Equals(System.Text.Encoding.ASCII.WebName))
				{
					retval = "ASCII";
				}
				else
				{
					try
					{
						// Any other name the platform knows becomes its code page; for example,
						// "iso-8859-1" gives "Cp28591". An unknown name is returned as given.
						System.Text.Encoding e = System.Text.Encoding.GetEncoding(encoding);
						retval = "Cp" + e.CodePage;
					}
					catch (System.ArgumentException e)
					{
						retval = encoding;
					}
				}
				return retval;
			}
		}

		/// <summary>An inner Reader which is wrapped to perform
		/// functionality specific to XML.
		/// </summary>
		private System.Xml.XmlTextReader inner;

		/// <summary>Cached input so that we can close it once the parse is finished. </summary>
		private System.IO.TextReader reader;

		/// <summary>Default constructor. This constructor sets the
		/// input source
		/// of this XmlReader to an XML document defined by the
		/// <code>Reader</code> parameter.
		/// </summary>
		/// <param name="inputSource">a Reader for parsing the xml document
		/// </param>
		/// <throws>  java.io.IOException for I/O errors. </throws>
		public XmlReader(java.io.Reader inputSource)
		{
			if (inputSource == null)
			{
                throw new java.lang.NullPointerException();
			}

			//// Don't construct inner until byte order character has been removed //////
			reader = new lornevia.util.JsTextReader(inputSource);

			// Remove leading byte order characters
			if (reader.Peek() == 239)       //0xEF
			{
				// A leading 0xEF is taken as a UTF-8 byte order mark seen as three single
				// characters, and the two after it are dropped as its remainder. The XML
				// declaration must be the very first text, so a leftover mark character would make
				// XmlTextReader reject it.
				reader.Read();               //skip 0xEF
				reader.Read();               //skip 0xBB
				reader.Read();               //skip 0xBF
			}
			else if (reader.Peek() == '\ufeff')
			{
				reader.Read();               //skip UTF-16 or UTF-32 BOM.
			}

			////
			inner = new System.Xml.XmlTextReader(reader);
			// All keeps whitespace between elements as Whitespace and SignificantWhitespace nodes,
			// so read() stops on them too.
			inner.WhitespaceHandling = System.Xml.WhitespaceHandling.All;
			inner.XmlResolver = null;	// Load any external entities manually
		}

		/// <summary> Reads one forward step through the XML document.
		/// </summary>
		/// <returns> true if the next node was read successfully
		/// </returns>
		/// <exception cref="java.io.IOException">if there is an IO error while stepping forward
		/// </exception>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
		public virtual bool read()
		{
			try
			{
				// Any failure, including malformed XML, reaches the caller as java.io.IOException
				// carrying only the message.
				return inner.Read();
			}
			catch (System.Exception e)
			{
				throw new java.io.IOException(e.Message);
			}
		}

		/// <summary> Gets the current line number for parsing.
		/// </summary>
		/// <returns> the current line number
		/// </returns>
		public virtual int line()
		{
			// Line and position both count from 1 and are 0 when no position is available.
			return inner.LineNumber;
		}

		/// <summary> Gets the current position on the current line for parsing.
		/// </summary>
		/// <returns> the current line position
		/// </returns>
		public virtual int position()
		{
			return inner.LinePosition;
		}

		/// <summary> Gets the type of the current <code>XmlNode</code>.
		/// </summary>
		/// <returns> the <code>XmlNodeType</code> of the current node
		/// </returns>
		public virtual XmlNodeType nodeType()
		{
			return convert(inner.NodeType);
		}


		/// <summary> Gets the name of the current node if the node is an element node.
		/// </summary>
		/// <returns> the name of the current element node
		/// </returns>
		public virtual System.String name()
		{
			return inner.Name;
		}


		/// <summary> Gets the local name of the current node if the node is an element node.
		/// </summary>
		/// <returns> the local name of the current element node
		/// </returns>
		public virtual System.String localName()
		{
			return inner.LocalName;
		}


		/// <summary> Gets the prefix of the current node if the node is an element node.
		/// </summary>
		/// <returns> the prefix of the current element node
		/// </returns>
		public virtual System.String prefix()
		{
			return inner.Prefix;
		}


		/// <summary> Gets the namespace URI of the current node if this node is an element node.
		/// </summary>
		/// <returns> the namespace URI of the current element node
		/// </returns>
		public virtual System.String @namespace()
		{
			return inner.NamespaceURI;
		}


		/// <summary> Gets the current value of the node if the node is a value node.
		/// </summary>
		/// <returns> the value of the current value node
		/// </returns>
		public virtual System.String value()
		{
			return inner.Value;
		}


		/// <summary> Gets the textual contents of the current element or attribute or text node, as a string.
		/// </summary>
		/// <returns> the string contents of this element
		/// </returns>
		public virtual System.String readString()
		{
			return inner.ReadString();
		}


		/// <summary> Checks if the current node is the end of the document. </summary>
		/// <returns> True if the parser has reached the end of the xml document
		/// </returns>
		public virtual bool isEof()
		{
			return inner.EOF;
		}


		/// <summary> Checks if the current element node is empty. </summary>
		/// <returns> True if the current element node contains no children
		/// </returns>
		public virtual bool isEmptyElement()
		{
			// True only for a self-closing tag such as <a/>; <a></a> gives false.
			return inner.IsEmptyElement;
		}


		/// <summary> Gets the depth of the current XML node.
		/// </summary>
		/// <returns> the depth, starting at '0' for the root element
		/// </returns>
		public virtual int depth()
		{
			return inner.Depth;
		}


		/// <summary> Skips the children of the current node.
		/// </summary>
		/// <exception cref="XmlException">if the XML document is not well-formed
		/// </exception>
		public virtual void skip()
		{
			// Unlike read(), errors from Skip, ReadString and ReadInnerXml are not wrapped and
			// surface as System.Xml exceptions.
			inner.Skip();
			return ;
		}


		/// <summary> Checks to see if this node has any attributes.
		/// </summary>
		/// <returns> True if the node has any attributes
		/// </returns>
		public virtual bool hasAttributes()
		{
			return inner.HasAttributes;
		}


		/// <summary> Moves to the attribute with the specified name.
		/// </summary>
		/// <returns> true if the attribute exists, and the current node position is changed
		/// </returns>
		public virtual bool moveToAttribute(System.String name)
		{
			// On false, the reader stays on the node it was on.
			return inner.MoveToAttribute(name);
		}
		public virtual bool moveToFirstAttribute()
		{
			return inner.MoveToFirstAttribute();
		}
		public virtual bool moveToNextAttribute()
		{
			return inner.MoveToNextAttribute();
		}
		public virtual bool moveToElement()
		{
			// Returns from an attribute to the element that owns it.
			return inner.MoveToElement();
		}
		public virtual XmlNodeType moveToContent()
		{
			// Skips whitespace, comments, processing instructions and the document type, then
			// reports the type of the content node reached.
			return convert(inner.MoveToContent());
		}

		/// <summary> Get the namespace URI used for a specified prefix.
		/// The prefix is declared in the scope of the current node.
		/// </summary>
		/// <param name="prefix">the prefix to search for
		/// </param>
		/// <returns> the namespace URI for the prefix, or null
		/// </returns>
		public virtual System.String lookupNamespace(System.String prefix)
		{
			return inner.LookupNamespace(prefix);
		}


		/// <summary> Read all the contents, including markup, of the current node
		/// and return it as a string.
		/// </summary>
		/// <returns> the contents of the current node, including child nodes and markup
		/// </returns>
		/// <exception cref="XmlException"> 
		/// </exception>
		public virtual System.String readInnerXml()
		{
			return inner.ReadInnerXml();
		}


		/// <summary> This method is called to close any resources created
		/// while the XmlReader was open. This method does not
		/// need to be called unless there is an error parsing the
		/// xml input source.
		/// </summary>
		public virtual void close()
		{
			// reader doubles as the open flag, so a second call does nothing. inner is closed
			// before the TextReader it reads from.
			if (reader != null)
			{
				inner.Close();
				reader.Close();
				reader.Dispose();
				reader = null;
			}
		}


		/// <summary> Converts a System.Xml node type to its equivalent <code>XmlNodeType</code></summary>
		private XmlNodeType convert(System.Xml.XmlNodeType type)
		{
			XmlNodeType fxNodeType;
			// Cases match on System.Xml values rather than on this type's numbering. System.Xml's
			// None has no case and, like any unknown value, falls to the default.
			switch ((int) type)
			{

				case (int) System.Xml.XmlNodeType.Element: 
					fxNodeType = XmlNodeType.Element;
					break;

				case (int) System.Xml.XmlNodeType.Attribute: 
					fxNodeType = XmlNodeType.Attribute;
					break;

				case (int) System.Xml.XmlNodeType.Text: 
					fxNodeType = XmlNodeType.Text;
					break;

				case (int) System.Xml.XmlNodeType.CDATA: 
					fxNodeType = XmlNodeType.CDATA;
					break;

				case (int) System.Xml.XmlNodeType.EntityReference: 
					fxNodeType = XmlNodeType.EntityReference;
					break;

				case (int) System.Xml.XmlNodeType.Entity: 
					fxNodeType = XmlNodeType.Entity;
					break;

				case (int) System.Xml.XmlNodeType.ProcessingInstruction: 
					fxNodeType = XmlNodeType.ProcessingInstruction;
					break;

				case (int) System.Xml.XmlNodeType.Comment: 
					fxNodeType = XmlNodeType.Comment;
					break;

				case (int) System.Xml.XmlNodeType.Document: 
					fxNodeType = XmlNodeType.Document;
					break;

				case (int) System.Xml.XmlNodeType.DocumentType: 
					fxNodeType = XmlNodeType.DocumentType;
					break;

				case (int) System.Xml.XmlNodeType.DocumentFragment: 
					fxNodeType = XmlNodeType.DocumentFragment;
					break;

				case (int) System.Xml.XmlNodeType.Notation: 
					fxNodeType = XmlNodeType.Notation;
					break;

				case (int) System.Xml.XmlNodeType.Whitespace: 
					fxNodeType = XmlNodeType.Whitespace;
					break;

				case (int) System.Xml.XmlNodeType.SignificantWhitespace: 
					fxNodeType = XmlNodeType.SignificantWhitespace;
					break;

				case (int) System.Xml.XmlNodeType.EndElement: 
					fxNodeType = XmlNodeType.EndElement;
					break;

				case (int) System.Xml.XmlNodeType.EndEntity: 
					fxNodeType = XmlNodeType.EndEntity;
					break;

				case (int) System.Xml.XmlNodeType.XmlDeclaration: 
					fxNodeType = XmlNodeType.XmlDeclaration;
					break;

				default: 
					fxNodeType = XmlNodeType.None;
					break;
			}
			return fxNodeType;
		}
	}
}

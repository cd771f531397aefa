/*
 * Serializes XML to a java.io.Writer through a sequence of calls, with a small state machine
 * (currentState) that decides which calls are legal and whether an open start tag still needs its
 * closing '>'. After writeStartElement the start tag stays open so attributes can follow. The next
 * content call, end call or nested start runs closeStartElement, which first writes any pending
 * namespace declarations. Two namespace managers share one name table: xmlns collects declarations
 * requested for the open start tag, nsmgr holds those already written and in scope, and
 * writeNamespaces writes the difference and copies it into nsmgr. The elements list keeps
 * qualified names for the end tags, and cbDepth with forceNewLine drives indentation.
 */
using System;
using lornevia;
using lornevia.xml;
using lornevia.xml.xpath;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using d = java;

namespace lornevia.xml
{
	/// <summary> Provides an API for outputting nodes in an xml representation.
	///
	/// </summary>
	public class XmlWriter
	{
		public const int STATE_START = 0; // default value
		public const int STATE_PROLOG = 1; // after writeStartDocument
		public const int STATE_ELEMENT = 2; // after writeStartElement but before writeString
		public const int STATE_ATTRIBUTE = 3; // while an attribute value is written
		public const int STATE_CONTENT = 4; // after writeString or writeEndElement
		public const int STATE_EPILOG = 5; // after writeEnddocument
		public const int STATE_CLOSED = 6; // after close
		
		int currentState = STATE_START; // state is one of the number above
		/// <summary>
		/// Defaults to a double quote; setQuoteChar accepts only a single or double quote, and
		/// writeStringInternal escapes only the matching quote inside attribute values.
		/// </summary>
		char quoteChar = (char) ((sbyte) '\"'); // one of '\'' or '\"'
		int intendStep = 2;
		int cbDepth = 0; // depth of XMLElement stack
		/// <summary>
		/// Combined with cbDepth to name generated attribute prefixes, e.g. the first one at depth
		/// 2 becomes d2p1; each writeStartElement resets it to 0.
		/// </summary>
		int cbPrefix = 0; // incremented while self generating unique prefixes
        string newLine;

		/// <summary>
		/// When false, the next writeIndentation skips its newline and indent, so text written by
		/// writeString stays on the same line as the tags around it.
		/// </summary>
		bool forceNewLine = true;
		XmlNameTable nameTable = new XmlNameTable();
		/// <summary>
		/// Namespace bindings already written to the output, with one scope per closed start tag;
		/// writeEndElement pops that scope.
		/// </summary>
		XmlNamespaceManager nsmgr;
		/// <summary>
		/// Declarations requested for the start tag that is still open; writeNamespaces writes them
		/// and then pops this scope.
		/// </summary>
		XmlNamespaceManager xmlns;
        /// <summary>
        /// EMPTY and XMLNS are interned through nameTable so the (System.Object) reference
        /// comparisons below can match them; a string with the same text that never passed through
        /// nameTable would not match.
        /// </summary>
        readonly string EMPTY;
        readonly string XMLNS;
		/// <summary>
		/// Stack of qualified names (prefix:local) of open elements; its size tells
		/// writeEndDocument what to close and decides between the content and epilog states.
		/// </summary>
		System.Collections.ArrayList elements = new System.Collections.ArrayList();
		java.io.Writer writer;

		public XmlWriter(java.io.Writer @out)
		{
			nsmgr = new XmlNamespaceManager(nameTable);
			xmlns = new XmlNamespaceManager(nameTable);
			EMPTY = nameTable.add("");
			XMLNS = nameTable.add("xmlns");
			this.writer = @out;
            newLine = java.lang.System.getProperty("line.separator");
		}


		public virtual void  writeStartDocument()
		{
            writer.write("<?xml version=");
            writer.write((int)quoteChar);
            writer.write("1.0");
            writer.write((int)quoteChar);
            writer.write(" encoding=");
            writer.write((int)quoteChar);
            writer.write("utf-8");
            writer.write((int)quoteChar);
            writer.write("?>");
			// Moving past STATE_START also lets writeIndentation begin inserting newlines.
			currentState = XmlWriter.STATE_PROLOG;
		}
		
		public virtual void  writeEndDocument()
		{
            // Ends every open element, innermost first, so a document left in the middle of an
            // element still closes properly.
            while (elements.Count > 0)
			{
				writeEndElement();
			}
			currentState = XmlWriter.STATE_EPILOG;
		}
		
		public virtual void  writeStartElement(System.String localName)
		{
			writeStartElement(null, localName, EMPTY);
		}
		
		public virtual void  writeStartElement(System.String localName, System.String ns)
		{
			writeStartElement(null, localName, ns);
		}
		
		public virtual void  writeStartElement(System.String prefix, System.String localName, System.String ns)
		{
			// A nested start tag must first finish its parent's start tag, including the parent's
			// pending namespace declarations.
			closeStartElement();
			if ((System.Object) ns != null)
			{
				ns = nameTable.add(ns);
			}
			if ((System.Object) prefix == null)
			{
				// Without an explicit prefix, the element reuses a prefix already written for this
				// namespace; if none is found it falls back to the default namespace.
				prefix = nsmgr.lookupPrefix(ns);
			}
            else {
				prefix = nameTable.add(prefix);
			}
			if ((System.Object) prefix == null)
			{
				prefix = EMPTY;
			}
			// Example: writeStartElement(null, "item", null) with no binding gives prefix EMPTY
			// and namespace EMPTY, so it writes <item with no declaration; a non-empty prefix must
			// resolve to a non-empty namespace or an ArgumentException is thrown.
			if ((System.Object) prefix == (System.Object) EMPTY)
			{
				if ((System.Object) ns == null)
				{
					ns = EMPTY;
				}
			}
            else {
				if ((System.Object) ns == null)
				{
					ns = nsmgr.lookupNamespace(prefix);
				}
				if ((System.Object) ns == null)
				{
					throw new System.ArgumentException("An undefined prefix is in use.");
				}
				if ((System.Object) ns == (System.Object) EMPTY)
				{
					throw new System.ArgumentException("Cannot use a prefix with an empty namespace.");
				}
			}
			// Indentation uses cbDepth before the increment below, so at step 2 a child of the
			// root is indented by 2 spaces.
			writeIndentation();
			writer.write((char) ((sbyte) '<'));
			if ((System.Object) prefix != (System.Object) EMPTY)
			{
				writer.write(prefix);
				writer.write((char) ((sbyte) ':'));
			}
			writer.write(localName);
			currentState = XmlWriter.STATE_ELEMENT;
			cbDepth++;
			// The qualified name is stacked for the end tag, a fresh pending scope is opened and
			// the element's own binding is queued; writeNamespaces writes that binding only if it
			// differs from the one in scope.
			pushElement(prefix, localName);
			cbPrefix = 0;
			xmlns.pushScope();
			xmlns.addNamespace(prefix, ns);
		}
		
		public virtual void  pushElement(System.String prefix, System.String localName)
		{
			if (prefix.Equals(EMPTY))
				elements.Add(localName);
			else
				elements.Add(prefix + ":" + localName);
		}
		
		System.String popElement()
		{
			int i = elements.Count;
			if (i == 0)
			{
				throw new System.InvalidOperationException("there was no XML start tag open.");
			}
            System.String name = (System.String)(elements[i - 1]);
			elements.RemoveAt(i - 1);
			return name;
		}
		
		void  closeStartElement()
		{
            if (currentState != XmlWriter.STATE_ELEMENT)
			{
				return ;
			}
            // Declarations are attributes of this start tag, so they must be written before the
            // '>'.
            writeNamespaces();
            writer.write((char)((sbyte)'>'));
            currentState = XmlWriter.STATE_CONTENT;
		}

        void writeNamespaces()
        {
            // Each closed start tag opens one nsmgr scope, and the popScope in writeEndElement
            // closes it.
            nsmgr.pushScope();
            java.util.Iterator iter = xmlns.iterator();
            while (iter.hasNext())
            {
                System.String prefix = (System.String)iter.next();
                System.String ns = xmlns.lookupNamespace(prefix);
                // A declaration is written only when the pending binding differs by reference from
                // the one in effect, so restating an inherited binding writes nothing.
                if ((System.Object)ns != nsmgr.lookupNamespace(prefix))
                {
                    if ((System.Object)prefix != EMPTY)
                    {
                        writeAttributeStringInternal(XMLNS, prefix, ns);
                    }
                    else if ((System.Object)ns != EMPTY || nsmgr.lookupNamespace(prefix) != null)
                    {
                        // For the default prefix this writes xmlns="uri". An empty default
                        // namespace is written only to undo an inherited default that is not
                        // empty.
                        writeAttributeStringInternal(EMPTY, XMLNS, ns);
                    }
                    nsmgr.addNamespace(prefix, ns);
                }
            }
            xmlns.popScope();
        }

		public virtual void  writeEndElement()
		{
			System.String name = popElement();
			cbDepth--;
			// No content was written, so the element closes in short form, e.g. <a x="1" />, and
			// the next tag starts on a new line.
			if (currentState == XmlWriter.STATE_ELEMENT)
			{
                writeNamespaces();
                writer.write(" />");
                forceNewLine = true;
			}
            else {
				// cbDepth has already been decremented, so the end tag lines up with its start
				// tag.
				writeIndentation();
				writer.write("</");
				writer.write(name);
				writer.write((char) ((sbyte) '>'));
			}
			nsmgr.popScope();
            currentState = elements.Count == 0 ? XmlWriter.STATE_EPILOG : XmlWriter.STATE_CONTENT;
		}

		public virtual void  writeFullEndElement()
		{
			// Closing the start tag first forces the long form <a></a>, even for an element with
			// no content.
			closeStartElement();
			writeEndElement();
		}
		
		public virtual void  writeAttributeString(System.String localName, System.String value)
		{
			writeAttributeString(EMPTY, localName, EMPTY, value);
		}
		
		public virtual void  writeAttributeString(System.String localName, System.String ns, System.String value)
		{
			writeAttributeString(EMPTY, localName, ns, value);
		}
		
		public virtual void  writeAttributeString(System.String prefix, System.String localName, System.String ns, System.String value)
		{
			// Attributes are accepted only while a start tag is open, that is, after
			// writeStartElement and before any content.
			if (currentState != XmlWriter.STATE_ELEMENT)
			{
				throw new System.InvalidOperationException();
			}
			prefix = nameTable.add(prefix);
			if (ns != null)
				ns = nameTable.add(ns);
			if (localName == null)
			{
				localName = EMPTY;
			}
			// An unprefixed attribute named xmlns is treated as a default-namespace declaration
			// with an empty local name.
			if (prefix == EMPTY && localName.Equals(XMLNS))
			{
				prefix = XMLNS;
				localName = EMPTY;
			}

			// Namespace declarations are not written here: they are checked and queued in xmlns,
			// and writeNamespaces writes them when the start tag closes.
			if (prefix == XMLNS)
			{
				if (localName.ToLower().StartsWith("xml"))
				{
					throw new System.ArgumentException("Prefixes beginning with 'xml' are reserved for use by XML.");
				}
				if (ns == null || (System.Object) ns == (System.Object) EMPTY)
				{
					ns = XmlNamespaceManager.xmlnsUri();
				}
				else if (!ns.Equals(XmlNamespaceManager.xmlnsUri()))
				{
					throw new System.ArgumentException("The 'xmlns' attribute is bound to the reserved namespace 'http://www.w3.org/2000/xmlns/'.");
				}
				if (value == null || value.Equals(EMPTY))
				{
					throw new System.ArgumentException("Cannot use a prefix with an empty namespace.");
				}
				System.String other = xmlns.lookupNamespace(prefix);
				if (other != null && !other.Equals(ns))
				{
					throw new System.ArgumentException("Ambiguous prefix mapping.");
				}
				// localName is the declared prefix (EMPTY for the default namespace) and value is
				// its URI.
				xmlns.addNamespace(localName, value);
			}

            else {
				// regular attribute
				if (prefix == null)
				{
					prefix = EMPTY;
				}
				if (ns == null)
				{
					ns = EMPTY;
				}
				System.String other = null;
				// Unprefixed attributes belong to no namespace, so a namespaced attribute needs a
				// non-empty prefix: the caller's, a pending one for the URI, or a generated one.
				if ((System.Object) ns != (System.Object) EMPTY)
				{
					if ((System.Object) prefix != (System.Object) EMPTY)
					{
						other = xmlns.lookupNamespace(prefix);
						if (other != null && !other.Equals(ns))
						{
							throw new System.ArgumentException("Ambiguous prefix mapping.");
						}
						if (other == null)
						{
							xmlns.addNamespace(prefix, ns);
						}
					}
                    else {
						// find any declared prefix of this uri
						prefix = xmlns.lookupPrefix(nameTable.get(ns));
						// otherwise generate a unique prefix
						if (prefix == null || prefix.Equals(EMPTY))
						{
							// The first generated prefix at depth 3 is d3p1 and the second is
							// d3p2; each is queued so its declaration appears in the same start
							// tag.
							prefix = "d" + cbDepth + "p" + (++cbPrefix);
							xmlns.addNamespace(prefix, ns);
						}
					}
				}
                else if ((System.Object)prefix != (System.Object)EMPTY) {
					// A prefix passed without a namespace must already be bound, either pending on
					// this tag or in scope from an ancestor.
					other = xmlns.lookupNamespace(prefix);
					if (other == null)
					{
						other = nsmgr.lookupNamespace(prefix);
					}
					if (other == null)
					{
						throw new System.ArgumentException("Cannot use a prefix with an empty namespace.");
					}
				}
				// Ordinary attributes are written at once, so in the output they come before the
				// declarations that closeStartElement appends.
				writeAttributeStringInternal(prefix, localName, value);
			}
		}

		public virtual void  writeAttributeStringInternal(System.String prefix, System.String localName, System.String value)
		{
			writer.write((char) ((sbyte) ' '));
			if (!prefix.Equals(EMPTY))
			{
				writer.write(prefix);
				writer.write((char) ((sbyte) ':'));
			}
			writer.write(localName);
			writer.write((char) ((sbyte) '='));
			writer.write((int) quoteChar);
			// STATE_ATTRIBUTE makes writeStringInternal escape the active quote character; the
			// previous state is restored afterwards.
			int saveState = currentState;
			currentState = XmlWriter.STATE_ATTRIBUTE;
			writeStringInternal(value);
			currentState = saveState;
			writer.write((int) quoteChar);
		}

		public virtual void  writeString(System.String text)
		{
			if (text == null)
			{
				text = EMPTY;
			}
			// Empty text writes nothing and leaves the start tag open, so the element can still
			// end in short form; it is accepted only while a start tag is open.
			if (text.Equals(EMPTY))
			{
				if (currentState != XmlWriter.STATE_ELEMENT)
				{
					throw new System.InvalidOperationException();
				}
			}
            else {
				closeStartElement();
				if (currentState != XmlWriter.STATE_CONTENT)
				{
					throw new System.InvalidOperationException();
				}
				writeStringInternal(text);
			}
			// Keeps a following end tag on the same line as the text, e.g. <a>text</a>.
			forceNewLine = false;
		}

		void  writeStringInternal(System.String text)
		{
			if (text == null)
			{
				text = EMPTY;
			}
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				// These markup characters are escaped everywhere, in content and in attribute
				// values alike.
				switch ((int) c)
				{
					case (int) '&': 
						writer.write("&amp;");
						continue;
					
					case (int) '<': 
						writer.write("&lt;");
						continue;
					
					case (int) '>': 
						writer.write("&gt;");
						continue;
					
					default: 
						break;
					
				}
				// A quote is escaped only inside an attribute value delimited by that same quote;
				// elsewhere it is written as is.
				switch ((int) c)
				{
					case (int) '\"': 
						if (currentState == XmlWriter.STATE_ATTRIBUTE && quoteChar == '\"')
						{
							writer.write("&quot;");
						}
                        else {
							writer.write((int) c);
						}
						continue;
					
					case (int) '\'': 
						if (currentState == XmlWriter.STATE_ATTRIBUTE && quoteChar == '\'')
						{
							writer.write("&apos;");
						}
                        else {
							writer.write((int) c);
						}
						continue;
					
					default: 
						break;
					
				}
				int x = (int)c;
				// A surrogate pair is combined into one code point and written as a single
				// reference, e.g. U+1F600 becomes &#x1f600; instead of two references.
				if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				{
					x = char.ConvertToUtf32(c, text[++i]);
				}
				// Control characters below 0x20, including tab and newline, and every non-ASCII
				// character become hex references, for example é becomes "&#xe9;".
				if ((x >= 0 && x <= 0x1F) || (0x80 <= x))
				{
					writer.write("&#x");
					writer.write(x.ToString("x"));
					writer.write((char) ((sbyte) ';'));
				}
				else
				{
					writer.write((int) c);
				}
			}
		}
		
		public virtual void  writeCData(System.String text)
		{
			if (text == null)
			{
				text = EMPTY;
			}
			else if (text.IndexOf("]]>") >= 0)
			{
				// CDATA text is written without escaping, so a ]]> inside it would end the section
				// early.
				throw new System.ArgumentException();
			}
			closeStartElement();
			if (currentState != XmlWriter.STATE_CONTENT)
			{
				throw new System.InvalidOperationException();
			}
			writeIndentation();
			writer.write("<![CDATA[");
			writer.write(text);
			writer.write("]]>");
		}
		
		public virtual void  writeComment(System.String text)
		{
			if (text == null)
			{
				text = EMPTY;
			}
			else if (text.EndsWith("-") || text.IndexOf("-->") >= 0)
			{
				// Text ending in '-' would run into the closing delimiter, and --> would end the
				// comment early.
				throw new System.ArgumentException();
			}
			closeStartElement();
			writeIndentation();
			writer.write("<!--");
			writer.write(text);
			writer.write("-->");
		}
		
		public virtual int state()
		{
			return currentState;
		}
		
		public virtual System.String lookupPrefix(System.String uri)
		{
			uri = nameTable.get(uri);
			// While a start tag is open, its pending declarations take precedence over those
			// already written.
			if (currentState == XmlWriter.STATE_ELEMENT)
			{
				System.String result = xmlns.lookupPrefix(uri);
				if (result != null)
				{
					return result;
				}
			}
			return nsmgr.lookupPrefix(uri);
		}
		
		public virtual void  close()
		{
			// Open elements are ended before the underlying writer is flushed and closed.
			writeEndDocument();
			writer.flush();
			writer.close();
			currentState = XmlWriter.STATE_CLOSED;
		}
		
		public virtual void  setIndentation(int step)
		{
			// A negative step is clamped to 0, which turns off newlines and indentation entirely.
			if (step < 0)
				step = 0;
			intendStep = step;
		}
		
		public virtual int getIndentation()
		{
			return intendStep;
		}
		
		void  writeIndentation()
		{
			if (intendStep == 0)
				return ;
			// Nothing is inserted before the first output, so a document that starts without a
			// prolog does not begin with a blank line.
			if (currentState != XmlWriter.STATE_START)
			{
				if (forceNewLine)
				{
					writer.write(newLine);
					// Indent width is depth times step, e.g. depth 2 at step 2 gives 4 spaces.
					for (int i = 0; i < ((int) cbDepth * intendStep); i++)
					{
                        writer.write((char)((sbyte)' '));
					}
				}
				forceNewLine = true;
			}
		}
		
		public virtual void  setQuoteChar(char qchar)
		{
			if (qchar != '"' && qchar != '\'')
			{
				throw new System.ArgumentException();
			}
			quoteChar = qchar;
		}
		
		public virtual char getQuoteChar()
		{
			return quoteChar;
		}
		
		public virtual int getDepth()
		{
			return (int) cbDepth;
		}
		

	}//-class XmlWriter
}//-namespace xml

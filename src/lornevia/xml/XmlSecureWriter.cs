/*
 * Writes XML through the base XmlWriter and, when a Signature is given, feeds parts of the output
 * into it as they are written. These parts are qualified element names, attribute names followed
 * by their values, trimmed text, and CDATA as written. Every override calls the base method first
 * and then updates the signature, so the signature receives its pieces in document order. End tags
 * are not fed.
 */
using System.IO;
using System.Runtime.CompilerServices;
using java.io;
using java.lang;
using java.security;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.xml
{
  public partial class XmlSecureWriter : XmlWriter
  {
    private const string charset = "UTF-8";
    private bool signing;
    private Signature signature;

    public XmlSecureWriter(Writer @out, Signature signature)
      : base(@out)
    {
      this.signature = signature;
      // signing is true only when a signature exists, so digest never calls a null Signature.
      this.signing = signature != null;
    }

    [JavaFlags(4)]
    public override void pushElement(string prefix, string localName)
    {
      XmlSecureWriter xmlSecureWriter = this;
      base.pushElement(prefix, localName);
      xmlSecureWriter.digest(prefix, localName);
    }

    [JavaThrownExceptions("1;java/io/IOException;")]
    public override void writeEndElement()
    {
      if (this.getDepth() == 1 && this.signing)
      {
        this.signing = false;
        this.signing = true;
      }
      base.writeEndElement();
    }

    [JavaFlags(4)]
    [JavaThrownExceptions("1;java/io/IOException;")]
    public override void writeAttributeStringInternal(string prefix, string localName, string value)
    {
      XmlSecureWriter xmlSecureWriter = this;
      base.writeAttributeStringInternal(prefix, localName, value);
      xmlSecureWriter.digest(prefix, localName);
      xmlSecureWriter.digest(value);
    }

    [JavaThrownExceptions("1;java/io/IOException;")]
    public override void writeString(string text)
    {
      XmlSecureWriter xmlSecureWriter = this;
      base.writeString(text);
      // Text that differs only in leading or trailing whitespace feeds the same bytes: "  a b "
      // and "a b" both feed "a b".
      xmlSecureWriter.digest(StringImpl.trim(text));
    }

    [JavaThrownExceptions("1;java/io/IOException;")]
    public override void writeCData(string text)
    {
      XmlSecureWriter xmlSecureWriter = this;
      base.writeCData(text);
      // Unlike writeString, CDATA content is fed without trimming.
      xmlSecureWriter.digest(text);
    }

    /// <summary>
    /// Adds the UTF-8 bytes of the text to the signature while signing.
    /// </summary>
    private void digest(string text)
    {
      if (!this.signing || text == null)
        return;
      this.signature.update(StringImpl.getBytes(text, charset));
    }

    /// <summary>
    /// Example: prefix "x" with localName "item" feeds "x:item", while a null or empty prefix feeds
    /// just "item".
    /// </summary>
    private void digest(string prefix, string localName)
    {
      XmlSecureWriter xmlSecureWriter = this;
      if (!this.signing)
        return;
      if (prefix == null || StringImpl.equals(prefix, (object) ""))
        xmlSecureWriter.digest(localName);
      else
        xmlSecureWriter.digest(new StringBuffer().append(prefix).append(":").append(localName).ToString());
    }

    [JavaFlags(4227077)]
    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    public virtual object MemberwiseClone()
    {
      ObjectImpl.clone((object) this);
      return base.MemberwiseClone();
    }

    [JavaFlags(4227073)]
    public override string ToString()
    {
      return ObjectImpl.jloToString((object) this);
    }
  }
}

/*
 * Reads XML through the base XmlReader and stores a MessageDigest given by the caller. read passes
 * straight to the base reader, and verify returns false for any key.
 */
using System.IO;
using System.Runtime.CompilerServices;
using java.io;
using java.security;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.xml
{
  public class XmlSecureReader : XmlReader
  {
    private const string charset = "UTF-8";
    private readonly MessageDigest digest;

    /// <summary>
    /// Any IOException comes from the base constructor reading the given Reader.
    /// </summary>
    [JavaThrownExceptions("1;java/io/IOException;")]
    public XmlSecureReader(Reader reader, MessageDigest digest)
      : base(reader)
    {
      this.digest = digest;
    }

    [JavaThrownExceptions("1;java/io/IOException;")]
    public override bool read()
    {
      return base.read();
    }

    /// <summary>
    /// True only when the document's signature checks out under the key. This runtime's keys carry
    /// no key material (the product ships none and none is made), so no signature verifies.
    /// </summary>
    public virtual bool verify(PublicKey publicKey)
    {
      return false;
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

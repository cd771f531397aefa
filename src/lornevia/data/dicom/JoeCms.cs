/*
 * Turns a CMS enveloped file into readable DICOM bytes and back again. The certificates, the
 * private key, the content algorithm and the data stream all arrive through connect, which routes
 * each by its port. The DATA port calls attach, which either deciphers the whole input at once
 * into an in-memory JoeMem or, in write mode, keeps a counted reference to the output. Every read,
 * write and seek then works on that JoeMem. Only close, run by the last release, enciphers the
 * buffer for the recipients and overwrites the output with it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace lornevia.data.dicom
{
    /// <summary>
    /// The media security filter (PS3.10 7.4, Secure DICOM File): it reads a file that is CMS
    /// enveloped data, deciphered with this side's certificate and key, and writes one, enciphered
    /// for the recipients' certificates with the content algorithm set. Read and written through
    /// the filter is the DICOM file inside.
    /// </summary>
    internal class JoeCms : JoeStream
    {
        /// <summary>
        /// Certificate used to decipher. Once it carries a private key, a later LOCAL_CERT is
        /// ignored, so a plain certificate cannot displace the key.
        /// </summary>
        private X509Certificate2 local;
        /// <summary>
        /// Every RECIPIENT_CERT is appended here, duplicates included, and close enciphers for all
        /// of them.
        /// </summary>
        private readonly List<X509Certificate2> recipients = new List<X509Certificate2>();
        /// <summary>
        /// Content-encryption OID; the default case of CONTENT_ALG restores this same value.
        /// </summary>
        private string algorithm = "1.2.840.113549.3.7";
        /// <summary>
        /// Deciphered content, or content waiting to be enciphered. This filter holds one reference
        /// to it and releases it on replacement or on close.
        /// </summary>
        private JoeMem plain;
        /// <summary>
        /// Output stream, set only in write mode; close enciphers only while this is non-null.
        /// </summary>
        private JoeStream target;

        internal JoeCms()
        {
        }

        /// <summary>A filter with the same certificates, keys and algorithm, and no data yet.</summary>
        internal JoeCms copy()
        {
            JoeCms c = new JoeCms();
            c.local = this.local;
            // The list is new but holds the same certificate objects. Neither plain nor target is
            // carried over, so the copy must be attached to data before any read or write.
            c.recipients.AddRange(this.recipients);
            c.algorithm = this.algorithm;
            return c;
        }

        /// <summary>
        /// Reads the whole of s from its start and leaves the position at the end. It locks on s,
        /// the same lock close takes while writing the output, so the two cannot interleave on one
        /// stream.
        /// </summary>
        private static byte[] all(JoeStream s)
        {
            lock (s)
            {
                s.position = 0;
                byte[] b = new byte[s.length];
                s.read(b);
                return b;
            }
        }

        internal void connect(DcmIO.Port port, JoeStream other, int mode)
        {
            switch (port)
            {
                case DcmIO.Port.LOCAL_CERT:
                    // Replaces local only while no certificate with a key is held, so the order of
                    // LOCAL_CERT and PRIVATE_KEY does not matter.
                    if (this.local == null || !this.local.HasPrivateKey)
                    {
                        this.local = new X509Certificate2(all(other));
                    }
                    break;
                case DcmIO.Port.PRIVATE_KEY:
                    {
                        // the key comes with its certificate, as PKCS#12
                        X509Certificate2 c = new X509Certificate2(all(other), (string)null, X509KeyStorageFlags.Exportable);
                        if (!c.HasPrivateKey)
                        {
                            throw new java.lang.IllegalStateException("The private key must come as PKCS#12");
                        }
                        // Always replaces local, even a certificate that already had a key.
                        this.local = c;
                        break;
                    }
                case DcmIO.Port.RECIPIENT_CERT:
                    this.recipients.Add(new X509Certificate2(all(other)));
                    break;
                case DcmIO.Port.CONTENT_ALG:
                    // the OpenSSL numbers of the content algorithms offered
                    switch (mode)
                    {
                        case 419:
                            this.algorithm = "2.16.840.1.101.3.4.1.2";
                            break;
                        case 423:
                            this.algorithm = "2.16.840.1.101.3.4.1.22";
                            break;
                        case 427:
                            this.algorithm = "2.16.840.1.101.3.4.1.42";
                            break;
                        default:
                            this.algorithm = "1.2.840.113549.3.7";
                            break;
                    }
                    break;
                case DcmIO.Port.DATA:
                    // The mode passes straight through: 0 deciphers other, 1 makes other the
                    // output, and 2 copies other's readable bytes.
                    this.attach(other, mode);
                    break;
                default:
                    throw new java.lang.IllegalArgumentException("Port " + port + " is not a filter's");
            }
        }

        /// <summary>
        /// Reads the enveloped file other (mode 0), writes to other (1), or starts from the
        /// deciphered content of another filter (2; none: an empty file).
        /// </summary>
        private void attach(JoeStream other, int mode)
        {
            // Write mode keeps any content attached earlier, and writes overwrite it from the
            // current position. Without earlier content, writing starts from an empty buffer.
            if (mode == 1)
            {
                if (this.plain == null)
                {
                    this.plain = new JoeMem(0);
                    this.plain.addRef();
                }
                // Counted here and released in close, so the output stays open until it has been
                // enciphered.
                other.addRef();
                this.target = other;
                return;
            }
            byte[] content;
            if (other == null)
            {
                // A null stream gives empty content in every mode except write mode.
                content = new byte[0];
            }
            else if (mode == 2)
            {
                // Takes other's readable bytes as they are; for another JoeCms these are its
                // deciphered content.
                content = all(other);
            }
            else
            {
                EnvelopedCms cms = new EnvelopedCms();
                try
                {
                    cms.Decode(all(other));
                    // Only this side's certificate is offered for matching one of the envelope's
                    // recipients.
                    X509Certificate2Collection mine = new X509Certificate2Collection();
                    if (this.local != null)
                    {
                        mine.Add(this.local);
                    }
                    cms.Decrypt(mine);
                }
                catch (CryptographicException e)
                {
                    // Any decode or decipher failure becomes an IOException that names the input.
                    throw new java.io.IOException("Can not decipher " + other.name + ": " + e.Message);
                }
                content = cms.ContentInfo.Content;
            }
            if (this.plain != null)
            {
                // The previous content loses this filter's reference before it is replaced; any
                // write target stays as it was.
                this.plain.release();
            }
            // The bytes are copied into native memory, and the stream is named after the input.
            this.plain = new JoeMem(content, other == null ? "" : other.name);
            this.plain.addRef();
        }

        private JoeMem content()
        {
            if (this.plain == null)
            {
                // Every stream operation passes through here, so reading, writing or seeking
                // before a DATA attach throws.
                throw new java.lang.IllegalStateException("The filter has no data stream");
            }
            return this.plain;
        }

        internal override long position
        {
            get { return this.content().position; }
            set { this.content().position = value; }
        }

        internal override long length
        {
            get { return this.content().length; }
        }

        internal override string name
        {
            // Unlike the other members, name tolerates a missing stream and yields an empty
            // string.
            get { return this.plain == null ? "" : this.plain.name; }
        }

        internal override int read(byte[] buffer, int offset, int count)
        {
            return this.content().read(buffer, offset, count);
        }

        internal override int write(byte[] buffer, int offset, int count)
        {
            return this.content().write(buffer, offset, count);
        }

        internal override void setLength(long len)
        {
            this.content().setLength(len);
        }

        internal override JoeStream clone()
        {
            // Returns a filter with the settings only, not a second cursor over the same content.
            return this.copy();
        }

        /// <summary>Enciphers what was written for the recipients and writes it out.</summary>
        protected override void close()
        {
            try
            {
                // Enciphering happens only when a write target exists; a filter used only for
                // reading just releases its streams.
                if (this.target != null)
                {
                    // The whole buffer, from byte 0 to its length, is enciphered, whatever the
                    // current position.
                    EnvelopedCms cms = new EnvelopedCms(new ContentInfo(this.plain.toArray()), new AlgorithmIdentifier(new Oid(this.algorithm)));
                    CmsRecipientCollection to = new CmsRecipientCollection();
                    foreach (X509Certificate2 r in this.recipients)
                    {
                        to.Add(new CmsRecipient(r));
                    }
                    cms.Encrypt(to);
                    byte[] b = cms.Encode();
                    lock (this.target)
                    {
                        // The output is written from its start and then truncated to the encoded
                        // size, so a longer old file leaves no tail behind.
                        this.target.position = 0;
                        this.target.write(b);
                        this.target.setLength(b.Length);
                    }
                }
            }
            finally
            {
                // Both references are dropped even when enciphering throws; the output is then
                // left unwritten, and the written content is lost.
                if (this.target != null)
                {
                    this.target.release();
                    this.target = null;
                }
                if (this.plain != null)
                {
                    this.plain.release();
                    this.plain = null;
                }
            }
        }
    }
}

/*
 * Gives managed code access to native structures by reading and writing fields at fixed byte
 * offsets from each object's base pointer. It also connects those structures to OpenSSL cipher and
 * ASN.1 calls, a DICOM element decoder, and managed callback handlers. Copy helpers duplicate a
 * type's fields from one object into another. Release helpers run a type-specific teardown and
 * free the memory only when bit 0 of their flags argument is set. The DcmDecoder methods share one
 * state block: current tag at offset 28, type at 32, length at 36, loaded value at 40, and a
 * stored substitute entry at 48 and 52 that is used while the byte at 16 is set. Each Marshal
 * helper allocates a buffer that the matching Free helper releases.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe uint GetInvalidIndex(JoeStream* b)
    {
        return uint.MaxValue;
    }
    internal static unsafe void* GetNullBuffer(JoeStream* b, int id)
    {
        return null;
    }
    /// <summary>
    /// Copies only the int fields at offsets 4 and 8 from n into b, leaving the first four bytes of
    /// b as they were, and returns b so the call can be chained.
    /// </summary>
    internal static unsafe JoeStream* CopyStreamHeader(JoeStream* b, JoeStream* n)
    {
        (*(int*)((nint)b + 4)) = (*(int*)((nint)n + 4));
        (*(int*)((nint)b + 8)) = (*(int*)((nint)n + 8));
        return b;
    }
    /// <summary>
    /// The ReleaseStream(b) teardown always runs; the memory is freed only when bit 0 of n is set.
    /// So n = 1 tears down and frees, while n = 0 only tears down. The pointer is returned in both
    /// cases.
    /// </summary>
    internal static unsafe void* ReleaseStream(JoeStream* b, uint n)
    {
        ReleaseStream(b);
        if ((n & 1u) != 0u)
        {
            delete(b);
        }
        return b;
    }
    /// <summary>
    /// Copies nine int fields (offsets 4 through 36), then a 4096-byte block at offsets 40 to 4135,
    /// then the int fields at 4136 and 4140.
    /// </summary>
    internal static unsafe JoeSocket* CopySocketState(JoeSocket* b, JoeSocket* n)
    {
        (*(int*)((nint)b + 4)) = (*(int*)((nint)n + 4));
        (*(int*)((nint)b + 8)) = (*(int*)((nint)n + 8));
        (*(int*)((nint)b + 12)) = (*(int*)((nint)n + 12));
        (*(int*)((nint)b + 16)) = (*(int*)((nint)n + 16));
        (*(int*)((nint)b + 20)) = (*(int*)((nint)n + 20));
        (*(int*)((nint)b + 24)) = (*(int*)((nint)n + 24));
        (*(int*)((nint)b + 28)) = (*(int*)((nint)n + 28));
        (*(int*)((nint)b + 32)) = (*(int*)((nint)n + 32));
        (*(int*)((nint)b + 36)) = (*(int*)((nint)n + 36));
        SByte* dest = (SByte*)((nint)b + 40);
        // step is the distance from b to n, so dest + step addresses the byte in n at the same
        // offset that dest has in b.
        var step = unchecked((int)((nint)n - (nint)b));
        // 4096 iterations end the byte copy at offset 4135, right before the int copied at 4136.
        var count = 4096u;
        do
        {
            (*dest) = (*(SByte*)(step + (nint)dest));
            dest = dest + 1;
            --count;
        } while (count > 0u);

        (*(int*)((nint)b + 4136)) = (*(int*)((nint)n + 4136));
        (*(int*)((nint)b + 4140)) = (*(int*)((nint)n + 4140));
        return b;
    }
    /// <summary>
    /// Same pattern as ReleaseStream: DestroySocket always runs, and delete runs only when bit 0 of
    /// n is set.
    /// </summary>
    internal static unsafe void* ReleaseSocket(JoeSocket* b, uint n)
    {
        DestroySocket(b);
        if ((n & 1u) != 0u)
        {
            delete(b);
        }
        return b;
    }
    /// <summary>
    /// Copies the three int fields at offsets 4, 8 and 12 from n into b.
    /// </summary>
    internal static unsafe JnException* CopyExceptionState(JnException* b, JnException* n)
    {
        (*(int*)((nint)b + 4)) = (*(int*)((nint)n + 4));
        (*(int*)((nint)b + 8)) = (*(int*)((nint)n + 8));
        (*(int*)((nint)b + 12)) = (*(int*)((nint)n + 12));
        return b;
    }
    /// <summary>
    /// ReleaseError always runs; the object is freed only when bit 0 of n is set.
    /// </summary>
    internal static unsafe void* ReleaseException(JnException* b, uint n)
    {
        ReleaseError(b);
        if ((n & 1u) != 0u)
        {
            delete(b);
        }
        return b;
    }
    /// <summary>
    /// Copies the single int field at offset 4.
    /// </summary>
    internal static unsafe Serializer* CopySerializerState(Serializer* b, Serializer* n)
    {
        (*(int*)((nint)b + 4)) = (*(int*)((nint)n + 4));
        return b;
    }
    /// <summary>
    /// DestroySerializer always runs; delete runs only for odd n.
    /// </summary>
    internal static unsafe void* ReleaseSerializer(Serializer* b, uint n)
    {
        DestroySerializer(b);
        if ((n & 1u) != 0u)
        {
            delete(b);
        }
        return b;
    }
    internal static unsafe int TryLoadBio(bio_st* bp, SByte* str)
    {
        return 0;
    }
    /// <summary>
    /// The key length is read from offset 24, the same field GetAesKeySize uses to pick the AES key
    /// size.
    /// </summary>
    internal static unsafe int GetAlgorithmKeyLength(Algorithm* b)
    {
        return (*(int*)((nint)b + 24));
    }
    internal static unsafe JoeStream* GetAlgorithmStream(Algorithm* b)
    {
        return null;
    }
    internal static unsafe JoeStream* GetAlgorithmOutput(Algorithm* b)
    {
        return null;
    }
    internal static unsafe bool IsAlgorithmFinished(Algorithm* b)
    {
        return false;
    }
    /// <summary>
    /// Frees the buffer whose pointer is held at offset 36, if there is one. It then zeroes that
    /// pointer so a second reset cannot free the buffer again. The field at 44 is set to 65536
    /// rather than cleared, and the position at 56 returns to 0, so GetSymPosition reads 0
    /// afterwards.
    /// </summary>
    internal static unsafe void ResetSymEncryption(SymEncriptionCBC* b)
    {
        var buffer = (uint)(*(int*)((nint)b + 36));
        if (buffer != 0u)
        {
            delete((void*)buffer);
        }
        (*(int*)((nint)b + 52)) = 0;
        (*(int*)((nint)b + 44)) = 65536;
        (*(int*)((nint)b + 48)) = 0;
        (*(int*)((nint)b + 40)) = 0;
        (*(int*)((nint)b + 36)) = 0;
        (*(int*)((nint)b + 56)) = 0;
    }
    /// <summary>
    /// A nonzero byte at offset 21 blocks position changes: both this method and SeekSymPosition
    /// return false and leave the position alone. Otherwise, a position of 100 advanced by len 16
    /// becomes 116.
    /// </summary>
    internal static unsafe bool AdvanceSymPosition(SymEncriptionCBC* b, int len)
    {
        if ((*(Byte*)((nint)b + 21)) != 0u)
        {
            return false;
        }
        (*(int*)((nint)b + 56)) += len;
        return true;
    }
    internal static unsafe uint GetSymPosition(SymEncriptionCBC* b)
    {
        return (uint)(*(int*)((nint)b + 56));
    }
    /// <summary>
    /// pos is stored as an int and read back by GetSymPosition as a uint, so large values
    /// round-trip. For example, 3000000000 is stored as -1294967296 and read back as 3000000000.
    /// </summary>
    internal static unsafe bool SeekSymPosition(SymEncriptionCBC* b, uint pos)
    {
        if ((*(Byte*)((nint)b + 21)) != 0u)
        {
            return false;
        }
        (*(int*)((nint)b + 56)) = (int)pos;
        return true;
    }
    /// <summary>
    /// The byte at offset 21 selects the direction: nonzero passes 1 (encrypt) and zero passes 0
    /// (decrypt). The buffer is processed in place using the three key schedules at offsets 76, 204
    /// and 332 (128 bytes apart) and the IV pointer held at offset 36. The method returns true
    /// whatever the library does.
    /// </summary>
    internal static unsafe bool Encrypt3DesBuffer(Encryption3DES* b, void *buff, uint len)
    {
        Int32 encrypt = ((((*(Byte*)((nint)b + 21))) != 0u) ? 1 : 0);
        DES_ede3_cbc_encrypt((Byte*)buff, (Byte*)buff, (int)len, (DES_ks*)((nint)b + 76), (DES_ks*)((nint)b + 204), (DES_ks*)((nint)b + 332), (*(int*)((nint)b + 36)), encrypt);
        return true;
    }
    /// <summary>
    /// Same in-place CBC pattern as the 3DES method, with a single AES key schedule at offset 76
    /// and the IV pointer at 36; the byte at 21 again selects encrypt or decrypt.
    /// </summary>
    internal static unsafe bool EncryptAesBuffer(EncryptionAES* b, void *buff, uint len)
    {
        Int32 encrypt = ((((*(Byte*)((nint)b + 21))) != 0u) ? 1 : 0);
        AES_cbc_encrypt((Byte*)buff, (Byte*)buff, len, (aes_key_st*)((nint)b + 76), (*(int*)((nint)b + 36)), encrypt);
        return true;
    }
    internal static unsafe uint GetAesKeySize(EncryptionAES* b)
    {
        var algorithm = (*(int*)((nint)b + 24));
        // Algorithm id 419 gives a 16-byte key and 423 gives 24; any other id falls through to 32.
        return ((algorithm == 419) ? 16u : ((algorithm != 423) ? 32u : 24u));
    }
    /// <summary>
    /// The RSA key size is read directly from offset 40.
    /// </summary>
    internal static unsafe uint GetRsaKeySize(EncryptionRSA* b)
    {
        return (uint)(*(int*)((nint)b + 40));
    }
    /// <summary>
    /// port selects where data is stored. Port 100 stores it at offset 12 and clears byte 21; port
    /// 103 stores it at 16 and sets byte 21; port 105 stores it at 28 without touching byte 21. Any
    /// other port returns false. Byte 20 is cleared in every case, including unrecognised ports.
    /// </summary>
    internal static unsafe bool ConfigureDigestSha1(DigestSHA1* b, Int32 port, JoeStream* data, Int32 options)
    {
        var handled = true;
        switch (port)
        {
            case 100:
                (*(int*)((nint)b + 12)) = (int)data;
                (*(SByte*)((nint)b + 21)) = 0;
                break;
            case 103:
                (*(int*)((nint)b + 16)) = (int)data;
                (*(SByte*)((nint)b + 21)) = 1;
                handled = true;
                break;
            case 105:
                (*(int*)((nint)b + 28)) = (int)data;
                handled = true;
                break;
            default:
                handled = false;
                break;
        }
        (*(SByte*)((nint)b + 20)) = 0;
        return handled;

    }
    internal static unsafe int GetAsnTag(ASNObject* b)
    {
        return (*(int*)((nint)b + 12));
    }
    /// <summary>
    /// The constructed flag lives in the byte at offset 32, which InitAsnObject sets to 1 and
    /// ClearAsnFlags sets to 0.
    /// </summary>
    internal static unsafe bool IsAsnConstructed(ASNObject* b)
    {
        return (((*(SByte*)((nint)b + 32)) != 0) ? true : false);
    }
    internal static unsafe int GetAsnClass(ASNObject* b)
    {
        return (*(int*)((nint)b + 28));
    }
    internal static unsafe int GetNoAsnLength(ASNObject* b)
    {
        return -1;
    }
    internal static unsafe int GetNoAsnEndOffset(ASNObject* b)
    {
        return -1;
    }
    internal static unsafe int GetAsnElementCount(ASNObject* b)
    {
        return (*(int*)((nint)b + 44));
    }
    /// <summary>
    /// Returns false only when the constructed byte is set, the int at 16 is nonzero and the int at
    /// 24 is zero; every other combination returns true.
    /// </summary>
    internal static unsafe bool IsAsnPrimitiveValue(ASNObject* b)
    {
        return (((*(SByte*)((nint)b + 32)) != 0) && ((*(int*)((nint)b + 16)) != 0) && ((*(int*)((nint)b + 24)) == 0)) ? false : true;
    }
    /// <summary>
    /// The value pointer at offset 36 is what FreeAsnInteger and FreeAsnObjectId release and what
    /// the integer and object-id getters read.
    /// </summary>
    internal static unsafe void* GetAsnValuePointer(ASNObject* b)
    {
        return (void*)(*(int*)((nint)b + 36));
    }
    /// <summary>
    /// Writes the same two fields, tag and class, that IsAsnTagMatch compares.
    /// </summary>
    internal static unsafe void SetAsnTagAndClass(ASNObject* b, int tag, int klass)
    {
        (*(int*)((nint)b + 12)) = tag;
        (*(int*)((nint)b + 28)) = klass;
    }
    internal static unsafe bool TryMatchAsnValue(ASNObject* b, int val)
    {
        return false;
    }
    internal static unsafe bool TryMatchAsnNid(ASNObject* b, int nid)
    {
        return false;
    }
    internal static unsafe bool TryHandleAsnPort(ASNObject* b, int port, JoeStream* data, int options)
    {
        return false;
    }
    internal static unsafe void DisposeAsnObject(ASNObject* b)
    {
    }
    /// <summary>
    /// Zeroes every int field from offset 12 to 72 and sets the flag bytes at 32 and 52 to 1. A new
    /// object therefore counts as constructed until ClearAsnFlags runs.
    /// </summary>
    internal static unsafe void InitAsnObject(ASNObject* b)
    {
        (*(int*)((nint)b + 12)) = 0;
        (*(int*)((nint)b + 16)) = 0;
        (*(int*)((nint)b + 20)) = 0;
        (*(int*)((nint)b + 24)) = 0;
        (*(int*)((nint)b + 28)) = 0;
        (*(SByte*)((nint)b + 32)) = 1;
        (*(int*)((nint)b + 36)) = 0;
        (*(int*)((nint)b + 44)) = 0;
        (*(int*)((nint)b + 40)) = 0;
        (*(int*)((nint)b + 48)) = 0;
        (*(SByte*)((nint)b + 52)) = 1;
        (*(int*)((nint)b + 68)) = 0;
        (*(int*)((nint)b + 72)) = 0;
        (*(int*)((nint)b + 60)) = 0;
        (*(int*)((nint)b + 56)) = 0;
        (*(int*)((nint)b + 64)) = 0;
    }
    /// <summary>
    /// Loads OpenSSL's error strings and registers its ciphers and digests, so this must run before
    /// crypto calls that look up algorithms by name or format error text.
    /// </summary>
    internal static void InitCryptoLibrary()
    {
        ERR_load_crypto_strings();
        OPENSSL_add_all_algorithms_noconf();
    }
    internal static unsafe ASNObject* CreateAsnObject(int tag)
    {
        ASNObject* result;
        // Subtracting 2 lets tag 2 map to case 0 (integer) and tag 6 to case 4 (object id). Tags
        // 19, 20, 22, 23, 24 and 26 make a string object, and any other tag makes a plain object.
        // Every branch allocates 76 bytes; if the constructor throws, the allocation is deleted
        // and the exception is rethrown.
        switch (tag - 2)
        {
            case 0:
                var integer = (ASNInteger*)@new(76u);
                try
                {
                    if (integer != null)
                    {
                        result = (ASNObject*)ConstructAsnInteger(integer);
                    }
                    else
                    {
                        result = null;
                    }
                }
                catch
                {
                    delete(integer);
                    throw;
                }
                break;
            case 4:
                var objectId = (ASNObjectID*)@new(76u);
                try
                {
                    if (objectId != null)
                    {
                        result = (ASNObject*)ConstructAsnObjectId(objectId);
                    }
                    else
                    {
                        result = null;
                    }
                }
                catch
                {
                    delete(objectId);
                    throw;
                }
                break;
            case 17:
            case 18:
            case 20:
            case 21:
            case 22:
            case 24:
                var text = (ASNString*)@new(76u);
                try
                {
                    if (text != null)
                    {
                        result = (ASNObject*)ConstructAsnString(text);
                    }
                    else
                    {
                        result = null;
                    }
                }
                catch
                {
                    delete(text);
                    throw;
                }
                break;
            default:
                var plain = (ASNObject*)@new(76u);
                try
                {
                    if (plain != null)
                    {
                        result = ConstructAsnObject(plain, 0, 0);
                    }
                    else
                    {
                        result = null;
                    }
                }
                catch
                {
                    delete(plain);
                    throw;
                }
                break;
        }
        (*(int*)((nint)result + 12)) = tag;
        return result;
    }
    internal static unsafe bool IsAsnTagMatch(ASNObject* b, int tag, bool constructed, int klass)
    {
        // All three must match: the tag at 12, the constructed byte compared as 0 or 1, and the
        // class at 28.
        return (tag == (*(int*)((nint)b + 12))) && ((constructed ? 1 : 0) == (((*(SByte*)((nint)b + 32)) != 0) ? 1 : 0)) && (klass == (*(int*)((nint)b + 28)));
    }
    internal static unsafe bool HasAsnMinCount(ASNObject* b, int minCount)
    {
        // Requires tag 16 and an element count at offset 44 of at least minCount. For example, a
        // tag-16 object with 3 elements passes for minCount 2 and fails for minCount 4.
        return ((*(int*)((nint)b + 12)) == 16) && ((*(int*)((nint)b + 44)) >= minCount);
    }
    internal static unsafe uint GetAsnLength(ASNObject* b)
    {
        return (uint)(*(int*)((nint)b + 56));
    }
    /// <summary>
    /// Clears both the byte at 52 and the constructed byte at 32, and always reports success.
    /// </summary>
    internal static unsafe bool ClearAsnFlags(ASNObject* b)
    {
        (*(SByte*)((nint)b + 52)) = 0;
        (*(SByte*)((nint)b + 32)) = 0;
        return true;
    }
    /// <summary>
    /// Frees the OpenSSL ASN.1 string at offset 36, if one is set, before the base teardown runs.
    /// </summary>
    internal static unsafe void FreeAsnInteger(ASNInteger* b)
    {
        var value = (uint)(*(int*)((nint)b + 36));
        if (value != 0u)
        {
            ASN1_STRING_free(value);
        }
        DestroyAsnObject((ASNObject*)b);
    }
    internal static unsafe int GetAsnIntegerValue(ASNInteger* b)
    {
        return ASN1_INTEGER_get((asn1_string_st*)(*(int*)((nint)b + 36)));
    }
    /// <summary>
    /// Frees the OpenSSL ASN.1 object at offset 36, if one is set, then runs the base teardown.
    /// </summary>
    internal static unsafe void FreeAsnObjectId(ASNObjectID* b)
    {
        var value = (uint)(*(int*)((nint)b + 36));
        if (value != 0u)
        {
            ASN1_OBJECT_free(value);
        }
        DestroyAsnObject((ASNObject*)b);
    }
    /// <summary>
    /// OBJ_obj2nid converts the stored OpenSSL object into its numeric identifier.
    /// </summary>
    internal static unsafe int GetAsnObjectNid(ASNObjectID* b)
    {
        return OBJ_obj2nid((asn1_object_st*)(*(int*)((nint)b + 36)));
    }
    /// <summary>
    /// String data is read from offset 24, not from the value pointer at 36 that the other subtypes
    /// use.
    /// </summary>
    internal static unsafe SByte* GetAsnStringData(ASNString* b)
    {
        return (SByte*)(*(int*)((nint)b + 24));
    }
    internal static unsafe bool HasX509Serial(CertX509* b)
    {
        return (*(int*)((nint)b + 4)) != 0;
    }
    /// <summary>
    /// Returns -1 when no certificate is held at offset 4, 0 when OpenSSL gives no serial number,
    /// and otherwise the serial as read by ASN1_INTEGER_get.
    /// </summary>
    internal static unsafe int GetX509SerialValue(CertX509* b)
    {
        var certificate = (uint)(*(int*)((nint)b + 4));
        if (certificate == 0u)
        {
            return -1;
        }
        var serial = X509_get_serialNumber(certificate);
        if (serial == null)
        {
            return 0;
        }
        return ASN1_INTEGER_get(serial);
    }
    internal static unsafe Algorithm* GetKtRecipientAlgorithm(CMSFilter.KTRecipient* b)
    {
        return (Algorithm*)(*(int*)((nint)b + 12));
    }
    /// <summary>
    /// Allocates a 24-byte block and initialises it as a Windows critical section; the caller owns
    /// the returned pointer.
    /// </summary>
    internal static unsafe void* CreateCriticalSection()
    {
        var section = (_RTL_CRITICAL_SECTION*)@new(24u);
        InitializeCriticalSection(section);
        return section;
    }
    /// <summary>
    /// Forwards to ReportLibraryMessage with level code 1; RaiseLibraryWarning uses 4 for the same
    /// arguments.
    /// </summary>
    internal static unsafe void RaiseLibraryError(void* cd, Int32 stat, SByte* func, SByte* buf, SByte* recovery)
    {
        ReportLibraryMessage(1, stat, func, buf, recovery);
    }
    /// <summary>
    /// Each bool is passed as a byte, 1 for true and 0 for false.
    /// </summary>
    internal static unsafe void DefineDicomTransferSyntax(SByte* uid, bool le, bool imp, bool nativePix)
    {
        DcmEncDefineTS(uid, ((byte)((le ? 1 : 0))), ((byte)((imp ? 1 : 0))), ((byte)((nativePix ? 1 : 0))));
    }
    /// <summary>
    /// A null b yields null instead of being dereferenced.
    /// </summary>
    internal static unsafe void* GetEncBaseData(DcmEncBase* b)
    {
        return (b == null) ? null : (void*)(*(int*)((nint)b + 12));
    }
    /// <summary>
    /// Puts the decoder back to having no current element: tag 0, type 25, length 0 and no loaded
    /// value. It also clears the stored length at 52, the field at 60 and the byte at 45.
    /// </summary>
    internal static unsafe void ResetDcmDecoder(DcmDecoder* b)
    {
        (*(int*)((nint)b + 60)) = 0;
        (*(int*)((nint)b + 52)) = 0;
        (*(int*)((nint)b + 28)) = 0;
        (*(int*)((nint)b + 32)) = 25;
        (*(int*)((nint)b + 36)) = 0;
        (*(int*)((nint)b + 40)) = 0;
        (*(SByte*)((nint)b + 45)) = 0;
    }
    /// <summary>
    /// Clears the loaded value and the length, then asks DcmEncGetNextElement, using the handle at
    /// offset 12, for the element after the current tag. The new tag, type and length are written
    /// straight into the decoder fields.
    /// </summary>
    internal static unsafe Int32 GetNextDcmElement(DcmDecoder* b)
    {
        (*(int*)((nint)b + 40)) = 0;
        var length = (uint*)((nint)b + 36);
        (*length) = 0;
        var tag = (uint*)((nint)b + 28);
        var previousTag = (*tag);
        // Once the substitute entry has been returned and the byte at 16 is set, the next call
        // ends iteration with tag 0 instead of asking the library.
        if (previousTag == 2145386512u && (*(Byte*)((nint)b + 16)) != 0u)
        {
            (*tag) = 0;
            (*length) = 0;
            return 0;
        }
        var type = (int*)((nint)b + 32);
        CheckDcmStatus((DcmEncBase*)b, DcmEncGetNextElement((*(int*)((nint)b + 12)), previousTag, tag, type, length));
        // When the library reports the end (tag 0), the byte at 16 is set and a length is stored
        // at 52, one extra entry is produced from the stored fields. For example, a stored length
        // of 5000 yields tag 2145386512 with length 5000 and the type stored at 48.
        if ((*tag) == 0u && (*(Byte*)((nint)b + 16)) != 0u)
        {
            var pixelLength = unchecked((uint)(*(int*)((nint)b + 52)));
            if (pixelLength > 0u)
            {
                (*tag) = 2145386512;
                (*length) = pixelLength;
                (*type) = (*(int*)((nint)b + 48));
            }
        }
        // Tag 2633734 is loaded, if not already loaded, and handed to ProcessDcmElement as soon as
        // it is reached; GetDcmElement and FinishDcmElement do the same.
        if ((*tag) == 2633734u)
        {
            if ((*(int*)((nint)b + 40)) == 0)
            {
                LoadDcmElementValue(b);
            }
            ProcessDcmElement(b);
        }
        return (int)(*tag);
    }
    /// <summary>
    /// Works only when there is a current tag and its type is 18. The item slot at offset 40 is
    /// both the cursor passed in and where the next item is written. A nonzero item is wrapped in a
    /// new 64-byte decoder that the caller owns; null means there are no more items or the element
    /// is not of that type.
    /// </summary>
    internal static unsafe DcmDecoder* GetNextDcmItem(DcmDecoder* b)
    {
        var tag = (*(int*)((nint)b + 28));
        if (tag != 0 && (*(int*)((nint)b + 32)) == 18)
        {
            var item = (void**)((nint)b + 40);
            CheckDcmStatus((DcmEncBase*)b, DcmEncGetNextItem((*(int*)((nint)b + 12)), unchecked((uint)tag), (*(int*)item), item, 0));
            if ((*(int*)item) != 0)
            {
                DcmDecoder* decoder = (DcmDecoder*)@new(64u);
                try
                {
                    if (decoder != null)
                    {
                        return ConstructDcmDecoder(decoder, (*(int*)item));
                    }
                    else
                    {
                        return null;
                    }
                }
                catch
                {
                    delete(decoder);
                    throw;
                }
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// With the byte at 16 set and the substitute tag requested, the entry is filled from the
    /// stored fields without calling the library. Otherwise the type is preset to 25 and the
    /// library is queried. A nonzero status from DcmEncGetElement is treated as "not present": the
    /// tag is reset to 0 and 0 is returned, instead of the status going to CheckDcmStatus.
    /// </summary>
    internal static unsafe Int32 GetDcmElement(DcmDecoder* b, Int32 tag)
    {
        if ((*(Byte*)((nint)b + 16)) != 0u && tag == 2145386512)
        {
            (*(int*)((nint)b + 28)) = 2145386512;
            (*(int*)((nint)b + 36)) = (*(int*)((nint)b + 52));
            (*(int*)((nint)b + 32)) = (*(int*)((nint)b + 48));
            return 2145386512;
        }
        var value = (int*)((nint)b + 40);
        (*value) = 0;
        var length = (uint*)((nint)b + 36);
        (*length) = 0;
        (*(int*)((nint)b + 28)) = tag;
        var type = (int*)((nint)b + 32);
        (*type) = 25;
        if (tag != 0 && DcmEncGetElement((*(int*)((nint)b + 12)), (uint)tag, type, length, (void*)value) != 0)
        {
            (*(int*)((nint)b + 28)) = 0;
        }
        if ((*(int*)((nint)b + 28)) == 2633734)
        {
            if ((*value) == 0)
            {
                LoadDcmElementValue(b);
            }
            ProcessDcmElement(b);
        }
        return (*(int*)((nint)b + 28));
    }
    /// <summary>
    /// Applies the same load-then-process step for tag 2633734 to whatever element is current.
    /// </summary>
    internal static unsafe void FinishDcmElement(DcmDecoder* b)
    {
        if ((*(int*)((nint)b + 28)) == 2633734)
        {
            if ((*(int*)((nint)b + 40)) == 0)
            {
                LoadDcmElementValue(b);
            }
            ProcessDcmElement(b);
        }
    }
    /// <summary>
    /// Returns the cached value at offset 40 if one is already loaded. Type 18 instead fetches the
    /// next item decoder. Otherwise the library writes the value into offset 40 and the length into
    /// 36. Null is returned when there is no tag, the type is 25, or the entry is the substitute
    /// one.
    /// </summary>
    internal static unsafe void* LoadDcmElementValue(DcmDecoder* b)
    {
        var tag = (*(int*)((nint)b + 28));
        if (tag != 0)
        {
            var type = (int*)((nint)b + 32);
            var typeValue = (*type);
            if (typeValue != 25 && ((*(Byte*)((nint)b + 16)) == 0u || tag != 2145386512))
            {
                var value = (int*)((nint)b + 40);
                if ((*value) != 0)
                {
                    return (void*)(*value);
                }
                if (typeValue == 18)
                {
                    return GetNextDcmItem(b);
                }
                CheckDcmStatus((DcmEncBase*)b, DcmEncGetElement((*(int*)((nint)b + 12)), unchecked((uint)tag), type, ((uint*)((nint)b + 36)), (void*)value));
                return (void*)(*value);
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Clears *include_elem only for tag 2145386512 with activity 2; in every other case the flag
    /// is left as the caller set it.
    /// </summary>
    internal static unsafe void ApplyDcmIncludeFlag(void* data, uint tag, Int32 activity, Byte* include_elem)
    {
        if (tag == 2145386512u && activity == 2)
        {
            (*(SByte*)include_elem) = 0;
        }
    }
    internal static unsafe uint GetDcmDecoderLength(DcmDecoder* b)
    {
        return (uint)(*(int*)((nint)b + 36));
    }
    /// <summary>
    /// Passes the bytes to WriteDebugData with code 128 and reports all len bytes as written.
    /// </summary>
    internal static unsafe uint WriteBufferPart(void* cd, void* buf, uint len)
    {
        WriteDebugData(128, buf, len);
        return len;
    }
    internal static unsafe void RaiseLibraryWarning(void* cd, Int32 stat, SByte* func, SByte* buf, SByte* recovery)
    {
        ReportLibraryMessage(4, stat, func, buf, recovery);
    }
    internal static unsafe bool TryHandleDicomMedia(DcmP10MediaStream* b, int port, JoeStream* data, int options)
    {
        return false;
    }
    internal static unsafe ushort* wcsrchr(ushort* _Str, ushort _Ch)
    {
        return CopyChars(_Str, _Ch);
    }
    /// <summary>
    /// The message text is the ErrorText held at offset 12 of the error object;
    /// GetRuntimeErrorMessage reads the same offset.
    /// </summary>
    internal static unsafe SByte* GetLogicErrorMessage(std.logic_error* b)
    {
        return StringData((ErrorText*)((nint)b + 12));
    }
    internal static unsafe SByte* GetRuntimeErrorMessage(std.runtime_error* b)
    {
        return StringData((ErrorText*)((nint)b + 12));
    }
    internal static unsafe Int32 GetDcmDecoderState(DcmDecoder* b)
    {
        return (*(int*)((nint)b + 32));
    }
    internal static unsafe Int32 GetDcmDecoderTag(DcmDecoder* b)
    {
        return (*(int*)((nint)b + 28));
    }
    /// <summary>
    /// Stores an ANSI copy of the string at offset 0 and its byte length at offset 4. The length is
    /// found by scanning to the terminating zero, so "abc" gives 3. A null pointer gives length 0.
    /// The copy must be released with FreeNativeString.
    /// </summary>
    internal static unsafe lornevia.data.dicom.StringMarshal* MarshalStringToNative(lornevia.data.dicom.StringMarshal* b, string managed)
    {
        var text = Marshal.StringToHGlobalAnsi(managed).ToPointer();
        (*(int*)b) = (int)text;
        if (text == null)
        {
            (*(int*)((nint)b + 4)) = 0;
        }
        else
        {
            var start = (SByte*)text;
            var end = start;
            if ((*end) != 0)
            {
                do
                {
                    end += 1;
                }
                while ((*end) != 0);
            }
            (*(int*)((nint)b + 4)) = unchecked((int)((nint)end - (nint)start));
        }
        return b;
    }
    internal static unsafe void FreeNativeString(lornevia.data.dicom.StringMarshal* b)
    {
        nint n = new System.IntPtr(*(int*)b);
        Marshal.FreeHGlobal(n);
    }
    internal static unsafe Int32 GetNativeStringLength(lornevia.data.dicom.StringMarshal* b)
    {
        return (*(int*)((nint)b + 4));
    }
    internal static unsafe SByte* GetNativeStringPointer(lornevia.data.dicom.StringMarshal* b)
    {
        return (SByte*)(*(int*)b);
    }
    /// <summary>
    /// Every array marshal keeps its element count at offset 0 and its buffer pointer at offset 4.
    /// </summary>
    internal static unsafe uint GetArrayMarshalLength(lornevia.data.dicom.BaseArrayMarshal* b)
    {
        return (uint)(*(int*)((nint)b));
    }
    /// <summary>
    /// Frees the buffer pointer at offset 4; the count at offset 0 is left as it was.
    /// </summary>
    internal static unsafe void FreeIntArray(lornevia.data.dicom.IntArrayMarshal* b)
    {
        delete((void*)(*(int*)((nint)b + 4)));
    }
    internal static unsafe Int32* GetIntArrayPointer(lornevia.data.dicom.IntArrayMarshal* b)
    {
        return (Int32*)(*(int*)((nint)b + 4));
    }
    /// <summary>
    /// A null array gives count 0 and a null buffer. Otherwise the buffer holds Length × 4 bytes,
    /// so 10 floats take 40 bytes. The buffer must be released with FreeFloatArray.
    /// </summary>
    internal static unsafe lornevia.data.dicom.FloatArrayMarshal* MarshalFloatArray(lornevia.data.dicom.FloatArrayMarshal* b, float[] managed)
    {
        if (managed == null)
        {
            (*(int*)((nint)b)) = 0;
            (*(int*)((nint)b + 4)) = 0;
            return b;
        }
        var length = managed.Length;
        (*(int*)((nint)b)) = length;
        var count = unchecked((uint)length);
        // Counts above 1073741823 would overflow when shifted left by 2, so the byte size is
        // clamped to uint.MaxValue instead of wrapping to a small number.
        var size = (count > 1073741823u) ? uint.MaxValue : (count << 2);
        var buffer = @new(size);
        (*(int*)((nint)b + 4)) = (int)buffer;
        // An empty array still allocates a buffer, but the copy is skipped.
        if (unchecked((uint)(*(int*)((nint)b))) > 0u)
        {
            nint ip = new System.IntPtr(buffer);
            Marshal.Copy(managed, 0, ip, (*(int*)((nint)b)));
        }
        return b;
    }
    internal static unsafe void FreeFloatArray(lornevia.data.dicom.FloatArrayMarshal* b)
    {
        delete((void*)(*(int*)((nint)b + 4)));
    }
    internal static unsafe SByte* GetFloatArrayPointer(lornevia.data.dicom.FloatArrayMarshal* b)
    {
        return (SByte*)(*(int*)((nint)b + 4));
    }
    internal static unsafe lornevia.data.dicom.DoubleArrayMarshal* MarshalDoubleArray(lornevia.data.dicom.DoubleArrayMarshal* b, double[] managed)
    {
        if (managed == null)
        {
            (*(int*)((nint)b)) = 0;
            (*(int*)((nint)b + 4)) = 0;
            return b;
        }
        var length = managed.Length;
        (*(int*)((nint)b)) = length;
        var count = unchecked((uint)length);
        // Same clamp for 8-byte elements: counts above 536870911 would overflow, and 3 doubles
        // take 24 bytes.
        var size = (count > 536870911u) ? uint.MaxValue : (count << 3);
        var buffer = @new(size);
        (*(int*)((nint)b + 4)) = (int)buffer;
        if (unchecked((uint)(*(int*)((nint)b))) > 0u)
        {
            nint ip = new System.IntPtr(buffer);
            Marshal.Copy(managed, 0, ip, (*(int*)((nint)b)));
        }
        return b;
    }
    internal static unsafe void FreeDoubleArray(lornevia.data.dicom.DoubleArrayMarshal* b)
    {
        delete((void*)(*(int*)((nint)b + 4)));
    }
    internal static unsafe SByte* GetDoubleArrayPointer(lornevia.data.dicom.DoubleArrayMarshal* b)
    {
        return (SByte*)(*(int*)((nint)b + 4));
    }
    internal static unsafe void FreeShortArray(lornevia.data.dicom.ShortArrayMarshal* b)
    {
        delete((void*)(*(int*)((nint)b + 4)));
    }
    internal static unsafe SByte* GetShortArrayPointer(lornevia.data.dicom.ShortArrayMarshal* b)
    {
        return (SByte*)(*(int*)((nint)b + 4));
    }
    internal static unsafe void FreeByteArray(lornevia.data.dicom.ByteArrayMarshal* b)
    {
        delete((void*)(*(int*)((nint)b + 4)));
    }
    internal static unsafe SByte* GetByteArrayPointer(lornevia.data.dicom.ByteArrayMarshal* b)
    {
        return (SByte*)(*(int*)((nint)b + 4));
    }
    internal static unsafe uint GetBulkReaderLength(lornevia.data.dicom.BulkReader* b)
    {
        return (uint)(*(int*)((nint)b + 4));
    }
    /// <summary>
    /// Records the new length at offset 24 and discards any buffer at offset 20. Zeroing that
    /// pointer stops ReleaseBulkReader from freeing the same buffer again.
    /// </summary>
    internal static unsafe void SetBulkLength(lornevia.data.dicom.BulkReader* b, int len)
    {
        (*(int*)((nint)b + 24)) = len;
        var buffer = unchecked((uint)(*(int*)((nint)b + 20)));
        if (buffer != 0u)
        {
            delete((void*)buffer);
            (*(int*)((nint)b + 20)) = 0;
        }
    }
    internal static unsafe void ReleaseBulkReader(lornevia.data.dicom.BulkReader* b)
    {
        // The handle at offset 12 refers to the mapping object. Its address is released only while
        // that object is alive and the mapped length at offset 8 is nonzero, and the length is
        // then zeroed so this step happens once.
        var mapping = (GCHandle)new System.IntPtr(*(int*)((nint)b + 12));
        if (mapping.Target != null && unchecked((uint)(*(int*)((nint)b + 8))) > 0u)
        {
            var mappingHandle = (GCHandle)new System.IntPtr(*(int*)((nint)b + 12));
            ((lornevia.data.BulkMapping)mappingHandle.Target).releaseAddress();
            (*(int*)((nint)b + 8)) = 0;
        }
        var buffer = unchecked((uint)(*(int*)((nint)b + 20)));
        if (buffer != 0u)
        {
            delete((void*)buffer);
            (*(int*)((nint)b + 20)) = 0;
        }
        // Clears the targets of both handles at offsets 12 and 16 so the managed objects are no
        // longer referenced from here; the handles themselves stay allocated.
        var sourceHandle = (GCHandle)new System.IntPtr(*(int*)((nint)b + 12));
        sourceHandle.Target = null;
        var ownerHandle = (GCHandle)new System.IntPtr(*(int*)((nint)b + 16));
        ownerHandle.Target = null;
    }
    /// <summary>
    /// Each Notify method turns the handle stored at offset 4 back into a GCHandle and forwards the
    /// event to its DcmMsgHandler target.
    /// </summary>
    internal static unsafe void NotifyPrimitiveIn(lornevia.data.dicom.MsgJSNotification* b, Int32 primitive)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        ((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onPrimitiveIn(primitive);
    }
    /// <summary>
    /// port is read as a null-terminated byte string by the string(sbyte*) constructor.
    /// </summary>
    internal static unsafe void NotifyListen(lornevia.data.dicom.MsgJSNotification* b, SByte* port)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        ((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onListen(new string(port));
    }
    internal static unsafe void NotifyAccept(lornevia.data.dicom.MsgJSNotification* b, void* newPeer)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        ((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onAccept(new System.IntPtr(newPeer));
    }
    /// <summary>
    /// The address text is converted with Marshal.PtrToStringAnsi before it reaches the handler.
    /// </summary>
    internal static unsafe void NotifyConnectRequest(lornevia.data.dicom.MsgJSNotification* b, SByte* address)
    {
        nint ip = new System.IntPtr(address);
        nint ipc = new System.IntPtr(*(int*)((nint)b + 4));

        var handler = (GCHandle)ipc;
        ((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onConnectRequest(Marshal.PtrToStringAnsi(ip));
    }
    /// <summary>
    /// The handler's return value becomes the byte count reported to the native caller; NotifyWrite
    /// does the same for writes.
    /// </summary>
    internal static unsafe uint NotifyRead(lornevia.data.dicom.MsgJSNotification* b, void* buff, uint len)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        return (uint)((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onRead(new System.IntPtr(buff), len);
    }
    internal static unsafe uint NotifyWrite(lornevia.data.dicom.MsgJSNotification* b, void* buff, uint len)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        return (uint)((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onWrite(new System.IntPtr(buff), len);
    }
    internal static unsafe void NotifyClose(lornevia.data.dicom.MsgJSNotification* b)
    {
        nint ip = new System.IntPtr(*(int*)((nint)b + 4));
        var handler = (GCHandle)ip;
        ((lornevia.data.dicom.DcmDicomTk.DcmMsgHandler)handler.Target).onClose();
    }
}

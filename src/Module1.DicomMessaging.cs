/*
 * Bridges native DICOM messaging, stream, HTTP, socket and file structures to managed code by
 * reading and writing raw fields at fixed byte offsets in structs passed by pointer. Managed
 * handlers, bulk mappings and bulk streams are reached through GCHandle values kept as 32-bit
 * integers in a holder's first word: Alloc creates a handle to null, Set points it at an object,
 * Get casts the target back, and Free releases it. Message calls pass the native id at offset 8 of
 * a DicomMsg and check each status with CheckMsgResult.
 */
using System;
using System.Runtime.InteropServices;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.dicom.DcmDicomTk;

internal unsafe partial class Module1
{
    /// <summary>
    /// Decodes the GCHandle stored as a 32-bit integer at offset 4 of the notification and forwards
    /// the timer request to its DcmMsgHandler; a handle whose target is null or of another type
    /// makes the call fail with an exception.
    /// </summary>
    internal static unsafe void TriggerStartTimer(MsgJSNotification* b, int seconds)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)((byte*)b + 4));
        DcmMsgHandler dcmMsgHandler = (DcmMsgHandler)gCHandle.Target;
        dcmMsgHandler.onStartTimer(seconds);
    }

    /// <summary>
    /// Same lookup through offset 4 as TriggerStartTimer, then asks the handler to stop its timer.
    /// </summary>
    internal static unsafe void TriggerStopTimer(MsgJSNotification* b)
    {
        GCHandle gCHandle = (GCHandle)new IntPtr(*(int*)((byte*)b + 4));
        ((DcmMsgHandler)gCHandle.Target).onStopTimer();
    }

    /// <summary>
    /// Must run before SetBulkMappingTarget or GetBulkMappingTarget on the same holder, because
    /// both convert whatever integer sits in the holder's first word into a GCHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe HandleHolder* AllocHandleHolder(HandleHolder* b)
    {
        // Allocating a handle around null reserves the slot now, so later Set calls only change
        // Target and the stored value stays the same.
        IntPtr zero = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)b = (int)zero.ToPointer();
        return b;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandleHolder(HandleHolder* b)
    {
        // After freeing, the word is zeroed; converting that zero back into a GCHandle throws, so
        // each holder is freed exactly once and only after it was allocated.
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)((void*)b) = 0;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe HandleHolder* SetBulkMappingTarget(HandleHolder* b, lornevia.data.BulkMapping t)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        // Replacing Target leaves the handle value in the holder unchanged, so only the referenced
        // object changes.
        gCHandle.Target = t;
        return b;
    }

    /// <summary>
    /// Returns null when no target has been set since allocation, because the handle was created
    /// around null.
    /// </summary>
    internal static unsafe lornevia.data.BulkMapping GetBulkMappingTarget(HandleHolder* b)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        return (lornevia.data.BulkMapping)gCHandle.Target;
    }

    /// <summary>
    /// Decodes the holder exactly as GetBulkMappingTarget does and casts the target to BulkMapping.
    /// </summary>
    internal static unsafe lornevia.data.BulkMapping GetBulkMappingFromHandle(HandleHolder* b)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        return (lornevia.data.BulkMapping)gCHandle.Target;
    }

    /// <summary>
    /// Stream holders follow the same Alloc, Set, Get, Free sequence as the BulkMapping holders,
    /// with BulkStream targets.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe StreamHandleHolder* AllocStreamHandleHolder(StreamHandleHolder* b)
    {
        IntPtr zero = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)b = (int)zero.ToPointer();
        return b;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeStreamHandleHolder(StreamHandleHolder* b)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)((void*)b) = 0;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe StreamHandleHolder* SetBulkStreamTarget(StreamHandleHolder* b, lornevia.data.BulkStream t)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return b;
    }

    internal static unsafe lornevia.data.BulkStream GetBulkStreamTarget(StreamHandleHolder* b)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        return (lornevia.data.BulkStream)gCHandle.Target;
    }

    /// <summary>
    /// Message holders use the same life cycle; their target is a DcmMsgHandler, the type the timer
    /// triggers cast to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe MsgHandleHolder* AllocMsgHandleHolder(MsgHandleHolder* b)
    {
        IntPtr zero = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)b = (int)zero.ToPointer();
        return b;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeMsgHandleHolder(MsgHandleHolder* b)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Free();
        *(int*)((void*)b) = 0;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe MsgHandleHolder* SetMsgHandlerTarget(MsgHandleHolder* b, DcmMsgHandler t)
    {
        IntPtr intPtr = new IntPtr(*(int*)((void*)b));
        GCHandle gCHandle = (GCHandle)intPtr;
        gCHandle.Target = t;
        return b;
    }
    /**
     * Generic callback, called by framework for network events.
     *	@param cd - callback context, used to return pointer to object associated with client
     *	@param stat - status code for new state
     *	@param func - name of function/method causing error
     *	@param buf - human-readable error message
     *	@param recovery - suggested action for fixing problem
     */
    internal static unsafe void SetMessageCallback(void* cd, int stat, sbyte* func, sbyte* buf, sbyte* recovery)
    {
        // Forwards the error details to ReportStatus with a fixed first argument of 2; the context
        // cd is not used.
        ReportStatus(2, stat, func, buf, recovery);
    }

    internal static void SetMaxLength(uint len)
    {
        // Library-wide settings go through CheckResult, not CheckMsgResult, since no message is
        // involved.
        CheckResult(DcmMsgSetMaxLength(len));
    }

    internal static unsafe JoeStream* GetStreamPointer()
    {
        // Reinterprets DefaultStream as a JoeStream pointer without any check.
        return ((JoeStream*)DefaultStream);
    }

    internal static unsafe void SetImplementation(sbyte* uid, sbyte* ver)
    {
        CheckResult(DcmMsgSetImplementation(uid, ver));
    }

    internal static void SetArTimeout(int seconds)
    {
        CheckResult(DcmMsgSetARTimeout(seconds));
    }

    /// <summary>
    /// Ignores every port event and its arguments.
    /// </summary>
    internal static unsafe void EmptyPortHandler(void* cd, void* msg, sbyte* port)
    {
    }

    /// <summary>
    /// Stores the exception pointer as a 32-bit integer at offset 16 of the message.
    /// </summary>
    internal unsafe static void SetException(DicomMsg* b, JnException* ex)
    {
        *(int*)((IntPtr)b + 16) = (int)ex;
    }

    internal unsafe static void SendAssocPrimitive(DicomMsg* b, int primitive)
    {
        // When the flag byte at offset 21 is zero, InitializeAssociation runs before the primitive
        // is sent.
        if (*(byte*)((IntPtr)b + 21) == 0)
        {
            InitializeAssociation(b);
        }
        CheckMsgResult(b, DcmMsgSendAssocPrimitive(*(int*)((IntPtr)b + 8), primitive));
    }

    /// <summary>
    /// Unlike SendAssocPrimitive, this does not test offset 21 or initialize the association first.
    /// </summary>
    internal unsafe static void SetMessagePrimitive(DicomMsg* b, int primitive)
    {
        CheckMsgResult(b, DcmMsgSetMessagePrimitive(*(int*)((IntPtr)b + 8), primitive));
    }

    internal unsafe static void SetCalledAndRemoteAddress(DicomMsg* b, sbyte* aeTitle, sbyte* presAddr)
    {
        // Two separate native calls, each checked on its own, with the called title set before the
        // remote address.
        CheckMsgResult(b, DcmMsgSetCalledAETitle(*(int*)((IntPtr)b + 8), aeTitle));
        CheckMsgResult(b, DcmMsgSetRemotePresAddr(*(int*)((IntPtr)b + 8), presAddr));
    }

    internal unsafe static void SetTransferSyntax(DicomMsg* b, sbyte* ts)
    {
        CheckMsgResult(b, DcmMsgSetTransferSyntax(*(int*)((IntPtr)b + 8), ts));
    }

    internal unsafe static void AddPresentationContext(DicomMsg* b, sbyte* abstractSyntax)
    {
        CheckMsgResult(b, DcmMsgAddPresCtx(*(int*)((IntPtr)b + 8), abstractSyntax));
    }

    internal unsafe static void HandleTransportEvent(DicomMsg* b, int @event)
    {
        // Non-negative values are passed on as transport events without checking the result; any
        // negative value, for example -1, is treated as timer expiry and its status is checked.
        if (@event >= 0)
        {
            DcmMsgTransportEvent(*(int*)((IntPtr)b + 8), @event);
        }
        else
        {
            CheckMsgResult(b, DcmMsgTimerExpiry(*(int*)((IntPtr)b + 8)));
        }
    }

    /// <summary>
    /// The native call writes the transfer syntax string pointer through transferSyntax.
    /// </summary>
    internal unsafe static void GetTransferSyntax(DicomMsg* b, sbyte** transferSyntax)
    {
        CheckMsgResult(b, DcmMsgGetTransferSyntax(*(int*)((IntPtr)b + 8), transferSyntax));
    }

    internal unsafe static void AcceptOrRejectPresContext(DicomMsg* b, int result, sbyte* ts)
    {
        // A result of 0 accepts the context with syntax ts; any other value, such as 3, rejects it
        // with that value passed as the reason and ts ignored.
        if (result == 0)
        {
            CheckMsgResult(b, DcmMsgAcceptPresCtx(*(int*)((IntPtr)b + 8), ts));
        }
        else
        {
            CheckMsgResult(b, DcmMsgRejectPresCtx(*(int*)((IntPtr)b + 8), result));
        }
    }

    internal unsafe static void SetResponseInfo(DicomMsg* b, short status, [MarshalAs(UnmanagedType.U1)] bool hasData)
    {
        // status is reinterpreted as unsigned, so a short of -1 reaches the native call as 65535;
        // hasData becomes 1 or 0.
        CheckMsgResult(b, DcmMsgSetRspInfo(*(int*)((IntPtr)b + 8), (ushort)status, (byte)(hasData ? 1 : 0)));
    }

    internal unsafe static void SetCommandElement(DicomMsg* b, int element, void* value)
    {
        CheckMsgResult(b, DcmMsgSetCmdElement(*(int*)((IntPtr)b + 8), element, value));
    }

    internal unsafe static void SetRequestInfo(DicomMsg* b, sbyte* @as, sbyte* ts, [MarshalAs(UnmanagedType.U1)] bool dataset)
    {
        // The dataset flag is narrowed to a byte of 1 or 0.
        CheckMsgResult(b, DcmMsgSetReqInfo(*(int*)((IntPtr)b + 8), @as, ts, (byte)(dataset ? 1 : 0)));
    }

    internal unsafe static void SetMoveInfo(DicomMsg* b, int remaining, int completed, int failed, int warning)
    {
        // Each counter is narrowed to 16 bits, so a count of 70000 would arrive as 4464.
        CheckMsgResult(b, DcmMsgSetMoveInfo(*(int*)((IntPtr)b + 8), (ushort)remaining, (ushort)completed, (ushort)failed, (ushort)warning));
    }

    internal unsafe static void GetAETitles(DicomMsg* b, sbyte** calling, sbyte** called)
    {
        // Both pointers are filled by native calls; the called title is requested only after the
        // calling title's result has been checked.
        CheckMsgResult(b, DcmMsgGetCallingAETitle(*(int*)((IntPtr)b + 8), calling));
        CheckMsgResult(b, DcmMsgGetCalledAETitle(*(int*)((IntPtr)b + 8), called));
    }

    internal unsafe static void SetAssocReject(DicomMsg* b, int result, int reason)
    {
        CheckMsgResult(b, DcmMsgSetAssocReject(*(int*)((IntPtr)b + 8), result, reason));
    }

    internal unsafe static void ProposeRoleReversal(DicomMsg* b, sbyte* abstractSyntax)
    {
        CheckMsgResult(b, DcmMsgProposeRoleReversal(*(int*)((IntPtr)b + 8), abstractSyntax));
    }

    internal unsafe static void AcceptRoleReversal(DicomMsg* b, sbyte* abstractSyntax)
    {
        CheckMsgResult(b, DcmMsgAcceptRoleReversal(*(int*)((IntPtr)b + 8), abstractSyntax));
    }

    internal unsafe static void SetAttributeList(DicomMsg* b, int element, int count, int* value)
    {
        // The int array is reinterpreted as uint values in place, and count tells the native call
        // how many entries value holds.
        CheckMsgResult(b, DcmMsgSetAttrList(*(int*)((IntPtr)b + 8), element, count, (uint*)value));
    }

    internal unsafe static void ReleaseStream(DicomMsg.MsgStream* b)
    {
        // Reinterprets the message stream as a JoeStream and hands it to the general ReleaseStream
        // overload.
        ReleaseStream((JoeStream*)b);
    }

    /// <summary>
    /// Returns 0 once the byte at offset 20 is set. With a zero source at offset 16 it reports len
    /// as read without touching buff, e.g. len 512 returns 512; otherwise ReadFromSource reads and
    /// receives offset 20 as a bool pointer it can set.
    /// </summary>
    internal unsafe static uint ReadStream(DicomMsg.MsgStream* b, void* buff, uint len)
    {
        uint num;
        DicomMsg.MsgStream* dataRead;
        if (*(byte*)(dataRead = (DicomMsg.MsgStream*)((byte*)b + 20)) != 0)
        {
            return 0u;
        }

        num = (uint)(*(int*)((byte*)b + 16));
        if (num == 0)
        {
            return len;
        }

        return (uint)ReadFromSource(num, (int)len, buff, (bool*)dataRead);
    }

    internal unsafe static bool TryStreamSkip(DicomMsg.MsgStream* b, int len)
    {
        return false;
    }

    internal unsafe static uint GetStreamPosition(DicomMsg.MsgStream* b)
    {
        return 0u;
    }

    internal unsafe static bool TrySeekStream(DicomMsg.MsgStream* b, uint pos)
    {
        return false;
    }

    internal unsafe static bool TryAttachStream(DicomMsg.MsgStream* b, int port, JoeStream* data, int options)
    {
        return false;
    }

    /// <summary>
    /// Clears the source at offset 16, so later ReadStream calls return len without reading.
    /// </summary>
    internal unsafe static void ResetStreamPosition(DicomMsg.MsgStream* b)
    {
        *(int*)((byte*)b + 16) = 0;
    }

    /// <summary>
    /// Port 0 stores src at offset 12 and port 1 at offset 16, and the byte at offset 21 records
    /// which was set last; other ports return false and change nothing.
    /// </summary>
    internal unsafe static bool SetDigestSource(DigestFilter* b, int port, JoeStream* src, int options)
    {
        if (port == 0)
        {
            *(int*)((byte*)b + 12) = (int)src;
            *(sbyte*)((byte*)b + 21) = 0;
        }
        else if (port == 1)
        {
            *(int*)((byte*)b + 16) = (int)src;
            *(sbyte*)((byte*)b + 21) = 1;
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only port 0 is accepted, storing src at offset 12; every other port returns false without
    /// writing.
    /// </summary>
    internal unsafe static bool SetSignSource(SignFilter* b, int port, JoeStream* src, int options)
    {
        bool result = false;
        if (port == 0)
        {
            *(int*)((byte*)b + 12) = (int)src;
            result = true;
        }

        return result;
    }

    internal unsafe static uint FormatMessage(
        uint dwFlags, void* lpSource,
        uint dwMessageId, uint dwLanguageId,
        ushort* lpBuffer, uint nSize,
        sbyte** Arguments)
    {
        // Passes every argument straight to FormatMessageW and returns its result.
        return FormatMessageW(dwFlags, lpSource, dwMessageId, dwLanguageId, lpBuffer, nSize, Arguments);
    }

    internal unsafe static int GetResponseCode(HttpFile* b)
    {
        // The response code is the 32-bit value at offset 80.
        return *(int*)((byte*)b + 80);
    }

    internal unsafe static bool HasPendingRequest(HttpFile* b)
    {
        int result;
        // True when the value at offset 52 is nonzero.
        if (*(int*)((byte*)b + 52) == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }

        return (byte)result != 0;
    }

    /// <summary>
    /// The component's first word holds its wide-character buffer pointer.
    /// </summary>
    internal unsafe static ushort* GetUrlComponentBuffer(HttpFile.UrlComponent* b)
    {
        return (ushort*)*(int*)b;
    }

    internal unsafe static ushort* GetUrlComponentPointer(HttpFile.UrlComponent* b)
    {
        return (ushort*)*(int*)b;
    }

    /// <summary>
    /// DataWindow layout: capacity at offset 0, length at 4, buffer pointer at 8, and another word
    /// at 12.
    /// </summary>
    internal unsafe static int GetWindowCapacity(HttpFile.DataWindow* b)
    {
        return *(int*)b;
    }

    internal unsafe static void* GetWindowBuffer(HttpFile.DataWindow* b)
    {
        return (void*)*(int*)((byte*)b + 8);
    }

    internal unsafe static int GetWindowLength(HttpFile.DataWindow* b)
    {
        return *(int*)((byte*)b + 4);
    }

    internal unsafe static void EnsureCriticalSection()
    {
        // Allocates and initializes the shared critical section only while SharedCriticalSection
        // is null, so later calls reuse it; FreeCriticalSection releases such an object.
        if (SharedCriticalSection == null)
        {
            _RTL_CRITICAL_SECTION* critSection = (_RTL_CRITICAL_SECTION*)@new(24u);
            InitializeCriticalSection(critSection);
            SharedCriticalSection = (void*)critSection;
        }
    }

    internal unsafe static ushort* GetHeaderBufferPtr(HttpFile* b)
    {
        return (ushort*)*(int*)((byte*)b + 36);
    }

    /// <summary>
    /// Closes the handle at offset 8 before the one at offset 4, zeroing each so a repeated call
    /// skips it, then clears the words at offsets 68 and 76.
    /// </summary>
    internal unsafe static void CloseInternetHandles(HttpFile* b)
    {
        uint num;
        uint num2 = (uint)(*(int*)((byte*)b + 8));
        if (num2 != 0)
        {
            InternetCloseHandle((void*)num2);
            *(int*)((byte*)b + 8) = 0;
        }

        num = (uint)(*(int*)((byte*)b + 4));
        if (num != 0)
        {
            InternetCloseHandle((void*)num);
            *(int*)((byte*)b + 4) = 0;
        }

        *(int*)((byte*)b + 64 + 4) = 0;
        *(int*)((byte*)b + 64 + 12) = 0;
    }

    /// <summary>
    /// Starts with a capacity of 131072 and no buffer, length or offset-12 value.
    /// </summary>
    internal unsafe static HttpFile.DataWindow* InitDataWindow(HttpFile.DataWindow* b)
    {
        *(int*)b = 131072;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        *(int*)((byte*)b + 12) = 0;
        return b;
    }

    /// <summary>
    /// Same as the default form but with a caller-chosen capacity.
    /// </summary>
    internal unsafe static HttpFile.DataWindow* InitDataWindow(HttpFile.DataWindow* b, int initialBufferSize)
    {
        *(int*)b = initialBufferSize;
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 8) = 0;
        *(int*)((byte*)b + 12) = 0;
        return b;
    }

    internal unsafe static void FreeWindowBuffer(HttpFile.DataWindow* b)
    {
        // Deletes the buffer at offset 8 but leaves the pointer in the field.
        delete((void*)*(int*)((byte*)b + 8));
    }

    /// <summary>
    /// Clears length and offset 12; with bDetach the buffer pointer is also dropped without being
    /// freed.
    /// </summary>
    internal unsafe static void ResetDataWindow(HttpFile.DataWindow* b, [MarshalAs(UnmanagedType.U1)] bool bDetach)
    {
        *(int*)((byte*)b + 4) = 0;
        *(int*)((byte*)b + 12) = 0;
        if (bDetach)
        {
            *(int*)((byte*)b + 8) = 0;
        }
    }

    internal unsafe static HttpFile.UrlComponent* AllocUrlComponent(HttpFile.UrlComponent* b)
    {
        // Allocates a two-byte buffer holding a single zero ushort, giving an empty wide string.
        void* res = (void*)@new(2u);
        *(int*)b = (int)res;
        *(short*)res = 0;
        return b;
    }

    internal unsafe static void FreeUrlComponent(HttpFile.UrlComponent* b)
    {
        delete((void*)*(int*)b);
    }

    internal unsafe static void FreeCriticalSection(void* seed)
    {
        // The critical section is deleted while its memory is still valid, then the memory itself
        // is freed.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)seed);
        delete(seed);
    }

    /// <summary>
    /// Clears the first word and sets the byte at offset 4 to 1 and at offset 5 to 0.
    /// </summary>
    internal unsafe static OpenSSLHandle* InitOpenSSLHandle(OpenSSLHandle* b)
    {
        *(int*)b = 0;
        *(sbyte*)((byte*)b + 4) = 1;
        *(sbyte*)((byte*)b + 5) = 0;
        return b;
    }

    /// <summary>
    /// The 64-bit context is truncated to its low 32 bits when stored at offset 32.
    /// </summary>
    internal unsafe static void SetSocketContext(JoeSocket* b, long context)
    {
        *(int*)((byte*)b + 32) = (int)context;
    }

    internal static void CleanupSockets()
    {
        WSACleanup();
    }

    /// <summary>
    /// Buffer pointer at 24, read offset at 20 and buffer length at 28 are separate fields of the
    /// socket.
    /// </summary>
    internal unsafe static sbyte* GetSocketBuffer(JoeSocket* b)
    {
        return (sbyte*)*(int*)((byte*)b + 24);
    }

    internal unsafe static int GetSocketReadOffset(JoeSocket* b)
    {
        return *(int*)((byte*)b + 20);
    }

    internal unsafe static void SetSocketBufferLength(JoeSocket* b, int newlen)
    {
        *(int*)((byte*)b + 28) = newlen;
    }

    internal unsafe static int GetSocketBufferLength(JoeSocket* b)
    {
        return *(int*)((byte*)b + 28);
    }

    /**
     * Signal interrupt of a blocked socket IO operation from another thread.
     * Useful mainly for unblocking a read that is waiting for a network timeout.
     */
    internal unsafe static void SignalSocketEvent(JoeSocket* b)
    {
        // Sets the event whose handle is stored at offset 12 of the socket.
        SetEvent((void*)*(int*)((byte*)b + 12));
    }

    /// <summary>
    /// Each file stream gets its own critical section at offset 12. Offsets 20, 36 and 40 start at
    /// -1: offset 40 is the handle the seek, position and length helpers compare with
    /// uint.MaxValue, and offset 20 is the length GetFileStreamLength fills on first use.
    /// </summary>
    internal unsafe static void InitFileStream(JoeFileStream* b)
    {
        _RTL_CRITICAL_SECTION* critSection = (_RTL_CRITICAL_SECTION*)@new(24u);
        InitializeCriticalSection(critSection);
        *(int*)((byte*)b + 12) = (int)critSection;
        *(int*)((byte*)b + 16) = 0;
        *(int*)((byte*)b + 24) = 0;
        *(int*)((byte*)b + 20) = -1;
        *(int*)((byte*)b + 28) = 0;
        *(int*)((byte*)b + 32) = 0;
        *(int*)((byte*)b + 36) = -1;
        *(int*)((byte*)b + 40) = -1;
        *(sbyte*)((byte*)b + 44) = 0;
        *(sbyte*)((byte*)b + 45) = 1;
        *(int*)((byte*)b + 48) = 0;
    }

    /// <summary>
    /// Fails when offset 40 holds uint.MaxValue. If offset 48 is nonzero and pos is below the limit
    /// at 56, only offset 52 changes; otherwise 52 takes that limit and the file pointer moves to
    /// pos plus the base at 24, e.g. base 100 and pos 20 give 120.
    /// </summary>
    internal unsafe static bool SeekFileStream(JoeFileStream* b, uint pos)
    {
        uint num = (uint)(*(int*)((byte*)b + 40));
        if (num != uint.MaxValue)
        {
            if (*(int*)((byte*)b + 48) != 0 && pos < (uint)(*(int*)((byte*)b + 56)))
            {
                *(int*)((byte*)b + 52) = (int)pos;
                return true;
            }

            *(int*)((byte*)b + 52) = *(int*)((byte*)b + 56);
            int result;
            // SetFilePointer returning uint.MaxValue is treated as failure.
            if (SetFilePointer((void*)num, *(int*)((byte*)b + 24) + (int)pos, null, 0u) == uint.MaxValue)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }

            return (byte)result != 0;
        }

        return false;
    }

    /// <summary>
    /// A nonzero offset 48 with offset 52 below the limit at 56 returns 52 directly; otherwise
    /// SetFilePointer is called with a zero move and the base at 24 is subtracted, e.g. 150 minus
    /// 100 gives 50.
    /// </summary>
    internal unsafe static uint GetFileStreamPosition(JoeFileStream* b)
    {
        uint num;
        uint num2 = (uint)(*(int*)((byte*)b + 40));
        if (num2 == uint.MaxValue)
        {
            return 0u;
        }

        if (*(int*)((byte*)b + 48) != 0)
        {
            num = (uint)(*(int*)((byte*)b + 52));
            if (num < (uint)(*(int*)((byte*)b + 56)))
            {
                return num;
            }
        }

        return SetFilePointer((void*)num2, 0, null, 1u) - (uint)(*(int*)((byte*)b + 24));
    }

    /// <summary>
    /// Fetches the size only while offset 20 is still -1 and caches it there, so later calls reuse
    /// the first value.
    /// </summary>
    internal unsafe static uint GetFileStreamLength(JoeFileStream* b)
    {
        uint num = (uint)(*(int*)((byte*)b + 40));
        if (num == uint.MaxValue)
        {
            return 0u;
        }

        if (*(int*)((byte*)b + 20) == -1)
        {
            *(int*)((byte*)b + 20) = (int)GetFileSize((void*)num, null);
        }

        return (uint)(*(int*)((byte*)b + 20));
    }

    /// <summary>
    /// Deletes the buffer at offset 12 only when the flag byte at 28 is nonzero; either way the
    /// pointer, position at 16, offset 20 and size at 24 are cleared, and it returns true.
    /// </summary>
    internal unsafe static bool ResetMemStream(JoeMemStream* b)
    {
        uint num = (uint)(*(int*)((byte*)b + 12));
        if (num != 0)
        {
            if (*(byte*)((byte*)b + 28) != 0)
            {
                delete((void*)num);
            }

            *(int*)((byte*)b + 12) = 0;
        }

        *(int*)((byte*)b + 20) = 0;
        *(int*)((byte*)b + 16) = 0;
        *(int*)((byte*)b + 24) = 0;
        return true;
    }

    /// <summary>
    /// Advances the position at 16 by len and clamps to the size at 24; position 90, len 20 and
    /// size 100 give 100. A sum below zero wraps as unsigned and also clamps to the size.
    /// </summary>
    internal unsafe static bool AdvanceMemStream(JoeMemStream* b, int len)
    {
        uint num;
        uint num2 = (uint)(*(int*)((byte*)b + 16) + len);
        num = (uint)(*(int*)((byte*)b + 24));
        if (num2 > num)
        {
            *(int*)((byte*)b + 16) = (int)num;
        }
        else
        {
            *(int*)((byte*)b + 16) = (int)num2;
        }

        return true;
    }

    /// <summary>
    /// Positions at or past the size clamp to it, so seeking to 500 in a 100-byte stream gives 100.
    /// </summary>
    internal unsafe static bool SeekMemStream(JoeMemStream* b, uint position)
    {
        uint num = (uint)(*(int*)((byte*)b + 24));
        if (position < num)
        {
            *(int*)((byte*)b + 16) = (int)position;
        }
        else
        {
            *(int*)((byte*)b + 16) = (int)num;
        }

        return true;
    }

    internal unsafe static uint GetMemStreamPosition(JoeMemStream* b)
    {
        return (uint)(*(int*)((byte*)b + 16));
    }

    /// <summary>
    /// With detach the stream forgets buffer, position, offset 20 and size without freeing, leaving
    /// the returned memory with the caller.
    /// </summary>
    internal unsafe static sbyte* DetachMemBuffer(JoeMemStream* b, [MarshalAs(UnmanagedType.U1)] bool detach)
    {
        int result = *(int*)((byte*)b + 12);
        if (detach)
        {
            *(int*)((byte*)b + 12) = 0;
            *(int*)((byte*)b + 16) = 0;
            *(int*)((byte*)b + 20) = 0;
            *(int*)((byte*)b + 24) = 0;
        }

        return (sbyte*)result;
    }

    internal unsafe static uint GetMemStreamSize(JoeMemStream* b)
    {
        return (uint)(*(int*)((byte*)b + 24));
    }

    /// <summary>
    /// Zeroes size and position but keeps the buffer pointer, unlike ResetMemStream.
    /// </summary>
    internal unsafe static void ClearMemStreamPosition(JoeMemStream* b)
    {
        *(int*)((byte*)b + 24) = 0;
        *(int*)((byte*)b + 16) = 0;
    }

    /// <summary>
    /// Unmaps the view at 20, closes the handle at 12 and deletes the memory at 16, zeroing each so
    /// a repeated call skips it, then clears the position at 24.
    /// </summary>
    internal unsafe static bool ReleaseSharedMemStream(JoeSharedMemStream* b)
    {
        uint num;
        uint num2;
        uint num3 = (uint)(*(int*)((byte*)b + 20));
        if (num3 != 0)
        {
            UnmapViewOfFile((void*)num3);
            *(int*)((byte*)b + 20) = 0;
        }

        num2 = (uint)(*(int*)((byte*)b + 12));
        if (num2 != 0)
        {
            CloseHandle((void*)num2);
            *(int*)((byte*)b + 12) = 0;
        }

        num = (uint)(*(int*)((byte*)b + 16));
        if (num != 0)
        {
            delete((void*)num);
            *(int*)((byte*)b + 16) = 0;
        }

        *(int*)((byte*)b + 24) = 0;
        return true;
    }

    /// <summary>
    /// Same clamped advance as AdvanceMemStream, with position at 24 and size at 28.
    /// </summary>
    internal unsafe static bool AdvanceSharedMemStream(JoeSharedMemStream* b, int len)
    {
        uint num;
        uint num2 = (uint)(*(int*)((byte*)b + 24) + len);
        num = (uint)(*(int*)((byte*)b + 28));
        if (num2 > num)
        {
            *(int*)((byte*)b + 24) = (int)num;
        }
        else
        {
            *(int*)((byte*)b + 24) = (int)num2;
        }

        return true;
    }

    /// <summary>
    /// Same clamping as SeekMemStream, with position at 24 and size at 28.
    /// </summary>
    internal unsafe static bool SeekSharedMemStream(JoeSharedMemStream* b, uint position)
    {
        uint num = (uint)(*(int*)((byte*)b + 28));
        if (position < num)
        {
            *(int*)((byte*)b + 24) = (int)position;
        }
        else
        {
            *(int*)((byte*)b + 24) = (int)num;
        }

        return true;
    }

    internal unsafe static uint GetSharedMemPosition(JoeSharedMemStream* b)
    {
        return (uint)(*(int*)((byte*)b + 24));
    }

    internal unsafe static uint GetSharedMemSize(JoeSharedMemStream* b)
    {
        return (uint)(*(int*)((byte*)b + 28));
    }

    /// <summary>
    /// id 0 returns the stream itself, 1 the pointer at 16, 2 the view from GetSharedMemView, 4 a
    /// new stream built over the pointer at 16 and size at 28, and any other id null.
    /// </summary>
    internal unsafe static void* GetSharedMemSegment(JoeSharedMemStream* b, int id)
    {
        if (id == 0)
        {
            return b;
        }

        if (id == 1)
        {
            return (void*)*(int*)((byte*)b + 16);
        }

        if (id == 2)
        {
            return (void*)GetSharedMemView(b);
        }

        if (id != 4)
        {
            return null;
        }

        JoeSharedMemStream* lpMem = (JoeSharedMemStream*)@new(32u);
        // If construction throws, the 32 bytes just allocated are deleted before rethrowing.
        try
        {
            if (lpMem != null)
            {
                return ConstructSharedMemStream(lpMem, *(int*)((byte*)b + 16), (uint)(*(int*)((byte*)b + 28)));
            }

            return null;
        }
        catch
        {
            delete(lpMem);
            throw;
        }
    }

    /// <summary>
    /// Ignores port, data and options, clears the byte at offset 20 and returns true.
    /// </summary>
    internal unsafe static bool ClearJoeFilterFlag(JoeFilter* b, int port, JoeStream* data, int options)
    {
        *(sbyte*)((byte*)b + 20) = 0;
        return true;
    }

    /// <summary>
    /// Only id 3 is answered: a nonzero byte at offset 21 picks the pointer at offset 16, otherwise
    /// offset 12.
    /// </summary>
    internal unsafe static void* GetFilterHandle(JoeFilter* b, int id)
    {
        if (id != 3)
        {
            return null;
        }

        int result;
        if (*(byte*)((byte*)b + 21) != 0)
        {
            result = *(int*)((byte*)b + 16);
        }
        else
        {
            result = *(int*)((byte*)b + 12);
        }

        return (void*)result;
    }

    internal unsafe static uint GetStreamBlockLength(JoeStreamBlock* b)
    {
        return (uint)(*(int*)((byte*)b + 16));
    }

    internal unsafe static uint ReadStreamBlockStub(JoeStreamBlock* b, void* buff, uint len)
    {
        return 0u;
    }

    /// <summary>
    /// Walks the block list from offset 20, following each block's next pointer at 16 and adding
    /// its length at 12; an empty list gives 0, blocks of 10 and 30 give 40.
    /// </summary>
    internal unsafe static uint GetStreamBlockTotal(JoeStreamBlock* b)
    {
        uint num = 0u;
        for (JoeStreamBlock.DataBlock* dataBlock = (JoeStreamBlock.DataBlock*)*(int*)((byte*)b + 20); dataBlock != null; dataBlock = (JoeStreamBlock.DataBlock*)*(int*)((byte*)dataBlock + 16))
        {
            num = (uint)(*(int*)((byte*)dataBlock + 12)) + num;
        }

        return num;
    }

    /// <summary>
    /// Flushes pending output first, then stores pos clamped to the length at 28 as the position at
    /// 24; length 64 and pos 100 give 64.
    /// </summary>
    internal unsafe static bool SeekB64Filter(JoeB64Filter* b, uint pos)
    {
        FlushB64Filter(b);
        int num = *(int*)((byte*)b + 28);
        if ((int)pos > num)
        {
            *(int*)((byte*)b + 24) = num;
        }
        else
        {
            *(int*)((byte*)b + 24) = (int)pos;
        }

        return true;
    }

    internal unsafe static uint GetB64FilterPosition(JoeB64Filter* b)
    {
        // Flushes before reading offset 24, as SeekB64Filter does.
        FlushB64Filter(b);
        return (uint)(*(int*)((byte*)b + 24));
    }

    /// <summary>
    /// Saves the start at offset 4 and the length at 8, sets the cursor at offset 0 to the start,
    /// then ReadDeserializerHeader reads from that cursor.
    /// </summary>
    internal unsafe static DeSerializer* InitDeserializer(DeSerializer* b, void* serializedData, int length)
    {
        *(int*)((byte*)b + 4) = (int)serializedData;
        *(int*)((byte*)b + 8) = length;
        *(int*)b = (int)serializedData;
        ReadDeserializerHeader(b);
        return b;
    }

    internal unsafe static void* GetDeserializerData(DeSerializer* b)
    {
        // Returns the cursor plus 8 bytes, e.g. cursor 4096 gives 4104.
        return (void*)(*(int*)b + 8);
    }

    /// <summary>
    /// Moves the cursor back to the saved start and re-reads the header, so reading can begin
    /// again.
    /// </summary>
    internal unsafe static void ResetDeserializer(DeSerializer* b)
    {
        *(int*)b = *(int*)((byte*)b + 4);
        ReadDeserializerHeader(b);
    }

    internal unsafe static long NativeFile_niopenRO(ushort* path)
    {
        // A null path yields 4294967295 without calling CreateFileW; otherwise the handle is
        // narrowed to int and widened back, so values with the top bit set come back negative.
        if (path == null)
        {
            return 4294967295L;
        }

        return (int)CreateFileW(path, 2147483648u, 1u, null, 3u, 134217728u, null);
    }

    internal unsafe static void NativeFile_niclose(long handle)
    {
        // The handle is truncated to 32 bits before being closed.
        CloseHandle((void*)(int)handle);
    }
}

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void InitializeModule(Runtime2.LanguageSupport* ps)
    {
        bool enterStarted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The handle target is set to the failure text first, so ReportError can fetch it even
            // when language support initialization throws.
            SetHandleTarget((ModuleHandlePtr*)ps, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The load count is raised inside an empty try's finally so a thread abort cannot
                // land between the increment and setting enterStarted; exit handling below runs
                // only when the count was actually raised.
                Interlocked.Increment(ref ModuleLoadCount);
                enterStarted = true;
            }
            InitializeLanguageSupport(ps);
        }
        catch (Exception pException)
        {
            if (enterStarted)
            {
                HandleExitException(ps, pException);
            }
            ReportError(GetHandleTarget((ModuleHandlePtr*)ps), pException);
        }
        catch
        {
            if (enterStarted)
            {
                HandleExitException(ps, null);
            }
            ReportError(GetHandleTarget((ModuleHandlePtr*)ps), (Exception)null);
        }
    }

    internal unsafe static Runtime2.LanguageSupport* CreateHandle(Runtime2.LanguageSupport* ps)
    {
        AllocHandle((ModuleHandlePtr*)ps);
        return ps;
    }

    internal unsafe static void FreeHandle(Runtime2.LanguageSupport* ps)
    {
        ReleaseHandle((ModuleHandlePtr*)ps);
    }

    [DebuggerStepThrough]
    internal unsafe static ModuleHandlePtr* AllocHandle(ModuleHandlePtr* pmv)
    {
        // The handle is allocated with no target and its value is stored as a 32-bit int; this
        // layout assumes a 32-bit process, where a handle value fits in an int.
        IntPtr hi = (IntPtr)GCHandle.Alloc(null);
        *(int*)pmv = (int)hi.ToPointer();
        return pmv;
    }

    [DebuggerStepThrough]
    internal unsafe static void ReleaseHandle(ModuleHandlePtr* pmv)
    {
        // Reads back the 32-bit handle value written by AllocHandle; the slot must have come from
        // AllocHandle and not been released yet.
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        // After freeing, the slot is zeroed so a second read does not reuse a freed handle value.
        handle.Free();
        *(int*)pmv = 0;
    }

    [DebuggerStepThrough]
    internal unsafe static ModuleHandlePtr* SetHandleTarget(ModuleHandlePtr* pmv, string value)
    {
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        handle.Target = value;
        return pmv;
    }

    internal unsafe static string GetHandleTarget(ModuleHandlePtr* pmv)
    {
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        return (string)handle.Target;
    }

    internal unsafe static void RegisterAtExit()
    {
        _atexit_m_appdomain((delegate*<void>)(&AtExitCallback));
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAtExitInitialized()
    {
        // InitializeAtExit is called only once; the state is checked again afterwards so a failed
        // initialization returns false.
        bool flag = !IsAtExitInitialized();
        if (flag)
        {
            InitializeAtExit();
        }
        bool flag3 = IsAtExitInitialized();
        return flag3;
    }

    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        // The exit list is allocated only when at-exit support reports initialized; otherwise 0 is
        // returned and nothing is allocated.
        bool flag2 = EnsureAtExitInitialized() == flag;
        if (flag2)
        {
            // 128 bytes hold 32 entries of 4-byte function pointers, the value stored as the list
            // size; begin and end start equal, meaning the list is empty.
            IntPtr hGlobalUni = Marshal.AllocHGlobal(128);
            // The list start is stored encoded, so readers must decode it before use.
            __onexitbegin_m = (delegate*<void>*)_encode_pointer(hGlobalUni.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }
        return result;
    }

    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        bool flag = true;
        bool flag2 = EnsureAtExitInitialized() == flag;
        if (flag2)
        {
            IntPtr hGlobalUni = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(hGlobalUni.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        // Unlike _initatexit_m, this returns 1 even when at-exit support could not be initialized.
        return 1;
    }

    [DebuggerStepThrough]
    internal unsafe static void SetHandleValue(Runtime2.HandleSlot* pmz, object value)
    {
        *(int*)pmz = 0;
        StoreHandleValue(pmz, value);
    }

    [DebuggerStepThrough]
    internal unsafe static ValueType GetHandleValue(Runtime2.HandleSlot* pmz)
    {
        // A zero slot means no handle is stored, and null is returned without touching GCHandle.
        uint num = (uint)(*(int*)pmz);
        bool flag = num != 0u;
        if (flag)
        {
            IntPtr hi = new IntPtr(num);
            GCHandle gchandle = GCHandle.FromIntPtr(hi);
            return (ValueType)gchandle;
        }
        return null;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(Runtime2.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The method token is passed through the pointer type and resolved against this module to
        // get a callable entry point.
        IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}

namespace std
{
    [Microsoft.VisualC.DebugInfoInPDB]
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [NativeCppClass]
    internal struct NativeRef
    {
        [SpecialName]
        public unsafe static void Assign(NativeRef* _param0, NativeRef* _param1)
        {
            Module1.AssignWString(_param0, _param1);
        }
    }

    [Microsoft.VisualC.DebugInfoInPDB]
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [NativeCppClass]
    internal struct NativeBuffer
    {
        [SpecialName]
        public unsafe static void Assign(NativeBuffer* _param0, NativeBuffer* _param1)
        {
            Module1.AssignVector(_param0, _param1);
        }
    }
}

namespace lornevia.data.dicom
{
    public class DcmDicomTk
    {
        // Methods
        public static int msgGetDataLenToSend(long peer)
        {
            return 0;
        }

        public static void msgSetIdle(long peer)
        {
        }

        public static unsafe void msgSetTrace(int level, [MarshalAs(UnmanagedType.U1)] bool on, long stream)
        {
            Module1.SetMessageTrace(level, on, (JoeStream*)stream);
        }

        public static void dcmDictBeginUpdate()
        {
            Module1.BeginDictionaryUpdate();
        }

        public abstract class DcmMsgHandler
        {
            // Methods
            public abstract void onClose();

            public virtual void onConnectRequest(string address)
            {
            }

            public virtual void onAccept(long newPeer)
            {
            }

            public virtual void onListen(string port)
            {
            }

            public abstract void onPrimitiveIn(int primitive);

            /// <summary>
            /// buff is a native address passed as a long; the return value is the number of bytes
            /// moved.
            /// </summary>
            public abstract long onRead(long buff, long len);

            public abstract long onWrite(long buff, long len);

            public virtual void onStartTimer(int seconds)
            {
            }

            public virtual void onStopTimer()
            {
            }
        }

        public class ReturnParam
        {
            // Methods
            public int getIntValue()
            {
                return this.intval;
            }

            public object getValue()
            {
                return this.value;
            }

            public void setValue(object val)
            {
                this.value = val;
            }

            public void setValue(int val)
            {
                this.intval = val;
            }

            // Fields
            private object value;
            private int intval;
        }

        public abstract class DicomLogger
        {
            // Methods
            public abstract void logDicomMessage(int type, string source, string message, string additionalMsg);
        }

        public class BulkDataRef
        {
            // Fields
            public long source;
            public int offset;
            public int length;
            public string ts;
        }

        // Fields
        public static DcmDicomTk.DicomLogger dicomLogger = null;
        public static int TCONN_INDICATION = 0;
        public static int TCONN_CONFIRMATION = 1;
        public static int TCONN_READABLE = 2;
        public static int TCONN_WRITEABLE = 3;
        public static int TCONN_CLOSED = 4;
        /// <summary>
        /// TCONN_TIMEOUT is negative to keep it apart from the connection states numbered from
        /// zero.
        /// </summary>
        public static int TCONN_TIMEOUT = -1;
    }
}

namespace lornevia.data.dicom
{
    public partial class DcmIO
    {
        static DcmIO()
        {
            // The shared critical section is set up once, before any DcmIO instance or static
            // member is used.
            Module1.EnsureCriticalSection();
        }

        // Methods
        public static void init()
        {
        }

        public virtual unsafe long getPeer()
        {
            return (long)this.peer;
        }

        public virtual void close()
        {
            this.dispose();
        }

        /// <summary>
        /// Finalization is suppressed before the native release so the finalizer does not free the
        /// native object a second time.
        /// </summary>
        public void ReleaseResources()
        {
            GC.SuppressFinalize(this);
            this.ReleaseNative();
        }

        // Nested Types
        public class DcmIOSource
        {
            // Methods
            public virtual int read(long buff, long len)
            {
                return -1;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool skip(long len)
            {
                return false;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool setPos(long pos)
            {
                return false;
            }

            public virtual long getPos()
            {
                return -1L;
            }

            public virtual long getLength()
            {
                return -1L;
            }

            public virtual long write(long buff, long len)
            {
                return -1L;
            }

            public virtual object getProperty(int id)
            {
                return null;
            }
        }

        public enum IOType
        {
            JOENIO_TYPE_FILE,
            JOENIO_TYPE_MEM,
            JOENIO_TYPE_CMS,
            JOENIO_TYPE_BLOCK,
            JOENIO_TYPE_SAVED,
            JOESTREAM_MEM_SHARED,
            JOENIO_TYPE_BASE64,
        }

        public enum Port
        {
            DATA,
            LOCAL_CERT,
            PRIVATE_KEY,
            RECIPIENT_CERT,
            CONTENT_ALG,
            SERIALIZE,
        }

        // Fields
        private unsafe JoeStream* peer;
    }
}

namespace lornevia.data.dicom
{
    public partial class DcmSocket
    {
        // Methods
        public unsafe DcmSocket()
        {
            // The critical section is allocated and initialized before the native socket so
            // syncSeed is set even if socket construction throws; 24 bytes matches the 32-bit
            // CRITICAL_SECTION size.
            _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)Module1.@new(24u);
            Module1.InitializeCriticalSection(section);
            syncSeed = section;
            JoeSocket* memory = (JoeSocket*)Module1.@new(4144u);
            JoeSocket* socket;
            bool constructed = false;
            try
            {
                // A failed allocation leaves peer null instead of constructing into a null block.
                socket = memory != null ? Module1.ConstructSocket(memory) : null;
                constructed = true;
            }
            finally
            {
                // Only when ConstructSocket throws is the raw block released here; on success the
                // constructed socket owns it and is kept in peer.
                if (!constructed)
                {
                    Module1.delete(memory);
                }
            }
            this.peer = socket;
        }

        public void addEvent(int @event)
        {
            // Events form a bit mask; adding an already set flag changes nothing.
            this.events = this.events | @event;
        }

        public static unsafe long CreateSSLHandle([MarshalAs(UnmanagedType.U1)] bool isClient, string chipers, string caCertFile, string caCertPath, string localCertPath, string secKeyPath, string secKeyPass, [MarshalAs(UnmanagedType.U1)] bool authenticatePeer)
        {
            // Each string is copied to unmanaged ANSI memory for the native call and freed right
            // after it.
            IntPtr chipersPtr = Marshal.StringToHGlobalAnsi(chipers);
            IntPtr caCertFilePtr = Marshal.StringToHGlobalAnsi(caCertFile);
            IntPtr caCertPathPtr = Marshal.StringToHGlobalAnsi(caCertPath);
            IntPtr localCertPathPtr = Marshal.StringToHGlobalAnsi(localCertPath);
            IntPtr secKeyPathPtr = Marshal.StringToHGlobalAnsi(secKeyPath);
            IntPtr secKeyPassPtr = Marshal.StringToHGlobalAnsi(secKeyPass);
            long result = Module1.CreateSslContext(isClient, (sbyte*)chipersPtr.ToPointer(), (sbyte*)caCertFilePtr.ToPointer(), (sbyte*)caCertPathPtr.ToPointer(), (sbyte*)localCertPathPtr.ToPointer(), (sbyte*)secKeyPathPtr.ToPointer(), (sbyte*)secKeyPassPtr.ToPointer(), authenticatePeer);
            Marshal.FreeHGlobal(chipersPtr);
            Marshal.FreeHGlobal(caCertFilePtr);
            Marshal.FreeHGlobal(caCertPathPtr);
            Marshal.FreeHGlobal(localCertPathPtr);
            Marshal.FreeHGlobal(secKeyPathPtr);
            Marshal.FreeHGlobal(secKeyPassPtr);
            return result;
        }

        public void removeEvent(int @event)
        {
            // Clearing a flag that is not set changes nothing.
            this.events = this.events & ~@event;
        }

        public void setEvent(int @event)
        {
            // Replaces every flag with the given event, keeping EVT_CLOSE always set.
            this.events = EVT_CLOSE | @event;
        }

        public void ReleaseResources()
        {
            GC.SuppressFinalize(this);
            this.ReleaseNative();
        }

        // Fields
        protected unsafe JoeSocket* peer;
        protected int events;
        protected unsafe void* syncSeed;

        /// <summary>
        /// Wraps an existing native socket, such as one taken from an accepted connection, without
        /// constructing a new one; it still gets its own critical section.
        /// </summary>
        protected unsafe DcmSocket(long peer)
        {
            _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)Module1.@new(24u);
            Module1.InitializeCriticalSection(section);
            syncSeed = section;
            this.peer = (JoeSocket*)peer;
        }

        // Constants
        public static int EVT_ACCEPT = 8;
        public static int EVT_CLOSE = 32;
        public static int EVT_CONNECT = 16;
        public static int EVT_CONNECT_AUTH_FAIL = EVT_CONNECT | 2048;
        public static int EVT_CONNECT_FAIL = EVT_CONNECT | 256;
        public static int EVT_CONNECT_REFUSED = EVT_CONNECT | 1024;
        public static int EVT_CONNECT_TIMEOUT = EVT_CONNECT | 512;
        public static int EVT_READ = 1;
        /// <summary>
        /// EVT_TIMEOUT is zero, so it cannot be detected as a bit in a mask.
        /// </summary>
        public static int EVT_TIMEOUT = 0;
        public static int EVT_WRITE = 2;
    }
}

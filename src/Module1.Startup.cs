/*
 * Bootstraps a mixed-mode module by keeping a failure message in a GCHandle whose value lives in
 * the first int of a native struct. It counts module loads, runs language-support setup, and on
 * failure reports that message together with the exception. Helpers allocate, read, retarget and
 * free such handles, set up the at-exit callback lists in unmanaged memory, and resolve method
 * tokens of this module into function pointers. A handle must be allocated through CreateHandle
 * before InitializeModule or the getters read it.
 */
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
        // Records whether the load count was raised, so the catch blocks run exit handling only
        // for a load that was counted.
        bool enterStarted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The message is stored first so that ReportError can fetch it from the handle if any
            // later step throws.
            SetHandleTarget((ModuleHandlePtr*)ps, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment and the flag sit together in a finally inside a constrained
                // region, so an asynchronous abort cannot split them and the count and flag stay
                // in step.
                Interlocked.Increment(ref ModuleLoadCount);
                enterStarted = true;
            }
            InitializeLanguageSupport(ps);
        }
        catch (Exception pException)
        {
            // Exit handling runs before the report, and only when the load was counted.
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
                // Throws that are not Exception objects reach this bare catch, so null is passed
                // as the exception.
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
        // Allocates a normal handle with no target and keeps its value as the first int of the
        // struct, so later calls rebuild the GCHandle from that int.
        IntPtr hi = (IntPtr)GCHandle.Alloc(null);
        *(int*)pmv = (int)hi.ToPointer();
        return pmv;
    }

    [DebuggerStepThrough]
    internal unsafe static void ReleaseHandle(ModuleHandlePtr* pmv)
    {
        // After freeing, the slot is zeroed to mark it as holding no handle.
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        handle.Free();
        *(int*)pmv = 0;
    }

    [DebuggerStepThrough]
    internal unsafe static ModuleHandlePtr* SetHandleTarget(ModuleHandlePtr* pmv, string value)
    {
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        // Replaces the target in place, so the value stored in the slot stays the same for later
        // callers.
        handle.Target = value;
        return pmv;
    }

    internal unsafe static string GetHandleTarget(ModuleHandlePtr* pmv)
    {
        IntPtr hi = new IntPtr(*(int*)pmv);
        GCHandle handle = (GCHandle)hi;
        // A null target returns null, and a target that is not a string throws
        // InvalidCastException.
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
        // Initializes only when needed, then checks again, so the result tells whether
        // initialization took effect.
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
        bool flag2 = EnsureAtExitInitialized() == flag;
        if (flag2)
        {
            // The 128 bytes hold 32 entries of 4 bytes, matching the list size of 32. The begin
            // pointer is stored encoded, and begin equal to end means the list is empty.
            IntPtr hGlobalUni = Marshal.AllocHGlobal(128);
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
            // Uses the same layout as _initatexit_m, but returns 1 even when at-exit setup did not
            // take effect.
            IntPtr hGlobalUni = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(hGlobalUni.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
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
        // A zero slot means no handle and yields null; otherwise the GCHandle is rebuilt from the
        // stored value and returned boxed.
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
        // The pointer value is treated as a metadata token of this module and resolved to a method
        // handle, whose native entry point is returned.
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
            // Assignment passes both pointers, in the same order, to Module1.AssignWString.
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
            // Assignment passes both pointers, in the same order, to Module1.AssignVector.
            Module1.AssignVector(_param0, _param1);
        }
    }
}

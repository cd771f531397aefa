/*
 * Supplies native memory buffers for the java.nio layer: a block from AllocHGlobal or a pinned
 * window into a memory-mapped file view. Each buffer exposes a raw address and a capacity and is
 * released through dispose. The static constructor reads the page size and allocation granularity
 * once. It also looks up the JsNativeByteBuffer constructor, which newNativeByteBuffer invokes by
 * reflection to wrap either buffer as a MappedByteBuffer.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using java.lang;
using java.nio;
using com.ms.vjsharp.lang;


namespace talvetro.jsharp.nio
{
 sealed public class JsRuntime
 {

  /// <summary>
  /// GetSystemInfo fills a caller-supplied struct; SYSTEM_INFO is a class, so it is passed by
  /// reference without an explicit ref. The runtime supplies the values used here: mapped views
  /// are aligned to pages.
  /// </summary>
  private static void GetSystemInfo(SYSTEM_INFO lpSystemInfo)
  {
   lpSystemInfo.dwPageSize = Environment.SystemPageSize;
   // Allocation granularity is set to the page size, so an offset aligned for one is aligned for
   // the other.
   lpSystemInfo.dwAllocationGranularity = Environment.SystemPageSize;
   lpSystemInfo.dwNumberOfProcessors = Environment.ProcessorCount;
  }

  [StructLayout(LayoutKind.Sequential)]
  private class SYSTEM_INFO
  {
   public short wProcessorArchitecture;
   public short wReserved;
   public int dwPageSize;
   public IntPtr lpMinimumApplicationAddress;
   public IntPtr lpMaximumApplicationAddress;
   public IntPtr dwActiveProcessorMask;
   public int dwNumberOfProcessors;
   public int dwProcessorType;
   public int dwAllocationGranularity;
   public short wProcessorLevel;
   public short wProcessorRevision;
  }

  /// <summary>
  /// Filled once by the static constructor and only read after that.
  /// </summary>
  static readonly SYSTEM_INFO systemInfo;

  public static int sysPageSize()
  {
   return systemInfo.dwPageSize;
  }

  public static int sysAllocationGranularity()
  {
   return systemInfo.dwAllocationGranularity;
  }

  /// <summary>
  /// Looked up once and reused for every wrap; GetConstructor leaves this null when
  /// JsNativeByteBuffer has no public constructor taking a JsNativeBuffer.
  /// </summary>
  static readonly System.Reflection.ConstructorInfo ctorNativeByteBuffer;

  public static MappedByteBuffer newNativeByteBuffer(JsNativeBuffer inner)
  {
   return (MappedByteBuffer)JsRuntime.ctorNativeByteBuffer.Invoke(new object[] { inner });
  }

  static JsRuntime()
  {
   systemInfo = new SYSTEM_INFO();
   GetSystemInfo(systemInfo);
   ctorNativeByteBuffer = typeof(JsNativeByteBuffer).GetConstructor(new Type[] { typeof(JsNativeBuffer) });
  }

  public JsRuntime() : base()
  {
  }

  public override String ToString()
  {
   return ObjectImpl.jloToString(this);
  }

  public Object MemberwiseClone()
  {
   ObjectImpl.clone(this);
   return base.MemberwiseClone();
  }

  /// <summary>
  /// When built with a capacity, it owns an AllocHGlobal block freed by its own Cleaner. With the
  /// three-argument constructor, freeing is left to the supplied cleaner, and a null cleaner makes
  /// dispose do nothing.
  /// </summary>
  public class HGlobalNativeBuffer : JsNativeBuffer
  {

   IntPtr bufferAddress;
   int bufferCapacity;
   java.lang.Runnable cleaner;

   public HGlobalNativeBuffer(int capacity) : base()
   {
    this.bufferAddress = Marshal.AllocHGlobal(capacity);
    this.bufferCapacity = capacity;
    this.cleaner = new Cleaner(this);
   }

   public class Cleaner : java.lang.Runnable
   {
    JsRuntime.HGlobalNativeBuffer buffer;
    public Cleaner(JsRuntime.HGlobalNativeBuffer buffer) : base()
    {
     this.buffer = buffer;
     if (null==buffer)ObjectImpl.getClass(buffer);
    }
    public void run()
    {
     // A zero address means the block was already freed, so a second run returns without freeing
     // it twice.
     if (this.buffer.bufferAddress.Equals(IntPtr.Zero))
     {
      return;
     }
     Marshal.FreeHGlobal(this.buffer.bufferAddress);
     // Zeroed after freeing, so address() then reports no block and a later run is a no-op.
     this.buffer.bufferAddress = IntPtr.Zero;
    }
    public override String ToString()
    {
     return ObjectImpl.jloToString(this);
    }
    public Object MemberwiseClone()
    {
     ObjectImpl.clone(this);
     return base.MemberwiseClone();
    }
   }

   public HGlobalNativeBuffer(IntPtr address, int capacity, java.lang.Runnable cleaner) : base()
   {
    this.bufferAddress = address;
    this.bufferCapacity = capacity;
    this.cleaner = cleaner;
   }

   public IntPtr address()
   {
    return this.bufferAddress;
   }

   public int capacity()
   {
    return this.bufferCapacity;
   }

   public void loadImpl()
   {
   }

   public void forceImpl()
   {
   }

   public void dispose()
   {
    // The lock keeps two concurrent dispose calls from both passing the zero check in run and
    // freeing the block twice.
    lock (this)
    {
     if (this.cleaner != null)
     {
      this.cleaner.run();
     }
    }
   }

   public override String ToString()
   {
    return ObjectImpl.jloToString(this);
   }

   public Object MemberwiseClone()
   {
    ObjectImpl.clone(this);
    return base.MemberwiseClone();
   }
  }

  /// <summary>
  /// A window into a mapped file view; the buffer may start at an offset inside the view. The view
  /// is held pinned from construction until dispose.
  /// </summary>
  public class MappedFileBuffer : JsNativeBuffer, JsRuntime.JsBufferMapping
  {

   MemoryMappedFile hMapping;
   MemoryMappedViewAccessor view;
   IntPtr baseAddr;
   IntPtr bufferAddress;
   int bufferCapacity;

   public unsafe MappedFileBuffer(MemoryMappedFile hMapping, MemoryMappedViewAccessor view, int origin, int capacity) : base()
   {
    this.hMapping = hMapping;
    this.view = view;
    byte* pointer = null;
    // AcquirePointer raises the view handle's reference count and pins the view until dispose
    // calls ReleasePointer.
    view.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
    this.baseAddr = new IntPtr(pointer + view.PointerOffset);
    // Example: a base of 0x10000 with origin 0x200 gives a buffer address of 0x10200.
    this.bufferAddress = new IntPtr(baseAddr.ToInt64()+origin);
    this.bufferCapacity = capacity;
   }

   public IntPtr address()
   {
    return this.bufferAddress;
   }

   public int capacity()
   {
    return this.bufferCapacity;
   }

   public void ensure()
   {
    // Reads one byte per page so every page of the buffer is brought in. With a 4096-byte page and
    // capacity 10000 it reads offsets 0, 4096 and 8192; a capacity of 0 reads nothing.
    for (int offset = 0; offset < this.capacity(); offset += JsRuntime.sysPageSize())
    {
     Marshal.ReadByte(this.bufferAddress,offset);
    }
   }

   public void flush()
   {
    try
    {
     // An IOException from Flush is swallowed, so flush never reports a failed write-back to its
     // caller.
     this.view.Flush();
    }
    catch (System.IO.IOException)
    {
    }
   }

   /// <summary>
   /// Releases and closes the view before closing the mapping; a zero base marks the object as
   /// already disposed.
   /// </summary>
   public void dispose()
   {
    lock (this)
    {
     if (!this.baseAddr.Equals(IntPtr.Zero))
     {
      // Cleared first, so a later dispose never releases the view again.
      this.baseAddr = IntPtr.Zero;
      // Balances the AcquirePointer taken in the constructor before the view and then the mapping
      // are disposed.
      this.view.SafeMemoryMappedViewHandle.ReleasePointer();
      this.view.Dispose();
      this.hMapping.Dispose();
     }
    }
   }

   public override String ToString()
   {
    return ObjectImpl.jloToString(this);
   }

   public Object MemberwiseClone()
   {
    ObjectImpl.clone(this);
    return base.MemberwiseClone();
   }
  }

  /// <summary>
  /// In MappedFileBuffer, ensure touches every page of the buffer and flush writes the view back to
  /// its file.
  /// </summary>
  public interface JsBufferMapping
  {
   void ensure();

   void flush();
  }
 }
}

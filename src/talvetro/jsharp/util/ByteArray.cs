/*
 * Copies bytes between managed arrays and raw memory addresses, and between sbyte[] and byte[]
 * arrays, keeping each byte's bits rather than its numeric value. The IntPtr overloads pin the
 * managed array for the copy and check only the managed side's range; the raw address plus offset
 * is used as given.
 */
using talvetro.jsharp.util;
using com.ms.vjsharp.lang;
using java.lang;
using System;
using System.Runtime.InteropServices;

namespace talvetro.jsharp.util
{
    public sealed class ByteArray
    {
        /// <summary>
        /// Takes the destination first, like its parameter names, and passes the pair to MemoryCopy
        /// in MemoryCopy's source-first order. count serves as both the size limit and the byte
        /// count.
        /// </summary>
        private static unsafe void RtlMoveMemory(IntPtr dst, IntPtr src, int count)
        {
            Buffer.MemoryCopy((void*)src, (void*)dst, count, count);
        }

        public static void copy(IntPtr src, int srcoff, Array dst, int dstoff, int length)
        {
            if (dstoff < 0 || length < 0 || dstoff + length > dst.Length)
            {
                throw new IndexOutOfBoundsException();
            }
            // Pinning stops the garbage collector from moving the array while its address is in
            // use, and the handle is freed in finally even if the copy throws.
            GCHandle handle = GCHandle.Alloc(dst, GCHandleType.Pinned);
            try
            {
                RtlMoveMemory(Marshal.UnsafeAddrOfPinnedArrayElement(
                            dst, dstoff), new IntPtr((long)src + srcoff), length);
            }
            finally
            {
                handle.Free();
            }
        }

        public static void copy(Array src, int srcoff, IntPtr dst, int dstoff, int length)
        {
            if (srcoff < 0 || length < 0 || srcoff + length > src.Length)
            {
                throw new IndexOutOfBoundsException();
            }
            GCHandle handle = GCHandle.Alloc(src, GCHandleType.Pinned);
            try
            {
                RtlMoveMemory(new IntPtr((long)dst + dstoff),
                           Marshal.UnsafeAddrOfPinnedArrayElement(src, srcoff), length);
            }
            finally
            {
                handle.Free();
            }
        }

        public static void copy(sbyte[] src, int srcoff, sbyte[] dst, int dstoff, int length)
        {
            // Buffer.BlockCopy counts offsets and length in bytes and reports a bad range with its
            // own ArgumentException types, not IndexOutOfBoundsException.
            Buffer.BlockCopy(src, srcoff, dst, dstoff, length);
        }

        public static void copy(sbyte[] src, int srcoff, byte[] dst, int dstoff, int length)
        {
            // Bits are copied unchanged, e.g. sbyte -1 becomes byte 255, and the reverse overload
            // maps it back.
            Buffer.BlockCopy(src, srcoff, dst, dstoff, length);
        }

        public static void copy(byte[] src, int srcoff, sbyte[] dst, int dstoff, int length)
        {
            Buffer.BlockCopy(src, srcoff, dst, dstoff, length);
        }

        public static byte[] convert(sbyte[] src, int offset, int length)
        {
            // A negative length is rejected with the Java exception before allocation; a range
            // reaching past src still fails inside BlockCopy.
            if (length < 0)
            {
                throw new NegativeArraySizeException();
            }
            byte[] array = new byte[length];
            Buffer.BlockCopy(src, offset, 
                    array, 0, length);
            return array;
        }

        public static byte[] convert(sbyte[] src)
        {
            byte[] result;
            // A null array converts to null instead of throwing.
            if (src == null)
            {
                result = null;
            }
            else
            {
                result = ByteArray.convert(src, 0, src.Length);
            }
            return result;
        }

        public static sbyte[] convert(byte[] src, int offset, int length)
        {
            if (length < 0)
            {
                throw new NegativeArraySizeException();
            }
            sbyte[] array = new sbyte[length];
            Buffer.BlockCopy(src, offset, 
                    array, 0, length);
            return array;
        }

        public static sbyte[] convert(byte[] src)
        {
            sbyte[] result;
            if (src == null)
            {
                result = null;
            }
            else
            {
                result = ByteArray.convert(src, 0, src.Length);
            }
            return result;
        }

        /* throws CloneNotSupportedException */
        public Object MemberwiseClone()
        {
            ObjectImpl.clone((Object)this);
            return base.MemberwiseClone();
        }

        public override String ToString()
        {
            return ObjectImpl.jloToString((Object)this);
        }
    } // ByteArray

} // talvetro.jsharp.util

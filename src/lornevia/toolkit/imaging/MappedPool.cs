/*
 * Owns one native file mapping through the imported Mapping_* functions and counts the MappedFile
 * windows that use it. The constructor creates the mapping and caches its size, offset and pooled
 * flag. lock and release move the count up and down. dispose frees the native mapping only when no
 * user is left, and contains decides whether a later request can share this mapping.
 */
using System;
using System.Runtime.InteropServices;
namespace lornevia.toolkit.imaging {

	[com.ms.vjsharp.cor.JavaFlags(32)]
	public class MappedPool {
		[com.ms.vjsharp.cor.JavaFlags(16)]
		public readonly string file;
		private readonly long mappedSize;
		private readonly long mappedOffset;
		private readonly bool isPooled;
		/// <summary>
		/// Native handle, set to zero after destroy so the mapping is never destroyed twice.
		/// </summary>
		private long peer;
		private int userCount;

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_create", CharSet = CharSet.Unicode)]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long create(string file, long ofs, int length);

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_destroy")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern void destroy(long peer);

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_address")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long address(long peer);

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_size")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long size(long peer);

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_offset")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern long offset(long peer);

		[DllImport("ixtevio.dll", EntryPoint = "Mapping_pooled")]
		[com.ms.vjsharp.cor.JavaFlags(266)]
		private static extern bool pooled(long peer);


		public MappedPool(string file, long ofs, int length) {
			userCount = 0;
			this.file = file;
			peer = create(file, ofs, length);
			mappedSize = size(peer);
			mappedOffset = offset(peer);
			isPooled = pooled(peer);
		}


		public virtual long @lock(MappedFile window) {
			userCount++;
			// Example: native address 4096, mappedOffset 0 and window offset 512 give 4608 when
			// pooled and 4096 when not.
			long _ = address(peer) + mappedOffset + (!isPooled ? 0 : window.offset());
			return _;
		}


		public virtual void release(MappedFile window) {
			// Throws rather than letting the count go below zero.
			if (userCount == 0) {
				throw new java.lang.IllegalStateException();
			}
			userCount += -1;
		}


		public virtual void dispose() {
			if (userCount == 0 && peer != 0L) {
				destroy(peer);
				peer = 0L;
			}
		}


		public virtual int users() {
			return userCount;
		}


		public virtual bool contains(string file, long offset, int length) {
			int t;
			// A non-pooled mapping never matches, so each such request gets a pool of its own. The
			// sum is done in long to avoid int overflow. With mappedOffset 0 and size 4096, offset
			// 1024 with length 3072 fits, but length 3073 does not.
			if (!isPooled || !this.file.Equals(file) || offset < mappedOffset || offset + (long)length > mappedOffset + mappedSize) {
				t = 0;
			}
			else {
				t = 1;
			}
			return t != 0;
		}


		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone() {
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}


		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override string ToString() {
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}

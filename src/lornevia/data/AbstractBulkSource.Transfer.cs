namespace lornevia.data
{
	using lornevia.util;

	public abstract partial class AbstractBulkSource {
		/// <summary>
		/// Copies the encoded bytes of the mapping into the exported memory, as far as both reach;
		/// releasing the memory hands it over. A failure paints the placeholder instead.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  transfer(BulkMapping src) {
			try {
				java.nio.ByteBuffer to = Platform.Nio.wrap(dst.obtainAddress(), dst.getLength());
				try {
					java.nio.ByteBuffer from = Platform.Nio.wrap(src.obtainAddress(), src.getLength());
					try {
						if (from.remaining() > to.remaining()) {
							from.limit(to.remaining());
						}
						to.put(from);
					}
					finally {
						src.releaseAddress();
					}
				}
				finally {
					dst.releaseAddress();
				}
			}
			catch (java.lang.Exception e) {
				erase(e);
			}
		}
		/// <summary>
		/// Reads the stream from its start into the exported memory, as far as both reach;
		/// releasing the memory hands it over. A failure paints the placeholder instead.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		virtual public void  transfer(BulkStream src) {
			try {
				long address = dst.obtainAddress();
				try {
					int length = java.lang.Math.min(dst.getLength(), src.getLength());
					src.setPosition(0);
					for (int done = 0, n; done < length; done += n) {
						n = src.read(address + done, length - done);
						if (n <= 0) {
							break;
						}
					}
				}
				finally {
					dst.releaseAddress();
				}
			}
			catch (java.lang.Exception e) {
				erase(e);
			}
		}
	} //end of class AbstractBulkSource
} //end of namespace lornevia.data

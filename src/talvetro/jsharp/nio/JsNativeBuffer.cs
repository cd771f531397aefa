namespace talvetro.jsharp.nio
{
 /// <summary>
 /// A block of native memory behind a direct buffer: its start address, its size in bytes, and
 /// the release of the memory.
 /// </summary>
 public interface JsNativeBuffer
 {
  System.IntPtr address();

  int capacity();

  void dispose();
 }
}

// Stand-in for the J# runtime (vjslib): com.ms.vjsharp.struct.IJavaStruct, a Java object laid over native memory.
namespace com.ms.vjsharp.@struct
{
    public interface IJavaStruct
    {
        global::System.IntPtr getAddr();
    }
}

// Stand-in for the J# runtime (vjslib): com.ms.dll.Callback, the base of a Java object that native code calls back;
// the subclass hands over the delegate that stands for it.
namespace com.ms.dll
{
    public abstract class Callback
    {
        public abstract global::System.Delegate createCallbackHelper();

        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}

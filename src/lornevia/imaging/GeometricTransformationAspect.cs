/*
 * Abstract ReflectionTrafo aspect that passes its host and factory to the base, returns a fixed
 * self() code, and names GeometricTransformer as its transformer class.
 */
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
namespace lornevia.imaging
{
    [com.ms.vjsharp.cor.JavaFlags(1056)]
    public abstract class GeometricTransformationAspect : ReflectionTrafo
    {
        public GeometricTransformationAspect(DataSet host, ContextAspectFactory factory)
            : base(host, factory)
        {
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int self()
        {
            // Subclasses inherit this constant unless they override self() again.
            return 1074598150;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override java.lang.Class transformer()
        {
            // Wraps the CLR type as a java.lang.Class.
            return java.lang.Class.FromType(typeof(GeometricTransformer));
        }
    }
}

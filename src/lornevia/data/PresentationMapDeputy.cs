/*
 * Answers PresentationMap requests by passing each image node to a PresentationMapHandler delegate
 * given at construction and returning whatever node the delegate produces.
 */
namespace lornevia.data
{
    using System;
    using lornevia.util;
    using com.ms.vjsharp.lang;
    using java.util;
    using DataNode = lornevia.data.model.DataNode;
    using java.io;
    using java.lang;
    using System = global::System;
    
    /// <summary>
    /// Forwards presentation requests to its PresentationMapHandler.
    /// </summary>
    public class PresentationMapDeputy : AbstractEventDeputy, PresentationMap
    {
        public PresentationMapDeputy(PresentationMapHandler handler) : base(handler)
        {
        }
        public virtual DataNode presentation(DataNode image)
        {
            // The handler field is cast back to PresentationMapHandler, the only handler type the
            // constructor accepts, and the delegate's result is returned unchanged.
            return ((PresentationMapHandler) this.handler).Invoke(image);
        }
        public override object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}

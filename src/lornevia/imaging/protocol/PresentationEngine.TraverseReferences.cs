/*
 * Two attachment traversals nested in the engine each keep the engine they are built with and
 * override action to handle one attachment data set. The first removes a stored object from the
 * named port of the target instance; the second passes the data set to the engine's attachment
 * method.
 */
namespace lornevia.imaging.protocol
{
    [com.ms.vjsharp.cor.JavaInterfaces("4;lornevia/imaging/protocol/Binder;lornevia/data/model/Context;lornevia/core/Portal;lornevia/core/Actor;")]
    public partial class PresentationEngine : lornevia.core.PortalImpl, Binder, lornevia.data.model.Context, lornevia.core.Portal, lornevia.core.Actor
    {

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute()]
        public class TraverseAttachmentReferenceEx : PresentationEngine.TraverseAttachmentReference
        {
            /// <summary>
            /// Set in the constructor from the same engine given to the base class, so action can
            /// call engine lookups.
            /// </summary>
            private PresentationEngine engine;

            /// <summary>
            /// The component named here is going away or its instance is being replaced, so the
            /// instance kept here is taken off the port of each target it was wired to.
            /// </summary>
            public override void action(lornevia.data.model.DataSet d)
            {
                // The target name comes from the first value of the attachment's target column and
                // is resolved among component instances; a null result fails the Portal test and
                // returns early.
                object target = engine.getInstance(d.getStringAt(PresentationEngine.Model.Attachment.target, 0), PresentationEngine.Model.Context.componentInstance);
                if (this.obj == null || !(target is lornevia.core.Portal))
                {
                    return;
                }
                lornevia.core.Port port = ((lornevia.core.Portal)target).port(d.getStringAt(PresentationEngine.Model.Attachment.port, 0));
                // Disconnect runs only when the port exists and actually holds a wire to the
                // stored object.
                if (port != null && port.containsWire(this.obj))
                {
                    port.disconnect(this.obj);
                }
            }

            public TraverseAttachmentReferenceEx(PresentationEngine a, string name, object obj) : base(a)
            {
                engine = a;
                if ((object)a == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object)a);
                }
                this.name = name;
                // A null obj makes action return without doing anything.
                this.obj = obj;
            }
        }


        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class AttachTraverseReference : PresentationEngine.TraverseAttachmentReference
        {
            private PresentationEngine engine;

            public override void action(lornevia.data.model.DataSet d)
            {
                // Each data set is forwarded unchanged, with the flag fixed to true.
                engine.attachment(d, true);
            }

            public AttachTraverseReference(PresentationEngine a) : base(a)
            {
                engine = a;
                if ((object)a == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object)a);
                }
            }
        }

    }
}

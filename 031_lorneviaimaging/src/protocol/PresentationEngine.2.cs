namespace lornevia.imaging.protocol
{
    [com.ms.vjsharp.cor.JavaInterfaces("4;lornevia/imaging/protocol/Binder;lornevia/data/model/Context;lornevia/core/Portal;lornevia/core/Actor;")]
    public partial class PresentationEngine : lornevia.core.PortalImpl, Binder, lornevia.data.model.Context, lornevia.core.Portal, lornevia.core.Actor
    {

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute()]
        public class TraverseAttachmentReferenceEx : PresentationEngine.TraverseAttachmentReference
        {
            private PresentationEngine engine;

            public TraverseAttachmentReferenceEx(PresentationEngine a, string name, object obj) : base(a)
            {
                engine = a;
                // Calling getClass on a null engine throws, so a missing enclosing engine fails
                // here at construction instead of later during traversal.
                if ((object)a == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object)a);
                }
                // The name and object are stored on inherited fields, after the base constructor
                // has run.
                this.name = name;
                this.obj = obj;
            }
        }


        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class AttachTraverseReference : PresentationEngine.TraverseAttachmentReference
        {
            private PresentationEngine engine;

            /// <summary>
            /// Called for each dataset visited; every visited dataset is flagged as attached, with
            /// no check of its current state.
            /// </summary>
            public override void action(lornevia.data.model.DataSet d)
            {
                engine.attachment(d, true);
            }

            public AttachTraverseReference(PresentationEngine a) : base(a)
            {
                engine = a;
                // Same null guard: a null engine throws here rather than in action.
                if ((object)a == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass((object)a);
                }
            }
        }

    }
}

/*
 * Attaches a fixed integer tag to a StateChange; the Tag property reads through the virtual tag(),
 * so a subclass that overrides tag() changes both.
 */
namespace lornevia.data.model
{
    public abstract class ContentStateChange : StateChange
    {
        private readonly int _tag;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public ContentStateChange(StateTransition transition, int tag)
            : base(transition)
        {
            _tag = tag;
        }

        public virtual int tag()
        {
            return _tag;
        }

        public virtual int Tag
        {
            [com.ms.vjsharp.cor.JavaFlags(4)]
            get
            {
                return tag();
            }
        }
    }
}

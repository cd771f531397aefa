/*
 * Extends a content state change, built from a transition type and tag, with a Context fixed at
 * construction and read back through context().
 */
namespace lornevia.data.model
{
    public class AspectStateChange : ContentStateChange
    {
        /// <summary>
        /// Stored as passed, with no null check.
        /// </summary>
        private readonly Context _context;

        /*JCS.Public*/ public AspectStateChange(StateTransition type, int tag,
                Context context)
            : base(type, tag)
        {
            this._context = context;
        }

        /*JCS.Public*/ public virtual Context context()
        {
            return _context;
        }
    }
}

using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
    /// <summary>
    /// Sets load priority in the order the sequence lists its members.
    /// </summary>
    public class ReviewOrder : AbstractLoadMaster.Order
    {
        override public void assign(ImageSequence sequence)
        {
            assign(sequence, 0);
        }

        /// <summary>
        /// Each image gets the next number, starting at ord; for example ord 10 over three images
        /// gives 10, 11 and 12.
        /// </summary>
        public virtual void assign(ImageSequence sequence, int ord)
        {
            for ( java.util.Iterator j = sequence.members().iterator() ; j.hasNext() ;)
            {
                DataNode image = (DataNode) j.next();
                assign(image, ord++);
            }
        }
    }
}

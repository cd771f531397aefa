/*
 * Adapts a DataSet to the Rating interface. Each getter reads one field of the dataset and returns
 * it inside a CompletedResult as an AsyncResult. setAccepted writes to the same dataset and then
 * reads the value back through getAccepted to report whether it was stored.
 */
using lornevia.data.model;
namespace lornevia.application.plugin
{
    using DataSet = lornevia.data.model.DataSet;
    public class RatingDataSet : lornevia.c4.Rating

    {
        /// <summary>
        /// Passed to toArray only to fix the element type as string.
        /// </summary>
        private static readonly string[] empty = new string[0];


        /// <summary>
        /// Every getter reads from this dataset, and setAccepted writes into it.
        /// </summary>
        private DataSet dataset;

        public RatingDataSet(DataSet dataset)
        { this.dataset = dataset; }

        public virtual lornevia.c4.AsyncResult getType()
        {
            return new lornevia.c4.utilities.CompletedResult(this, dataset.getStringAt(lornevia.application.core.interfaces.Product.Model.Rating.type, 0, "data"));
        }

        public virtual lornevia.c4.AsyncResult getIdentifier()
        {
            return new lornevia.c4.utilities.CompletedResult((object)dataset.getStringAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, ""));
        }

        public virtual lornevia.c4.AsyncResult getScore()
        {
            // Score is read as an int with -1 as the third argument. The string fields pass a
            // string there instead.
            return new lornevia.c4.utilities.CompletedResult(this, dataset.getIntAt(lornevia.application.core.interfaces.Product.Model.Rating.score, 0, -1));
        }

        public virtual lornevia.c4.AsyncResult getGranularity()
        {
            return new lornevia.c4.utilities.CompletedResult(this, dataset.getStringAt(lornevia.application.core.interfaces.Product.Model.Rating.granularity, 0, "patient"));
        }

        public virtual lornevia.c4.AsyncResult getAccepted()
        {
            // The list fields accepted, validated and rejected are read whole with get and turned
            // into string[] with the empty array. They are not read at index 0 like the
            // single-value fields.
            return new lornevia.c4.utilities.CompletedResult(this, dataset.get(lornevia.application.core.interfaces.Product.Model.Rating.accepted).toArray(empty));
        }

        public virtual lornevia.c4.AsyncResult getValidated()
        {
            return new lornevia.c4.utilities.CompletedResult(dataset.get(lornevia.application.core.interfaces.Product.Model.Rating.validated).toArray(empty));
        }

        public virtual lornevia.c4.AsyncResult getRejected()
        {
            return new lornevia.c4.utilities.CompletedResult(this, dataset.get(lornevia.application.core.interfaces.Product.Model.Rating.rejected).toArray(empty));
        }

        public virtual lornevia.c4.AsyncResult setAccepted(string[] accepted)
        {
            bool ok = true;
            dataset.set(lornevia.application.core.interfaces.Product.Model.Rating.accepted, accepted);
            // Reading back after the write means the comparison checks what the dataset holds, not
            // the argument. resolve unwraps the AsyncResult, and the cast needs the stored value
            // to be a string[].
            string[] old = ((string[])lornevia.c4.utilities.Result.resolve(getAccepted()));
            int i;
            // Example: after writing {"a","b"}, a read-back of {"a"} fails on length, and
            // {"a","c"} fails at i = 1. A null accepted array throws at .Length.
            if (accepted.Length != old.Length) { ok = false; }
            else
            {
                for (i = 0; i < accepted.Length; i++)
                {
                    if (!(accepted[i].Equals((object)old[i])))
                    {
                        ok = false;
                        break;
                    }
                }
            }

            // ok is true only when the lengths match and every element is equal.
            return new lornevia.c4.utilities.CompletedResult(this, ok);
        }
    }
}

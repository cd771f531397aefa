namespace lornevia.data
{
    using lornevia.data.model;

    public partial class Indexer
    {
        /// <summary>
        /// Follows one change of the model: the total the indexer writes itself is ignored, a new
        /// offset moves the position, and any other change rebuilds the points.
        /// </summary>
        private void update(StateChange change)
        {
            int tag = (change is AttributeStateChange) ? ((AttributeStateChange) change).tag() : 0;
            if (tag == Model.total)
            {
                return ;
            }
            if (tag == Model.offset)
            {
                this.position = ((java.lang.Integer) getModel().getAt(Model.offset, 0, new java.lang.Integer(this.position))).intValue();
                reconcile();
                return ;
            }
            reset();
        }
    }
}

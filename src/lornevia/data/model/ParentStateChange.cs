/*
 * A state change that adds nothing to HierarchicalStateChange and only passes its transition to
 * the base constructor.
 */
namespace lornevia.data.model {
    public class ParentStateChange : HierarchicalStateChange
    {
        #region Constructors
        public ParentStateChange(StateTransition type)
            : base(type)
        {
        }
        #endregion
    } // class ParentStateChange
} // namespace lornevia.data.model

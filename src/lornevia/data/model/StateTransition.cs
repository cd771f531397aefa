/*
 * Defines five named StateTransition instances on the IntEnum base, and the private constructor
 * stops other code from creating more. All five carry the value 0, so they differ by name and by
 * object identity, not by that number.
 */
namespace lornevia.data.model {
    public sealed class StateTransition : lornevia.util.IntEnum
    {
        public static readonly StateTransition Added = new StateTransition(
         "Added", 0);
        public static readonly StateTransition Removed = new StateTransition(
         "Removed", 0);
        public static readonly StateTransition Modified = new StateTransition(
         "Modified", 0);
        public static readonly StateTransition Relayed = new StateTransition(
         "Relayed", 0);
        public static readonly StateTransition Reset = new StateTransition(
         "Reset", 0);
        
        #region Constructors
        private StateTransition(System.String name, int value) : base(name, value)
        {
        }
        #endregion
    } // class StateTransition
} // namespace lornevia.data.model

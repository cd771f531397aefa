namespace lornevia.data.model
{
   /**
 * Implementation which expands nodes as they are visited.
 */
public class ActiveNavigator : DataNavigator {

    public ActiveNavigator(DataEntity entity, Expander expander)
        	    /*super*/ : base (entity, new Relay(entity, expander)){

	}
        public ActiveNavigator(DataEntity entity, Relay relay)
        /*super*/: base(entity, relay){
	
}

        public ActiveNavigator(DataNavigator other)
        /*super*/: base(other){

	}

	/// <summary>
	/// Cloning goes through the copy constructor, so the clone shares the relay and therefore the
	/// expander.
	/// </summary>
	public override object MemberwiseClone(){
		return new ActiveNavigator(this) ;
	}

        /// <summary>
        /// Expansion runs before the base move, so that children added by the expander are already
        /// present when the base looks for the first child.
        /// </summary>
        public override bool moveToFirstChild()
        {
		if (node != null) {
			// The relay must be the nested Relay type; any other DataNavigator.Relay makes this
			// cast throw InvalidCastException.
			Expander expander = ((Relay) relay).expander;
			if (expander!=null) {
                                expander.expand(node.dataEntity, this);
			}
		}

		return base.moveToFirstChild();
	}

        /// <summary>
        /// Asking whether a node has children also triggers expansion. A node with no children yet
        /// is filled before it is reported as a leaf.
        /// </summary>
        public override bool hasChildren() {
		if (node != null) {
			Expander expander = ((Relay) relay).expander;
			if (expander!=null) {
				expander.expand(node.dataEntity, this);
			}
		}
		
		return base.hasChildren();
	}

        public virtual void releaseSource(){}

        /// <summary>
        /// Cancellation is delegated to the relay, whose default cancel does nothing.
        /// </summary>
        public virtual void cancel(){
        ((Relay) relay).cancel(this);
	}

        public virtual void setContext(object ctx){}

    /**
     * Definition of callback to be invoked when a node needs to be expanded.
     */
    public interface Expander {
        	/**
        	 * Callback method invoked when a data entity node needs to be expanded.
        	 * @param parent the parent that need expansion
        	 * @param source the navigator in which the expansion is happening
        	 */
        void expand(DataEntity parent, ActiveNavigator source);
    }

    /// <summary>
    /// The relay carries the expander so that navigators cloned from one another keep expanding
    /// with the same callback.
    /// </summary>
    public class Relay : DataNavigator.Relay {

        public Expander expander;

        public Relay(DataEntity entity, Expander expander)
            : base(entity)
        {
            this.expander = expander;
        }

    	public virtual void cancel(ActiveNavigator source) {
    		// no-op
    	}
    }
}

}

/*
 * Base for data matchers that track the DataScope actors they are attached to. When a subclass's
 * criteria change, reconfigure asks each tracked scope to reconfigure. Subclasses supply isMatch.
 */
namespace lornevia.application.data.matchers {
	using DataNode = lornevia.data.model.DataNode;
	using DataScope = lornevia.data.DataScope;
	using Attachable = lornevia.core.Attachable;
	using Pin = lornevia.core.Pin;
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	
	public abstract class DataMatcherBase:DataScope.Matcher, Attachable {
		public List scopes;
		public abstract bool isMatch(DataNode node);
		public DataMatcherBase() {
			scopes = new ArrayList();
		}
		public virtual void reconfigure() {
			for (Iterator i = scopes.iterator(); i.hasNext(); ) {
				DataScope scope = (DataScope) i.next();
				scope.reconfigure();
			}
		}
		public virtual void attached(Pin pin) {
			// Only pins whose port belongs to a DataScope are tracked; other attachments are
			// ignored.
			object actor = pin.port().actor;
			if (actor is DataScope) {
				scopes.add(actor);
			}
		}
		public virtual void detached(Pin pin) {
			object actor = pin.port().actor;
			if (actor is DataScope) {
				scopes.remove(actor);
			}
		}
	}
}

/*
 * Declares every MainMenuService operation abstract and adds four convenience setters that turn
 * typed values into setItemProperty calls with fixed property names, so a subclass implements only
 * the raw operations. The setters dispatch through the subclass's setItemProperty, so in
 * C4MainMenuService they follow its pending-item handling.
 */
using lornevia.c4;
using lornevia.c4.services;

namespace lornevia.application.mirror
{
	/// <summary>
	/// An abstract base implementation of a <code>MainMenuService</code>.
	/// </summary>
	public abstract class GenericMenuService : lornevia.c4.services.MainMenuService
	{
		public abstract void  beginUpdate();
		
		public abstract void  endUpdate();
		
		public abstract void  removeChildren(string parent);
		
		public abstract void  addItem(string parent, string itemName);
		
		public abstract lornevia.c4.AsyncResult addItem(string p0);
		
		public abstract lornevia.c4.AsyncResult addListener(lornevia.c4.services.MainMenuService.Listener p0);
		
		public abstract lornevia.c4.AsyncResult getContext();
		
		public abstract lornevia.c4.AsyncResult getHost();
		
		public abstract lornevia.c4.AsyncResult getItemProperty(string p0, string p1);
		
		public abstract lornevia.c4.AsyncResult getItems(string p0);
		
		public abstract lornevia.c4.AsyncResult getName();
		
		public abstract lornevia.c4.AsyncResult removeItem(string p0);
		
		public abstract lornevia.c4.AsyncResult removeListener(lornevia.c4.services.MainMenuService.Listener p0);
		
		public abstract lornevia.c4.AsyncResult setContext(lornevia.c4.Context p0);
		
		public abstract lornevia.c4.AsyncResult setHost(lornevia.c4.Host p0);
		
		public abstract lornevia.c4.AsyncResult setItemProperty(string p0, string p1, string p2);
		
		public virtual lornevia.c4.AsyncResult setVisible(string name, bool visible)
		{
			// true is sent as "true" and false as "false".
			AsyncResult result = setItemProperty(name, "visible", (!visible)?"false":"true");
			
			return result;
		}
		
		public virtual lornevia.c4.AsyncResult setText(string name, string text)
		{
			AsyncResult result = setItemProperty(name, "text", text);
			
			return result;
		}
		
		public virtual lornevia.c4.AsyncResult setIndex(string name, int index)
		{
			// The index is sent as decimal text, e.g. 3 becomes "3" and -1 becomes "-1".
			AsyncResult result = setItemProperty(name, "index", java.lang.Integer.toString(index));
			
			return result;
		}
		
		public virtual lornevia.c4.AsyncResult setChecked(string name, bool @checked)
		{
			// Uses the same "true"/"false" encoding as setVisible.
			AsyncResult result = setItemProperty(name, "checked", (!@checked)?"false":"true");
			
			return result;
		}
	}
}

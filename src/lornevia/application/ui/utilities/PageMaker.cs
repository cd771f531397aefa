using System;
using com.ms.vjsharp.cor;

namespace lornevia.application.ui.utilities
{
	/** This interface provides an abstraction whereby some object can request the
	* creation of a page on which it can place components but not know or care who
	* the actually Page implementation is. 
	* <p> The implementation of this interface must provide a "dispatch"
	* method such that when a Page is returned by one of the "createPage" mehtods 
	* the object will actually do something with the page itself. 
	* This facilitates the potential for delayed or abstracted 
	*	managment of pages in a potentially async windowing system.
	*/
	[JavaInterface]
	public interface PageMaker
	{
		/* ------------ Interface Methods ------------- */
		/** Create a title-less, border-less root page with no alpha and undefined
		* position or size, ragged right style, snug down style, not persistent but
		* withcontents cached - IE a standard Page. Be sure to 
		* dispatch the returned Page before using it.
		*
		* @param name The name of the page. May be blank or NULL.
		* @return A Page object.
		* @see lornevia.brae.Page
		* @see lornevia.utilities.RaggedRightLayout
		* @see lornevia.utilities.SnugDownLayout
		* @see #dispatch
		*/
		System.Object createPage(String name);
		/** Create a root page with no title or border (since these are not strictly
		* OE Grundstein (and therefore can be trivially implemented by user) and no 
		* alpha and ragged right style, snug down style, not persistent 
		* but with contents cached - IE a standard Page. Be sure to 
		* dispatch the returned Page before using it.
		*
		* @param name The name of the page. May be blank or NULL.
		* @param x The initial X-position of the page. If 0, also by the 
		* precondition below, the window position must be specified with setPosition in 
		* the client object. 
		* @param y The initial X-position of the page. Zero has the same semantics as x.
		* @param w The initial width of the page. If 0, also by the 
		* precondition below, the window size must be specified with setSize in 
		* the client object. 
		* @param h The initial height of the page. Zero has the same semantics as w.
		* @param persist Should the location and size of this object 
		* be preserved between program execution by storing them in the library 
		* and retrieving them on construction.
		* PRECONDITION: (NOT persist) OR ((x NEQ 0) OR (y NEQ 0) OR (w NEQ 0) OR (h NEQ 0))
		* @return A Page object.
		* @see lornevia.brae.Page
		* @see lornevia.utilities.RaggedRightLayout
		* @see lornevia.utilities.SnugDownLayout
		* @see #dispatch
		*/
		System.Object createPage(String name, int x, int y, int w, int h, bool persist);
		/** Create a child Page with no title or border (since these are not strictly
		* OE Grundstein (and therefore can be trivially implemented by user) and no 
		* alpha and ragged right style, snug down style, not persistent 
		* but with contents cached - IE a standard Page. Be sure to 
		* dispatch the returned Page before using it.
		*
		* @param name The name of the page. May be blank or NULL.
		* @param parent The page in whose namespace, window and position hiearchy 
		* the resulting page will be created. 
		* @see lornevia.brae.Page
		* @see lornevia.utilities.RaggedRightLayout
		* @see lornevia.utilities.SnugDownLayout
		* @see #dispatch
		*/
		System.Object createSubPage(String name, System.Object parent);
		/** "Dispatch" a Page such that it will do something with the contents
		* of an externally created Page object like display it etc.
		* @param page The page to dispatch.
		* @see createPage
		*/
		void  dispatch(System.Object page);
	}
}

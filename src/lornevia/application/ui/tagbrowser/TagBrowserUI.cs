using com.ms.vjsharp.cor;
using java.io;

namespace lornevia.application.ui.tagbrowser
{
    /**  Represents an object that can display or render the
    *	Tags contained in a DICOM data set in either tabular,
    *	tree or some other appropriate hierarchical way.
    *	Any type of GUI implementation of the tag browser
    *	must implement this interface in order to work with
    *	the associated TagBrowserModel object.
    *
    *  <p>This interface encapsulate the minimal set of methods
    *	that TagBrowserModel expects a visualize implementation
    *	to provide.
    *
    *	@see TagBrowserModel
    *	@see CommonDataToNodeTranl
    *
    */
    [JavaInterface]
    public interface TagBrowserUI
    {
        /* ---------------- Interface Methods -------------- */
        /** Request a content refresh of this view at some later stage.
        *	This means that the visualize should fetch new content and
        *	refresh its display. It however does not gurantee a change.
        */
        void  refresh();
        /** Request a config refresh of this view at some later stage.
        *	This means that the visualize should fetch new
        *	configuration infomration and update its current
        *	display. It however does not gurantee a change.
        */
        void  reconfigure();
        /** Save this current tag browser UI information to
        *	the output stream provided.
        *
        *	@param OutputStream os the output stream needed to write
        *				information to
        *	@return boolean true if info is successfully saved to
        *				the output stream
        */
        bool  saveToStream(OutputStream os);
    }
}

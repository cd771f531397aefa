/*
 * Declares refresh, reconfigure and ExpandAll operations, plus saving to a java.io OutputStream
 * that returns a bool.
 */
namespace lornevia.application.mirror.ui.tagbrowser {
	using java.io;
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface TagBrowserUI {
		void refresh();

		void reconfigure();

		void ExpandAll();

		bool  saveToStream(
			OutputStream os);
	}
}

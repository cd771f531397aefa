/*
 * Extends Scroll with keyboard paging. On the #start phase of a key event whose mode is pageUp,
 * pageDown or home, it moves the viewer's data indexer to the first, last or middle point. Every
 * non-null event is still passed to Scroll.action.
 */
namespace lornevia.application.mirror.imaging.interactors {
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using lornevia.imaging.viewer.events;
	using lornevia.application.imaging.interactors;
	using lornevia.application.imaging.utilities;

	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")]
	public class ScrollExt : Scroll, Attachable {
		private const string PAGE_UP = "pageUp";
		private const string PAGE_DOWN = "pageDown";
		private const string HOME = "home";
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override bool action(string mode, string phase) {
			var viewerEvent = this.getEvent();
			if (viewerEvent == null) {
				return false;
			}
			if (viewerEvent is KeyEvent && StringImpl.equalsIgnoreCase(phase, "#start")) {
				if (StringImpl.equals(mode, PAGE_UP) || StringImpl.equals(mode, PAGE_DOWN) || StringImpl.equals(mode, HOME)) {
					this.scroll(mode);
				}
			}
			return base.action(mode, phase);
		}

		private void scroll(string mode) {
			var viewer = this.getViewer();
			var indexer = new DataIndexer(viewer);
			int numPoints = indexer.getNumPoints();
			if (StringImpl.equals(mode, PAGE_UP)) {
				indexer.setOffset(0);
			}
			else if (StringImpl.equals(mode, PAGE_DOWN)) {
				indexer.setOffset(numPoints - 1);
			}
			else {
				// The home key picks the middle point: with 7 points the offset is 3. With 0
				// points, pageDown would set an offset of -1.
				indexer.setOffset(numPoints / 2);
			}
		}
	}
}

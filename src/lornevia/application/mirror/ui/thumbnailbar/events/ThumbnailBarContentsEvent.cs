/*
 * A thumbnail bar event that carries the bar as its source and no other data.
 */
namespace lornevia.application.mirror.ui.thumbnailbar.events {
    using java.util;
    using lornevia.data;
    public class ThumbnailBarContentsEvent:ThumbnailBarEvent {
        public ThumbnailBarContentsEvent(ThumbnailBar thumbnailBar):base(thumbnailBar){
        }
    }
}

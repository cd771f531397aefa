/*
 * Abstract base for thumbnail bar events: the bar that raises an event becomes the EventObject
 * source, and MemberwiseClone calls the runtime's clone hook before copying.
 */
namespace lornevia.application.mirror.ui.thumbnailbar.events {
    using java.util;
    using lornevia.data;
    public abstract class ThumbnailBarEvent:EventObject {
        public override object MemberwiseClone(){
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public ThumbnailBarEvent(ThumbnailBar thumbnailBar):base(thumbnailBar){
        }
    }
}

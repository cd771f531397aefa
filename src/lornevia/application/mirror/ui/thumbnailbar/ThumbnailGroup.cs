/*
 * Holds the thumbnails that belong under one set of criteria. It keeps them free of duplicates
 * and, when a comparator is set, re-sorts them after every change. Callers read the list through
 * an unmodifiable view and can look a thumbnail up by the image source it shows. The criteria are
 * handed out only as copies.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    
    
    public class ThumbnailGroup {
        /// <summary>
        /// Kept private. getCriteria hands out copies, so changing what a caller gets back does not
        /// change the group.
        /// </summary>
        private lornevia.data.model.DataSet criteria;
        private java.util.List thumbnails;
        /// <summary>
        /// May be null, in which case the list keeps the order in which thumbnails were added.
        /// </summary>
        private java.util.Comparator comparator;
        
        public ThumbnailGroup(lornevia.data.model.DataSet criteria) : 
                this(criteria, null) {
        }
        
        public ThumbnailGroup(lornevia.data.model.DataSet criteria, java.util.Comparator comparator) {
            this.criteria = criteria;
            this.thumbnails = new java.util.ArrayList();
            this.comparator = comparator;
        }
        
        public virtual lornevia.data.model.DataSet getCriteria() {
            return ((lornevia.data.model.DataSet)(this.criteria.copy()));
        }
        
        /// <summary>
        /// The view cannot be changed through, but it follows later adds and removes because it
        /// wraps the live list.
        /// </summary>
        public virtual java.util.List getThumbnails() {
            return java.util.Collections.unmodifiableList(this.thumbnails);
        }
        
        /// <summary>
        /// Matches by reference identity of the image source, not by equals. Returns the first
        /// match in the current list order, or null.
        /// </summary>
        public virtual Thumbnail getThumbnail(lornevia.data.DataSource images) {
            java.util.Iterator iter;
            Thumbnail thumbnail;
            iter = this.thumbnails.iterator();
            while (iter.hasNext()) {
                thumbnail = ((Thumbnail)(iter.next()));
                if ((((object)(thumbnail.getImages())) == ((object)(images)))) {
                    return thumbnail;
                }
            }
            return null;
        }
        
        public virtual void addThumbnail(Thumbnail thumbnail) {
            // Duplicates, as judged by the thumbnail's equals, are dropped silently. Only a real
            // insert triggers the re-sort.
            if ((this.thumbnails.contains(thumbnail) == false)) {
                this.thumbnails.add(thumbnail);
                if ((this.comparator != null)) {
                    java.util.Collections.sort(this.thumbnails, this.comparator);
                }
            }
        }
        
        public virtual void removeThumbnail(Thumbnail thumbnail) {
            if ((this.thumbnails.contains(thumbnail) == true)) {
                this.thumbnails.remove(thumbnail);
                if ((this.comparator != null)) {
                    java.util.Collections.sort(this.thumbnails, this.comparator);
                }
            }
        }
        
        /// <summary>
        /// Setting a comparator re-sorts the list right away. Setting null keeps the present order
        /// and stops sorting on later changes.
        /// </summary>
        public virtual void setComparator(java.util.Comparator comparator) {
            this.comparator = comparator;
            if ((comparator != null)) {
                java.util.Collections.sort(this.thumbnails, comparator);
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}

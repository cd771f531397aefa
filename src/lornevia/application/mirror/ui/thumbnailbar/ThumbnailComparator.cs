/*
 * Sorts thumbnails, and groups of them, by the series behind their images. A group stands in for
 * its first thumbnail, so a list that mixes groups and single thumbnails can be sorted in one
 * pass. Nulls and thumbnails without images sort after everything else. The remaining pairs go to
 * the series comparator, which defaults to ordering by date and time.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    
    
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
    public class ThumbnailComparator : java.util.Comparator {
        /// <summary>
        /// Compares series data nodes, not thumbnails. Either constructor sets it, and compare
        /// reaches it only once both sides have images.
        /// </summary>
        private java.util.Comparator dateTimeComparator;
        
        /// <summary>
        /// Returns negative, zero or positive like any Comparator. For example, compare(null, t)
        /// gives 1 and compare(t, null) gives -1, so nulls end up at the back of an ascending sort.
        /// compare(null, null) takes the first branch and gives 0.
        /// </summary>
        public virtual int compare(object o1, object o2) {
            Thumbnail thumbnail1;
            ThumbnailGroup group1;
            Thumbnail thumbnail2;
            ThumbnailGroup group2;
            lornevia.data.model.DataNode image1;
            lornevia.data.model.DataNode image2;
            lornevia.data.model.DataNode series1;
            lornevia.data.model.DataNode series2;
            int result;
            if ((o1 == o2)) {
                result = 0;
            }
            else {
                if ((o1 == null)) {
                    result = 1;
                }
                else {
                    if ((o2 == null)) {
                        result = -1;
                    }
                    else {
                        // A group is represented by its first thumbnail. get(0) on a group with no
                        // thumbnails throws, so a group given here needs at least one thumbnail.
                        // Any other non-null object is cast to Thumbnail.
                        if (((o1 is ThumbnailGroup) 
                                    == true)) {
                            group1 = ((ThumbnailGroup)(o1));
                            thumbnail1 = ((Thumbnail)(group1.getThumbnails().get(0)));
                        }
                        else {
                            thumbnail1 = ((Thumbnail)(o1));
                        }
                        if (((o2 is ThumbnailGroup) 
                                    == true)) {
                            group2 = ((ThumbnailGroup)(o2));
                            thumbnail2 = ((Thumbnail)(group2.getThumbnails().get(0)));
                        }
                        else {
                            thumbnail2 = ((Thumbnail)(o2));
                        }
                        // A thumbnail whose image source is null or empty sorts after one that has
                        // images.
                        if ((((thumbnail1.getImages() == null) 
                                    || (thumbnail1.getImages().content().size() == 0)) 
                                    == true)) {
                            result = 1;
                        }
                        else {
                            if ((((thumbnail2.getImages() == null) 
                                        || (thumbnail2.getImages().content().size() == 0)) 
                                        == true)) {
                                result = -1;
                            }
                            else {
                                // Only the first image each source iterates to is looked at, and
                                // its series decides the place of the whole thumbnail.
                                image1 = ((lornevia.data.model.DataNode)(thumbnail1.getImages().content().iterator().next()));
                                image2 = ((lornevia.data.model.DataNode)(thumbnail2.getImages().content().iterator().next()));
                                // Both images are turned into their series before comparing, so
                                // two thumbnails from the same series compare as equal under a
                                // series-level comparator.
                                series1 = lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(image1);
                                series2 = lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(image2);
                                result = this.dateTimeComparator.compare(series1, series2);
                            }
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Without an argument, series are ordered by ComparatorDateTime.
        /// </summary>
        public ThumbnailComparator() {
            this.dateTimeComparator = new lornevia.application.mirror.data.comparators.ComparatorDateTime();
        }

        /// <summary>Orders by the given comparator of series instead of their date and time.</summary>
        public ThumbnailComparator(java.util.Comparator seriesComparator) {
            this.dateTimeComparator = seriesComparator;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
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

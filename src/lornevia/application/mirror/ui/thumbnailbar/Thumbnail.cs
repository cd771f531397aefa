/*
 * Wraps one Partition of views together with its input pins, a selection flag and a switch for
 * partition marking. setPartitionAttribute walks each position of the partition, compares the
 * image objects that the views hold there, and stamps a localized text onto every image at
 * positions where the views disagree. clearPartitionAttribute walks the same positions and removes
 * that stamp. Both methods do nothing until setPartitioningEnabled(true) is called.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    using System;
    using java.util;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.util;
    using lornevia.application.mirror.data;
    using lornevia.core;
    using System.Reflection;
    public class Thumbnail {
        private Partition partition;
        private ArrayList inputPins;
        private bool selected;
        /// <summary>
        /// Defaults to false, so marking and clearing stay off until they are enabled explicitly.
        /// </summary>
        private bool partitioningEnabled=false;
        public Thumbnail(Partition partition,ArrayList inputPins){
            this.partition=partition;
            this.inputPins=inputPins;
            this.selected=false;
            this.partitioningEnabled=false;
        }
        public virtual void setPartitioningEnabled(bool enable){
            this.partitioningEnabled=enable;
        }
        public virtual Partition getPartition(){
            return this.partition;
        }
        public virtual DataSource getImages(){
            // This uses the argument-less review(), whose first dimension also sets how many
            // positions the marking loops visit.
            return this.partition.review();
        }
        public virtual ArrayList getInputPins(){
            return this.inputPins;
        }
        public virtual void setSelected(bool selected){
            this.selected=selected;
        }
        public virtual bool getSelected(){
            return this.selected;
        }
        /// <summary>
        /// Does nothing unless partitioning is enabled and there is more than one view. Marks every
        /// image at a position where neighbouring views hold different image objects.
        /// </summary>
        public virtual void setPartitionAttribute(){
            if(!this.partitioningEnabled)
                return;
            int viewCount=this.partition.getViewCount();
            if(viewCount>1){
                // Only positions below the length of the default review are visited, in every
                // view.
                int length=this.partition.review().length(0);
                for(int i=0;i<length;i++){
                    DataPoint p=new DataPoint(i);
                    bool differences=false;
                    for(int j=0;j<viewCount-1;j++)
                        if(this.partition.review(j).image(p)!=this.partition.review(j+1).image(p)){
                            differences=true;
                            break;
                        }
                    if(differences){
                        for(int j=0;j<viewCount;j++){
                            DataNode image=this.partition.review(j).image(p);
                            // A null image is skipped; the remaining views and positions
                            // are still marked.
                            if(image==null)
                                continue;
                            // The mark's value is the localized PartitionText resource, and it is
                            // looked up again for each image that is marked.
                            LocaleResourceManager lrm=(LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                            String s=lrm.getStringResource(Assembly.GetExecutingAssembly(),"lornevia.application.mirror.ui.thumbnailbar.resources.UIthumbnailbarRes","PartitionText");
                            // The text is written at index 0 of dataPartition on the image fetched
                            // again from view j.
                            this.partition.review(j).image(p).setAt(MirrorDictionary.Attributes.dataPartition,0,s);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the mark from every image that holds it; views without an image at a position
        /// are skipped.
        /// </summary>
        public virtual void clearPartitionAttribute(){
            if(!this.partitioningEnabled)
                return;
            int viewCount=this.partition.getViewCount();
            if(viewCount>1){
                int length=this.partition.review().length(0);
                for(int i=0;i<length;i++){
                    DataPoint p=new DataPoint(i);
                    for(int j=0;j<viewCount;j++){
                        DataNode image=this.partition.review(j).image(p);
                        // Checking contains first means remove runs only on images that actually
                        // carry the mark.
                        if(image!=null&&image.contains(MirrorDictionary.Attributes.dataPartition))
                            image.remove(MirrorDictionary.Attributes.dataPartition);
                    }
                }
            }
        }
        /// <summary>
        /// After ObjectImpl.clone, this returns a shallow copy, so the clone shares its partition
        /// and inputPins with the original.
        /// </summary>
        public new virtual Object MemberwiseClone(){
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override String ToString(){
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}

/*
 * Selects thumbnails in a thumbnail bar to match the viewers listed in a data drop model. For each
 * viewer that has an output pin, updateCustomSelectedThumbnails looks up that pin's output entry
 * in the bar. It tries the entry's input pins in order, asking getFirstThumbnail for a thumbnail
 * that accepts each pin. getFirstThumbnail prefers an unselected ordinary thumbnail, then one
 * already picked in this pass, then a localizer found by isScout. The active flags on the outputs
 * are toggled around each selection, and the current output is set active again at the end.
 */
namespace lornevia.application.mirror.ui.thumbnailbar {
    using System;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.application.mirror.data;
    using lornevia.application.mirror.ui.tagbrowser;
    using lornevia.application.core;
    public class ThumbnailSelectorBySopType:ThumbnailSelector {
        /// <summary>
        /// The third value of this tag is compared with LOCALIZER in isScout.
        /// </summary>
        private const int IMAGE_TYPE_TAG=0x00080008;
        public ThumbnailSelectorBySopType(){
        }
        /// <summary>
        /// Returns false with no changes when there is no data drop, no model, no viewer entries or
        /// no thumbnail groups; after selecting it also returns false, so every path returns false.
        /// </summary>
        public override bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar){
            if(this.dataDrop==null||this.dataDrop.getModel()==null||(!this.dataDrop.getModel().contains(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer))||this.dataDrop.getModel().sizeOf(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer)==0||thumbnailbar.getThumbnailGroups().size()==0)
                return false;
            else{
                DataSet[] selections=(DataSet[])this.dataDrop.getModel().get(lornevia.application.mirror.ui.datadrop.DataDrop.Model.viewer).toArray();
                java.util.ArrayList selectedThumbnails=new java.util.ArrayList();
                String currentOutputPin=this.getCurrentOutputPin();
                DataSet currentOutputData=this.getThumbnailBarOutput(thumbnailbar,currentOutputPin);
                // The current output is marked inactive for the whole loop and marked active again
                // once the loop ends.
                if(currentOutputData!=null)
                    currentOutputData.setAt(ThumbnailBar.Model.Output.active,0,"false");
                for(int i=0;i<selections.Length;i++)
                    if(selections[i].contains(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin)&&selections[i].sizeOf(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin)>0){
                        String outputPin=selections[i].getStringAt(lornevia.application.mirror.ui.datadrop.DataDrop.Model.Viewer.outputPin,0);
                        DataSet outputData=this.getThumbnailBarOutput(thumbnailbar,outputPin);
                        if(outputData!=null)
                            for(int j=0;j<outputData.sizeOf(ThumbnailBar.Model.Output.inputPin,0);j++){
                                String sopType=outputData.getStringAt(ThumbnailBar.Model.Output.inputPin,j);
                                Thumbnail firstThumbnail=this.getFirstThumbnail(thumbnailbar,sopType,selectedThumbnails);
                                if(firstThumbnail!=null){
                                    // The output is active only around selectThumbnail. Recording
                                    // the thumbnail in selectedThumbnails lets later viewers
                                    // prefer other thumbnails.
                                    outputData.setAt(ThumbnailBar.Model.Output.active,0,"true");
                                    thumbnailbar.selectThumbnail(firstThumbnail);
                                    outputData.setAt(ThumbnailBar.Model.Output.active,0,"false");
                                    selectedThumbnails.add(firstThumbnail);
                                    break;
                                }
                            }
                    }
                if(currentOutputData!=null)
                    currentOutputData.setAt(ThumbnailBar.Model.Output.active,0,"true");
                return false;
            }
        }
        /// <summary>
        /// Scans groups and their thumbnails in order, considering only thumbnails whose input pins
        /// contain sopType. The first unselected non-localizer match is returned at once. Otherwise
        /// it returns the first already-selected non-localizer match, then the first localizer,
        /// then null.
        /// </summary>
        private Thumbnail getFirstThumbnail(ThumbnailBar thumbnailBar,String sopType,java.util.ArrayList selectedThumbnails){
            java.util.List thumbnailGroups=thumbnailBar.getThumbnailGroups();
            Thumbnail firstThumbnail=null;
            Thumbnail firstScout=null;
            // True when the model's multipleOutputsPerThumbnail value equals Y ignoring case, with
            // Y used when the value is absent. When false, thumbnails already selected in this
            // pass are skipped entirely, so none is picked twice in one pass.
            bool singleSelectionPerThumbnail=com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(thumbnailBar.getModel().getStringAt(ThumbnailBar.Model.multipleOutputsPerThumbnail,0,"Y"),"Y");
            for(int groupNr=0;groupNr<thumbnailGroups.size();groupNr++){
                ThumbnailGroup group=(ThumbnailGroup)thumbnailGroups.get(groupNr);
                java.util.List thumbnails=group.getThumbnails();
                for(int thumbNr=0;thumbNr<thumbnails.size();thumbNr++){
                    Thumbnail thumb=(Thumbnail)thumbnails.get(thumbNr);
                    if(thumb.getInputPins().contains(sopType)){
                        if(!singleSelectionPerThumbnail)
                            if(selectedThumbnails.contains(thumb))
                                continue;
                        if(this.isScout(thumb)){
                            if(firstScout==null)
                                firstScout=thumb;
                        }
                        else if(selectedThumbnails.contains(thumb)){
                            if(firstThumbnail==null)
                                firstThumbnail=thumb;
                        }
                        else
                            return thumb;
                    }
                }
            }
            if(firstThumbnail!=null)
                return firstThumbnail;
            else
                return firstScout;
        }
        /// <summary>
        /// Looks only at the thumbnail's first image. It counts as a localizer when IMAGE_TYPE_TAG
        /// has at least three values and the third is LOCALIZER ignoring case. A thumbnail with no
        /// images, or with fewer than three values, is not one.
        /// </summary>
        private bool isScout(Thumbnail thumbnail){
            java.util.Collection images=thumbnail.getImages().content();
            if(images.size()>0){
                DataNode node=(DataNode)images.iterator().next();
                if(node.sizeOf(IMAGE_TYPE_TAG,0)>=3)
                    return com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(node.getStringAt(IMAGE_TYPE_TAG,2),"LOCALIZER");
            }
            return false;
        }
    }
}

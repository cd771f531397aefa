namespace lornevia.application.ui.volumeprotocol {
    using System;
    using lornevia.imaging.volume;

    public partial class ProtocolControlCore {
        /// <summary>
        /// <para>Shares the renderer's viewer, render view and volume interactor once the renderer
        /// is ready: both browsers browse the render view and one protocol context, the applier
        /// puts the chosen protocol on the render view, the saver keeps it, and the add-tissue
        /// interactor follows the active browser. With any of them missing the sharing ends.</para>
        /// </summary>
        public virtual void setup(lornevia.imaging.viewer.Viewer viewer, lornevia.data.DataView renderView, lornevia.imaging.viewer.Interactor volumeInteractor) {
            if(setUp) {
                setUp=false;
                updateMeasurementConnection();
                updateOverlayConnection();
                updateSegmentationConnection();
                updateEditorConnection(false);
                updateTissueEditorConnection(false);
                browser.port(BaseBrowser.CURRENCY).clear();
                imgBrowser.port(BaseBrowser.CURRENCY).clear();
                browser.port(BaseBrowser.DATA).clear();
                imgBrowser.port(BaseBrowser.DATA).clear();
                applier.port(ProtocolApplier.DATAVIEW).clear();
                saver.port(ProtocolSaver.DATAVIEW).clear();
            }
            this.viewer=viewer;
            if(viewer==null || renderView==null || volumeInteractor==null) {
                return;
            }
            if(applier==null) {
                ProtocolContext protocol=new ProtocolContext();
                browser.port(BaseBrowser.PROTOCOL).connect("protocol",protocol);
                imgBrowser.port(BaseBrowser.PROTOCOL).connect("protocol",protocol);
                applier=new ProtocolApplier();
                saver=new ProtocolSaver();
                addTissueInteractor=new lornevia.application.imaging.interactors.AddTissue();
            }
            browser.port(BaseBrowser.DATA).connect("0",renderView);
            imgBrowser.port(BaseBrowser.DATA).connect("0",renderView);
            applier.port(ProtocolApplier.DATAVIEW).connect("0",renderView);
            saver.port(ProtocolSaver.DATAVIEW).connect("0",renderView);
            browser.port(BaseBrowser.CURRENCY).connect("applier",applier);
            imgBrowser.port(BaseBrowser.CURRENCY).connect("saver",saver);
            setUp=true;
            setUpClassificationEditor(editor,true);
            setUpClassificationEditor(tissueEditor,false);
            if(modality!=null) {
                updateBrowserModality(modality);
            }
            updateEditorConnection(inProtocolContext);
            updateTissueEditorConnection(!inProtocolContext);
            updateAddTissueConnection();
            updateMeasurementConnection();
            updateOverlayConnection();
            updateSegmentationConnection();
            updateDisplay();
        }
    }
}

namespace lornevia.application.ui.volumeprotocol {
    using System;

    /// <summary>
    /// <para>A utility class used to build the volume protocol control.</para>
    /// </summary>
    public partial class ProtocolControlCore {
        /// <summary>
        /// <para>The interface for viewers of this control.</para>
        /// </summary>
        public interface Listener : java.util.EventListener {
            void updateDisplay(ProtocolControlCore source,ProtocolControlCore.LayoutArgs layout);
        }

        /// <summary>
        /// <para>The resource manager of the volume protocol control core.</para>
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm = { null };

        /// <summary>
        /// <para>Returns the locale resource manager of the volume protocol control core.</para>
        /// </summary>
        private static lornevia.util.LocaleResourceManager getLrmInstance() {
            // Double-checked lazy lookup. The outer test skips the lock once the manager is bound.
            // The inner test stops two threads that both saw null from binding it twice. The
            // one-element array is used both as the holder and as the lock object.
            if(lrm[0]==null) {
                lock(lrm) {
                    if(lrm[0]==null) {
                        lrm[0]=(lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            // After the first successful bind, every instance shares this one manager.
            return lrm[0];
        }

        /// <summary>
        /// <para>Return locale dependent string.</para>
        /// </summary>
        public virtual string getStringResource(string key) {
            // Strings are looked up by this instance's runtime class and the fixed resource base
            // name, so a subclass resolves keys against its own class.
            return getLrmInstance().getStringResource(klass,fileBase,key);
        }
		
        #region " unidentified "

        /// <summary>
        /// The modality is stored even before setup, so a later setup can read it.
        /// </summary>
        private string modality=null;

        private bool setUp=false;
        public lornevia.imaging.volume.ProtocolBrowser browser;
        public lornevia.imaging.volume.ClassificationEditor editor;
        public lornevia.imaging.volume.ImageBrowser imgBrowser;
        public lornevia.imaging.volume.ClassificationEditor tissueEditor;
        public ProtocolControl.ComboBox segmentationCombo;
        public ChainedSegmentationControl chainedFuzzySegmentationControl;
        public FuzzySegmentationControl fuzzySegmentationControl;
        public ChainedSegmentationControl chainedBinarySegmentationControl;
        public BinarySegmentationControl binarySegmentationControl;
        public MeasurementControl measurementControl;
        public ProtocolControl.GroupBox segmentationGroup;
        public ProtocolControl.GroupBox measurementGroup;
        private lornevia.imaging.volume.ProtocolApplier applier;

        public lornevia.imaging.volume.ProtocolSaver saver;

        private java.lang.Class klass;
        
        private String fileBase="lornevia.application.ui.volumeprotocol.VolumeProtocolResource";
        
        private lornevia.application.imaging.interactors.AddTissue addTissueInteractor;

        public lornevia.imaging.viewer.Viewer viewer;

        // true if the fuzzy segmentation strategy is selected
        private bool fuzzySelected=false;

        /// <summary>
        /// <para>The listener multicaster of the event multicaster.</para>
        /// </summary>
        private lornevia.util.EventMulticaster multicaster;

        // Specifies the layout of the volume protocol control
        public LayoutArgs layout;
		
        /// <summary>
        /// <para>The tag of the overlay port.</para>
        /// </summary>
        public const String TissueOverlayPort="TOPort";

        /// <summary>
        /// <para>The overlay A-plane wire.</para>
        /// </summary>
        public const String TissueOverlayWire="0";

        /// <summary>
        /// <para>The number or reformats.</para>
        /// </summary>
        public const int NumReformats=3;

        /// <summary>
        /// <para>The tissue overlay to highlight tissues in the images of the volume image.</para>
        /// @since  LorneVia 1.0
        /// </summary>
        public lornevia.imaging.overlay.TissueOverlay overlay;

        /// <summary>
        /// <para>The data view sink of the overlay.</para>
        /// </summary>
        public lornevia.data.DataSource.ChangeListener overlayDataViewSink;

        /// <summary>
        /// <para>The data view sink of the input.</para>
        /// </summary>
        public lornevia.data.DataSource.ChangeListener inputDataViewSink;

        /// <summary>
        /// Starts in protocol mode, matching the layout defaults and the "true by default" note on
        /// showProtocolContext.
        /// </summary>
        public bool inProtocolContext=true;
        #endregion

        /// <summary>
        /// Before setup, this only records the modality. Once set up, it writes the modality into
        /// the protocol browser's config, switches back to protocol mode and clears the editor's
        /// volume model.
        /// </summary>
        public virtual void updateBrowserModality(String modality) {
            this.modality=modality;
            if(setUp) {
                // The first match of the config property query is taken. The null test below skips
                // the write when the model returns no such property.
                lornevia.data.model.DataSet set=(lornevia.data.model.DataSet)browser.getModel().select(".//config"+":Property[config:name='#modality']")[0];
                if(null!=set) {
                    set.setAt(1074221060, 0, modality);
                }
                // Switching modality always drops back to protocol mode, which reroutes every
                // connection through showProtocolContext.
                showProtocolContext(true);
                editor.setVolumeModel(null);
            }
        }

        /// <summary>
        /// <para>Updates connections to the measurements&apos; sphere.</para>
        /// @since LorneVia 1.0
        /// </summary>
        private void updateMeasurementConnection() {
            // The measurement control is wired to the image browser only when all three hold:
            // setup is done, image mode is active and measurements are shown. Any other state
            // removes the wire.
            if(setUp && !inProtocolContext && layout.showMeasurements) {
                // The containsWire test keeps repeated calls from adding a second wire for the
                // same control.
                if(!imgBrowser.port("#CurrencyPort").containsWire(measurementControl)) {
                    imgBrowser.port("#CurrencyPort").connect("measurement",measurementControl);
                }
            } else {
                // Disconnecting only when wired lets this run safely from every layout or context
                // change.
                if(imgBrowser.port("#CurrencyPort").containsWire(measurementControl)) {
                    imgBrowser.port("#CurrencyPort").disconnect(measurementControl);
                }
            }
        }

        /// <summary>
        /// <para>Determines if the fuzzy segmentation option is selected.</para>
        /// @since LorneVia 1.7
        /// </summary>
        /// <returns>    Returns true if the fuzzy segmentation option is selected. </returns>
        public virtual bool isFuzzySelected() {
            return fuzzySelected;
        }

        /// <summary>
        /// <para>Handles the selection of a segmentation strategy from the combobox.</para>
        /// @since LorneVia 1.7
        /// </summary>
        public virtual void segmentationSelected() {
            // The strategy is found by comparing the displayed combo item with the localized
            // "FuzzySegmentation" text, ignoring case. Any other item counts as binary. The combo
            // items must therefore come from the same resource.
            bool selectStatus=String.Equals(segmentationCombo.getItem(segmentationCombo.getSelectionIndex()),getStringResource("FuzzySegmentation"),StringComparison.OrdinalIgnoreCase);
            // Connections are rebuilt, and seeds carried over, only on a real change of strategy.
            // Reselecting the same item does nothing.
            if(selectStatus!=fuzzySelected) {
                fuzzySelected=selectStatus;
                // Rewiring comes before the visibility change. The seeds are therefore moved to
                // the newly selected control before it is shown.
                updateSegmentationConnection();
                segmentationUpdateVisible();
            }
        }

        /// <summary>
        /// <para>Updates the visibility of the segmentation controls based on whether or</para>
        /// <para>not the fuzzy strategy was selected.</para>
        /// @since LorneVia 1.7
        /// </summary>
        public virtual void segmentationUpdateVisible() {
            // Exactly one of the two chained controls is visible at a time.
            chainedFuzzySegmentationControl.setVisible(fuzzySelected);
            chainedBinarySegmentationControl.setVisible(!fuzzySelected);
        }

        /// <summary>
        /// <para>Resets the seeds for whichever segmentation control is currently showing.</para>
        /// @since LorneVia 1.7
        /// </summary>
        public virtual void resetSegmentationSeeds() {
            // Each control is tested for null on its own, so this works while only one control
            // exists.
            if(binarySegmentationControl!=null) {
                binarySegmentationControl.resetSeeds();
            }
            if(fuzzySegmentationControl!=null) {
                fuzzySegmentationControl.resetSeeds();
            }
        }

        /// <summary>
        /// <para>Adds a listener to this control.  Does nothing if the listener</para>
        /// <para>is null.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="listener">   The listener to add. </param>
        public virtual void addListener(Listener listener) {
            // A null listener is ignored rather than stored.
            if(listener==null)
                return;

            // add the listener to the event multicaster
            if(multicaster==null) {
                // The multicaster is created lazily on the first listener.
                multicaster=new lornevia.util.EventMulticaster();
            }
            multicaster.add(listener);
        }

        /// <summary>
        /// <para>Removes the listener from this instance.</para>
        /// <para>Does nothing if the listener is null.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="listener">   The listener to remove. </param>
        public virtual void removeListener(Listener listener) {
            if(listener==null||multicaster==null) {
                return;
            }
            multicaster.remove(listener);
            // The multicaster is dropped once empty. updateDisplay can then return early on null
            // with no listeners.
            if(multicaster.isEmpty()) {
                multicaster=null;
            }
        }

        /// <summary>
        /// <para>Tells the listeners to update their display based on the given layout.</para>
        /// </summary>
        public virtual void updateDisplay() {
            // With no listeners, layout changes are kept but nobody is notified.
            if(multicaster==null) {
                return;
            }
            // The loop walks a snapshot array from the multicaster rather than the multicaster
            // itself.
            System.Object[] ls=multicaster.invocations();
            for(int i=0; i<ls.Length; i++) {
                ((Listener)ls[i]).updateDisplay(this, layout);
            }
        }

        /// <summary>
        /// Only this listener-facing flag changes here. No wiring depends on the protocol browser
        /// flag.
        /// </summary>
        public virtual void showProtocolBrowser(bool show) {
            layout.showProtocolBrowser=show;
            updateDisplay();
        }

        /// <summary>
        /// Shows or hides the protocol maps and also connects or disconnects the protocol editor to
        /// match, before listeners are told.
        /// </summary>
        public virtual void showProtocolMaps(bool show) {
            layout.showProtocolMaps=show;
            updateEditorConnection(show);
            updateDisplay();
        }

        /// <summary>
        /// Only this listener-facing flag changes here. No wiring depends on the image browser
        /// flag.
        /// </summary>
        public virtual void showImageBrowser(bool show) {
            layout.showImageBrowser=show;
            updateDisplay();
        }

        /// <summary>
        /// Shows or hides the image maps and also connects or disconnects the tissue editor to
        /// match, before listeners are told.
        /// </summary>
        public virtual void showImageMaps(bool show) {
            layout.showImageMaps=show;
            updateTissueEditorConnection(show);
            updateDisplay();
        }

        /// <summary>
        /// The flag must be set before updateSegmentationConnection, which reads
        /// layout.showSegmentation.
        /// </summary>
        public virtual void showSegmentationControl(bool show) {
            layout.showSegmentation=show;
            updateSegmentationConnection();
            updateDisplay();
        }

        /// <summary>
        /// The flag must be set before updateMeasurementConnection, which reads
        /// layout.showMeasurements.
        /// </summary>
        public virtual void showMeasurements(bool show) {
            layout.showMeasurements=show;
            updateMeasurementConnection();
            updateDisplay();
        }

        /// <summary>
        /// <para>Changes the layout of the volume protocol control to show the overlay if {@code show} is set to true.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="show">   if true, the layout of the volume protocol control is changed to show the overlay. </param>
        public virtual void showOverlay(bool show) {
            // Unlike the other show methods, this does not call updateDisplay, so listeners are
            // not notified of the overlay flag.
            layout.showOverlay=show;
            updateOverlayConnection();
        }

        /// <summary>
        /// <para>Updates connections to the {@code editor}.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="connect">    if true, connects the editor to this volume protocol control&apos;s browser; otherwise disconnects the editor. </param>
        private void updateEditorConnection(bool connect) {
            // connect true attaches the editor to the protocol browser's currency port, adding no
            // duplicate wire. false detaches it, and only if it is attached.
            if(connect) {
                if(!browser.port("#CurrencyPort").containsWire(editor)) {
                    browser.port("#CurrencyPort").connect("prototocol editor",editor);
                }
            } else {
                if(browser.port("#CurrencyPort").containsWire(editor)) {
                    browser.port("#CurrencyPort").disconnect(editor);
                }
            }
        }

        /// <summary>
        /// Lazily builds the overlay on first use. Later calls return the same instance until
        /// resetOverlay clears it.
        /// </summary>
        public virtual lornevia.imaging.overlay.TissueOverlay getOverlay() {
            if(null==overlay) {
                overlay=new lornevia.imaging.overlay.TissueOverlay();
                lornevia.data.model.DataSet spec=lornevia.core.ContextBroker.infospace().createDataSet("overlay:Overlay");
                lornevia.data.model.Infoset state=lornevia.core.ContextBroker.infospace().getInfosetByPrefix("config");
                lornevia.data.model.DataSetDefinition def=state.getDataSetDefinition("Activation");
                // One activation data set is built per reformat, NumReformats = 3 here. Each
                // stores its own index as a one-element int array, so the overlay spec holds
                // entries 0, 1 and 2 at matching positions.
                for(int i=0; i<NumReformats; ++i) {
                    lornevia.data.model.DataSet act=state.createDataSet(def);
                    act.set(1074221066,"0");
                    act.set(1074221067, new int[]
                    {
                        i
                    });
                    spec.setAt(1074221088, i, act);
                }
                // The spec is connected under wire "0", the TissueOverlayWire tag.
                overlay.port("#Model").connect(TissueOverlayWire,spec);
                lornevia.data.DataView output=(lornevia.data.DataView)overlay.port("#Output").pin("1").wire();
                // The overlay change listener is attached only here, when the overlay is created.
                // resetOverlay removes it, so each overlay instance gets exactly one registration.
                output.addListener(overlayDataViewSink);
            }
            return overlay;
        }

        /// <summary>
        /// <para>Resets the overlay i.e. removes listeners and makes it available for garbage collection.</para>
        /// </summary>
        public virtual void resetOverlay() {
            // Requires an existing overlay. It detaches the listener added in getOverlay, and the
            // next getOverlay call builds a fresh overlay.
            lornevia.data.DataView output=(lornevia.data.DataView)overlay.port("#Output").pin("1").wire();
            output.removeListener(overlayDataViewSink);
            overlay=null;
        }

        /// <summary>
        /// <para>Synchronizes PS of overlay with that of the source.</para>
        /// </summary>
        private void syncOverlayPS(lornevia.data.DataView source,lornevia.data.DataView overlay) {
            // For each source image that carries a SOP reference, the first overlay image with an
            // equal reference gets the source's presentation state and spatial transform. Source
            // images without a reference are skipped.
            for(int i=0; i<source.length(0); i++) {
                lornevia.data.DataPoint point1=new lornevia.data.DataPoint(i);
                lornevia.data.model.DataNode image=source.image(point1);
                // The aspects are read through getOverlay(), so a call here creates the overlay if
                // none exists.
                lornevia.data.SopReference sopRef=(lornevia.data.SopReference)image.aspects(getOverlay()).get(lornevia.imaging.overlay.TissueOverlay.OverlayContext.Image.sopReference);
                if(sopRef==null)
                    continue;
                for(int j=0; j<overlay.length(0); j++) {
                    lornevia.data.DataPoint point2=new lornevia.data.DataPoint(j);
                    lornevia.data.model.DataNode overlayImage=overlay.image(point2);
                    lornevia.data.SopReference overSop=(lornevia.data.SopReference)overlayImage.aspects(getOverlay()).get(lornevia.imaging.overlay.TissueOverlay.OverlayContext.Image.sopReference);
                    // sopRef is known to be non-null here, so Equals is called on it and a missing
                    // overlay reference just fails to match.
                    if(sopRef.Equals(overSop)) {
                        lornevia.data.model.DataSet presentStateSrc= source.presentation(point1).getDataSetAt(lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, 0, null);
                        lornevia.data.model.DataSet presentStateOverlay= overlay.presentation(point2).getDataSetAt(lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, 0, null);
                        // The comparison is by reference. The overlay is rewritten only when it
                        // does not already point at the very same data set, which avoids a set
                        // that would raise a further change event.
                        if(presentStateSrc!=presentStateOverlay) {
                            overlay.presentation(point2).setAt(lornevia.data.dicom.Dicom.displayedAreaSelectionSequence, 0, presentStateSrc);
                        }
                        lornevia.data.model.DataSet spatialTransformSrc= source.presentation(point1).getDataSetAt(536940650, 0, null);
                        // When the source has no spatial transform, a default one is created and
                        // stored on the source first. Both images then share that same instance,
                        // and the reference test below holds on later passes.
                        if(spatialTransformSrc==null) {
                            spatialTransformSrc=lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.SpatialTransformation);
                            spatialTransformSrc.setAt(lornevia.data.dicom.Dicom.imageHorizontalFlip, 0, "N");
                            spatialTransformSrc.setAt(lornevia.data.dicom.Dicom.imageRotation, 0, 0);
                            source.presentation(point1).setAt(536940650, 0, spatialTransformSrc);
                        }
                        lornevia.data.model.DataSet spatialTransformOverlay= overlay.presentation(point2).getDataSetAt(536940650, 0, null);
                        if(spatialTransformSrc!=spatialTransformOverlay) {
                            overlay.presentation(point2).setAt(536940650, 0, spatialTransformSrc);
                        }
                        // Only the first matching overlay image is synced for each source image.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// <para>Updates connections to the {@code overlay}.</para>
        /// @since LorneVia 1.0
        /// </summary>
        private void updateOverlayConnection() {
            // The overlay is wired only when set up, in image mode and with the overlay shown.
            // Otherwise it is torn down.
            if(setUp && !inProtocolContext && layout.showOverlay) {
                // Presence of the overlay on the image browser's currency port marks it as fully
                // wired. That wire is added last, after the input, viewer port and data port, so a
                // half-built state is not mistaken for done.
                if(!imgBrowser.port("#CurrencyPort").containsWire(getOverlay())) {
                    System.Object input= imgBrowser.port("#DataPort").pin("0").wire();
                    ((lornevia.data.DataSource)input).addListener(inputDataViewSink);
                    // The overlay field is read directly because getOverlay() above has already
                    // created it.
                    if(input!=null&&!overlay.port("#Input").containsWire(input)) {
                        overlay.port("#Input").connect("0",input);
                    }
                    if(viewer!=null) {
                        // The viewer's tissue overlay port is added on first use and kept
                        // afterwards.
                        if(!viewer.containsPort(TissueOverlayPort)) {
                            viewer.addPort(new lornevia.core.Port.Definition(TissueOverlayPort));
                        }
                        viewer.port(TissueOverlayPort).connect("TissueOverlay",getOverlay());
                        System.Object output= overlay.port("#Output").pin("1").wire();
                        if(output!=null) {
                            viewer.port("#DataPort").connect("1",output);
                            lornevia.data.model.DataSet imageConfig=(lornevia.data.model.DataSet)viewer.getModel().getAt(1074221312, 0);
                            // The viewer's image config is given both data wires, "0" and "1",
                            // with the overlay output on wire "1", so the overlay draws over the
                            // input.
                            imageConfig.set(1074221570,new String[]
                            {
                                "0","1"
                            });
                            imageConfig.setAt(1074221569, 0, "TissueOverlay");
                        }
                    }
                    imgBrowser.port("#CurrencyPort").connect("overlay",getOverlay());
                }
            } else {
                // Teardown mirrors setup in reverse. The viewer config goes back to the single
                // wire "0" and the overlay name is cleared before the overlay output leaves the
                // viewer's data port.
                if(overlay!=null) {
                    if(imgBrowser.port("#CurrencyPort").containsWire(overlay)) {
                        imgBrowser.port("#CurrencyPort").disconnect(overlay);
                        if(viewer!=null) {
                            lornevia.data.model.DataSet imageConfig=(lornevia.data.model.DataSet)viewer.getModel().getAt(1074221312, 0);
                            imageConfig.setAt(1074221569, 0, "");
                            imageConfig.set(1074221570,new String[]
                            {
                                "0"
                            });
                            // getOverlay() returns the existing overlay here, because overlay is
                            // known to be non-null.
                            lornevia.data.DataView output=(lornevia.data.DataView)getOverlay().port("#Output").pin("1").wire();
                            if(output!=null) {
                                viewer.port("#DataPort").disconnect(output);
                            }
                            viewer.port(TissueOverlayPort).disconnect(overlay);
                        }
                        // The input is read again from the image browser. It must be the same wire
                        // as at connect time for the disconnect and removeListener calls to match.
                        System.Object input= imgBrowser.port("#DataPort").pin("0").wire();
                        overlay.port("#Input").disconnect(input);
                        // After this call the overlay is discarded, and the next connect builds a
                        // new one through getOverlay.
                        this.resetOverlay();
                        ((lornevia.data.DataSource)input).removeListener(inputDataViewSink);
                    }
                }
            }
        }

        /// <summary>
        /// <para>Updates connections to the segmentation controls.</para>
        /// @since LorneVia v1.7
        /// </summary>
        public virtual void updateSegmentationConnection() {
            // Only the chained control for the selected strategy is wired, and only when set up,
            // in image mode and with segmentation shown. Otherwise both are detached and their
            // seeds reset.
            if(setUp && !inProtocolContext && layout.showSegmentation) {
                if(fuzzySelected) {
                    // Seeds are carried over only when the other strategy was actually wired. A
                    // plain reconnect of the same strategy keeps its seeds untouched.
                    if(imgBrowser.port("#CurrencyPort").containsWire(chainedBinarySegmentationControl)) {
                        imgBrowser.port("#CurrencyPort").disconnect(chainedBinarySegmentationControl);

                        // now we need to copy any included seeds in the binary control to the new fuzzy seed manager
                        java.util.Iterator iterator=((BinarySegmentationController)this.binarySegmentationControl.getController()).
                                                    inclusiveSeedManager().getSeedPointIterator();
                        while(iterator.hasNext()) {
                            // Only the first fuzzy seed manager receives the binary inclusive
                            // seeds. Exclusive seeds are not carried over.
                            lornevia.application.imaging.utilities.SeedManager sm=this.fuzzySegmentationControl.getController().
                                                                                   seedManagers()[0];
                            lornevia.application.imaging.utilities.SeedPoint newPoint=sm.getNewSeedPoint(this.viewer);
                            lornevia.application.imaging.utilities.SeedPoint binaryPoint=(
                                lornevia.application.imaging.utilities.SeedPoint)
                                                                                         iterator.next();
                            // A new point from the target manager is created for the viewer and
                            // given the old position, rather than the old point object being
                            // reused.
                            newPoint.setPoint(binaryPoint.getPoint());
                            // Density is copied only when both points are density-based. Otherwise
                            // only the position carries over.
                            if(newPoint is lornevia.application.imaging.utilities.DensityBasedSeedPoint &&
                                    binaryPoint is
                                    lornevia.application.imaging.utilities.DensityBasedSeedPoint) {
                                ((lornevia.application.imaging.utilities.DensityBasedSeedPoint)newPoint).setDensity(((
                                        lornevia.application.imaging.utilities.DensityBasedSeedPoint)binaryPoint).getDensity());
                            }
                            sm.addSeedPoint(newPoint);
                        }
                        // The binary seeds are cleared only after copying, so none are lost and
                        // none are left behind.
                        binarySegmentationControl.resetSeeds();
                    }
                    if(!imgBrowser.port("#CurrencyPort").containsWire(
                                chainedFuzzySegmentationControl)) {
                        imgBrowser.port("#CurrencyPort").connect("segmentation",
                                chainedFuzzySegmentationControl);
                    }
                } else {
                    // Mirror of the fuzzy case. All seeds of the first fuzzy manager move into the
                    // binary inclusive manager.
                    if(imgBrowser.port("#CurrencyPort").containsWire(chainedFuzzySegmentationControl)) {
                        imgBrowser.port("#CurrencyPort").disconnect(chainedFuzzySegmentationControl);

                        // now we need to copy any included seeds in the fuzzy control to the new binary seed manager
                        java.util.Iterator iterator=this.fuzzySegmentationControl.getController().seedManagers()[
                                                    0].getSeedPointIterator();
                        while(iterator.hasNext()) {
                            lornevia.application.imaging.utilities.SeedManager sm=((BinarySegmentationController)this.binarySegmentationControl.
                                                                                   getController()).inclusiveSeedManager();
                            lornevia.application.imaging.utilities.SeedPoint newPoint=sm.getNewSeedPoint(this.viewer);
                            lornevia.application.imaging.utilities.SeedPoint fuzzyPoint=(
                                lornevia.application.imaging.utilities.SeedPoint)
                                                                                        iterator.next();
                            newPoint.setPoint(fuzzyPoint.getPoint());
                            if(newPoint is lornevia.application.imaging.utilities.DensityBasedSeedPoint &&
                                    fuzzyPoint is
                                    lornevia.application.imaging.utilities.DensityBasedSeedPoint) {
                                ((lornevia.application.imaging.utilities.DensityBasedSeedPoint)newPoint).setDensity(((
                                        lornevia.application.imaging.utilities.DensityBasedSeedPoint)fuzzyPoint).getDensity());
                            }
                            sm.addSeedPoint(newPoint);
                        }
                        fuzzySegmentationControl.resetSeeds();
                    }
                    if(!imgBrowser.port("#CurrencyPort").containsWire(
                                chainedBinarySegmentationControl)) {
                        imgBrowser.port("#CurrencyPort").connect("segmentation",
                                chainedBinarySegmentationControl);
                    }
                }
            } else {
                // Leaving image mode or hiding segmentation discards the seeds of whichever
                // control was wired.
                if(imgBrowser.port("#CurrencyPort").containsWire(chainedFuzzySegmentationControl)) {
                    imgBrowser.port("#CurrencyPort").disconnect(chainedFuzzySegmentationControl);
                    fuzzySegmentationControl.resetSeeds();
                }
                if(imgBrowser.port("#CurrencyPort").containsWire(chainedBinarySegmentationControl)) {
                    imgBrowser.port("#CurrencyPort").disconnect(chainedBinarySegmentationControl);
                    binarySegmentationControl.resetSeeds();
                }
            }
        }

        /// <summary>
        /// <para>Updates the connection to the addTissueInteractor</para>
        /// @since LorneVia 1.7
        /// </summary>
        private void updateAddTissueConnection() {
            // The interactor moves to whichever browser is active: the protocol browser in
            // protocol mode, the image browser otherwise. It is removed from the other one first,
            // so it is never on both.
            if(setUp) {
                lornevia.imaging.volume.BaseBrowser srcBrowser=inProtocolContext? imgBrowser : browser;
                lornevia.imaging.volume.BaseBrowser dstBrowser=inProtocolContext? browser : imgBrowser;
                if(srcBrowser.port("#CurrencyPort").containsWire(this.addTissueInteractor)) {
                    srcBrowser.port("#CurrencyPort").disconnect(this.addTissueInteractor);
                }
                if(!dstBrowser.port("#CurrencyPort").containsWire(this.addTissueInteractor)) {
                    dstBrowser.port("#CurrencyPort").connect("addTissueInteractor",this.addTissueInteractor);
                }
            }
        }

        /// <summary>
        /// <para>Updates connections to the tissue editor.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="connect">    if true, connects the tissue editor to this volume protocol controlss image browser;
        /// otherwise disconnects the editor. </param>
        private void updateTissueEditorConnection(bool connect) {
            // Same pattern as the protocol editor, but for the image browser and tissue editor.
            if(connect) {
                if(!imgBrowser.port("#CurrencyPort").containsWire(tissueEditor)) {
                    imgBrowser.port("#CurrencyPort").connect("tissue editor",tissueEditor);
                }
            } else {
                if(imgBrowser.port("#CurrencyPort").containsWire(tissueEditor)) {
                    imgBrowser.port("#CurrencyPort").disconnect(tissueEditor);
                }
            }
        }

        /// <summary>
        /// <para>Explicitly set whatever parameters are needed to automatically put the editor</para>
        /// <para>into protocol or image map mode.</para>
        /// @since LorneVia 2.0
        /// </summary>
        private void setUpClassificationEditor(lornevia.imaging.volume.ClassificationEditor editor,bool isProtocol) {
            // The context menu is constructed before the null check, so it is built even when
            // editor is null.
            new ProtocolControl.EditorContextMenu(editor);
            if(null==editor) {
                return;
            }
            lornevia.data.model.DataSet model=editor.getModel();
            if(null!=model) {
                // The opacity label property is cleared in both modes.
                lornevia.data.model.DataSet opacityLabel=(lornevia.data.model.DataSet)model.select(".//config"+":Property[config:name='#OpacityLabel']")[0];
                if(null!=opacityLabel) {
                    opacityLabel.set(1074221060, null);
                }
                // The histogram is switched on only for the image-map editor, and not in protocol
                // mode.
                if(!isProtocol) {
                    lornevia.data.model.DataSet showHistogram=(lornevia.data.model.DataSet)model.select(".//config"+":Property[config:name='#ShowHistogram']")[0];
                    if(null!=showHistogram) {
                        showHistogram.setAt(1074221074, 0, new java.lang.Integer(1));
                    }
                }
            }
        }

        /// <summary>
        /// <para>Toggles the enable state for interactions with the interactor</para>
        /// <para>that adds a new classification on click.</para>
        /// @since LorneVia 2.0
        /// </summary>
        /// <param name="enable">    determines enable state </param>
        public virtual void enableAddTissueInteractor(bool enable) {
            // Writes "Y" or "N" into the interactor's UI model. The first interactor:Model node
            // must exist.
            lornevia.data.model.DataSet uiState=(lornevia.data.model.DataSet)addTissueInteractor.getModel().select(".//interactor"+":Model")[0];
            uiState.setAt(1074221993, 0, (enable)?"Y":"N");
        }

        /// <summary>
        /// <para>Display the volume protocol control either in setup mode with protocol</para>
        /// <para>browser and tissue classification editor or in image mode with image</para>
        /// <para>browser and image tissue editor.</para>
        /// @since LorneVia 1.0
        /// </summary>
        /// <param name="showProtocol">   true by default </param>
        public virtual void showProtocolContext(bool showProtocol) {
            // The context flag is set first because every update method below reads
            // inProtocolContext.
            inProtocolContext=showProtocol;
            browser.setVisible(showProtocol);
            editor.setVisible(showProtocol);
            imgBrowser.setVisible(!showProtocol);
            tissueEditor.setVisible(!showProtocol);
            // The protocol editor and tissue editor are wired in opposite states, so only the
            // visible editor follows its browser.
            updateEditorConnection(showProtocol);
            updateTissueEditorConnection(!showProtocol);
            updateMeasurementConnection();
            updateOverlayConnection();
            updateSegmentationConnection();
            // The interactor is moved after the other connections, and listeners are notified last
            // so they see the finished state.
            updateAddTissueConnection();
            updateDisplay();
        }

        /// <summary>
        /// <para>Reconfigures the underlines of the volume protocol control given the values set by its constructors.</para>
        /// @since LorneVia 1.0
        /// </summary>
        public virtual void reconfigure(bool showImageMaps,bool showProtocolMaps) {
            // Unlike showProtocolContext, this leaves visibility, context and the add-tissue
            // interactor as they are, and sets the editor wiring from the arguments rather than
            // from the layout.
            updateOverlayConnection();
            updateMeasurementConnection();
            updateSegmentationConnection();
            updateTissueEditorConnection(showImageMaps);
            updateEditorConnection(showProtocolMaps);
            updateDisplay();
        }

        #region " Added "

        /// <summary>
        /// <para>The class LayoutArgs.</para>
        /// </summary>
        public class LayoutArgs {
            /// <summary>
            /// <para>Enclosing class.</para>
            /// </summary>
            private ProtocolControlCore pa;

            /// <summary>
            /// Constructor LayoutArgs
            /// </summary>
            public LayoutArgs(ProtocolControlCore a) {
                pa=a;
                // Every part of the layout starts shown.
                showProtocolBrowser=true;
                showProtocolMaps=true;
                showImageBrowser=true;
                showImageMaps=true;
                showSegmentation=true;
                showMeasurements=true;
                showOverlay=true;
            }

            public bool showProtocolBrowser;

            public bool showProtocolMaps;

            public bool showImageBrowser;

            public bool showImageMaps;

            public bool showSegmentation;

            public bool showMeasurements;

            public bool showOverlay;
        }

        /// <summary>
        /// <para>Listens to changes of the overlay output.</para>
        /// </summary>
        public class OverlayChangeListener : lornevia.data.DataSource.ChangeListener {
            /// <summary>
            /// <para>Enclosing class.</para>
            /// </summary>
            private ProtocolControlCore owner;

            /// <summary>
            /// Fired when the overlay output changes. It syncs against the current image browser
            /// input.
            /// </summary>
            public virtual void occurred(lornevia.data.DataSource sender,lornevia.data.DataSource.ChangeEvent e) {
                lornevia.data.DataView overlay=(lornevia.data.DataView)sender;
                lornevia.data.DataView source=(lornevia.data.DataView)owner.imgBrowser.port("#DataPort").pin("0").wire();
                owner.syncOverlayPS(source,overlay);
            }

            /// <summary>
            /// Constructor OverlayChangeListener
            /// </summary>
            public OverlayChangeListener(ProtocolControlCore a) {
                owner=a;
            }
        }

        /// <summary>
        /// <para>Listens to changes of the input data.</para>
        /// </summary>
        public class InputChangeListener : lornevia.data.DataSource.ChangeListener {
            /// <summary>
            /// <para>Enclosing class.</para>
            /// </summary>
            private ProtocolControlCore owner;

            /// <summary>
            /// Fired when the input changes. getOverlay() may create the overlay if it was reset.
            /// </summary>
            public virtual void occurred(lornevia.data.DataSource sender,lornevia.data.DataSource.ChangeEvent e) {
                lornevia.data.DataView source=(lornevia.data.DataView)sender;
                lornevia.data.DataView overlay=(lornevia.data.DataView)owner.getOverlay().port("#Output").pin("1").wire();
                owner.syncOverlayPS(source,overlay);
            }

            /// <summary>
            /// Constructor InputChangeListener
            /// </summary>
            public InputChangeListener(ProtocolControlCore a) {
                owner=a;
            }
        }

        #endregion
        /// <summary>
        /// <para>Constructor ProtocolControlCore</para>
        /// </summary>
        public ProtocolControlCore() {
            // The runtime class is captured once and used for every string resource lookup.
            klass=com.ms.vjsharp.lang.ObjectImpl.getClass(this);
            layout=new LayoutArgs(this);
            // The sinks are created once per instance and reused across overlay rebuilds, so add
            // and remove always act on the same objects.
            overlayDataViewSink=new OverlayChangeListener(this);
            inputDataViewSink=new InputChangeListener(this);
        }
    }
}

/*
 * Adds optional header and footer strips to a printed protocol layout. Callers store per-side file
 * data, models, an enabled flag and a normalized size, then call apply. For each enabled side,
 * apply finds or creates a data bundle, data view, printable viewer, optional demographic
 * component and optional Combiner in the wrapper, wires them together and loads the files into the
 * bundle. It then rewrites the wrapper's layout text so sized header and footer rows surround the
 * content. Combiner is a portal actor that, once it has both a model and a data bundle, copies the
 * icon image and hierarchy of a data instance onto an image instance.
 */
using System;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.data;
using lornevia.imaging.activator;
using lornevia.util;
namespace lornevia.imaging.hardcopy
{
    /// <summary>
	/// The getNormalizedSize method allows the consumer to set and retrieve the size of the header and footer
	/// in terms of a normalized 100-based dimension.  A greater value suggests that the header or footer
	/// is larger in proportion to the main bundle image.  A size of zero implies that no header or footer
	/// will be shown, even if it is enabled.
	/// 
	/// This class saves the size in the configuration of the wrapper, so the consumer should not set the
	/// header or footer size on any ports or models.
	/// 
	/// When the apply method is invoked, this class generates a combiner image (one image overlaying itself)
	/// and attaches to the bundle.  Then for both header and footer,  the apply method creates a pair of
	/// state-image PairBundles (one PairBundle attached to the main bundle of the Wrapper - for the main image),
	/// and a pair containing a fake PS whose consumer is the header or footer Viewer;  the image half of the
	/// PairBundle is the combiner's image.
	/// 
	/// </summary>
    public sealed class HeaderFooter
    {
        #region Generated source from extent
        /// <summary>
        /// Names used to look up or create the wrapper components of each side, so each must stay
        /// distinct; apply(bool) adds a component only when findDataSet returns null for its name.
        /// </summary>
        public const string pinName = "HeaderFooter.Pin";
        public const string headerDataViewName = "ProtocolWrapper.Header.DataView";
        public const string footerDataViewName = "ProtocolWrapper.Footer.DataView";
        public const string headerBundleName = "ProtocolWrapper.Header.DataBundle";
        public const string footerBundleName = "ProtocolWrapper.Footer.DataBundle";
        public const string headerDemographicName = "HeaderFooter.Header.Demographic";
        public const string footerDemographicName = "HeaderFooter.Footer.Demographic";
        public const string headerViewerName = "HeaderFooter.Header.Viewer";
        /// <summary>
        /// Cell names are written into the layout by applyHeaderAndFooter and then bound to viewers
        /// by setCellContent, so both uses must agree.
        /// </summary>
        public const string headerCellName = "header";
        public const string footerViewerName = "HeaderFooter.Footer.Viewer";
        public const string footerCellName = "footer";
        public const string headerCombinerName = "HeaderFooter.Header.Combiner";
        public const string footerCombinerName = "HeaderFooter.Footer.Combiner";
        #endregion

        /// <summary>
        /// Attribute keys for configuration data sets, passed to ConfigHelper and to DataSet
        /// get/set calls.
        /// </summary>
        private const int ConfigPropertyName = 0x40075000;
        private const int ConfigUidValue = 0x40075004;
        private const int ConfigProperties = 0x40075007;
        private const int ConfigDoubleValue = 0x40075016;
        private const int ConfigStringValue = 0x40075021;

        /// <summary>
        /// Tags for image and presentation-state attributes, used by the static helpers below.
        /// </summary>
        private const int SopInstanceUidTag = 0x00080018;
        private const int IconImageSequenceTag = 0x00880200;
        private const int DisplayedAreaTopLeftHandCornerTag = 0x00700052;
        private const int DisplayedAreaBottomRightHandCornerTag = 0x00700053;
        private const int DisplayedAreaSelectionSequenceTag = 0x0070005A;
        private const int PresentationSizeModeTag = 0x00700100;
        private const int PresentationPixelSpacingTag = 0x00700101;
        private const int PresentationPixelAspectRatioTag = 0x00700102;

        /// <summary>
        /// Per-side settings; the boolean header argument of every public method chooses between
        /// these two.
        /// </summary>
        private State headerState;
        private State footerState;

        public readonly ProtocolWrapper wrapper;

        public HeaderFooter(ProtocolWrapper wrapper)
        {
            headerState = new State(this);
            footerState = new State(this);
            this.wrapper = wrapper;
        }

        /// <summary>
        /// Stores the result of the argument's MemberwiseClone rather than the caller's reference,
        /// so later changes to the caller's object are not seen; null clears the side's image file.
        /// </summary>
        public void setImageFileData(bool header, DataUtilities.FileSaveData imageFileData)
        {
            State state = header ? headerState : footerState;
            state.imageFileData = imageFileData != null ? (DataUtilities.FileSaveData)imageFileData.MemberwiseClone() : null;
        }

        public void setDataFileData(bool header, DataUtilities.FileSaveData dataFileData)
        {
            State state = header ? headerState : footerState;
            state.dataFileData = dataFileData != null ? (DataUtilities.FileSaveData)dataFileData.MemberwiseClone() : null;
        }

        public void setPSFileData(bool header, DataUtilities.FileSaveData psFileData)
        {
            State state = header ? headerState : footerState;
            state.psFileData = psFileData != null ? (DataUtilities.FileSaveData)psFileData.MemberwiseClone() : null;
        }

        /// <summary>
        /// The model is kept by reference; a null model means apply(bool) adds no demographic
        /// component for that side.
        /// </summary>
        public void setDemographic(bool header, DataSet model)
        {
            State state = header ? headerState : footerState;
            state.demographicModel = model;
        }

        public void setViewer(bool header, DataSet model)
        {
            State state = header ? headerState : footerState;
            state.viewerModel = model;
        }

        /// <summary>
        /// Class name handed to wrapper.addComponent when a demographic component is created.
        /// </summary>
        private static readonly string demographicClass = "lornevia.imaging.activator.Demographic";
        private static string headerSize = "header.size";
        private static string footerSize = "footer.size";

        /// <summary>
        /// Reads the size from the configuration of the wrapper's active composite, not from State,
        /// so it follows whichever composite is active at call time. A missing or empty array
        /// yields 0.0, which applyHeaderAndFooter treats as no header or footer.
        /// </summary>
        public double getNormalizedSize(bool header)
        {
            var size = (double[])ConfigHelper.getProperty(wrapper.getActiveComposite(), ConfigDoubleValue, header ? headerSize : footerSize);
            return size != null && size.Length > 0 ? size[0] : 0.0;
        }

        public void setNormalizedSize(bool header, double norm)
        {
            // The value is wrapped in a one-element array because getNormalizedSize reads element
            // 0 of a double array.
            ConfigHelper.setProperty(wrapper.getActiveComposite(), ConfigDoubleValue, header ? headerSize : footerSize,
                                     new[] { norm });
        }

        /// <summary>
        /// Rewrites the wrapper's layout string to make room for header and footer cells and then
        /// binds those cells to the side viewers. A null layout leaves everything unchanged.
        /// </summary>
        private void applyHeaderAndFooter()
        {
            const string COLUMN = "COLUMN";
            const string ROW = "ROW";
            const string CELL = "CELL";

            String content = wrapper.getContentLayout();
            if (content == null) return;

            //Add HeaderAndFooter sizes
            var hasHeader = headerState.enabled && getNormalizedSize(true) > 0;
            // A side gets a layout row only when it is enabled and its size is above zero; a side
            // that is enabled with size 0 keeps its components but gets no row.
            var hasFooter = footerState.enabled && getNormalizedSize(false) > 0;

            // Stays empty when no keyword is found, in which case the layout text is passed on
            // unchanged.
            var parentContainerType = "";
            var sb = new StringBuffer();
            if (hasHeader || hasFooter)
            {
                // Scans the layout for the first run of letters that, upper-cased, spells ROW,
                // COLUMN or CELL; any non-letter resets the run. For "<column><row>", the run
                // grows C, CO, ... COLUMN and the scan stops there. Because the run is compared as
                // a whole, "narrow" builds NARROW and never matches ROW.
                var buff = "";
                int contentPosition = 0;
                while (contentPosition < content.Length)
                {
                    var currChar = char.ToUpperInvariant(content[contentPosition]);

                    if (currChar < 'A' || currChar > 'Z')
                    {
                        buff = "";
                    }
                    else
                    {
                        buff = buff + currChar;
                    }
                    if (buff.Equals(ROW))
                    {
                        parentContainerType = ROW;
                        break;
                    }
                    if (buff.Equals(COLUMN))
                    {
                        parentContainerType = COLUMN;
                        break;
                    }
                    if (buff.Equals(CELL))
                    {
                        parentContainerType = CELL;
                        break;
                    }
                    contentPosition = contentPosition + 1;
                }
                // A layout whose first keyword is a row is already a list of rows, so the header
                // and footer rows are added as siblings and the whole is wrapped in a column. With
                // a header size of 10, the text starts with <column><row span="10.0"><cell
                // name="header" /></row>.
                if (parentContainerType.Equals(ROW))
                {
                    if (hasHeader)
                        sb.append(((("<row span=\"" + java.lang.Double.toString(getNormalizedSize(true))) + "\">") + "<cell name=\"" + headerCellName + "\" />") + "</row>");
                    sb.append(content);
                    if (hasFooter)
                        sb.append(((("<row span=\"" + java.lang.Double.toString(getNormalizedSize(false))) + "\">") + "<cell name=\"" + footerCellName + "\" />") + "</row>");

                    content = "<column>" + sb + "</column>";
                }
                else if (parentContainerType.Equals(COLUMN) || parentContainerType.Equals(CELL))
                {
                    if (hasHeader)
                        sb.append(((("<row span=\"" + java.lang.Double.toString(getNormalizedSize(true))) + "\">") + "<cell name=\"" + headerCellName + "\" />") + "</row>");
                    sb.append("<row>" + content + "</row>");
                    if (hasFooter)
                        sb.append(((("<row span=\"" + java.lang.Double.toString(getNormalizedSize(false))) + "\">") + "<cell name=\"" + footerCellName + "\" />") + "</row>");

                    content = "<column>" + sb + "</column>";
                }
            }
            // Always called when the layout is non-null, even when no header or footer was added.
            wrapper.setAbsoluteLayout(content);
            
            if(hasHeader)
                wrapper.setCellContent(headerCellName, headerViewerName);
            if(hasFooter)
                wrapper.setCellContent(footerCellName, footerViewerName);
        }

        /// <summary>
        /// Builds the Combiner's model from the SOP instance UIDs of the side's image and data
        /// files, stored under the property names "image" and "data" that Combiner.Model.Property
        /// uses. Returns null unless both files are set.
        /// </summary>
        private DataSet generateCombinerModel(State state)
        {
            // Without a data file or an image file there is nothing to combine, so no combiner model is built.
            if (state.dataFileData == null || state.imageFileData == null) return null;

            DataSet model = ContextBroker.infospace().createDataSet(Config.Property);
            ConfigHelper.setProperty(model, ConfigStringValue, "image", state.imageFileData.sopInstanceUID);
            ConfigHelper.setProperty(model, ConfigStringValue, "data", state.dataFileData.sopInstanceUID);
            return model;
        }

        /// <summary>
        /// Builds the data view model: a properties attribute holding a single "state-image-pair"
        /// entry whose UID values are the PS at index 0 and the image at index 1. Returns null
        /// unless both the image and the PS files are set.
        /// </summary>
        private DataSet generateDataViewModel(State state)
        {
            if (state.imageFileData == null || state.psFileData == null) return null;

            DataSet model = ContextBroker.infospace().createDataSet(Config.Property);
            DataAttribute p = ContextBroker.infospace().createDataAttribute(ConfigProperties);
            model.set(p);
            DataSet pair = ContextBroker.infospace().createDataSet(Config.Property);
            pair.set(ConfigPropertyName, "state-image-pair");
            pair.setAt(ConfigUidValue, 0, state.psFileData.sopInstanceUID);
            pair.setAt(ConfigUidValue, 1, state.imageFileData.sopInstanceUID);
            p.add(pair);
            return model;
        }

        /// <summary>
        /// Only the flag is changed; nothing reaches the wrapper until apply is called.
        /// </summary>
        public void setEnabled(bool header, bool enabled)
        {
            if (header)
                headerState.enabled = enabled;
            else
                footerState.enabled = enabled;
        }

        public bool getEnabled(bool header)
        {
            return header ? headerState.enabled : footerState.enabled;
        }

        /// <summary>
        /// Returns at once when neither side is enabled, so the layout is left untouched. Otherwise
        /// each enabled side is built before the layout is rewritten, so the cells that
        /// applyHeaderAndFooter binds refer to viewers that already exist.
        /// </summary>
        public void apply()
        {
            if (!getEnabled(true) && !getEnabled(false)) return;
            if (getEnabled(true))
                apply(true);
            if (getEnabled(false))
                apply(false);
            applyHeaderAndFooter();
        }

        /// <summary>
        /// Builds and wires one side. Each component is created only if no data set with its name
        /// exists, so calling apply again reuses the components, while the attach and updateBundle
        /// steps run on every call.
        /// </summary>
        private void apply(bool isHeader)
        {
            State state = isHeader ? headerState : footerState;
            String bundleName = isHeader ? headerBundleName : footerBundleName;
            String dataViewName = isHeader ? headerDataViewName : footerDataViewName;
            String viewerName = isHeader ? headerViewerName : footerViewerName;
            String demographicName = isHeader ? headerDemographicName : footerDemographicName;
            String combinerName = isHeader ? headerCombinerName : footerCombinerName;

            // Either model may be null when its files are missing; the data view model is passed
            // to addDataView as is.
            DataSet combinerModel = generateCombinerModel(state);
            DataSet model = generateDataViewModel(state);

            DataSet bundle = wrapper.findDataSet(bundleName);
            if (bundle == null)
                bundle = wrapper.addDataBundle(bundleName);

            if (wrapper.findDataSet(dataViewName) == null)
                wrapper.addDataView(dataViewName, model);

            if (wrapper.findDataSet(viewerName) == null)
                wrapper.addPrintableViewer(viewerName, state.viewerModel);

            if (state.demographicModel != null && wrapper.findDataSet(demographicName) == null)
                wrapper.addComponent(demographicName, demographicClass, state.demographicModel);

            // The Combiner is added only when a data file is set; its model is null if the image
            // file is missing.
            if (wrapper.findDataSet(combinerName) == null && state.dataFileData != null)
                wrapper.addComponent(combinerName, Class.FromType(typeof (Combiner)).getName(), combinerModel);

            // The data view feeds the viewer, and the bundle feeds the data view, so the files
            // loaded into the bundle below reach the viewer.
            wrapper.attach(dataViewName, viewerName, "#DataPort", pinName);
            wrapper.attach(bundleName, dataViewName, "#DataBundlePort", null);

            if (state.demographicModel != null)
                wrapper.attach(demographicName, viewerName, "#ActivatorPort", pinName);

            // Connecting the bundle to the Combiner's data bundle port triggers
            // BundlePortListener, which makes the Combiner reconcile against the bundle.
            if (state.dataFileData != null)
                wrapper.attach(bundleName, combinerName, Combiner.Ports.DATA_BUNDLE, null);

            // The image, PS and data files are each placed in the bundle only when present.
            if (state.imageFileData != null)
                ProtocolWrapper.updateBundle(bundle, state.imageFileData.filePath, state.imageFileData.sopClassUID, state.imageFileData.sopInstanceUID);
            if (state.psFileData != null)
                ProtocolWrapper.updateBundle(bundle, state.psFileData.filePath, state.psFileData.sopClassUID, state.psFileData.sopInstanceUID);
            if (state.dataFileData != null)
                ProtocolWrapper.updateBundle(bundle, state.dataFileData.filePath, state.dataFileData.sopClassUID, state.dataFileData.sopInstanceUID);
        }

        /// <summary>
        /// Holds one side's settings until apply reads them; every field starts null or false, so a
        /// side that was never configured stays disabled.
        /// </summary>
        private sealed class State
        {
            public DataSet demographicModel = null;
            public DataSet viewerModel = null;
            public bool enabled = false;
            public DataUtilities.FileSaveData imageFileData = null;
            public DataUtilities.FileSaveData psFileData = null;
            public DataUtilities.FileSaveData dataFileData = null;
            private HeaderFooter owner;

            public State(HeaderFooter owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// This replaces the icon image of the dest with the icon image of the source, if found in source,
        /// and then copies the hierarchy from the source to the dest.
        /// 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public static void applyDataImage(DataNode source, DataNode dest)
        {
            // The icon image is removed first, so dest ends with no icon when source has none,
            // rather than keeping its old one.
            dest.remove(IconImageSequenceTag);
            if (source.sizeOf(IconImageSequenceTag, 0) > 0)
                dest.add(IconImageSequenceTag, source.getAt(IconImageSequenceTag, 0));

            DataUtilities.copyHierarchy(source, dest);
        }

        /// <summary>
        /// Creates a blank image whose icon image carries a copy of the source's attributes. If
        /// source is a frame, its parent is used instead, so the attributes of the whole instance
        /// are copied.
        /// </summary>
        public static DataNode createDataImage(DataNode source)
        {
            DataNode dest = DataUtilities.generateBlankImage();
            DataSetDefinition Frame = source.infospace().getDataSetDefinition(Dicom.Frame);
            if (source.definition().isDerivedFrom(Frame))
                source = source.getParent();

            DataSet icoImage = source.infospace().createDataSet(Dicom.IconImage);
            dest.add(IconImageSequenceTag, icoImage);

            // Only attributes from the Dicom namespace are copied into the icon, and pixel data is
            // left out, so the icon holds the instance's standard attributes without its pixels.
            for (int i = 0; i < source.size(); i++)
            {
                DataAttribute at = source.getAt(i);
                // Copy the standard attributes except the pixel data
                if (at.definition().getInfoset().getNamespace().Equals("urn:lornevia.data.dicom.Dicom/Dicom.xml") &&
                    !at.name().Equals("dicom:pixelData"))
                    icoImage.set((DataAttribute)at.copy());
            }
            DataUtilities.copyHierarchy(source, dest);

            return dest;
        }

        /// <summary>
        /// With a null source, builds a new presentation state whose displayed area is scale-to-fit
        /// with a 1:1 aspect ratio, a pixel spacing of 1 by 1, a top-left corner at (1, 1) and a
        /// bottom-right corner set to the given size array. Otherwise it returns a copy of source.
        /// </summary>
        public static DataNode generatePresentationState(DataNode source, int[] size)
        {
            DataNode result = null;
            if (source == null)
            {
                result = (DataNode)ContextBroker.infospace().createDataSet(Dicom.PresentationState);

                DataSet displayedArea = ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
                result.set(DisplayedAreaSelectionSequenceTag, displayedArea);

                displayedArea.set(PresentationSizeModeTag, "SCALE TO FIT");
                displayedArea.set(PresentationPixelAspectRatioTag, new[] { 1, 1 });
                displayedArea.set(PresentationPixelSpacingTag, new[] { 1d, 1d });
                displayedArea.set(DisplayedAreaTopLeftHandCornerTag, new[] { 1, 1 });
                displayedArea.set(DisplayedAreaBottomRightHandCornerTag, size);
            }
            else
                result = (DataNode)source.copy();

            // Whichever way the result was made, it gets a fresh SOP instance UID only if it has
            // none; a copied UID is kept.
            if(result.getStringAt(SopInstanceUidTag, 0, null) == null)
                result.setAt(SopInstanceUidTag, 0, DataUtilities.getNextUid());
            return result;
        }

        #region Generated source from extent
        public override string ToString()
        {
            return base.ToString();
        }

        public object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
        #endregion

        #region PrintEvaluator
        public class PrintEvaluator : Demographic.BaseEvaluator
        {
            private static DataSetDefinition imageType;
        }
        #endregion

        /// <summary>
        /// This looks up the image and the data instance named by uid in the model within the attached
        /// bundle, and applies the icon image of the data instance to the image
        /// </summary>
        public sealed class Combiner : PortalImpl, Actor
        {
            /// <summary>
            /// Both ports are declared with the same two boolean flags; the model port carries the
            /// configuration data set and the data bundle port carries the bundle searched by
            /// reconcile.
            /// </summary>
            private static readonly Port.Definition[] DEFN = {new Port.Definition(Ports.MODEL, "#Bundle", true, true),
		        new Port.Definition(Ports.DATA_BUNDLE, "#DataBundle", true, true)};


            #region Generated source from extent
            public sealed class Ports
            {
                public const string MODEL = "#ModelPort";
                public const string DATA_BUNDLE = "#DataBundle";
            };
            public sealed class Model
            {
                public sealed class Property
                {
                    public const string image = "image";
                    public const string data  = "data";
                };
            };
            #endregion //Generated
            /// <summary>
            /// Holds the current model data set; ModelPortListener sets and clears it as the model
            /// port connects and disconnects.
            /// </summary>
            private readonly DataSentry modelSentry;
            private readonly StateChangeListener modelSink;
            private Portal.Listener bundlePortListener;
            private Portal.Listener modelPortListener;

            /// <summary>
            /// Registers the port listeners so that a change on either port leads to reconcile.
            /// </summary>
            public Combiner()
			    : base(DEFN)
            {
                modelSentry = new DataDomainSentry(new ModelQualifier(this));
                modelSink = new ModelStateListener(this);
                bundlePortListener = new BundlePortListener(this);
                modelPortListener = new ModelPortListener(this);

                port(Ports.DATA_BUNDLE).addListener(bundlePortListener);
                port(Ports.MODEL).addListener(modelPortListener);
            }

            public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
            {
                private HeaderFooter.Combiner enclosing;

                /// <summary>
                /// Accepts every candidate data set.
                /// </summary>
                public virtual bool belongs(DataSet candidate, DataSet parent)
                {
                    return true;
                }

                public ModelQualifier(Combiner enclosingInstance)
                {
                    enclosing = enclosingInstance;
                }
            }

            /// <summary>
            /// Removes the port listeners and drops the references to them; port changes after this
            /// no longer trigger reconcile.
            /// </summary>
            public void dispose()
            {
                port(Ports.DATA_BUNDLE).removeListener(bundlePortListener);
                port(Ports.MODEL).removeListener(modelPortListener);
                bundlePortListener = null;
                modelPortListener = null;
            }

            public DataSet getModel()
            {
                return modelSentry.getDataSet();
            }

            /// <summary>
            /// Passing the current model does nothing. Otherwise the old model is disconnected and
            /// the new one connected, and the port listener updates modelSentry, before reconcile
            /// runs.
            /// </summary>
            public void setModel(DataSet model)
            {
                if (model == modelSentry.getDataSet()) return;
                if (modelSentry.getDataSet() != null)
                    port(Ports.MODEL).disconnect(modelSentry.getDataSet());
                if (model != null)
                    port(Ports.MODEL).connect(model);
                reconcile();
            }

            /// <summary>
            /// Copies the data instance's icon image and hierarchy onto the image instance, using
            /// applyDataImage. It returns without change if there is no model, if the properties
            /// hold fewer than two entries, if either UID is absent, if no bundle is wired, or if
            /// either instance is missing from the bundle.
            /// </summary>
            private void reconcile()
            {
                if (modelSentry.getDataSet() == null) return;

                DataAttribute props = modelSentry.getDataSet().get(ConfigProperties);
                if (props == null || props.size() < 2) return;

                String one = null;
                String two = null;
                Iterator iter = props.iterator();
                // The UIDs are matched by property name, so the order of the entries does not
                // matter; if a name repeats, the last match wins.
                while (iter.hasNext())
                {
                    DataSet pair = (DataSet)iter.next();
                    if (Model.Property.image.Equals(pair.getStringAt(ConfigPropertyName, 0, "")))
                        one = pair.getStringAt(ConfigStringValue, 0, null);
                    else if (Model.Property.data.Equals(pair.getStringAt(ConfigPropertyName, 0, "")))
                        two = pair.getStringAt(ConfigStringValue, 0, null);
                }
                if (one == null || two == null) return;

                DataBundle bundle = null;
                // Only the first pin whose wire is a DataBundle is used.
                Iterator i = port(Ports.DATA_BUNDLE).pins().iterator();
                while (i.hasNext())
                {
                    Pin p = (Pin)i.next();
                    if (p.wire() is DataBundle)
                    {
                        bundle = (DataBundle)p.wire();
                        break;
                    }
                }
                if (bundle == null) return;

                DataNode imageNode = bundle.sopInstance(new SopReference(one));
                if (imageNode == null) return;
                DataNode dataNode = bundle.sopInstance(new SopReference(two));
                if (dataNode == null) return;
                applyDataImage(dataNode, imageNode);
            }
            #region Generated source from extent

            public class ModelStateListener : StateChangeListener
            {
                private HeaderFooter.Combiner enclosing;

                /// <summary>
                /// Reconciles on every state change, whatever the event.
                /// </summary>
                public virtual void occurred(object sender, StateChangeEvent e)
                {
                    enclosing.reconcile();
                }

                public ModelStateListener(Combiner enclosingInstance)
                {
                    enclosing = enclosingInstance;
                }
            }

            public class BundlePortListener : Portal.Listener
            {
                private HeaderFooter.Combiner enclosing;

                public virtual void connected(Pin pin)
                {
                    enclosing.reconcile();
                }

                /// <summary>
                /// A disconnect is handled as a connect, so the Combiner reconciles against
                /// whatever bundle pins remain.
                /// </summary>
                public virtual void disconnected(Pin pin)
                {
                    connected(pin);
                }

                public BundlePortListener(Combiner enclosingInstance)
                {
                    enclosing = enclosingInstance;
                }
            }

            public class ModelPortListener : Portal.Listener
            {
                private HeaderFooter.Combiner enclosing;

                public virtual void connected(Pin pin)
                {
                    // A pin with no wire is ignored, and the current model is kept.
                    DataSet n = (DataSet)pin.wire();
                    if (n == null) return;
                    enclosing.modelSentry.setDataSet(n);
                    // Passes a null event, which ModelStateListener ignores, so this is a direct
                    // route to reconcile.
                    enclosing.modelSink.occurred(enclosing.modelSentry, null);
                }

                public virtual void disconnected(Pin pin)
                {
                    // Clearing the model makes the following reconcile return at once.
                    enclosing.modelSentry.setDataSet(null);
                    enclosing.modelSink.occurred(enclosing.modelSentry, null);
                }

                public ModelPortListener(Combiner enclosingInstance)
                {
                    enclosing = enclosingInstance;
                }
            }
            #endregion //Generated
        }
    }
}

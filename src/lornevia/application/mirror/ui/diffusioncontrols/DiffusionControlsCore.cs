/*
 * Builds a derived image series from two connected input image views and hands pixel data to a
 * generator that computes the output images. Port listeners record the model, product and input
 * views as they connect and disconnect, and each such event, model change or change to the first
 * view runs Reconfigure. Reconfigure drops the output whenever the first view's series changes.
 * dataviewsConnected first checks the mirror series for enough equal phases. It then copies the
 * first view's headers into a new series, wraps that series in an output view on the output port,
 * and pairs images from both views for the generator. The generator's progress reports feed a
 * shared progress data set, and its finished callback passes the results to writeADCImages.
 */
namespace lornevia.application.mirror.ui.diffusioncontrols
{
	using System;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Drawing;

	using com.ms.vjsharp.cor;	
	using com.ms.vjsharp.lang;

	using lornevia.toolkit;
	using lornevia.toolkit.imaging;
	using lornevia.toolkit.utility;

	using lornevia.net;

	using lornevia.core;
	using lornevia.imaging;
	
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.application.imaging;
	using lornevia.application.mirror.imaging.utilities;
	using lornevia.application.mirror.data;
	using lornevia.application.mirror.ui;
    using lornevia.application.data.utilities;
    using lornevia.util;

	using lornevia.data;
	using lornevia.data.model;

	using ProgressBar = lornevia.application.ui.progressbar.ProgressBar;

	[implements("lornevia/application/mirror/ui/diffusioncontrols/DiffusionControls")]
	public partial class DiffusionControlsCore :
        lornevia.application.mirror.ui.diffusioncontrols.DiffusionControls
	{
        /// <summary>
        /// Supplies the child images, the header template for the copied series and the series
        /// identity checked by Reconfigure; m_inputDataView2 supplies the parent images at the same
        /// indexes.
        /// </summary>
        private DataView m_inputDataView1 = null;
        private DataView m_inputDataView2 = null;
        private DataView m_outputDataView = null;

        /// <summary>
        /// Every Portal method here delegates to portal, which owns the five ports built from
        /// PORT_DEFINITIONS and is attached to the UI object.
        /// </summary>
        private readonly DiffusionControlsUI ui;
        private readonly PortalImpl portal;

        /// <summary>
        /// Holds the copied entity, study and series tree built by createOutputSeries; each run
        /// replaces it with a new cluster.
        /// </summary>
        private DataCluster					m_adcDataCluster = null;
        private lornevia.application.core.interfaces.Logger						m_logger;

        /// <summary>
        /// These four values are read from preferences in the constructor (defaults 1000, 0, 100000
        /// and 10) and are pushed into the generator on every run, so setter changes take effect on
        /// the next generateOutputImages.
        /// </summary>
        private int m_highBValue;
        private int m_lowBValue;
        private int m_scaleFactor;
        private int m_threshold;

        /// <summary>
        /// Identity of the first view's series the last time Reconfigure saw a non-empty first
        /// view; it is compared by reference, not by content.
        /// </summary>
        private DataNode m_inputSeries = null;

        private LocaleResourceManager lrm;
        /// <summary>
        /// Created on the first run only, so the threshold policy it gets then stays fixed for
        /// later runs.
        /// </summary>
        private lornevia.application.fdm.ADCGenerator m_generator;
        private lornevia.data.model.DataSet m_progressDataSet = null;

        private DataNode	m_adcSeries = null;

        private MirrorContext mirrorContext;
		private IResponseProduct product;

        public ContextAspectFactory imagingContext = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

		/// <summary>
		/// Each port is declared as Port.SINGLE, and getModel reads pin 0 of the model port only.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
            new Port.Definition("#ModelPort", typeof(lornevia.data.model.DataSet), Port.SINGLE, 0),
            new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGLE, 0),
            new Port.Definition("#DataView1Port", typeof(DataView), Port.SINGLE, 0),
            new Port.Definition("#DataView2Port", typeof(DataView), Port.SINGLE, 0),
            new Port.Definition("#OutputPort", typeof(DataView), Port.SINGLE, 0)
        };

        private const string outputDataViewPin = "0";

        // DICOM attribute tags
        private const int ReferencedFileID = 0x00041500;
        private const int DerivationDescription = 0x00082111;
        private const int LossyImageCompression = 0x00282110;
        private const int LossyImageCompressionRatio = 0x00282112;
        private const int LossyImageCompressionMethod = 0x00282114;
        private const int Rows = 0x00280010;
        private const int Columns = 0x00280011;
        private const int InstanceNumber = 0x00200013;
        private const int SliceThickness = 0x00180050;
        private const int ImagePositionPatient = 0x00200032;
        private const int ImageOrientationPatient = 0x00200037;
        private const int BitsStored = 0x00280101;
        private const int PixelRepresentation = 0x00280103;

        /// <summary>
        /// exPath and exName build configuration keys of the form "Rmath.&lt;type&gt;.Path" and
        /// "Rmath.&lt;type&gt;.Name", so type 7 gives "Rmath.7.Path".
        /// </summary>
        private static string exPath(int type)
        {
            return "Rmath." + type + ".Path";
        }

        private static string exName(int type)
        {
            return "Rmath." + type + ".Name";
        }

        /// <summary>
        /// Turns an atom for the name into a type counted down from int.MaxValue, stores the short
        /// name and the path under keys for that type, and flushes before returning the operation.
        /// Example: atom 5 gives type 2147483642, and the name "a.b.Sum" is stored as "Sum".
        /// </summary>
        private static RasterMath.Operation getOperation(Connection cnxn, string name, string path)
        {
            int atom = new Atoms(cnxn).@get(name);
            int type = int.MaxValue - atom;

            Configurator configurator = Configurator.getInstance(cnxn);
            configurator.putItem(exName(type), name.Substring(name.LastIndexOf('.') + 1));
            configurator.putItem(exPath(type), path);
            configurator.flush();

            return new RasterMath.Operation(name, type);
        }

        public DiffusionControlsCore(DiffusionControlsUI ui)
        {
            // The listener objects must exist before they are registered on the ports and the
            // model just below.
            modelPortSink = new ModelPortListener(this);
            productPortSink = new ProductPortListener(this);
            dataview1PortSink = new DataView1PortListener(this);
            dataview2PortSink = new DataView2PortListener(this);
            modelSink = new ModelChangeListener(this);
            dataview1Changed = new DataView1ChangeListener(this);
            progressListener = new GeneratorProgressListener(this);

            this.ui = ui;
            portal = new PortalImpl((Portal)ui, PORT_DEFINITIONS);

            // Only four ports get listeners; the output port is written to by connectOutput and
            // clearOutput.
            portal.port("#ModelPort").addListener(modelPortSink);
            portal.port("#ProductPort").addListener(productPortSink);
            portal.port("#DataView1Port").addListener(dataview1PortSink);
            portal.port("#DataView2Port").addListener(dataview2PortSink);
            model.addListener(modelSink);

            m_highBValue = Preference.getInt(ObjectImpl.getClass(this), "HighBValue", 1000);
            m_lowBValue = Preference.getInt(ObjectImpl.getClass(this), "LowBValue", 0);
            m_scaleFactor = Preference.getInt(ObjectImpl.getClass(this), "ADCScaleFactor", 100000);
            m_threshold = Preference.getInt(ObjectImpl.getClass(this), "ADCThreshold", 10);

            m_logger = Log.getLogger(this);
            lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
        }

        /// <summary>
        /// Once the async bulk becomes available, copies the pixel array into the mapped address,
        /// as short[] when bytePerPixel equals the short size and as sbyte[] otherwise. It then
        /// releases the address and sets an ImageBulk of the same length as the image's PixelData.
        /// </summary>
        public class ImageWriter : BulkMappingAsync.Writer
        {
            private object pixelValue;
            
            private int bytePerPixel;
            private int length;

            private DataSet image;

            public ImageWriter(DataSet image, object pixelValue, int bytePerPixel, int length)
            {
                this.image = image;
                this.pixelValue = pixelValue;
                this.bytePerPixel = bytePerPixel;
                this.length = length;
            }

            public void available(BulkMappingAsync bulk, BulkMapping map)
            {
                long tag = map.obtainAddress();
                // pixelValue must really be the array type this branch casts to, or the cast
                // throws.
                if (bytePerPixel == LocalMarshal.shortSize)
                    LocalMarshal.copy((short[])pixelValue, 0, tag, length, 0);
                else
                    LocalMarshal.copy((sbyte[])pixelValue, 0, tag, length, 0);

                map.releaseAddress();
                image.setAt(lornevia.data.dicom.Dicom.PixelData, 0, new ImageBulk((DataNode)this.image, length));
            }

        }

        /// <summary>
        /// Wraps the memory bulk bound to an image; every call except getLength and
        /// getTransferSyntax goes through inner(), which may block.
        /// </summary>
        [implements("lornevia/data/BulkMapping")]
        public sealed class ImageBulk : BulkMapping
        {
            private readonly ContextAspectFactory factory;
            private readonly Postmaster postmaster;
            private MemoryBulk mbulk;
            private AsyncResult ar;

            private const int FAILSAFE = 10000;

            private DataNode image;

            private int length;

            public ImageBulk(DataNode image, int length)
            {
                this.factory = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
                this.postmaster = (Postmaster)ContextBroker.bindToObject("#Postmaster");
                this.image = image;
                this.mbulk = (MemoryBulk)factory.bind (image);
                this.length = length;
            }

            /// <summary>
            /// Starts the async obtain once and keeps it in ar. Each call waits up to FAILSAFE for
            /// it, throws IllegalStateException if it is still not complete, and otherwise returns
            /// the mapping from its state.
            /// </summary>
            private BulkMapping inner()
            {
                if (ar == null)
                    ar = mbulk.obtain(null, true);

                postmaster.wait(ar, FAILSAFE, false);
                if (!ar.isCompleted())
                    throw new java.lang.IllegalStateException("ImageBulk export failure");

                return (BulkMapping)ar.state();
            }

            public bool canRead()
            {
                return inner().canRead();
            }

            public bool canWrite()
            {
                return inner().canWrite();
            }

            public string getFileName()
            {
                return inner().getFileName();
            }

            public int getOffset()
            {
                return inner().getOffset();
            }

            /// <summary>
            /// Returns the length passed in, without obtaining the inner mapping.
            /// </summary>
            public int getLength()
            {
                return length;
            }

            public long obtainAddress()
            {
                return inner().obtainAddress();
            }

            /// <summary>
            /// Does nothing unless a mapping was obtained; clearing ar afterwards makes the next
            /// call start a new obtain.
            /// </summary>
            public void releaseAddress()
            {
                if (ar != null)
                {
                    inner().releaseAddress();
                    ar = null;
                }
            }

            public string getTransferSyntax()
            {
                // The transfer syntax is a fixed UID and is never read from the inner mapping.
                return "1.2.840.10008.1.2.1";
            }

        }

        private Portal.Listener modelPortSink;

        private class ModelPortListener : Portal.Listener
        {
            private readonly DiffusionControlsCore owner;

            public ModelPortListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// A null wire is ignored. Otherwise the model is completed against the panel template
            /// before it is handed to the sentry, so later reads find the template's fields.
            /// </summary>
            public void connected(Pin pin)
            {
                DataSet model = (DataSet)pin.wire();
                if (model == null)
                    return;

                model.complete(DiffusionControls.Model.template());
                owner.model.setDataSet(model);

                owner.Reconfigure();
            }
            public void disconnected(Pin pin)
            {
                owner.model.setDataSet(null);
                owner.Reconfigure();
            }
        }

        private Portal.Listener productPortSink;

        private class ProductPortListener : Portal.Listener
        {
            private readonly DiffusionControlsCore owner;

            public ProductPortListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// mirrorContext is taken from the product here. dataviewsConnected,
            /// createOutputDataView and updateOutputComparator all rely on it being set, so the
            /// product must be connected before they run.
            /// </summary>
            public void connected(Pin pin)
            {
                owner.product = (IResponseProduct)pin.wire();
				owner.mirrorContext = owner.product.getMirrorContext();
            }
            public void disconnected(Pin pin)
            {
                owner.product = null;
                owner.mirrorContext = null;
            }
        }

        private Portal.Listener dataview1PortSink;

        private class DataView1PortListener : Portal.Listener
        {
            private readonly DiffusionControlsCore owner;

            public DataView1PortListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Subscribes to changes of the new view so that later changes also run Reconfigure.
            /// </summary>
            public void connected(Pin pin)
            {
                owner.m_inputDataView1 = (DataView)pin.wire();
                owner.m_inputDataView1.addListener(owner.dataview1Changed);
                owner.Reconfigure();
            }

            public void disconnected(Pin pin)
            {
                // The listener is removed before the reference is dropped; otherwise the old view
                // would keep calling Reconfigure.
                if (owner.m_inputDataView1 != null)
                {
                    owner.m_inputDataView1.removeListener(owner.dataview1Changed);
                    owner.m_inputDataView1 = null;
                }
                owner.Reconfigure();
            }
        }


        private Portal.Listener dataview2PortSink;

        private class DataView2PortListener : Portal.Listener
        {
            private readonly DiffusionControlsCore owner;

            public DataView2PortListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Unlike the first view, this one gets no change listener, so only connecting or
            /// disconnecting it triggers Reconfigure.
            /// </summary>
            public void connected(Pin pin)
            {
                owner.m_inputDataView2 = (DataView)pin.wire();
                owner.Reconfigure();
            }

            public void disconnected(Pin pin)
            {
                owner.m_inputDataView2 = null;
                owner.Reconfigure();
            }
        }
		

        /// <summary>
        /// The qualifier accepts every candidate data set, so the sentry reports every change in
        /// the model's domain.
        /// </summary>
        private readonly DataSentry model = new DataDomainSentry(new ModelQualifier());
        private readonly StateChangeListener modelSink;

        private class ModelQualifier : DataDomainSentry.Qualifier
        {
            public bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        private class ModelChangeListener : StateChangeListener
        {
            private readonly DiffusionControlsCore owner;

            public ModelChangeListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            public void occurred(Object source, StateChangeEvent e)
            {
                owner.Reconfigure();
            }
        }
		
        /// <summary>
        /// Created in the constructor and added to or removed from the first input view by
        /// DataView1PortListener.
        /// </summary>
        public DataSource.ChangeListener dataview1Changed;
        
        private class DataView1ChangeListener : DataSource.ChangeListener
        {
            private readonly DiffusionControlsCore owner;

            public DataView1ChangeListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            public void occurred(DataSource source, DataSource.ChangeEvent _event)
            {
                owner.Reconfigure();
            }
        }

        /// <summary>
        /// Routes generator callbacks back to this object: report goes to updateProgress and
        /// finished goes to writeADCImages with the computed images.
        /// </summary>
        private lornevia.application.fdm.ADCGenerator.ProgressListener progressListener;

        private class GeneratorProgressListener : lornevia.application.fdm.ADCGenerator.ProgressListener
        {
            private readonly DiffusionControlsCore owner;

            public GeneratorProgressListener(DiffusionControlsCore owner)
            {
                this.owner = owner;
            }

            public void report(int total, int count)
            {
                owner.updateProgress(total, count);
            }

            public void finished(lornevia.application.fdm.Image[] outputImages)
            {
                owner.writeADCImages(outputImages);
            }
        }

        /// <summary>
        /// If the first view has images and its first image still belongs to the same series
        /// object, only re-sorts the output and returns. Otherwise it stores the new series, clears
        /// the output and resets the UI. When the first view is null or empty, m_inputSeries keeps
        /// its old value while the output is still cleared.
        /// </summary>
        private void Reconfigure()
        {
            if (m_inputDataView1 != null && m_inputDataView1.length(0) > 0)
            {
                DataPoint i = new DataPoint(0);
                DataNode image = m_inputDataView1.image(i);
                DataNode series = DataModelUtil.getSeriesFromImage(image);
                if (m_inputSeries == series)
                {
                    updateOutputComparator();
                    return;
                }
                m_inputSeries = series;
            }

            clearOutput();
            ui.Reconfigure();
        }

        public void SetAction(
			String userID,
			String password,
			String action)
        {
        }

        // Portal Interface
        public java.util.Iterator ports()
        {
            return portal.ports();
        }

        public Port port(String name)
        {
            return portal.port(name);
        }

        public void addPort(Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public bool containsPort(String role)
        {
            return portal.containsPort(role);
        }

        public void clear()
        {
            portal.clear();
        }

        public void addListener(Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public void removeListener(Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        // Data Set Accessors

        public DataSet getModel()
        {
            // Returns null when nothing is wired to the model port.
            Port modelPort = port("#ModelPort");
            return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
        }

        /// <summary>
        /// Passing the current model does nothing. Otherwise the old model is disconnected and the
        /// new one connected, and the port listener then updates the sentry and runs Reconfigure.
        /// </summary>
        public void setModel(DataSet model)
        {
            DataSet current = getModel();

            if (current == model)
                return;

            if (current != null)
                port("#ModelPort").disconnect(current);

            if (model != null)
                port("#ModelPort").connect(model);

        }

        /// <summary>
        /// Expects a non-empty first view and a connected product. A warning is shown, and nothing
        /// changes, when the mirror series has fewer than two views or unequal phases.
        /// </summary>
        public void dataviewsConnected()
        {
            DataPoint i = new DataPoint(0);
            DataNode image = m_inputDataView1.image(i);
            DataNode series = DataModelUtil.getSeriesFromImage(image);
			Series mirrorSeries = this.mirrorContext.getSeries(series);
            
			if (mirrorSeries.getViewCount() < 2)
			{
				String message = lrm.getStringResource(
					Assembly.GetExecutingAssembly(), 
					"lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes",
					"NotEnoughPhasesMsg");
				UiUtils.displayWarning(message);
				return;
			}

			if (!mirrorSeries.equalPhases()) 
			{
				String message = lrm.getStringResource(
					Assembly.GetExecutingAssembly(), 
                    "lornevia.application.mirror.ui.diffusioncontrols.resources.UIdiffusioncontrolsRes",
					"UnequalPhasesMsg");
				UiUtils.displayWarning(message);
				return;
			}

            // Order matters: the series must exist before the output view can wrap it, the view
            // must exist before it is connected, and generation reads the view's length.
            clearOutput();
            ui.Reset();

            createOutputSeries();
            createOutputDataView();
            connectOutput();
           
            generateOutputImages();
        }

        /// <summary>
        /// Copies the first view's entity, study and series, then copies each image without pixel
        /// data and gives it a new SOPInstanceUID. Only the series gets a new SeriesInstanceUID and
        /// the description "ADCSeries"; the copied study and entity keep their values. The tree is
        /// built inside one cluster update so it appears as a single dataset.
        /// </summary>
        private void createOutputSeries()
        {
            m_adcDataCluster = new DataCluster(ContextBroker.infospace());
            m_adcDataCluster.beginUpdate();
            // Update notification is on only while the tree is built and is switched off after
            // endUpdate.
            m_adcDataCluster.setNotifyUpdates (true);
            m_adcDataCluster.beginDataset ("\\SC");
            DataPoint p = new DataPoint(0);
            DataNode image = m_inputDataView1.image(p);
            DataNode series = DataModelUtil.getSeriesFromImage(image);
            DataNode study = series.getParent();
            DataNode entity = study.getParent();

            DataNode adc_entity = (DataNode)entity.copy();
            DataNode adc_study = (DataNode)study.copy();
            m_adcSeries = (DataNode)series.copy();

            for (int i = 0; i < m_inputDataView1.length(0); i++)
            {
                p = new DataPoint(i);
                image = m_inputDataView1.image(p);

                DataNode adc_image = (DataNode)image.copy();
                // Pixel data is removed so that it can be written later; the other removals drop
                // header attributes that described the source image.
                adc_image.remove(lornevia.data.dicom.Dicom.PixelData);

                // Two more attributes are removed by raw tag when present.
                if (adc_image.contains(0x65092002))
                    adc_image.remove(0x65092002);
                if (adc_image.contains(0x20075082))
                    adc_image.remove(0x20075082);

                if (adc_image.contains(ReferencedFileID))
                    adc_image.remove(ReferencedFileID);
                if (adc_image.contains(DerivationDescription))
                    adc_image.remove(DerivationDescription);

                if (adc_image.contains(LossyImageCompression))
                    adc_image.remove(LossyImageCompression);
                if (adc_image.contains(LossyImageCompressionMethod))
                    adc_image.remove(LossyImageCompressionMethod);
                if (adc_image.contains(LossyImageCompressionRatio))
                    adc_image.remove(LossyImageCompressionRatio);

                // Each copied image is re-parented under the copied series, so the output view
                // sees one image per image of the first view.
                adc_image.setParent(m_adcSeries);
                
                String SOPInstanceUID = Identifiers.DICOM.generateUID();
                adc_image.setAt(lornevia.data.dicom.Dicom.SOPInstanceUID, 0, SOPInstanceUID);
            }

            m_adcSeries.setAt(lornevia.data.dicom.Dicom.SeriesInstanceUID, 0, Identifiers.DICOM.generateUID());
            String seriesDescription = "ADCSeries";
            m_adcSeries.setAt(lornevia.data.dicom.Dicom.SeriesDescription, 0, seriesDescription);
            m_adcSeries.setParent(adc_study);
            adc_study.setParent(adc_entity);
            adc_entity.setParent(m_adcDataCluster.getRoot());

            m_adcDataCluster.endDataset();
            m_adcDataCluster.reconfigure();
            m_adcDataCluster.endUpdate();
            m_adcDataCluster.setNotifyUpdates (false);
        }

        private void generateOutputImages()
        {
            // The progress data set is fetched before the length guard, so an early return still
            // leaves it assigned.
            createProgressDataSet();
            // Generation goes ahead only when both inputs have at least as many images as the
            // output. Example: 20 output images with 30 in the second view proceeds; with 15 in
            // the second view it returns without generating.
            if (m_outputDataView.length(0) > m_inputDataView1.length(0) ||
                    m_outputDataView.length(0) > m_inputDataView2.length(0))
                return;

            if (m_generator == null)
            {
                m_generator = new lornevia.application.fdm.ADCGenerator();
                m_generator.addListener(progressListener);

                // The preference string, default "AbsLowMinusHigh", only supplies the fallback; a
                // thresholdPolicy value in the model takes precedence. getModel must not be null
                // here.
                String policyStr = Preference.getString(ObjectImpl.getClass(this), "ADCThresholdPolicy",
                        "AbsLowMinusHigh");

                int policy = this.getModel().
                    getIntAt(DiffusionControls.Model.thresholdPolicy, 0,
                        DiffusionControls.Model.thrsPlcy_Str2Int(policyStr));

                m_generator.setPolicy(policy);

            }

            m_generator.setBValues(m_lowBValue, m_highBValue);
            m_generator.setScaleFactor(m_scaleFactor);
            m_generator.setThreshold(m_threshold);

            // Both arrays have one entry per output image, and index i pairs the second view's
            // image i (parent) with the first view's image i (child).
            fdm.Image[] parentImages = new fdm.Image[m_outputDataView.length(0)]; 
            fdm.Image[] childImages = new fdm.Image[m_outputDataView.length(0)]; 
            for (int i = 0; i < parentImages.Length; i++) 
            {
                DataNode inputImage = this.m_inputDataView2.image(new DataPoint(i));

                // The provider keeps only a node reference; pixels are read when the generator
                // asks for them.
                PixelDataProvider pdp = new PixelDataProvider (inputImage);
                // A missing InstanceNumber becomes -1, a missing SliceThickness 0.0 and missing
                // pixel spacing {1.0, 1.0}. Position and orientation have no fallback and must be
                // present.
                parentImages[i] = new fdm.Image(
                    inputImage.getStringAt(lornevia.data.dicom.Dicom.SOPInstanceUID, 0, ""),
                    inputImage.getIntAt(Rows, 0), 
                    inputImage.getIntAt(Columns, 0),
                    inputImage.getIntAt(InstanceNumber, 0, -1), 
                    inputImage.getDoubleAt(SliceThickness, 0, 0.0),
                    ImagingUtility.getPixelSpacing(inputImage, new double[]{1.0, 1.0}), 
                    (double[])inputImage.@get(ImagePositionPatient).toArray(),
                    (double[])inputImage.@get(ImageOrientationPatient).toArray(), 
                    pdp);
				

                inputImage = this.m_inputDataView1.image(new DataPoint(i));

                PixelDataProvider pdp2 = new PixelDataProvider (inputImage);
                childImages[i] = new fdm.Image (
                    inputImage.getStringAt(lornevia.data.dicom.Dicom.SOPInstanceUID, 0, ""),
                    inputImage.getIntAt(Rows, 0), 
                    inputImage.getIntAt(Columns, 0),
                    inputImage.getIntAt(InstanceNumber, 0, -1), 
                    inputImage.getDoubleAt(SliceThickness, 0, 0.0),
                    ImagingUtility.getPixelSpacing(inputImage, new double[]{1.0, 1.0}), 
                    (double[])inputImage.@get(ImagePositionPatient).toArray(),
                    (double[])inputImage.@get(ImageOrientationPatient).toArray(), 
                    pdp2);
            }

            // BitsStored and PixelRepresentation are read from the first child image only
            // (PixelRepresentation defaults to 0) and are passed under the names highBValue and
            // lowBValue as the generator's trailing arguments.
            DataNode img = m_inputDataView1.image(new DataPoint(0));
            int highBValue = img.getIntAt(BitsStored, 0);
            int lowBValue = img.getIntAt(PixelRepresentation, 0, 0);

            m_generator.generate(childImages, parentImages, highBValue, lowBValue);
        }



        /// <summary>
        /// Sorts the output with the mirror context's current comparator, the same one
        /// updateOutputComparator applies later.
        /// </summary>
        private void createOutputDataView()
        {
            MirrorImageSequence imageSequence = new MirrorImageSequence(m_adcSeries);
            m_outputDataView = new MirrorImageBundle (imageSequence, null,
                mirrorContext.getComparator(mirrorContext.getCurrentSortComparator()));
        }
		
        /// <summary>
        /// True only once an output view exists and holds at least one image.
        /// </summary>
        public bool saveADCEnabled ()
        {
            if (m_outputDataView == null || m_outputDataView.length (0) <= 0)
                return false;

            return true;
        }

        public int getHighBValue ()
        {
            return m_highBValue;
        }

        public void setHighBValue (int highBValue)
        {
            m_highBValue = highBValue;
        }

        public int getLowBValue ()
        {
            return m_lowBValue;
        }

        public void setLowBValue (int lowBValue)
        {
            m_lowBValue = lowBValue;
        }

        public int getScaleFactor ()
        {
            return m_scaleFactor;
        }

        public void setscaleFactor (int scaleFactor)
        {
            m_scaleFactor = scaleFactor;
        }

        public int getThreshold ()
        {
            return m_threshold;
        }

        public void setThreshold (int threshold)
        {
            m_threshold = threshold;
        }

        /// <summary>
        /// Walks from the first output image up to its series, study and entity, and returns an
        /// empty string when there is no output.
        /// </summary>
        public string getPatientName()
        {
            String patientName;
            if (m_outputDataView != null && m_outputDataView.length(0) > 0)
            {
                DataPoint p = new DataPoint(0);
                DataNode image = m_outputDataView.image(p);
                DataNode series = DataModelUtil.getSeriesFromImage(image);
                DataNode study = series.getParent();
                DataNode entity = study.getParent();
                patientName = entity.getStringAt(lornevia.data.dicom.Dicom.PatientName, 0, "");
            }
            else patientName = "";

            return patientName;
        }

        /// <summary>
        /// Returns the copied study's StudyInstanceUID, which createOutputSeries leaves unchanged,
        /// or an empty string without output.
        /// </summary>
        public string getStudyId()
        {
            String studyID;
            if (m_outputDataView != null && m_outputDataView.length(0) > 0)
            {
                DataPoint p = new DataPoint(0);
                DataNode image = m_outputDataView.image(p);
                DataNode series = DataModelUtil.getSeriesFromImage(image);
                DataNode study = series.getParent();
                studyID = study.getStringAt(lornevia.data.dicom.Dicom.StudyInstanceUID, 0, "");
            }
            else 
                studyID = "";

            return studyID;
		}

        /// <summary>
        /// Clears the output port before dropping the references; m_inputSeries, the generator and
        /// the cluster are left as they are.
        /// </summary>
        private void clearOutput()
        {
            this.port("#OutputPort").clear();

            m_adcSeries = null;
            m_outputDataView = null;
        }

        private void connectOutput()
        {
            if ( m_outputDataView != null)
                port("#OutputPort").connect(m_outputDataView);
        }

        private void updateOutputComparator()
        {
            if (m_outputDataView != null)
                ((MirrorImageBundle)m_outputDataView).setSorter(mirrorContext.getComparator(
                   mirrorContext.getCurrentSortComparator()));
        }

        /// <summary>
        /// Takes this panel's progress data set from the progress hub (see ProgressHub).
        /// </summary>
        private void createProgressDataSet()
        {
        	m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("DiffusionControls");
        }

       
        /// <summary>
        /// Does nothing until a progress data set exists. When count equals total, both fields are
        /// set to 0 to reset the bar. Example: report(10, 4) writes 10 and 4, and report(10, 10)
        /// writes 0 and 0. Each write is wrapped in begin and end update, and finally makes sure
        /// endUpdate runs even if a write throws.
        /// </summary>
        private void updateProgress(int total, int count)
        {
            if (m_progressDataSet != null)
            {
                if (count == total)
                {
                    m_progressDataSet.beginUpdate();
                    try
                    {
                        m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, 0);
                        m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, 0);
                    }
                    finally
                    {
                        m_progressDataSet.endUpdate();
                    }
                }
                else
                {
                    m_progressDataSet.beginUpdate();
                    try
                    {
                        m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, total);
                        m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, count);
                    }
                    finally
                    {
                        m_progressDataSet.endUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the node's float pixel values into the generator's buffer; the loop runs over the
        /// source length, so the buffer must be at least that long.
        /// </summary>
        private class PixelDataProvider : lornevia.application.fdm.Image.PixelDataProvider
        {
            public DataNode image;
            public PixelDataProvider(DataNode img)
            {
                this.image = img;
            }

            public void setPixelData(float[] pixelData)
            {
                float[] pixelValues = lornevia.application.mirror.imaging.utilities.ImageUtils.getFloatPixelValues(this.image);

                for (int i = 0; i < pixelValues.Length; i++)
                    pixelData[i] = pixelValues[i];
            }
        }

    }
}

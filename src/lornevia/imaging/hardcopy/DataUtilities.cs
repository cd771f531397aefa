using System;
using System.Runtime.CompilerServices;
using System.Threading;
using lornevia.data.model;
using java.io;
using lornevia.util;
using java.util;
using lornevia.data;
using Attachment = lornevia.imaging.protocol.PresentationEngine.Model.Attachment;
using com.ms.vjsharp.lang;
using static lornevia.toolkit.imaging.Topology;
using lornevia.toolkit.imaging;
using lornevia.core;
using lornevia.imaging.data;
using lornevia.toolkit;
using lornevia.data.dicom;
using java.lang;

namespace lornevia.imaging.hardcopy
{

    /// <summary>
    /// This utility class collects models and routines used for hardcopy printing.
    /// </summary>
    public partial class DataUtilities
    {
        /// <summary>
        /// Lock guarding the UID generator.
        /// </summary>
        private static readonly object classLock = new object();

        private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(DataUtilities)));

        public const string SECONDARY_CAPTURE_CUSTODIAN = "#SecondaryCaptureCustodian";

        /// <summary>
        /// A property that indicates the current directory where cached images will be stored.
        /// </summary>
        private const string cacheDirProperty = "cacheDir";

        /// <summary>
        /// Tag of the property list in the protocol.
        /// </summary>
        private const int PropertyListTag = 1074221063;

        /// <summary>
        /// Tag of a property's name.
        /// </summary>
        private const int PropertyNameTag = 1074221056;

        /// <summary>
        /// Tag of a property's value.
        /// </summary>
        private const int PropertyValueTag = 1074221089;

        /// <summary>
        /// Key of the raster aspect.
        /// </summary>
        private const int RasterAspectTag = 1074598148;

        /// <summary>
        /// Tag of a renderer's output data.
        /// </summary>
        private const int OutputDataTag = 1074221574;

        /// <summary>
        /// Tag of the pin an output is indexed for.
        /// </summary>
        private const int IndexedPinTag = 1074221328;

        /// <summary>
        /// Key of the point indexer aspect.
        /// </summary>
        private const int PointIndexerAspectTag = 1074221059;

        /// <summary>
        /// Our global infospace
        /// </summary>
        private static readonly Infospace infospace = ContextBroker.infospace();

        /// <summary>
        /// Definition of a patient data set.
        /// </summary>
        private static readonly DataSetDefinition patientDef = infospace.getDataSetDefinition(Dicom.Patient);

        /// <summary>
        /// Definition of an image data set.
        /// </summary>
        private static readonly DataSetDefinition imageDef = infospace.getDataSetDefinition(Dicom.Image);

        /// <summary>
        /// The wrapper, imbued with the model and utils to do things you can't otherwise.
        /// </summary>
        private ProtocolWrapper wrapper = null;

        /// <summary>
        /// The primary directory where cached (temporary) files will be written to.
        /// This is not a hard constraint by anything more than convention, unless a temporary directory
        /// needs cleaning up, when an exclusion list is used to protect objects to be reused within the
        /// printing process from subsequent destruction.
        /// </summary>
        private string cacheDir = null;

        /// <summary>
        /// Attribute tag marking a 3D rendered image.
        /// </summary>
        private static readonly int Renderer3D_Render_render3D = 1074223066;

        /// <summary>
        /// Attribute tag marking a tissue overlay.
        /// </summary>
        private const int TissueOverlay_overlay = 1074222644;

        /// <summary>
        /// Used by path utility commands, this is the max number of retries to use.
        /// </summary>
        private static readonly int MAX_RETRIES = 3;

        /// <summary>
        /// Handle for the global UID generator service.
        /// </summary>
        private static UIDGenerator uidGenerator = null;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="wrapper">the protocol wrapper</param>
        public DataUtilities(ProtocolWrapper wrapper)
        {
            this.wrapper = wrapper;
            // The cache directory is read from the protocol once, when the object is built. Later
            // edits to the protocol are only picked up through setCacheDir.
            cacheDir = getCacheDir();
        }

        /// <summary>
        /// helper
        /// </summary>
        /// <param name="protocol">the protocol to wrap</param>
        public DataUtilities(DataSet protocol)
        {
            wrapper = new ProtocolWrapper(protocol);
            cacheDir = getCacheDir();
        }

        /// <summary>
        /// Gets a reference to the current protocol wrapper.
        /// </summary>
        /// <returns>the protocol wrapper</returns>
        public virtual ProtocolWrapper getWrapper()
        {
            return wrapper;
        }

        /// <summary>
        /// Sets the cache directory property in the protocol properties.
        /// </summary>
        /// <param name="cacheDir">the new cache dir</param>
        public virtual void setCacheDir(string cacheDir)
        {
            DataAttribute props = wrapper.getProtocol().get(PropertyListTag);
            if (props != null)
            {
                for (int i = 0; i < props.size(); i++)
                {
                    DataSet prop = (DataSet)props.getAt(i);
                    if (prop.contains(PropertyNameTag))
                    {
                        // A name attribute with no values is skipped, because reading index 0 from
                        // it would fail.
                        if (prop.get(PropertyNameTag).size() == 0)
                        {
                            continue;
                        }

                        if (StringImpl.equals(prop.getStringAt(PropertyNameTag, 0), cacheDirProperty))
                        {
                            // Only the first property named for the cache directory is removed,
                            // then the loop stops. The new property is always appended, so a
                            // second entry with the same name would stay, and getCacheDir returns
                            // the first match.
                            wrapper.getProtocol().remove(PropertyListTag, i);
                            break;
                        }
                    }
                }
            }
            DataSet prop2 = infospace.createDataSet(lornevia.data.Config.Property);
            prop2.add(PropertyNameTag, cacheDirProperty);
            prop2.add(PropertyValueTag, cacheDir);
            wrapper.getProtocol().add(PropertyListTag, prop2);
            this.cacheDir = cacheDir;
        }

        /// <summary>
        /// Attempts to locate a system property defining the directory to save cached images.
        /// </summary>
        /// <returns>the directory, if any was located</returns>
        public virtual string getCacheDir()
        {
            DataAttribute props = wrapper.getProtocol().get(PropertyListTag);
            if (props == null)
            {
                // A protocol with no property list has no cache directory, so cacheDir stays null
                // and file names start with "null/".
                return null;
            }

            for (int i = 0; i < props.size(); i++)
            {
                DataSet prop = (DataSet)props.getAt(i);
                if (prop.contains(PropertyNameTag))
                {
                    if (prop.get(PropertyNameTag).size() == 0)
                    {
                        continue;
                    }

                    if (StringImpl.equals(prop.getStringAt(PropertyNameTag, 0), cacheDirProperty))
                    {
                        // The value of the first matching property is returned; a property with no
                        // value entry is read as it stands.
                        return prop.getStringAt(PropertyValueTag, 0);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Prepends the cache directory to a file name.
        /// </summary>
        /// <param name="uid">the uid presumably to be the filename</param>
        /// <returns>the full path</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual string getFileName(string uid)
        {
            // The extension is always appended, so a uid of "1.2.image" becomes
            // cacheDir/1.2.image.dcm.
            return cacheDir + '/' + uid + ".dcm";
        }

        /// <summary>
        /// Caches an image to a temporary file.
        /// </summary>
        /// <param name="factory">factory to use to cache</param>
        /// <param name="image">the image</param>
        private FileSaveData cacheImage(ImagingContext factory, DataNode image)
        {
            // Only image data sets, or ones derived from the image definition, can be cached.
            // Anything else is refused before a UID is made or written.
            if (!image.definition().isDerivedFrom(imageDef))
            {
                throw new IllegalArgumentException();
            }

            string uid = new SopReference(image).ToString();
            // An image with no SOP instance UID gets a new one, and it is written back onto the
            // image so the cached file and the image keep the same UID.
            if (uid == null)
            {
                // must have been a copied image exists as temporary and needs to be cached
                uid = getNextUid();
                image.setAt(Dicom.SOPInstanceUID, 0, uid);
            }

            string path = getFileName(uid + ".image");
            int n = 0;
            // Tries at most MAX_RETRIES suffixed names after the plain name: uid.image, then
            // uid.image0, uid.image1 and uid.image2.
            for (; new File(path).exists() && (n < MAX_RETRIES); n++)
            {
                // should never happen, but then again 2+2 should never equal 5
                path = getFileName(uid + ".image" + n);
            }

            // When every candidate already exists, the plain uid.image name is used again and the
            // existing file at that path may be overwritten.
            if (n == MAX_RETRIES && new File(path).exists())
            {
                // fall back on normal behavior at your own peril
                logger.error("Failed to get a unique temporary file name: " + path);
                path = getFileName(uid + ".image");
            }

            return cacheImage(factory, path, image);
        }

        /// <summary>
        /// Caches a data view as a bundle attached to a bundle on the protocol
        /// </summary>
        /// <param name="dv">the data view</param>
        /// <param name="dvName">the data view name</param>
        /// <param name="bundleName">the name of a bundle which will be attached to, as a source, a future data bundle port slot</param>
        /// <returns>0..n task results, which should be waited for by the caller at some point</returns>
        public virtual AsyncResult[] addDataView(DataView dv, string dvName, string bundleName)
        {
            // Only rank-1 data views are accepted.
            if (dv.rank() != 1)
            {
                throw new IllegalArgumentException("invalid data view");
            }

            // With no bundle name the protocol's default data bundle is used, and its fixed name
            // becomes the attachment source.
            DataSet bundle = null;
            if (bundleName == null)
            {
                bundle = wrapper.getDataBundle();
                bundleName = "ProtocolWrapper.DataBundle";
            }
            else
            {
                bundle = wrapper.findDataSet(bundleName);
                if (bundle == null)
                {
                    // A named bundle that does not exist yet is created, so the attachment always
                    // points at a bundle.
                    bundle = wrapper.addDataBundle(bundleName);
                }
            }

            DataSet proxy = wrapper.addDataView(dvName, null);
            DataSet att = ContextBroker.infospace().createDataSet(Attachment.Name);
            att.add(Attachment.target, dvName);
            att.add(Attachment.source, bundleName);
            att.add(Attachment.port, "#DataBundlePort");
            wrapper.add(att);
            return cacheDataView(bundle, dv, proxy);
        }

        /// <summary>
        /// Searches a referenced image sequence for the presence of an image instance uid
        /// </summary>
        /// <param name="referencedImages">the referenced image sequence</param>
        /// <param name="imageInstanceUid">the uid to search for</param>
        /// <returns>true if the set contains the uid, false otherwise</returns>
        private bool containsImageReference(SequenceAttribute referencedImages, string imageInstanceUid)
        {
            for (int i = 0; i < referencedImages.size(); i++)
            {
                DataSet image = referencedImages.get(i);
                // References with no UID read as an empty string.
                string sop = image.getStringAt(Dicom.ReferencedSOPInstanceUID, 0, "");
                if (StringImpl.equals(sop, imageInstanceUid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the first presentation state found for an image
        /// </summary>
        /// <param name="states">the list of states</param>
        /// <param name="image">the image</param>
        /// <returns>a state, if any</returns>
        private string getPresentationState(ArrayList states, DataNode image)
        {
            DataSetDefinition frameDef = image.infospace().getDataSetDefinition(Dicom.Frame);
            // Frames are matched by the UID of the image that holds them, since presentation
            // states refer to images.
            if (image.definition().isDerivedFrom(frameDef))
            {
                image = image.getParent();
            }

            string uid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
            for (int i = 0; i < states.size(); i++)
            {
                DataNode state = (DataNode)states.get(i);
                SequenceAttribute series = (SequenceAttribute)state.get(Dicom.ReferencedSeriesSequence);
                // A state with a missing sequence is logged and skipped, so one malformed state
                // does not stop the search of the others.
                if (series == null)
                {
                    logger.error("Referenced series sequence is missing in the Presentation State");
                    continue;
                }

                for (int j = 0; j < series.size(); j++)
                {
                    DataSet ser = series.get(j);
                    SequenceAttribute images = (SequenceAttribute)ser.get(Dicom.ReferencedImageSequence);
                    if (images == null)
                    {
                        logger.error("Referenced image sequence is missing in the Presentation State");
                        continue;
                    }

                    if (containsImageReference(images, uid))
                    {
                        return state.getStringAt(Dicom.SOPInstanceUID, 0, "");
                    }
                }
            }

            return null; // none found
        }

        /// <summary>
        /// A bit overkill, this removes any attributes not residing in infospace for a Dicom namespace
        /// infoset. Which, to put it simply, are not Dicom attributes.
        /// </summary>
        /// <param name="image">the data set</param>
        private static void keepOnlyDicomAttributes(DataSet image)
        {
            lornevia.data.model.Infoset infoset = ContextBroker.infospace().getInfosetByNamespace("urn:lornevia.data.dicom.Dicom/Dicom.xml");
            if (infoset == null)
            {
                throw new IllegalStateException("Dicom infoset not found");
            }

            // Walks from the end backward so that removing an attribute does not shift the ones
            // still to be checked.
            for (int i = image.size() - 1; i >= 0; i += -1)
            {
                DataAttribute attr = image.getAt(i);
                AttributeDefinition def = attr.definition();
                // An attribute whose name is not defined in the DICOM infoset is removed from the
                // data set.
                if (infoset.getAttributeDefinition(def.getName()) == null)
                {
                    image.remove(def.getTag());
                }
            }
        }

        /// <summary>
        /// Writes a presentation state to a temporary file.
        /// </summary>
        /// <param name="series">the series the state applies to</param>
        /// <param name="state">the state</param>
        /// <returns>the saved file data</returns>
        public virtual FileSaveData cachePresentation(DataNode series, DataNode state)
        {
            string path = getFileName(state.getStringAt(Dicom.SOPInstanceUID, 0) + ".ps");
            return cachePresentation(path, series, state);
        }

        /// <summary>
        /// Writes a presentation state to a temporary file.
        /// </summary>
        /// <param name="file">the file</param>
        /// <param name="series">the series the state applies to</param>
        /// <param name="state">the state</param>
        /// <returns>the saved file data</returns>
        public static FileSaveData cachePresentation(string file, DataNode series, DataNode state)
        {
            FileSaveData data = new FileSaveData();
            data.filePath = file;
            data.sopClassUID = "1.2.840.10008.5.1.4.1.1.11.1";
            data.sopInstanceUID = state.getStringAt(Dicom.SOPInstanceUID, 0, null);
            data.writer = new DcmWriter(file);
            data.writer.beginUpdate();
            data.writer.beginDataset(data.sopClassUID);
            // A state with no character set is marked as UTF-8 before writing.
            if (!state.contains(Dicom.SpecificCharacterSet))
            {
                // just force it
                state.set(Dicom.SpecificCharacterSet, "ISO_IR 192");
            }
            writeDataSet(data.writer, state);
            DataNode parent;
            // The series and then each ancestor, such as study and patient, are written into the
            // same data set after the state, so the file carries the whole hierarchy.
            for (parent = series; parent != null; parent = parent.getParent())
            {
                writeDataSet(data.writer, parent);
            }
            data.writer.endDataset();
            data.writer.endUpdate();
            return data;
        }

        /// <summary>
        /// Starter base for adding presentation states to a SOP
        /// </summary>         
        /// <param name="image">the image to copy hierarchy from</param>
        /// <returns>the new presentation data set</returns>          
        public static DataNode stateSeries(DataNode image)
        {
            // A frame is replaced by its parent image so that the hierarchy walk starts from the
            // image.
            DataSetDefinition frameDef = image.infospace().getDataSetDefinition(Dicom.Frame);
            if (image.definition().isDerivedFrom(frameDef))
            {
                image = image.getParent();
            }

            DataNode series = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Series);
            series.setAt(Dicom.SeriesInstanceUID, 0, getNextUid());
            series.setAt(Dicom.Modality, 0, "PR");
            series.setAt(Dicom.SeriesDescription, 0, "oe.hardcopy.cache");
            DataSetDefinition studyDef = ContextBroker.infospace().getDataSetDefinition(Dicom.Study);
            // Climbs until it reaches a study. A chain with no study ends in the exception below.
            while (image != null && !image.definition().isDerivedFrom(studyDef))
            {
                image = image.getParent();
            }

            if (image == null)
            {
                throw new IllegalArgumentException("No Study found for image");
            }

            DataNode study = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Study);
            series.setParent(study);
            study.set(image.get(Dicom.StudyInstanceUID));
            if (image.contains(Dicom.StudyID))
            {
                study.set(image.get(Dicom.StudyID));
            }

            if (image.contains(Dicom.StudyDescription))
            {
                study.set(image.get(Dicom.StudyDescription));
            }

            // The study's parent is taken to be the patient. Missing name or ID values become
            // "N/A".
            image = image.getParent();
            DataNode patient = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Patient);
            study.setParent(patient);
            patient.set(Dicom.PatientName, new string[] { image.getStringAt(Dicom.PatientName, 0, "N/A") });
            patient.set(Dicom.PatientID, new string[] { image.getStringAt(Dicom.PatientID, 0, "N/A") });
            return series;
        }

        /// <summary>
        /// Writes a dataset to a transformer
        /// </summary>                
        /// <param name="wrt">the transformer</param>
        /// <param name="set">the dataset</param>          
        public static void writeDataSet(DataTransformer wrt, DataSet set)
        {
            Iterator iter = set.iterator();
            while (iter.hasNext())
            {
                DataAttribute attr = (DataAttribute)iter.next();
                wrt.addAttribute(attr.tag(), attr);
            }
        }

        /// <summary>
        /// Gets a generated UID from the global UID generating service.
        /// </summary>
        /// <returns>the uid</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string getNextUid()
        {
            // Besides the method-level lock, classLock makes the lazy binding and each UID request
            // happen one at a time across every caller of this static method.
            object obj = classLock;
            Monitor.Enter(obj);
            try
            {
                if (uidGenerator == null)
                {
                    // The generator service is bound on first use and kept for the life of the
                    // process.
                    uidGenerator = (UIDGenerator)ContextBroker.bindToObject("#UIDGenerator");
                }

                return uidGenerator.getNextUID();
            }
            finally
            {
                Monitor.Exit(obj);
            }
        }

        /// <summary>
        /// Creates a disassociated copy of an image.
        /// </summary>
        /// <param name="image">the image</param>
        /// <param name="context">the context</param>
        /// <returns>staging data</returns>
        public static ImageCopyResult copyImage(DataNode image, ImagingContext context)
        {
            // A 3D image gets a bulkless volume context bound first, so that a raster aspect can
            // be produced for it below.
            if (is3DImage(image))
            {
                ContextAspectFactory cf = (ContextAspectFactory)ContextBroker.bindToObject("#BulklessVolumeContext");
                cf.bind(image);
            }

            Raster raster = (Raster)image.aspects(context).get(RasterAspectTag);
            // Images without a raster are refused rather than copied.
            if (raster == null)
            {
                // we don't want to copy streaming images, they are huge (despite their intent)
                throw new IllegalArgumentException("image does not contain a raster");
            }

            DataNode copy = (DataNode)image.copy();
            keepOnlyDicomAttributes(copy);
            // The copy is detached, so it is given the source's hierarchy before it gets a fresh
            // UID.
            copyHierarchy(image, copy);
            if (!copy.contains(Dicom.SOPClassUID))
            {
                // this one is almost certain, tho there are marginally valid dicoms that doesn't include the SOP
                // it would be a bit odd, they'd be unreadable in their intended environment.
                copy.set(Dicom.SOPClassUID, "1.2.840.10008.5.1.4.1.1.7");
            }

            copy.set(Dicom.SOPInstanceUID, getNextUid());
            // The raster is passed on so the copy can be rendered from the source later on.
            return new ImageCopyResult(context, raster, copy);
        }

        /// <summary>
        /// Generates placeholder patient, study and series elements for an image.
        /// </summary>
        /// <param name="image">the image</param>
        public static void hangImage(DataNode image)
        {
            DataNode patient = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Patient);
            patient.set(Dicom.PatientName, "N/A");
            patient.set(Dicom.PatientID, "N/A");
            DataNode phony = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Study);
            phony.set(Dicom.StudyInstanceUID, getNextUid());
            phony.set(Dicom.StudyID, getNextUid());
            phony.set(Dicom.StudyDescription, "N/A");
            phony.setParent(patient);
            DataNode series = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Series);
            series.set(Dicom.SeriesInstanceUID, getNextUid());
            series.setParent(phony);
            image.setParent(series);
        }

        /// <summary>
        /// Generates a 2x2 blank image.
        /// </summary>
        /// <returns>the image</returns>    
        public static DataNode generateBlankImage()
        {
            Infospace infospace = ContextBroker.infospace();
            DataNode image = (DataNode)infospace.createDataSet(Dicom.Image);
            image.setAt(Dicom.SOPClassUID, 0, "1.2.840.10008.5.1.4.1.1.7");
            image.setAt(Dicom.SOPInstanceUID, 0, getNextUid());
            image.setAt(Dicom.BitsAllocated, 0, 8);
            image.setAt(Dicom.BitsStored, 0, 8);
            image.setAt(Dicom.HighBit, 0, 7);
            image.setAt(Dicom.SamplesPerPixel, 0, 1);
            image.setAt(Dicom.Rows, 0, 2);
            image.setAt(Dicom.Columns, 0, 2);
            image.setAt(Dicom.PlanarConfiguration, 0, 0);
            image.setAt(Dicom.PhotometricInterpretation, 0, "MONOCHROME2");
            image.set(Dicom.ImageOrientation, new double[] { 1, 0, 0, 0, 1, 0 });
            image.set(Dicom.ImagePosition, new double[] { 0, 0, 0 });
            image.set(Dicom.pixelSpacing, new double[] { 1, 1 });
            image.set(Dicom.ImageType, new string[] { "DERIVED", "SECONDARY" });
            image.set(Dicom.PixelAspectRatio, new int[] { 1, 1 });
            image.setAt(Dicom.PixelData, 0, getBlankImageBulk());
            return image;
        }

        /// <summary>
        /// Gets a blank image bulk attribute - for dummying out an image
        /// </summary>
        /// <returns>the attribute to set</returns>
        public static BulkStreaming getBlankImageBulk()
        {
            // Pixel data for the 2x2 blank image, one byte per pixel as set in generateBlankImage.
            return new ImageDataStreaming(new BlankImageData(), 2);
        }

        /// <summary>
        /// Generates a DICOM-valid image from actual image data.
        /// </summary>
        /// <param name="imageData">the image data</param>
        /// <returns>the image</returns>                              
        public static DataNode generateImage(ImageData imageData)
        {
            DataNode image = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
            image.setAt(Dicom.SOPClassUID, 0, "1.2.840.10008.5.1.4.1.1.7");
            image.setAt(Dicom.SOPInstanceUID, 0, getNextUid());
            image.setAt(Dicom.BitsAllocated, 0, 8);
            image.setAt(Dicom.BitsStored, 0, 8);
            image.setAt(Dicom.HighBit, 0, 7);
            image.setAt(Dicom.SamplesPerPixel, 0, 3);
            image.setAt(Dicom.Rows, 0, imageData.rows());
            image.setAt(Dicom.Columns, 0, imageData.columns());
            image.set(Dicom.ImageOrientation, new double[] { 1, 0, 0, 0, 1, 0 });
            image.set(Dicom.ImagePosition, new double[] { 0, 0, 0 });
            image.set(Dicom.pixelSpacing, new double[] { 1, 1 });
            image.set(Dicom.ImageType, new string[] { "DERIVED", "SECONDARY" });
            image.setAt(Dicom.PhotometricInterpretation, 0, "RGB");
            image.setAt(Dicom.PlanarConfiguration, 0, 0);
            image.set(Dicom.PixelAspectRatio, new int[] { 1, 1 });
            image.setAt(Dicom.PixelData, 0, new ImageDataStreaming(imageData, 0));
            return image;
        }

        /// <summary>
        /// Determines if an image is a 3D image
        /// </summary>
        /// <param name="image">the image</param>
        /// <returns>the test's result</returns>
        public static bool is3DImage(DataSet image)
        {
            return image.contains(Renderer3D_Render_render3D);
        }

        /// <summary>
        /// Determines if an image is a tissue overlay
        /// </summary>
        /// <param name="image">the image</param>
        /// <returns>the test's result</returns>
        public static bool isTissueOverlay(DataSet image)
        {
            return image.contains(TissueOverlay_overlay);
        }

        /// <summary>
        /// Creates a reference to an image, decoupling it if it is a synthetic image, so that the image is static.
        /// </summary>
        /// <param name="image">the image</param>
        /// <param name="context">the context</param>
        /// <returns>the copy and staging data, or null if there is no image</returns>
        public static ImageCopyResult createStaticImageReference(DataNode image, ImagingContext context)
        {
            if (image == null)
            {
                return null;
            }

            ImageCopyResult copy;
            // Only 3D and tissue overlay images are copied. Other images are referenced as they
            // stand, and the result completes at once because no raster is given.
            if (is3DImage(image) || isTissueOverlay(image))
            {
                copy = copyImage(image, context);
            }
            else
            {
                copy = new ImageCopyResult(context, null, image);
            }

            // A UID is only added when it is missing; an existing one is kept.
            if (!copy.getImage().contains(Dicom.SOPInstanceUID))
            {
                copy.getImage().setAt(Dicom.SOPInstanceUID, 0, getNextUid());
            }

            return copy;
        }

        /// <summary>
        /// Creates a secondary capture image
        /// </summary>
        /// <param name="image">the image</param>
        /// <param name="presentationState">the starting state</param>
        /// <param name="context">the context</param>
        /// <returns>the two in one value</returns>
        public static ImageCopyResult createSecondaryCapture(DataNode image, DataNode presentationState, ImagingContext context)
        {
            DataNode secondaryCapture = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
            secondaryCapture.set(Dicom.SOPInstanceUID, getNextUid());
            // Rows and columns are copied only when the source has them, before the image model is
            // checked.
            if (image.includes(Dicom.Rows))
            {
                secondaryCapture.set((DataAttribute)image.get(Dicom.Rows).copy());
            }

            if (image.includes(Dicom.Columns))
            {
                secondaryCapture.set((DataAttribute)image.get(Dicom.Columns).copy());
            }

            SCImageGenerator.validateImageModel(secondaryCapture);
            copyHierarchy(image, secondaryCapture);
            SecondaryCapture aspect = (SecondaryCapture)context.bind(secondaryCapture, "SecondaryCapture");
            // The result completes when the secondary capture aspect has finished rendering from
            // the source and state.
            return new ImageCopyResult(aspect.setSource(image, presentationState), secondaryCapture);
        }

        /// <summary>
        /// Copies a presentation state, or creates a new copy if null
        /// </summary>
        /// <param name="state">the state to copy</param>
        /// <returns>the data set</returns>
        public static DataNode copyPresentationState(DataNode state)
        {
            DataNode copy;
            if (state == null)
            {
                copy = (DataNode)ContextBroker.infospace().createDataSet(Dicom.PresentationState);
            }
            else
            {
                copy = (DataNode)state.copy();
            }

            // Copies keep the source's UID; only new or UID-less states get one.
            if (!copy.contains(Dicom.SOPInstanceUID))
            {
                copy.setAt(Dicom.SOPInstanceUID, 0, getNextUid());
            }

            return copy;
        }

        /// <summary>
        /// Gets a temporary file path (using the system temp path, typically)
        /// </summary>
        /// <param name="ext">an extension, if any, to place on the file</param>
        /// <returns>the path plus file name if generated</returns>
        public static string getTemporaryFilePath(string ext)
        {
            if (ext != null)
            {
                // Each call makes a new UID, so two calls never give the same name.
                return Connection.getTempPath() + '/' + getNextUid() + '.' + ext;
            }
            else
            {
                return Connection.getTempPath() + '/' + getNextUid();
            }
        }

        /// <summary>
        /// Attempts to remove any files in the cache directory except for those explicitly defined in a list of exclusions.
        /// This is useful for sharing cache directories between components, when no orphan files are desired.
        /// </summary>
        /// <param name="exclusions">the exclusions</param>
        public virtual void cleanupTemporaryFiles(string[] exclusions)
        {
            cleanupTemporaryFiles(wrapper.getProtocol(), exclusions);
        }

        /// <summary>
        /// Determines the best indexer dataset from the renderer's point of view.
        /// </summary>
        /// <param name="renderer">the renderer</param>
        /// <param name="pinName">the pin to query</param>
        /// <returns>the result or null, if no data has been indexed in this pin</returns>
        public static DataSet findIndexerDataSet(DataSet renderer, string pinName)
        {
            DataAttribute output = renderer.get(OutputDataTag);
            // Assumes the renderer has output data; the first output whose indexed pin matches the
            // name wins.
            for (int i = 0; i < output.size(); i++)
            {
                DataSet value = (DataSet)output.getAt(i);
                string name = value.getStringAt(IndexedPinTag, 0);
                if (StringImpl.equals(name, pinName))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a point indexer interface.
        /// </summary>
        /// <param name="context">the context</param>
        /// <param name="dsIndexer">the indexing data set</param>
        /// <returns>the indexer interface</returns>
        public static PointIndexer findPointIndexer(Context context, DataSet dsIndexer)
        {
            return (PointIndexer)dsIndexer.aspects(context).get(PointIndexerAspectTag);
        }

        /// <summary>
        /// Data describing a file being saved.
        /// </summary>
        public class FileSaveData
        {
            /// <summary>
            /// the writer
            /// </summary>
            public DcmWriter writer;

            /// <summary>
            /// the file path
            /// </summary>
            public string filePath;

            /// <summary>
            /// the sop instance
            /// </summary>
            public string sopInstanceUID;

            /// <summary>
            /// the sop class
            /// </summary>
            public string sopClassUID;

            /// <summary>
            /// the data to save
            /// </summary>
            public object data;

            /// <summary>
            /// Shallow copy: the writer and data objects are shared with the original.
            /// </summary>
            public virtual object MemberwiseClone()
            {
                FileSaveData tmp = new FileSaveData();
                tmp.writer = writer;
                tmp.filePath = filePath;
                tmp.sopClassUID = sopClassUID;
                tmp.sopInstanceUID = sopInstanceUID;
                tmp.data = data;
                return tmp;
            }
        }

        /// <summary>
        /// A copy preparation wrapper. Some functionality requires updates to the underlying renderer on the copy, before
        /// committing the image to static. Since this requires observation, this class contained the data required for the
        /// operation to complete, as well as an AsyncResult which is the query type for updating the render later on.
        /// </summary>
        public class ImageCopyResult : AbstractAsyncResult
        {
            /// <summary>
            /// the inner result
            /// </summary>
            private readonly AsyncResult inner;

            /// <summary>
            /// the image
            /// </summary>
            private readonly DataNode image;

            /// <summary>
            /// Initializes the preparation.
            /// </summary>
            /// <param name="context">the context world</param>
            /// <param name="source">the renderer here can be null, but render3D will not be called.</param>
            /// <param name="image">the image</param>
            private static AsyncResult init(ImagingContext context, Raster source, DataNode image)
            {
                ImagingAspect sc = (ImagingAspect)context.bind(image, "SecondaryCapture");
                // No render is scheduled when the aspect is not a secondary capture or no raster
                // is given. The null result makes the constructor complete at once.
                return !(sc is SecondaryCapture) || source == null ? null : ((SecondaryCapture)sc).setSource(source);
            }

            /// <summary>
            /// Constructs a Copy result - checks the aspect first to see if it can do 3D rendering, and schedules it
            /// if possible.
            /// </summary>
            /// <param name="context">the context</param>
            /// <param name="source">the source 3D image</param>
            /// <param name="image">the image</param>
            public ImageCopyResult(ImagingContext context, Raster source, DataNode image) : this(init(context, source, image), image)
            {
            }

            /// <summary>
            /// Constructs a result with the specified result
            /// </summary>
            /// <param name="inner">the inner result</param>
            /// <param name="image">the image, which will be complete'd when the inner is</param>
            public ImageCopyResult(AsyncResult inner, DataNode image)
            {
                this.image = image;
                this.inner = inner;
                // A null inner result means there is nothing to wait for, so this result completes
                // now; otherwise it completes when the inner one does.
                if (inner == null)
                {
                    complete();
                }
                else
                {
                    inner.notify(new CompletionListener(this));
                }
            }

            /// <summary>
            /// Gets the image to augument
            /// </summary>
            /// <returns>the image</returns>
            public virtual DataNode getImage()
            {
                return image;
            }

            public override object state()
            {
                return image;
            }

            public override object identity()
            {
                return image;
            }

            public override object MemberwiseClone()
            {
                return base.MemberwiseClone();
            }

            /// <summary>
            /// Completes the owning result when the inner result completes.
            /// </summary>
            private class CompletionListener : AsyncResult.Listener
            {
                private ImageCopyResult owner;

                public CompletionListener(ImageCopyResult owner)
                {
                    this.owner = owner;
                }

                public virtual void completed(AsyncResult ar)
                {
                    owner.complete();
                }
            }
        }

        /// <summary>
        /// A collection of asynchronous results, and a lock.
        /// </summary>
        public class AsyncResults : AsyncResult
        {
            /// <summary>
            /// The context.
            /// </summary>
            public readonly ImagingContext context;

            /// <summary>
            /// the collection
            /// </summary>
            private ArrayList collection;

            /// <summary>
            /// If multiple waits are requested (and successfull) this is to avoid creating another inner that is subsequently ignored.
            /// </summary>
            private AsyncResult inner;

            /// <summary>
            /// Shorthand
            /// </summary>
            private static readonly AsyncResult[] EMPTY = new AsyncResult[] { };

            /// <summary>
            /// This is also a failsafe against rogue AsyncResults upstream of the current context. Usually it shouldn't
            /// take more than 20 seconds an image.
            /// </summary>
            private int failsafe = -1;

            /// <summary>
            /// constant
            /// </summary>
            private const int TIMEOUT = 20000;

            /// <summary>
            /// Returns - and optionally creates, the inner asynchronous result for chaining
            /// </summary>
            /// <returns>the chained result</returns>
            [MethodImpl(MethodImplOptions.Synchronized)]
            private AsyncResult all()
            {
                if (inner == null)
                {
                    // The wait limit grows with the number of results gathered, 20 seconds each.
                    // Zero results give a limit of 0.
                    failsafe = TIMEOUT * collection.size();
                    // Built once and reused, so repeated waits and queries all watch the same
                    // combined result rather than each making a new one.
                    inner = AbstractAsyncResult.wrap(this, (AsyncResult[])collection.toArray(EMPTY));
                    // After the combined result is built the list is dropped, so any later call to
                    // add throws. Every result must be added before the first complete, state,
                    // isCompleted or notify call.
                    collection = null;
                }

                return inner;
            }

            /// <summary>
            /// Initializes the class.
            /// </summary>
            /// <param name="context">the context</param>      
            public AsyncResults(ImagingContext context) : this(context, null)
            {
            }

            /// <summary>
            /// Constructs the collection with specified results
            /// </summary>
            /// <param name="context">the context</param>
            /// <param name="results">the results</param>      
            public AsyncResults(ImagingContext context, AsyncResult[] results)
            {
                collection = new ArrayList();
                this.context = context;
                if (results != null)
                {
                    collection.addAll(Arrays.asList(results));
                }
            }

            /// <summary>
            /// Adds a result
            ///</summary>
            /// <param name="result">the result</param>
            /// <returns>parameter result</returns>            
            public virtual AsyncResult add(AsyncResult result)
            {
                collection.add(result);
                return result;
            }

            /// <summary>
            /// Adds several results
            /// </summary>
            /// <param name="results">the results</param>
            public virtual void add(AsyncResult[] results)
            {
                collection.addAll(Arrays.asList(results));
            }

            public virtual bool complete()
            {
                AsyncResults tmp = this;
                Postable postmaster = (Postable)context.get("#Postmaster");
                // Waits on the combined result for at most failsafe milliseconds. all() sets
                // failsafe from the count of results when it first builds that combined result, so
                // it must run before failsafe is read here; 4 results give 4 × 20000 = 80000 ms.
                // If all() had not run yet, -1 would be passed.
                postmaster.wait(tmp.all(), failsafe, false);
                return tmp.all().isCompleted();
            }

            public virtual AsyncResult[] getResults()
            {
                // state() is cast to a List here, so this depends on the combined result exposing
                // its gathered results as a list.
                return (AsyncResult[])((List)state()).toArray(EMPTY);
            }

            public virtual object state()
            {
                AsyncResults tmp = this;
                return tmp.all().state();
            }

            public virtual object identity()
            {
                return this;
            }

            public virtual bool isCompleted()
            {
                AsyncResults tmp = this;
                return tmp.all().isCompleted();
            }

            public virtual void notify(AsyncResult.Listener listener)
            {
                AsyncResults tmp = this;
                tmp.all().notify(listener);
            }
        }

        /// <summary>
        /// A blank image does not require any data. It purely creates a 2x2 blank image that can be stretched. It may be
        /// used as a replacement image in DICOM for missing images and conforms to DICOM standard.
        /// </summary>
        private class BlankImageData : ImageData
        {
            /// <summary>
            /// Both constants are unused; rows and columns return 2 directly.
            /// </summary>
            private const int cols = 2;

            private const int rowCount = 2;

            public BlankImageData()
            {
            }

            public override int rows()
            {
                // Always 2x2 with every value 0, which is black under MONOCHROME2.
                return 2;
            }

            public override int columns()
            {
                return 2;
            }

            public override int pixel(int column, int row)
            {
                return 0;
            }

            public override sbyte r(int column, int row)
            {
                return 0;
            }

            public override sbyte g(int column, int row)
            {
                return 0;
            }

            public override sbyte b(int column, int row)
            {
                return 0;
            }
        }
    }
}

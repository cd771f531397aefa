using lornevia.data.model;
using lornevia.util;
using lornevia.data;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.imaging.protocol;
using com.ms.vjsharp.lang;

namespace lornevia.imaging.hardcopy
{
    public partial class DataUtilities
    {
        /// <summary>
        /// Writes an image, its pixel data and its hierarchy to a DICOM file.
        /// </summary>
        /// <param name="factory">the context the image is shown in</param>
        /// <param name="path">the file</param>
        /// <param name="image">the image</param>
        /// <returns>the saved file data</returns>
        private FileSaveData cacheImage(ImagingContext factory, string path, DataNode image)
        {
            FileSaveData data = new FileSaveData();
            data.filePath = path;
            data.sopClassUID = image.getStringAt(Dicom.SOPClassUID, 0, "1.2.840.10008.5.1.4.1.1.7");
            data.sopInstanceUID = image.getStringAt(Dicom.SOPInstanceUID, 0, null);
            data.data = factory;
            data.writer = new DcmWriter(path);
            data.writer.beginUpdate();
            data.writer.beginDataset(data.sopClassUID);
            writeDataSet(data.writer, image);
            for (DataNode parent = image.getParent(); parent != null; parent = parent.getParent())
            {
                writeDataSet(data.writer, parent);
            }
            data.writer.endDataset();
            data.writer.endUpdate();
            return data;
        }

        /// <summary>
        /// Caches every image of a data view, and its presentation state, to files named in the
        /// bundle's data references; the view's description lists the image and state pairs, so
        /// the printed protocol finds them in the bundle again. Each file is written once its
        /// image is static.
        /// </summary>
        /// <param name="bundle">the bundle description</param>
        /// <param name="dv">the data view</param>
        /// <param name="proxy">the data view description</param>
        /// <returns>one result per image, complete once its files are written</returns>
        private AsyncResult[] cacheDataView(DataSet bundle, DataView dv, DataSet proxy)
        {
            ImagingContext context = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            int n = dv.length(0);
            AsyncResult[] results = new AsyncResult[n];
            string[] pairs = new string[2 * n];
            for (int i = 0; i < n; i++)
            {
                DataPoint point = new DataPoint(i);
                // An image the viewer has not shown is bound as an image first: bound under the
                // static reference's "SecondaryCapture" hint, its pixels would be a capture with no source.
                context.bind(dv.image(point));
                ImageCopyResult copy = createStaticImageReference(dv.image(point), context);
                DataNode state = copyPresentationState(dv.presentation(point));
                pairs[2 * i] = copy.getImage().getStringAt(Dicom.SOPInstanceUID, 0);
                pairs[2 * i + 1] = state.getStringAt(Dicom.SOPInstanceUID, 0);
                results[i] = new CacheTask(this, context, bundle, copy, state);
            }
            ConfigHelper.setProperty(proxy, PropertyValueTag, PrintDataView.Model.Property.STATE_IMAGE_PAIR, pairs);
            return results;
        }

        /// <summary>
        /// Adds a data reference (instance, class, file) to a bundle description.
        /// </summary>
        private static void addDataReference(DataSet bundle, FileSaveData data)
        {
            DataSet reference = infospace.createDataSet(DataBundle.Model.DataReference.Name);
            reference.setAt(DataBundle.Model.DataReference.referencedSopInstanceUid, 0, data.sopInstanceUID);
            reference.setAt(DataBundle.Model.DataReference.referencedSopClassUid, 0, data.sopClassUID);
            reference.setAt(DataBundle.Model.DataReference.referencedFileId, 0, data.filePath);
            bundle.add(DataBundle.Model.dataReferenceSequence, reference);
        }

        /// <summary>
        /// Gives a detached image copies of the patient, study and series above another image,
        /// so the image can be written and read as a whole instance.
        /// </summary>
        /// <param name="source">the image whose hierarchy is copied</param>
        /// <param name="dest">the image to hang under the copies</param>
        public static void copyHierarchy(DataNode source, DataNode dest)
        {
            DataNode child = dest;
            for (DataNode parent = source.getParent(); parent != null && !StringImpl.equals(parent.name(), Dicom.Root); parent = parent.getParent())
            {
                DataNode copy = new DataNode(parent.definition());
                for (int i = 0; i < parent.size(); i++)
                {
                    copy.set((DataAttribute)parent.getAt(i).copy());
                }
                child.setParent(copy);
                child = copy;
            }
        }

        /// <summary>
        /// Clears the data held by the clusters and bundles of an instantiated protocol.
        /// </summary>
        /// <param name="engine">the engine the protocol was instantiated in</param>
        public static void releaseData(PresentationEngine engine)
        {
            DataAttribute desc = engine.getModel().get(PresentationEngine.Model.description);
            for (int i = 0; desc != null && i < desc.size(); i++)
            {
                DataSet component = (DataSet)desc.getAt(i);
                object control = engine.getComponentControl(component.getStringAt(PresentationEngine.Model.Component.name, 0, ""));
                if (control is Clearable)
                {
                    ((Clearable)control).clear();
                }
            }
        }

        /// <summary>
        /// Removes the files in a protocol's cache directory, except those named (by path or by
        /// file name) in the exclusions.
        /// </summary>
        /// <param name="protocol">the protocol naming the cache directory</param>
        /// <param name="exclusions">files to keep</param>
        public static void cleanupTemporaryFiles(DataSet protocol, string[] exclusions)
        {
            string dir = new DataUtilities(protocol).getCacheDir();
            if (dir == null || !System.IO.Directory.Exists(dir))
            {
                return;
            }
            java.util.Set keep = new java.util.HashSet();
            for (int i = 0; exclusions != null && i < exclusions.Length; i++)
            {
                keep.add(System.IO.Path.GetFullPath(exclusions[i]));
            }
            foreach (string file in System.IO.Directory.GetFiles(dir))
            {
                if (!keep.contains(System.IO.Path.GetFullPath(file)))
                {
                    new java.io.File(file).delete();
                }
            }
        }

        /// <summary>
        /// Lets the annotation of an actor model scale its font to the cell it is printed in.
        /// </summary>
        /// <param name="model">the actor model</param>
        public static void enableAnnotationAutoScaling(DataSet model)
        {
            ConfigHelper.setProperty(model, Config._int, PrintJobModel.Property.FONT_SCALE_TO_CELL, new int[] { 1 });
        }

        /// <summary>
        /// Writes the files of one image of a cached data view once the image is static, and
        /// records them in the bundle.
        /// </summary>
        private class CacheTask : AbstractAsyncResult, AsyncResult.Listener
        {
            private readonly DataUtilities owner;
            private readonly ImagingContext context;
            private readonly DataSet bundle;
            private readonly ImageCopyResult copy;
            private readonly DataNode presentation;
            private object failure;

            public CacheTask(DataUtilities owner, ImagingContext context, DataSet bundle, ImageCopyResult copy, DataNode state)
            {
                this.owner = owner;
                this.context = context;
                this.bundle = bundle;
                this.copy = copy;
                this.presentation = state;
                copy.notify(this);
            }

            public virtual void completed(AsyncResult result)
            {
                try
                {
                    DataNode image = copy.getImage();
                    addDataReference(bundle, owner.cacheImage(context, image));
                    addDataReference(bundle, owner.cachePresentation(stateSeries(image), presentation));
                }
                catch (System.Exception e)
                {
                    failure = ThrowableWrapper.wrapThrowable(e);
                    logger.error(failure);
                }
                complete();
            }

            public override object state()
            {
                return failure;
            }

            public override object identity()
            {
                return copy.getImage();
            }
        }
    }
}

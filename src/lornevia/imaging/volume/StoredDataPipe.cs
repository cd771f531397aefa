/*
 * Wraps one classifier set to the maximum opacity average colour operation, with a delta priority
 * that depends on whether the pipe is agile. mclvol and output both return this same classifier,
 * vol always returns null, and dispose releases the classifier only on its first call.
 */
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.imaging;

namespace lornevia.imaging.volume
{
    public class StoredDataPipe : DataPipe
    {
        private Multiclassifier classifier;
        bool agile;
        bool disposed;

        public StoredDataPipe(ImagingConnection connection, bool agile)
        {
            disposed = false;
            this.agile = agile;
            classifier = Multiclassifier.newInstance(connection);
            classifier.setOperation(Multiclassifier.OperationPolicy.MaximumOpacityAverageColour);
            if (agile)
            {
                classifier.setDeltaPriority(1);
            }
            else
            {
                classifier.setDeltaPriority(-2);
            }
        }

        public virtual void dispose()
        {
            // The flag makes dispose run once. After it, classifier is null, so mclvol and output
            // return null.
            if (!disposed)
            {
                disposed = true;
                classifier.addInput(null);
                classifier.removeAll();
                classifier = null;
            }
        }

        public virtual bool isAgile()
        {
            bool status = agile;

            return status;
        }

        public override lornevia.toolkit.imaging.Volume vol()
        {
            return null;
        }

        public override Multiclassifier mclvol()
        {
            Multiclassifier volume = classifier;

            return volume;
        }

        public override Topology.VolumeExporter output()
        {
            Topology.VolumeExporter returnvalue = classifier;

            return returnvalue;
        }

    }
}

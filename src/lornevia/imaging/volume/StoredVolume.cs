/*
 * Drives volume rendering of a StoredSeries through two classifier pipes. createDataPipes builds
 * an agile pipe and a quality pipe, setDataPipeAttributes publishes their classifiers under keys 4
 * and 5, and connectDataPipes feeds each classifier from the series' matching persistent volume or
 * clears its input. A series must be assigned through assignSeries before any input can be
 * attached.
 */
using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.imaging;

namespace lornevia.imaging.volume
{
    public class StoredVolume : Volume
    {
        private StoredSeries storedSeries;
        private StoredDataPipe qualityPipe;
        private StoredDataPipe agilityPipe;

        public override Series series()
        {
            return this.storedSeries;
        }

        public override DataPipe quality()
        {
            return qualityPipe;
        }

        public override DataPipe agility()
        {
            return agilityPipe;
        }

        public StoredVolume(DataSet host, VolumeContext factory)
            : base(host, factory)
        {
            storedSeries = null;
            baseInit(host, factory);
        }

        public override void initializeDispatcher()
        {
            base.initializeDispatcher();
        }

        public override void updateClassifications()
        {
        }

        public override void createDataPipes()
        {
            // The boolean sets the pipe's delta priority: 1 for the agility pipe and -2 for the
            // quality pipe.
            agilityPipe = new StoredDataPipe(connection(), true);
            qualityPipe = new StoredDataPipe(connection(), false);
        }

        public override void setDataPipeAttributes()
        {
            // Key 4 holds the quality classifier and key 5 the agility classifier.
            // removeDataPipeAttributes drops them in reverse order.
            host().beginUpdate();
            try
            {
                set(4, qualityPipe.mclvol());
                set(5, agilityPipe.mclvol());
            }
            finally
            {
                host().endUpdate();
            }
        }

        public override void removeDataPipeAttributes()
        {
            remove(5);
            remove(4);
        }

        public override void disposeDataPipes()
        {
            // Each pipe is disposed and then cleared, so a second call does nothing.
            if (agilityPipe != null)
            {
                agilityPipe.dispose();
                agilityPipe = null;
            }

            if (qualityPipe != null)
            {
                qualityPipe.dispose();
                qualityPipe = null;
            }
        }

        public override Series findSeries()
        {
            Series object0 = (Series)factory().bind(host(), "volume:Series");
            Series hOST = object0;

            return hOST;
        }

        public override void setSeriesForClippings(Series series)
        {
        }

        public override void assignSeries(Series series)
        {
            // The cast throws InvalidCastException for any series that is not a StoredSeries.
            assignSeries((StoredSeries)series);
        }

        private void assignSeries(StoredSeries series)
        {
            storedSeries = series;
        }

        public override void connectDataPipes(bool connect)
        {
            // The agility pipe connects only while the volume is interactive, but the quality pipe
            // follows connect alone.
            connectDataPipe(agilityPipe, connect && isInteractive());
            connectDataPipe(qualityPipe, connect);
        }

        public override void connectDataPipe(DataPipe pipe, bool connect)
        {
            connectDataPipe((StoredDataPipe)pipe, connect);
        }

        private void connectDataPipe(StoredDataPipe pipe, bool connect)
        {
            // A null pipe, as before createDataPipes or after disposeDataPipes, is skipped.
            if (pipe == null)
            {
            }
            else
            {
                // An input is attached only when rendering a volume, connecting, and holding a
                // series. Every other case sets a null input.
                if (isVolumeRender() && connect && storedSeries != null)
                {
                    // Pipes are told apart by reference: the agility pipe reads the agile volume,
                    // and any other pipe reads the standard one.
                    if (pipe == agilityPipe)
                    {
                        pipe.mclvol().addInput(storedSeries.persvolAgile());
                    }
                    else
                    {
                        pipe.mclvol().addInput(storedSeries.persvol());
                    }
                }
                else
                {
                    pipe.mclvol().addInput(null);
                }
            }
        }

        public override void saveVolumeData(String filename)
        {
            // NoOp
        }
    }

}

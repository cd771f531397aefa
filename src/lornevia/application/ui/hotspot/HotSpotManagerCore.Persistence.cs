/*
 * Builds the hot spot manager's core with five ports and keeps the hot spots of the current
 * series. Spots are loaded into and saved from the hot spot model's data set, through a connected
 * persistence when one supports the operation, else as an XML file named by the series instance
 * UID. The constructor derives both the persistence identifier and the absolute save folder from
 * one preference. It creates the folder while the initialization flag is unset, and only after
 * every sink object exists does it register them on the models, the ports and SUV updates.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.hotspot
{
    public partial class HotSpotManagerCore
    {
        /// <summary>
        /// Preference naming the folder of saved hot spots, relative to the application folder;
        /// its parts, split on "/", are also the identifier given to a persistence.
        /// </summary>
        public const string SAVE_PATH_PREFERENCE = "HotSpotsPath";
        public const string SAVE_PATH_DEFAULT = "data/hotspots";

        /// <summary>
        /// One model, data views on named pins, one hot spot value, one interactor and the
        /// persistences that keep the spots.
        /// </summary>
        private static readonly Port.Definition[] PORTS = new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(DATA, false, Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
            new Port.Definition(HOTSPOTVALUE, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.application.imaging.utilities.HotSpotValue)) }),
            new Port.Definition(INTERACTOR, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.imaging.viewer.Interactor)) }),
            new Port.Definition(PERSISTENCE, false, Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(Persistence)) }) };

        public HotSpotManagerCore(HotSpotManagerUI ui) : base(ui, PORTS)
        {
            logger = Log.getLogger(this);
            modelPortSink = new ModelPortSink(this);
            model = new DataDomainSentry(new ModelQualifier(this));
            modelSink = new ModelSink(this);
            hotspotModel = new DataDomainSentry(new HotSpotModelQualifier(this));
            hotspotModelSink = new HotSpotModelSink(this);
            dataPortSink = new DataPortSink(this);
            hotSpotValuePortSink = new HotSpotValuePortSink(this);
            hotSpotValueModel = new DataDomainSentry(new HotSpotValueModelQualifier(this));
            hotSpotValueModelSink = new HotSpotValueModelSink(this);
            interactorPortSink = new InteractorPortSink(this);
            interactorModelSink = new InteractorModelSink(this);
            persistencePortSink = new PersistencePortSink(this);
            suvChangeSink = new SuvChangeSink(this);

            hotspots = new java.util.ArrayList();
            participants = new java.util.ArrayList();
            currentHotSpot = "";
            accelerators = new int[0];
            uiVisible = false;
            requestedHSV = false;

            // The preference is looked up under HotSpotManagerCore itself, not the runtime type.
            java.lang.Class klass = java.lang.Class.FromType(typeof(HotSpotManagerCore));
            string path = Preference.getString(klass, SAVE_PATH_PREFERENCE, SAVE_PATH_DEFAULT);
            // StringTokenizer drops empty parts, so "data/hotspots" and "/data//hotspots/" both
            // give the identifier ["data", "hotspots"].
            java.util.StringTokenizer tokens = new java.util.StringTokenizer(path, "/");
            identifier = new string[tokens.countTokens()];
            for (int index = 0; index < identifier.Length; index++)
            {
                identifier[index] = tokens.nextToken();
            }
            // Only savePath is made absolute; identifier keeps the relative parts.
            savePath = Locator.getAbsolutePath(path);
            if (!saveDirInitialized)
            {
                // mkdirs also creates missing parent folders, and setting the flag afterwards
                // skips this call in later constructions that see it set.
                new java.io.File(savePath).mkdirs();
                saveDirInitialized = true;
            }

            // Listeners are added last, so no sink can fire before every field above is set.
            model.addListener(modelSink);
            hotspotModel.addListener(hotspotModelSink);
            hotSpotValueModel.addListener(hotSpotValueModelSink);
            port(MODEL).addListener(modelPortSink);
            port(DATA).addListener(dataPortSink);
            port(HOTSPOTVALUE).addListener(hotSpotValuePortSink);
            port(INTERACTOR).addListener(interactorPortSink);
            port(PERSISTENCE).addListener(persistencePortSink);
            lornevia.application.imaging.utilities.SuvUtils.addListenerForSuvUpdates(suvChangeSink);
        }

        /// <summary>
        /// Puts the spots saved for the current series into the hot spot's model: from the first
        /// persistence that loads, else from the series' file under the save folder.
        /// </summary>
        private void loadHotSpots()
        {
            DataSet saved = null;
            // A connected persistence that supports loading takes precedence; the file is then not
            // read, even if load returns null.
            Persistence persistence = getPersistence(false);
            if (persistence != null)
            {
                logger.info("Loading hot spots of [" + seriesInstanceUID + "] from persistence.");
                saved = persistence.load(identifier, seriesInstanceUID);
            }
            else
            {
                java.io.File file = new java.io.File(getSaveFile());
                if (file.isFile())
                {
                    java.io.Reader reader = new java.io.FileReader(file);
                    try
                    {
                        // A read failure is logged and leaves saved null, which ends the load
                        // without changing the model; the reader is closed either way.
                        saved = (DataSet) DataReader.read(reader, ContextBroker.infospace());
                    }
                    catch (Exception e)
                    {
                        logger.error("Could not read the hot spots of [" + file.getPath() + "] (" + e + ").");
                    }
                    finally
                    {
                        reader.close();
                    }
                }
            }
            // When nothing was loaded, or the loaded set lacks sequence 1695093045, the model is
            // left unchanged.
            if (saved == null || !saved.contains(1695093045))
            {
                return;
            }
            SequenceAttribute spots = (SequenceAttribute) saved.get(1695093045);
            DataSet dataSet = this.hotspotModel.getDataSet();
            for (int i = 0; i < spots.size(); i++)
            {
                // Each saved spot is copied and appended to the model's current data set, and
                // entries already there are kept.
                dataSet.add(1695093045, new DataSet(spots.get(i)));
            }
            logger.info("Loaded " + spots.size() + " hot spots of [" + seriesInstanceUID + "].");
        }

        /// <summary>
        /// Keeps the spots of the current series: through the first persistence that saves, else
        /// in the series' file under the save folder.
        /// </summary>
        public virtual void saveHotSpots()
        {
            // Until isReady holds, nothing is written and only a warning is logged.
            if (!isReady())
            {
                logger.warning("saveHotSpots called when not ready.");
                return;
            }
            // A fresh data set holding copies of the spots is saved, so when the model has no
            // sequence 1695093045, an empty set replaces what was kept for the series.
            DataSet saved = ContextBroker.infospace().createDataSet("hotspot:HotSpot");
            DataSet dataSet = this.hotspotModel.getDataSet();
            if (dataSet.contains(1695093045))
            {
                SequenceAttribute spots = (SequenceAttribute) dataSet.get(1695093045);
                for (int i = 0; i < spots.size(); i++)
                {
                    saved.add(1695093045, new DataSet(spots.get(i)));
                }
            }
            Persistence persistence = getPersistence(true);
            if (persistence != null)
            {
                logger.info("Saving hot spots of [" + seriesInstanceUID + "] to persistence.");
                if (!persistence.save(identifier, seriesInstanceUID, saved))
                {
                    // A persistence that reports failure raises AppIOException, and no fallback to
                    // the file follows.
                    throw new lornevia.application.core.exceptions.AppIOException("Hot spots of " + seriesInstanceUID + " not saved.");
                }
                return;
            }
            try
            {
                System.IO.File.WriteAllText(getSaveFile(), saved.toXmlString());
            }
            catch (Exception e)
            {
                // File errors are logged with the path and rethrown as AppIOException carrying
                // only the message.
                logger.error("Could not save the hot spots to [" + getSaveFile() + "] (" + e + ").");
                throw new lornevia.application.core.exceptions.AppIOException(e.Message);
            }
        }

        private string getSaveFile()
        {
            // Example: for savePath S and UID 1.2.3, the file is S, the platform separator, then
            // 1.2.3.xml, the same name loadHotSpots reads.
            return savePath + java.io.File.separator + seriesInstanceUID + ".xml";
        }

        /// <summary>The first persistence connected that supports saving (or loading).</summary>
        private Persistence getPersistence(bool save)
        {
            Port p = this.port(PERSISTENCE);
            for (int i = 0; i < p.count(); i++)
            {
                // Pins are tried in order, and unwired pins or pins lacking the requested support
                // are skipped; a null result makes callers fall back to the file.
                Persistence persistence = (Persistence) p.pin(i).wire();
                if (persistence != null && (save ? persistence.isSaveSupported() : persistence.isLoadSupported()))
                {
                    return persistence;
                }
            }
            return null;
        }
    }
}

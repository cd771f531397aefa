namespace lornevia.application.ui.p10browser
{
    using java.lang;
    using lornevia.application.core.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.util;

    public abstract partial class P10Browser
    {
        /// <summary>The application's data context, when the application binds one.</summary>
        private lornevia.application.data.DataContext getDataContext()
        {
            lornevia.application.data.DataContext dataContext = null;
            if (ContextBroker.isBound("@Application.DataBackbone"))
            {
                object o = ContextBroker.bindToObject("@Application.DataBackbone");
                dataContext = o as lornevia.application.data.DataContext;
            }
            return dataContext;
        }

        /// <summary>
        /// Reads the part 10 files named in the model's sources into the browser's cluster (each
        /// node counted as it comes; invalid ones left out) and shows them for selection.
        /// </summary>
        public virtual void UpdateSources()
        {
            DataSet model = this.getModel();
            string[] files = model.contains(Model.sources) ? (string[]) model.get(Model.sources).toArray() : EMPTY_STRING_ARRAY;
            this.setWait(true);
            try
            {
                model.setAt(Model.status, 0, Model.STATUS_LOADING);
                model.setAt(Model.selectedCount, 0, files.Length);
                model.setAt(Model.loadedCount, 0, 0);
                this.browserCluster = new DataCluster();
                bool skipEmptyPatient = Preference.getBoolean(klass, "skipEmptyPatient", true);
                this.browserCluster.setValidator(new P10BrowserValidator(this, new BrowserValidator(this, skipEmptyPatient)));
                this.navigator = new DcmNavigator(this.browserCluster, this.errorHandler, files);
                this.navigator.read();
                this.setNavigator(this.navigator);
                model.setAt(Model.status, 0, Model.STATUS_LOADED);
            }
            catch (global::System.Exception e)
            {
                Log.getLogger(this).error("Browsing of the part 10 files failed (" + e.Message + ").");
                model.setAt(Model.status, 0, Model.STATUS_READY);
                model.setAt(Model.error, 0, Model.ERROR_SOURCES);
            }
            finally
            {
                this.setWait(false);
            }
        }

        /// <summary>
        /// Loads the selected entries: into the application's data context with output mode
        /// "none", else onto the output port under a new name. Without append, what was loaded
        /// before goes first.
        /// </summary>
        public virtual void loadImages(java.util.List selection, bool append)
        {
            DataSet model = this.getModel();
            DataSourceNavigator[] navigators = new DataSourceNavigator[selection.size()];
            for (int i = 0; i < navigators.Length; i++)
            {
                navigators[i] = (DataSourceNavigator) ((ActiveNavigator) selection.get(i)).MemberwiseClone();
            }
            model.setAt(Model.loadComplete, 0, 0);
            this.setWait(true);
            try
            {
                if (this.getOutputMode().Equals(Model.OUTPUT_NONE))
                {
                    lornevia.application.data.DataContext dataContext = this.getDataContext();
                    if (!append)
                    {
                        dataContext.clearData();
                    }
                    dataContext.loadData(navigators);
                }
                else
                {
                    if (!append)
                    {
                        this.outputPortKey.clear();
                    }
                    string name = global::System.Convert.ToString(this.id);
                    this.id++;
                    this.outputPortKey.connect(name, navigators);
                }
            }
            catch (global::System.Exception e)
            {
                Log.getLogger(this).error("Loading of the selected images failed (" + e.Message + ").");
                model.setAt(Model.error, 0, Model.ERROR_LOADING);
            }
            finally
            {
                this.setWait(false);
            }
            model.setAt(Model.loadComplete, 0, 1);
        }
    }
}

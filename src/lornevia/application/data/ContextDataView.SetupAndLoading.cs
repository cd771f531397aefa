using System;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.application.data.comparators;


namespace lornevia.application.data
{
	/// <summary>
	/// The view's construction, its scope and comparator set-up from the model, and the loading of
	/// one chunk of the waiting images.
	/// </summary>
	public partial class ContextDataView
	{
		static ContextDataView()
		{
			defaultComparator = new ComparatorDefault();
		}
		
		/// <summary>
		/// Views the data context's source through a chain of scopes, loading its images in
		/// chunks. Defaults not set in the model come from the preferences of this class.
		/// </summary>
		public ContextDataView() : base(defaultComparator)
		{
			portal = new PortalImpl(this, new Port.Definition[]{
				new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
				new Port.Definition(DATASOURCE, true, Port.Definition.Unlimited, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSource))}),
				new Port.Definition(DATASCOPE, true, Port.Definition.Unlimited, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataScope))}),
				new Port.Definition(VALIDATOR, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(Validator))}),
				new Port.Definition(ADVANCER, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(Advancer))})});
			modelPortSink = new ModelPortListener(this);
			dataSourcePortSink = new DataSourcePortListener(this);
			dataScopePortSink = new DataScopePortListener(this);
			validatorPortSink = new ValidatorPortListener(this);
			advancerPortSink = new AdvancerPortListener(this);
			model = new DataDomainSentry(new PassAllQualifier(this));
			modelSink = new ModelListener(this);
			localDataSourceSink = new LocalDataSourceListener(this);
			scopeListener = new ScopeListener(this);
			contextListener = new ContextListener(this);
			
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("ContextDataView instantiation started.");
			
			java.lang.Class klass = java.lang.Class.FromType(GetType());
			defaultChunkPolicy = lornevia.util.Preference.getString(klass, "ChunkPolicy", DEFAULT_CHUNK_POLICY);
			defaultChunkSizeInitial = lornevia.util.Preference.getInt(klass, "ChunkSizeInitial", DEFAULT_CHUNK_SIZE);
			defaultChunkSize = lornevia.util.Preference.getInt(klass, "ChunkSize", DEFAULT_CHUNK_SIZE);
			defaultDelayInitial = lornevia.util.Preference.getInt(klass, "DelayInitial", DEFAULT_DELAY);
			defaultDelay = lornevia.util.Preference.getInt(klass, "Delay", DEFAULT_DELAY);
			defaultLoadThreshold = lornevia.util.Preference.getInt(klass, "LoadThreshold", DEFAULT_LOAD_THRESHOLD);
			
			dataContext = (DataContext) ContextBroker.bindToObject("@Application.DataBackbone");
			postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
			
			// The scope chain starts at the data context; the first wired data source moves its
			// root to the local data source.
			localDataSource = new DataViewlet();
			scopeChain = new DataScopeChain(dataContext.getSource());
			waitingImages = new java.util.ArrayList();
			viewers = new java.util.HashMap();
			stateCache = new java.util.HashMap();
			lastEnabled = false;
			lastDataSourcesOnly = false;
			lastChunkSize = 0;
			posted = false;
			
			scopeChain.getScope().addListener(scopeListener);
			dataContext.getSource().addListener(contextListener);
			model.addListener(modelSink);
			portal.port(MODEL).addListener(modelPortSink);
			portal.port(DATASOURCE).addListener(dataSourcePortSink);
			portal.port(DATASCOPE).addListener(dataScopePortSink);
			portal.port(VALIDATOR).addListener(validatorPortSink);
			portal.port(ADVANCER).addListener(advancerPortSink);
			
			logger.info("ContextDataView instantiation completed.");
		}
		
		/// <summary>
		/// The head scope of the chain selects the images by the model's filter, given to it in a
		/// model of its own, and by the matcher of the class the model names (config:class).
		/// </summary>
		private void setScope()
		{
			DataScope scope = scopeChain.getScope();
			string filter = (getModel() == null) ? null : getModel().getStringAt(DataScope.Model.filter, 0, null);
			DataSet scopeModel = null;
			if (filter != null)
			{
				scopeModel = ContextBroker.infospace().createDataSet(Config.Element);
				scopeModel.setAt(DataScope.Model.filter, 0, filter);
			}
			scope.setModel(scopeModel);
			scope.port(DataScope.MATCHER).clear();
			string klass = (getModel() == null) ? null : getModel().getStringAt(Config.klass, 0, null);
			if (klass != null && klass.Length > 0)
			{
				try
				{
					object matcher = java.lang.Class.forName(klass).newInstance();
					if (matcher is DataScope.Matcher)
					{
						scope.port(DataScope.MATCHER).connect(matcher);
					}
				}
				catch (java.lang.Exception e)
				{
					logger.error("Matcher [" + klass + "] could not be made: " + e);
				}
			}
		}
		
		/// <summary>
		/// Sorts by the comparator class the model names, or by slice position, instance and frame
		/// number when it names none or names one that cannot be made.
		/// </summary>
		private void setComparator()
		{
			java.util.Comparator comparator = defaultComparator;
			string klass = (getModel() == null) ? null : getModel().getStringAt(DataDictionary.Attributes.comparatorClass, 0, null);
			if (klass != null && klass.Length > 0)
			{
				try
				{
					comparator = (java.util.Comparator) java.lang.Class.forName(klass).newInstance();
				}
				catch (java.lang.Exception e)
				{
					logger.error("Comparator [" + klass + "] could not be made: " + e);
				}
			}
			setComparator(comparator);
		}
		
		/// <summary>
		/// Loads the given images, or all waiting images when the list is null, into this view with
		/// their presentations. Images not waiting are skipped. When none are left the load ends;
		/// otherwise, with no advancer, the next chunk is scheduled.
		/// </summary>
		private void advanceInternal(bool fromExternal, java.util.List images)
		{
			if (!loading())
			{
				logger.debug("ContextDataView advance() called when not loading...ignoring.");
				return ;
			}
			if (fromExternal)
			{
				unschedule();
			}
			bool initial = getProgress() == 0;
			java.util.List chunk = new java.util.ArrayList();
			java.util.List presentations = new java.util.ArrayList();
			for (java.util.Iterator iterator = new java.util.ArrayList((images == null) ? waitingImages : images).iterator(); iterator.hasNext(); )
			{
				DataNode image = (DataNode) iterator.next();
				if (waitingImages.remove(image))
				{
					chunk.add(image);
					presentations.add(getPresentation(image));
				}
			}
			if (chunk.size() > 0)
			{
				beginUpdate();
				this.put(chunk, presentations);
				endUpdate();
			}
			getModel().setAt(DataDictionary.Attributes.loadProgress, 0, getProgress() + chunk.size());
			if (waitingImages.size() == 0)
			{
				end();
			}
			else if (advancer == null)
			{
				schedule(initial);
			}
		}
		
		/// <summary>
		/// Keeps, in their order, an evenly spread share of the images whose pixel data fits in the
		/// budget (megabytes).
		/// </summary>
		private java.util.List fitToBudget(java.util.List images, double budget)
		{
			double total = 0.0;
			for (java.util.Iterator iterator = images.iterator(); iterator.hasNext(); )
			{
				DataSet image = (DataSet) iterator.next();
				total += (double) image.getIntAt(0x00280010, 0, 0) * image.getIntAt(0x00280011, 0, 0) * image.getIntAt(0x00280002, 0, 1) * ((image.getIntAt(0x00280100, 0, 16) + 7) / 8);
			}
			double bytes = budget * 1024.0 * 1024.0;
			if (total <= bytes)
			{
				return images;
			}
			int count = (int) (images.size() * bytes / total);
			java.util.List fitted = new java.util.ArrayList(count);
			for (int index = 0; index < count; index++)
			{
				fitted.add(images.get((int) ((long) index * images.size() / count)));
			}
			logger.info("Memory budget of " + budget + " MB keeps " + count + " of " + images.size() + " images.");
			return fitted;
		}
	}
}

namespace lornevia.application.telleren
{
	using System;
	using lornevia.data.model;
	using lornevia.application.mirror;
	using MainMenu = lornevia.application.ui.mainmenu.MainMenu;

	public partial class Telleren
	{
		/// <summary>
		/// Builds the main UI and the workflow and scores loaded data with the TELLEREN criteria.
		/// The product is bound as "#I-Response", the name under which the net data context finds
		/// the product's menu model.
		/// </summary>
		public Telleren(System.Object parent):base(parent)
		{
			this.mainUIListener = new Telleren.PageChangeListener(this);
			this.hostMenuListener = new Telleren.HostMenuListener(this);
			this.loadProgressSink = new Telleren.LoadProgressListener(this);
			this.logger.info("Telleren instantiation started.");
			this.dataCriteria = new TELLERENCriteria();
			this.mainUI = new MainUI(this);
			this.mainWorkflow = new MainWorkflow();
			this.pagesInitialized = new java.util.ArrayList();
			this.hostMenuItems = new java.util.ArrayList();
			this.mainUI.addListener(this.mainUIListener);
			lornevia.core.ContextBroker.supersede("#I-Response", this);
			this.logger.info("Telleren instantiation completed.");
		}
		
		/// <summary>
		/// A feature ("name major.minor") counts as licensed when the licence provider bound as
		/// "#LicenseProvider" grants it; the grant is only a check, so it is released again.
		/// </summary>
		public virtual bool checkFeatureLicense(System.String feature)
		{
			bool licensed = false;
			lornevia.toolkit.licensing.Provider provider = (lornevia.toolkit.licensing.Provider) lornevia.core.ContextBroker.bindToObject("#LicenseProvider");
			if (provider != null)
			{
				try
				{
					lornevia.toolkit.licensing.License license = provider.getLicense(feature);
					if (license != null)
					{
						licensed = true;
						license.release();
					}
				}
				catch (System.Exception ex)
				{
					this.logger.error("Unable to check the licence of feature " + feature + ": " + ex.Message);
				}
			}
			return licensed;
		}
		
		/// <summary>
		/// Shows the items of the View menu that open a protocol of the current workflow and hides
		/// the others; items without a review page name (such as the report) are left as they are.
		/// </summary>
		private void  updateViewMenu()
		{
			DataSet model = this.getMenuModel();
			if (model == null)
			{
				this.logger.error("updateViewMenu - menu model not found");
				return;
			}
			DataEntity[] viewEntity = model.select(".//mainmenu:Item[config:name='#View']");
			if (viewEntity.Length == 0 || !((DataSet) viewEntity[0]).contains(MainMenu.Model.item))
				return ;
			DataSet viewSet = (DataSet) viewEntity[0];
			java.util.List protocols = java.util.Arrays.asList(this.mainUI.getWorkflowSelector().getProtocols());
			for (int i = 0; i < viewSet.sizeOf(MainMenu.Model.item); i++)
			{
				DataSet itemSet = viewSet.getDataSetAt(MainMenu.Model.item, i);
				System.String reviewPageName = itemSet.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.reviewPageName, 0, null);
				System.String[] parts = (reviewPageName != null) ? lornevia.application.core.utilities.StringUtil.split(reviewPageName, ".") : new System.String[0];
				if (parts.Length > 2)
				{
					this.updateMenuItemVisibility(itemSet, protocols.contains(parts[2]));
				}
			}
		}
		
		/// <summary>
		/// Makes the user data manager over the data input and output services the product reaches
		/// (its own or its host's) and binds it as "#UserDataManager".
		/// </summary>
		private void  initializeDataInOutServices()
		{
			lornevia.c4.Context ctx = (lornevia.c4.Context) lornevia.c4.utilities.Result.resolve(getContext());
			lornevia.c4.services.DataInService input = (lornevia.c4.services.DataInService) lornevia.c4.utilities.Result.resolve(getService(lornevia.c4.services.DataInService.SERVICE_NAME, ctx));
			lornevia.c4.services.DataOutService output = (lornevia.c4.services.DataOutService) lornevia.c4.utilities.Result.resolve(getService(lornevia.c4.services.DataOutService.SERVICE_NAME, ctx));
			this.userDataManager = new lornevia.application.mirror.data.UserDataManager(input, output);
			lornevia.core.ContextBroker.supersede("#UserDataManager", this.userDataManager);
		}
	}
}

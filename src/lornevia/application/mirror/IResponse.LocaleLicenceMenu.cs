namespace lornevia.application.mirror
{
	using System;
	using lornevia.data.model;
	using lornevia.application.mirror.imaging.workflowselector;
	using MainMenu = lornevia.application.ui.mainmenu.MainMenu;

	public partial class IResponse
	{
		/// <summary>
		/// Applies the format and UI language locales that the product's preferences name; an
		/// unset preference keeps the locale the resource manager already has.
		/// </summary>
		private void  setApplicationLocale()
		{
			System.String formatLocale = lornevia.util.Preference.getString((typeof(lornevia.application.mirror.IResponse)), FORMATLOCALE_PREFERENCE, "");
			if (formatLocale.Length > 0)
			{
				this.lrm.setFormatLocale(formatLocale);
			}
			System.String uiLocale = lornevia.util.Preference.getString((typeof(lornevia.application.mirror.IResponse)), UILANGUAGELOCALE_PREFERENCE, "");
			if (uiLocale.Length > 0)
			{
				this.lrm.setUILocale(uiLocale);
			}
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
	}
}

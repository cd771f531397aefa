namespace lornevia.data
{
	public partial class DataScope
	{
		/// <summary>
		/// True when the image is in scope: when the matcher wired to the matcher port, if any,
		/// matches it, and it matches the XPath filter the model holds (always when the model has
		/// none). The compiled filter is kept until the model changes.
		/// </summary>
		private bool isMatch(lornevia.data.model.DataNode image)
		{
			if (matcher_ != null && !matcher_.isMatch(image))
			{
				return false;
			}
			if (filter_ == null)
			{
				System.String xpath = getModel() == null ? null : getModel().getStringAt(Model.filter, 0, null);
				filter_ = (xpath == null || xpath.Trim().Length == 0) ? matchAll : image.navigator().compile(xpath);
			}
			return filter_ == matchAll || image.navigator().matches(filter_);
		}

		public static DataScope connect(System.String[] descriptors)
		{
			return connect(descriptors, false);
		}

		/// <summary>
		/// A scope on the data source of the first descriptor, a context broker moniker, that is
		/// bound (with bind set, the first is bound now): the bound object itself when it is a data
		/// source, else the source its getSource() gives (as the application's data backbone does).
		/// With none, the scope has no source yet.
		/// </summary>
		public static DataScope connect(System.String[] descriptors, bool bind)
		{
			DataScope scope = new DataScope();
			for (int i = 0; i < descriptors.Length; i++)
			{
				if (!bind && !lornevia.core.ContextBroker.isBound(descriptors[i]))
				{
					continue;
				}
				System.Object bound = lornevia.core.ContextBroker.bindToObject(descriptors[i]);
				if (!(bound is lornevia.data.DataSource))
				{
					bound = com.ms.vjsharp.lang.ObjectImpl.getClass(bound).getMethod("getSource", new java.lang.Class[0]).invoke(bound, new System.Object[0]);
				}
				if (bound != null)
				{
					scope.port(SOURCE).connect(bound);
					break;
				}
			}
			return scope;
		}
	}
}

namespace lornevia.data
{
	public partial class DataScope
	{
		/// <summary>
		/// True when the image is in scope: when it matches the XPath filter the model holds, or
		/// always when the model has none. The compiled filter is kept until the model changes.
		/// </summary>
		private bool isMatch(lornevia.data.model.DataNode image)
		{
			if (filter_ == null)
			{
				System.String xpath = getModel() == null ? null : getModel().getStringAt(Model.filter, 0, null);
				filter_ = (xpath == null || xpath.Trim().Length == 0) ? matchAll : ((lornevia.data.model.DataEntity) image).navigator().compile(xpath);
			}
			return filter_ == matchAll || ((lornevia.data.model.DataEntity) image).navigator().matches(filter_);
		}
	}
}

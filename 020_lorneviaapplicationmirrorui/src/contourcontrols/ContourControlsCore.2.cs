namespace lornevia.application.mirror.ui.contourcontrols
{
	using lornevia.data.model;
	using lornevia.imaging.viewer;
	using Currency = lornevia.imaging.viewer.Viewer.Model.Currency;

	public partial class ContourControlsCore
	{
		public partial class ViewerChangeListener
		{
			/// <summary>
			/// A viewer whose currency purpose becomes zero or more is now the current viewer,
			/// the source for propagation to a series.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange && ((AttributeStateChange) e.get(i)).tag() == Currency.purpose
						&& ((DataSet) source).getIntAt(Currency.purpose, 0, -1) >= 0)
					{
						foreach (Viewer viewer in outer.m_viewerList)
						{
							if (viewer != null && viewer.getModel().select("./viewer:currency/viewer:Currency")[0] == source)
							{
								outer.currentViewer = viewer;
							}
						}
					}
				}
			}
		}
	}
}

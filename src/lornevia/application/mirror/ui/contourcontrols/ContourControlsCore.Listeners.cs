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
			/// A viewer whose currency purpose becomes zero or more is now the current viewer
			/// (and its slot the current one), the source for propagation to the next or previous
			/// series.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange && ((AttributeStateChange) e.get(i)).tag() == Currency.purpose
						&& ((DataSet) source).getIntAt(Currency.purpose, 0, -1) >= 0)
					{
						for (int n = 0; n < outer.m_viewerList.Length; n++)
						{
							Viewer viewer = outer.m_viewerList[n];
							if (viewer != null && viewer.getModel().select("./viewer:currency/viewer:Currency")[0] == source)
							{
								outer.currentViewer = viewer;
								outer.m_currentViewerNum = n;
							}
						}
					}
				}
			}
		}
	}
}

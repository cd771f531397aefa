namespace lornevia.application.ui.viewingcontrols
{
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;

	public abstract partial class ViewingControls
	{
		/// <summary>
		/// Follows a newly connected viewer: its schemes (interaction on the arbitrator port,
		/// demographics on any port), its colour scheme, the data it shows and its cine; then
		/// every subscriber refreshes.
		/// </summary>
		private void viewerConnected( lornevia.imaging.viewer.Viewer viewer)
		{
			viewerInfo.setViewer( viewer);
			getViewer().port( ANY_PORT).addListener( anyPortSink);
			getViewer().port( ARBITRATOR_PORT).addListener( arbitratorPortSink);
			// A scheme the viewer was given before it came here (as a page's scheme is) is taken up
			// as its connection would be.
			if (getViewer().port( ARBITRATOR_PORT).count() > 0)
				arbitratorPortSink.connected( getViewer().port( ARBITRATOR_PORT).pin( 0));
			DataEntity[] schemes = getViewerModel() != null ? getViewerModel().select( ".//viewer:Scheme") : new DataEntity[ 0];
			colourSchemeModelSentry.setDataSet( schemes.Length > 0 ? ( DataSet) schemes[ 0] : null);
			if (currentDataView != null)
                currentDataView.removeListener( dataSourceChange);
			currentDataView = getViewer().port( DATA_PORT).count() > 0 ? ( DataView) getViewer().port( DATA_PORT).pin( 0).wire() : null;
			if (currentDataView != null)
                currentDataView.addListener( dataSourceChange);
			if (getCineCore() != null)
				cineCore.setCineModel( getViewer());
			refresh( Change.All);
		}
	}
}

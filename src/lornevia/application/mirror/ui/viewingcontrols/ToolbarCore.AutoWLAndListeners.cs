using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using Render2DEngine = lornevia.application.imaging.core.Render2DEngine;

namespace lornevia.application.mirror.ui.viewingcontrols
{
public partial class ToolbarCore
{
  /// <summary>
  /// Applies the automatic window and level of an image to the presentation it is drawn with.
  /// </summary>
  public virtual void applyAutoWL(DataNode image, DataNode presentation)
  {
    if (image != null && presentation != null)
      lornevia.util.AutoWindowLevel.apply(image, presentation);
  }

  /// <summary>
  /// Auto window/level (toolbar's greyscale menu) for the images shown in the selected cell of
  /// the current viewer, or in cell 0 if none is selected; the "Overlay" pin is left alone.
  /// </summary>
  public virtual void applyAutoWL()
  {
    Viewer viewer = this.getViewer();
    if (viewer == null)
      return;
    Viewer.Cell cell = this.getViewerInfo().getSelectedCell();
    if (cell == null)
      cell = viewer.cell(0);
    DataPoint point = (cell == null || cell.getDataPoint() == null) ? new DataPoint(0) : cell.getDataPoint();
    java.util.List pins = viewer.port("#DataPort").pins();
    for (int index = 0; index < pins.size(); ++index)
    {
      Pin pin = (Pin) pins.@get(index);
      DataView dataView = pin.wire() as DataView;
      if (dataView != null && pin.name() != "Overlay")
        this.applyAutoWL(dataView.image(point), dataView.presentation(point));
    }
  }

  /// <summary>
  /// 2D reset of the image at a point: the page's 2D engine resets the view (displayed area,
  /// rotation, width/level through its resetters); without one the displayed area goes back to
  /// the whole image (1,1)-(columns,rows). Then auto window/level, unless told not to (overlays).
  /// </summary>
  private void reset2DImage(DataView dataView, DataPoint point, bool autoWL)
  {
    DataNode image = dataView.image(point);
    DataNode presentation = dataView.presentation(point);
    if (image == null || presentation == null)
      return;
    Render2DEngine engine = null;
    java.util.Map viewpageObjects = this.getViewpageObjects();
    for (java.util.Iterator iterator = viewpageObjects == null ? null : viewpageObjects.values().iterator(); iterator != null && iterator.hasNext() && engine == null; )
      engine = iterator.next() as Render2DEngine;
    if (engine != null)
      engine.reset(dataView, true);
    else
    {
      DataSet displayedArea = presentation.getDataSetAt(7340122, 0);
      if (displayedArea != null)
      {
        displayedArea.beginUpdate();
        displayedArea.@set(7340114, new int[2]{ 1, 1 });
        displayedArea.@set(7340115, new int[2]{ image.getIntAt(2621457, 0, 256), image.getIntAt(2621456, 0, 256) });
        displayedArea.endUpdate();
      }
    }
    if (autoWL)
      this.applyAutoWL(image, presentation);
  }

  public partial class ViewPagePortListener
  {
    /// <summary>
    /// Takes the view page: listens to its model (composite changes) and its data port (the
    /// thumbnail bars' source), watches it being minimised, and gives the bars its data now.
    /// </summary>
    public virtual void connected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.viewPage = (lornevia.application.imaging.viewpage.ViewPage) pin.wire();
      this.outer.viewPage.getModel().addListener(this.outer.viewpageModelSink);
      this.outer.viewPage.port("#DataPort").addListener(this.outer.dataSourcePortSink);
      if (this.outer.viewPage is System.Windows.Forms.Control)
        ((System.Windows.Forms.Control) (object) this.outer.viewPage).Resize += new System.EventHandler(this.outer.viewPageResize);
      this.outer.setThumbnailBarDataSource(true);
    }
  }

  public partial class UserChangeListener
  {
    /// <summary>The user role manager's user changed: permissions, then the toolbar.</summary>
    public virtual void occurred(object source, StateChangeEvent e)
    {
      this.outer.userChanged();
    }
  }
}
}

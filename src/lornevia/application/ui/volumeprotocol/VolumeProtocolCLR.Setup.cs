using System;
using lornevia.application.ui.mainmenu;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.data.utilities;

namespace lornevia.application.ui.volumeprotocol
{
 public partial class VolumeProtocolCLR
 {
  /**
   * The name of the main menu item whose three entries switch overlays, measurements and
   * segmentation.
   */
  private const String PROTOCOL_MENU_ITEM = "VolumeProtocol";

  /**
   * Shares the viewer, the render view and the volume interactor with the protocol control
   * once all three are connected, and follows the image the render view shows for its
   * modality; with any of them gone, the sharing ends.
   */
  private void setup()
  {
    if (r3dImageSource != null)
    {
      r3dImageSource.stop();
      r3dImageSource = null;
    }
    setUp = false;
    if (viewer == null || dataView == null || interactor == null || dataView.length(0) < 1)
    {
      protocolControl.setup(null, null, null);
      return;
    }
    protocolControl.setup(viewer, dataView, interactor);
    r3dImageSource = new Render3dImageSource(dataView.image(new DataPoint(0)), r3dImageSourceSink);
    setUp = true;
    updateBrowserModality();
  } // setup

  /**
   * While this view is selected, the protocol item of the main menu shows and sets the model's
   * switches.
   */
  public virtual void selected(bool selected)
  {
    if (!ContextBroker.isBound("@Application.MainMenu"))
      return;
    DataSet menu = ((Actor)ContextBroker.bindToObject("@Application.MainMenu")).getModel();
    if (menu == null)
      return;
    if (selected)
    {
      DataEntity[] items = menu.select(".//" + MainMenu.Model.Item.Name + "[mainmenu:name='" + PROTOCOL_MENU_ITEM + "']");
      menuItemProtocol = items.Length > 0 ? (DataSet)items[0] : null;
      updateMenuFromModel();
      menu.addListener(mainMenuSink);
    }
    else
    {
      menu.removeListener(mainMenuSink);
      menuItemProtocol = null;
    }
  } // selected
 }
}

/*
 * Implements DisplayDevice with Windows Forms: the index selects an entry of Screen.AllScreens,
 * and that screen's full Bounds are returned as a Dimension.
 */
namespace lornevia.toolkit.utility
{

using Dimension = java.awt.Dimension;

using Screen = System.Windows.Forms.Screen;
using Rectangle = System.Drawing.Rectangle;

using IllegalArgumentException = java.lang.IllegalArgumentException;

public class DisplayDeviceImpl : DisplayDevice
{
  public static DisplayDevice newInstance()
  {
    return new DisplayDeviceImpl();
  }

  private DisplayDeviceImpl()
  {
    
  }

  public override Dimension getScreenSize(int index)
  {
    Screen[] gs = Screen.AllScreens;
    // Only indexes past the end are rejected here; a negative index throws the array's own
    // exception.
    if (index >= gs.Length)
    {
      throw new IllegalArgumentException();
    }
    Rectangle bounds = gs[index].Bounds;
    return new Dimension(bounds.Width, bounds.Height);
  }
}

} // namespace lornevia.toolkit.utility

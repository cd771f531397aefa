/*
 * Abstract source of a screen's pixel size, chosen by index.
 */
namespace lornevia.toolkit.utility
{

using Dimension = java.awt.Dimension;

public abstract class DisplayDevice
{
  public abstract Dimension getScreenSize(int index);
}

} // namespace lornevia.toolkit.utility

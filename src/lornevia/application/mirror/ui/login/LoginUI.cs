using System.Windows.Forms;

namespace lornevia.application.mirror.ui.login
{

/// <jdoc name="LoginUI.interface" version="1.5.0">
///     <interface type="lornevia.application.mirror.ui.login.LoginCore"/>
/// </jdoc>
public interface LoginUI
{
    /// <summary>
    /// Clears the entered credentials.
    /// </summary>
    public void reset();
    /// <summary>
    /// The core calls this after the model connects or disconnects and after backgroundImage
    /// changes.
    /// </summary>
    public void reconfigure();
}

}

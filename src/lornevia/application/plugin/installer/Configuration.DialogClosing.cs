using System.Windows.Forms;

namespace lornevia.application.plugin.installer
{
    public partial class Configuration
    {
        private partial class Dialog
        {
            /// <summary>
            /// Keeps the dialog open while a port that the installer reads from it (the local one,
            /// and the remote one when remote data is chosen) is not a number.
            /// </summary>
            private void ConfigurationDialog_FormClosing(object sender, FormClosingEventArgs e)
            {
                Configuration configuration = (Configuration) this.contentControl;
                try
                {
                    configuration.getLocalPort();
                    configuration.getRemotePort();
                }
                catch (System.Exception)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}

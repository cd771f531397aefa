#region Copied Java imports

using lornevia.imaging.viewer;

#endregion

namespace lornevia.application.imaging.viewpage.events
{
    /// <summary>
    /// Tells listeners that a protocol page now shows a different viewer.
    /// </summary>
    public class ProtocolPageViewerChangedEvent : ProtocolPageEvent
    {
    #region Copied Java members
        private Viewer newViewer;
    #endregion
        #region Method viewer
        /// <summary> Returns the new viewer.
        /// 
        /// </summary>

        public virtual Viewer viewer()
        {
            return this.newViewer;

        }

        #endregion
        /// <summary> Constructs a protocol page viewer change event.
        /// 
        /// </summary>
        /// <param name="protocolPage">   The protocol page.
        /// </param>
        /// <param name="viewer">         The new viewer.
        /// 
        /// </param>
        public ProtocolPageViewerChangedEvent(ProtocolPage protocolPage, Viewer viewer) : base(protocolPage)
        {
            // The new viewer is kept as given and may be null.
            this.newViewer = viewer;

        }
    }
}

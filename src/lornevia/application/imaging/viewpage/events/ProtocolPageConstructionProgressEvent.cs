#region Copied Java imports
#endregion

using com.ms.vjsharp.cor;

namespace lornevia.application.imaging.viewpage.events
{
    /// <summary>
    /// Tells listeners whether building a protocol page has finished or is still running.
    /// </summary>
    public class ProtocolPageConstructionProgressEvent : ProtocolPageEvent
    {
    #region Copied Java members
        [JavaFlags(0)]
        public bool constructionComplete;
    #endregion
        #region Method complete
        /// <summary> Is construction complete, else still in progress?
        /// 
        /// </summary>

        public virtual bool complete()
        {
            return this.constructionComplete;
        }

        #endregion
        /// <summary> Constructs a construction progress page event.
        /// 
        /// </summary>
        /// <param name="protocolPage">   The protocol page.
        /// </param>
        /// <param name="complete">       Is construction complete or partially
        /// complete.
        /// </param>
        public ProtocolPageConstructionProgressEvent(ProtocolPage protocolPage, bool complete) : base(protocolPage)
        {
            // False means the page is only partly built and more progress events may follow.
            this.constructionComplete = complete;
        }
    }
}

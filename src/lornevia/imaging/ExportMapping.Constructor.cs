namespace lornevia.imaging
{
    using ExportReply=lornevia.toolkit.imaging.Raster.ExportReply;

    public abstract partial class ExportBase
    {
        /// <summary>
        /// The mapping of the reply's file region is made on the first obtainAddress.
        /// </summary>
        public ExportBase(ExportReply reply)
        {
            this.reply = reply;
            inner = null;
            count = 0;
        }
    }
}

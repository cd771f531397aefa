namespace lornevia.data.model {

    public partial class DatasetReader {

        /// <summary>
        /// The infoset of a namespace the infospace does not hold yet: read from its infoset
        /// document when there is one, otherwise created empty, so the reader can define the
        /// names it meets.
        /// </summary>
        private Infoset resolveInfoset(string prefix, string ns) {
            Infoset infoset = this.infospace.loadInfoset(prefix, ns);
            if ((infoset == null)) {
                infoset = this.infospace.createInfoset(prefix, ns);
            }
            return infoset;
        }
    }
}

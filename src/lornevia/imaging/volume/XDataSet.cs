using lornevia.core;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
    /// <summary>
    /// A data set filled from XML text: it takes the attributes of the data set the text holds.
    /// </summary>
    public class XDataSet : DataSet
    {
        /// <summary>
        /// An empty data set of the named definition, of the infospace's null definition when the
        /// name resolves to none.
        /// </summary>
        public XDataSet(string qname) : base(definition(qname))
        {
        }

        private static DataSetDefinition definition(string qname)
        {
            Infospace infospace = ContextBroker.infospace();
            DataSetDefinition definition = infospace.getDataSetDefinition(qname);
            return definition != null ? definition : infospace.nullDataSet.definition();
        }

        /// <summary>
        /// Reads the data set that the XML text holds and takes over its attributes.
        /// </summary>
        public virtual void parse(string xml)
        {
            replace((DataSet) DataEntity.fromString(xml));
        }
    }
}

/*
 * Reads service settings from one DataSet and returns a supplied default when an attribute is
 * absent. Each property overload finds the attribute by name or tag and passes it to the overload
 * of the same name that takes a DataAttribute.
 */
namespace lornevia.services.utility
{
    using com.ms.vjsharp.lang;
    using lornevia.data.model;

    /// <summary>
    /// Service configurator checks configuration datasets and formats property values.
    /// </summary>
    public partial class Configurator : DataDomainSentry
    {
        public Configurator(DataSet dataset)
            : base(dataset, null)
        {
            this.setRecursive(false);
        }

        public override bool belongs(DataSet dataset, DataSet parent)
        {
            // Every dataset is accepted, whatever its parent.
            return true;
        }

        public virtual string property(string name, string defValue)
        {
            return this.property(getDataSet().get(name), defValue);
        }

        public virtual string property(int tag, string defValue)
        {
            return this.property(this.getDataSet().get(tag), defValue);
        }

        public virtual string property(DataAttribute att, string defValue)
        {
            // A missing attribute yields defValue, so property("port", "5555") on a dataset
            // without that attribute returns "5555"; a present attribute is rendered with
            // toDcmString.
            return att == null ? defValue : att.toDcmString();
        }

        public virtual int property(string name, int defValue)
        {
            return this.property(this.getDataSet().get(name), defValue);
        }

        public virtual int property(int tag, int defValue)
        {
            return this.property(this.getDataSet().get(tag), defValue);
        }

        public virtual bool property(string name, bool defValue)
        {
            return this.property(this.getDataSet().get(name), defValue);
        }

        public virtual bool property(int tag, bool defValue)
        {
            return this.property(this.getDataSet().get(tag), defValue);
        }

        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}

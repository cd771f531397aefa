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
            // Only the top level of the dataset is examined, not nested datasets.
            this.setRecursive(false);
        }

        public override bool belongs(DataSet dataset, DataSet parent)
        {
            // Accepts every dataset, so the configurator never filters what it is given.
            return true;
        }

        public virtual string property(string name, string defValue)
        {
            string result;
            result = this.property(getDataSet().get(name), defValue);
            return result;
        }

        public virtual string property(int tag, string defValue)
        {
            string result;
            result = this.property(this.getDataSet().get(tag), defValue);
            return result;
        }

        /// <summary>
        /// A missing attribute yields defValue; a present one is rendered by toDcmString even when
        /// its value is empty.
        /// </summary>
        public virtual string property(DataAttribute att, string defValue)
        {
            string result;
            result = att == null ? defValue : att.toDcmString();
            return result;
        }

        /// <summary>
        /// The int and bool overloads pass the attribute on to overloads of property that take a
        /// DataAttribute.
        /// </summary>
        public virtual int property(string name, int defValue)
        {
            int result;
            result = this.property(this.getDataSet().get(name), defValue);
            return result;
        }

        public virtual int property(int tag, int defValue)
        {
            int result;
            result = this.property(this.getDataSet().get(tag), defValue);
            return result;
        }

        public virtual bool property(string name, bool defValue)
        {
            bool result;
            result = this.property(this.getDataSet().get(name), defValue);
            return result;
        }

        public virtual bool property(int tag, bool defValue)
        {
            bool result;
            result = this.property(this.getDataSet().get(tag), defValue);
            return result;
        }

        public virtual object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override string ToString()
        {
            string result;
            result = ObjectImpl.jloToString(this);
            return result;
        }
    }
}

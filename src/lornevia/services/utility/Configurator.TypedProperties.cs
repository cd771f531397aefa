namespace lornevia.services.utility
{
    using com.ms.vjsharp.lang;
    using lornevia.data.model;

    public partial class Configurator
    {
        /// <summary>
        /// A missing or empty attribute yields defValue; a number is taken as it is, text is
        /// parsed as a decimal integer.
        /// </summary>
        public virtual int property(DataAttribute att, int defValue)
        {
            if (att == null || att.size() == 0 || att.getAt(0) == null)
                return defValue;
            object value = att.getAt(0);
            if (value is java.lang.Number)
                return ((java.lang.Number)value).intValue();
            return java.lang.Integer.parseInt(att.toDcmString().Trim());
        }

        /// <summary>
        /// A missing or empty attribute yields defValue; a number counts as true when not zero,
        /// text when it reads true, yes, on or 1 (in any case).
        /// </summary>
        public virtual bool property(DataAttribute att, bool defValue)
        {
            if (att == null || att.size() == 0 || att.getAt(0) == null)
                return defValue;
            object value = att.getAt(0);
            if (value is java.lang.Boolean)
                return ((java.lang.Boolean)value).booleanValue();
            if (value is java.lang.Number)
                return ((java.lang.Number)value).intValue() != 0;
            string text = att.toDcmString().Trim().ToLower();
            return text == "true" || text == "yes" || text == "on" || text == "1";
        }
    }
}

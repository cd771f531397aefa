namespace lornevia.data.dicom
{
    public sealed partial class ValueRepresentation
    {
        /// <summary>
        /// The data-model type codes (lornevia.data.model.TypeCode) under the names the value
        /// representations use, so a VR's type code is the type of the attribute that holds its
        /// value. Long marks a VR whose value is a list of any length (the array flag); Bytes are
        /// held as bulk data.
        /// </summary>
        private sealed class TypeCode
        {
            public const int None = lornevia.data.model.TypeCode.None;
            public const int Short = lornevia.data.model.TypeCode.Int16;
            public const int Int = lornevia.data.model.TypeCode.Int32;
            public const int Tag = lornevia.data.model.TypeCode.UInt32;
            public const int Float = lornevia.data.model.TypeCode.Float;
            public const int Double = lornevia.data.model.TypeCode.Double;
            public const int String = lornevia.data.model.TypeCode.String;
            public const int Sequence = lornevia.data.model.TypeCode.Dataset;
            public const int Bulk = lornevia.data.model.TypeCode.Bulk;
            public const int Bytes = lornevia.data.model.TypeCode.Bulk;
            public const int Long = lornevia.data.model.TypeCode.Array;
        }

        // The names of the value representations, as ToString and parse give them: the DICOM
        // code, the codes of a combined VR joined by '_', and None and Wildcard.
        private const string NAME_None = "None";
        private const string NAME_AE = "AE";
        private const string NAME_AS = "AS";
        private const string NAME_AT = "AT";
        private const string NAME_CS = "CS";
        private const string NAME_DA = "DA";
        private const string NAME_DS = "DS";
        private const string NAME_DT = "DT";
        private const string NAME_FL = "FL";
        private const string NAME_FD = "FD";
        private const string NAME_IS = "IS";
        private const string NAME_LO = "LO";
        private const string NAME_LT = "LT";
        private const string NAME_OB = "OB";
        private const string NAME_OW = "OW";
        private const string NAME_PN = "PN";
        private const string NAME_SH = "SH";
        private const string NAME_SL = "SL";
        private const string NAME_SQ = "SQ";
        private const string NAME_SS = "SS";
        private const string NAME_ST = "ST";
        private const string NAME_TM = "TM";
        private const string NAME_UI = "UI";
        private const string NAME_UL = "UL";
        private const string NAME_UN = "UN";
        private const string NAME_US = "US";
        private const string NAME_UT = "UT";
        private const string NAME_OF = "OF";
        private const string NAME_OW_OB = "OW_OB";
        private const string NAME_US_SS = "US_SS";
        private const string NAME_US_SS_OW = "US_SS_OW";
        private const string NAME_Wildcard = "Wildcard";
    }
}

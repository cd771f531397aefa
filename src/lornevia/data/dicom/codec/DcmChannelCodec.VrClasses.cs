using System;

namespace lornevia.data.dicom.codec
{
    public abstract partial class DcmChannelCodec
	{
        /// <summary>
        /// VR codes of the value representations the reader maps to and from the data model, in
        /// the packing of DicomVr. VS (US or SS, decided by the pixel representation) is the
        /// VR_US_SS sentinel; EV and CI, which name no single VR, are the VR_UNKNOWN and
        /// VR_CONFLICT sentinels.
        /// </summary>
        public const int VS_CLASS = DicomVr.VR_US_SS;
        public const int SQ_CLASS = DicomVr.VR_SQ;
        public const int UN_CLASS = DicomVr.VR_UN;
        public const int AE_CLASS = DicomVr.VR_AE;
        public const int AS_CLASS = DicomVr.VR_AS;
        public const int AT_CLASS = DicomVr.VR_AT;
        public const int CI_CLASS = DicomVr.VR_CONFLICT;
        public const int CS_CLASS = DicomVr.VR_CS;
        public const int DA_CLASS = DicomVr.VR_DA;
        public const int DS_CLASS = DicomVr.VR_DS;
        public const int DT_CLASS = DicomVr.VR_DT;
        public const int EV_CLASS = DicomVr.VR_UNKNOWN;
        public const int FD_CLASS = DicomVr.VR_FD;
        public const int FL_CLASS = DicomVr.VR_FL;
        public const int IS_CLASS = DicomVr.VR_IS;
        public const int LO_CLASS = DicomVr.VR_LO;
        public const int LT_CLASS = DicomVr.VR_LT;
        public const int OB_CLASS = DicomVr.VR_OB;
        public const int OF_CLASS = DicomVr.VR_OF;
        public const int OW_CLASS = DicomVr.VR_OW;
        public const int PN_CLASS = DicomVr.VR_PN;
        public const int SH_CLASS = DicomVr.VR_SH;
        public const int SL_CLASS = DicomVr.VR_SL;
        public const int SS_CLASS = DicomVr.VR_SS;
        public const int ST_CLASS = DicomVr.VR_ST;
        public const int TM_CLASS = DicomVr.VR_TM;
        public const int UC_CLASS = 'U' | ('C' << 8);
        public const int UI_CLASS = DicomVr.VR_UI;
        public const int UL_CLASS = DicomVr.VR_UL;
        public const int UR_CLASS = 'U' | ('R' << 8);
        public const int US_CLASS = DicomVr.VR_US;
        public const int UT_CLASS = DicomVr.VR_UT;

        public partial class Convert
        {
            /// <summary>
            /// The value of the element as an array of the type its VR holds: string[] for text,
            /// short[] for US, SS and OW, int[] for UL, SL and AT, float[] for FL and OF, double[]
            /// for FD and sbyte[] for OB, UN and unknown VRs. Null when the element has no value.
            /// </summary>
            public static object toArray(DataElement element, int vr)
            {
                java.nio.ByteBuffer buffer = element.getValue();
                if (buffer == null)
                    return null;
                int length = buffer.remaining();
                switch (vr)
                {
                    case DicomVr.VR_AE: case DicomVr.VR_AS: case DicomVr.VR_CS: case DicomVr.VR_DA:
                    case DicomVr.VR_DS: case DicomVr.VR_DT: case DicomVr.VR_IS: case DicomVr.VR_LO:
                    case DicomVr.VR_LT: case DicomVr.VR_PN: case DicomVr.VR_SH: case DicomVr.VR_ST:
                    case DicomVr.VR_TM: case DicomVr.VR_UI: case DicomVr.VR_UT: case UC_CLASS: case UR_CLASS:
                        return toDcmStringArray(buffer, length);
                    case DicomVr.VR_US: case DicomVr.VR_SS: case DicomVr.VR_OW: case DicomVr.VR_US_SS:
                    {
                        short[] values = new short[length / 2];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = buffer.getShort(2 * i);
                        return values;
                    }
                    case DicomVr.VR_UL: case DicomVr.VR_SL:
                    {
                        int[] values = new int[length / 4];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = buffer.getInt(4 * i);
                        return values;
                    }
                    case DicomVr.VR_AT:
                    {
                        // Each tag is its group number followed by its element number.
                        int[] values = new int[length / 4];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = (buffer.getShort(4 * i) << 16) | (buffer.getShort(4 * i + 2) & 65535);
                        return values;
                    }
                    case DicomVr.VR_FL: case DicomVr.VR_OF:
                    {
                        float[] values = new float[length / 4];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = java.lang.Float.intBitsToFloat(buffer.getInt(4 * i));
                        return values;
                    }
                    case DicomVr.VR_FD:
                    {
                        double[] values = new double[length / 8];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = java.lang.Double.longBitsToDouble(buffer.getLong(8 * i));
                        return values;
                    }
                    default:
                    {
                        sbyte[] values = new sbyte[length];
                        buffer.get(values, 0, length);
                        buffer.rewind();
                        return values;
                    }
                }
            }
        }
    }
}

/*
 * Drives a grey-level transform held on the imaging server through proxy object type 1002,
 * covering three steps: modality rescale or table, VOI window or table, and presentation table or
 * inversion. Each setter posts a property or a packed Table to the server under an atom id, and
 * each remover posts a property delete; nothing is computed locally. The atom ids live in a Names
 * instance that every transformer on the same connection shares, and the constructor resolves
 * them. Three flags record which tables this instance posted, so removeModalityLUTData,
 * removeVOILUTData and removePresentationLUTData post a table delete only after a table was
 * posted. flush then sends a finishing message of its own.
 */
using System;

using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
    /// <summary>
    /// Changes grey levels of image data through various means.
    /// </summary>
    [JavaInterfaces("1;lornevia/toolkit/imaging/Topology+PixelTableExporter;")]
    public sealed partial class GreyLevelTransformer : Proxy, Topology.PixelTableExporter
    {
        public const int PR_LUTGENERATOR = 1003;
        /// <summary>
        /// Message type that flush sends to this proxy.
        /// </summary>
        private const int FINISH_CLIENT_MESSAGES = 3;

        /// <summary>
        /// Atom ids for every property name and value type, shared by all transformers on a
        /// connection through Names.getInstance.
        /// </summary>
        private readonly Names names;
        /// <summary>
        /// Set when this instance posts a modality table and cleared when it posts that table's
        /// delete; the rescale setters leave it alone.
        /// </summary>
        private bool hasModalityLutData;
        private bool hasVoiLutData;
        private bool hasPresentationLutData;

        /// <summary>
        /// Returns a new {@code GreyLevelTransformer} instance given a {@code Connection}
        /// instance.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>new {@code GreyLevelTransformer} instance</returns>
        public static GreyLevelTransformer newInstance(ImagingConnection connection)
        {
            return new GreyLevelTransformer(connection);
        }

        /// <summary>
        /// Registers as proxy type 1002, the type whose server name and path configure puts.
        /// Names.init runs here because every setter reads its atom ids.
        /// </summary>
        public GreyLevelTransformer(Connection connection) : base(connection, 1002)
        {
            hasModalityLutData = false;
            hasVoiLutData = false;
            hasPresentationLutData = false;
            names = Names.getInstance(connection);
            names.init();
        }

        /// <summary>
        /// Called from ImagingConnection.configure; the object type must match the 1002 the
        /// constructor passes.
        /// </summary>
        public static void configure(Configurator cfg)
        {
            cfg.putItem("Object." + 1002 + ".Name", "GLTrafo");
            cfg.putItem("Object." + 1002 + ".Path", "PixelMarshaller");
        }

        public void setModalityIntercept(float value)
        {
            // Posts a single float; a modality table posted earlier is not deleted here, so both
            // can be on the server at once.
            new Proxy.Properties(this, names.MODALITY_RESCALE_INTERCEPT, names.IAP_FLOAT, new float[] { value }).post();
        }

        public void setModalityScale(float value)
        {
            new Proxy.Properties(this, names.MODALITY_RESCALE_SLOPE, names.IAP_FLOAT, new float[] { value }).post();
        }

        /// <summary>
        /// Replaces the rescale pair with a table. Null or empty data is ignored without error and
        /// without touching existing properties, bpp above 16 throws before anything is posted, and
        /// otherwise intercept and slope are deleted before the table is posted.
        /// </summary>
        public void setModalityLUT(int first, int bpp, short[] data, int size)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            if (bpp > 16)
            {
                throw new java.lang.IllegalArgumentException(" bpp should be <= 16: see DICOM C.11.2.1.1");
            }
            hasModalityLutData = true;
            new Proxy.PropertyDelete(this, names.MODALITY_RESCALE_INTERCEPT).post();
            new Proxy.PropertyDelete(this, names.MODALITY_RESCALE_SLOPE).post();
            new Table(this, names.MODALITY_LUT_DATA, names.IAP_INTEGERS, first, bpp, data, size).post();
        }

        /// <summary>
        /// Posts the delete only while the flag is set, so after one call further calls send
        /// nothing until a new table is posted.
        /// </summary>
        private void removeModalityLUTData()
        {
            if (hasModalityLutData)
            {
                hasModalityLutData = false;
                new Proxy.PropertyDelete(this, names.MODALITY_LUT_DATA).post();
            }
        }

        public void removeModalityLUT()
        {
            removeModalityLUTData();
        }

        /// <summary>
        /// Drops the whole modality step: the table only if this instance posted it, the intercept
        /// and slope every time.
        /// </summary>
        public void clearModalityTransformation()
        {
            removeModalityLUTData();
            new Proxy.PropertyDelete(this, names.MODALITY_RESCALE_INTERCEPT).post();
            new Proxy.PropertyDelete(this, names.MODALITY_RESCALE_SLOPE).post();
        }

        public void setVOICenter(float value)
        {
            new Proxy.Properties(this, names.VOI_WINDOW_CENTER, names.IAP_FLOAT, new float[] { value }).post();
        }

        public void setVOIWidth(float value)
        {
            new Proxy.Properties(this, names.VOI_WINDOW_WIDTH, names.IAP_FLOAT, new float[] { value }).post();
        }

        /// <summary>
        /// Same checks as setModalityLUT, with window center and width as the properties the table
        /// replaces.
        /// </summary>
        public void setVOILUT(int first, int bpp, short[] data, int size)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            if (bpp > 16)
            {
                throw new java.lang.IllegalArgumentException(" bpp should be <= 16: see DICOM C.11.2.1.1");
            }
            hasVoiLutData = true;
            new Proxy.PropertyDelete(this, names.VOI_WINDOW_CENTER).post();
            new Proxy.PropertyDelete(this, names.VOI_WINDOW_WIDTH).post();
            new Table(this, names.VOI_LUT_DATA, names.IAP_INTEGERS, first, bpp, data, size).post();
        }

        private void removeVOILUTData()
        {
            if (hasVoiLutData)
            {
                hasVoiLutData = false;
                new Proxy.PropertyDelete(this, names.VOI_LUT_DATA).post();
            }
        }

        public void removeVOILUT()
        {
            removeVOILUTData();
        }

        /// <summary>
        /// Same pattern as clearModalityTransformation, for the VOI step.
        /// </summary>
        public void clearVOITransformation()
        {
            removeVOILUTData();
            new Proxy.PropertyDelete(this, names.VOI_WINDOW_CENTER).post();
            new Proxy.PropertyDelete(this, names.VOI_WINDOW_WIDTH).post();
        }

        /// <summary>
        /// Same checks as the other table setters, but PRESENTATION_INVERT is not deleted, so
        /// inversion and table can both be set.
        /// </summary>
        public void setPresentationLUT(int first, int bpp, short[] data, int size)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            if (bpp > 16)
            {
                throw new java.lang.IllegalArgumentException(" bpp should be <= 16: see DICOM C.11.2.1.1");
            }
            hasPresentationLutData = true;
            new Table(this, names.PRESENTATION_LUT_DATA, names.IAP_INTEGERS, first, bpp, data, size).post();
        }

        public void removePresentationLUTData()
        {
            if (hasPresentationLutData)
            {
                hasPresentationLutData = false;
                new Proxy.PropertyDelete(this, names.PRESENTATION_LUT_DATA).post();
            }
        }

        /// <summary>
        /// Deletes the table whether or not this instance posted one and leaves
        /// hasPresentationLutData as it was, so a later removePresentationLUTData still posts a
        /// delete.
        /// </summary>
        public void removePresentationLUT()
        {
            new Proxy.PropertyDelete(this, names.PRESENTATION_LUT_DATA).post();
        }

        /// <summary>
        /// Deletes both presentation properties unconditionally; the flag is not cleared here
        /// either.
        /// </summary>
        public void clearPresentationTransformation()
        {
            new Proxy.PropertyDelete(this, names.PRESENTATION_LUT_DATA).post();
            new Proxy.PropertyDelete(this, names.PRESENTATION_INVERT).post();
        }

        public void setPresentationInvert(bool invert)
        {
            // The boolean goes as a one-element integer property: 1 for true, 0 for false.
            new Proxy.Properties(this, names.PRESENTATION_INVERT, names.IAP_INTEGER, new int[] { invert ? 1 : 0 }).post();
        }

        /// <summary>
        /// Sends, rather than posts, a FINISH_CLIENT_MESSAGES request addressed to this proxy.
        /// </summary>
        public void flush()
        {
            new Proxy.Specific(this, FINISH_CLIENT_MESSAGES).send();
        }

        private partial class Table : Core.PropertySet
        {
            /// <summary>
            /// Keeps only the low 16 bits of a short, so an entry of -1 becomes 65535 instead of
            /// sign-extending into the other half of the int.
            /// </summary>
            private const int mask = 65535;
            private const int shift = 16;
            private readonly int name;
            private GreyLevelTransformer owner;

            /// <summary>
            /// A table goes as 32-bit ints: the first mapped value, the bits per entry and the
            /// number of entries, then the entries two to an int, the even one in the low half.
            /// </summary>
            public Table(GreyLevelTransformer owner, int name, int type, int first, int bpp, short[] data, int size)
                : base(owner.handle, name, type, Core.Format.Bits32, 3 + (size + 1) / 2)
            {
                this.owner = owner;
                this.name = name;
                putInt(first);
                putInt(bpp);
                putInt(size);
                // For size 5 the loop runs at i = 0, 2, 4 and writes (d0,d1), (d2,d3), (d4,0),
                // filling the 3 + (5 + 1) / 2 = 6 ints the base was sized for. data must hold at
                // least size entries, or indexing throws.
                for (int i = 0; i < size; i += 2)
                {
                    // An odd size leaves the last entry without a partner, so its high half is
                    // zero.
                    int high = (i + 1 < size) ? (data[i + 1] & mask) : 0;
                    putInt((data[i] & mask) | (high << shift));
                }
            }

            /// <summary>
            /// Hands the filled set to the owner's poster under the property name.
            /// </summary>
            public virtual void post()
            {
                owner.poster().post(name, this);
            }
        }

        /// <summary>
        /// Holds the server atom ids for property names and value types. One instance is kept per
        /// connection, stored in the connection's association under KEY.
        /// </summary>
        private class Names : Atoms
        {
            private const string KEY = "..oereserved.GreyLevelTransformer.Names";
            /// <summary>
            /// Every string that init looks up; the constructor preloads the whole list.
            /// </summary>
            private static readonly string[] names = { "GreyLevelTransformer.ModalityIntercept", "GreyLevelTransformer.ModalityScale", "GreyLevelTransformer.ModalityLUT", "GreyLevelTransformer.VOIWindowCenter", "GreyLevelTransformer.VOIWindowWidth", "GreyLevelTransformer.VOILUIData", "GreyLevelTransformer.PresentationLUIData", "GreyLevelTransformer.PresentationInvert", "IAP_INTEGER", "IAP_FLOAT", "IAP_INTEGERS" };
            private static readonly Association.Factory FACTORY = new NamesFactory();

            public int IAP_INTEGER;
            public int IAP_FLOAT;
            public int IAP_INTEGERS;
            public int MODALITY_RESCALE_INTERCEPT;
            public int MODALITY_RESCALE_SLOPE;
            public int MODALITY_LUT_DATA;
            public int VOI_WINDOW_CENTER;
            public int VOI_WINDOW_WIDTH;
            public int VOI_LUT_DATA;
            public int PRESENTATION_LUT_DATA;
            public int PRESENTATION_INVERT;

            private Names(Connection connection) : base(connection)
            {
                preload(names);
            }

            /// <summary>
            /// Fills only ids that are still zero, so a second transformer on the same connection,
            /// which receives this same instance, asks for nothing again. An id that get returns as
            /// zero is asked for again on the next init.
            /// </summary>
            public virtual void init()
            {
                if (MODALITY_RESCALE_INTERCEPT == 0)
                {
                    MODALITY_RESCALE_INTERCEPT = get("GreyLevelTransformer.ModalityIntercept");
                }
                if (MODALITY_RESCALE_SLOPE == 0)
                {
                    MODALITY_RESCALE_SLOPE = get("GreyLevelTransformer.ModalityScale");
                }
                if (MODALITY_LUT_DATA == 0)
                {
                    MODALITY_LUT_DATA = get("GreyLevelTransformer.ModalityLUT");
                }
                if (VOI_WINDOW_CENTER == 0)
                {
                    VOI_WINDOW_CENTER = get("GreyLevelTransformer.VOIWindowCenter");
                }
                if (VOI_WINDOW_WIDTH == 0)
                {
                    VOI_WINDOW_WIDTH = get("GreyLevelTransformer.VOIWindowWidth");
                }
                if (VOI_LUT_DATA == 0)
                {
                    VOI_LUT_DATA = get("GreyLevelTransformer.VOILUIData");
                }
                if (PRESENTATION_LUT_DATA == 0)
                {
                    PRESENTATION_LUT_DATA = get("GreyLevelTransformer.PresentationLUIData");
                }
                if (PRESENTATION_INVERT == 0)
                {
                    PRESENTATION_INVERT = get("GreyLevelTransformer.PresentationInvert");
                }
                if (IAP_INTEGER == 0)
                {
                    IAP_INTEGER = get("IAP_INTEGER");
                }
                if (IAP_FLOAT == 0)
                {
                    IAP_FLOAT = get("IAP_FLOAT");
                }
                if (IAP_INTEGERS == 0)
                {
                    IAP_INTEGERS = get("IAP_INTEGERS");
                }
            }

            /// <summary>
            /// The association receives KEY, FACTORY and the connection; NamesFactory casts that
            /// argument back to Connection to build the instance.
            /// </summary>
            public static Names getInstance(Connection connection)
            {
                return (Names)connection.getAssociation().get(KEY, FACTORY, connection);
            }

            public class NamesFactory : Association.Factory
            {
                public virtual object newInstance(string key, object args)
                {
                    return new Names((Connection)args);
                }
            }
        }
    }
}

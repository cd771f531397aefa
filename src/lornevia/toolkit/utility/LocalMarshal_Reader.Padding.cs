namespace lornevia
{
	namespace toolkit
	{
		namespace utility
		{
            public partial class LocalMarshal
            {
                public partial class Reader
                {
                    /// <summary>
                    /// Byte size of the layout made by the allocate* calls so far; 0 before the
                    /// first one.
                    /// </summary>
                    private int size;

                    /// <summary>
                    /// Pads the size to the alignment of the first element's type; set by the
                    /// first allocate* call.
                    /// </summary>
                    private PadMethod padFirst;

                    /// <summary>
                    /// Rounds the reader's size up to the alignment of one native type.
                    /// </summary>
                    private interface PadMethod
                    {
                        void pad();
                    }
                }
            }
        }
    }
}

using System;

namespace lornevia.toolkit
{
    public partial class PageFile
    {
        public partial class Mapping
        {
            /// <summary>
            /// Maps a view of the section. The view starts at the offset rounded down to the
            /// granularity; delta keeps the difference, so address() is the byte at offset.
            /// </summary>
            public Mapping(Section section, long offset, long length)
            {
                long aligned = align(offset, granularity());
                delta = offset - aligned;
                m_name = section.name();
                m_offset = offset;
                m_length = length;
                m_address = PageFile.nimapview(section.handle, aligned, length + delta);
                if (m_address == 0)
                {
                    throw new java.io.IOException(PageFile.nierror());
                }
            }
        }
    }
}

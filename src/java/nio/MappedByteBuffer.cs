namespace java.nio
{
    ///<summary>
    ///<para>
    ///A <code>MappedByteBuffer</code>, which is a direct
    ///<code>ByteBuffer</code>, is a buffer whose content is a memory-mapped region of
    ///a file.
    ///</para><para>
    ///A mapped byte buffer and the file mapping that it represents remain
    ///valid until the buffer itself is garbage-collected.
    ///</para>
    ///
    /// @since Android 1.0
    ///</summary>
    public abstract class MappedByteBuffer : ByteBuffer 
    {
        ///<summary>
        ///<para> 
        ///Indicates whether this buffer's content is resident in physical memory. A
        ///return value of {@code true} is a strong hint that accessing this buffer's
        ///content doesn't cause I/O operations (no page faults). A return value of
        ///{@code false} provides no guarantee of accessing this buffer's content without
        ///I/O operations.
        ///</para>
        ///
        ///@return whether this buffer's content is known to be resident in physical
        ///memory.
        ///
        ///
        /// @since Android 1.0
        ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isLoaded(  ) 
        {
            // Subclasses decide residency. A true result is only a hint, and false promises
            // nothing.
            return isLoadedImpl();
        }

        /// <summary>
        /// Subclasses report whether the mapped content is resident in memory.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract bool isLoadedImpl();

        ///<summary>
        ///Loads this buffer's content to physical memory. This method makes a best
        ///effort to ensure that accessing this buffer's content doesn't cause I/O
        ///operations (no page faults).
        ///
        ///@return this buffer
        ///
        ///
        /// @since Android 1.0
        ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public MappedByteBuffer load(  ) 
        {
            // The work is done by the subclass. this is returned so calls can be chained.
            loadImpl();
            return this;
        }

        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void loadImpl();

        ///<summary>
        ///Writes the content of this buffer into the mapped file if any changes have been made.
        ///
        ///@return this buffer
        ///
        ///
        /// @since Android 1.0
        ///</summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public MappedByteBuffer force(  ) 
        {
            // Subclasses write the changes back to the file. this is returned for chaining.
            forceImpl();
            return this;
        }

        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void forceImpl();

        /// <summary>
        /// The capacity is passed unchanged to ByteBuffer.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public MappedByteBuffer(int capacity): base(capacity) { 
        }
        } 
}

namespace lornevia.data
{
   /// <summary>
   /// Models an abstract mechanism to paint a fullset of data.
   /// </summary>
   public interface DataTransformer : lornevia.util.AtomicUpdateable
   {
      /// <summary>
      /// Begin and end calls must nest: datasets hold sequences, which hold attributes.
      /// </summary>
      void beginDataset(string type);
      void endDataset();

      /// <summary>
      /// The return value tells whether the sequence was opened for attributes.
      /// </summary>
      bool beginSequence(int tag);
      void endSequence();

      void addAttribute(int tag, object value);

      void reset();
   }
}

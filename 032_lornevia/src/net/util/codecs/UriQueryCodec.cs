namespace lornevia.net.util.codecs {
public class UriQueryCodec {
   
   /// <summary>
   /// Returns the value of a hex digit, case-insensitively; any other character gives 0.
   /// </summary>
   static int parseHexDigit(int d) {
      switch (0) {

      default:
         // Masking with 127 keeps the index within the 128-entry ASCII class table.
         int i = java.lang.Character.toLowerCase((char)d) & UriQueryCodec.ASCII;
         return (UriQueryCodec.ascii[i] & UriQueryCodec.URI_HEXDIGIT) == 0 ? 0
            : (UriQueryCodec.ascii[i] & UriQueryCodec.URI_DIGIT) == 0 ? (i-'a'+10) : (i-'0');
      }
   }

   private const char URI_ESCAPE = '%';

   const int URI_ALPHA = 1;
   const int URI_DIGIT = 2;
   const int URI_HEXDIGIT = 4;
   const int URI_MARK = 8;
   const int URI_RESERVED = 16;
   const int URI_URIC = 1 | 2 | 8 | 16;

   private const int ASCII = 127;
   
   private static readonly sbyte[] ascii;

   private static readonly char[] hex;


}

}

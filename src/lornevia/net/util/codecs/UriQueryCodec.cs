/*
 * Escapes and unescapes query names and values with percent escapes over UTF-8 bytes. A 128-entry
 * table flags each ASCII character as a letter, digit, hex digit, mark or reserved character.
 */
namespace lornevia.net.util.codecs {
   using String = System.String;
public class UriQueryCodec {
   
   static int parseHexDigit(int d) {
      switch (0) {

      default:
         // Masking with 127 keeps the index inside the table. A character that is not a hex digit
         // gives 0, so 'B' gives 11 and 'z' gives 0.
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

   static UriQueryCodec() {
      ascii = new sbyte[ASCII+1];
      hex = "0123456789ABCDEF".ToCharArray();
      for (int c = 'a'; c <= 'z'; c++) {
         ascii[c] = URI_ALPHA;
         ascii[c-'a'+'A'] = URI_ALPHA;
      }
      // The hex flag is OR-ed onto the letter flag so that 'a' to 'f' stay letters.
      for (int c = 'a'; c <= 'f'; c++) {
         ascii[c] |= URI_HEXDIGIT;
         ascii[c-'a'+'A'] |= URI_HEXDIGIT;
      }
      for (int c = '0'; c <= '9'; c++)
         ascii[c] = URI_DIGIT | URI_HEXDIGIT;
      // RFC 2396: unreserved marks and reserved characters.
      foreach (char c in "-_.!~*'()")
         ascii[c] = URI_MARK;
      foreach (char c in ";/?:@&=+$,")
         ascii[c] = URI_RESERVED;
   }

   /// <summary>
   /// Escapes every character but letters, digits and marks as %XX of its UTF-8 bytes, so the
   /// result can stand as a name or value of a query.
   /// </summary>
   public static String encode(String text) {
      if (text == null)
         return null;
      java.lang.StringBuffer sb = new java.lang.StringBuffer(text.Length);
      byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
      for (int i = 0; i < bytes.Length; i++) {
         // A C# byte is unsigned, so b runs from 0 to 255. Bytes of non-ASCII characters fail the
         // b <= 127 test and are escaped, so 'é' becomes "%C3%A9".
         int b = bytes[i];
         // Only letters, digits and marks pass through. Reserved characters are escaped, so '&'
         // becomes "%26".
         if (b <= ASCII && (ascii[b] & (URI_ALPHA | URI_DIGIT | URI_MARK)) != 0)
            sb.append((char)b);
         else
            sb.append(URI_ESCAPE).append(hex[b >> 4]).append(hex[b & 15]);
      }
      return sb.ToString();
   }

   /// <summary>
   /// Replaces each %XX escape by its byte, the bytes read as UTF-8; other characters are kept.
   /// </summary>
   public static String decode(String text) {
      // Text without '%' is returned unchanged, with no round trip through bytes.
      if (text == null || text.IndexOf(URI_ESCAPE) < 0)
         return text;
      System.IO.MemoryStream bytes = new System.IO.MemoryStream(text.Length);
      for (int i = 0; i < text.Length; i++) {
         char c = text[i];
         // A '%' needs two characters after it, so "%41" gives 'A', while a '%' in either of the
         // last two positions is kept as text.
         if (c == URI_ESCAPE && i + 2 < text.Length) {
            bytes.WriteByte((byte)(parseHexDigit(text[i+1]) << 4 | parseHexDigit(text[i+2])));
            i += 2;
         }
         else {
            // Other characters are written as their UTF-8 bytes, so they join the escaped bytes in
            // a single decode at the end.
            byte[] b = System.Text.Encoding.UTF8.GetBytes(new char[]{c});
            bytes.Write(b, 0, b.Length);
         }
      }
      return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
   }


}

}

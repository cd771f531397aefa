using System;
namespace lornevia.net.util {

   using lornevia.util;

   /// <summary>
   /// Loading state of data, stored as an integer code.
   /// </summary>
   public class DataStatus : lornevia.util.IntEnum   {
    
    public static readonly DataStatus Reading;
    public static readonly DataStatus Loading;
    public static readonly DataStatus Ready;
    public static readonly DataStatus Error;
   
   
    private DataStatus(String name, int value): base(name, value) {
    }

    /// <summary>
    /// Any code not matching Ready, Loading or Reading maps to Error.
    /// </summary>
    public static DataStatus fromCode(int code) {
      if (code == DataStatus.Ready.intValue())
         return DataStatus.Ready;
      else if (code == DataStatus.Loading.intValue())
         return DataStatus.Loading;
      else if (code == DataStatus.Reading.intValue())
         return DataStatus.Reading;
      else
         return DataStatus.Error;
   }
}

}

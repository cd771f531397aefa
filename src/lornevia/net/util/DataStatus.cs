using System;
namespace lornevia.net.util {

   using lornevia.util;

   /// <summary>
   /// Loading state of data, stored as an integer code.
   /// </summary>
   public class DataStatus : lornevia.util.IntEnum   {
    
    // The codes rise as loading goes on, so the least advanced of several states is the one with
    // the lowest code; a failed one is below them all.
    public static readonly DataStatus Reading = new DataStatus("Reading", 0);
    public static readonly DataStatus Loading = new DataStatus("Loading", 1);
    public static readonly DataStatus Ready = new DataStatus("Ready", 2);
    public static readonly DataStatus Error = new DataStatus("Error", -1);
   
   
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

using lornevia.xml;
namespace lornevia.data.model
{
public sealed partial class DataReader
{
 /// <summary>
 /// Reads the document element (skipping the declaration, comments and white space before it)
 /// as the data entity the document holds.
 /// </summary>
 [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/text/ParseException;")]
 private DataEntity doRead()
  { if(reader.moveToContent() != XmlNodeType.Element)
      throw new FormatException("No data entity found.");
    return readEntity();
  }
}
} // namespace lornevia.data.model

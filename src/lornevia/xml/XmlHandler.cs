namespace lornevia.xml
{
    /// <summary>
    /// Loads XML files into XPath document trees.
    /// </summary>
    public sealed class XmlHandler
    {
        private XmlHandler()
        {
        }

        /// <summary>
        /// The document of the file, or null when the file is missing or can't be read.
        /// </summary>
        public static lornevia.xml.xpath.XPath.Root loadXmlDocument(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                return null;
            }
            java.io.Reader reader = null;
            try
            {
                reader = new java.io.FileReader(fileName);
                return lornevia.xml.xpath.XPath.Root.read(reader, new XmlNamespaceManager());
            }
            catch (System.Exception e)
            {
                lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(XmlHandler))).warn("Could not load [" + fileName + "] (" + e + ").");
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.close();
                }
            }
        }
    }
}

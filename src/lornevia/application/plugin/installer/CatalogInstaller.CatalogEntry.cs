/*
 * Writes and removes a product's catalog entry, an XML file named after the product identifier in
 * the folder getCatalogInstallLocation returns. install resolves the product's information and
 * builds a Product element holding one Information element, with one child per name in
 * ProductInformation.informationAttributes. It writes the document to a string and then to the
 * file. uninstall deletes that same file if it exists. install checks excludeCatalog and writes
 * nothing when it is true, while uninstall never consults it.
 */
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.xml.xpath;
using com.ms.vjsharp.lang;
using Product = lornevia.c4.Product;

namespace lornevia.application.plugin.installer
{
	public partial class CatalogInstaller
	{
		/// <summary>
		/// Writes the product's catalog entry, &lt;identifier&gt;.xml, into the catalog folder that
		/// getCatalogInstallLocation names, from the product's own information; its location is
		/// stored as an absolute path.
		/// </summary>
		public override void install(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.install() called with [").append(identifier).append("].").ToString());
			if (excludeCatalog())
			{
				logger.debug("Catalog excluded, no action taken.");
			}
			else
			{
				Information information = (Information) Result.resolve(product.getInformation());
				// The loop pairs these values with ProductInformation.informationAttributes by
				// index, so the order here must match that array. A value added here needs its
				// attribute name at the same position.
				AsyncResult[] values = { information.getCompanyName(), information.getCompanyURL(), information.getCompanyPhone(), information.getProductFamily(), information.getProductIdentifier(), information.getProductName(), information.getProductDescription(), information.getProductVersion(), information.getProductLocation(), information.getProductClass(), information.getProductIcon(), information.getProductContainer(), information.getProductArguments(), information.getProductRemote(), information.getPlatformVersions() };
				XPath.Element informationElement = new XPath.Element("Information");
				for (int i = 0; i < ProductInformation.informationAttributes.Length; i++)
				{
					string value = Result.resolveAsString(values[i]);
					if (StringImpl.equals(ProductInformation.informationAttributes[i], ProductInformation.ProductLocation))
					{
						value = lornevia.application.core.utilities.Locator.getAbsolutePath(value);
					}
					XPath.Element element = new XPath.Element(ProductInformation.informationAttributes[i]);
					// A null value becomes an empty element rather than being left out, so every
					// attribute name always appears in the entry.
					element.add(new XPath.Text(value == null ? "" : value));
					informationElement.add(element);
				}
				XPath.Element productElement = new XPath.Element("Product");
				productElement.add(informationElement);
				XPath.Root document = new XPath.Root();
				document.add(productElement);

				string destination = getCatalogInstallLocation();
				// CreateDirectory does nothing when the folder already exists, and it creates any
				// missing parent folders.
				System.IO.Directory.CreateDirectory(destination);
				string file = System.IO.Path.Combine(destination, identifier + ".xml");
				// The XML is built in memory and written in one step. WriteAllText replaces any
				// earlier entry with the same identifier.
				java.io.StringWriter text = new java.io.StringWriter();
				lornevia.xml.XmlWriter writer = new lornevia.xml.XmlWriter(text);
				new XPath.Writer(writer, xmlNSManager).write(document);
				writer.close();
				System.IO.File.WriteAllText(file, text.ToString());
				logger.debug(new java.lang.StringBuffer().append("Catalog entry written to [").append(file).append("].").ToString());
			}
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.install() for [").append(identifier).append("] complete.").ToString());
		}

		/// <summary>
		/// Removes the product's catalog entry from the catalog folder.
		/// </summary>
		public override void uninstall(Product product)
		{
			string identifier = productIdentifier(product);
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.uninstall() called with [").append(identifier).append("].").ToString());
			// The path is built exactly as install builds it, so the file removed is the one
			// install wrote.
			string file = System.IO.Path.Combine(getCatalogInstallLocation(), identifier + ".xml");
			if (System.IO.File.Exists(file))
			{
				System.IO.File.Delete(file);
				logger.debug(new java.lang.StringBuffer().append("Removed [").append(file).append("].").ToString());
			}
			else
			{
				// A missing entry is logged and the call returns normally.
				logger.info("Catalog entry does not exist, no action taken.");
			}
			logger.debug(new java.lang.StringBuffer().append("CatalogInstaller.uninstall() for [").append(identifier).append("] complete.").ToString());
		}

		/// <summary>
		/// Products whose catalog entry comes from elsewhere override this to keep it out.
		/// </summary>
		public virtual bool excludeCatalog()
		{
			return false;
		}
	}
}

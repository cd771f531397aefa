using System;
using System.IO;

namespace lornevia.c4.utilities
{
	public partial class ProductInformation
	{
		/// <summary>
		/// Reads the catalog file "identifier.xml", from the user catalog when it has one, else
		/// from the shared catalog. Returns null when neither has it or it cannot be read.
		/// </summary>
		public static Information getInformation(System.String productIdentifier)
		{
			Information information = null;
			System.String[] folders = new System.String[]{ProductCatalog.getUserCatalogLocation(), ProductCatalog.getSharedCatalogLocation()};
			for (int i = 0; information == null && i < folders.Length; i++)
			{
				System.String file = Path.Combine(folders[i], productIdentifier + ".xml");
				if (File.Exists(file))
				{
					java.io.InputStream stream = null;
					try
					{
						stream = new java.io.FileInputStream(file);
						information = new ProductInformation(stream);
					}
					catch (System.Exception exception)
					{
						logger.log("error", "getInformation(): Could not read [" + file + "] (" + exception + ").");
					}
					finally
					{
						if (stream != null)
						{
							stream.close();
						}
					}
				}
			}
			return information;
		}

		/// <summary>
		/// In key=value form productClass reads like an assembly-qualified name, e.g.
		/// "ClassName=a.B, Assembly=a, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null,
		/// Path=C:\Program Files\A". Returns the trimmed value of the key, or null without it.
		/// </summary>
		private System.String getProductClassAttribute(System.String key)
		{
			System.String value = null;
			System.String productClassValue = (System.String)((CompletedResult)information[ProductClass]).getState();
			System.String[] pairs = productClassValue.Split(',');
			for (int i = 0; value == null && i < pairs.Length; i++)
			{
				int index = pairs[i].IndexOf('=');
				if (index > 0 && pairs[i].Substring(0, index).Trim().Equals(key))
				{
					value = pairs[i].Substring(index + 1).Trim();
				}
			}
			return value;
		}
	}
}

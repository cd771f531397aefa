using lornevia.data;
namespace lornevia.application.data
{
	public partial class C4XmlContext
	{
		/// <summary>Returns the resolver for the bulk data of loaded documents.
		/// <p>Made on first use unless one was set: with the preference
		/// "C4XmlContext.progressive" bulk data is delivered progressively through this context's
		/// relay (files read directly, HTTP through the context's pool of connections), otherwise it
		/// is read when first needed.</p>
		/// </summary>
		/// <returns>The Resolver for <code>DataBulk</code> objects.</returns>
		public virtual C4XmlReader.Resolver getResolver()
		{
			if (resolver == null)
			{
				if (progressive())
				{
					resolver = new NonHttpBulkResolver(this, new ProgressiveRelay(this), new C4XmlReader.Resolver());
				}
				else
				{
					resolver = new C4XmlReader.Resolver();
				}
			}
			return resolver;
		}

		/// <summary>Returns a C4 XML document representing the specified cluster properties.
		/// </summary>
		/// <param name="cluster">The DataCluster containing the properties to be set.</param>
		/// <param name="include">Names of the nodes to write with their ancestors, or null for
		/// all.</param>
		/// <returns>A C4 XML document.</returns>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		public virtual System.String build(DataCluster cluster, System.String[] include)
		{
			java.io.StringWriter text = new java.io.StringWriter();
			getWriter().write(text, cluster.getRoot(), include);
			return text.ToString();
		}
	}
}

namespace lornevia.application.core.utilities
{
	public partial class Aliases
	{
		/// <summary>
		/// Registers the class name under the alias; a later pair with the same alias replaces it.
		/// </summary>
		public virtual void  addClass(System.String aliasName, System.String className)
		{
			classAliases.put(aliasName, className);
		}
	}
}

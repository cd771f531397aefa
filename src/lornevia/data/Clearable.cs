namespace lornevia.data
{
	
	/// <summary>  Clearable, objects may be reset
	/// 
	/// </summary>
	/// <version>  1.0
	/// </version>
	/// <since>    1.0
	/// </since>
	public interface Clearable
	{
		
		/// <summary>  Clear the state of this object.
		/// 
		/// </summary>
		void  clear();
	}
}

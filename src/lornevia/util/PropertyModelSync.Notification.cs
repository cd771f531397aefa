namespace lornevia.util
{
	public partial class PropertyModelSync
	{
		/// <summary> Tells the listeners that the property of the name has come.</summary>
		private void  fireAdded(System.String name)
		{
			java.util.EventListener[] invocations = listeners.invocations();
			for (int i = 0; i < invocations.Length; i++)
				((Listener) invocations[i]).propertyAdded(name);
		}
		
		/// <summary> Tells the listeners that the property of the name has gone.</summary>
		private void  fireRemoved(System.String name)
		{
			java.util.EventListener[] invocations = listeners.invocations();
			for (int i = 0; i < invocations.Length; i++)
				((Listener) invocations[i]).propertyRemoved(name);
		}
	}
}

/*
 * An EventObject carrying the VolumeCurrencyChange entries it was built with. size and get read
 * that array directly, so a bad index throws.
 */
namespace lornevia.imaging.volume
{
	using java.util;
	
	public class VolumeCurrencyChangeEvent : EventObject {
		private VolumeCurrencyChange[] entries;
		public VolumeCurrencyChangeEvent(System.Object @object, VolumeCurrencyChange[] entries): base(@object) {
			this.entries = entries;
		}
		public virtual int size()
		{
			return entries.Length;
		}
		public virtual VolumeCurrencyChange get(int index)
		{
			return entries[index];
		}
	}
	// class definition ends
}

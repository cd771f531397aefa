/*
 * Declares an attachable receiver for volume currency change events.
 */
using com.ms.vjsharp;
using lornevia.core;

namespace lornevia.imaging.volume
{
	public interface VolumeCurrencyAttachable : Attachable
	{
		void occurred(object sender, VolumeCurrencyChangeEvent e);
	}
}

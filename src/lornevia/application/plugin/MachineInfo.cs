using System;
using lornevia.c4.utilities.context;

namespace lornevia.application.plugin
{
	/// <summary>
	/// Puts the details of the machine the product runs on into a product context, as the
	/// unfixed Machine attributes of MachineContext.
	/// </summary>
	public sealed class MachineInfo
	{
		private MachineInfo()
		{
		}

		/// <summary>
		/// Sets Machine.Name to the machine's network name; the licence requests read it as the
		/// host id.
		/// </summary>
		public static void populateContext(lornevia.c4.utilities.Context context)
		{
			context.put(MachineContext.NAME, System.Environment.MachineName);
		}
	}
}

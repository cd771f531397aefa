namespace lornevia.c4.utilities.context {

	/// <summary>*
	/// Provides initialization and access to a &lt;code&gt;Machine&lt;/code&gt; context.
	/// &lt;p&gt;
	/// All attributes defined in this context are &lt;i&gt;Unfixed&lt;/i&gt; attributes and as such are locally
	/// defined, for further details refer to the &lt;code&gt;Context&lt;/code&gt; class.
	/// @version 2001.0125
	/// </summary>
	public class MachineContext {
		/*
		* The Machine attribute for the name. This attribute specifies the machine name of the device.
		* @since C4-1.0
		*/
		public const System.String NAME = "Machine.Name";
		/*
		* The Machine attribute for the address. This attribute specifies the IP address of the device.
		* @since C4-1.0
		*/
		public const System.String ADDRESS = "Machine.Address";
		/*
		* The Machine attribute for the physical memory. This attribute specifies the number of physical RAM
		* bytes available on the device.
		* @since C4-1.0
		*/
		public const System.String PHYSICAL_MEMORY = "Machine.PhysicalMemory";
		/*
		* The Machine attribute for the virtual memory. This attribute specifies the size of the process heap,
		* this is the number of physical RAM bytes accessible for process usage.
		* @since C4-1.0
		*/
		public const System.String VIRTUAL_MEMORY = "Machine.VirtualMemory";
		/*
		* The Machine attribute for the monitor resolution. This attribute specifies a list of supported
		* video resolutions. the list is an &lt;code&gt;xpath&lt;/code&gt; reference to another context.
		* @since C4-1.0
		*/
		public const System.String MONITOR_RESOLUTIONS = "Machine.MonitorResolutions";
		/*
		* The Machine attribute for the cpu identifier. This attribute specifies the CPUs unique identifier.
		* @since C4-1.0
		*/
		public const System.String CPU_ID = "Machine.CpuId";
		/*
		* The Machine attribute for the cpu speed. This attribute specifies the CPUs clock speed.
		* @since C4-1.0
		*/
		public const System.String CPU_SPEED = "Machine.CpuSpeed";
	}
}

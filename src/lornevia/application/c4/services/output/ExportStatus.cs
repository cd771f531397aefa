namespace lornevia.application.c4.services.output
{
	/// <summary>
	/// The states of an export through the c4 data output service; a status listener receives the
	/// name of the state (Status.ToString()).
	/// </summary>
	public class ExportStatus
	{
		public sealed class Status : lornevia.util.IntEnum
		{
			public static readonly Status unknown = new Status("unknown", 0);
			public static readonly Status inprocess = new Status("inprocess", 1);
			public static readonly Status succeeded = new Status("succeeded", 2);
			public static readonly Status failed = new Status("failed", 3);
			public static readonly Status cancelled = new Status("cancelled", 4);

			private Status(string name, int value) : base(name, value)
			{
			}
		}
	}
}

namespace lornevia.toolkit.database
{
	using lornevia.data.model;
	using lornevia.toolkit;

	public partial class DatabaseConnection
	{
		/// <summary>
		/// Connects to the database server (dbserver.exe, started on the root when it is not
		/// running yet), opens the session and reads the schema of the root into the infoset.
		/// </summary>
		public DatabaseConnection(string service, Postmaster postmaster, string root, Infoset infoset)
			: base(service, 3, 8, postmaster, new object[] { root })
		{
			this.root = root;
			this.records = new Record.Cache();
			this.sn = new Session(this);
			this.schema = new Schema(this, infoset);
		}
	}
}

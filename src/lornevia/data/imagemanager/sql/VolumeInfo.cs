/*
 * Derives a volume's ID, file path and URI path from a level-5 row, upper-casing the ID from the
 * first level-5 column. The path gains a trailing platform separator, and uriPath uses forward
 * slashes. For example, with a backslash separator, "D:\vol" gives path "D:\vol\" and uriPath
 * "D:/vol".
 */
namespace lornevia.data.imagemanager.sql
{
	public partial class VolumeInfo
	{
		public readonly string volumeID,
			path,
			uriPath;

		public VolumeInfo(SqlIndexerSchema.SqlValueSet row, SqlDb db)
		{
			DbColumn[] vc = db.getColumns(5);
			volumeID = SqlIndexerSchema.ToText(row.getValue(vc[0])).ToUpper();
			string path = SqlIndexerSchema.ToText(row.getValue(db.getColumn("VolumePath", 5)));
			if(!path.EndsWith(java.io.File.separator))
			{
				uriPath = path.Replace('\\', '/');
				path = path + java.io.File.separator;
			}
			else
			{
				uriPath = path.Replace('\\', '/').Substring(0, path.Length-1);
			}
			this.path = path;
		}
	}
}

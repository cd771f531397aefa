using lornevia.toolkit;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.imaging
{
	public class Geometry : Proxy, Topology.GeometryExporter
	{
		public Geometry(Connection connection) : base(connection, 0)
		{
		}
	}
}

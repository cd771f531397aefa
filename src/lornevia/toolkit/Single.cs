/*
 * Proxy subclass that takes an explicit handle and overrides destroy with an empty body.
 */
using lornevia;
namespace lornevia.toolkit
{
	public abstract class Single : Proxy
	{
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public Single(Connection connection, int type, int handle) : base(connection, type, handle)
		{
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override void destroy()
		{
		}
	}
}

/*
 * Abstract base for the grey-level trafos. It fixes the id returned by self(), names
 * GreyLevelTransformer as the transformer class and builds an EntireDomainSentry over the host
 * set; subclasses supply the tags and the update logic.
 */
namespace lornevia.imaging
{
	using System.Runtime.CompilerServices;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit.imaging;

	[JavaFlags(1056)]
	public abstract class GlTrafo : ReflectionTrafo
	{
		public GlTrafo(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
		}

		[JavaFlags(20)]
		public sealed override int self()
		{
			return 1074598151;
		}

		[JavaFlags(4)]
		public override java.lang.Class transformer()
		{
			return java.lang.Class.FromType(typeof(GreyLevelTransformer));
		}

		[JavaFlags(4)]
		public override DataSentry initSentry()
		{
			return new EntireDomainSentry(base.host());
		}

		[JavaFlags(24)]
		public const string INVERSE = "INVERSE";
	}
}

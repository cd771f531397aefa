/*
 * Pushes a presentation LUT from the host set into grey-level proxies. A change to tag 2633730 or
 * 2633734, its m_tags, calls updateLut. updateLut passes the host set itself to LutUtil.applyLut,
 * and the inner applier calls setPresentationLUT on each non-null proxy. Unlike the modality and
 * VOI trafos, there is no branch that removes a table.
 */
namespace lornevia.imaging
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.toolkit;
	using lornevia.toolkit.imaging;

	[JavaFlags(32)]
	public class PresentationLUTTrafo : GlTrafo
	{
		public PresentationLUTTrafo(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
			this.applier = new PresentationLUTTrafo.PresentationLutApplier(this);
		}

		[JavaFlags(4)]
		public override int[] attributeTags()
		{
			return m_tags;
		}

		[JavaFlags(4)]
		public override void updateAspect(DataSet origin, int tag, Proxy[] pxs)
		{
			if (origin == null || pxs == null || pxs.Length == 0)
			{
				return;
			}
			// Any other tag is ignored, and a null origin or an empty proxy array returns early.
			switch (tag)
			{
			case 2633730:
			case 2633734:
			{
				this.updateLut(pxs);
				break;
			}
			}
		}

		[JavaFlags(0)]
		public virtual void updateLut(Proxy[] pxs)
		{
			if (pxs == null || pxs.Length == 0)
			{
				return;
			}
			LutUtil.applyLut(base.host(), this.applier, pxs);
		}

		[JavaFlags(24)]
		public static readonly int[] m_tags = new int[]{2633730, 2633734};
		private LutUtil.Applier applier;
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/imaging/LutUtil+Applier;")]
		[JavaFlags(32)]
		public class PresentationLutApplier : LutUtil.Applier
		{
			/// <summary>
			/// calldata must be a Proxy[] and lutData a short[], or the casts throw; null proxies
			/// are skipped.
			/// </summary>
			public virtual void apply(int firstXValue, int numBitsPerDataValue, int lutSize, object lutData, object calldata)
			{
				checked
				{
					Proxy[] pxs = (Proxy[]) calldata;
					for (int i = 0; i < pxs.Length; i++)
					{
						if (pxs[i] == null)
						{
							continue;
						}
						GreyLevelTransformer gl = (GreyLevelTransformer) pxs[i];
						gl.setPresentationLUT(firstXValue, numBitsPerDataValue, (short[]) lutData, lutSize);
					}
				}
			}

			public PresentationLutApplier(PresentationLUTTrafo _outer)
			{
				this.__PresentationLUTTrafo = _outer;
			}

			public virtual object MemberwiseClone()
			{
				object clone = RuntimeHelpers.GetObjectValue(ObjectImpl.clone(this));
				return base.MemberwiseClone();
			}

			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}

			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private PresentationLUTTrafo __PresentationLUTTrafo;
		}
	}
}

/*
 * Keeps GreyLevelTransformer proxies in step with window and VOI LUT values on the host set. Tag
 * 2625616 feeds setVOICenter, and any other tag passed to updateWindowAttrib feeds setVOIWidth.
 * updateLut either hands the nested set at tag 2633744 to LutUtil.applyLut, whose applier installs
 * it with setVOILUT, or drops the LUT and sends center and width again.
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
	public class VOIGLTrafo : GlTrafo
	{
		public VOIGLTrafo(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
			this.applier = new VOIGLTrafo.VoiLutApplier(this);
		}

		[JavaFlags(4)]
		public override int[] attributeTags()
		{
			return m_tags;
		}

		[JavaFlags(4)]
		public virtual void updateWindowAttrib(int tag, GreyLevelTransformer gl)
		{
			if (!base.host().contains(tag) || gl == null)
			{
				return;
			}
			if (tag == 2625616)
			{
				gl.setVOICenter(checked((float) base.host().getDoubleAt(tag, 0)));
			}
			else
			{
				gl.setVOIWidth(checked((float) base.host().getDoubleAt(tag, 0)));
			}
		}

		[JavaFlags(4)]
		public override void updateAspect(DataSet origin, int tag, Proxy[] pxs)
		{
			// Only a null or empty proxy array stops the update; unlike the other two trafos,
			// origin is not checked.
			if (pxs == null || pxs.Length == 0)
			{
				return;
			}
			checked
			{
				switch (tag)
				{
				case 2633730:
				case 2633734:
				case 2633744:
				{
					this.updateLut(pxs);
					break;
				}
				case 2625616:
				case 2625617:
				{
					for (int i = 0; i < pxs.Length; i++)
					{
						if (pxs[i] == null)
						{
							continue;
						}
						GreyLevelTransformer gl = (GreyLevelTransformer) pxs[i];
						this.updateWindowAttrib(tag, gl);
					}
					break;
				}
				}
			}
		}

		[JavaFlags(4)]
		public virtual void updateLut(Proxy[] pxs)
		{
			checked
			{
				// Presence is tested with contains. Without tag 2633744, each non-null proxy drops
				// its VOI LUT and receives center and width from the host again, skipping any
				// value the host lacks.
				if (!base.host().contains(2633744))
				{
					// no VOI LUT
					for (int i = 0; i < pxs.Length; i++)
					{
						if (pxs[i] == null)
						{
							continue;
						}
						GreyLevelTransformer gl = (GreyLevelTransformer) pxs[i];
						gl.removeVOILUT();
						this.updateWindowAttrib(2625616, gl);
						this.updateWindowAttrib(2625617, gl);
					}
				}
				else
				{
					DataSet voiLut = (DataSet) base.host().getAt(2633744, 0, null);
					LutUtil.applyLut(voiLut, this.applier, pxs);
				}
			}
		}

		[JavaFlags(24)]
		public static readonly int[] m_tags = new int[]{2625616, 2625617, 2633744};
		private LutUtil.Applier applier;
		[JavaInterfaces("1;lornevia/imaging/LutUtil+Applier;")]
		[InnerAttribute]
		[JavaFlags(32)]
		public class VoiLutApplier : LutUtil.Applier
		{
			/// <summary>
			/// calldata must be a Proxy[] and lutData a short[], or the casts throw. Each non-null
			/// proxy receives the same table.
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
						gl.setVOILUT(firstXValue, numBitsPerDataValue, (short[]) lutData, lutSize);
					}
				}
			}

			public VoiLutApplier(VOIGLTrafo _outer)
			{
				this.__VOIGLTrafo = _outer;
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

			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private VOIGLTrafo __VOIGLTrafo;
		}
	}
}

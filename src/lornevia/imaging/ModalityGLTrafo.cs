/*
 * Keeps GreyLevelTransformer proxies in step with modality values on the host set. updateAspect
 * sends intercept and scale tag changes to updateRescaleAttrib and LUT-related tag changes to
 * updateLut. updateLut hands the nested set at tag 2633728 to LutUtil.applyLut with the inner
 * applier, which installs the table on each non-null proxy. When there is no nested set, updateLut
 * removes any installed table and sends intercept and scale again. Null proxy entries are skipped
 * throughout.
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
	public class ModalityGLTrafo : GlTrafo
	{
		public ModalityGLTrafo(DataSet host, ContextAspectFactory factory) : base(host, factory)
		{
			this.applier = new ModalityGLTrafo.ModalityLutApplier(this);
		}

		[JavaFlags(4)]
		public override int[] attributeTags()
		{
			return m_tags;
		}

		/// <summary>
		/// Tag 2625618 sets the intercept and any other tag sets the scale, so callers pass only
		/// 2625618 or 2625619. A missing host tag or a null gl does nothing, and the first double
		/// is narrowed to float.
		/// </summary>
		[JavaFlags(4)]
		public virtual void updateRescaleAttrib(int tag, GreyLevelTransformer gl)
		{
			if (!base.host().contains(tag) || gl == null)
			{
				return;
			}
			if (tag == 2625618)
			{
				gl.setModalityIntercept(checked((float) base.host().getDoubleAt(tag, 0)));
			}
			else
			{
				gl.setModalityScale(checked((float) base.host().getDoubleAt(tag, 0)));
			}
		}

		[JavaFlags(4)]
		public override void updateAspect(DataSet origin, int tag, Proxy[] pxs)
		{
			if (origin == null || pxs == null || pxs.Length == 0)
			{
				return;
			}
			checked
			{
				// Tags 2633730 and 2633734 reach updateLut although they are not in m_tags, and
				// all other tags are ignored. Each proxy must be a GreyLevelTransformer or the
				// cast throws.
				switch (tag)
				{
				case 2633730:
				case 2633734:
				case 2633728:
				{
					this.updateLut(pxs);
					break;
				}
				case 2625618:
				case 2625619:
				{
					for (int i = 0; i < pxs.Length; i++)
					{
						if (pxs[i] == null)
						{
							continue;
						}
						GreyLevelTransformer gl = (GreyLevelTransformer) pxs[i];
						this.updateRescaleAttrib(tag, gl);
					}
					break;
				}
				}
			}
		}

		[JavaFlags(0)]
		public virtual void updateLut(Proxy[] pxs)
		{
			checked
			{
				if (pxs == null || pxs.Length == 0)
				{
					return;
				}
				DataSet m = (DataSet) base.host().getAt(2633728, 0, null);
				if (m == null)
				{
					// must check that here since host() values may not
					// be complete when called first
					for (int i = 0; i < pxs.Length; i++)
					{
						if (pxs[i] == null)
						{
							continue;
						}
						GreyLevelTransformer gl = (GreyLevelTransformer) pxs[i];
						gl.removeModalityLUT();
						this.updateRescaleAttrib(2625618, gl);
						this.updateRescaleAttrib(2625619, gl);
					}
				}
				else
				{
					LutUtil.applyLut(m, this.applier, pxs);
				}
			}
		}

		[JavaFlags(24)]
		public static readonly int[] m_tags = new int[]{2625618, 2625619, 2633728};
		private LutUtil.Applier applier;
		[JavaInterfaces("1;lornevia/imaging/LutUtil+Applier;")]
		[JavaFlags(32)]
		[InnerAttribute]
		public class ModalityLutApplier : LutUtil.Applier
		{
			/// <summary>
			/// calldata must be a Proxy[] and lutData a short[], or the casts throw. Every non-null
			/// proxy gets the same table and range values.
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
						gl.setModalityLUT(firstXValue, numBitsPerDataValue, (short[]) lutData, lutSize);
					}
				}
			}

			public ModalityLutApplier(ModalityGLTrafo _outer)
			{
				this.__ModalityGLTrafo = _outer;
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
			private ModalityGLTrafo __ModalityGLTrafo;
		}
	}
}

using java.lang;

using java.io;
using java.awt;
using java.util;
namespace lornevia.application.imaging.utilities
{
	/// <summary>
	/// Three dimensional transform made of a translation, a rotation matrix and scale factors.
	/// </summary>
	public class Xform
	{
		// translation[0] = x-translation
		// translation[1] = y-translation
		// translation[2] = z-translation
		private double[] translation;

		// rotation[0] = xx rotation matrix value
		// rotation[1] = xy
		// rotation[2] = xz
		// rotation[3] = yx
		// rotation[4] = yy
		// rotation[5] = yz
		// rotation[6] = zx
		// rotation[7] = zy
		// rotation[8] = zz
		private double[] rotation;

		// scale factors
		// scaleXYZ[0] = x factor
		// scaleXYZ[1] = y factor
		// scaleXYZ[2] = z factor
		private double[] scaleXYZ;

		/// <summary>
		/// Constructor which sets 
		/// translation = {0,0,0}; 
		/// rotation = {1,0,0,0,1,0,0,0,1}; 
		/// scaleXYZ = {1,1,1} 
		/// </summary>
		public Xform()
		{
			setTranslation(null);
			setRotation(null);
			setScaleXYZ(null);
		}

		// Constructor which allows initialization of Xform
		public Xform(double[] rotat, double[] trans, double[] scale)
		{
			setTranslation(trans);
			setRotation(rotat);
			setScaleXYZ(scale);
		}

		public virtual void setTranslation(double[] trans)
		{
			if (trans == null)
			{
				translation = new double[]{0, 0, 0};
			}
			else
			{
				// Only the first three elements are copied, and any extra ones are ignored. A
				// shorter array throws an index exception.
				translation = new double[]{trans[0], trans[1], trans[2]};
			}
		}

		public virtual void setRotation(double[] rotat)
		{
			if (rotat == null)
			{
				rotation = new double[]{1, 0, 0, 0, 1, 0, 0, 0, 1};
			}
			else
			{
				// Copies exactly nine entries, so a shorter array throws.
				rotation = new double[]{rotat[0], rotat[1], rotat[2], rotat[3], rotat[4], rotat[5], rotat[6], rotat[7], rotat[8]};
			}
		}

		public virtual void setScaleXYZ(double[] scale)
		{
			if (scale == null)
			{
				scaleXYZ = new double[]{1, 1, 1};
			}
			else
			{
				scaleXYZ = new double[]{scale[0], scale[1], scale[2]};
			}
		}

		public virtual double[] getTranslation()
		{
			// Returns the stored array itself, so changes made by the caller alter this transform;
			// the getters below behave the same way.
			return translation;
		}

		public virtual double[] getRotation()
		{
			return rotation;
		}

		public virtual double[] getScaleXYZ()
		{
			return scaleXYZ;
		}

		public virtual Xform makeInverse()
		{
			double[] inv_translation = null , inv_rotation = null , inv_scale = null ;

			inv_translation = new double[3];
			inv_rotation = new double[9];
			inv_scale = new double[3]; // defaults to 0,0,0

			// inv translation
			double[] ot = getTranslation();
			double[] rt = getRotation();
			for (int i = 0; i < inv_translation.Length; i++)
			{
				// A point maps as p' = R * p + t, so p = R^T * p' - R^T * t: the translation is
				// turned back by the transposed rotation. The scale is the view's zoom, which moves
				// no point, so it leaves the translation as it is.
				inv_translation[i] = -(rt[i] * ot[0] + rt[3 + i] * ot[1] + rt[6 + i] * ot[2]);
			}

			// inv rotation
			double[] ro = getRotation();
			for (int i = 0; i < inv_rotation.Length; i++)
			{
			    // Diagonal entries (0, 4, 8) are kept and every off-diagonal entry takes its mirror
			    // across the diagonal; for example, xy takes the value of yx.
			    switch (i)
			    {
				case 0:
				case 4:
				case 8:
				    inv_rotation[i] = ro[i];
				    break;
				default:
				    inv_rotation[i] = ro[(i % 3) * 3 + i / 3];
				    break;
			    }
			}
		    
			// inverse scale
			double[] os = getScaleXYZ();
			for (int i = 0; i < inv_scale.Length; i++)
			{
				// Double division, so a zero scale gives Infinity rather than an exception; a
				// scale of 2 becomes 0.5.
				inv_scale[i] = 1 / os[i];
			}

			// The constructor takes rotation first, then translation, then scale.
			Xform res = new Xform(inv_rotation,inv_translation,inv_scale);
			return res;
		}
	}
}

using com.ms.vjsharp.lang;

namespace lornevia.application.fdm
{
	/// <summary>
	/// This class represents a contour given by a set of points and an include flag
	/// </summary>
	public class Contour
	{
		/// <summary>
		/// Contours hold the points in a float array
		/// </summary>
		private float[] m_coords;

		/// <summary>
		/// True if the contour is include
		/// </summary>
		private bool m_include;

		/// <summary>
		/// The primary contour constructor
		/// Clones the given include flag and point coordintes array
		/// </summary>
		/// <param name="include">the include flag</param>
		/// <param name="coords">the coordinates array</param>
		public Contour(bool include, float[] coords)
		{
			m_include = include;

			// The coordinates must be non-empty and must come in pairs.
			if (coords == null || ((coords.Length % 2) != 0) || (coords.Length == 0))
			{
				throw new java.lang.IllegalArgumentException("Invalid contour coordinates");
			}

			// The coordinates are copied, so later changes to the caller's array do not affect the
			// contour.
			this.m_coords = new float[coords.Length];
			for (int i = 0; i < coords.Length; i++)
			{
				m_coords[i] = coords[i];
			}
		}

		/// <summary>
		/// Returns true if the contour is include
		/// </summary>
		/// <returns>true if the contour is include</returns>
		public virtual bool getInclude()
		{
			return m_include;
		}

		/// <summary>
		/// Returns the contour coordinates array
		/// </summary>
		/// <returns>the contour coordinates array</returns>
		public virtual float[] getCoords()
		{
			// This returns the internal array itself, so changes made by the caller change the
			// contour.
			return m_coords;
		}
	}
}

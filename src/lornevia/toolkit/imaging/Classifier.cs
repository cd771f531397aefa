
namespace lornevia.toolkit.imaging
{
	/// <summary>
	/// Proxy for the server's classification stage. Each input is held locally and also wired on
	/// the server through setInput, so the local field and the server stay in step only if every
	/// change goes through the setters.
	/// </summary>
	public class Classifier : Proxy, Topology.ClassificationExporter
	{
		public static Classifier newInstance(ImagingConnection connection)
		{
			return new Classifier(connection);
		}

		/// <summary>
		/// Message types for Specific messages sent by this proxy: PVX_LABEL tags a wired table
		/// with its colour role, USER_DATA carries an opacity modulation map.
		/// </summary>
		const int PVX_LABEL = 2008;
		const int USER_DATA = 2009;

		Topology.VisibilityFilterExporter vf;
		Topology.PixelTableExporter opacity;
		Topology.PixelTableExporter red;
		Topology.PixelTableExporter green;
		Topology.PixelTableExporter blue;
		Topology.ConstraintExporter lim3;
		Volume.OpacityModulationMap opacityModulation;

		public Classifier(Connection connection)
			: base(connection, Catalog.PR_CLASSIFICATION)
		{
			vf = null; 
			opacity = null; 
			red = null; 
			green = null; 
			blue = null; 
			lim3 = null; 
			opacityModulation = null;
		}

		/// <summary>
		/// Sets the visibility filter to use.
		///    It can be a Bitvol or a Visifilter
		///    </summary>
		///    <param name="vf"> visibility filter to set</param>
		public virtual void setVisibilityFilter(Topology.VisibilityFilterExporter vf)
		{
			// setInput gets the previous proxy and the new one; the field is assigned from its
			// return value rather than from the argument.
			this.vf = (Topology.VisibilityFilterExporter)setInput((Proxy)this.vf, (Proxy)
				vf, Catalog.IO_VISIFILT);
		}

		/// <summary>
		/// Gets visibility filter using.
		///    </summary>
		///    <returns> visibility filter
		/// </returns>
		public virtual Topology.VisibilityFilterExporter getVisibilityFilter()
		{
			return vf;
		}

		/// <summary>
		/// Sets opacity table to use.
		///    </summary>
		///    <param name="opacity"> opacity table to set
		/// </param>
		public virtual void setOpacity(Topology.PixelTableExporter opacity)
		{
			// All four pixel tables share the IO_PVX slot, so after wiring, a PVX_LABEL message
			// tells the server which role this handle plays, with the code taken from Pvx.
			this.opacity = (Topology.PixelTableExporter)setInput((Proxy)this.opacity, (Proxy)
				opacity, Catalog.IO_PVX);
			// The label is sent only when a table is set; clearing with null sends no label.
			if (this.opacity != null)
			{
				new Classifier.Specific(this, PVX_LABEL).pack(Classifier.Pvx.Opacity.value).
					pack(((Proxy)this.opacity).handle).send();
			}
		}

		/// <summary>
		/// Gets opacity table using.
		///    </summary>
		///    <returns> opacity table
		/// </returns>
		public virtual Topology.PixelTableExporter getOpacity()
		{
			return opacity;
		}

		/// <summary>
		/// Sets red table to use.
		///    </summary>
		///    <param name="red"> red table to set
		/// </param>
		public virtual void setRed(Topology.PixelTableExporter red)
		{
			this.red = (Topology.PixelTableExporter)setInput((Proxy)this.red, (Proxy)red, Catalog.
				IO_PVX);
			if (this.red != null)
			{
				new Classifier.Specific(this, PVX_LABEL).pack(Classifier.Pvx.Red.value).pack(((Proxy)red).handle
					).send();
			}
		}

		/// <summary>
		/// Gets red table using.
		///    </summary>
		///    <returns> red table
		/// </returns>
		public virtual Topology.PixelTableExporter getRed()
		{
			return red;
		}

		/// <summary>
		/// Sets green table to use.
		///    </summary>
		///    <param name="green"> green table to set
		/// </param>
		public virtual void setGreen(Topology.PixelTableExporter green)
		{
			this.green = (Topology.PixelTableExporter)setInput((Proxy)this.green, (Proxy)green, Catalog.
				IO_PVX);
			if (this.green != null)
			{
				new Classifier.Specific(this, PVX_LABEL).pack(Classifier.Pvx.Green.value).pack(((Proxy)green).handle
					).send();
			}
		}

		/// <summary>
		/// Gets green table using.
		///    </summary>
		///    <returns> green table
		/// </returns>
		public virtual Topology.PixelTableExporter getGreen()
		{
			return green;
		}

		/// <summary>
		/// Sets blue table to use.
		///    </summary>
		///    <param name="blue"> blue table to set
		/// </param>
		public virtual void setBlue(Topology.PixelTableExporter blue)
		{
			this.blue = (Topology.PixelTableExporter)setInput((Proxy)this.blue, (Proxy)blue, Catalog.
				IO_PVX);
			if (this.blue != null)
			{
				new Classifier.Specific(this, PVX_LABEL).pack(Classifier.Pvx.Blue.value).pack(((Proxy)blue).handle
					).send();
			}
		}

		/// <summary>
		/// Gets blue table using.
		///    </summary>
		///    <returns> blue table
		/// </returns>
		public virtual Topology.PixelTableExporter getBlue()
		{
			return blue;
		}

		/// <summary>
		/// Adds an opacity modulation map.
		///    </summary>
		///    <param name="map"> opacity modulation map to add
		/// </param>
		public virtual void addOpacityModulationMap(Volume.OpacityModulationMap map)
		{
			// A null or empty map sends a single zero, and the last stored map is kept rather than
			// cleared, so getLastOpacityModulationMap can still return an earlier map afterwards.
			if (map == null || map.npoints == 0)
			{
				new Classifier.Specific(this, USER_DATA).pack(0).send();
			}
			else
			{
				opacityModulation = map;
				new Classifier.Specific(this, USER_DATA).pack(map).send();
			}
		}

		/// <summary>
		/// Gets last opacity modulation map set.
		///    </summary>
		///    <returns> last opacity modulation map
		/// </returns>
		public virtual Volume.OpacityModulationMap getLastOpacityModulationMap()
		{
			return opacityModulation;
		}

		/// <summary>
		/// Sets constrainer to use.
		///    </summary>
		///    <param name="lim3"> constrainer to set
		/// </param>
		public virtual void setConstrainer(Topology.ConstraintExporter lim3)
		{
			this.lim3 = (Topology.ConstraintExporter)setInput((Proxy)this.lim3, (Proxy)lim3, Catalog
				.IO_3LIM);
		}

		/// <summary>
		/// Gets constrainer using.
		///    </summary>
		///    <returns> constrainer
		/// </returns>
		public virtual Topology.ConstraintExporter getConstrainer()
		{
			return lim3;
		}

		/// <summary>
		/// Colour-role codes sent with PVX_LABEL: 1 opacity, 2 red, 3 green, 4 blue. Each instance
		/// registers itself in ordinals so lookup can map a value back.
		/// </summary>
		public sealed class Pvx : lornevia.toolkit.utility.Ordinal
		{
			/// <summary>
			/// Must be declared before the instances below, since their constructors add to it
			/// during static initialisation.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();

			public static readonly Classifier.Pvx Opacity = new Classifier.Pvx("Opacity", 1);
			public static readonly Classifier.Pvx Red = new Classifier.Pvx("Red", 2);
			public static readonly Classifier.Pvx Green = new Classifier.Pvx("Green", 3);
			public static readonly Classifier.Pvx Blue = new Classifier.Pvx("Blue", 4);

			public static Classifier.Pvx lookup(int value)
			{
				return (Classifier.Pvx)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals);
			}

			private Pvx(string name, int value)
				: base(name, value, ordinals)
			{
			}
		}

		private class Specific : Proxy.Specific
		{
			public Specific(Classifier classifier, int type)
				: base(classifier.me(), type)
			{
			}

			/// <summary>
			/// Pack the OpacityModulationPoint
			///    </summary>
			///    <param name="value"> the OpacityModulationPoint to pack.
			///    </param>
			///    <returns> the same instance of Specific .
			/// </returns>
			public virtual Classifier.Specific pack(Volume.OpacityModulationPoint value)
			{
				// A null point is sent as two zero doubles, so every point takes the same 16
				// bytes.
				if (value != null)
				{
					putDoubleNotAligned(value.mag);
					putDoubleNotAligned(value.opac);
				}
				else
				{
					putDoubleNotAligned(0.0);
					putDoubleNotAligned(0.0);
				}
				return this;
			}
			/// <summary>
			/// Pack the OpacityModulationMap
			///    </summary>
			///    <param name="value"> the OpacityModulationPoint to pack.
			///    </param>
			///    <returns> the same instance of Specific .
			/// </returns>
			public virtual Classifier.Specific pack(Volume.OpacityModulationPoint[] value)
			{
				// Always sends exactly 64 points no matter how many are in use, so the array must
				// have at least 64 elements; a shorter array throws. Unused slots can be null and
				// go out as zeros. For example, 64 points at 16 bytes each make 1024 bytes.
				for (int i = 0; i < 64; i++)
				{
					pack(value[i]);
				}
				return this;
			}
			
			public virtual Classifier.Specific pack(Volume.OpacityModulationMap value)
			{
				// Layout on the wire: a leading 1040, npoints, begin, end, a zero, then the 64
				// fixed points. The caller has already rejected a null map.
				pack(1040);
				pack(value.npoints);
				pack(value.begin);
				pack(value.end);
				pack(0);
				pack(value.points);
				return this;
			}
		}
	}
}

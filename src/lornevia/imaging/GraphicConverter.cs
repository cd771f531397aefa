using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit.imaging;
using static lornevia.toolkit.imaging.Topology;
namespace lornevia.imaging
{
	
	
	/// <summary> Convert graphics to Graphic Annotation module </summary>
	public class GraphicConverter:PortalImpl
	{
		public const string VIEWING_CONTEXT = "#ViewingContext";
		
		private static readonly lornevia.core.Port.Definition[] DEFN = new lornevia.core.Port.Definition[]{new lornevia.core.Port.Definition(Port.GRAPHIC, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}), new lornevia.core.Port.Definition(Port.REGION, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))})};
		
		/// <summary> Aspect keys of the topology and the geometry. </summary>
		private const int TOPOLOGY_ASPECT = 1074598152;
		
		private const int GEOMETRY_ASPECT = 1074598153;
		
		/// <summary> The region currently linked to the graphic annotation. </summary>
		private DataSet region;
		
		/// <summary> The graphics received on the graphic port. </summary>
		private java.util.ArrayList graphics;
		
		private DataSet annotationSet = null;
		
		private ContextAspectFactory context = null;
		
		/// <summary> The port listeners. </summary>
		private Portal.Listener graphicPortSink;
		
		private Portal.Listener regionPortSink;
		
		/// <summary> Default constructor.<p>
		/// Binds the converter to the default viewing context.<p>
		/// </summary>
		public GraphicConverter():this(VIEWING_CONTEXT)
		{
		}
		
		/// <summary>
		/// Listeners are attached only after the context is bound, since both listeners use it.
		/// </summary>
		public GraphicConverter(string contextName):base(DEFN)
		{
			graphics = new java.util.ArrayList(1);
			graphicPortSink = new GraphicPortListener(this);
			regionPortSink = new RegionPortListener(this);
			context = (ContextAspectFactory) ContextBroker.bindToObject(contextName);
			port(Port.GRAPHIC).addListener(graphicPortSink);
			port(Port.REGION).addListener(regionPortSink);
		}
		
		/// <summary>
		/// Creates the annotation set on first use and binds it to the viewing context once; later
		/// calls return the same set.
		/// </summary>
		private DataSet graphicAnnotation()
		{
			if (annotationSet == null)
			{
				annotationSet = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
				context.bind(annotationSet);
			}
			return annotationSet;
		}
		
		public class Port
		{
			/// <summary>Port name.   
			/// Input port for the graphics.
			/// </summary>
			public const string GRAPHIC = "#Graphic";
			
			/// <summary>Port name.   
			/// Input port for one region.
			/// </summary>
			public const string REGION = "#Region";
			
			private Port()
			{
			}
		}
		
		public class GraphicPortListener:Portal.Listener
		{
			private GraphicConverter owner;
			
			public virtual void  connected(Pin pin)
			{
				DataSet graphic = ((DataSet) pin.wire());
				int i, n;
				// A graphic already held by identity is ignored, so connecting the same object
				// twice adds nothing to the sequence.
				for (i = 0, n = this.owner.graphics.size(); i < n; i++)
				{
					if ((object) this.owner.graphics.get(i) == (object) graphic)
					{
						return ;
					}
				}
				// The wired graphic itself is what later lookups compare against, so the sequence
				// holds that object.
				DataSet g = graphic;
				DataSet[] semp;
				if (this.owner.graphicAnnotation().contains(0x700009))
				{
					semp = (DataSet[]) this.owner.graphicAnnotation().get(0x700009).toArray(); //graphic object sequence
				}
				else
				{
					semp = new DataSet[0];
				}
				
				// New graphics go to the front: with two graphics already present, the third
				// becomes element 0 and the others move to 1 and 2.
				DataSet[] ngs = new DataSet[semp.Length + 1];
				ngs[0] = g;
				for (int k = 0; k < semp.Length; k++)
				{
					ngs[k + 1] = semp[k];
				}
				
				this.owner.graphicAnnotation().set(0x700009, ngs); //graphic object sequence
				
				this.owner.graphics.add(g);
			}
			public virtual void  disconnected(Pin pin)
			{
				DataSet graphic = ((DataSet) pin.wire());
				DataSet t = graphic;
				for (int i = 0, n = this.owner.graphics.size(); i < n; i++)
				{
					if ((object) this.owner.graphics.get(i) == (object) graphic)
					{
						DataSet[] oldgs;
						if (this.owner.graphicAnnotation().contains(0x700009))
						{
							oldgs = (DataSet[]) this.owner.graphicAnnotation().get(0x700009).toArray(); //graphic object sequence
						}
						else
						{
							oldgs = new DataSet[0];
						}
						
						// A sequence of exactly one element is dropped entirely rather than left
						// as an empty sequence.
						if (oldgs.Length == 1)
						{
							this.owner.graphicAnnotation().remove(0x700009);
						}
						else
						{
							DataSet[] ngs = new DataSet[oldgs.Length - 1];
							int k = 0;
							for (int j = 0; j < oldgs.Length; j++)
							{
								// Entries are matched by reference against the wired graphic.
								if ((object) oldgs[j] != (object) t)
								{
									ngs[k++] = oldgs[j];
								}
							}
							
							this.owner.graphicAnnotation().set(0x700009, ngs); //graphic object sequence
						}
						
						this.owner.graphics.remove(t);
						break;
					}
				}
			}
			
			public GraphicPortListener(GraphicConverter owner)
			{
				this.owner = owner;
			}
		}
		
		public class RegionPortListener:Portal.Listener
		{
			private GraphicConverter owner;
			
			public virtual void  connected(Pin pin)
			{
				DataSet region = (DataSet) pin.wire();
				// Detaching the old region's bitplane needs the annotation to exist; without the
				// annotationSet check the lookup would create it just to detach.
				if (this.owner.region != null && this.owner.annotationSet != null)
				{
					((Bitplane) this.owner.region.aspects(this.owner.context).@get(TOPOLOGY_ASPECT)).setSource(null);
				}
				
				// A null wire leaves no region linked, and the previous one has already been
				// detached above.
				this.owner.region = region;
				if (this.owner.region != null)
				{
					// The geometry aspect is fetched before the region is bound to the context,
					// and becomes the bitplane's source.
					Geometry graph = (Geometry) this.owner.graphicAnnotation().aspects(this.owner.context).@get(GEOMETRY_ASPECT);
					
					this.owner.context.bind(this.owner.region);
					((Bitplane) this.owner.region.aspects(this.owner.context).@get(TOPOLOGY_ASPECT)).setSource(graph);
				}
			}
			public virtual void  disconnected(Pin pin)
			{
				DataSet rg = (DataSet) pin.wire();
				if (rg != null)
				{
					((Bitplane) this.owner.region.aspects(this.owner.context).@get(TOPOLOGY_ASPECT)).setSource(null);
				}
				// The region is cleared even when the wire was null, so a later connect skips
				// detaching.
				this.owner.region = null;
			}
			
			public RegionPortListener(GraphicConverter owner)
			{
				this.owner = owner;
			}
		}
	}
}

using System;

namespace lornevia.imaging.volume
{
	
	
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataSet = lornevia.data.model.DataSet;
	
	using Color = java.awt.Color;
	using IllegalArgumentException = java.lang.IllegalArgumentException;
	using Math = java.lang.Math;
	using StringBuffer = java.lang.StringBuffer;
	using Integer = java.lang.Integer;
	using Double = java.lang.Double;
	using StringTokenizer = java.util.StringTokenizer;
	
	using Logger = lornevia.util.Logger;
	
	/// <summary> This class implements the enhanced version of the Classification that
	/// allows an arbitrary number of opacity node definitions (as opposed to
	/// a double array with most of its cells set to zero).  This class highlights
	/// the difference between direct Data model access and the older style access
	/// that allowed IVolume to change behind the SDK's back.
	/// 
	/// </summary>
	public partial class ClassificationProxy
	{
		public virtual lornevia.data.model.DataSet getClassification()
		{
			return classification;
		}
		
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(ClassificationProxy)));
		public const System.String msg = "Invalid classification vertix definition.";
		
		private DataSet classification;
		
		public const double COLOR_RANGE = 255;
		public const System.String SEPARATOR = " \t\n\r\f";
		
		private const int RED_MAP_TAG = 537350784;
		private const int GREEN_MAP_TAG = 537350785;
		private const int BLUE_MAP_TAG = 537350786;
		private const int OPACITY_MAP_TAG = 537350787;
		private const int VERTEX_SOURCE_TAG = 537350788;
		
		private double[] opacityMap;
		private double[] redMap;
		private double[] greenMap;
		private double[] blueMap;
		
		// The "master" format storage.
		private System.String[] nodes;
		
		/// <summary>
		/// Cleared only by reset(); once set, the cached maps and nodes are served even after the
		/// data set changes underneath.
		/// </summary>
		private bool upToDate;
		
		/// <summary> This will create a proxy for the classification that will masquerade
		/// (partially) as the old classificaton objects were masquerading.
		/// 
		/// Some problems remain, unfortunately.  Some users may still retrieve low-level
		/// arrays for attributes that may be removed.  There is no sure way to prevent
		/// this.  Hopefully, the methods offered here will mitigate those edge cases.
		/// 
		/// </summary>
		/// <param name="cl">
		/// </param>
		public ClassificationProxy(DataSet cl)
		{
			// The proxy starts empty; the first accessor call runs updateProxy() and fills the
			// cache.
			opacityMap = null;
			redMap = null;
			greenMap = null;
			blueMap = null;
			
			nodes = null;
			
			upToDate = false;
			
			if (cl == null)
			{
				throw new IllegalArgumentException("Null classification.");
			}
			
			classification = cl;
		}
		
		/// <summary> This method returns the number of nodes depending on the underlying representation.</summary>
		public virtual int numNodes()
		{
			int result;
			
			// Vertex data takes precedence over maps, matching updateProxy(). Each opacity map
			// entry is a density/opacity pair, so 8 values give 4 nodes; -1 means neither
			// representation is present.
			if (classification.contains(VERTEX_SOURCE_TAG))
			{
				result = ((System.String[]) classification.get(VERTEX_SOURCE_TAG).toArray()).Length;
			}
			else if (classification.contains(OPACITY_MAP_TAG))
			{
				result = ((double[]) classification.get(OPACITY_MAP_TAG).toArray()).Length / 2;
			}
			else
			{
				result = - 1;
			}
			
			return result;
		}
		
		private void  updateProxy()
		{
			if (upToDate)
			{
				return ;
			}
			
			// Stale arrays are dropped first so that a representation missing from the data set
			// reads as null rather than as the previous value.
			nodes = null;
			opacityMap = redMap = greenMap = blueMap = null;
			
			DataAttribute attribute;
			
			attribute = classification.get(VERTEX_SOURCE_TAG);
			
			if (attribute != null && attribute.size() > 0)
			{
				// We have vertices.
				nodes = (System.String[]) attribute.toArray();
				// Each map is laid out as pairs: [2i] holds the node density and [2i+1] holds the
				// value, so 3 nodes give arrays of length 6.
				opacityMap = new double[nodes.Length * 2];
				redMap = new double[nodes.Length * 2];
				greenMap = new double[nodes.Length * 2];
				blueMap = new double[nodes.Length * 2];
				
				for (int i = 0; i < nodes.Length; i++)
				{
					// A node string is "colour density opacity", separated by whitespace; a node
					// with fewer than three tokens fails in nextToken().
					StringTokenizer tokenizer = new StringTokenizer(nodes[i], SEPARATOR);
					Color color = lornevia.imaging.ImagingUtility.toColor(tokenizer.nextToken());
					// Components are scaled from 0..255 to 0..1, so a red of 255 becomes 1.0 and
					// 128 becomes about 0.502.
					redMap[i * 2 + 1] = color.getRed() / COLOR_RANGE;
					greenMap[i * 2 + 1] = color.getGreen() / COLOR_RANGE;
					blueMap[i * 2 + 1] = color.getBlue() / COLOR_RANGE;
					double density = Double.parseDouble(tokenizer.nextToken());
					// Every map shares the node's density as its x value, so all four maps line up
					// pair by pair.
					opacityMap[i * 2] = redMap[i * 2] = greenMap[i * 2] = blueMap[i * 2] = density;
					opacityMap[i * 2 + 1] = Double.parseDouble(tokenizer.nextToken());
				}
				
				upToDate = true;
				return ;
			}
			
			// No nodes.  The maps define this volume's classification.
			attribute = classification.get(OPACITY_MAP_TAG);
			if (attribute != null && attribute.size() > 0)
			{
				opacityMap = (double[]) attribute.toArray();
			}
			
			attribute = classification.get(RED_MAP_TAG);
			if (attribute != null && attribute.size() > 0)
			{
				redMap = (double[]) attribute.toArray();
			}
			
			attribute = classification.get(GREEN_MAP_TAG);
			if (attribute != null && attribute.size() > 0)
			{
				greenMap = (double[]) attribute.toArray();
			}
			
			attribute = classification.get(BLUE_MAP_TAG);
			if (attribute != null && attribute.size() > 0)
			{
				blueMap = (double[]) attribute.toArray();
			}
			
			upToDate = true;
			return ;
		}
		
		/// <summary> This method replaces the maps defining the classification of the volume with an
		/// equivalent set of vertices derived from their values.  It would have been nicer to
		/// have the maps converted on the fly and placed into new attributes, but that seems
		/// to be difficult to do with the core model.
		/// 
		/// Rather than modify the classification parameter itself, this method answers a new
		/// data set with the new vertex attribute.  This eases any required restorative work
		/// by the caller.
		/// 
		/// </summary>
		/// <param name="cl">the original classification data set (left unchanged)</param>
		/// <returns> a new classification data set with no maps, only a vertex attribute
		/// </returns>
		public static DataSet convertMapsToVertices(DataSet cl)
		{
			// The caller's data set is copied so it is left unchanged; every edit below goes to
			// the copy.
			DataSet result = (DataSet) cl.copy();
			
			System.String[] nodes = null;
			
			DataAttribute attribute = result.get(VERTEX_SOURCE_TAG);
			
			if (attribute != null && attribute.size() > 0)
			{
				// We have vertices.  No need to do more.
				nodes = (System.String[]) attribute.toArray();
			}
			else
			{
				// Try maps.
				attribute = result.get(OPACITY_MAP_TAG);
				if (attribute != null && attribute.size() > 0)
				{
					ClassificationProxy proxy = new ClassificationProxy(result);
					proxy.updateProxy();
					
					double[] opacityMap = proxy.opacityMap;
					double[] redMap = proxy.redMap;
					double[] greenMap = proxy.greenMap;
					double[] blueMap = proxy.blueMap;
					
					nodes = new System.String[opacityMap.Length / 2];
					
					for (int i = 0; i < opacityMap.Length / 2; i++)
					{
						// A colour map shorter than the opacity map falls back to its first value
						// (index 1) for the extra nodes. A null colour map throws here.
						double[] rgb = new double[]{(i >= redMap.Length / 2)?redMap[1]:redMap[2 * i + 1], (i >= greenMap.Length / 2)?greenMap[1]:greenMap[2 * i + 1], (i >= blueMap.Length / 2)?blueMap[1]:blueMap[2 * i + 1]};
						
						double density = opacityMap[2 * i];
						double opacity = opacityMap[2 * i + 1];
						
						nodes[i] = createNode(rgb, density, opacity);
					}
				}
				else
				{
					// Nothing to do.  No maps, no vertices.
					return result;
				}
			}
			
			// Save the new vertex data and remove the maps
			result.beginUpdate();
			try
			{
				result.set(VERTEX_SOURCE_TAG, nodes);
				result.remove(OPACITY_MAP_TAG);
				result.remove(RED_MAP_TAG);
				result.remove(GREEN_MAP_TAG);
				result.remove(BLUE_MAP_TAG);
			}
			finally
			{
				result.endUpdate();
			}
			return result;
		}
		
		/// <summary> This method replaces the vertices that define the classification of the volume with
		/// an equivalent set of maps.
		/// 
		/// Rather than modify the classification parameter itself, this method answers a new
		/// data set with the new map attributes.  This eases any required restorative work
		/// by the caller.
		/// 
		/// </summary>
		/// <param name="cl">the original classification data set (left unchanged)
		/// </param>
		/// <returns> a new classification data set with no vertices, only maps
		/// </returns>
		public static DataSet convertVerticesToMaps(DataSet cl)
		{
			DataSet result = (DataSet) cl.copy();
			
			DataAttribute attribute = result.get(VERTEX_SOURCE_TAG);
			if (attribute != null && attribute.size() > 0)
			{
				// The maps are derived from the original cl, which still holds the vertex
				// attribute removed from the copy below.
				ClassificationProxy proxy = new ClassificationProxy(cl);
				proxy.updateProxy();
				result.beginUpdate();
				try
				{
					result.remove(VERTEX_SOURCE_TAG);
					result.set(OPACITY_MAP_TAG, proxy.opacityMap);
					result.set(RED_MAP_TAG, proxy.redMap);
					result.set(GREEN_MAP_TAG, proxy.greenMap);
					result.set(BLUE_MAP_TAG, proxy.blueMap);
				}
				finally
				{
					result.endUpdate();
				}
			}
			
			return result;
		}
		
		public virtual bool hasVertices()
		{
			this.updateProxy();
			return (nodes != null);
		}
		
		public virtual System.String[] getVertices()
		{
			this.updateProxy();
			return nodes;
		}
		
		public virtual double[] getOpacityMap()
		{
			this.updateProxy();
			return opacityMap;
		}
		
		public virtual double[] getRedMap()
		{
			this.updateProxy();
			return redMap;
		}
		
		public virtual double[] getGreenMap()
		{
			this.updateProxy();
			return greenMap;
		}
		
		public virtual double[] getBlueMap()
		{
			this.updateProxy();
			return blueMap;
		}
		
		/// <summary>This only works if there are vertices to look at. </summary>
		public virtual Color[] getColors()
		{
			this.updateProxy();
			
			Color[] result = null;
			
			if (nodes != null)
			{
				result = new Color[nodes.Length];
				for (int i = 0; i < nodes.Length; i++)
				{
					result[i] = getNodeColor(i);
				}
			}
			return result;
		}
		
		public static System.String createNode(double[] colour, double density, double opacity)
		{
			// Colour components and opacity must be in 0..1; density is not range checked.
			if (colour.Length != 3 || colour[0] < 0 || colour[0] > 1 || colour[1] < 0 || colour[1] > 1 || colour[2] < 0 || colour[2] > 1 || opacity < 0 || opacity > 1)
			{
				throw new IllegalArgumentException("Invalid color or opacity.");
			}
			
			// Components are scaled back to 0..255 and rounded, so 0.5 becomes 128 ("#80").
			System.String buffer = colourToString((int) Math.round(colour[0] * COLOR_RANGE), (int) Math.round(colour[1] * COLOR_RANGE), (int) Math.round(colour[2] * COLOR_RANGE));
			return (new StringBuffer(buffer)).append(" ").append(density).append(" ").append(opacity).ToString();
		}
		
		public static System.String createNode(Color colour, double density, double opacity)
		{
			if (colour == null || opacity < 0 || opacity > 1)
			{
				throw new IllegalArgumentException("Invalid color or opacity.");
			}
			
			return (new StringBuffer(colourToString(colour))).append(" ").append(density).append(" ").append(opacity).ToString();
		}
		
		public static System.String createNode(double red, double green, double blue, double density, double opacity)
		{
			double[] clr = new double[]{red, green, blue};
			return createNode(clr, density, opacity);
		}
		
		public virtual void  setNode(int node, System.String newValue)
		{
			// This writes straight to the data set without resetting upToDate, so cached nodes and
			// maps still hold the old values until reset() is called.
			classification.setAt(VERTEX_SOURCE_TAG, node, newValue);
		}
		
		public static System.String colourToString(int red, int green, int blue)
		{
			if (red < 0 || red > 255 || green < 0 || green > 255 || blue < 0 || blue > 255)
			{
				throw new IllegalArgumentException("Invalid color components.");
			}
			
			int[] color = new int[]{red, green, blue};
			
			StringBuffer result = new StringBuffer("#");
			for (int i = 0; i < 3; i++)
			{
				// Hex digits are uppercase and padded to two per channel, so (10, 255, 0) becomes
				// "#0AFF00".
				System.String nibble = color[i].ToString("X");
				if (nibble.Length == 1)
				{
					result.append("0");
				}
				result.append(nibble);
			}
			
			return result.ToString();
		}
		
		public static System.String colourToString(Color clr)
		{
			return colourToString(clr.getRed(), clr.getGreen(), clr.getBlue());
		}
		
		public virtual void  replaceNodeColour(int node, Color colour)
		{
			// nodes is null when the classification holds only maps, so these edits need vertex
			// data to be loaded first.
			if (node < 0 || node >= nodes.Length)
			{
				logger.error(msg);
				return ;
			}
			
			// Only the cached string is changed; the data set itself is not written.
			nodes[node] = replaceNodeColour(nodes[node], colour);
		}
		
		public virtual void  replaceNodeDensity(int node, double density)
		{
			if (node < 0 || node >= nodes.Length)
			{
				logger.error(msg);
				return ;
			}
			
			nodes[node] = replaceNodeDensity(nodes[node], density);
		}
		
		public virtual void  replaceNodeOpacity(int node, double opacity)
		{
			if (node < 0 || node >= nodes.Length)
			{
				logger.error(msg);
				return ;
			}
			
			nodes[node] = replaceNodeOpacity(nodes[node], opacity);
		}
		
		public static double[] getDoubleArrayNodeColor(System.String node)
		{
			Color clr = getNodeColor(node);
			return new double[]{(((double) clr.getRed()) / COLOR_RANGE), (((double) clr.getGreen()) / COLOR_RANGE), (((double) clr.getBlue()) / COLOR_RANGE)};
		}
		
		public static Color getNodeColor(System.String node)
		{
			StringTokenizer tokenizer = new StringTokenizer(node, SEPARATOR);
			return lornevia.imaging.ImagingUtility.toColor(tokenizer.nextToken());
		}
		
		public virtual Color getNodeColor(int node)
		{
			this.updateProxy();
			return getNodeColor(nodes[node]);
		}
		
		public static double getNodeDensity(System.String node)
		{
			StringTokenizer tokenizer = new StringTokenizer(node, SEPARATOR);
			tokenizer.nextToken();
			
			return Double.parseDouble(tokenizer.nextToken());
		}
		
		public virtual double getNodeDensity(int node)
		{
			this.updateProxy();
			// These read the maps rather than the node strings, so they work for both the vertex
			// and the map representations.
			return opacityMap[2 * node];
		}
		
		public static double getNodeOpacity(System.String node)
		{
			StringTokenizer tokenizer = new StringTokenizer(node, SEPARATOR);
			tokenizer.nextToken();
			tokenizer.nextToken();
			return Double.parseDouble(tokenizer.nextToken());
		}
		
		public virtual double getNodeOpacity(int node)
		{
			this.updateProxy();
			return opacityMap[2 * node + 1];
		}
		
		public virtual void  reset()
		{
			// The next accessor call rebuilds nodes and maps from the data set.
			upToDate = false;
		}
		public override System.String ToString()
		{
			return base.ToString();
		}
	} // ClassificationProxy
}

using System;

namespace lornevia.imaging.volume
{
	using Color = java.awt.Color;
	using Vector = lornevia.toolkit.utility.Vector;
	
	/// <summary> The node string edits ("colour density opacity") and the node as a point.</summary>
	public partial class ClassificationProxy
	{
		/// <summary> The node with its colour replaced; density and opacity stay as written.</summary>
		public static System.String replaceNodeColour(System.String node, Color colour)
		{
			return createNode(colour, getNodeDensity(node), getNodeOpacity(node));
		}
		
		/// <summary> The node with its density replaced; colour and opacity stay as written.</summary>
		public static System.String replaceNodeDensity(System.String node, double density)
		{
			return createNode(getNodeColor(node), density, getNodeOpacity(node));
		}
		
		/// <summary> The node with its opacity replaced; colour and density stay as written.</summary>
		public static System.String replaceNodeOpacity(System.String node, double opacity)
		{
			return createNode(getNodeColor(node), getNodeDensity(node), opacity);
		}
		
		/// <summary> The node as a (density, opacity) point.</summary>
		public virtual Vector getOpacityNode(int node)
		{
			return new Vector(getNodeDensity(node), getNodeOpacity(node));
		}
	}
}

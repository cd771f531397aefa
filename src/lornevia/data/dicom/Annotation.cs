using java.lang;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	/// <summary> Constants for annotation instance.</summary>
	public sealed class Annotation
	{
		/// <summary> YES type for <code> CS </code> attribute.</summary>
		public const System.String Yes = "Y";
		
		/// <summary> NO type for <code> CS </code> attribute.</summary>
		public const System.String No = "N";
		
		/// <summary> TRUE value.</summary>
		public const System.String True = "TRUE";
		
		/// <summary> FALSE value.</summary>
		public const System.String False = "FALSE";
		
		/// <summary> Angular shape.</summary>
		public const System.String Angle = "ANGLE";
		
		/// <summary> Supplementary angular shape.</summary>
		public const System.String SupplementaryAngle = "SUPPLANGLE";
		
		/// <summary> Closed or open arc, as described by three points.</summary>
		public const System.String Arc = "ARC";
		
		/// <summary> Circle, as defined by center and an endpoint.</summary>
		public const System.String Circle = "CIRCLE";
		
		/// <summary> Contour, as defined by a set of n vertices.</summary>
		public const System.String Contour = "CONTOUR";
		
		/// <summary> Ellipse, as defined by a focus and two endpoints of axes.</summary>
		public const System.String Ellipse = "ELLIPSE";
		
		/// <summary> Points determined by interpolation.</summary>
		public const System.String Interpolated = "INTERPOLATED";
		
		/// <summary> Marker graphics.</summary>
		public const System.String Marker = "MARKER";
		
		/// <summary> Point, defined by a pair of numbers.</summary>
		public const System.String Point = "POINT";
		
		/// <summary> Polygon, as defined by a set of n vertices.</summary>
		public const System.String Polygon = "POLYGON";
		
		/// <summary> Polyline, as defined by a set of n vertices.</summary>
		public const System.String Polyline = "POLYLINE";
		
		/// <summary> Polysegment, as define by a set of n/2 bisegments.</summary>
		public const System.String Polysegment = "POLYSEGMENT";
		
		/// <summary> Rectangle, as defined by opposite corner pair.</summary>
		public const System.String Rectangle = "RECTANGLE";
		
		/// <summary> Display transformation.</summary>
		public const System.String Display = "DISPLAY";
		
		/// <summary> Pixel transformation.</summary>
		public const System.String Pixel = "PIXEL";
		
		/// <summary> Window transformation.</summary>
		public const System.String Window = "WINDOW";
		
		/// <summary> Site_based transformation.</summary>
		public const System.String Site = "SITE";
		
		/// <summary> Dashed line.</summary>
		public const System.String Dashed = "DASHED";
		
		/// <summary> Dotted line.</summary>
		public const System.String Dotted = "DOTTED";
		
		/// <summary> Dashed-dotted line.</summary>
		public const System.String DashedDotted = "DASHEDDOTTED";
		
		/// <summary> Filled solid line.</summary>
		public const System.String Solid = "SOLID";
		
		/// <summary> Connect points by straight lines.</summary>
		public const System.String Linear = "LINEAR";
		
		/// <summary> Smooth curve through points.</summary>
		public const System.String Smooth = "SMOOTH";
		
		/// <summary> Curve through points, defined by 3-degree 2-dimensional equation.</summary>
		public const System.String Quadric = "QUADRIC";
		
		/// <summary> An opaque shading.</summary>
		public const System.String Opaque = "OPAQUE";
		
		/// <summary> A partially transparent shading.</summary>
		public const System.String Semitransparent = "SEMITRANSPARENT";
		
		/// <summary> An transparent shading.</summary>
		public const System.String Transparent = "TRANSPARENT";
		
		/// <summary> Stipple-type background.</summary>
		public const System.String Stipple = "STIPPLE";
		
		/// <summary> Alpha blending of colors, Opaque mode as value 1.0.</summary>
		public const System.String AlphaBlending = "ALPHABLENDING";
		
		/// <summary> No line cap style.</summary>
		public const System.String LineCapNone = "NONE";
		
		/// <summary> Flat line cap style, with both line ends finishing with 90-degree angle edges.</summary>
		public const System.String LineCapFlat = "FLAT";
		
		/// <summary> Rounded line cap style, with both line ends finishing with the same radius of halved line width.</summary>
		public const System.String LineCapRound = "ROUND";
		
		/// <summary> Square line cap style, with both line ends finishing with 90-degree angle edges extended by halved line width.</summary>
		public const System.String LineCapSquare = "SQUARE";
		
		/// <summary> Triangular line cap style, with both line ends finishing with a triangular shape with base equal to twice the line width and height equal to the line width.</summary>
		public const System.String LineCapTriangle = "TRIANGLE";
		
		/// <summary> No anchor end of line cap style.</summary>
		public const System.String LineCapNoAnchor = "NOANCHOR";
		
		/// <summary> Adjustable arrow line cap style.</summary>
		public const System.String LineCapAdjustableArrow = "ADJUSTABLEARROW";
		
		/// <summary> Arrow line cap style, Triangle type for the anchor point.</summary>
		public const System.String LineCapArrowAnchor = "ARROWANCHOR";
		
		/// <summary> Diamond line cap style, with both line endings at each end of the line and with twice the line width lengths in each dimension.</summary>
		public const System.String LineCapDiamondAnchor = "DIAMONDANCHOR";
		
		/// <summary> Round anchor end of line cap style.</summary>
		public const System.String LineCapRoundAnchor = "ROUNDANCHOR";
		
		/// <summary> Square anchor end of line cap style.</summary>
		public const System.String LineCapSquareAnchor = "SQUAREANCHOR";
		
		/// <summary> Text is aligned to left/down of the current text anchor point.</summary>
		public const System.String BaseLeft = "BASELEFT";
		
		/// <summary> Text is centered on the current text anchor point.</summary>
		public const System.String BaseCenter = "BASECENTER";
		
		/// <summary> Text is aligned to right/down of the current text anchor point.</summary>
		public const System.String BaseRight = "BASERIGHT";
		
		/// <summary> Text is aligned to left/down of the current text anchor point.</summary>
		public const System.String BottomLeft = "BOTTOMLEFT";
		
		/// <summary> Text is centered on the current text anchor point.</summary>
		public const System.String BottomCenter = "BOTTOMCENTER";
		
		/// <summary> Text is aligned to right/bottom of the current text anchor point.</summary>
		public const System.String BottomRight = "BOTTOMRIGHT";
		
		/// <summary> Text is aligned to left of the current text anchor point.</summary>
		public const System.String CenterLeft = "CENTERLEFT";
		
		/// <summary> Text is centered on the current text anchor point.</summary>
		public const System.String Center = "CENTER";
		
		/// <summary> Text is aligned to right of the current text anchor point.</summary>
		public const System.String CenterRight = "CENTERRIGHT";
		
		/// <summary> Text is aligned to left/up of the current text anchor point.</summary>
		public const System.String TopLeft = "TOPLEFT";
		
		/// <summary> Text is centered on the current text anchor point.</summary>
		public const System.String TopCenter = "TOPCENTER";
		
		/// <summary> Text is aligned to right/up of the current text anchor point.</summary>
		public const System.String TopRight = "TOPRIGHT";
		
		/// <summary> Down.</summary>
		public const System.String Down = "DOWN";
		
		/// <summary> Left.</summary>
		public const System.String Left = "LEFT";
		
		/// <summary> Right.</summary>
		public const System.String Right = "RIGHT";
		
		/// <summary> Up.</summary>
		public const System.String Up = "UP";
		
		/// <summary> Index.</summary>
		public const System.String Index = "INDEX";
		
		/// <summary> Intersect.</summary>
		public const System.String Intersect = "INTERSECT";
		
		/// <summary> Ignore.</summary>
		public const System.String Ignore = "IGNORE";
		
		/// <summary> Project.</summary>
		public const System.String Project = "PROJECT";
		
		/// <summary> None.</summary>
		public const System.String None = "NONE";
		
		/// <summary> System-reserved name for font setting.</summary>
		public const System.String System = "SYSTEM";
		
		/// <summary> Arial font description.</summary>
		public const System.String Arial = "-14-0-0-0-400-0-0-0-1-0-0-0-0-0-Arial-";
		
		/// <summary> For Arial font, bold style.</summary>
		public const System.String Bold = "BOLD";
		
		/// <summary> For Arial font, italic style.</summary>
		public const System.String Italic = "ITALIC";
		
		/// <summary> For Arial font, underline style.</summary>
		public const System.String Underline = "UNDERLINE";

		/// <summary> For Arial font, bold-italic style.</summary>
		public const System.String BoldItalic = "BOLDITALIC";

		/// <summary> For Arial font, bold-underline style.</summary>
		public const System.String BoldUnderline = "BOLDUNDERLINE";
		
		/// <summary> For Arial font, bold-italic-underline style.</summary>
		public const System.String BoldItalicUnderline = "BOLDITALICUNDERLINE";
		
		/// <summary> For Arial font, italic-underline style.</summary>
		public const System.String ItalicUnderline = "ITALICUNDERLINE";
		
		/// <summary> Graphic color.</summary>
		public const System.String GraphicForeground = "graphic.foreground";
		
		/// <summary> Visibility of graphic.</summary>
		public const System.String GraphicVisibility = "graphic.visibility";
		
		/// <summary> Visibility of graphic marker.</summary>
		public const System.String GraphicMarkerVisibility = "graphicmarker.visibility";
		
		/// <summary> Visibility of text.</summary>
		public const System.String TextVisibility = "text.visibility";
		
		/// <summary> Visibility of anchor point.</summary>
		public const System.String AnchorPointVisibility = "text.anchorpointvisibility";
		
		/// <summary> Visibility of bounding box.</summary>
		public const System.String BoundingBoxVisibility = "text.boundingboxvisibility";
		
		/// <summary> Font of text.</summary>
		public const System.String TextFont = "text.font";
		
		/// <summary> Color of text.</summary>
		public const System.String TextForeground = "text.foreground";
		
		/// <summary> Color of text's background.</summary>
		public const System.String TextBackground = "text.background";
		
		/// <summary> Color of text's shadow.</summary>
		public const System.String TextShadow = "text.shadow";
		
		/// <summary> Default value for text font.</summary>
		public const System.String TextFontDefault = "-14-0-0-0-400-0-0-0-1-0-0-0-0-0-Arial-";
		public Annotation()
		{
		}
		
		/// <summary> Constants for graphic transformation order.</summary>
		public sealed class GraphicTransformationOrder
		{
			/// <summary> Screen applied.</summary>
			public const System.String SCREEN = "SCREEN";
			
			/// <summary> Local values applied.</summary>
			public const System.String LOCAL = "LOCAL";
			public GraphicTransformationOrder()
			{
			}
		}
	}
}

/*
 * Turns a list of colour names into a 256-entry gradient of packed RGB values, either as ints or
 * as "#RRGGBB" strings. Neighbouring colours are joined by linear per-channel blends, and the
 * helper overloads convert between colour objects, 24-bit ints and hex names.
 */
using lornevia.toolkit.utility ;


namespace lornevia.application.imaging.utilities
{
  /// Utility class 
  /// encapsulates various standard formats of a colour
  ///
  public partial class Colour
  {
    public Colour()
    {
    }

    public const int COLOUR_SCHEME_VIEWER = 0;
    public const int COLOUR_SCHEME_ALPHA_FUSION = 1;
    public const int COLOUR_SCHEME_3D = 2;

    private const string BLACK = "#000000" ;
    private const  int RED = 24 ;
    private const int GRN = 16 ;
    private const int BLU = 8 ;


    public static string[] expandMap(string[] colours)
    {
      string[] result;
      
      // Forward to a more complex expander
      int[] resultTmp = convertAndExpandMap(colours);
      result = new string[resultTmp.Length];
      for (int _i = 0; _i < resultTmp.Length; ++_i)
        result[_i] = Colour.colour(resultTmp[_i]);
      
      return result;
    }

    /// <summary>
    /// The first n-1 segments get (256 + n - 1) / n entries each and the last segment takes the
    /// rest, so with three colours the segments are 86 and 170 entries. A single colour becomes a
    /// gradient from black to it over all 256 entries. The final entry is then overwritten with the
    /// last colour itself, because each blend stops just short of its end colour.
    /// </summary>
    public static int[] convertAndExpandMap(string[] colours)
    {
      if (colours.Length == 1)
      {
        colours = new string[] { BLACK, colours[0] } ;
      }

      int[] expandedMap = new int[256];

      int index = 0 ;
      int colourSegmentSize = (expandedMap.Length + colours.Length - 1) / colours.Length ;

      java.awt.Color minColour = colour(colours[0]) ;

      for (int i = 1; i < colours.Length; ++i)
      {
        if (i == colours.Length - 1) 
        {
          colourSegmentSize = expandedMap.Length - index ;
        }

        java.awt.Color maxColour = colour(colours[i]) ;

        expandedMap[index++] = colour(minColour) ;

        for (int j = 1; j < colourSegmentSize; ++j)
        {
          float f = (float)j / (float)colourSegmentSize ;
          expandedMap[index++] = colour(blend(minColour, maxColour, f)) ;
        }

        minColour = maxColour ;
      }

      expandedMap[expandedMap.Length - 1] = colour(colour(colours[colours.Length-1])) ;

      return expandedMap ;
    }

    public static java.awt.Color colour(string name)
    {
      return Color.fromName(name);
    }

    /// <summary>
    /// The packed RGB value of a colour (no alpha).
    /// </summary>
    public static int colour(java.awt.Color colour)
    {
      return colour.getRGB() & 0xFFFFFF;
    }

    /// <summary>
    /// The "#RRGGBB" name of a packed RGB value.
    /// </summary>
    public static string colour(int rgb)
    {
      return "#" + (rgb & 0xFFFFFF).ToString("X6");
    }

    /// <summary>
    /// f runs from 0 up to but not including 1, and each channel is truncated, so blending a red of
    /// 0 toward 255 at f = 0.5 gives 127.
    /// </summary>
    private static java.awt.Color blend(java.awt.Color a, java.awt.Color b, float f)
    {
      // Blends each channel separately, so no channel can spill into the next.
      int red = (int)(a.getRed() + f * (b.getRed() - a.getRed()));
      int green = (int)(a.getGreen() + f * (b.getGreen() - a.getGreen()));
      int blue = (int)(a.getBlue() + f * (b.getBlue() - a.getBlue()));
      return new java.awt.Color(red, green, blue) ;
    }
  }
}

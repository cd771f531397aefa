/*
 * Holds a list of colour names together with its expanded 256-entry packed RGB gradient, and
 * equality and hashing use that gradient.
 */
using System ;

namespace lornevia.application.imaging.utilities
{
  /// Representation of a true colour mapping
  ///
  public class ColourMap
  {
    private string[] colourMap;
    private int[] internalColourMap;
    private int hash;

    public ColourMap(string[] colourMap)
    {
      initialize(colourMap);
    }

    /// <summary>
    /// Maps are equal when their expanded gradients match entry by entry, even if their name lists
    /// differ.
    /// </summary>
    public override bool Equals(object o)
    {
      bool result;
      if (o is ColourMap == false)
        result = false;
      else
      {
        ColourMap other = (ColourMap)o;
        result = true;
        for (int i = 0; i < internalColourMap.Length && result; ++i)
          if (internalColourMap[i] != other.internalColourMap[i])
            result = false;
      }
      return result;
    }

    public override int GetHashCode()
    {int result;
      result = hash;

      return result;
    }

    public virtual string[] getColourMap()
    {
      return colourMap;
    }

    public virtual string[] getExpandedColourMap()
    {
      // Builds a new array of "#RRGGBB" strings on each call.
      String[] copied = new System.String[256];
      for (int i = 0; i < 256; ++i)
        copied[i] = Colour.colour(internalColourMap[i]);
      
      return copied;
    }

    public virtual void setColourMap(string[] colourMap)
    {
      initialize(colourMap);
    }

    private void initialize(string[] colourMap)
    {
      this.colourMap = colourMap;

      // An empty name list gives an all-black map instead of going through
      // Colour.convertAndExpandMap.
      if (this.colourMap.Length > 0)
      {
        internalColourMap = Colour.convertAndExpandMap(this.colourMap);
      }
      else
      {
        int i;
        this.internalColourMap = new int[256];
        for (i = 0; i < internalColourMap.Length; ++i)
          internalColourMap[i] = 0;
      }
      calculateHash();
    }

    /// <summary>
    /// The hash is the sum of all 256 entries, so maps that are equal under Equals share a hash.
    /// </summary>
    private void calculateHash()
    {
      hash = 0;
      for (int i = 0; i < internalColourMap.Length; ++i) hash += internalColourMap[i];
    }
  }
}

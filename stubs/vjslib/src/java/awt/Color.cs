// Stand-in for the J# runtime (vjslib): java.awt.Color, an sRGB colour held as one packed ARGB int (alpha in the top
// byte, then red, green, blue).
namespace java.awt
{
    /// <summary>
    /// Packs the colour into one opaque ARGB int at construction, and the channel getters, Equals,
    /// GetHashCode and ToString all read that int; RGBtoHSB, HSBtoRGB and getColor are static
    /// helpers that work without an instance. Of java.awt.Color's upper-case constants, this stub
    /// has only BLACK; java.awt.Color also has WHITE, RED, LIGHT_GRAY and the others.
    /// </summary>
    public class Color
    {
        public static readonly Color white = new Color(255, 255, 255);
        public static readonly Color lightGray = new Color(192, 192, 192);
        public static readonly Color gray = new Color(128, 128, 128);
        public static readonly Color darkGray = new Color(64, 64, 64);
        public static readonly Color black = new Color(0, 0, 0);
        public static readonly Color BLACK = black;
        public static readonly Color red = new Color(255, 0, 0);
        public static readonly Color pink = new Color(255, 175, 175);
        public static readonly Color orange = new Color(255, 200, 0);
        public static readonly Color yellow = new Color(255, 255, 0);
        public static readonly Color green = new Color(0, 255, 0);
        public static readonly Color magenta = new Color(255, 0, 255);
        public static readonly Color cyan = new Color(0, 255, 255);
        public static readonly Color blue = new Color(0, 0, 255);

        private readonly int value;

        /// <summary>Each component 0..255; any other value is refused.</summary>
        public Color(int r, int g, int b)
        {
            string bad = "";
            if (r < 0 || r > 255)
            {
                bad += " Red";
            }
            if (g < 0 || g > 255)
            {
                bad += " Green";
            }
            if (b < 0 || b > 255)
            {
                bad += " Blue";
            }
            if (bad.Length > 0)
            {
                throw new java.lang.IllegalArgumentException("Color parameter outside of expected range:" + bad);
            }
            value = unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;
        }

        /// <summary>Red in bits 16-23, green in 8-15, blue in 0-7; opaque.</summary>
        public Color(int rgb)
        {
            value = unchecked((int)0xff000000) | rgb;
        }

        /// <summary>Each component 0.0..1.0, rounded to the nearest of 0..255.</summary>
        public Color(float r, float g, float b)
            : this(toByte(r), toByte(g), toByte(b))
        {
        }

        private static int toByte(float f)
        {
            if (f < 0f || f > 1f)
            {
                // This message names no component, unlike java.awt.Color, whose float constructor
                // appends " Red", " Green" or " Blue" as the int constructor does.
                throw new java.lang.IllegalArgumentException("Color parameter outside of expected range");
            }
            return (int)(f * 255 + 0.5);
        }

        public virtual int getRed()
        {
            return (value >> 16) & 0xff;
        }

        public virtual int getGreen()
        {
            return (value >> 8) & 0xff;
        }

        public virtual int getBlue()
        {
            return value & 0xff;
        }

        /// <summary>The packed ARGB value.</summary>
        public virtual int getRGB()
        {
            return value;
        }

        /// <summary>The colour whose packed RGB (decoded as Integer.decode does) is the system property nm; null when
        /// there is no such property or it isn't a number.</summary>
        public static Color getColor(string nm)
        {
            string v = nm == null || nm.Length == 0 ? null : java.lang.System.getProperty(nm);
            if (v == null)
            {
                return null;
            }
            int i;
            try
            {
                i = java.lang.Integer.decode(v).intValue();
            }
            catch (java.lang.NumberFormatException)
            {
                return null;
            }
            return new Color((i >> 16) & 0xff, (i >> 8) & 0xff, i & 0xff);
        }

        /// <summary>Hue, saturation and brightness (each 0..1) of an RGB colour, into hsbvals or a new array.</summary>
        public static float[] RGBtoHSB(int r, int g, int b, float[] hsbvals)
        {
            if (hsbvals == null)
            {
                hsbvals = new float[3];
            }
            int cmax = System.Math.Max(r, System.Math.Max(g, b));
            int cmin = System.Math.Min(r, System.Math.Min(g, b));
            float brightness = cmax / 255.0f;
            float saturation = cmax != 0 ? (cmax - cmin) / (float)cmax : 0;
            float hue;
            if (saturation == 0)
            {
                hue = 0;
            }
            else
            {
                float redc = (cmax - r) / (float)(cmax - cmin);
                float greenc = (cmax - g) / (float)(cmax - cmin);
                float bluec = (cmax - b) / (float)(cmax - cmin);
                if (r == cmax)
                {
                    hue = bluec - greenc;
                }
                else if (g == cmax)
                {
                    hue = 2.0f + redc - bluec;
                }
                else
                {
                    hue = 4.0f + greenc - redc;
                }
                hue = hue / 6.0f;
                if (hue < 0)
                {
                    hue = hue + 1.0f;
                }
            }
            hsbvals[0] = hue;
            hsbvals[1] = saturation;
            hsbvals[2] = brightness;
            return hsbvals;
        }

        /// <summary>The opaque packed RGB of a hue (its fraction only), saturation and brightness.</summary>
        public static int HSBtoRGB(float hue, float saturation, float brightness)
        {
            int v = (int)(brightness * 255.0f + 0.5f);
            int r = v;
            int g = v;
            int b = v;
            if (saturation != 0)
            {
                float h = (hue - (float)System.Math.Floor(hue)) * 6.0f;
                float f = h - (float)System.Math.Floor(h);
                int p = (int)(brightness * (1.0f - saturation) * 255.0f + 0.5f);
                int q = (int)(brightness * (1.0f - saturation * f) * 255.0f + 0.5f);
                int t = (int)(brightness * (1.0f - saturation * (1.0f - f)) * 255.0f + 0.5f);
                switch ((int)h)
                {
                    case 0:
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        break;
                    case 5:
                        g = p;
                        b = q;
                        break;
                }
            }
            return unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;
        }

        public override bool Equals(object obj)
        {
            // This compares the private field, unlike java.awt.Color, which compares getRGB(), so
            // a subclass that overrides getRGB changes equality there but not here.
            return obj is Color && ((Color)obj).value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            // This always prints "java.awt.Color", unlike java.awt.Color, which prints the runtime
            // class name, so a subclass shows its own name there.
            return "java.awt.Color[r=" + getRed() + ",g=" + getGreen() + ",b=" + getBlue() + "]";
        }
    }
}

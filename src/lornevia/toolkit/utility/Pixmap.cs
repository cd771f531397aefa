/*
 * Holds an image as text. The palette is a flat list of pixel-symbol and color-name pairs in
 * colors, and picture holds one string per row, where each pixel takes depth characters.
 * Constructors zero every field, then hand a flat string array to Create, which fills the palette
 * through addColor and the rows through appendLine, so their length checks apply to every built
 * pixmap. transparentColor can then mark the palette entry nearest a given color as transparent.
 * pixmap2bytes and bytes2pixmap write and read the same field order, so a pixmap round-trips
 * through a byte array.
 */
using System;
using java.util;
using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
    public sealed partial class Pixmap
    {
        private int width;
        private int height;
        /// <summary>
        /// Characters per pixel symbol. Each palette symbol is exactly this long, and each row is
        /// width * depth characters.
        /// </summary>
        private int depth;
        /// <summary>
        /// Count of palette pairs, raised by addColor, so colors holds twice this many entries when
        /// it is filled through Create.
        /// </summary>
        private int ncolors;
        private int hotx;
        private int hoty;  
        private string name;
        /// <summary>
        /// Flat palette: even indexes hold pixel symbols, and the following odd index holds that
        /// symbol's color name or TRANSPARENT.
        /// </summary>
        private java.util.ArrayList colors;
        /// <summary>
        /// Rows from top to bottom; appendLine keeps them at no more than height.
        /// </summary>
        private java.util.ArrayList picture;
        /// <summary>
        /// Color name meaning no color; transparentColor matches it case-insensitively.
        /// </summary>
        private const string TRANSPARENT = "-transparent-";
        /// <summary>
        /// 4 x 4 stipple masks: "x" pixels are drawn, " " pixels are left TRANSPARENT.
        /// </summary>
        public static readonly Pixmap BackwardDiagonal = new Pixmap(4, 4, 1, 2, "backwarddiagonal", new String[] { " ", TRANSPARENT, "x", "#ffffff", "x   ", " x  ", "  x ", "   x" });
        public static readonly Pixmap ForwardDiagonal = new Pixmap(4, 4, 1, 2, "forwarddiagonal", new String[] { " ", TRANSPARENT, "x", "#ffffff", "   x", "  x ", " x  ", "x   " });
        /// <summary>
        /// Only 2 of the 16 pixels are drawn.
        /// </summary>
        public static readonly Pixmap Transparent = new Pixmap(4, 4, 1, 2, "transparent", new String[] { " ", TRANSPARENT, "x", "#ffffff", "x   ", "    ", "  x ", "    " });
        /// <summary>
        /// Checkerboard: 8 of the 16 pixels are drawn.
        /// </summary>
        public static readonly Pixmap SemiTransparent = new Pixmap(4, 4, 1, 2, "semitransparent", new String[] { " ", TRANSPARENT, "x", "#ffffff", "x x ", " x x", "x x ", " x x" });
        public static readonly Pixmap Opaque = new Pixmap(4, 4, 1, 2, "opaque", new String[] { " ", TRANSPARENT, "x", "#ffffff", "xxxx", "xxxx", "xxxx", "xxxx" });

        /// <summary>
        /// Sets only the size. The palette and rows start empty and are filled through addColor and
        /// appendLine, as bytes2pixmap does.
        /// </summary>
        public Pixmap(int width, int height, int depth)
        {
            this.width = 0;
            this.height = 0;
            this.depth = 0;
            ncolors = 0;
            hotx = 0;
            hoty = 0;
            name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public Pixmap()
        {
            width = 0;
            height = 0;
            depth = 0;
            ncolors = 0;
            hotx = 0;
            hoty = 0;
            name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            width = 0;
            height = 0;
            depth = 0;
        }

        /// <summary>
        /// Builds a size x size square in one color, whose only symbol is ".". Example: color
        /// 0xff0000 and size 2 give the name "point2x2x#ff0000", the palette [".", "#ff0000"] and
        /// two rows of "..". A size of 0 returns before Create and leaves an empty 0 x 0 pixmap.
        /// </summary>
        public Pixmap(int color, int size)
        {
            width = 0;
            height = 0;
            depth = 0;
            ncolors = 0;
            hotx = 0;
            hoty = 0;
            name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            if(size == 0)
                return;
            ArrayList entries = new ArrayList();
            string colorName = color2string(color);
            string pixmapName = String.Concat("point", size.ToString(), "x", size.ToString(), "x", colorName);
            entries.add(".");
            entries.add(colorName);
            string row = "";
            int i;
            for(i = 0; i < size; i++)
                row = String.Concat(row, ".");

            for(i = 0; i < size; i++)
                entries.add(row);

            Create(size, size, 1, 1, pixmapName, (string[])entries.toArray(new string[entries.size()]));
        }

        public Pixmap(string color, int size)
        {
            width = 0;
            height = 0;
            depth = 0;
            ncolors = 0;
            hotx = 0;
            hoty = 0;
            name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            if(size == 0)
                return;
            ArrayList entries = new ArrayList();
            // The name is built before the check below, so it carries the color as given, while
            // the palette may get the replacement.
            string pixmapName = String.Concat("point", size.ToString(), "x", size.ToString(), "x", color);
            // A color that is null, empty or not starting with '#' becomes "#ffffff".
            if(color == null || color.Length == 0 || color.IndexOf("#") != 0)
                color = "#ffffff";
            entries.add(".");
            entries.add(color);
            string row = "";
            int i;
            for(i = 0; i < size; i++)
                row = String.Concat(row, ".");

            for(i = 0; i < size; i++)
                entries.add(row);

            Create(size, size, 1, 1, pixmapName, (string[])entries.toArray(new string[entries.size()]));
        }
        
        /// <summary>
        /// all holds ncolors pixel/color pairs followed by height rows, the layout that Create
        /// reads.
        /// </summary>
        public Pixmap(int width, int height, int depth, int ncolors, String name, String[] all) 
        {
            this.width = 0;
            this.height = 0;
            this.depth = 0;
            this.ncolors = 0;
            hotx = 0;
            hoty = 0;
            this.name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            Create(width, height, depth, ncolors, name, all);
        }

        /// <summary>
        /// Same as the plain constructor, then marks transparent in the palette with stipple
        /// handling on.
        /// </summary>
        public Pixmap(int width, int height, int depth, int ncolors, String name, String[] all, String transparent) 
        {
            this.width = 0;
            this.height = 0;
            this.depth = 0;
            this.ncolors = 0;
            hotx = 0;
            hoty = 0;
            this.name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            Create(width, height, depth, ncolors, name, all);        
            transparentColor(transparent, true);
        }

        public Pixmap(int width, int height, int depth, int ncolors, String name, String[] all, String transparent, Boolean usingStippleFill) 
        {
            this.width = 0;
            this.height = 0;
            this.depth = 0;
            this.ncolors = 0;
            hotx = 0;
            hoty = 0;
            this.name = "";
            colors = new ArrayList();
            picture = new ArrayList();
            Create(width, height, depth, ncolors, name, all);            
            transparentColor(transparent, usingStippleFill);
        }
        

        /// <summary>
        /// Finds the palette entry for transparent: first an exact color match, otherwise the
        /// nearest by squared RGB distance. Names already TRANSPARENT are skipped in both searches.
        /// </summary>
        public void transparentColor(String transparent, Boolean usingStippleFill) {
            
            // A null or TRANSPARENT argument leaves the palette unchanged.
            if (transparent == null || transparent.Equals(TRANSPARENT, StringComparison.OrdinalIgnoreCase)) return;

            java.awt.Color wc = Color.fromName(transparent);
            // Index of the matched color name in colors. Names sit at odd indexes, so 0 means no
            // match yet.
            int closest = 0;

            /* try and find exact match */
            for (int ii=1; ii<colors.size(); ii+=2) {
                /* colors are stored as pairs, pixel,colorname */
                String name = (string)colors.get(ii);
            
                if (name.Equals(TRANSPARENT, StringComparison.OrdinalIgnoreCase)) continue; // skip TRANSPARENT colors
                if (wc.Equals(Color.fromName(name))) { 
                    closest = ii; 
                    break; 
                }
            }
            
            /* if exact match not found then look for nearest */
            if (closest == 0) {
                // Example: palette [".", "#000000", "a", "#ffffff"] with "#fefefe" has no exact
                // match. Distances are 193548 for black and 3 for white, so nearestIndex is 1 and
                // closest becomes 3.
                float nearestDist = float.MaxValue; 
                int nearestIndex = 0;

                for (int ii=0; ii<colors.size(); ii+=2)
                {
                    /* colors are stored as pairs, pixel,colorname */ 
                    String name = (string)colors.get(ii+1);
                
                    if (name.Equals(TRANSPARENT, StringComparison.OrdinalIgnoreCase)) continue; // skip TRANSPARENT colors
                    
                    java.awt.Color c = Color.fromName(name); 
                    float dr = c.getRed() - wc.getRed(); 
                    float dg = c.getGreen() - wc.getGreen(); 
                    float db = c.getBlue() - wc.getBlue();
                    
                    float dist = dr*dr + dg*dg + db*db;
                    
                    if (dist < nearestDist) {
                        nearestDist = dist;
                        // Pair index; it is turned back into the name's index after the loop.
                        nearestIndex = ii / 2;
                    }
                }
                // If every name is TRANSPARENT, nearestIndex stays 0 and closest becomes 1.
                closest = 2*nearestIndex+1; 
            }            
            
            /*
             * Only use SET_TRANSPARENT with UsingStippleFill.  This is a bit of a
             * hack. If we are not using StippleFill that means that the SVG color
             * was translated into a solid (or sort of solid Gradient), etc. We don't
             * want to have our corresponding transparency masks mirror that, so we can
             * just do it with an opaque mask in those cases.
             */
            if (usingStippleFill) {
                // With stipple fill, the matched pair (symbol and name together) trades places
                // with the first pair. In the example, ["a", "#ffffff", ".", "#000000"] results. A
                // closest of 1 is already first.
                if (closest == 1) {
                    /* TRANSPARENT is already where we want it. */
                    
                }  else {
                    /* swap closest color with TRANSPARENT */
                    String tmp = (string)colors.get(0);
                    colors.set(0, (string)colors.get(closest-1));
                    colors.set(closest-1, tmp);
                    tmp = (string)colors.get(1);
                    colors.set(1, (string)colors.get(closest));
                    colors.set(closest, tmp);
                }
                
            } else {
                // Without stipple fill, the matched name is replaced by TRANSPARENT and its symbol
                // is kept, so pixels with that symbol map to TRANSPARENT.
                colors.set(closest, TRANSPARENT);
            }
            
        }
        
        /////////////////////////////////////////////////////////////////////////
        public void addColor(String pixel, String color) {
            // Rejects a symbol whose length differs from depth; ncolors rises only after the check
            // passes.
            if (pixel.Length != depth) {
            throw new java.lang.IllegalArgumentException("number of pixels must be equal color depth");
            }
            
            ncolors++;
            
            colors.add(pixel); // must be one or two characters
            colors.add(color);
        }
        
        /// <summary>
        /// Leaves ncolors as it is. The constructors zero it before Create, so the addColor count
        /// starts fresh.
        /// </summary>
        public void ClearAll() {
            colors.clear();
            picture.clear();
        }

        public void appendLine(String line) {
            // Each row must hold width symbols of depth characters: width 4 and depth 2 need 8
            // characters.
            if (line.Length != width * depth) {
                throw new java.lang.IllegalArgumentException("line's length must be equal width * depth");
            }
            // A row beyond height is refused, so picture never exceeds height rows.
            if (picture.size() == height) {
                throw new java.lang.IllegalArgumentException("picture's size is larger than height");
            }
            picture.add(line);
        }

        public int getDepth() {
            return depth;
        }

        public int getWidth() {
            return width;
        }

        public int getHeight() {
            return height;
        }

        public int getNumberOfColors() {
            return ncolors;
        }

        public void setHotX(int hotx) {
            this.hotx = hotx;
        }

        public int getHotX() {
            return hotx;
        }

        public void setHotY(int hoty) {
            this.hoty = hoty;
        }

        public int getHotY() {
            return hoty;
        }

        public void setName(String name) {
            this.name = name;
        }

        public String getName() {
            return name;
        }

        /// <summary>
        /// Returns the field itself. Changes through it bypass the addColor checks and ncolors.
        /// </summary>
        public ArrayList getColors() {
            return colors;
        }

        public ArrayList getPicture() {
            return picture;
        }

        /// <summary>
        /// Sums one plus each string's length for the name, every palette entry and every row.
        /// Example: Opaque gives 7 for "opaque", 2 + 14 + 2 + 8 for its palette and 4 x 5 for its
        /// rows, 53 in all.
        /// </summary>
        public int Length() 
        {
            int result = name.Length + 1;
            for (int ii = 0; ii < colors.size(); ii++) {
                result += ((string)colors.get(ii)).Length + 1;
            }
          
            for (int jj = 0; jj < picture.size(); jj++) {
                result += ((string)picture.get(jj)).Length + 1;
            }
    
            return result;
        }

        /// <summary>
        /// Overwrites the size and name but not hotx or hoty. all must hold at least 2*ncolors +
        /// height entries, and any extra entries are ignored.
        /// </summary>
        private void Create(int width, int height, int depth, int ncolors,
            String name, String[] all) {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.name = name;

            ClearAll();

            int i = 0;
            for (; i < 2 * ncolors; i++, i++) {
                addColor(all[i], all[i + 1]);
            }
            // Continues from i = 2*ncolors, so the rows directly follow the palette in all.
            for (; i < 2 * ncolors + height; i++) {
                appendLine(all[i]);
            }
        }
        
        /// <summary>
        /// Setting bit 24 before formatting keeps leading zeros: 0x0000ff becomes "10000ff", and
        /// dropping its first digit gives "#0000ff".
        /// </summary>
        public static string color2string(int color)
        {
            // "#rrggbb" of the RGB bits, the form that Color.fromName reads back; alpha is dropped.
            return "#" + java.lang.Integer.toHexString(0x1000000 | (color & 0xffffff)).Substring(1);
        }

        /// <summary>
        /// Reads the layout pixmap2bytes writes: six ints (width, height, hotx, hoty, depth,
        /// ncolors), the name, ncolors pixel/color pairs, then height rows. Entries go through
        /// addColor and appendLine, so a symbol or row of the wrong length throws.
        /// </summary>
        public static Pixmap bytes2pixmap(sbyte[] bytes)
        {
            ReadBuffer message = new ReadBuffer(bytes);
            int _width = message.getInt();
            int _height = message.getInt();
            int _hotx = message.getInt();
            int _hoty = message.getInt();
            int _depth = message.getInt();
            int _ncolors = message.getInt();
            
            Pixmap pixmap = new Pixmap(_width, _height, _depth);
            pixmap.setHotX(_hotx);
            pixmap.setHotY(_hoty);
            pixmap.setName(message.getString());
            
            for (int ii = 0; ii < _ncolors; ii++) {
                String pixel = message.getString();
                String color = message.getString();
                pixmap.addColor(pixel, color);
            }
            
            for (int ii = 0; ii < _height; ii++) {
                String line = message.getString();
                pixmap.appendLine(line);
            }
                
            message.dispose();
            
            return pixmap;
        }
            
        /// <summary>
        /// Writes the header ints in the order bytes2pixmap reads them, then the name, every
        /// palette entry and every row. For a round trip, colors must hold 2*ncolors entries and
        /// picture must hold height rows.
        /// </summary>
        public static sbyte[] pixmap2bytes(Pixmap pixmap) {
            
            WriteBuffer message = new WriteBuffer();
            
            message.putInt(pixmap.width);
            message.putInt(pixmap.height);
            message.putInt(pixmap.hotx);
            message.putInt(pixmap.hoty);
            message.putInt(pixmap.depth);
            message.putInt(pixmap.ncolors);

            message.putString(pixmap.name);

            java.util.Iterator current = pixmap.colors.iterator();
            while (current.hasNext())
            {
                message.putString((string)current.next());
            }

            java.util.Iterator current1 = pixmap.picture.iterator();
            while (current1.hasNext())
            {
                message.putString((string)current1.next());
            }

            // Copies only the first length() bytes of the buffer's array into the result.
            sbyte[] res = new sbyte[message.length()];
            System.Array.Copy(message.array(), 0, res, 0, res.Length); 
            message.dispose();
            
            return res;
        }
    } 
}

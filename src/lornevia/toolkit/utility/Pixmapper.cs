using System;
using java.util;
using System.Text;
using lornevia.toolkit;

namespace lornevia.toolkit.utility
{
    public class Pixmapper {
        
        public virtual Pixmap getPixmap()
        {
            return pixmap;
        }
        

// ***************************************************
// ***************************************************
// *  
// *  A pixel is represented a unique symbol in constructing a 
// *  Pixmap, this array contains the symbols used for Pixmaps
// *
// *
// *************************************************** 
// *************************************************** 

        private static readonly sbyte[] SYMBOLS = com.ms.vjsharp.lang.StringImpl.getBytes("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
        
        private static readonly int MAX_SYMBOLS = SYMBOLS.Length * SYMBOLS.Length;

// *************************************************** 
// *************************************************** 


        private static long counter;

        private Pixmap pixmap = null;

        public Pixmapper() {}

// ***************************************************
// ***************************************************

        public Pixmapper(int width, int height, int[][] data)
        {
            pixmap = createPixmap(width, height, data);
        }

// ***************************************************
// ***************************************************
// * 
// *  Create a hex string from an index, this is required due to
// *  the limited symbols available for pixels 
// * 
// *  @param index 
// *  @param sym symbol used
// *  @return
// *
// ***************************************************
// ***************************************************

        private sbyte[] symbol(int index, sbyte[] sym) {

            // The low digit comes from index mod the symbol count and the high digit from the
            // quotient. With n symbols, index n + 2 gives symbols [2] and [1].
            sym[0] = SYMBOLS[(index % SYMBOLS.Length)];
            sym[1] = SYMBOLS[(index / SYMBOLS.Length)]; 

            return sym;
        }

// *******************************************
// *******************************************
// * 
// *    CreatePixmap Method - creates a Scalable Pixmap
// *    @param int width 
// *                  Width of the scalable pixmap
// *    @param int height 
// *                  Height of the scalable pixmap
// *    @param int data[][] 
// *                  Contains all the colors in a two-dimensional Array of 
// *                  int's. Each entry in the array is the color for a 
// *                  pixel in the Scalable Pixmap Map
// *    @return returns a Pixmap object
// * 
// *******************************************
// *******************************************
        private Pixmap createPixmap(int width, int height, int[][] data) {

            // Only the total element count is checked against width * height. The arrays are read
            // as data[x][y], so the outer array runs along x.
            if ((width == 0) || (height == 0) || (data == null) || (data.Length * data[0].Length != width * height)) {
                throw new java.lang.IllegalArgumentException();
            }

            /**
             * Hashtable to store the colors as keys and their Integer index as values.
             */
            Hashtable colorRepo = new Hashtable();

            /* index of each pixel in the scalable pixmap, the total number of pixels is equal to the height * width 
             * of the pixmap
             */
            int totalPixels = width * height;     
            // Holds one int palette number per pixel, in row order, so it can be replayed below.
            java.nio.ByteBuffer index = java.nio.ByteBuffer.allocate(totalPixels * 4);;
            
            /* the palette holds at most MAX_SYMBOLS entries
             */
            int nentries = (totalPixels >= MAX_SYMBOLS) ? MAX_SYMBOLS : totalPixels;
            string[] id_n_color = new String[nentries * 2]; 
            
            /* holds the 2-char symbol of the current pixel */ 
            sbyte[] symb = new sbyte[2];

            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {

                    /* assignment of a 2-char symbol to each pixel in the pixmap */
                    string curColor = Pixmap.color2string(data[x][y]);
                    // Every new colour gets the next number. Only the first nentries of them get a
                    // symbol and a palette slot.
                    if (!colorRepo.containsKey(curColor)) {
                        
                        int cnt = colorRepo.size();                           	
                        colorRepo.put(curColor, new java.lang.Integer(cnt));
                        if (cnt < nentries) {
                            // symb is reused for every call, so the string must be built before
                            // the next call to symbol overwrites it.
                            id_n_color[2 * cnt] = Encoding.Default.GetString((byte[])(Array)symbol(cnt, symb)); 
                            id_n_color[2 * cnt + 1] = curColor;
                        }
                    }
                    
                    int currentIndex = ((java.lang.Integer)colorRepo.get(curColor)).intValue();
                    index.putInt(currentIndex);
                }
            }
            
            // Switches the buffer from writing to reading so the rows below see pixels in the same
            // order.
            index.flip();

            /* set the adjusted number of "colors" which will be used to create 
             * the scalable pixmap - if there are fewer colors, use that value, 
             * otherwise use the nentries total 
             */

            int adj_nentries = (nentries >= colorRepo.size()) ? colorRepo.size() : nentries; 
            bool use_reduction = false;
            
            /* 
             * Reduce color palette. Subsample according to index and only include eligible colors
             */
            
            if (adj_nentries < colorRepo.size()) {
                /* used symbols from original index colored palette, id_n_color, and reduced colors */
                id_n_color = reduce(id_n_color, adj_nentries, colorRepo);
                use_reduction = true;            
            }
            
            /* palette entries followed by one line per row
             */
            string[] lines = new string[(adj_nentries * 2 + height)];
            
            /* 
             * Assign reduced palette to the lines as keys, use adj_nentries*2 as the offset
             * since we need room for both Identifiers (sym) and colors 
             */
            Array.Copy(id_n_color, 0, lines, 0, adj_nentries * 2);

            /* 
             * Reserved nearest color index here 
             */
            Hashtable outliers = !use_reduction ? null : new Hashtable();

            /* 
             * Now encode each pixel as its 2-char symbol
             */            
            
            java.nio.ByteBuffer line = java.nio.ByteBuffer.allocate(2*width);            
          
            for (int y = 0; y < height; y++) {
                // The same two-bytes-per-pixel buffer is reused for each row.
                line.rewind();
                for (int x = 0; x < width; x++) {
                    int idx = index.getInt();
                    
                /* 
                 * If color palette was reduced, search for the nearest color 
                 */
                    if (use_reduction) {
                        // Pixels keep their first-pass number when no reduction happened.
                        // Otherwise the number is swapped for a palette entry.
                        idx = nearestIndex(idx, colorRepo, outliers, id_n_color, adj_nentries);
                    }
                          
                    line.put(symbol(idx, symb));                   
                }  

                /* put the encoded row into the lines array  */
                lines[(2 * adj_nentries + y)] = Encoding.Default.GetString((byte[])(Array)line.array());
            }
            
            line.clear();
            index.clear();  
            
            // counter is static and shared across instances, so the increment is locked on the
            // class.
            lock (java.lang.Class.FromType(typeof(Pixmapper)))
            {
                counter++;
            }
            
            java.lang.StringBuffer name = new java.lang.StringBuffer("..oereserved.Pixmapper[").append(width).append(
                        'x').append(height).append('@').append(adj_nentries).append(
                        '-').append(counter).append(']');
            
            
            // Depth is 2 because every symbol has two characters.
            Pixmap pixmap = new Pixmap(width, height, 2, adj_nentries,
                            name.ToString(), lines);
            
            return pixmap;
        }

        /// <summary>
        /// Returns the palette entry closest to the colour first numbered _pixel, caching the
        /// answer in outliers.
        /// </summary>
        private int nearestIndex(
            int _pixel, 
            Hashtable ctbl,
            Hashtable outliers,
            string[] pal,
            int ncolors) 
            {
                Object pixel = new java.lang.Integer(_pixel);	// boxed
                Object o;
                if ((o = outliers.get(pixel)) != null) {
                    return ((java.lang.Integer)o).intValue();
                }
                
                // If no colour in ctbl carries this number, the first palette colour is used.
                String outColor = pal[1];
        
                /* get the color at this pixel value */
                java.util.Iterator entries = ctbl.entrySet().iterator();
                // ctbl maps colour to number, so finding a colour from its number means scanning
                // every entry.
                while (entries.hasNext())
                {        
                    Map.Entry en = (Map.Entry)entries.next();
                    if (en.getValue().Equals(pixel)) {
                        outColor = (string)en.getKey();
                        break;
                    }	        
                }
        
                /* find the nearest color in the palette (by euclidean distance) */     
                java.awt.Color c = Color.fromName(outColor);        
                int nearest = 0;	
                float distnearest = float.MaxValue;
        
                // j walks the colour names at odd positions, so entry j / 2 is the matching
                // palette slot.
                for (int i = ncolors * 2, j = 1; j < i;j += 2) {
                
                    String pn = pal[j];
                    // An exact name match ends the search at once.
                    if (pn.Equals(outColor)) {
                        nearest = j / 2;	
                        break;
                    }
                                        
                    java.awt.Color p = Color.fromName(pn);
                    float dr = p.getRed() - c.getRed();
                    float dg = p.getGreen() - c.getGreen();
                    float db = p.getBlue() - c.getBlue(); // euclidean dist^2
                    float dist = dr * dr + dg * dg + db * db;
        
                    if (dist < distnearest) {
                        distnearest = dist;
                        nearest = j / 2;	// distance in arrays =2, true index = 1
                    }
                }
                outliers.put(pixel, new java.lang.Integer(nearest));
        
                return nearest;
            }

        /**
         * Reduce palette. Given a set a, return a set of n colors such that the error is
         * minimzied, in the general case. For this, we need to know how error is computed. In
         * this case, assume it is closest color in the set
         * 
         * Each uniqe pixel in the scalable pixmap map must be represented by a symbol of length 2. The 
         * symbols are defined by a constant array of values. Periodically, the complexity of the Scalable 
         * Pixmap Map is much larger than the number of symbols (SYMBOLS[]).  In these cases, reduce() 
         * is called to reduce the complexity of the Scalable Pixmap Map without losing the integrity of 
         * the image -- colors may be slightly off and therefore does not accurately represent the 
         * original.
         * 
         *           
         * @param pal 
         *            The original colored palette used
         * @param nentries 
         *            Number of entries which may be accommodated
         * @param ctbl 
         *            Colors and colors - reference table
         * @return reduced palette; array of unique colors from a given palette
         */
        private string[] reduce(string[] pal, int nentries, Hashtable ctbl) {
            
            /* colors processed */
            int nhits = ctbl.size();               
            // Ceiling division of the colour count by the slot count. For example, 10 colours into
            // 4 slots gives a stride of 3.
            int incr = (nhits + nentries - 1) / nentries;
            int offset = 0;
            
        
            /* extract elements from hashtable */ 
            int tblsize = ctbl.size();            
            string[] elems = new string[tblsize];
            int k = 0;
            // Hashtable key order is arbitrary, so which colours get picked depends on that order.
            java.util.Enumeration keys = ctbl.keys();
            while (keys.hasMoreElements()) {
                elems[k++] = (string)keys.nextElement();
            }

            /* repack into subsample, indices are: 1,3,5,7,.. for viewer with transparency capability */
            for (int j = 3; j < nentries; j += 2) {
                pal[j] = elems[offset];
                offset = offset + incr;
            }
        
            return pal;
        }

    }
}

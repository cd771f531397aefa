using Point2D = java.awt.geom.Point2D;

namespace lornevia.imaging.viewer {
    public abstract partial class Windowing {
        /// <summary>
        /// The physical size of a monitor, as the preference under the key gives it: width and
        /// height separated by blanks, commas or an "x", for example "340 270". Null when the
        /// preference is missing or not two numbers.
        /// </summary>
        virtual public Point2D getScreenSize(System.String key) {
            System.String value = (System.String) getPreference(key, null);
            if(value == null)
                return null;
            System.String[] parts = value.Split(new char[] { ' ', '\t', ',', 'x', 'X' }, System.StringSplitOptions.RemoveEmptyEntries);
            double width, height;
            if(parts.Length != 2
                    || !double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width)
                    || !double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out height))
                return null;
            return new Point2D.Double(width, height);
        }
    }
}

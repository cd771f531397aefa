namespace lornevia.toolkit.utility
{
    public partial class Matrix4 {
        /// <summary>
        /// Returns a copy of the 4x4 elements, row by row.
        /// </summary>
        public virtual double[][] toArray() {
            double[][] a = new double[4][];
            for (int c = 0; c < 4; c++) {
                a[c] = new double[4];
                System.Array.Copy(matrix[c], 0, a[c], 0, 4);
            }
            return a;
        }
    }
}

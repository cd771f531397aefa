namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    /// <summary>
    /// Chamfer masks for distance transforms; each mask is a row-major NRows by NCols grid of step
    /// costs centred on its middle cell.
    /// </summary>
    public class DistanceMap
    {
        /// <summary>
        /// Cells set to this value are treated as having no step; it is the ushort maximum, so it
        /// fits the pixel type.
        /// </summary>
        private const int Infinity = ushort.MaxValue;
        #region ChamferDistanceMask
        /// <summary>
        /// ForwardMask is used for the pass from top-left and BackwardMask for the pass back from
        /// bottom-right; Scale is the cost of one unit step.
        /// </summary>
        abstract class ChamferDistanceMask
        {
            /// <summary>
            /// Gets the scale.
            /// </summary>
            public virtual int Scale { get { return 1; } }
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public abstract int[] ForwardMask { get; }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public abstract int[] BackwardMask { get; }
            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public abstract int NRows { get; }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public abstract int NCols { get; }
        }
        #endregion
        #region CityBlockMask

        class CityBlockMask : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_cityBlockMask; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_cityBlockMask; }
            }
            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 5; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 5; }
            }

            /// <summary>
            /// Each cost is the city-block distance |dx| + |dy| from the centre, over a 5 by 5
            /// window.
            /// </summary>
            private static int[] m_cityBlockMask = new int[]
            {
                4, 3, 2, 3, 4,
                3, 2, 1, 2, 3,
                2, 1, 0, 1, 2,
                3, 2, 1, 2, 3,
                4, 3, 2, 3, 4
            };
        }
        #endregion
        #region ChessBoardMask
        class ChessBoardMask : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_chessBoardMask; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_chessBoardMask; }
            }
            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 3; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 3; }
            }

            /// <summary>
            /// Only the four direct neighbours cost 1 and diagonals are excluded.
            /// </summary>
            private static int[] m_chessBoardMask = new int[]
            {
                Infinity, 1, Infinity,
                1, 0, 1,
                Infinity, 1, Infinity
            };
        }
        #endregion
        #region Chamfer34

        class Chamfer34 : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_chamferLR; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_chamferRL; }
            }

            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 3; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 3; }
            }


            /// <summary>
            /// The forward mask holds only cells already visited in a top-left to bottom-right
            /// scan: the row above and the left neighbour.
            /// </summary>
            private static int[] m_chamferLR = new int[]
            {
                4, 3, 4,
                3, 0, Infinity,
                Infinity, Infinity, Infinity
            };
            /// <summary>
            /// The mirror of the forward mask, holding only the cells already visited when scanning
            /// back from the bottom-right.
            /// </summary>
            private static int[] m_chamferRL = new int[]
            {
                Infinity, Infinity, Infinity,
                Infinity, 0, 3,
                4, 3, 4
            };
        }
        #endregion
        #region Chamfer5711
        class Chamfer5711 : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_chamferLR; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_chamferRL; }
            }

            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 5; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 5; }
            }
            /// <summary>
            /// Costs 5, 7 and 11 are for straight, diagonal and knight steps; cells not yet visited
            /// in this scan direction are set to Infinity.
            /// </summary>
            private static int[] m_chamferLR = new int[]
            {
                Infinity, 11,       Infinity, 11,       Infinity,
                11,       7,        5,        7,        11,
                Infinity, 5,        0,        Infinity, Infinity,
                Infinity, Infinity, Infinity, Infinity, Infinity,
                Infinity, Infinity, Infinity, Infinity, Infinity
            };

            private static int[] m_chamferRL = new int[]
            {
                Infinity, Infinity, Infinity, Infinity, Infinity,
                Infinity, Infinity, Infinity, Infinity, Infinity,
                Infinity, Infinity, 0,        5,        Infinity,
                11,       7,        5,        7,        11,
                Infinity, 11,       Infinity, 11,       Infinity
            };
        }
        #endregion
        #region EuclideanMask
        class EuclideanMask : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_euclideanMask; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_euclideanMask; }
            }
            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 5; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 5; }
            }

            /// <summary>
            /// Integer costs over a 5 by 5 window; the same mask is used for both passes.
            /// </summary>
            private static int[] m_euclideanMask = new int[]
            {
                6, 5, 4, 5, 6,
                5, 3, 2, 3, 5,
                4, 2, 0, 2, 4,
                5, 3, 2, 3, 5,
                6, 5, 4, 5, 6   
        };
        }
        #endregion
        #region EDMMask
        class EDMMask : ChamferDistanceMask
        {
            /// <summary>
            /// Gets the forward mask.
            /// </summary>
            public override int[] ForwardMask
            {
                get { return m_euclideanMask; }
            }
            /// <summary>
            /// Gets the backward mask.
            /// </summary>
            public override int[] BackwardMask
            {
                get { return m_euclideanMask; }
            }
            /// <summary>
            /// Gets the n rows.
            /// </summary>
            public override int NRows
            {
                get { return 5; }
            }
            /// <summary>
            /// Gets the n cols.
            /// </summary>
            public override int NCols
            {
                get { return 5; }
            }
            /// <summary>
            /// Gets the scale.
            /// </summary>
            public override int Scale
            {
                // Distances are in units of 41 per pixel, so a result is divided by Scale to get
                // pixels; 82 is two pixels.
                get { return one; }
            }

            private static int one = 41;
            private static int two = 82;
            /// <summary>
            /// 58 and 92 are close to 41 times the square roots of 2 and 5, which are 57.98 and
            /// 91.68.
            /// </summary>
            private static int sqrt2 = 58;
            private static int sqrt5 = 92;

            private static int[] m_euclideanMask = new int[]
            {
                Infinity, sqrt5, two, sqrt5, Infinity,
                sqrt5, sqrt2, one, sqrt2, sqrt5,
                two, one, 0, one, two,
                sqrt5, sqrt2, one, sqrt2, sqrt5,
                Infinity, sqrt5, two, sqrt5, Infinity
            };
        }
        #endregion
    }
}

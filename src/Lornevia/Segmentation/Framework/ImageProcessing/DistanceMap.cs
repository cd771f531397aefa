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
            /// All eight neighbours, direct and diagonal, cost 1.
            /// </summary>
            private static int[] m_chessBoardMask = new int[]
            {
                1, 1, 1,
                1, 0, 1,
                1, 1, 1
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
            /// Gets the scale.
            /// </summary>
            public override int Scale
            {
                get { return 2; }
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
        #region Distance map
        /// <summary>
        /// The distance of every pixel to the nearest pixel set in the mask, by the chamfer method of the given kind:
        /// a forward pass from the top-left with ForwardMask and a backward pass from the bottom-right with
        /// BackwardMask, each pixel taking the least neighbour distance plus step cost. Distances are divided by the
        /// mask's Scale (rounded); pixels that no set pixel reaches keep Infinity.
        /// </summary>
        public static Image2D Run(Mask2D i_mask, DistanceMask i_kind)
        {
            ChamferDistanceMask mask;
            switch (i_kind)
            {
                case DistanceMask.CityBlock: mask = new CityBlockMask(); break;
                case DistanceMask.ChessBoard: mask = new ChessBoardMask(); break;
                case DistanceMask.ChamferThree: mask = new Chamfer34(); break;
                case DistanceMask.ChamferFive: mask = new Chamfer5711(); break;
                case DistanceMask.Euclidean: mask = new EuclideanMask(); break;
                default: mask = new EDMMask(); break;
            }
            int width = i_mask.Width;
            int height = i_mask.Height;
            int[,] dist = new int[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    dist[x, y] = i_mask[x, y] ? 0 : Infinity;
                }
            }
            Pass(dist, mask.ForwardMask, mask.NRows, mask.NCols, true);
            Pass(dist, mask.BackwardMask, mask.NRows, mask.NCols, false);
            Image2D result = new Image2D(width, height);
            int scale = mask.Scale;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    result[x, y] = (ushort)(dist[x, y] >= Infinity ? Infinity : (dist[x, y] + scale / 2) / scale);
                }
            }
            return result;
        }

        private static void Pass(int[,] dist, int[] costs, int nRows, int nCols, bool forward)
        {
            int width = dist.GetLength(0);
            int height = dist.GetLength(1);
            int rowRadius = nRows / 2;
            int colRadius = nCols / 2;
            for (int j = 0; j < height; j++)
            {
                int y = forward ? j : height - 1 - j;
                for (int i = 0; i < width; i++)
                {
                    int x = forward ? i : width - 1 - i;
                    int best = dist[x, y];
                    for (int r = 0; r < nRows; r++)
                    {
                        int ny = y + r - rowRadius;
                        if (ny < 0 || ny >= height)
                            continue;
                        for (int c = 0; c < nCols; c++)
                        {
                            int nx = x + c - colRadius;
                            int cost = costs[r * nCols + c];
                            if (nx < 0 || nx >= width || cost == Infinity || cost == 0)
                                continue;
                            best = System.Math.Min(best, dist[nx, ny] + cost);
                        }
                    }
                    dist[x, y] = System.Math.Min(best, Infinity);
                }
            }
        }
        #endregion
    }
}

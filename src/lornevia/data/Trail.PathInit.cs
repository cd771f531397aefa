using lornevia.data.model;

namespace lornevia.data
{
    public partial class Trail
    {
        private partial class Path
        {
            /// <summary>
            /// Reads the path description: the start in each dimension, the free-running dimension
            /// and its span and step, and whether the path wraps or is clipped at the dimension's
            /// end. A free dimension the view does not have makes the path invalid.
            /// </summary>
            private void init()
            {
                if (!cs)
                    return;
                int rank = dv.rank();
                start = new int[rank];
                for (int d = 0; d < rank; d++)
                    start[d] = cm.getIntAt(Trail.Model.Path.start, d, 0);
                free = cm.getIntAt(Trail.Model.Path.free, 0, 0);
                if (free < 0 || free >= rank)
                {
                    cs = false;
                    return;
                }
                span = cm.getIntAt(Trail.Model.Path.span, 0, System.Int32.MaxValue);
                step = cm.getIntAt(Trail.Model.Path.step, 0, 1);
                wrap = Trail.Model.Path.BoundaryPolicy.wrap.Equals(cm.getStringAt(Trail.Model.Path.boundary, 0, Trail.Model.Path.BoundaryPolicy.clip));
                length = dv.length(free);
            }
        }
    }
}

 /*
  * Ranks a sequence coarse to fine: both ends first, then midpoints of ever smaller spans.
  */
 using java.util;
 using com.ms.vjsharp.cor;
 using com.ms.vjsharp.util;
 using lornevia.data.model;

namespace lornevia.data
{
public class ScatteredOrder : AbstractLoadMaster.Order {
private readonly int[] _knots;

public override void assign(ImageSequence sequence)
{
Collection images = sequence.members();
int[] assigned = ranks(images);
int num = 0;
Iterator iterator = images.iterator();
while (iterator.hasNext())
assign((DataNode)iterator.next(), assigned[num++]);
}

[JavaFlags(4)] /* protected */
public virtual int[] ranks(Collection images)
{
if (images.size() > 1)
{
int[] result = new int[images.size()];
Arrays.fill(result, -1);
// Both ends take rank 0 and count as the first two of the first knot's budget.
result[0] = result[result.Length - 1] = 0;
int count = 2;
int level = 0;
int limit = _knots[level];
// Each pass halves the step. At each visited index not yet ranked, count grows, and when it
// reaches limit the level goes up. With knots 9, 56 and 64, the first 9 ranked indices get 0, the
// next 56 get 1, the next 64 get 2, and each later 64 get the next level.
for (float step = result.Length; step >= 1d; step /= 2f)
{
    for (float position = step / 2f; position < result.Length; position += step)
    {
        int index = Utilities.floatToInt(position);
        if (result[index] == -1)
        {
            result[index] = level;
            if (++count == limit)
            {
                count = 0;
                if (level + 1 < _knots.Length)
                    limit = _knots[level + 1];

                level++;
            }
        }
    }
}
return result;
}
// With zero or one image, every rank is 0.
return new int[images.size()];
}

public virtual int[] knots()
{
return (int[])_knots.Clone();
}

public ScatteredOrder()
{
_knots = new int[] {9, 56, 64};
}
// End of class lornevia.data.ScatteredOrder
}

}

 /*
  * Wraps another order, negating every comparison result, and lets the wrapped order assign the
  * ranks.
  */
 using System;
 using com.ms.vjsharp.cor;
 using lornevia.data.model;

namespace lornevia.data
{

public class ReverseOrder : AbstractLoadMaster.Order {
public ReverseOrder(AbstractLoadMaster.Order outer):
  base(outer)
{
}

public override int compare(System.Object o1, System.Object o2)
{
return -outer.compare(o1, o2);
}

public override void assign(ImageSequence sequence)
{
outer.assign(sequence);
}
// End of class lornevia.data.ReverseOrder
}

}

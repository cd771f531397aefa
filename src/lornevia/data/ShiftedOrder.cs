 /*
  * Wraps another order and shifts its ranks down, and ranks that would go negative wrap to just
  * below 32767. Example: rank 2 with shift 5 gives -3, which becomes 32764.
  */
 using System;
 using com.ms.vjsharp.cor;
 using lornevia.data.model;

namespace lornevia.data
{

public class ShiftedOrder : AbstractLoadMaster.Order {
private int _shift;

public ShiftedOrder(AbstractLoadMaster.Order outer):
  base(outer)
{
}

public virtual void shift(int value)
{
_shift = value;
}

public virtual int shift()
{
return _shift;
}

public override int rank(System.Object o)
{
int num = outer.rank(o) - _shift;
return num >= 0 ? num : 32767 + num;
}

public override void assign(ImageSequence sequence)
{
outer.assign(sequence);
}
// End of class lornevia.data.ShiftedOrder
}

}

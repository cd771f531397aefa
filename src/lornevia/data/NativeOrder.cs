 /*
  * Gives each member of a sequence a rank equal to its position in members() iteration, counting
  * up from zero.
  */
 using java.util;
 using com.ms.vjsharp.cor;
 using lornevia.data.model;

namespace lornevia.data
{
public class NativeOrder : AbstractLoadMaster.Order {
public override void assign(ImageSequence sequence)
{
int num = 0;
Iterator iterator = sequence.members().iterator();
while (iterator.hasNext())
assign((DataNode)iterator.next(), num++);
}
// End of class lornevia.data.NativeOrder
}

}

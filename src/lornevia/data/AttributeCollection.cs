/*
 * Declares a contract for looking up a DataAttribute by integer tag.
 */
namespace lornevia.data
{
	public interface AttributeCollection
	{
		lornevia.data.model.DataAttribute getAttribute(int tag);
	}
}

/*
 * Pairs one CurrencyChange with the DataSet it concerns. The fields are public, and the accessors
 * return them as stored.
 */
namespace lornevia.imaging.volume
{
	using lornevia.data.model;
	
	public class VolumeCurrencyChange {
		public CurrencyChange currencyChange;
		public DataSet @object;
		public VolumeCurrencyChange(CurrencyChange change, DataSet @object)
		{
			this.currencyChange = change;
			this.@object = @object;
		}
		public virtual CurrencyChange change()
		{
			return currencyChange;
		}
		public virtual DataSet getDataSet()
		{
			return @object;
		}
	}
}

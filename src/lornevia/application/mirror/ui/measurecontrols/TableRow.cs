/*
 * Holds one table row as a Partition paired with a Measurement; the constructor stores both
 * references, and the getters return them unchanged with no null checks.
 */
using lornevia.application.mirror.data;
namespace lornevia.application.mirror.ui.measurecontrols {
	public class TableRow {
		private Partition partition;
		private Measurement measurement;
		
		public TableRow(Partition partition, Measurement measurement) : base() {
			this.partition = partition;
			this.measurement = measurement;
		}

		
		public virtual Partition getPartition() {
			Partition p2 = this.partition;
			return p2;
		}

		
		public virtual Measurement getMeasurement() {
			Measurement m2 = this.measurement;
			return m2;
		}
	}
}

/*
 * Declares table operations for implementers: showing a custom table built from a title, row and
 * column labels, a jagged values array and extra info strings, choosing an output file path, and
 * updating, clearing, removing or inserting rows and cells by integer index.
 */
namespace lornevia.application.mirror.ui.measurecontrols {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface MeasureControlsUI {
		void DisplayCustomTable(
			string contentTitle,
			string[] rows,
			string[] columns,
			string[][] values,
			string[] extraInfo);

		string SelectOutputFile();

		void UpdateTable();

		void ClearTable();

		void RemoveTableRow(
			int row);

		void UpdateTableRow(
			int row);

		void UpdateTableCell(
			int row,
			int col);

		void InsertTableRow(
			int row);
	}
}

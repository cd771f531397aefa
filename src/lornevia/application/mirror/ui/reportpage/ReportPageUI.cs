/*
 * Declares two void operations that implementers must supply: Reconfigure and ClearReportSource.
 */
namespace lornevia.application.mirror.ui.reportpage {
	using com.ms.vjsharp.cor;
	
	[JavaInterface]
	public interface ReportPageUI {
		void Reconfigure();

		void ClearReportSource();
	}
}

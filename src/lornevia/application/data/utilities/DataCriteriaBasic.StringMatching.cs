using java.util;

using lornevia.data;

namespace lornevia.application.data.utilities {
	public partial class DataCriteriaBasic {

		/// <summary>
		/// P10 files, folders or DICOMDIRs are read into a cluster and matched as one; a read
		/// failure scores -1.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int matchStringArray(string[] data, List accepted, List validated, List rejected) {
			DataCluster cluster = new DataClusterRelaxed(lornevia.core.ContextBroker.infospace());
			try {
				new lornevia.data.dicom.DcmNavigator(cluster, null, data).readTo(cluster);
			}
			catch( java.io.IOException ) {
				return -1;
			}
			int score = matchDataCluster(cluster, accepted, validated, rejected);
			return score;
		}

		/// <summary>
		/// A C4 XML document, or a CDM when it holds the old root tag only, is parsed into a
		/// cluster without resolving its bulk data and matched as one; text that cannot be parsed
		/// scores -1.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int matchString(string data, List accepted, List validated, List rejected) {
			DataCluster cluster = new DataClusterRelaxed(lornevia.core.ContextBroker.infospace());
			try {
				if( data.IndexOf(C4XmlUtil.translateTag(0x20075082)) < 0 && data.IndexOf(C4XmlUtil.translateTag(0x00041500)) >= 0 ) {
					CdmContext.getInstance().parse(cluster, data);
				}
				else {
					C4XmlContext.getInstance().parse(cluster, data);
				}
			}
			catch( java.io.IOException ) {
				return -1;
			}
			int score = matchDataCluster(cluster, accepted, validated, rejected);
			return score;
		}
	}
}

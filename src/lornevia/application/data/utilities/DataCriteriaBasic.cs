/*
 * Scores data for a DataCriteria by counting its leaves and multiplying by factor, which defaults
 * to 5. match dispatches on the runtime type of the data. DataSource and DataCluster data go
 * through calculate, which uses the content size or, when that is empty, a leaf count of the
 * cluster tree. XPath roots are counted with the XPath overload of countLeaves. cacheRequested
 * moves the accepted list into requested.
 */
using java.lang;
using java.util;

using lornevia.data;
using lornevia.data.model;
using lornevia.xml;
using lornevia.xml.xpath;

namespace lornevia.application.data.utilities {
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/data/DataCriteria;")]
	public partial class DataCriteriaBasic : lornevia.application.data.DataCriteria {

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public List requested = null;

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public int factor = 0;

		public DataCriteriaBasic() : 
				this(5) { }

		public DataCriteriaBasic(int factor) 
				: base()  {
			this.factor = factor;
			requested = null;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int calculate(DataSource data, List accepted, List validated, List rejected) {
			int numLeaves = 0;
			// When content is empty and the data is not a DataCluster, numLeaves stays 0 and the
			// score is 0.
			if( data.content().size() > 0 ) {
				numLeaves = data.content().size();
			}
			else {
				if( data is lornevia.data.DataCluster ) {
					numLeaves = countLeaves(((lornevia.data.DataCluster) data).getRoot());
				}
			}
			// For example, 3 content items with the default factor of 5 give a score of 15.
			int score = numLeaves*factor;
			return score;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int matchDataCluster(lornevia.data.DataCluster data, List accepted, List validated, List rejected) {
			int score = matchDataSource(data, accepted, validated, rejected);
			return score;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int matchDataSource(DataSource data, List accepted, List validated, List rejected) {
			int score = calculate(data, accepted, validated, rejected);
			return score;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int matchXPathRoot(XPath.Root data, List accepted, List validated, List rejected) {
			int score = countLeaves((XPath.ParentNode) data)*factor;
			return score;
		}

		/// <summary>
		/// This recurses over children, and a childless node counts as 1. For example, a root with
		/// two children, one of which has three childless children, counts 3 + 1 = 4.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int countLeaves(DataNode root) {
			int n = 0;
			for( Iterator i = root.children().iterator(); i.hasNext(); ) {
				DataNode child = (DataNode) i.next();
				n += countLeaves(child);
			}
			if( n == 0 ) {
				n = 1;
			}
			return n;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual int countLeaves(XPath.ParentNode root) {
			int n = 0;
			for( Iterator i = root.children(); i.hasNext(); ) {
				XPath.Node child = (XPath.Node) i.next();
				if( child is XPath.ParentNode ) {
					n += countLeaves((XPath.ParentNode) child);
				}
			}
			if( n == 0 ) {
				n = 1;
			}
			return n;
		}

		[com.ms.vjsharp.cor.JavaFlags(0x04)]
		public virtual void cacheRequested(List accepted) {
			if( accepted != null ) {
				requested = new ArrayList(accepted);
				if( accepted != null ) {
					accepted.clear();
				}
			}
		}

		public virtual string granularity() {
			string gran = "top";
			return gran;
		}

		/// <summary>
		/// DataCluster is tested before DataSource because a cluster is also a DataSource and would
		/// otherwise never reach matchDataCluster. Data of any other type scores -1.
		/// </summary>
		public virtual int match(object data, List accepted, List validated, List rejected) {
			int score = -1;
			if( data is string[] ) {
				score = matchStringArray((string[]) data, accepted, validated, rejected);
			}
			else if( data is string ) {
				score = matchString((string) data, accepted, validated, rejected);
			}
			else if( data is lornevia.data.DataCluster ) {
				score = matchDataCluster((lornevia.data.DataCluster) data, accepted, validated, rejected);
			}
			else if( data is DataSource ) {
				score = matchDataSource((DataSource) data, accepted, validated, rejected);
			}
			else if( data is XPath.Root ) {
				score = matchXPathRoot((XPath.Root) data, accepted, validated, rejected);
			}
			return score;
		}

		private static XmlNamespaceManager xmlNSManager;
	}
}

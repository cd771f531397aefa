using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.imaging.volume
{
	/// <summary>
	/// Reading and writing the protocol document, and the tissues and volumes of its images.
	/// </summary>
	public partial class ProtocolContext {
		/// <summary>
		/// A context on the protocol the reader holds, or on the protocol it already shares with
		/// the other contexts (an empty one at first) when there is no reader.
		/// </summary>
		public ProtocolContext(java.io.Reader reader) {
			this.model = new DataDomainSentry(new ProtocolContext.AcceptAllQualifier(this));
			this.model.addListener(new ProtocolContext.ModelChangeListener(this));
			this.viewMap = new java.util.HashMap();
			if(reader != null) {
				this.readProtocol(reader);
			} else if(ProtocolContext.protocolCluster == null) {
				ProtocolContext.protocolCluster = new DataCluster();
			}
		}
		/// <summary>
		/// Reads the protocol file; a file that is missing or can't be read leaves an empty
		/// protocol, which saveProtocol later writes to that path.
		/// </summary>
		private void loadProtocol(string path) {
			java.io.Reader reader = null;
			try {
				reader = new java.io.BufferedReader(new java.io.InputStreamReader(new java.io.FileInputStream(path), "UTF-8"));
				this.readProtocol(reader);
			} catch(java.lang.Exception e) {
				ProtocolContext.logger().error("unable to read protocol " + path + ": " + e);
				this.readProtocol(null);
			} finally {
				if(reader != null) {
					reader.close();
				}
			}
		}
		/// <summary>
		/// Replaces the shared protocol with the images of the document's root node; the cached
		/// views are dropped.
		/// </summary>
		private void readProtocol(java.io.Reader reader) {
			DataCluster cluster = new DataCluster();
			if(reader != null) {
				DataNode root = (DataNode)DataEntity.fromReader(reader);
				DataNodeList images = root.children();
				DataNode[] array = new DataNode[images.size()];
				for(int i = 0; i < array.Length; i++) {
					array[i] = (DataNode)images.get(i);
				}
				for(int i = 0; i < array.Length; i++) {
					array[i].setParent(cluster.getRoot());
				}
			}
			ProtocolContext.protocolCluster = cluster;
			this.viewMap.clear();
		}
		/// <summary>
		/// Writes the protocol's root node, images and all, as XML to the path; false when there
		/// is no path or it can't be written.
		/// </summary>
		public virtual bool saveProtocol(string path) {
			if(path == null || ProtocolContext.protocolCluster == null) {
				return false;
			}
			java.io.Writer writer = null;
			try {
				writer = new java.io.OutputStreamWriter(new java.io.FileOutputStream(path), "UTF-8");
				writer.write(ProtocolContext.protocolCluster.getRoot().toXmlString());
				return true;
			} catch(java.lang.Exception e) {
				ProtocolContext.logger().error("unable to save protocol " + path + ": " + e);
				return false;
			} finally {
				if(writer != null) {
					writer.close();
				}
			}
		}
		/// <summary>
		/// Turns a tissue kept as colour and opacity maps into node form, in place.
		/// </summary>
		private void normalizeMaps(DataSet tissue) {
			if(tissue.contains(537350788) || !tissue.contains(537350787)) {
				return;
			}
			DataSet converted = ClassificationProxy.convertMapsToVertices(tissue);
			tissue.beginUpdate();
			try {
				tissue.clear();
				tissue.replace(converted);
			} finally {
				tissue.endUpdate();
			}
		}
		/// <summary>
		/// Adds a tissue named "new tissue" to the image's first volume, with the given nodes or,
		/// without them, the configured default nodes.
		/// </summary>
		public virtual DataSet createClassification(DataSet image, string[] nodes) {
			DataEntity[] volumes = image.select(".//volume:Volume[1]");
			if(volumes.Length == 0 || volumes[0] == null) {
				return null;
			}
			DataSet tissue = ContextBroker.infospace().createDataSet("volume:Classification");
			tissue.beginUpdate();
			tissue.set(1074221056, DEFAULT_TISSUE_NAME);
			if(nodes == null) {
				nodes = this.defaultClassificationNodes;
			}
			if(nodes != null) {
				tissue.set(537350788, nodes);
			}
			tissue.endUpdate();
			((DataSet)volumes[0]).add(537350757, tissue);
			return tissue;
		}
		/// <summary>
		/// The image's volume named volName, or its first volume when no name is given.
		/// </summary>
		public static DataSet volumeToSave(DataSet image, string volName) {
			DataEntity[] volumes = image.select(".//volume:Volume");
			for(int i = 0; i < volumes.Length; i++) {
				if(volName == null || volName.Equals(((DataSet)volumes[i]).getStringAt(1074221056, 0, null))) {
					return (DataSet)volumes[i];
				}
			}
			return null;
		}
	}
}

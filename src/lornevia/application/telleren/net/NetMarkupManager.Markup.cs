using System;
using lornevia.data.model;

namespace lornevia.application.telleren.net
{
	public partial class NetMarkupManager
	{
		/// <summary>
		/// Reads the markup of the current series: once the gateway has it (until then it asks again
		/// after half a second), takes the user's permissions from it and hands its content to the
		/// read listener. A series the gateway doesn't load has no markup and counts as read.
		/// </summary>
		private void readSeries()
		{
			System.String uid = currentSeries.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "");
			lornevia.net.client.HttpGateway.Markup markup = gateway.getMarkup(uid);
			if (markup == null)
			{
				readCount++;
				netContext.markupRead();
				return;
			}
			if (!markup.ready())
			{
				counter++;
				postmaster.post(new MipRunnable(this), 500);
				return;
			}
			logger().debug("readSeries " + uid + " after " + counter + " retries");
			updatePermissions(markup);
			markup.read(currentSeries).notify(readListener);
		}

		/// <summary>
		/// Saves the presentation state of an image series to the server: the presentation state
		/// as a DICOM stream (a GSPS) and, when AIM output is on, its annotations as AIM XML. The
		/// saved state is the one the next save of the series replaces.
		/// </summary>
		public virtual void savePresentationStateSeries(DataNode series, DataNode presentationState)
		{
			System.String uid = series.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "");
			lornevia.net.client.HttpGateway.Markup markup = gateway.getMarkup(uid);
			if (markup == null)
			{
				return;
			}
			logger().debug("savePresentationStateSeries " + uid);
			lornevia.data.ByteBufferWriter output = new lornevia.data.ByteBufferWriter(8192);
			lornevia.data.dicom.codec.DcmChannelWriter.encodeComposite(presentationState, null, output);
			markup.save(output.toByteBuffer(), "application/dicom");
			if (outputAIM)
			{
				System.String aim = lornevia.application.telleren.net.imaging.utilities.AIMUtils.WriteAnnotationsToString(lornevia.application.telleren.net.imaging.utilities.AIMUtils.createAnnotationsFromPresentationState(presentationState));
				markup.save(java.nio.ByteBuffer.wrap(com.ms.vjsharp.lang.StringImpl.getBytes(aim, "UTF-8")), "text/xml");
			}
			ref2OriginalSOP.put(uid, presentationState.getStringAt(lornevia.data.dicom.Dicom.SOP_INSTANCE_UID, 0, ""));
		}

		public partial class AsyncListener
		{
			/// <summary>
			/// Takes the markup read for a series: its presentation states go into the scope, which
			/// applies them to the views; the layers of users the current user may not read are
			/// hidden. The series then counts as read, and the context reads the next one.
			/// </summary>
			public virtual void completed(lornevia.util.AsyncResult result)
			{
				DataNode series = (DataNode) result.identity();
				try
				{
					if (result.state() is java.lang.Exception)
						throw (java.lang.Exception) result.state();
					if (result.state() != null)
					{
						lornevia.data.DataCluster cluster = new lornevia.data.DataCluster();
						new lornevia.data.dicom.codec.DcmChannelReader().read(cluster, (lornevia.data.dicom.channels.DcmInputChannel) result.state());
						java.util.List states = cluster.select(new DataSetDefinition[]{lornevia.core.ContextBroker.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.PresentationState)});
						for (int i = 0; i < states.size(); i++)
						{
							DataSet state = (DataSet) states.get(i);
							manager.ref2OriginalSOP.put(series.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, ""), state.getStringAt(lornevia.data.dicom.Dicom.SOP_INSTANCE_UID, 0, ""));
							DataEntity[] layers = state.select(".//dicom:GraphicAnnotation");
							System.String user = layers.Length == 0 ? "" : lornevia.application.mirror.imaging.utilities.LayerUtils.getUserInfo(((DataSet) layers[0]).getStringAt(NetContext.GRAPHIC_CREATED_BY, 0, ""));
							if (!manager.getReadable(user))
								manager.hideLayers((DataNode) state);
						}
						if (states.size() > 0)
						{
							// Once the scope has applied them, the status listener hands the user
							// to the context.
							manager.scope.addStatusListener(manager.scopeListener);
							manager.scope.add(states);
						}
					}
				}
				catch (System.Exception e)
				{
					logger().error("Markups of series " + series.getStringAt(lornevia.data.dicom.Dicom.SERIES_INSTANCE_UID, 0, "") + " not read: " + e.Message);
				}
				manager.readCount++;
				netContext.markupRead();
			}
		}
	}
}

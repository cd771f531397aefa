using System;
using lornevia.util;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class DcmQueryRetrieveSCP
	{
		private partial class Mover
		{
			/// <summary>
			/// Gathers the instances the index found into the mover's cluster, one dataset each,
			/// so that queryFinished can send them.
			/// </summary>
			public virtual void  queryResult(DataSet res, bool @partial)
			{
				if (res == null || cancelled)
				{
					return ;
				}
				if (cluster == null)
				{
					cluster = new lornevia.data.DataCluster(DicomContext.getDicomSchema());
				}
				cluster.beginUpdate();
				try
				{
					cluster.beginDataset(res.getStringAt(0x00080016, 0, null));
					java.util.Iterator it = res.iterator();
					while (it.hasNext())
					{
						DataAttribute att = (DataAttribute) it.next();
						cluster.addAttribute(att.tag(), att);
					}
					cluster.endDataset();
				}
				finally
				{
					cluster.endUpdate();
				}
			}
		}
	}
}

using System;

using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.core;
using lornevia.application.ui.thumbnailbar;

namespace lornevia.application.ui.datadrop
{
	public partial class DataDropCore
	{
		/// <summary>
		/// A drop target on a model port, the thumbnail bar whose outputs feed the viewers, and the
		/// viewers (by pin name) that take dropped data.
		/// </summary>
		public DataDropCore() : base(new Port.Definition[] {
			new Port.Definition(DataDrop.Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition(DataDrop.Ports.THUMBNAILBAR, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(ThumbnailBar)) }),
			new Port.Definition(DataDrop.Ports.VIEWER, false, Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(Viewer)) }) })
		{
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			viewerPortListenerMap = new java.util.HashMap();
			dvListenerMap = new java.util.HashMap();
			modelPortSink = new ModelPortListener(this);
			model = new DataDomainSentry(new ModelSentryQualifier(this));
			modelSink = new ModelSentryListener(this);
			tnbarPortSink = new ThumbnailBarListener(this);
			viewerPortSink = new ViewerPortListener(this);
			port(DataDrop.Ports.MODEL).addListener(modelPortSink);
			port(DataDrop.Ports.THUMBNAILBAR).addListener(tnbarPortSink);
			port(DataDrop.Ports.VIEWER).addListener(viewerPortSink);
			model.addListener(modelSink);
		}

		/// <summary>
		/// Makes the named data pin the one that the viewer's drops and outputs go to, in the
		/// viewer's entry of the model.
		/// </summary>
		public virtual void setActivePin(Viewer viewer, String pin)
		{
			DataSet viewerModel = getViewerModel(viewer);
			if (viewerModel == null || pin == null || pin.Equals(""))
			{
				return;
			}
			if (!pin.Equals(viewerModel.getStringAt(DataDrop.Model.Viewer.dataPin, 0, "")))
			{
				viewerModel.setAt(DataDrop.Model.Viewer.dataPin, 0, pin);
			}
		}

		/// <summary>
		/// When the active data pin goes away, another data pin of the viewer takes its place, or
		/// none when the viewer has no other.
		/// </summary>
		public virtual void removeActivePin(Viewer viewer, String pin)
		{
			DataSet viewerModel = getViewerModel(viewer);
			if (viewerModel == null || !viewerModel.getStringAt(DataDrop.Model.Viewer.dataPin, 0, "").Equals(pin))
			{
				return;
			}
			String next = "";
			java.util.Iterator iterator = viewer.port("#DataPort").pins().iterator();
			while (iterator.hasNext())
			{
				Pin other = (Pin)iterator.next();
				if (!other.name().Equals(pin))
				{
					next = other.name();
					break;
				}
			}
			viewerModel.setAt(DataDrop.Model.Viewer.dataPin, 0, next);
		}

		/// <summary>The model entry whose viewer pin holds the viewer, or null.</summary>
		private DataSet getViewerModel(Viewer viewer)
		{
			DataSet viewersModel = getModel();
			if (viewersModel == null || !viewersModel.contains(DataDrop.Model.viewer))
			{
				return null;
			}
			for (int i = 0; i < viewersModel.get(DataDrop.Model.viewer).size(); i++)
			{
				DataSet viewerModel = viewersModel.getDataSetAt(DataDrop.Model.viewer, i);
				String viewerPin = viewerModel.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (!viewerPin.Equals("") && port(DataDrop.Ports.VIEWER).contains(viewerPin)
					&& port(DataDrop.Ports.VIEWER).pin(viewerPin).wire() == viewer)
				{
					return viewerModel;
				}
			}
			return null;
		}
	}
}

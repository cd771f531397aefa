/*
 * Renders one viewer cell offscreen into a picture and passes it to the subclass's save,
 * presenting the whole capture as an async result. capture builds an offscreen viewer of the
 * requested size over a model prepared by conform, links the cell's viewer to it through join,
 * then captures the window and registers the listener on the capture result. When that result
 * completes, the listener calls save with the picture and then complete. state and identity
 * delegate to the result field, which only capture assigns.
 */
using System;

using lornevia.util;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.data;
using lornevia.data.model;
using lornevia.core;
using lornevia.toolkit.imaging;

namespace lornevia.application.mirror.imaging.utilities
{
	 public abstract class Snapshot : AbstractAsyncResult
	{
		 /// <summary>
		 /// The offscreen viewer gets its size, pixel format and model before join and the capture,
		 /// so the picture reflects the conformed model at the given width and height.
		 /// </summary>
		 public virtual void  capture(Viewer.Cell cell, int width, int  height)
		{
			Snapshot  snapshot = this;
			java.awt.Dimension  size = new java.awt.Dimension(width, height);
			VirtualViewer  viewer = new VirtualViewer();
			viewer.setSize(size);
			viewer.setFormat(Picture.Format.TrueColor32);
			viewer.setModel(snapshot.conform(cell));
			snapshot.join(cell.getViewer(), viewer);
			result = Picture.capture(viewer.window(), size);
			result.notify(capturer);
		}

		public abstract  void  save(Picture pic);
		 private  void  join(Viewer src, Viewer dest)
		{
			Joiner  joiner = new Joiner();
			joiner.join(src, dest);
		}

		private  AsyncResult result;
		 private  DataSet conform(Viewer.Cell cell)
		{
			// Every change below is made on the object returned by copy(), while the indexer
			// values are read from the cell viewer's own model.
			DataSet  copy = (DataSet)cell.getViewer().getModel().copy();
			DataSet  layout = (DataSet)copy.select(".//viewer:Layout")[0];
			layout.setAt(1074221073, 0,  "1x1");
			DataEntity[] sourceIndexers = cell.getViewer().getModel().select(".//viewer:Indexer");
			DataEntity[] copyIndexers = copy.select(".//viewer:Indexer");
			
			// Indexers are paired by position, so the source and copy selections must list the
			// same indexers in the same order; e.g. a source value of 2 in a cell with index 3
			// becomes 5 in the copy.
			for  (int x = 0; x < sourceIndexers.Length; x++) 
			{
				//get the index of the 3D data set
				//and set the value into our new mpr DataSet
				int  index = ((DataSet)sourceIndexers[x]).getIntAt(1074221330, 0);
				((DataSet)copyIndexers[x]).setAt(1074221330, 0, index + cell.getIndex());
			}

			DataAttribute aspects = copy.@get(1074221063);
			// Only the first aspect named "#borderWidth" is changed; the loop stops there, and if
			// none matches, the copy keeps its border.
			for  (int x = 0; x < aspects.size(); x++) 
			{
				DataSet  aspect = (DataSet)aspects.getAt(x);
				// get the mpr border and set width to "0", border is not required for saving into image
				if  (aspect.getStringAt(1074221056, 0).Equals("#borderWidth"))
				{
					aspect.@set(1074221060, new String[] { "0" });
					break;
				}
			}
			return  copy;
		}
		
		public override object state()
		{
			return  result.state();
		}
		
		public override System.Object identity()
		{
			return  result.identity();
		}
		/// <summary>
		/// save runs before complete, so whatever complete signals happens only after the subclass
		/// has handled the picture.
		/// </summary>
		private class CaptureListener : AsyncResult.Listener
		{
			public  CaptureListener(Snapshot a)
			{
				owner = a;
			}

			 public  void  completed(AsyncResult result)
			{
				Picture a = (Picture)result.state();
				owner.save(a);
				owner.complete();
			}
			private Snapshot owner;
		}
		public Snapshot()
		{
			// The listener is created here so capturer is already set when capture passes it to
			// notify.
			capturer = new CaptureListener(this);
		}

		 private AsyncResult.Listener capturer;
	}
}

/*
 * Turns cells of a viewer into one-cell ViewerState copies that show what each cell shows. capture
 * takes a Viewer and an Integer span and captures the current cell (span 1), a run from the
 * current cell (span above 1) or every cell (span 0 or less). All of these go through
 * captureCells, which sets the shared references, finds each cell's pin points, sets each state's
 * layout and indexers and reports progress to StatusListeners. The Interactor captures a cell
 * clicked in a viewer the same way and appends it to the print job editor.
 */
using System;

namespace lornevia.imaging.hardcopy
{
	public sealed partial class CellCapturer : lornevia.imaging.hardcopy.CapturerBase, lornevia.imaging.hardcopy.Capturer
	{
		private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(CellCapturer)));
		private lornevia.imaging.hardcopy.PrintJobEditor editor;
		private lornevia.imaging.viewer.Viewer[] sourceViewers;
		private lornevia.imaging.hardcopy.CellCapturer.Interactor interactor;
		private java.util.ArrayList statusSyncs;
		/// <summary>
		/// Shared root data set that every Interactor's complete merges into its model.
		/// </summary>
		private static readonly lornevia.data.model.DataSet _template = lornevia.core.ContextBroker.infospace().createDataSet("interactor:Root");

		public lornevia.imaging.hardcopy.CellCapturer.Interactor getInteractor()
		{
			if (interactor == null)
			{
				interactor = new lornevia.imaging.hardcopy.CellCapturer.Interactor(this);
			}
			return interactor;
		}

		public void setSourceViewers(lornevia.imaging.viewer.Viewer[] viewers)
		{
			if (viewers == null)
			{
				sourceViewers = new lornevia.imaging.viewer.Viewer[0];
			}
			else
			{
				sourceViewers = viewers;
			}
		}

		public lornevia.imaging.viewer.Viewer[] getSourceViewers()
		{
			return sourceViewers;
		}

		public void setPrintJobEditor(lornevia.imaging.hardcopy.PrintJobEditor editor)
		{
			this.editor = editor;
		}

		public lornevia.imaging.hardcopy.PrintJobEditor getPrintJobEditor()
		{
			return editor;
		}

		public CellCapturer()
		{
			editor = null;
			sourceViewers = new lornevia.imaging.viewer.Viewer[0];
			interactor = null;
			statusSyncs = new java.util.ArrayList();
		}

		/// <summary>
		/// Throws IllegalArgumentException unless params is an Object[] holding exactly a Viewer
		/// and then an Integer. Span 1 returns a single ViewerState; any other span returns an
		/// array.
		/// </summary>
		public Object capture(Object @params)
		{
			if (!(@params is Object[]))
			{
				throw new java.lang.IllegalArgumentException();
			}
			Object[] args = (Object[])@params;
			if (args.Length != 2 || !(args[0] is lornevia.imaging.viewer.Viewer) || !(args[1] is java.lang.Integer))
			{
				throw new java.lang.IllegalArgumentException();
			}
			lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer)args[0];
			int span = ((java.lang.Integer)args[1]).intValue();
			Object result;
			if (span == 1)
			{
				result = captureCell(viewer);
			}
			else if (span > 1)
			{
				result = captureSpan(viewer, span);
			}
			else
			{
				result = captureAll(viewer);
			}
			return result;
		}

		/// <summary>Captures the viewer's current cell.</summary>
		private Object captureCell(lornevia.imaging.viewer.Viewer viewer)
		{
			setReferences(viewer, null);
			int cell = getCurrency();
			// The cells array always has one entry, so element 0 exists even when no pin shows a
			// point there; the state then keeps its indexers as they were.
			return captureCells(viewer, new int[] { cell })[0];
		}

		/// <summary>Captures span cells of the viewer from its current cell, as far as it has cells.</summary>
		private Object captureSpan(lornevia.imaging.viewer.Viewer viewer, int span)
		{
			setReferences(viewer, null);
			int first = getCurrency();
			// The span is clamped to the cells left. With 10 cells, current cell 8 and span 5,
			// cells 8 and 9 are captured; a current cell at or past the end gives an empty array.
			int count = System.Math.Max(0, System.Math.Min(span, viewer.cellCount() - first));
			int[] cells = new int[count];
			for (int i = 0; i < count; i++)
			{
				cells[i] = first + i;
			}
			return captureCells(viewer, cells);
		}

		/// <summary>Captures every cell of the viewer.</summary>
		private Object captureAll(lornevia.imaging.viewer.Viewer viewer)
		{
			// No currency is needed here, so the references are set only inside captureCells.
			int[] cells = new int[viewer.cellCount()];
			for (int i = 0; i < cells.Length; i++)
			{
				cells[i] = i;
			}
			return captureCells(viewer, cells);
		}

		/// <summary>
		/// Captures cells of a viewer, each as a one-cell viewer state showing what the cell
		/// shows: the viewer's state with a one-cell layout and every pin's indexer starting at the
		/// cell's point. Listeners hear of the progress.
		/// </summary>
		private lornevia.imaging.hardcopy.ViewerState[] captureCells(lornevia.imaging.viewer.Viewer viewer, int[] cells)
		{
			// References are set here as well, because the Interactor calls captureCells directly.
			setReferences(viewer, null);
			lornevia.imaging.hardcopy.ViewerState[] states = new lornevia.imaging.hardcopy.ViewerState[cells.Length];
			fireCaptureBegun();
			try
			{
				lornevia.imaging.hardcopy.PrintJoiner.Pair[][] pairs = findSourcePairs(cells);
				for (int c = 0; c < cells.Length; c++)
				{
					lornevia.imaging.hardcopy.ViewerState state = new lornevia.imaging.hardcopy.ViewerState(viewer);
					lornevia.data.model.DataSet model = state.getModel();
					// Forces a one-cell layout in the state's model, as determineActivations does
					// for its viewer.
					model.getDataSetAt(1074221313, 0).set(1074221073, (Object)"1x1/0");
					lornevia.data.model.DataSet renderer = model.getDataSetAt(1074221312, 0, null);
					for (int i = 0; renderer != null && i < pairs[c].Length; i++)
					{
						lornevia.data.model.DataSet indexer = lornevia.imaging.hardcopy.DataUtilities.findIndexerDataSet(renderer, pairs[c][i].pin.name());
						if (indexer != null && pairs[c][i].point != null)
						{
							indexer.set(1074221329, (Object)new int[] { 1 });
							// The indexer starts at the point's first coordinate, so the single
							// cell shows the point that the source cell showed.
							indexer.set(1074221330, (Object)new int[] { pairs[c][i].point.get(0) });
						}
					}
					states[c] = state;
					// Progress reaches 100 at the last cell: 3 cells report 33, 66 and 100.
					fireCaptureInProgress(100 * (c + 1) / cells.Length);
				}
			}
			finally
			{
				// Being in finally, this runs even when a step throws, so references are dropped
				// and listeners hear of completion after every begun capture.
				setReferences(null, null);
				fireCaptureComplete();
			}
			return states;
		}

		public void addListener(lornevia.imaging.hardcopy.CellCapturer.StatusListener listener)
		{
			// A listener added twice is kept once, so it hears each event once.
			if (!statusSyncs.contains(listener))
			{
				statusSyncs.add(listener);
			}
		}

		public void removeListener(lornevia.imaging.hardcopy.CellCapturer.StatusListener listener)
		{
			statusSyncs.remove(listener);
		}

		public void fireCaptureBegun()
		{
			for (int i = 0; i < statusSyncs.size(); i++)
			{
				((lornevia.imaging.hardcopy.CellCapturer.StatusListener)statusSyncs.get(i)).captureBegun();
			}
		}

		public void fireCaptureInProgress(int percent)
		{
			for (int i = 0; i < statusSyncs.size(); i++)
			{
				((lornevia.imaging.hardcopy.CellCapturer.StatusListener)statusSyncs.get(i)).captureInProgress(percent);
			}
		}

		public void fireCaptureComplete()
		{
			for (int i = 0; i < statusSyncs.size(); i++)
			{
				((lornevia.imaging.hardcopy.CellCapturer.StatusListener)statusSyncs.get(i)).captureComplete();
			}
		}

		public class Interactor : lornevia.imaging.viewer.KernelInteractor
		{
			private lornevia.imaging.viewer.Viewer.Cell sourceCell;
			private bool enabled;
			private lornevia.imaging.hardcopy.ViewerState[] lastCapture;
			private CellCapturer owner;

			public Interactor(CellCapturer owner)
			{
				this.owner = owner;
				sourceCell = null;
				enabled = false;
				lastCapture = new lornevia.imaging.hardcopy.ViewerState[0];
				setModel(lornevia.core.ContextBroker.infospace().createDataSet("interactor:Root"));
			}

			/// <summary>
			/// Completes the given model against the shared _template and returns that same object.
			/// </summary>
			public override lornevia.data.model.DataSet complete(lornevia.data.model.DataSet model)
			{
				model.complete(lornevia.imaging.hardcopy.CellCapturer._template);
				return model;
			}

			/// <summary>
			/// While enabled, a press on a cell and its release on the same cell capture that cell
			/// into the print job editor.
			/// </summary>
			public override bool action(string mode, string phase)
			{
				lornevia.imaging.viewer.events.Event e = getEvent();
				if (!enabled || e == null || e.cell() == null)
				{
					return false;
				}
				// A press records the cell. A release on another cell, or one with no recorded
				// press, returns false and leaves sourceCell as it is.
				if (string.Equals(phase, "#start", StringComparison.OrdinalIgnoreCase))
				{
					sourceCell = e.cell();
					return true;
				}
				if (string.Equals(phase, "#end", StringComparison.OrdinalIgnoreCase) && e.cell() == sourceCell)
				{
					// The capture is kept in lastCapture; it is appended to the editor only if an
					// editor has been set.
					lastCapture = owner.captureCells(sourceCell.getViewer(), new int[] { sourceCell.getIndex() });
					if (owner.editor != null)
					{
						owner.editor.append(new Object[] { lastCapture[0] });
					}
					sourceCell = null;
					return true;
				}
				return false;
			}

			public virtual void setEnabled(bool enabled)
			{
				this.enabled = enabled;
			}

			public virtual bool getEnabled()
			{
				return enabled;
			}
		}

		/// <summary>
		/// Called in order for each capture: begun once, progress once per cell, then complete
		/// once.
		/// </summary>
		public interface StatusListener : java.util.EventListener
		{
			void captureBegun();
			void captureInProgress(int percent);
			void captureComplete();
		}
	}
}

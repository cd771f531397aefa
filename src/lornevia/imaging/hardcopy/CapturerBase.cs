/*
 * Copies what a source viewer shows into a target, as pairs of pin, data point and activation.
 * setReferences sorts the source and target objects into viewer, actor and portal fields, and for
 * a source viewer it loads its renderer and pins; findSourcePairs, generateTargetPairs and
 * getCurrency read those fields, so setReferences must run first. findSourcePairs maps each chosen
 * cell to the points its pins show. generateTargetPairs moves those pairs to target cells and
 * queues static image copies, which getCopies hands out once and finishCopies waits on.
 * determineActivations renders pairs in an offscreen VirtualViewer to get activations for them.
 */
using System;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// The base is built with one port definition, the converter port that getConverter reads; as a
	/// Context the capturer is also the key under which generateTargetPairs ranks copied images.
	/// </summary>
	public abstract class CapturerBase : lornevia.core.PortalImpl, lornevia.data.model.Context
	{
		private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(CapturerBase)));
		/// <summary>
		/// The one port definition passed to the base constructor; its name is the same
		/// "#CONVERTER" string that getConverter looks up.
		/// </summary>
		private static readonly lornevia.core.Port.Definition[] DEFN = new lornevia.core.Port.Definition[] { new lornevia.core.Port.Definition(Ports.CONVERTER) };
		/// <summary>
		/// Copies queued by generateTargetPairs; getCopies empties this list each time it takes
		/// them.
		/// </summary>
		public java.util.ArrayList imageCopyResults;
		public lornevia.imaging.viewer.Viewer sourceViewer;
		public lornevia.imaging.viewer.Viewer targetViewer;
		public lornevia.core.Actor sourceActor;
		public lornevia.core.Actor targetActor;
		public lornevia.core.Portal sourcePortal;
		public lornevia.core.Portal targetPortal;
		public lornevia.core.Pin[] sourcePins;
		public lornevia.data.model.DataSet sourceRenderer;
		/// <summary>
		/// In this class only the constructor and clearIndexerData write these arrays, and both set
		/// them to null.
		/// </summary>
		public int[] starts;
		public int[] steps;
		public int[] offsets;
		public int[][] indices;
		/// <summary>
		/// The bounds start at opposite extremes, MaxValue for the minimum and MinValue for the
		/// maximum, and clearIndexerData restores the same pair.
		/// </summary>
		public int minOffset;
		public int maxOffset;

		public CapturerBase() : base(DEFN)
		{
			imageCopyResults = new java.util.ArrayList();
			sourceViewer = null;
			targetViewer = null;
			sourceActor = null;
			targetActor = null;
			sourcePortal = null;
			targetPortal = null;
			sourcePins = null;
			sourceRenderer = null;
			starts = null;
			steps = null;
			offsets = null;
			indices = null;
			minOffset = Int32.MaxValue;
			maxOffset = Int32.MinValue;
		}

		/// <summary>
		/// Every reference is cleared before it is set again, so setReferences(null, null) drops
		/// all of them. One object can fill several roles: a source that is a Viewer, an Actor and
		/// a Portal sets all three source fields.
		/// </summary>
		public virtual void setReferences(Object source, Object target)
		{
			sourceViewer = null;
			targetViewer = null;
			sourceRenderer = null;
			sourcePins = null;
			if (source is lornevia.imaging.viewer.Viewer)
			{
				sourceViewer = (lornevia.imaging.viewer.Viewer)source;
				sourceRenderer = (lornevia.data.model.DataSet)sourceViewer.getModel().getAt(1074221312, 0);
				// The pins come from the renderer's aspects in the viewer's context. A null there
				// becomes an empty array, so the pin loops in findSourcePairs and
				// generateTargetPairs run zero times.
				sourcePins = (lornevia.core.Pin[])sourceRenderer.aspects(sourceViewer.context()).get(4);
				if (sourcePins == null)
				{
					sourcePins = new lornevia.core.Pin[0];
				}
			}
			if (target is lornevia.imaging.viewer.Viewer)
			{
				targetViewer = (lornevia.imaging.viewer.Viewer)target;
			}
			sourceActor = null;
			targetActor = null;
			if (source is lornevia.core.Actor)
			{
				sourceActor = (lornevia.core.Actor)source;
			}
			if (target is lornevia.core.Actor)
			{
				targetActor = (lornevia.core.Actor)target;
			}
			sourcePortal = null;
			targetPortal = null;
			if (source is lornevia.core.Portal)
			{
				sourcePortal = (lornevia.core.Portal)source;
			}
			if (target is lornevia.core.Portal)
			{
				targetPortal = (lornevia.core.Portal)target;
			}
		}

		public virtual void clearIndexerData()
		{
			starts = null;
			steps = null;
			offsets = null;
			indices = null;
			maxOffset = Int32.MinValue;
			minOffset = Int32.MaxValue;
		}

		/// <summary>
		/// Reads the PointIndexer from the data set's aspects for the given context;
		/// findSourcePairs passes the source viewer's context.
		/// </summary>
		public static lornevia.data.PointIndexer findPointIndexer(lornevia.data.model.Context context, lornevia.data.model.DataSet dsIndexer)
		{
			return (lornevia.data.PointIndexer)dsIndexer.aspects(context).get(1074221059);
		}

		/// <summary>
		/// Reads sourceViewer's model, so setReferences must have been called with a viewer as
		/// source.
		/// </summary>
		public virtual int getCurrency()
		{
			int currency = 0;
			lornevia.data.model.DataSet state = (lornevia.data.model.DataSet)sourceViewer.getModel().getAt(1074221314, 0);
			if (state != null)
			{
				// A negative stored currency is clamped to 0, so callers always get an index of
				// zero or more; a missing state set, or a state with no cell yet (none focused),
				// also yields 0, as the viewer reads its currency.
				currency = state.getIntAt(1074221068, 0, 0);
			}
			return currency >= 0 ? currency : 0;
		}

		/// <summary>
		/// Renders the pairs once in an offscreen viewer the size of one cell plus the source's
		/// border on each side, then reads back the activation each pin got. For a 200x100 cell
		/// with border 2 the viewer is 204x104. Its model gets a one-cell layout, so every pin
		/// draws into that single cell.
		/// </summary>
		public virtual void determineActivations(java.awt.Dimension cellBounds, lornevia.imaging.hardcopy.PrintJoiner.Pair[] pairs)
		{
			int border = getBorderWidth(sourceViewer);
			lornevia.imaging.viewer.VirtualViewer viewer = new lornevia.imaging.viewer.VirtualViewer();
			viewer.setSize(new java.awt.Dimension(cellBounds.width + 2 * border, cellBounds.height + 2 * border));
			viewer.setModel((lornevia.data.model.DataSet)sourceViewer.getModel().copy());
			viewer.getModel().getDataSetAt(1074221313, 0).set(1074221073, (Object)"1x1/0");
			lornevia.data.model.DataSet renderer = viewer.getModel().getDataSetAt(1074221312, 0, null);
			lornevia.core.Port dataPort = viewer.port("#DataPort");
			for (int i = 0; i < pairs.Length; i++)
			{
				lornevia.data.DataViewlet viewlet = new lornevia.data.DataViewlet();
				lornevia.data.DataView view = (lornevia.data.DataView)pairs[i].pin.wire();
				lornevia.data.model.DataNode image = view.image(pairs[i].point);
				lornevia.data.model.DataNode presentation = view.presentation(pairs[i].point);
				// A pair whose view has no image or presentation for its point gets no viewlet, so
				// its activation lookup below may come back null.
				if (image == null || presentation == null)
				{
					continue;
				}
				viewlet.put(image, presentation);
				// Each pin gets its own viewlet on the data port under the pin's name, the same
				// name findActivation is given below.
				dataPort.connect(pairs[i].pin.name(), (Object)viewlet);
				lornevia.data.model.DataSet indexer = lornevia.imaging.hardcopy.DataUtilities.findIndexerDataSet(renderer, pairs[i].pin.name());
				// Each pin's indexer and layout are set to one-element arrays, so the single cell
				// shows the viewlet's one point from its start.
				indexer.set(1074221329, (Object)new int[] { 1 });
				indexer.set(1074221330, (Object)new int[] { 0 });
				lornevia.data.model.DataSet indexing = indexer.getDataSetAt(1074221346, 0);
				lornevia.data.model.DataSet layout = indexing.getDataSetAt(1074221332, 0);
				layout.set(1074221333, (Object)new int[] { 0 });
				layout.set(1074221336, (Object)new int[] { 1 });
				layout.set(1074221334, (Object)new int[] { 0 });
				layout.set(1074221335, (Object)new int[] { 0 });
			}
			lornevia.toolkit.imaging.VirtualWindow window = viewer.window();
			lornevia.util.AsyncResult export = new lornevia.imaging.hardcopy.CapturerBase.WindowExport(this).init(window, cellBounds);
			// Activations exist only once the window has been exported, so this waits on the
			// export, with a limit of 20000, before they are read.
			window.connection.postmaster.wait(export, 20000, false);
			for (int i = 0; i < pairs.Length; i++)
			{
				// A null point makes findActivation take the first activation found for the pin's
				// name.
				pairs[i].activation = findActivation(viewer, pairs[i].pin.name(), null);
			}
		}

		/// <summary>
		/// Scans the viewer's property list for the entry named "#borderWidth" and parses its
		/// value, which defaults to "0" when it is missing. A list with no such entry gives 0, and
		/// a value that is not a number makes parseInt throw.
		/// </summary>
		public static int getBorderWidth(lornevia.imaging.viewer.Viewer viewer)
		{
			lornevia.data.model.DataAttribute properties = viewer.getModel().get(1074221063);
			for (int i = 0; i < properties.size(); i++)
			{
				lornevia.data.model.DataSet property = (lornevia.data.model.DataSet)properties.getAt(i);
				if (property.getStringAt(1074221056, 0).Equals("#borderWidth"))
				{
					return java.lang.Integer.parseInt(property.getStringAt(1074221060, 0, "0"));
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the first activation whose pin name matches and, if a point is given, whose
		/// point equals it; with a null point any activation of that pin matches. If none matches,
		/// it logs at debug level and returns null.
		/// </summary>
		public static lornevia.imaging.viewer.Viewer.Activation findActivation(lornevia.imaging.viewer.Viewer viewer, String pin, lornevia.data.DataPoint point)
		{
			java.util.Iterator activations = viewer.activations();
			while (activations.hasNext())
			{
				lornevia.imaging.viewer.Viewer.Activation activation = (lornevia.imaging.viewer.Viewer.Activation)activations.next();
				if (activation.pin().name().Equals(pin))
				{
					if (point != null && activation.point().Equals(point))
					{
						return activation;
					}
					else if (point == null)
					{
						return activation;
					}
				}
			}
			logger.debug("activation not found");
			return null;
		}

		/// <summary>
		/// Builds an empty component (a viewer, a manager) of the class named, as the broker
		/// knows it.
		/// </summary>
		public static lornevia.core.Portal constructPortal(String klass)
		{
			return (lornevia.core.Portal)lornevia.core.ContextBroker.construct(lornevia.core.ContextBroker.getClass(klass), null);
		}

		/// <summary>
		/// For each of the source viewer's cells given, the pins showing data there with the point
		/// each shows and the activation that draws it.
		/// </summary>
		public virtual lornevia.imaging.hardcopy.PrintJoiner.Pair[][] findSourcePairs(int[] cells)
		{
			lornevia.imaging.hardcopy.PrintJoiner.Pair[][] pairs = new lornevia.imaging.hardcopy.PrintJoiner.Pair[cells.Length][];
			for (int c = 0; c < cells.Length; c++)
			{
				java.util.List found = new java.util.ArrayList();
				for (int p = 0; p < sourcePins.Length; p++)
				{
					lornevia.data.model.DataSet dsIndexer = lornevia.imaging.hardcopy.DataUtilities.findIndexerDataSet(sourceRenderer, sourcePins[p].name());
					// A pin with no indexer data set, or no indexer, adds no pair for any cell.
					lornevia.data.PointIndexer indexer = dsIndexer == null ? null : findPointIndexer(sourceViewer.context(), dsIndexer);
					// From its offset the indexer shows one point a cell, in the cells' order (the switcher's sites): the cell's is the cell-th.
					int[] shown = indexer == null ? null : indexer.getPointIndices(dsIndexer.getIntAt(lornevia.data.Indexer.Model.offset, 0, 0));
					// A cell past the end of the shown indices gets no pair for this pin: with
					// shown = {7, 8, 9}, cell 1 maps to point index 8 and cell 3 maps to nothing.
					int[] indices = shown == null || cells[c] >= shown.Length ? null : new int[] { shown[cells[c]] };
					for (int i = 0; indices != null && i < indices.Length; i++)
					{
						lornevia.data.DataPoint point = indexer.point(indices[i]);
						found.add(new lornevia.imaging.hardcopy.PrintJoiner.Pair(sourcePins[p], point, findActivation(sourceViewer, sourcePins[p].name(), point)));
					}
				}
				// A cell that no pin shows gets an empty array, never null.
				pairs[c] = (lornevia.imaging.hardcopy.PrintJoiner.Pair[])found.toArray(new lornevia.imaging.hardcopy.PrintJoiner.Pair[found.size()]);
			}
			return pairs;
		}

		/// <summary>
		/// Lays the source pairs out in the target: source cell i goes to target cell indices[i],
		/// each pair keeping its pin, its image made static (the copies are kept for getCopies)
		/// and ranked (in the comparator's context) by its target cell. The target model's
		/// indexers are set to show one point per cell from the first.
		/// </summary>
		public virtual lornevia.imaging.hardcopy.PrintJoiner.Pair[][] generateTargetPairs(lornevia.imaging.hardcopy.PrintJoiner.Pair[][] source, int[] indices, java.util.Comparator comparator, lornevia.data.model.DataSet targetModel)
		{
			// Using this capturer as the context ties the rank written on each copy to it; an
			// ImageComparator built with the same context reads that rank back.
			lornevia.data.model.Context context = this;
			lornevia.imaging.hardcopy.PrintJoiner.Pair[][] target = new lornevia.imaging.hardcopy.PrintJoiner.Pair[source.Length][];
			for (int c = 0; c < source.Length; c++)
			{
				target[c] = new lornevia.imaging.hardcopy.PrintJoiner.Pair[source[c].Length];
				for (int i = 0; i < source[c].Length; i++)
				{
					lornevia.imaging.hardcopy.PrintJoiner.Pair pair = source[c][i];
					lornevia.data.DataView view = (lornevia.data.DataView)pair.pin.wire();
					// When no copy is made, the target pair is still created; only the queued copy
					// and its rank are skipped.
					lornevia.imaging.hardcopy.DataUtilities.ImageCopyResult copy = lornevia.imaging.hardcopy.DataUtilities.createStaticImageReference(view.image(pair.point), (lornevia.imaging.ImagingContext)sourceViewer.context());
					if (copy != null)
					{
						imageCopyResults.add(copy);
						// The rank is {target cell, place in cell}. Source cell 2 with indices =
						// {5, 9, 4}, at pair 1, gives {4, 1}.
						copy.getImage().aspects(context).set(1074221057, new int[] { indices[c], i });
					}
					// The target point is the target cell number itself, while the pin and
					// activation carry over from the source pair.
					target[c][i] = new lornevia.imaging.hardcopy.PrintJoiner.Pair(pair.pin, new lornevia.data.DataPoint(indices[c]), pair.activation);
				}
			}
			lornevia.data.model.DataSet renderer = targetModel.getDataSetAt(1074221312, 0, null);
			// A target model with no renderer keeps its indexers as they are.
			for (int p = 0; renderer != null && p < sourcePins.Length; p++)
			{
				lornevia.data.model.DataSet indexer = lornevia.imaging.hardcopy.DataUtilities.findIndexerDataSet(renderer, sourcePins[p].name());
				if (indexer != null)
				{
					indexer.set(1074221329, (Object)new int[] { 1 });
					indexer.set(1074221330, (Object)new int[] { 0 });
				}
			}
			return target;
		}

		/// <summary>
		/// Returns null when nothing is wired to the converter port; otherwise it returns the first
		/// pin's wire, and the cast fails if that wire is not a Converter.
		/// </summary>
		public virtual lornevia.imaging.hardcopy.Converter getConverter()
		{
			lornevia.imaging.hardcopy.Converter converter;
			if (port("#CONVERTER").count() > 0)
			{
				converter = (lornevia.imaging.hardcopy.Converter)port("#CONVERTER").pin(0).wire();
			}
			else
			{
				converter = null;
			}
			return converter;
		}

		public virtual lornevia.util.AsyncResult getCopies()
		{
			java.util.ArrayList results = imageCopyResults;
			// The cast needs every queued copy to be an AsyncResult; the list is cleared after it
			// is copied, so a second call with nothing new queued wraps an empty set.
			lornevia.util.AsyncResult[] copies = (lornevia.util.AsyncResult[])results.toArray(new lornevia.util.AsyncResult[imageCopyResults.size()]);
			imageCopyResults.clear();
			return lornevia.util.AbstractAsyncResult.wrap(this, copies);
		}

		/// <summary>
		/// Takes the toolkit connection that the context holds under "#Toolkit" and waits there
		/// until every queued copy is done, which also empties the queue.
		/// </summary>
		public virtual void finishCopies(lornevia.imaging.ImagingContext context)
		{
			lornevia.toolkit.imaging.ImagingConnection connection = (lornevia.toolkit.imaging.ImagingConnection)context.get("#Toolkit");
			connection.postmaster.wait(getCopies(), -1, false);
		}

		public sealed class Ports
		{
			public const String CONVERTER = "#CONVERTER";

			public Ports()
			{
			}
		}

		/// <summary>
		/// Orders image data sets by the first element of the rank that generateTargetPairs stores,
		/// the target cell, so images in one cell compare equal. It must be built with the context
		/// used for ranking, and a data set with no rank makes compare fail.
		/// </summary>
		public class ImageComparator : java.util.Comparator
		{
			private lornevia.data.model.Context context;

			public ImageComparator(lornevia.data.model.Context context)
			{
				this.context = null;
				this.context = context;
			}

			public virtual int compare(Object o1, Object o2)
			{
				lornevia.data.model.DataSet first = (lornevia.data.model.DataSet)o1;
				lornevia.data.model.DataSet second = (lornevia.data.model.DataSet)o2;
				int[] firstIndex = (int[])first.aspects(context).get(1074221057);
				int[] secondIndex = (int[])second.aspects(context).get(1074221057);
				if (firstIndex[0] < secondIndex[0])
				{
					return -1;
				}
				else if (firstIndex[0] > secondIndex[0])
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Carries the source pairs and the target pairs for a join through fixed references.
		/// </summary>
		public sealed class JoinerSync : lornevia.imaging.hardcopy.PrintJoiner.JoinerSync
		{
			public readonly lornevia.imaging.hardcopy.PrintJoiner.Pair[][] sourcePairs;
			public readonly lornevia.imaging.hardcopy.PrintJoiner.Pair[][] targetPairs;
			private CapturerBase owner;

			public JoinerSync(CapturerBase owner, lornevia.imaging.hardcopy.PrintJoiner.Pair[][] sourcePairs, lornevia.imaging.hardcopy.PrintJoiner.Pair[][] targetPairs)
			{
				this.owner = owner;
				this.sourcePairs = sourcePairs;
				this.targetPairs = targetPairs;
			}

			public lornevia.imaging.hardcopy.PrintJoiner.Pair[][] getSourcePairs()
			{
				return sourcePairs;
			}

			public lornevia.imaging.hardcopy.PrintJoiner.Pair[][] getTargetPairs()
			{
				return targetPairs;
			}
		}

		/// <summary>
		/// Completes once a virtual window has been opened, confirmed and exported. init opens the
		/// window and asks for confirmation within 30000; ConfirmListener then requests the export,
		/// and ExportListener closes the window, disposes the reply and completes this result.
		/// </summary>
		public class WindowExport : lornevia.util.AbstractAsyncResult
		{
			private readonly lornevia.toolkit.Proxy.Listener completer;
			private lornevia.util.AsyncResult idler;
			private CapturerBase owner;

			public override Object state()
			{
				return null;
			}

			public override Object identity()
			{
				return null;
			}

			public virtual lornevia.util.AsyncResult init(lornevia.toolkit.imaging.VirtualWindow vw, java.awt.Dimension dim)
			{
				vw.open(dim);
				idler = vw.confirm(30000);
				idler.notify(new lornevia.imaging.hardcopy.CapturerBase.WindowExport.ConfirmListener(this, vw));
				return this;
			}

			public WindowExport(CapturerBase owner)
			{
				this.owner = owner;
				completer = new lornevia.imaging.hardcopy.CapturerBase.WindowExport.ExportListener(this);
			}

			public class ExportListener : lornevia.toolkit.Proxy.Listener
			{
				private WindowExport owner;

				public virtual void occurred(lornevia.toolkit.Proxy.Message m)
				{
					// The window is reached through the reply's source, so the listener needs no
					// reference of its own to it.
					lornevia.toolkit.imaging.VirtualWindow.ExportReply reply = (lornevia.toolkit.imaging.VirtualWindow.ExportReply)m;
					((lornevia.toolkit.imaging.VirtualWindow)reply.getSource()).close();
					reply.dispose();
					owner.complete();
				}

				public ExportListener(WindowExport owner)
				{
					this.owner = owner;
				}
			}

			public class ConfirmListener : lornevia.util.AsyncResult.Listener
			{
				private WindowExport owner;
				public readonly lornevia.toolkit.imaging.VirtualWindow toolkit;

				public virtual void completed(lornevia.util.AsyncResult result)
				{
					// A failed confirmation is only logged, and the export is requested anyway.
					if (result.state() is java.lang.Exception)
					{
						lornevia.imaging.hardcopy.CapturerBase.logger.warn(result.state());
					}
					toolkit.export(owner.completer, (Object)null);
				}

				public ConfirmListener(WindowExport owner, lornevia.toolkit.imaging.VirtualWindow toolkit)
				{
					this.owner = owner;
					this.toolkit = toolkit;
				}
			}
		}
	}
}

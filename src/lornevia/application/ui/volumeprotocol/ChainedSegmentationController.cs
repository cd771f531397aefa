/*
 * Keeps one classification dataset current and chains each segmentation produced by a nested
 * segmentation controller into a binary composition tree stored on it. Volume currency events of
 * type Tissue replace the classification through setClassification, which finishes any nested run,
 * drops the cached composition root and relays the sentry to the volume context. A nested
 * ClassificationListener then reacts to render-tree and name changes by updating the widget. The
 * nested controller calls back through startingAnew, ready, cancelled and finished, and ready
 * nests each new segmentation with the existing operand inside an ADD clip. The cached root in
 * currentBinaryRoot is shared by removeLast, clearSegmentation and the inclusion methods.
 */
using System;
using java.lang;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.volume;
using lornevia.util;
using Double = System.Double;
using Exception = System.Exception;

namespace lornevia.application.ui.volumeprotocol
{
	/// <summary>
	/// Controls visibility of nested interactors.
	/// </summary>
	public class ChainedSegmentationController: VolumeCurrencyAttachable, SegmentationController.Listener
	{

		public ChainedSegmentationControl widget;

		/// <summary>
		/// Context bound by name in the constructor; isRendered reads the classification's aspects
		/// for it, and the listener reacts only to aspect changes in it.
		/// </summary>
		public ContextAspectFactory volumeContext;

		private readonly StateChangeListener classificationChanged;
		private DataSentry classificationSentry;
		/// <summary>
		/// Set by the first ready call after startingAnew so that later ready calls in the same run
		/// do not add the segmentation again; cancelled reads it to decide whether removeLast must
		/// undo that addition.
		/// </summary>
		public bool segmentationAdded;
		/// <summary>
		/// Cache for getBinaryOpRoot, null until first resolved and cleared in setClassification so
		/// a new classification does not reuse the old tree.
		/// </summary>
		private DataSet currentBinaryRoot;

		public static Logger logger()
		{
			return Logger.getLogger("lornevia.samples.imaging.volume");
		} //logger

		public ChainedSegmentationController(ChainedSegmentationControl widget)
		{
			this.volumeContext = (ContextAspectFactory)(ContextBroker.bindToObject("#VolumeContext"));
			this.classificationChanged = new ChainedSegmentationController.ClassificationListener(this);
			this.classificationSentry = new DataSentry();
			this.segmentationAdded = false;
			this.currentBinaryRoot = null;
			this.widget = widget;
			// The listener is attached to the sentry, so state changes it reports for the watched
			// dataset go to ClassificationListener.
			this.classificationSentry.addListener(this.classificationChanged);
			// Subscribes to the nested controller's callbacks; ready, cancelled, finished and
			// startingAnew below only run because of this.
			widget.nestedSegmentation.controller.addListener(this);
		} //constructor

		/// <summary>
		/// Returns TRUE iff the render tree is not empty.
		/// </summary>
		public virtual bool isRendered()
		{
			DataSet classification = this.getClassification();
			// Each check guards the next, so a missing classification or a missing aspect set
			// counts as not rendered instead of failing.
			return ((classification != null) && (classification.aspects(this.volumeContext) != null) && (classification.aspects(this.volumeContext).get(2) != null)?true:false);
		}//isRendered

		/// <summary>
		/// Returns true iff the classification is not empty.
		/// </summary>
		public virtual bool isSegmented()
		{
			DataSet classification = this.getClassification();
			bool segmented;
			if ((classification == null))
			{
				segmented = false;
			}
			else
			{
				segmented = (classification.sizeOf(537350791, 0) > 0?true:false);
			}
			return segmented;
		}//isSegmented

		public virtual void clearSegmentation()
		{
			DataSet classification = this.getClassification();
			if ((classification != null))
			{
				// Removing both the classification's tag and the root's operand empties the tree;
				// the cached root itself stays in currentBinaryRoot.
				classification.remove(537350791);
			}
			// Passing false means an absent root is not created just to be cleared.
			DataSet binaryOpRoot = this.getBinaryOpRoot(false);
			if ((binaryOpRoot != null))
			{
				binaryOpRoot.remove(537350800);
			}
		}//clearSegmentation

		#region interface VolumeCurrencyAttachable
		/// <summary>
		/// Called when attaching this behavior to a pin
		/// </summary>
		public virtual void attached(Pin pin)
		{
			Portal actor = pin.port().actor;
			// Connects the nested segmentation widget under the pin's name on the same role of the
			// pin's actor; detached undoes it with disconnect.
			actor.port(pin.port().role()).connect(pin.name(), this.widget.nestedSegmentation);
		} //attached

		public virtual void detached(Pin pin)
		{
			Portal actor = pin.port().actor;
			actor.port(pin.port().role()).disconnect(this.widget.nestedSegmentation);
			if ((actor is BaseBrowser))
			{
				//the browser is gone - clear
				this.setClassification(null);
			}
		} //detached
		#endregion

		public virtual void occurred(System.Object sender, VolumeCurrencyChangeEvent e)
		{
			int i;
			for (i = 0; (i < e.size()); i++)
			{
				VolumeCurrencyChange volumeChange = e.get(i);
				CurrencyChange currencyChange = volumeChange.change();
				// Only Tissue changes matter here; with several in one event the last one wins,
				// since each replaces the classification.
				if ((currencyChange == CurrencyChange.Tissue))
				{
					this.setClassification(volumeChange.getDataSet());
				}
			}
		} //occurred

		/// <summary>
		/// Returns the currently classified data or NULL.
		/// </summary>
		public virtual DataSet getClassification()
		{
			return this.classificationSentry.getDataSet();
		}//getClassification

		/// <summary>
		/// sets the dataset to be used for classification. If NULL, controller is disables
		/// </summary>
		public virtual void setClassification(DataSet cl)
		{
			// Reference comparison makes a repeated set a no-op, so an unchanged classification
			// keeps its nested run and cached root.
			if ((this.classificationSentry.getDataSet() == cl))
			{
				return ;
			}
			// The nested run is finished and the cached root dropped before the sentry moves to
			// the new dataset, so getBinaryOpRoot afterwards resolves the root from cl.
			widget.nestedSegmentation.controller.finish();
			this.currentBinaryRoot = null;
			this.classificationSentry.setDataSet(cl);
			if ((cl == null))
			{
				widget.setClassificationName("");
			}
			this.classificationSentry.relay(this.volumeContext);
			widget.showNestedGUI(false);
		}//setClassification

		public virtual void addNew()
		{
			// addNew and modifyLast differ only in the flag passed to start and in modifyLast
			// showing the nested GUI itself first.
			widget.nestedSegmentation.controller.start(true);
		}//addNew

		public virtual void modifyLast()
		{
			widget.showNestedGUI(true);
			widget.nestedSegmentation.controller.start(false);
		}//modifyLast

		public virtual void removeLast()
		{
			DataSet classification = this.getClassification();
			if ((classification != null))
			{
				// endUpdate sits in finally so beginUpdate and endUpdate stay paired even if an
				// edit below throws.
				classification.beginUpdate();
				try
				{
					DataSet binaryOpRoot = this.getBinaryOpRoot(false);
					if ((binaryOpRoot != null) && (binaryOpRoot.sizeOf(537350800, 0) > 0))
					{
						DataSet operation = binaryOpRoot.getDataSetAt(537350800, 0);
						// A clip holds the newest segmentation under 537350800 and the previous
						// operand under 537350801 (see ready), so removing the last one promotes
						// the previous operand. Example: root(clip(ADD, s2, s1)) becomes root(s1).
						if (StringImpl.equalsIgnoreCase(operation.name(), "volume:BinaryCompositionClip"))
						{
							binaryOpRoot.set(537350800, operation.getDataSetAt(537350801, 0));
							operation.clear();
						}
						else
						{
							// Otherwise the only segmentation is being removed, so the tree is
							// detached from the classification and the root's operand removed, as
							// in clearSegmentation.
							if ((this.getClassification() != null))
							{
								this.getClassification().remove(537350791);
							}
							binaryOpRoot.remove(537350800);
						}
					}
				}
				finally
				{
					classification.endUpdate();
				}
			}
		}//removeLast


		#region SegmentationController.Listener

		public virtual void finished(SegmentationController sender)
		{
			widget.showNestedGUI(false);
		}

		public virtual void ready(SegmentationController sender, DataSet segmentation)
		{
			// Only the first ready call after startingAnew adds the segmentation to the tree.
			if (!segmentationAdded)
			{
				//if the root call - add binary composition root and assign to classification
				segmentationAdded = true;
				DataSet binaryOpRoot = this.getBinaryOpRoot(true);
				// When the root already has an operand, the new segmentation and that operand are
				// wrapped in an ADD clip that becomes the new operand. Example: root(s1) becomes
				// root(clip(ADD, s2, s1)), and a third gives root(clip(ADD, s3, clip(ADD, s2,
				// s1))).
				if (binaryOpRoot.sizeOf(537350800, 0) > 0)
				{
					DataSet clip = ContextBroker.infospace().createDataSet("volume:BinaryCompositionClip");
					clip.set(537350802, "ADD");
					clip.set(537350800, segmentation);
					clip.set(537350801, binaryOpRoot.getDataSetAt(537350800, 0));
					binaryOpRoot.set(537350800, clip);
				}
				else
				{
					binaryOpRoot.set(537350800, segmentation);
				}
				DataSet classification = this.getClassification();
				//just in case
				if ((classification != null)
				        && (classification.sizeOf(537350791, 0) == 0))
				{
					// Attaching only when the tag is empty avoids replacing a tree the
					// classification already holds; getBinaryOpRoot reads that same tree back in
					// that case.
					classification.set(537350791, binaryOpRoot);
				}
			}
		} //ready

		public virtual void cancelled(SegmentationController sender, DataSet segmentation)
		{
			// Undo only if ready already added this run's segmentation; removeLast pops the newest
			// operand.
			if (segmentationAdded)
			{
				this.removeLast();
			}
			this.finished(sender);
		}

		public virtual void startingAnew(SegmentationController sender)
		{
			widget.showNestedGUI(true);
			// Resetting the flag lets the next ready call add the new segmentation.
			this.segmentationAdded = false;
		}
		#endregion


		public virtual bool isSegmentationIncluded()
		{
			// The operation tag defaults to COPY when unset, so a fresh root counts as included;
			// getBinaryOpRoot(true) creates the root when the classification has none.
			return StringImpl.equalsIgnoreCase(this.getBinaryOpRoot(true).getStringAt(537350802, 0, "COPY"), "COPY");
		}//isSegmentationIncluded

		public virtual void setSegmentationInclusion(bool include)
		{
			// Both branches write slot 0 of the root's operation tag, which isSegmentationIncluded
			// reads back.
			if ((!include))
			{
				this.getBinaryOpRoot(true).setAt(537350802, 0, "COMPLEMENT");
			}
			else
			{
				this.getBinaryOpRoot(true).setAt(537350802, 0, "COPY");
			}
		}//setSegmentationInclusion

		/// <summary>
		/// Returns a segmentation binary composition operation with 'cl' as left-hand side.
		/// If the operation is not defined, creates it if requested. Otherwise returns NULL.
		/// </summary>
		private DataSet getBinaryOpRoot(bool create)
		{
			// Once cached, the root is returned without looking at the classification again until
			// setClassification clears it.
			if ((this.currentBinaryRoot == null))
			{
				DataSet classification = this.getClassification();
				if ((classification != null))
				{
					if ((classification.sizeOf(537350791, 0) > 0))
					{
						//if exists, use the union for both add and remove
						this.currentBinaryRoot = classification.getDataSetAt(537350791, 0);
					}
					else
					{
						if (create)
						{
							// A root created here is not yet attached to the classification; ready
							// attaches it when it adds the first segmentation.
							this.currentBinaryRoot = ContextBroker.infospace().createDataSet("volume:BinaryCompositionClip");
						}
					}
				}
			}
			return this.currentBinaryRoot;
		}//getBinaryOpRoot

		#region handling volume changes

		/// <summary>
		/// Forwards sentry state changes to the owner's widget: render-tree aspect changes hide the
		/// nested GUI, and changes of tag 1074221056 refresh the shown name.
		/// </summary>
		public class ClassificationListener:StateChangeListener
		{
			
			private ChainedSegmentationController owner;

			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				int i;
				// Two passes over the event, so all aspect changes are handled before any name
				// change.
				for (i = 0; (i < e.size()); i++)
				{
					StateChange stateChange = e.get(i);
					if ((stateChange is AspectStateChange))
					{
						AspectStateChange aspectChange = (AspectStateChange)(stateChange);
						if ((aspectChange.context() == owner.volumeContext)
						        && (aspectChange.tag() == 2))
						{
							//if changed volume render tree - update controls
							this.owner.widget.showNestedGUI(false);
						}
					}
				}
				int j;
				for (j = 0; (j < e.size()); j++)
				{
					StateChange stateChange = e.get(j);
					if ((stateChange is AttributeStateChange))
					{
						AttributeStateChange attributeChange = (AttributeStateChange)(stateChange);
						if ((attributeChange.tag() == 1074221056))
						{
							//and change name
							this.owner.widget.setClassificationName(this.owner.getClassification().getStringAt(1074221056, 0, "Tissue"));
						}
					}
				}
			} //occurred

			public ClassificationListener(ChainedSegmentationController owner)
			{
			this.owner=owner;
			}
		}
		#endregion
	}
}

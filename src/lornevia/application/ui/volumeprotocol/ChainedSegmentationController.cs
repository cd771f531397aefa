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

		public ContextAspectFactory volumeContext;

		private readonly StateChangeListener classificationChanged;
		private DataSentry classificationSentry;
		public bool segmentationAdded;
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
			this.classificationSentry.addListener(this.classificationChanged);
			widget.nestedSegmentation.controller.addListener(this);
		} //constructor

		/// <summary>
		/// Returns TRUE iff the render tree is not empty.
		/// </summary>
		public virtual bool isRendered()
		{
			DataSet var_cl = this.getClassification();
			// True only when the classification has an aspect with tag 2 in the volume context.
			return ((var_cl != null) && (var_cl.aspects(this.volumeContext) != null) && (var_cl.aspects(this.volumeContext).get(2) != null)?true:false);
		}//isRendered

		/// <summary>
		/// Returns true iff the classification is not empty.
		/// </summary>
		public virtual bool isSegmented()
		{
			DataSet var_cl = this.getClassification();
			bool var_var;
			if ((var_cl == null))
			{
				var_var = false;
			}
			else
			{
				// Empty means no composition is linked to the classification, not that the
				// composition has no operands.
				var_var = (var_cl.sizeOf(537350791, 0) > 0?true:false);
			}
			return var_var;
		}//isSegmented

		public virtual void clearSegmentation()
		{
			DataSet var_cl = this.getClassification();
			if ((var_cl != null))
			{
				// Detaches the composition first; the cached root keeps the operand until it is
				// removed below.
				var_cl.remove(537350791);
			}
			DataSet var_bo = this.getBinaryOpRoot(false);
			if ((var_bo != null))
			{
				var_bo.remove(537350800);
			}
		}//clearSegmentation

		#region interface VolumeCurrencyAttachable
		/// <summary>
		/// Called when attaching this behavior to a pin
		/// </summary>
		public virtual void attached(Pin pin)
		{
			Portal var_actor = pin.port().actor;
			var_actor.port(pin.port().role()).connect(pin.name(), this.widget.nestedSegmentation);
		} //attached

		public virtual void detached(Pin pin)
		{
			Portal var_actor = pin.port().actor;
			var_actor.port(pin.port().role()).disconnect(this.widget.nestedSegmentation);
			// A disconnect from a browser also drops the classification, which finishes any nested
			// segmentation in progress.
			if ((var_actor is BaseBrowser))
			{
				//the browser is gone - clear
				this.setClassification(null);
			}
		} //detached
		#endregion

		public virtual void occurred(System.Object sender, VolumeCurrencyChangeEvent e)
		{
			int var_i;
			for (var_i = 0; (var_i < e.size()); var_i++)
			{
				VolumeCurrencyChange var_change = e.get(var_i);
				CurrencyChange var_ch = var_change.change();
				// Only tissue changes are followed; other currency changes in the same event are
				// ignored.
				if ((var_ch == CurrencyChange.Tissue))
				{
					this.setClassification(var_change.getDataSet());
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
			// Setting the same dataset again is a no-op, so the nested controller is not finished
			// without need.
			if ((this.classificationSentry.getDataSet() == cl))
			{
				return ;
			}
			// The nested segmentation is finished before the dataset changes, so its result still
			// targets the old classification.
			widget.nestedSegmentation.controller.finish();
			// The cached root belongs to the old classification; it must be reset so
			// getBinaryOpRoot looks it up again in the new one.
			this.currentBinaryRoot = null;
			this.classificationSentry.setDataSet(cl);
			if ((cl == null))
			{
				widget.setClassificationName("");
			}
			// Relayed even when cl is null, so listeners on the volume context see the change.
			this.classificationSentry.relay(this.volumeContext);
			widget.showNestedGUI(false);
		}//setClassification

		public virtual void addNew()
		{
			// true starts a new step; modifyLast passes false to edit the last one.
			widget.nestedSegmentation.controller.start(true);
		}//addNew

		public virtual void modifyLast()
		{
			// The nested GUI is shown here because, unlike addNew, the startingAnew callback is
			// not relied on to show it.
			widget.showNestedGUI(true);
			widget.nestedSegmentation.controller.start(false);
		}//modifyLast

		public virtual void removeLast()
		{
			DataSet var_cl = this.getClassification();
			if ((var_cl != null))
			{
				var_cl.beginUpdate();
				try
				{
					DataSet var_bo = this.getBinaryOpRoot(false);
					if ((var_bo != null) && (var_bo.sizeOf(537350800, 0) > 0))
					{
						DataSet var_operation = var_bo.getDataSetAt(537350800, 0);
						if (StringImpl.equalsIgnoreCase(var_operation.name(), "volume:BinaryCompositionClip"))
						{
							// Unwraps one level: the clip's right-hand side (the earlier chain)
							// becomes the root's operand again, so only the most recent addition
							// is dropped.
							var_bo.set(537350800, var_operation.getDataSetAt(537350801, 0));
							// Cleared only after its right-hand side has been re-attached to the
							// root, otherwise the earlier chain would be emptied too.
							var_operation.clear();
						}
						else
						{
							// The last step is the only step, so the whole composition is detached
							// from the classification and the root's operand is removed as well.
							if ((this.getClassification() != null))
							{
								this.getClassification().remove(537350791);
							}
							var_bo.remove(537350800);
						}
					}
				}
				finally
				{
					var_cl.endUpdate();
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
			// ready may fire more than once for one started segmentation; only the first call
			// inserts it into the chain, later calls reuse what is already linked.
			if (!segmentationAdded)
			{
				//if the root call - add binary composition root and assign to classification
				segmentationAdded = true;
				DataSet var_bop = this.getBinaryOpRoot(true);
				// When the root already holds a result, the new segmentation is chained as an
				// "ADD" clip whose right-hand side is the previous result, so removeLast can
				// unwrap it again.
				if (var_bop.sizeOf(537350800, 0) > 0)
				{
					DataSet var_bc = ContextBroker.infospace().createDataSet("volume:BinaryCompositionClip");
					var_bc.set(537350802, "ADD");
					var_bc.set(537350800, segmentation);
					var_bc.set(537350801, var_bop.getDataSetAt(537350800, 0));
					var_bop.set(537350800, var_bc);
				}
				else
				{
					var_bop.set(537350800, segmentation);
				}
				DataSet var_c = this.getClassification();
				//just in case
				if ((var_c != null)
				        && (var_c.sizeOf(537350791, 0) == 0))
				{
					var_c.set(537350791, var_bop);
				}
			}
		} //ready

		public virtual void cancelled(SegmentationController sender, DataSet segmentation)
		{
			// Only undoes the chain when ready already inserted this segmentation; otherwise
			// removeLast would drop an earlier step.
			if (segmentationAdded)
			{
				this.removeLast();
			}
			this.finished(sender);
		}

		public virtual void startingAnew(SegmentationController sender)
		{
			widget.showNestedGUI(true);
			this.segmentationAdded = false;
		}
		#endregion


		public virtual bool isSegmentationIncluded()
		{
			// A root with no operation string counts as "COPY", i.e. included; this call creates
			// the root if it does not yet exist.
			return StringImpl.equalsIgnoreCase(this.getBinaryOpRoot(true).getStringAt(537350802, 0, "COPY"), "COPY");
		}//isSegmentationIncluded

		public virtual void setSegmentationInclusion(bool include)
		{
			if ((!include))
			{
				// Creates the root when needed; a newly created root is not linked to the
				// classification until ready runs.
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
			// Result is cached; it stays cached until setClassification resets it, even if the
			// classification's own entry changes later.
			if ((this.currentBinaryRoot == null))
			{
				DataSet var_cl = this.getClassification();
				if ((var_cl != null))
				{
					if ((var_cl.sizeOf(537350791, 0) > 0))
					{
						//if exists, use the union for both add and remove
						this.currentBinaryRoot = var_cl.getDataSetAt(537350791, 0);
					}
					else
					{
						// With create false and no stored composition, returns null, and callers
						// must check for it.
						if (create)
						{
							this.currentBinaryRoot = ContextBroker.infospace().createDataSet("volume:BinaryCompositionClip");
						}
					}
				}
			}
			return this.currentBinaryRoot;
		}//getBinaryOpRoot

		#region handling volume changes

		public class ClassificationListener:StateChangeListener
		{
			
			private ChainedSegmentationController owner;

			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				int var_i;
				for (var_i = 0; (var_i < e.size()); var_i++)
				{
					StateChange var_c = e.get(var_i);
					if ((var_c is AspectStateChange))
					{
						AspectStateChange var_a = (AspectStateChange)(var_c);
						// Any change to the render-tree aspect (tag 2) of the volume context hides
						// the nested GUI.
						if ((var_a.context() == owner.volumeContext)
						        && (var_a.tag() == 2))
						{
							//if changed volume render tree - update controls
							this.owner.widget.showNestedGUI(false);
						}
					}
				}
				int var_var;
				for (var_var = 0; (var_var < e.size()); var_var++)
				{
					StateChange var_e1 = e.get(var_var);
					if ((var_e1 is AttributeStateChange))
					{
						AttributeStateChange var_a = (AttributeStateChange)(var_e1);
						// The name is read back from the classification with "Tissue" as the
						// default when no value is stored.
						if ((var_a.tag() == 1074221056))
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

/*
 * Sets window center and width on image presentation states, either through a histogram-based
 * AutoWindowLevel or from saved per-modality presets. The constructor loads a shared configuration
 * into a static root once, builds one Histogram interval evaluator per configured modality and
 * installs the one named default on autoWL. Under the default policy, images and states are
 * grouped by series UID and sorted by position. A VOI LUT change seen on a registered sentry is
 * then copied only to that series; otherwise it is copied to every state. Each propagation removes
 * a listener from the sentry that triggered it.
 */
using System;
using System.Collections;
using lornevia.application.core;
using lornevia.application.core.exceptions;
using lornevia.application.core.utilities;
using lornevia.application.data.matchers;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit.utility;
using lornevia.util;
using lornevia.data.dicom;
using lornevia.imaging;

namespace lornevia.application.data.utilities
{
	public partial class AutoWL
	{
		[com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class AutoWLPolicy
		{
			public AutoWLPolicy()
			{
			}
		}
		/// <summary>
		/// images and states are parallel lists: index i of states is the presentation state of
		/// image i. A null policy skips all setup. A policy of none returns before the size check,
		/// so neither list is stored.
		/// </summary>
		public AutoWL(java.util.List images, java.util.List states, System.String policy)
		{
			this.onVoiLutChanged = new AutoWL.VoiLutStateChangeListener(this);
			this.currentIntervalEvaluator = new AutoWL.Histogram(this);
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			if (policy != null)
			{
				// Everything from the modifier onward is cut off and turns on preset lookup. For
				// example, all followed by the modifier becomes all, with useDefaultPresets true.
				int pos = policy.IndexOf(AutoWL.WINDOW_PRESET_POLICY_MODIFIER, StringComparison.Ordinal);
				if (pos >= 0)
				{
					policy = policy.Substring(0, pos);
					this.useDefaultPresets = true;
				}
				else
				{
					this.useDefaultPresets = false;
				}
				if (string.Equals(policy, "none", StringComparison.OrdinalIgnoreCase))
				{
					this.changeAutoWLPolicy(policy);
					return ;
				}
				if (images.size() != states.size())
				{
					throw new AppIllegalArgumentException("Number of images is not equal to the number of states");
				}
				// root is static, so the configuration template is read only by the first
				// constructor that finds it null and is then shared by all instances. The locale
				// resource manager is bound before getTemplate runs.
				if (AutoWL.root == null)
				{
					AutoWL.getLrmInstance();
					AutoWL.root = LocaleResourceManager.getTemplate(java.lang.Class.FromType(this.GetType()), "AutoWLConfigFile", "AutoWLConfigGraft", "urn:" + java.lang.Class.FromType(typeof(AutoWL)).getName() + "/resources/lornevia.application.autoWL.xml");
				}
				this.imagesToAutoWL.addAll(images);
				this.statesToAutoWL.addAll(states);
				// Resolution order: the given policy if isValidPolicy accepts it, else the
				// configuration's #AutoWLPolicy, else DEFAULT_AUTOWL_POLICY. For example, ALL
				// passes because the check ignores case.
				System.String defAutoWLPolicy = this.getPropertyString(AutoWL.root, "#AutoWLPolicy", AutoWL.DEFAULT_AUTOWL_POLICY);
				if (!this.isValidPolicy(defAutoWLPolicy))
				{
					this.logger.warning("Invalid default auto w/l policy (" + defAutoWLPolicy + ").");
					defAutoWLPolicy = AutoWL.DEFAULT_AUTOWL_POLICY;
				}
				if (!this.isValidPolicy(policy))
				{
					this.logger.warning("Invalid policy (" + policy + ") used in constructing AutoWL");
					policy = defAutoWLPolicy;
				}
				// Runs after both lists are filled so that applyPolicyChanges can group them by
				// series.
				this.changeAutoWLPolicy(policy);
				// Each modality item yields its own Histogram. Items without a name are skipped,
				// and a later item with the same name replaces an earlier one in the map.
				SequenceAttribute modalities = (SequenceAttribute) AutoWL.root.get(AutoWL.AUTOWL_MODALITIES_TAG);
				java.util.Iterator mi = modalities.iterator();
				while (mi.hasNext())
				{
					DataSet modality = (DataSet) mi.next();
					System.String name = modality.getStringAt(AutoWL.AUTOWL_NAME_TAG, 0, null);
					if (name == null || name.Length == 0)
					{
						continue;
					}
					AutoWL.Histogram hist = new AutoWL.Histogram(this);
					// The configuration gives the clip as a percentage: 2 becomes 0.02, the
					// fraction that minimum and maximum multiply by the bin count.
					hist.percentageClip = this.getPropertyDouble(modality, "#AutoWLPercentageClip", 0) / 100.0;
					hist.cutOff = this.getPropertyInt(modality, "#AutoWLCutOff", 1);
					hist.margin = this.getPropertyDouble(modality, "#AutoWLMargin", AutoWL.DEFAULT_AUTOWL_MARGIN);
					this.modalityToHistogram.put(name, hist);
				}
				// Only the entry named default is installed here. Other modalities take effect
				// through updateIntervalEvaluator.
				this.currentIntervalEvaluator = (AutoWL.Histogram) this.modalityToHistogram.get("default");
				this.autoWL.setIntervalEvaluator(this.currentIntervalEvaluator);
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual DataSet getProperty(DataSet parent, System.String name)
		{
			DataSet property = null;
			if ((parent != null) && parent.contains(AutoWL.AUTOWL_PROPERTIES_TAG))
			{
				SequenceAttribute properties = (SequenceAttribute) parent.get(AutoWL.AUTOWL_PROPERTIES_TAG);
				java.util.Iterator pi = properties.iterator();
				while (pi.hasNext())
				{
					DataSet item = (DataSet) pi.next();
					System.String str = item.getStringAt(AutoWL.AUTOWL_NAME_TAG, 0, "");
					if (str.Equals(name))
					{
						property = item;
						break;
					}
				}
			}
			return property;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual System.String getPropertyString(DataSet parent, System.String name, System.String def)
		{
			System.String @string = def;
			DataSet property = this.getProperty(parent, name);
			if (property != null)
			{
				@string = property.getStringAt(AutoWL.AUTOWL_STRING_VALUE_TAG, 0, def);
			}
			return @string;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual double getPropertyDouble(DataSet parent, System.String name, double def)
		{
			double result = def;
			DataSet property = this.getProperty(parent, name);
			if (property != null)
			{
				result = property.getDoubleAt(AutoWL.AUTOWL_DOUBLE_VALUE_TAG, 0, def);
			}
			return result;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual int getPropertyInt(DataSet parent, System.String name, int def)
		{
			int result = def;
			DataSet property = this.getProperty(parent, name);
			if (property != null)
			{
				result = property.getIntAt(AutoWL.AUTOWL_INT_VALUE_TAG, 0, def);
			}
			return result;
		}
		private void  propagateAutoWL(DataDomainSentry source)
		{
			DataSet src = source.origin();
			double c = src.getDoubleAt(AutoWL.WINDOW_CENTER_TAG, 0, 0);
			double w = src.getDoubleAt(AutoWL.WINDOW_WIDTH_TAG, 0, 1);
			if (string.Equals(this.autoWLPolicy, AutoWL.DEFAULT_AUTOWL_POLICY, StringComparison.OrdinalIgnoreCase) && this.sentryListenerMap.containsKey(source))
			{
				source.removeListener((StateChangeListener) this.sentryListenerMap.get(source));
				this.propagateAutoWL(c, w, (System.String) this.sentrySeriesMap.get(source));
				return ;
			}
			source.removeListener(this.onVoiLutChanged);
			this.propagateAutoWL(c, w);
		}
		private void  propagateAutoWL(double center, double width)
		{
			// Writes the first item of each state's VOI LUT sequence; states without one are
			// skipped.
			java.util.Iterator si = this.statesToAutoWL.iterator();
			while (si.hasNext())
			{
				DataNode state = (DataNode) si.next();
				DataSet pr = state.getDataSetAt(AutoWL.VOI_LUT_SEQUENCE_TAG, 0, null);
				if (pr != null)
				{
					pr.setAt(AutoWL.WINDOW_CENTER_TAG, 0, center);
					pr.setAt(AutoWL.WINDOW_WIDTH_TAG, 0, width);
				}
			}
		}
		private void  propagateAutoWL(double center, double width, System.String seriesUid)
		{
			// A series UID with no grouped states changes nothing.
			if (!this.imageStateInfoMap.containsKey(seriesUid))
			{
				return ;
			}
			// Iterates over a copy of the series list rather than the map's own list.
			java.util.List infoList = new java.util.ArrayList((java.util.Collection) this.imageStateInfoMap.get(seriesUid));
			java.util.Iterator info = infoList.iterator();
			while (info.hasNext())
			{
				DataNode state = ((AutoWL.ImageStateInfo) info.next()).getState();
				DataSet pr = state.getDataSetAt(AutoWL.VOI_LUT_SEQUENCE_TAG, 0, null);
				if (pr != null)
				{
					pr.setAt(AutoWL.WINDOW_CENTER_TAG, 0, center);
					pr.setAt(AutoWL.WINDOW_WIDTH_TAG, 0, width);
				}
			}
		}
		public virtual void  changeAutoWLPolicy(System.String policy)
		{
			this.autoWLPolicy = policy;
			this.applyPolicyChanges();
		}
		private void  applyPolicyChanges()
		{
			if (string.Equals(this.autoWLPolicy, AutoWL.DEFAULT_AUTOWL_POLICY, StringComparison.OrdinalIgnoreCase))
			{
				this.imageStateInfoMap.clear();
				for (int i = 0; i < this.imagesToAutoWL.size(); i++)
				{
					DataNode image = (DataNode) this.imagesToAutoWL.get(i);
					DataNode state = (DataNode) this.statesToAutoWL.get(i);
					DataNode series = DataModelUtil.getSeriesFromImage(image);
					System.String seriesUid = series.getStringAt(AutoWL.SERIES_INSTANCE_UID_TAG, 0, null);
					if (seriesUid == null)
					{
						continue;
					}
					AutoWL.ImageStateInfo info = new AutoWL.ImageStateInfo(this, image, state);
					if (!this.imageStateInfoMap.containsKey(seriesUid))
					{
						java.util.List infoList = new java.util.ArrayList();
						infoList.add(info);
						this.imageStateInfoMap.put(seriesUid, infoList);
					}
					else
					{
						((java.util.List) this.imageStateInfoMap.get(seriesUid)).add(info);
					}
				}
				// Each series list is sorted by ImagePositionComparator distance, in ascending
				// order.
				java.util.Iterator si = this.imageStateInfoMap.keySet().iterator();
				while (si.hasNext())
				{
					java.util.Collections.sort((java.util.List) this.imageStateInfoMap.get(si.next()), this.positionComparator);
				}
			}
		}
		public virtual void  setIntervalEvaluator(AutoWL.Histogram intervalEvaluator)
		{
			if (this.currentIntervalEvaluator != intervalEvaluator)
			{
				this.currentIntervalEvaluator = intervalEvaluator;
				this.autoWL.setIntervalEvaluator(this.currentIntervalEvaluator);
			}
		}
		public virtual void  updateIntervalEvaluator(System.String modality)
		{
			if (!this.modalityToHistogram.containsKey(modality))
			{
				return ;
			}
			this.setIntervalEvaluator((AutoWL.Histogram) this.modalityToHistogram.get(modality));
		}
		public virtual void  updateIntervalEvaluator(System.String modality, double percentClip, int cutOff, double margin)
		{
			if (!this.modalityToHistogram.containsKey(modality))
			{
				return ;
			}
			bool needUpdate = false;
			AutoWL.Histogram intervalEvaluator = (AutoWL.Histogram) this.modalityToHistogram.get(modality);
			if (percentClip >= 0 && percentClip <= 1 && percentClip != intervalEvaluator.percentageClip)
			{
				intervalEvaluator.percentageClip = percentClip;
				needUpdate = true;
			}
			if (cutOff > 0 && cutOff != intervalEvaluator.cutOff)
			{
				intervalEvaluator.cutOff = cutOff;
				needUpdate = true;
			}
			if (margin > 0 && margin != intervalEvaluator.margin)
			{
				intervalEvaluator.margin = margin;
				needUpdate = true;
			}
			if (needUpdate)
			{
				this.autoWL.setIntervalEvaluator(intervalEvaluator);
			}
		}
		private bool isValidPolicy(System.String policy)
		{
			System.String[] policies = {AutoWL.DEFAULT_AUTOWL_POLICY, "all", "one", "none"};
			bool result = false;
			for (int i = 0; i < policies.Length && !result; i++)
			{
				if (string.Equals(policies[i], policy, StringComparison.OrdinalIgnoreCase))
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Propagates only after both width and center have changed. The flags are cleared on each
		/// propagation.
		/// </summary>
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(34)]
		private class VoiLutStateChangeListener : lornevia.data.model.StateChangeListener
		{
			/// <summary>
			/// Only AttributeStateChange entries count. The flags live on the listener instance, so
			/// a width change in one event and a center change in a later one together trigger
			/// propagation with the later event's source, which is cast to DataDomainSentry.
			/// </summary>
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange d = (lornevia.data.model.AttributeStateChange) e.get(i);
						if (d == null)
						{
							continue;
						}
						if (d.tag() == AutoWL.WINDOW_WIDTH_TAG)
						{
							this.widthChanged = true;
						}
						if (d.tag() == AutoWL.WINDOW_CENTER_TAG)
						{
							this.centerChanged = true;
						}
						if (this.widthChanged && this.centerChanged)
						{
							this.widthChanged = false;
							this.centerChanged = false;
							this.outer.propagateAutoWL((lornevia.data.model.DataDomainSentry) source);
						}
					}
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public VoiLutStateChangeListener(AutoWL enclosing)
			{
				this.outer = enclosing;
				this.widthChanged = false;
				this.centerChanged = false;
			}

			private AutoWL outer;
			private bool widthChanged;
			private bool centerChanged;
		}
		private static LocaleResourceManager getLrmInstance()
		{
			if (AutoWL.lrm[0] == null)
			{
				System.Object tmpLock = AutoWL.lrm;
				lock (tmpLock)
				{
					if (AutoWL.lrm[0] == null)
					{
						AutoWL.lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return AutoWL.lrm[0];
		}
		private static System.String getModality(DataNode image)
		{
			if (image == null)
			{
				return null;
			}
			System.String modality = null;
			DataNode ds = DataModelUtil.getSeriesFromImage(image);
			if (ds != null)
			{
				modality = (System.String)ds.getAt(AutoWL.MODALITY_TAG, 0,null);
			}
			if (modality == null)
			{
				ds = DataModelUtil.getSourceSeriesFromImage(image);
				if (ds != null)
				{
					modality = (System.String)ds.getAt(AutoWL.MODALITY_TAG, 0, null);
				}
			}
			return modality;
		}
		private System.String getSavedWindowPresetFromUserPref(System.String modality)
		{
			System.String wp = Preference.getString(java.lang.Class.FromType(typeof(Root)), AutoWL.WINDOW_PRESET + modality, AutoWL.AUTOWINDOW_PRESET);
			return wp;
		}
		private void  setPresetOrAutoWL(DataNode image, DataNode ps)
		{
			System.String wp = null;
			double[] wlValues = null;
			if (this.useDefaultPresets)
			{
				System.String modality = AutoWL.getModality(image);
				if (modality != null)
				{
					if (modality.Equals("PT"))
					{
						DataMatcherPETA pmatcher = new DataMatcherPETA();
						if (pmatcher.isMatch(image))
						{
							wp = this.getSavedWindowPresetFromUserPref("PTAtt");
							wlValues = this.getSavedWindowPresetValuesFromUserPref("PTAtt");
						}
						else
						{
							wp = this.getSavedWindowPresetFromUserPref("PTUnatt");
							wlValues = this.getSavedWindowPresetValuesFromUserPref("PTUnatt");
						}
					}
					else
					{
						wp = this.getSavedWindowPresetFromUserPref(modality);
						wlValues = this.getSavedWindowPresetValuesFromUserPref(modality);
					}
				}
			}
			if (wp == null || wlValues == null || wp.Equals(AutoWL.AUTOWINDOW_PRESET))
			{
				this.autoWL.correct(image, ps);
				return ;
			}
			this.setWindowPreset(wlValues, ps);
		}
		private void  setWindowPreset(double[] widthLevel, DataNode ps)
		{
			SequenceAttribute a = null;
			if (!ps.contains(AutoWL.VOI_LUT_SEQUENCE_TAG))
			{
				lornevia.data.model.Infospace infospace = ContextBroker.infospace();
				if (infospace != null)
				{
					DataSet vglt = infospace.createDataSet(Dicom.VOIGLTrafo);
					ps.set(AutoWL.VOI_LUT_SEQUENCE_TAG, vglt);
				}
			}
			a = (SequenceAttribute)ps.get(AutoWL.VOI_LUT_SEQUENCE_TAG);
			if (a != null)
			{
				DataSet lut = null;
				for (int i = 0; i < a.size(); i++)
				{
					lut = a.get(i);
					if (lut == null)
					{
						continue;
					}
					lut.beginUpdate();
					lut.setAt(AutoWL.WINDOW_WIDTH_TAG, 0, widthLevel[1]);
					lut.setAt(AutoWL.WINDOW_CENTER_TAG, 0, widthLevel[0]);
					lut.endUpdate();
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(34)]
		private class ImageStateInfo
		{
			public ImageStateInfo(AutoWL enclosing, DataNode img, DataNode st)
			{
				this.outer = enclosing;
				this.image = img;
				this.state = st;
			}
			public virtual DataNode getImage()
			{
				return this.image;
			}
			public virtual DataNode getState()
			{
				return this.state;
			}

			private AutoWL outer;
			private DataNode image;
			private DataNode state;
		}
		[com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.InnerAttribute]
		public class ImagePositionComparator : java.util.Comparator
		{
			public virtual int compare(System.Object o1, System.Object o2)
			{
				double center1 = this.distance(((AutoWL.ImageStateInfo)o1).getImage());
				double center2 = this.distance(((AutoWL.ImageStateInfo)o2).getImage());
				if (System.Math.Abs(center1 - center2) <= AutoWL.EPSILON)
				{
					return 0;
				}
				else if (center1 < center2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(0)]
			public virtual double distance(lornevia.data.model.DataSet image)
			{
				Vector[] v = ImageCalculator.xyzposition(image);
				double l = v[1].vectorproduct(v[2]).scalarproduct(v[0]);
				return l;
			}
			public ImagePositionComparator()
			{
			}
		}
		[com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.InnerAttribute]
		public class AcceptingQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
			public AcceptingQualifier(AutoWL enclosing)
			{
				this.outer = enclosing;
			}

			private AutoWL outer;
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32)]
		public class SecondAcceptingQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
			public SecondAcceptingQualifier(AutoWL enclosing)
			{
				this.outer = enclosing;
			}

			private AutoWL outer;
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32)]
		public class Histogram : lornevia.util.AutoWindowLevel.IntervalEvaluator
		{
			/// <summary>
			/// total is recounted on each call.
			/// </summary>
			public virtual void  setHistogram(int[] hists)
			{
				// A null array keeps the bins from the previous call.
				if (hists == null)
				{
					return ;
				}
				this.bins = new java.util.ArrayList();
				this.histogram = new java.util.ArrayList();
				this.total = 0;
				// Bins whose count is below cutOff are dropped, and the kept indices and counts
				// are stored as parallel lists. For example, [0,3,1,5] with cutOff 2 keeps bins
				// [1,3] with counts [3,5] and a total of 8.
				for (int i = 0; i < hists.Length; i++)
				{
					if (hists[i] >= this.cutOff)
					{
						this.bins.add(new java.lang.Integer(i));
						this.histogram.add(new java.lang.Double((double) hists[i]));
						this.total += hists[i];
					}
				}
			}
			public virtual int minimum()
			{
				double sum = 0;
				// Clipping skips round(size * clip) bins: 100 kept bins with a clip of 0.02 start
				// the walk at index 2.
				int i = (int) java.lang.Math.round(this.bins.size() * this.percentageClip);
				do 
				{
					sum += ((java.lang.Double) this.histogram.get(i)).doubleValue();
					if (!(sum / this.total <= this.margin))
					{
						break;
					}
				}
				while (++i < this.bins.size() - 1);
				int m = ((java.lang.Integer) this.bins.get(i)).intValue();
				return m;
			}
			public virtual int maximum()
			{
				double sum = 0;
				// With 100 kept bins and a clip of 0.02, the walk starts at 100 - 2 - 1 = 97.
				int i = this.bins.size() - (int) java.lang.Math.round(this.bins.size() * this.percentageClip) - 1;
				do 
				{
					sum += ((java.lang.Double) this.histogram.get(i)).doubleValue();
					if (!(sum / this.total <= this.margin))
					{
						break;
					}
				}
				while (--i > 0);
				int m = ((java.lang.Integer) this.bins.get(i)).intValue();
				return m;
			}
			[com.ms.vjsharp.cor.JavaFlags(2)]
			public Histogram(AutoWL enclosing)
			{
				this.outer = enclosing;
				this.percentageClip = 0;
				this.cutOff = 1;
				this.margin = AutoWL.DEFAULT_AUTOWL_MARGIN;
				this.total = 0;
			}

			private AutoWL outer;
			private java.util.List bins;
			private java.util.List histogram;
			private int total;
			internal double percentageClip;
			internal int cutOff;
			internal double margin;
		}

		/// <summary>
		/// The AUTOWL_ tags address items in the configuration dataset; the rest address attributes
		/// of images, series and presentation states.
		/// </summary>
		private const int AUTOWL_NAME_TAG = 1074221056;
		private const int AUTOWL_STRING_VALUE_TAG = 1074221060;
		private const int AUTOWL_MODALITIES_TAG = 1074221062;
		private const int AUTOWL_PROPERTIES_TAG = 1074221063;
		private const int AUTOWL_INT_VALUE_TAG = 1074221074;
		private const int AUTOWL_DOUBLE_VALUE_TAG = 1074221078;
		private const int MODALITY_TAG = 524384;
		private const int SERIES_INSTANCE_UID_TAG = 2097166;
		private const int WINDOW_CENTER_TAG = 2625616;
		private const int WINDOW_WIDTH_TAG = 2625617;
		private const int VOI_LUT_SEQUENCE_TAG = 2634000;

		/// <summary>
		/// Parallel to imagesToAutoWL: entry i is the state of image i.
		/// </summary>
		internal java.util.List statesToAutoWL = new java.util.ArrayList();
		internal java.util.List imagesToAutoWL = new java.util.ArrayList();
		/// <summary>
		/// Maps a series UID to its ImageStateInfo list, sorted by position, and is rebuilt only
		/// under the default policy.
		/// </summary>
		internal java.util.Map imageStateInfoMap = new java.util.HashMap();
		/// <summary>
		/// Keyed by sentry. An entry here selects per-series propagation and holds the listener to
		/// remove; sentrySeriesMap gives the same sentry's series UID.
		/// </summary>
		internal java.util.Map sentryListenerMap = new java.util.HashMap();
		internal java.util.Map sentrySeriesMap = new java.util.HashMap();
		/// <summary>
		/// Maps a modality name to its configured Histogram. Entries are shared with autoWL and
		/// changed in place.
		/// </summary>
		internal java.util.Map modalityToHistogram = new java.util.HashMap();
		private AutoWL.VoiLutStateChangeListener onVoiLutChanged;
		internal System.String autoWLPolicy = AutoWL.DEFAULT_AUTOWL_POLICY;
		internal bool useDefaultPresets = false;
		internal lornevia.util.AutoWindowLevel autoWL = new lornevia.util.AutoWindowLevel();
		/// <summary>
		/// Holds the evaluator that setIntervalEvaluator last installed. It starts as a default
		/// Histogram that the constructor replaces only for a non-null policy other than none.
		/// </summary>
		internal AutoWL.Histogram currentIntervalEvaluator;
	}
}

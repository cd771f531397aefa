/*
 * Picks, from a set of imaging data, the one study whose series score highest, and sorts each
 * series' identifier into the validated, rejected and accepted lists. calculate first gathers
 * series nodes, either three levels below a DataCluster's root or by mapping each content node to
 * its series. It then scores each series and totals the scores per study. A series is scored from
 * its first child's SOP class through the matchers built in the constructor, or from the series'
 * modality string when that cannot be done. The partial flag is set by calculate, so getPartial
 * reflects only the most recent call.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace lornevia.application.mirror
{
	using Logger = lornevia.application.core.interfaces.Logger;
		
	using Log = lornevia.application.core.utilities.Log;

	using DataMatcherCTAll = lornevia.application.data.matchers.DataMatcherCTAll;
		
	using DataMatcherMR = lornevia.application.data.matchers.DataMatcherMR;

	using DataMatcherNM = lornevia.application.data.matchers.DataMatcherNM;

	using DataMatcherPET = lornevia.application.data.matchers.DataMatcherPET;
		
	using DataMatcherPR = lornevia.application.data.matchers.DataMatcherPR;

	using DataMatcherSC = lornevia.application.data.matchers.DataMatcherSC;
		
	using DataMatcherRTStruct = lornevia.application.data.matchers.DataMatcherRTStruct;

	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
		
	using DataCriteriaBasic = lornevia.application.data.utilities.DataCriteriaBasic;

	using DataCluster = lornevia.data.DataCluster;

	using DataSource = lornevia.data.DataSource;

	using DataScope = lornevia.data.DataScope;
		
	using DataNodeList = lornevia.data.model.DataNodeList;
		
	using DataNode = lornevia.data.model.DataNode;
		
	using DataNodeAttribute = lornevia.data.model.DataAttribute;
		
	using DataSet = lornevia.data.model.DataSet;
		
	/// <summary>
	/// Select and Validate part of a longitudinal study
	/// 
	/// </summary>
	public class IResponseCriteria:DataCriteriaBasic
	{
		/// <summary>
		/// Tag numbers used to read attributes from series and instance nodes; the
		/// SERIES_INSTANCE_UID value becomes the identifier written into every result list.
		/// </summary>
		private const int SERIES_INSTANCE_UID = 0x0020000E;

		private const int MODALITY = 0x00080060;

		private const int SOP_CLASS_UID = 0x00080016;

		public IResponseCriteria()
		{
			
			logger = Log.getLogger(this);
			
			logger.info("IResponseCriteria instantiation started.");
			
			// The matchers are created once here and reused by every SOP-based scoring call.
			ctMatcher = new DataMatcherCTAll();
			
			mrMatcher = new DataMatcherMR();

			nmMatcher = new DataMatcherNM();
			
			ptMatcher = new DataMatcherPET();
			
			prMatcher = new DataMatcherPR();
			
			scMatcher = new DataMatcherSC();
			
			rtMatcher = new DataMatcherRTStruct();
			
			partial = false;
			
			logger.info("IResponseCriteria instantiation completed.");
		}
		
		/// <summary>******************************************************* </summary>
		/// <summary> METHODS                                                 </summary>
		/// <summary>******************************************************* </summary>
		
		public virtual bool getPartial()
		{
			return partial;
		}
		
		
		//*
        // * granularity defines how selection will be made
        //
        public override System.String granularity()
		{
			// Selection works series by series, which matches calculate adding one identifier per
			// series to the lists.
			return "series";
		}
		
		/*
        * data - a data file to be validated presented as DataCluster type
        * accepted, validated, rejected - List referenced to be populated by selection
        *
        * returns the total score of the highest scoring study.
        */
		public override int calculate(DataSource data, java.util.List accepted, java.util.List validated, java.util.List rejected)
		{
			// Stays 0 when no study totals a positive score.
			int value = 0;
			
			ArrayList serieses = new ArrayList();
			//SCAN the image first.
			Hashtable dataByScore = new Hashtable();
			// These three maps are keyed by study node: total score, identifiers of scoring
			// series, and identifiers of series scoring zero or less.
			Hashtable scoreBySeries = new Hashtable();
			Hashtable rejectsbySeries = new Hashtable();
			if (data is DataCluster)
			{
				DataCluster dataCluster = (DataCluster) data;
				// For a cluster, the nodes three levels below the root are taken as series, with
				// no duplicate check.
				DataNodeList groups = dataCluster.getRoot().children();
				for (java.util.Iterator groupIterator = groups.iterator(); groupIterator.hasNext(); )
				{
					DataNode group = (DataNode) groupIterator.next();
					DataNodeList subGroups = group.children();
					for (java.util.Iterator subGroupIterator = subGroups.iterator(); subGroupIterator.hasNext(); )
					{
						DataNode subGroup = (DataNode) subGroupIterator.next();
						DataNodeList visits = subGroup.children();
						for (java.util.Iterator visitIterator = visits.iterator(); visitIterator.hasNext(); )
						{
							DataNode visit = (DataNode) visitIterator.next();
							serieses.Add(visit);
						}
					}
				}
			}
			else
			{
				for (java.util.Iterator nodeIterator = data.content().iterator(); nodeIterator.hasNext(); )
				{
					DataNode node = (DataNode) nodeIterator.next();
					// Otherwise each content node is treated as an image and mapped to its series,
					// and Contains keeps one entry per series when many images share it.
					DataNode series = DataModelUtil.getSeriesFromImage(node);
					if (!serieses.Contains(series))
					{
						serieses.Add(series);
					}
				}
			}
			
			foreach (DataNode series in serieses)
			{
				// Copies the UID and modality onto the series from its first image if they are
				// missing there, so the read below and the modality fallback can find them.
				fetchAttributesFromP10File(series, new int[]{SERIES_INSTANCE_UID, MODALITY});
				// An empty string is used when the UID is absent, so several such series add
				// identical empty entries.
				System.String dataFile = series.getStringAt(SERIES_INSTANCE_UID, 0, "");
				// The study is taken to be the series' grandparent.
				DataNode study = series.getParent().getParent();
				int seriesScore = getScoreForSeries(series);
				
				if (!scoreBySeries.ContainsKey(study))
				{
					scoreBySeries[study] = 0;
				}
				
				if (!dataByScore.ContainsKey(study))
				{
					dataByScore[study] = new ArrayList();
				}
				
				if (!rejectsbySeries.ContainsKey(study))
				{
					rejectsbySeries[study] = new ArrayList();
				}
				
				// A series scoring 0, such as an unknown kind or one with no children, is
				// rejected. For example, an MR series of 10 images scores 40 and adds 40 to its
				// study.
				if (seriesScore > 0)
				{
					validated.add(dataFile);
					int score = (int) scoreBySeries[study];
					scoreBySeries.Remove(study);
					scoreBySeries[study] = score + seriesScore;
					ArrayList dataList = (ArrayList) dataByScore[study];
					dataList.Add(dataFile);
				}
				else
				{
					rejected.add(dataFile);
					ArrayList dataList = (ArrayList) rejectsbySeries[study];
					dataList.Add(dataFile);
				}
			}
			
			// Find out highest score
			DataNode highScoreStudy = null;
			// Ties in score go to the study with more validated series, then to the one with fewer
			// rejected series. A study still fully tied does not replace the leader, so the winner
			// then depends on Hashtable iteration order.
			foreach (System.Collections.DictionaryEntry pair in scoreBySeries)
			{
				DataNode study = (DataNode) pair.Key;
				int studyScore = (int) pair.Value;
				if (highScoreStudy == null)
				{
					// A study takes the lead only with a positive score, so studies totalling 0
					// never win.
					if (studyScore > 0)
					{
						highScoreStudy = study;
					}
				}
				else
				{
					int highValue = (int) scoreBySeries[highScoreStudy];
					if (studyScore > highValue)
					{
						highScoreStudy = study;
					}
					else if (studyScore == highValue)
					{
						ArrayList filesInGroup = ((ArrayList) dataByScore[study]);
						ArrayList filesInHighScoreGroup = ((ArrayList) dataByScore[highScoreStudy]);
						if (filesInGroup.Count > filesInHighScoreGroup.Count)
						{
							highScoreStudy = study;
						}
						else if (filesInGroup.Count == filesInHighScoreGroup.Count)
						{
							// Compare portion stuff
							filesInGroup = ((ArrayList) rejectsbySeries[study]);
							filesInHighScoreGroup = ((ArrayList) rejectsbySeries[highScoreStudy]);
							if (filesInGroup.Count < filesInHighScoreGroup.Count)
							{
								highScoreStudy = study;
							}
						}
					}
				}
			}
			
			// Reset on each call so an earlier result does not carry over.
			partial = false;
			if (highScoreStudy != null)
			{
				ArrayList acceptedFiles = (ArrayList) dataByScore[highScoreStudy];
				foreach (System.String file in acceptedFiles)
				{
					accepted.add(file);
				}
				ArrayList partialFiles = (ArrayList) rejectsbySeries[highScoreStudy];
				// partial marks that the winning study also held rejected series.
				if (partialFiles.Count > 0)
				{
					partial = true;
				}
				value = (int) scoreBySeries[highScoreStudy];
			}
			
			return value;
		}
		
		public virtual int getScoreForSeries(DataNode series)
		{
			// -1 means not yet known. The SOP-based overload never returns a negative value, so
			// the fallback runs only when the series has no children or its first child lacks the
			// SOP class UID.
			int score = - 1;
			int count = series.children().size();
			if (count > 0)
			{
				//try to get it from the P10
				DataNode sop = (DataNode) series.children().get(0);
				if (sop.contains(SOP_CLASS_UID))
				{
					score = getScoreForSeries(count, sop);
				}
			}
			if (score < 0)
			{
				//still unknown.
				//fall back to the modality of the series.
				System.String modality = series.getStringAt(MODALITY, 0, "");
                score = getScoreForSeries(count, modality);
			}
			return score;
		}
		
		/// <summary>
		/// MR, CT, PT and NM score 4 per instance; PR, OT and RTSTRUCT score 1; anything else
		/// scores 0. Case is ignored, so "ct" with 20 instances gives 80, and a count of 0 always
		/// gives 0.
		/// </summary>
		public virtual int getScoreForSeries(int count, System.String modality)
		{
			int score = 0;
			if (System.String.Equals(modality, "MR", StringComparison.OrdinalIgnoreCase) || System.String.Equals(modality, "CT", StringComparison.OrdinalIgnoreCase) || System.String.Equals(modality, "PT", StringComparison.OrdinalIgnoreCase) || System.String.Equals(modality, "NM", StringComparison.OrdinalIgnoreCase))
			{
				score += count * 4;
			}
			else if (System.String.Equals(modality, "PR", StringComparison.OrdinalIgnoreCase) || System.String.Equals(modality, "OT", StringComparison.OrdinalIgnoreCase) || System.String.Equals(modality, "RTSTRUCT", StringComparison.OrdinalIgnoreCase))
			{
				score += count * 1;
			}
			else
			{
				score += count * 0;
			}
			return score;
		}
		
		/// <summary>
		/// A match by mrMatcher, ctMatcher, ptMatcher or nmMatcher scores 4 per instance;
		/// prMatcher, scMatcher or rtMatcher score 1; anything else scores 0.
		/// </summary>
		public virtual int getScoreForSeries(int count, DataNode sop)
		{
			int score = 0;
			if (mrMatcher.isMatch(sop) || ctMatcher.isMatch(sop) || ptMatcher.isMatch(sop) || nmMatcher.isMatch(sop))
			{
				score += count * 4;
			}
			else if (prMatcher.isMatch(sop) || scMatcher.isMatch(sop) || rtMatcher.isMatch(sop))
			{
				score += count * 1;
			}
			else
			{
				score += count * 0;
			}
			return score;
		}
		
		private void  fetchAttributesFromP10File(DataNode series, int[] tags)
		{
			// Does nothing for a null tag array, a null series or a series with no children.
			if (tags == null || series == null || series.children().size() == 0)
			{
				return ;
			}
			DataNode image = (DataNode) series.children().get(0);
			
			for (int i = 0; i < tags.Length; i++)
			{
				int tag = tags[i];
				// Tags already on the series are kept; only missing ones are filled from the first
				// image, and a tag not found there is skipped.
				if (!series.contains(tag))
				{
					DataNodeAttribute attr = DataModelUtil.getAttributeFromImageOrP10(image, tag);
					if (attr != null)
					{
						series.set(attr);
					}
				}
			}
		}

        /// <summary>
        /// Written by calculate and read by getPartial.
        /// </summary>
        private bool partial;

        public Logger logger;
		
        /// <summary>
        /// These matcher fields are public, so code outside the class can replace a matcher after
        /// construction and change which SOP classes score.
        /// </summary>
        public DataScope.Matcher ctMatcher;
		
        public DataScope.Matcher mrMatcher;
		
        public DataScope.Matcher nmMatcher;
		
        public DataScope.Matcher ptMatcher;
		
        public DataScope.Matcher prMatcher;
		
        public DataScope.Matcher scMatcher;
		
        public DataScope.Matcher rtMatcher;
	}
}

/*
 * Scores a series as count times a modality weight: 4 for PT or NM, 3 for MR or CT, 1 for PR, OT
 * or RTSTRUCT, 0 otherwise. One overload takes a modality code, the other a DataNode checked
 * against matcher fields from IResponseCriteria.
 */
using System;


namespace lornevia.application.mirror
{
    public class PETCTCriteria : IResponseCriteria
    {
        public PETCTCriteria()
        {
            logger.info("PETCTCriteria instantiation completed.");
        }

        public override Int32 getScoreForSeries(Int32 count, String modality)
        {
            Int32 score = 0;

            // Tiers are tested top down with case-insensitive codes; count 10 gives 40 with "pt",
            // 30 with "MR" and 0 with "US".
            if (modality.Equals("PT", StringComparison.InvariantCultureIgnoreCase) || modality.Equals("NM", StringComparison.InvariantCultureIgnoreCase))
            {
                score += count * 4;
            }
            else if (modality.Equals("MR", StringComparison.InvariantCultureIgnoreCase) || modality.Equals("CT", StringComparison.InvariantCultureIgnoreCase))
            {
                score += count * 3;
            }
            else if (modality.Equals("PR", StringComparison.InvariantCultureIgnoreCase) || modality.Equals("OT", StringComparison.InvariantCultureIgnoreCase) || modality.Equals("RTSTRUCT", StringComparison.InvariantCultureIgnoreCase))
            {
                score += count * 1;
            }
            else
            {
                score += count * 0;
            }

            return score;
        }

        public override Int32 getScoreForSeries(Int32 count, lornevia.data.model.DataNode sop)
        {
            Int32 score = 0;

            // The weight-1 tier here tests only prMatcher and rtMatcher; a node matched by none of
            // the listed matchers scores 0.
            if (ptMatcher.isMatch(sop) || nmMatcher.isMatch(sop))
            {
                score += count * 4;
            }
            else if (mrMatcher.isMatch(sop) || ctMatcher.isMatch(sop))
            {
                score += count * 3;
            }
            else if (prMatcher.isMatch(sop) || rtMatcher.isMatch(sop))
            {
                score += count * 1;
            }
            else
            {
                score += count * 0;   
            }

            return score;
        }
    }
}

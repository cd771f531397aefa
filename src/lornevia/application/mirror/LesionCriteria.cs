/*
 * Scores a series by multiplying its count by a weight chosen from the modality: 4 for MR or CT, 1
 * for PR, OT or RTSTRUCT, 0 for anything else. One overload takes a modality code, the other a
 * DataNode tested against matcher fields from IResponseCriteria.
 */
using System;


namespace lornevia.application.mirror
{
    public class LesionCriteria : IResponseCriteria
    {
        public LesionCriteria()
        {
            logger.info("LesionCriteria instantiation completed.");
        }

        public override Int32 getScoreForSeries(Int32 count, String modality)
        {
            Int32 score = 0;

            // Codes compare case-insensitively, so "ct" counts like "CT"; count 3 with CT scores
            // 12. A null modality throws on Equals.
            if (modality.Equals("MR", StringComparison.InvariantCultureIgnoreCase) || modality.Equals("CT", StringComparison.InvariantCultureIgnoreCase))
            {
                score += count * 4;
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

            // Tiers are checked in order, so a node matched by mrMatcher or ctMatcher gets weight
            // 4 even if a lower-tier matcher also matches.
            if (mrMatcher.isMatch(sop) || ctMatcher.isMatch(sop))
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
    }
}

/*
 * Scores a series as count times a modality weight, using the same weights as LesionCriteria: 4
 * for MR or CT, 1 for PR, OT or RTSTRUCT, 0 otherwise. One overload takes a modality code, the
 * other a DataNode checked against matcher fields from IResponseCriteria.
 */
using System;


namespace lornevia.application.mirror
{
    public class fDMCriteria : IResponseCriteria
    {
        public fDMCriteria()
        {
            logger.info("fDMCriteria instantiation completed.");
        }

        public override int getScoreForSeries(Int32 count, String modality)
        {
            Int32 score = 0;

            // The comparison is case-insensitive; count 2 scores 8 with "mr" and 2 with
            // "RTSTRUCT".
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

            // The first matching tier wins, so a node matched by mrMatcher or ctMatcher scores 4
            // whatever the later matchers say.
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

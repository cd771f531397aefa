/*
 * Scores a number of series by their modality, weighting PET series highest at 4 each, MR and CT
 * at 3, and PR, OT or RTSTRUCT at 1, with any other modality adding nothing. One overload compares
 * the modality string without regard to case, and the other asks matcher fields to test a data
 * node.
 */
namespace lornevia.application.mirror
{
	public class PETCriteria : IResponseCriteria
	{
		public PETCriteria()
		{
			logger.info("PETCriteria instantiation completed.");
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override int getScoreForSeries(int count, System.String modality)
		{
			int score = 0;
			// For example, a count of 5 with "pt" gives a score of 20.
			if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "PT"))
			{
				score += count * 4;
			}
			else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "MR") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "CT"))
			{
				score += count * 3;
			}
			else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "PR") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "OT") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(modality, "RTSTRUCT"))
			{
				score += count * 1;
			}
			else
			{
				score += count * 0;
			}
			return score;
		}
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public override int getScoreForSeries(int count, lornevia.data.model.DataNode sop)
		{
			int score = 0;
			// The first matcher that matches sets the weight, so later matchers are not tried.
			if (ptMatcher.isMatch(sop))
			{
				score += count * 4;
			}
			else if (mrMatcher.isMatch(sop) || ctMatcher.isMatch(sop))
			{
				score += count * 3;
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

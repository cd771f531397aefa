/*
 * Scores a series by its number of children, weighted by modality. Imaging modalities count four
 * points per child, PR, OT and RTSTRUCT count one point, and any other modality scores zero.
 */
using System;

using com.ms.vjsharp.lang;
using java.io;
using java.util;
using java.lang;
using lornevia.data.model;
using lornevia.data;
using lornevia.application.mirror;
using lornevia.application.mirror.imaging;
using lornevia.application.mirror.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;

namespace lornevia.application.telleren {
public class TELLERENCriteria : IResponseCriteria
{
	public TELLERENCriteria() :
		base()
	{
	}

	public override int getScoreForSeries(DataNode series)
	{
		int score = -1;
		int count = series.children().size();
		// The modality is read from DICOM element (0008,0060), with an empty default.
		System.String modality = ((DataSet)series).getStringAt(0x00080060, 0, "");
		score = getScoreForSeries(count, modality);

		return score;
	}

	/// <summary>
	/// Modality matching ignores case. For example, 30 children with "mr" score 120, with "OT"
	/// score 30, and with "US" or "" score 0.
	/// </summary>
	public override int getScoreForSeries(int count, System.String modality)
	{
		int score = 0;
		if (StringImpl.equalsIgnoreCase(modality, "MR") ||
			StringImpl.equalsIgnoreCase(modality, "CT") ||
			StringImpl.equalsIgnoreCase(modality, "PT") ||
			StringImpl.equalsIgnoreCase(modality, "NM") ||
			StringImpl.equalsIgnoreCase(modality, "CR") ||
			StringImpl.equalsIgnoreCase(modality, "DX") ||
			StringImpl.equalsIgnoreCase(modality, "DR") )
		{
			score += (count * 4);
		}
		else if (StringImpl.equalsIgnoreCase(modality, "PR") ||
			StringImpl.equalsIgnoreCase(modality, "OT") ||
			StringImpl.equalsIgnoreCase(modality, "RTSTRUCT") )
		{
			score += (count * 1);
		}
		else {
			score += (count * 0);
		}

		return score;
	}
}
}

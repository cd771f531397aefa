namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// Makes the segmenter for a kind of lesion: "snake1" and "MRCT2" (CT/MR lesions of any
    /// appearance) or "MRBrain" (bright lesions, finer search); any other kind gets the snake1
    /// settings.
    /// </summary>
    public class LesionSegmenterBuilder
    {
        public static ILesionSegmenter Make(string kind)
        {
            LesionSegmenter segmenter = new LesionSegmenter();
            if (kind == "MRBrain")
            {
                segmenter.SetParam("LesionAppearance", "bright");
                segmenter.SetParam("SearchFixPointStep", 1);
            }
            else if (kind == "MRCT2")
            {
                segmenter.SetParam("SearchFixPointStep", 3);
            }
            return segmenter;
        }
    }
}

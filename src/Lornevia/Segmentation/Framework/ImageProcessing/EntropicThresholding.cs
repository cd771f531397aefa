/*
 * Picks a gray-level threshold from a histogram by maximum entropy. The histogram is normalized to
 * probabilities and split at each candidate t into a lower class 0..t and an upper class t+1
 * onward. The t whose two class entropies have the highest sum is returned, as long as the
 * cumulative probability at t exceeds i_hint.
 */
using System;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public class EntropicThresholding
    {
        /// <summary>
        /// Calcs the max entropy thresh.
        /// </summary>
        /// <param name="i_hist">The _hist.</param>
        /// <param name="i_hint">The _hint.</param>
        /// <returns></returns>
        public static int CalcMaxEntropyThresh(Histogram i_hist, double i_hint)
        {
            double PrevIntensitySum = 0;
            int t;
            
            for (t = 0; t < i_hist.Length; t++)
            {
                PrevIntensitySum += i_hist.Data[t];
            }
            // An empty or all-zero histogram returns 0 instead of dividing by zero.
            if (PrevIntensitySum == 0)
            {
                return 0;
            }
            // calculate the normalized histogram
            double[] normalized_histo = new double[i_hist.Length];
            for (t = 0; t < i_hist.Length; t++)
            {
                normalized_histo[t] = i_hist.Data[t] / PrevIntensitySum;
            }

            // calculate Pt and 1-Pt
            double[] Pt = new double[i_hist.Length];
            Pt[0] = normalized_histo[0];
            for (t = 1; t < i_hist.Length; t++)
            {
                Pt[t] = Pt[t - 1] + normalized_histo[t];
            }

            // Bins and classes at or below Epsilon are skipped, which keeps Log away from zero and
            // keeps the class normalization from dividing by zero.
            double Epsilon = 0.00000001;
            
            // entropy for background pixels
            double[] H1 = new double[i_hist.Length];
            // entropy for object pixels
            double[] H2 = new double[i_hist.Length];

            // The inner sums are recomputed for every t, so the cost grows with the square of the
            // histogram length.
            for (t = 0; t < i_hist.Length; t++)
            {
                // calculate the entropy of background pixels
                H1[t] = 0; 
                if (Pt[t] > Epsilon)
                {
                    double temp = 0;
                    for (int i = 0; i <= t; i++)
                    {
                        if (normalized_histo[i] > Epsilon)
                        {
                            double temp2 = (normalized_histo[i]) / Pt[t];
                            temp -= temp2 * Math.Log(temp2);
                        }
                    }
                    H1[t] = temp;
                }

                H2[t] = 0;
                double temp3 = 1 - Pt[t];
                if (temp3 > Epsilon)
                {
                    double temp = 0;
                    for (int i = t + 1; i < i_hist.Length; i++)
                    {
                        if (normalized_histo[i] > Epsilon)
                        {
                            double temp2 = normalized_histo[i] / temp3;
                            temp -= temp2 * Math.Log(temp2);
                        }
                    }
                    H2[t] = temp;
                }
            }

            // find the threshold that maximized the sum of entropy of object and background
            // pixels.
            double tot_ent = H1[0] + H2[0];
            int ind_v = 0;
            // Index 0 is the starting candidate whatever i_hint is, and the strict > keeps the
            // earliest of equal maxima. Example: counts [2, 0, 2] give Pt [0.5, 0.5, 1]; the
            // entropy sums are 0 at t=0 and t=1 and ln 2 at t=2, so 2 is returned when i_hint is
            // below 1.
            for (int t1 = 1; t1 < i_hist.Length; t1++)
            {
                double new_ent = H1[t1] + H2[t1];
                if ((new_ent > tot_ent) && (Pt[t1] > i_hint))
                {
                    tot_ent = new_ent;
                    ind_v = t1;
                }
            }
            return ind_v;
        }
    }
}

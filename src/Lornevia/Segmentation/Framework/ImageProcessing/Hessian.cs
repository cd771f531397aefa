/*
 * Holds integer second derivatives of an image at one scale, each from applying the Derivatives
 * gradients twice.
 */
namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public class Hessian
    {
        public int[,] Ixx;
        public int[,] Iyy;
        public int[,] Ixy;

        public Hessian(Image2D i_img, double i_scale)
        {
            int[,] gradx = Derivatives.GradX(i_img, i_scale);    
            int[,] grady = Derivatives.GradY(i_img, i_scale);

            int[,] gradxx = Derivatives.GradX(gradx, i_scale);
            int[,] gradyy = Derivatives.GradY(grady, i_scale);
            // The mixed term differentiates the x gradient along y.
            int[,] gradxy = Derivatives.GradY(gradx, i_scale);

            // Second, we compute the hessian at the center of pixel (i,j).
            Ixx = (gradxx);
            Iyy = (gradyy);
            Ixy = (gradxy);
        }
    }
}

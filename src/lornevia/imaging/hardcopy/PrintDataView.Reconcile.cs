using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
    public sealed partial class PrintDataView
    {
        /// <summary>
        /// Rebuilds the view from its model: the image and presentation state instances the
        /// model lists in pairs, looked up in the bundle. Images the bundle lacks are left out.
        /// </summary>
        private void reconcile()
        {
            DataSet model = getModel();
            string[] pairs = model == null ? null : (string[]) ConfigHelper.getProperty(model, Config.textValue, Model.Property.STATE_IMAGE_PAIR);
            beginUpdate();
            try
            {
                for (int i = 0; i < images.size(); i++)
                {
                    recordChange(StateTransition.Removed, (DataNode) images.get(i));
                }
                images.clear();
                image2tuple.clear();
                sop2tuple.clear();
                for (int i = 0; bundle != null && pairs != null && i + 1 < pairs.Length; i += 2)
                {
                    DataNode image = bundle.sopInstance(new SopReference(pairs[i]));
                    if (image == null)
                    {
                        logger.warn("image " + pairs[i] + " not found in the data bundle");
                        continue;
                    }
                    DataNode state = bundle.sopInstance(new SopReference(pairs[i + 1]));
                    innerPut(image, state != null ? state : lornevia.data.dicom.SoftcopyPresentation.derive(image));
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }
}
